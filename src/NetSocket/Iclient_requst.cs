namespace NetSocket.Request
{
    /// <summary>A message the client sends to the server.</summary>
    public interface Iclient_requst
    {
    }
}
