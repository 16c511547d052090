using UnityEngine;

public class Anim_Drone : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Turns 5 degrees about Y every frame, so speed follows the frame rate; X advances only by
        // deltaTime degrees.
        transform.Rotate(Time.deltaTime, 5.0f, 0.0f);
    }
}
