/*
 * Polls the Touch controllers each frame and forwards index triggers and grips to the left and
 * right HandsWeapon. Start exposes the RackSpace transform through the static PlayerTransform.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour {
   
    [ SerializeField]
    HandsWeapon HandLeft;
    [SerializeField]
    HandsWeapon HandRight;
    [SerializeField]
    GameObject RackSpace;
    public static Transform PlayerTransform;
    float cameraRotation;
    float speed = 5f;
    float verticalCameraSpeed = 3f;
    float angularSpeed = 2f;


    // Use this for initialization
    void Start () {
        PlayerTransform = RackSpace.transform;
    }
	
	// Update is called once per frame
	void Update () {
		// gestion mains
        if (HandLeft.EquippedWeapon)
        {
            // GetDown is true only on the press frame, so a press sends TriggerOneByOne once and
            // each later frame with the trigger held sends Autofire; the else keeps it to one call
            // per frame.
            if (OVRInput.GetDown(OVRInput.RawButton.LIndexTrigger, OVRInput.Controller.Active))
            {
                HandLeft.Activate(FireWeapons.ShootingType.TriggerOneByOne);
            }
            else if (OVRInput.Get(OVRInput.RawButton.LIndexTrigger, OVRInput.Controller.Active))
            {
                HandLeft.Activate(FireWeapons.ShootingType.Autofire);
            }
        }

        if (HandRight.EquippedWeapon)
        {
            if (OVRInput.GetDown(OVRInput.RawButton.RIndexTrigger, OVRInput.Controller.Active))
            {
                HandRight.Activate(FireWeapons.ShootingType.TriggerOneByOne);
            }
            else if (OVRInput.Get(OVRInput.RawButton.RIndexTrigger, OVRInput.Controller.Active))
            {
                HandRight.Activate(FireWeapons.ShootingType.Autofire);
            }
        }

        // Grip presses raise a grab event once per press, while GrabUpdate below receives the held
        // state every frame.
        if (OVRInput.GetDown(OVRInput.Button.PrimaryHandTrigger, OVRInput.Controller.Active))
        {
            HandLeft.onGrabEvent();
        }
        if (OVRInput.GetDown(OVRInput.Button.SecondaryHandTrigger, OVRInput.Controller.Active))
        {
            HandRight.onGrabEvent();
        }
        // Any grip reading above 0.01 counts as held, so a slight squeeze is enough.
        if(OVRInput.Get(OVRInput.RawAxis1D.LHandTrigger,OVRInput.Controller.Active) > 0.01f)
        {
            HandLeft.GrabUpdate(true);
        }
        else 
        {
            HandLeft.GrabUpdate(false);
        }

        if (OVRInput.Get(OVRInput.RawAxis1D.RHandTrigger, OVRInput.Controller.Active) > 0.01f)
        {
            HandRight.GrabUpdate(true);
        }
        else
        {
            HandRight.GrabUpdate(false);
        }
    }

}
