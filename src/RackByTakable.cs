/*
 * Like RackByAdds without a type: keeps the assigned or first-child Takable and calls Rack on it
 * every frame while no controller holds it; Start saves the object's starting rotation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class RackByTakable : MonoBehaviour {


    [SerializeField]
    private Transform rack; // emplacement de la main
    [SerializeField]
    private Takable targettedObject;

    Quaternion objectRotation;

    #region Properties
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
        if (targettedObject != null)
            objectRotation = targettedObject.transform.rotation;
    }
	
	// Update is called once per frame	
	public void Update ()
    {
        if (targettedObject == null&&transform.childCount>0)
        {
            targettedObject = transform.GetChild(0).GetComponent<Takable>();
        }
        if (targettedObject != null&& targettedObject.TakenBy ==OVRInput.Controller.None)
        {
            targettedObject.Rack(rack.gameObject);
        }
	}
}
