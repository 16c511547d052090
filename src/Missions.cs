/// <summary>
/// Numéros des missions, tels que MissionsManager.activeMission les donne.
/// </summary>
public enum Missions
{
    TUTORIAL = 1
}
