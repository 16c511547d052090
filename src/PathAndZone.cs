using UnityEngine;

/// <summary>
/// Struct containing the path and the zone of a path for a mission
/// </summary>
[System.Serializable]
public struct PathAndZone
{
    public GameObject Path;
    public int Zone;

    /// <summary>
    /// The constructor defaults Zone to -1. The parameterless new PathAndZone() still gives Path
    /// null and Zone 0.
    /// </summary>
    public PathAndZone(GameObject PathPoint=null, int ZoneNumber=-1)
    {
        Path = PathPoint;
        Zone = ZoneNumber;
    }
}
