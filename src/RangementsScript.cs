using UnityEngine;

public class RangementsScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Any collider whose name contains "Hand" opens the parent Animator. Nothing here sets the
    /// flag back to false.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.name.Contains("Hand"))
        {
            transform.GetComponentInParent<Animator>().SetBool("hasToOpen", true);
        }
    }
}
