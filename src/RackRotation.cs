using UnityEngine;

public class RackRotation : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        Rotate();
    }

    /// <summary>
    /// Turns 0.3 degrees per frame, so the speed depends on frame rate: at 60 fps that is 18
    /// degrees per second.
    /// </summary>
    private void Rotate()
    {
        transform.Rotate(Vector3.up, 0.3f);
    }
}
