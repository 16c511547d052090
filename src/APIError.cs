/*
 * Carries the failure details for an API call, and its ToString renders all three flags and the
 * message for logging.
 */
using System.Text;

public class APIError
{
    public bool isNetworkError;
    public bool isHttpError;
    /// <summary>
    /// Set only by the client's own checks, such as an out-of-range mission index or the "0" user
    /// ID. Network and HTTP failures leave it false.
    /// </summary>
    public bool isValueError;
    public string message;
    
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("[HttpError=").Append(isHttpError.ToString())
            .Append("] - [NetError=").Append(isNetworkError.ToString())
            .Append("] - [ValueError=").Append(isValueError.ToString())
            .Append("] - [Message=").Append(message).Append("]");
        return sb.ToString();
    }
}
