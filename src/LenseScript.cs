/*
 * Shows the first child, the lens, only while the assigned weapon is held by some controller.
 * SetActive is called only when the child's state differs from the one required.
 */
using UnityEngine;

public class LenseScript : MonoBehaviour {
    [SerializeField]
    private Weapons weap;

    private GameObject lense;

	// Use this for initialization
	void Start () {
        lense = transform.GetChild(0).gameObject;
	}
	
	// Update is called once per frame
	void Update () {
        if (weap.TakenBy != OVRInput.Controller.None)
        {
            if (!lense.activeSelf)
            {
                lense.SetActive(true);
            }
        }
        else
        {
            if (lense.activeSelf)
            {
                lense.SetActive(false);
            }
        }
    }
}
