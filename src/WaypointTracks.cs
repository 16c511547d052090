/*
 * Holds a looping list of waypoint objects and, in the editor, draws arrows between them,
 * including one from the last point back to the first.
 */
using UnityEngine;

public class WaypointTracks : MonoBehaviour   
{	
    // inspector assigned vars
	[SerializeField]
	private GameObject[] PointPath;

    //methods
    public GameObject GetPoint(int p)
    {
        if (PointPath.Length == 0)
            return null;

        // Indices past the end wrap; for example, p = 7 with 5 points returns point 2.
        if (p >= PointPath.Length)
            p %= PointPath.Length;

        return PointPath[p];
    }

    public int GetSize()
    {
        return PointPath.Length;   
    }
	
    //gizmos
    void OnDrawGizmos()
    {
        // Arrows need at least two points. Each arrow goes from one point to the next, and the
        // closing arrow uses the overload without a color.
        if (PointPath.Length > 1)
        {
            for (int i = 0; i < PointPath.Length - 1; i++)
            {
                Vector3 Temp = PointPath[i + 1].transform.position - PointPath[i].transform.position;
				Color yellow = new Color (255f, 255f, 0f);
                CustomGizmos.ForGizmo(PointPath[i].transform.position, Temp, yellow, .8f, 15);
            }

            Vector3 LastTemp = PointPath[0].transform.position - PointPath[PointPath.Length - 1].transform.position;
            CustomGizmos.ForGizmo(PointPath[PointPath.Length - 1].transform.position, LastTemp, .8f, 15);
        }
    }
}
