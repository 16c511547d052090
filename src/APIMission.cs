/*
 * Holds one cached mission from the /missions reply, the server ID used in score routes and its
 * display name.
 */
using System.Text;

public class APIMission
{
    public string LocalId;
    public string Name;
    
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("[LocalId=").Append(LocalId).Append("] - [Name=").Append(Name).Append("]");
        return sb.ToString();
    }
}
