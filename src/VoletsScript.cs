using UnityEngine;

public class VoletsScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    private void OnTriggerEnter(Collider other)
    {
        if (other.name.Contains("Hand"))
        {
            transform.GetComponentInParent<Animator>().SetBool("hasToOpen", true);
        }
    }
}
