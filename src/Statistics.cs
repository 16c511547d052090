/// <summary>
/// Serializable tally of play time and kills; UpdateStatistics adds the given amounts to the stored
/// totals rather than replacing them.
/// </summary>
[System.Serializable]
public class Statistics
{
    public Statistics()
    {
        mTimePlayed = 0.0f;
        mKills = 0;
    }

    public Statistics(float timePlayed, int kills)
    {
        mTimePlayed = timePlayed;
        mKills = kills;
    }

    public void UpdateStatistics(float timePlayed, int kills)
    {
        mTimePlayed += timePlayed;
        mKills += kills;
    }

    private float mTimePlayed;
    private int mKills;

}
