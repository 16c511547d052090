/*
 * Holds one score row parsed from the server's BSON replies, with ToString for logging.
 */
using System.Text;

public class APIScore
{
    public string PlayerName;
    public string MissionName;
    public int Points;
    /// <summary>
    /// Kept as the raw createdAt string from the server, not parsed into a date.
    /// </summary>
    public string Timestamp;
    
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("[PlayerName=").Append(PlayerName)
            .Append("] - [MissionName=").Append(MissionName)
            .Append("] - [Points=").Append(Points)
            .Append("] - [Timestamp=").Append(Timestamp).Append("]");
        return sb.ToString();
    }
}
