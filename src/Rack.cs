/*
 * A rack slot that claims the first NotTaken Weapons found in its trigger and calls Rack on it
 * each frame with the rack point. As soon as any controller holds the weapon, the slot lets it go
 * and can claim another.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class Rack : MonoBehaviour {


    [SerializeField]
    private Transform rack; // emplacement de la main
    private Weapons targettedWeapon;

    #region Properties
    public Weapons EquippedWeapon
    {
        get
        {
            return targettedWeapon;
        }
    }
    #endregion

    // Use this for initialization
    void Start () {
        // Without an assigned point the slot's own transform is used.
        if (rack == null)
            rack = transform;
    }
	
	// Update is called once per frame	
	public void Update ()
    {
        if (targettedWeapon)
        {
            if(targettedWeapon.TakenBy!=OVRInput.Controller.None)
            {
                targettedWeapon = null;
            }
            else
            {
                targettedWeapon.Rack(rack.gameObject);
            }
        }
	}

    public void OnTriggerEnter(Collider other)
    {
        if (targettedWeapon == null)
        {
            Weapons t = other.GetComponent<Weapons>();
            if (t && t.Statetakable == TakableState.NotTaken)
            {
                targettedWeapon = t;
            }
        }
    }
    /// <summary>
    /// Stay also catches a weapon already inside the trigger when the slot frees up.
    /// </summary>
    public void OnTriggerStay(Collider other)
    {
        if (targettedWeapon == null)
        {
            Weapons t = other.GetComponent<Weapons>();
            if (t && t.Statetakable == TakableState.NotTaken)
            {
                targettedWeapon = t;
            }
        }
    }
}
