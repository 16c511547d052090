/*
 * Spawns each weapon prefab into its own slot when enabled. Once any slot becomes empty, meaning a
 * weapon has been taken out, it tells PCButtonsScript that a weapon was picked.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponGotChosen : MonoBehaviour {

    // Initialized by Editor
    [SerializeField] PCButtonsScript refCanvas;
    [SerializeField] GameObject[] Weapons;
    
	// Use this for initialization
	void Start () {

    }
	
    private void OnEnable()
    {
        for (int i = 0; i < Weapons.Length; i++)
        {
            // Slot i is child i, so there must be at least as many children as prefabs.
            Instantiate(Weapons[i], transform.GetChild(i));
        }
    }

    private void OnDisable()
    {
        DestroyNotChosenWeapons();
    }

    // Update is called once per frame
    void Update () {
        // Runs every frame, so StartChooseWeapon is called again on each frame a slot stays empty.
        if (isChosen())
        {
            refCanvas.StartChooseWeapon();
        }
    }

    public bool isChosen()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).childCount == 0)
            {
                return true;
            }
        }

        return false;
    }

    public void DestroyNotChosenWeapons()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Removes the weapon still sitting in each occupied slot and leaves the taken one
            // alone.
            if (transform.GetChild(i).childCount != 0)
                Destroy(transform.GetChild(i).GetChild(0).gameObject);
        }
    }
}
