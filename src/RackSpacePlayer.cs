/*
 * Follows the head on the floor plane: copies its local x and z with y zero, and only its yaw, so
 * tilting the head never tilts this transform.
 */
using UnityEngine;

public class RackSpacePlayer : MonoBehaviour {

    [SerializeField]
    Transform head;
    Vector3 pos;
    Vector3 rot;

    public Vector3 Rot
    {
        get
        {
            return rot;
        }
    }
    public Vector3 Pos
    {
        get
        {
            return pos;
        }
    }

    void Update ()
    {
        pos = new Vector3(head.localPosition.x, 0, head.localPosition.z);
        rot = head.localRotation.eulerAngles;
        rot.x = 0;
        rot.z = 0;
        transform.localRotation = Quaternion.Euler(rot);

        transform.localPosition = pos;
    }
}
