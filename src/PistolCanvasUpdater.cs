/*
 * Shows the sibling FireWeapons' remaining ammo as text, red when empty and shaded from yellow
 * toward white as the magazine fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class PistolCanvasUpdater : MonoBehaviour {
    [SerializeField]
    private Text BallesRestante;

    private FireWeapons refWeapon;
    // Use this for initialization
    void Start ()
    {
        refWeapon = transform.GetComponent<FireWeapons>();
    }
	
	// Update is called once per frame
	void Update () {
        if (refWeapon.CurrentLoad < 1f)
        {
            BallesRestante.color = Color.red;
        }
        else
        {
            // For example, 6 of 12 rounds gives the colour halfway between yellow and white.
            BallesRestante.color = Color.Lerp(Color.yellow, Color.white, refWeapon.CurrentLoad / refWeapon.MaxLoad);
        }

        // The text is rewritten only when the number changes.
        if (BallesRestante.text != refWeapon.CurrentLoad.ToString())
            BallesRestante.text = refWeapon.CurrentLoad.ToString();
    }
}
