/*
 * Holds a Takable of its ADDSTYPE: the assigned object, or failing that the Takable on its first
 * child. Each frame it calls Rack on that object with the rack point unless a controller holds it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class RackByAdds : MonoBehaviour {

    
    [SerializeField]
    private Transform rack; // emplacement de la main
    [SerializeField]
    private Takable targettedObject;

    [SerializeField]
    private ADDSTYPE type;

    Quaternion objectRotation;

    #region Properties
    public ADDSTYPE Type
    {
        get
        {
            return type;
        }
    }
    public Takable EquippedWeapon
    {
        get
        {
            return targettedObject;
        }
    }
    #endregion

    // Use this for initialization
    void Start () {
        if (rack == null)
            rack = transform;
    }
	
	// Update is called once per frame	
	public void Update ()
    {
        // A first child without Takable leaves the slot empty, and it is looked up again next
        // frame.
        if (targettedObject == null && transform.childCount > 0)
        {
            targettedObject = transform.GetChild(0).GetComponent<Takable>();
        }
        if (targettedObject != null && targettedObject.TakenBy == OVRInput.Controller.None)
        {
            targettedObject.Rack(rack.gameObject);
        }
    }
}
