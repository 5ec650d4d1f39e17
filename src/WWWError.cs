using SyreVik.Network;

/// <summary>
/// What went wrong with a server request: a network or HTTP failure, an answer that is not JSON,
/// or an error code the server put in its answer.
/// </summary>
public class WWWError
{
    public int ID;
    public string Message;

    public WWWError(int inId, string inMessage)
    {
        ID = inId;
        Message = inMessage;
    }

    public WWWError(NetworkErrorCode inCode, string inMessage) : this((int)inCode, inMessage)
    {
    }

    public override string ToString()
    {
        return "WWWError " + ID + ": " + Message;
    }
}
