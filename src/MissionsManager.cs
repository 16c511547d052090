using UnityEngine;

/// <summary>
/// Gère les missions : Awake crée les missions avec leurs objectifs, Define the active mission
/// </summary>
public class MissionsManager : MonoBehaviour
{
    public const int NBMISSIONS = 3;
    public static int activeMission = 0;
    public static Mission[] mission;

    // Use this for initialization
    void Awake ()
    {
        mission = new Mission[NBMISSIONS];
        mission[0] = new Mission("First Contact", ObjectivesManager.GetTabObjectives[0]);
        mission[1] = new Mission("Rampage", ObjectivesManager.GetTabObjectives[1]);
        mission[2] = new Mission("Big Fish", ObjectivesManager.GetTabObjectives[2]);
    }
}
