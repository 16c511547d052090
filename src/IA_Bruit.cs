using UnityEngine;

/// <summary>
/// Le bruit que les robots entendent : un tir fait réagir ceux qui sont à portée.
/// </summary>
public static class IA_Bruit
{
    /// <summary>
    /// Each robot moving within range re-plans as after a teleport.
    /// </summary>
    public static void AddShoot(Vector3 position, float range)
    {
        foreach (StateMove move in Object.FindObjectsOfType<StateMove>())
        {
            if ((move.transform.position - position).sqrMagnitude <= range * range)
            {
                move.PlayerTeleported();
            }
        }
    }
}
