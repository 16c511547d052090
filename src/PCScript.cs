/*
 * Each frame, once the angle between this object's rotation and the anchor's rotation exceeds Max
 * degrees, turns the icon group toward the main camera. Only its turn around the vertical axis is
 * kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class PCScript : MonoBehaviour {

    [SerializeField] private GameObject Icons;
    [SerializeField] private GameObject IconAncre;

    private float AngleBetween;
    public float Max = 175f;

	// Use this for initialization
	void Start () {

       
    }

    

    // Update is called once per frame
    void Update () {
		IconRotation();
	}

    void IconRotation()
    {
        AngleBetween = Quaternion.Angle(IconAncre.transform.rotation, transform.rotation);
        
        if (AngleBetween > Max)
        {
            Icons.transform.LookAt(Camera.main.transform);
            // Zeroing the x and z parts of the quaternion leaves only the y rotation, so the icons
            // face the camera without tilting.
            Icons.transform.rotation = new Quaternion(0, Icons.transform.rotation.y, 0, Icons.transform.rotation.w);
        }
    }
}
