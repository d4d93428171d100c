using NetSocket.Request;

/// <summary>
/// General player settings sent to the server.
/// </summary>
public class GeneralData
{
    /// <summary>Sets the PK state (the index in the PK list).</summary>
    public void SendPKState(uint pkState, int tp)
    {
        c2s_pk_state req = new c2s_pk_state();
        req.pk_state = pkState;
        req.tp = tp;
        NetworkManager.ClientHandle.Send(req);
    }
}

namespace NetSocket.Request
{
    public class c2s_pk_state : Iclient_requst
    {
        public uint pk_state;
        public int tp;
    }
}
