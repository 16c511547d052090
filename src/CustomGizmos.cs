/*
 * Draws an arrow gizmo from position to position + direction, with two head lines running back
 * from the tip. The colour overload sets Gizmos.color, which stays set for any later gizmo calls.
 */
using UnityEngine;

/// <summary>
/// Editor arrows: the shaft along direction, and two head lines headLength long, headAngle off it.
/// </summary>
public static class CustomGizmos
{
    public static void ForGizmo(Vector3 position, Vector3 direction, float headLength, float headAngle)
    {
        Vector3 tip = position + direction;
        Quaternion look = Quaternion.LookRotation(direction);
        // Turning forward by 180 degrees points it back along the shaft, and headAngle degrees
        // about the arrow's up axis spreads the two lines apart: headAngle 20 puts one on each
        // side, 20 degrees off the shaft.
        Vector3 right = look * Quaternion.Euler(0, 180 + headAngle, 0) * Vector3.forward;
        Vector3 left = look * Quaternion.Euler(0, 180 - headAngle, 0) * Vector3.forward;

        Gizmos.DrawLine(position, tip);
        Gizmos.DrawLine(tip, tip + right * headLength);
        Gizmos.DrawLine(tip, tip + left * headLength);
    }

    public static void ForGizmo(Vector3 position, Vector3 direction, Color color, float headLength, float headAngle)
    {
        Gizmos.color = color;
        ForGizmo(position, direction, headLength, headAngle);
    }
}
