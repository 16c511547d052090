/*
 * Gives a VR hand a laser pointer for menus. A LineRenderer runs from just ahead of the hand to
 * whatever the ray hits under layer mask 4128. Any BoardButton it touches is selected, and it is
 * clicked when m_button is pressed while this hand's laser is on. Pressing any button on this
 * hand's controller claims the laser and turns off the other hand's. The other hand is found
 * through a HandsWeapon on the same object and must also carry HandsMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HandsMenu : MonoBehaviour
{
    // Inspector properties
    [SerializeField]
    public OVRInput.Button m_button;
    [SerializeField]
    public OVRInput.Controller controller;
    [SerializeField]
    private bool laserActivated;

    // Private variables
    private GameObject otherHand;

    // Public variables
    [SerializeField]
    public Material LineRendererHand;

    /// <summary>
    /// Holds the button selected on the previous frame. Each Update clears it from the EventSystem
    /// first, so a button stays selected only while the ray keeps hitting it.
    /// </summary>
    private Button lastSelected;

	// Use this for initialization
	void Start () {
        // A LineRenderer is added and styled only if the object lacks one, so an existing renderer
        // keeps its own width and material.
        if (!GetComponent<LineRenderer>())
        {
            LineRenderer renderer = gameObject.AddComponent<LineRenderer>();
            renderer.startWidth = 0.005f;
            renderer.endWidth = 0.005f;
            renderer.material = LineRendererHand;
        }

        GetComponent<LineRenderer>().enabled = laserActivated;
        otherHand = GetComponent<HandsWeapon>().Otherhand.gameObject;
	}

    /// <summary>
    /// Runs before Start and performs the same setup; the component check keeps the renderer from
    /// being added twice.
    /// </summary>
    void Awake()
    {
        if (!GetComponent<LineRenderer>())
        {
            LineRenderer renderer = gameObject.AddComponent<LineRenderer>();
            renderer.startWidth = 0.005f;
            renderer.endWidth = 0.005f;
            renderer.material = LineRendererHand;
        }

        GetComponent<LineRenderer>().enabled = laserActivated;
        otherHand = GetComponent<HandsWeapon>().Otherhand.gameObject;
    }

	// Update is called once per frame
	void Update () {
        // The line's start moves every frame, but its end is set only on a hit, so with no hit it
        // keeps the last hit point.
        GetComponent<LineRenderer>().SetPosition(0, transform.position + transform.forward/4);

        RaycastHit rt;

        if (lastSelected)
        {
            // Clears the UI selection through the scene object named EventSystem, which must exist
            // whenever a button was selected.
            GameObject.Find("EventSystem").GetComponent<EventSystem>().SetSelectedGameObject(null);
            lastSelected = null;
        }

        // 4128 is a layer mask (UI and Map), with no limit on the distance; the ray starts a quarter
        // unit ahead, like the line's start.
        if (Physics.Raycast(transform.position + transform.forward * 0.25f, transform.forward, out rt, Mathf.Infinity, 4128))
        {
            GetComponent<LineRenderer>().SetPosition(1, rt.point);
            
            // The button is selected on hover whatever laserActivated is; only the click requires
            // this hand's laser to be on.
            if (rt.collider.tag == "BoardButton")
            {
                // Caputre le bouton menu
                lastSelected = rt.collider.GetComponent<Button>();
                lastSelected.Select();
                // Check if trigger down
                if (OVRInput.GetDown(m_button, OVRInput.Controller.Active) && laserActivated && lastSelected)
                    lastSelected.onClick.Invoke();	
            }
        }

        CheckLaser();
        ActivateLaser();
    }

    void CheckLaser()
    {
        if(laserActivated == false)
            GetComponent<LineRenderer>().enabled = false;
        else if (laserActivated == true)
            GetComponent<LineRenderer>().enabled = true;
    }

    void ActivateLaser()
    {
        // Get is true on every frame a button is held, so holding any button keeps the laser on
        // this hand.
        if(OVRInput.Get(OVRInput.Button.Any, controller))
        {
            otherHand.GetComponent<HandsMenu>().laserActivated = false;
            laserActivated = true;
        }
    }

    void DesactivateLaser()
    {
        if (laserActivated == true)
            laserActivated = false;
    }
}
