/// <summary>
/// Données partagées entre les scènes : le joueur connecté et le score de la mission en cours.
/// </summary>
public static class GlobalController
{
    // "0" means no signed-in user; APIRequest refuses to call the API with it.
    public static string OculusId = "0";
    public static string OculusName = string.Empty;

    public static int Score;
    public static int Shots;
    public static int MissedShots;

    /// <summary>
    /// Called when a mission starts.
    /// </summary>
    public static void ResetScore()
    {
        Score = 0;
        Shots = 0;
        MissedShots = 0;
    }
}
