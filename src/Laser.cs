/*
 * Draws a line from this object along its forward axis to the first raycast hit, or 25 units out
 * when nothing is hit, and updates it every frame.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{

    LineRenderer lineRen;
    // Use this for initialization
    void Start()
    {
        lineRen = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        lineRen.SetPosition(0, transform.position);
        RaycastHit hit;
        if(Physics.Raycast(transform.position, transform.forward, out hit))
        {
            lineRen.SetPosition(1, hit.point);

        }
        else
        {
            lineRen.SetPosition(1, transform.position + transform.forward * 25);
        }
    }
}
