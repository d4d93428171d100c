using NetSocket.Request;

/// <summary>
/// The online-time and offline-experience rewards: their requests.
/// </summary>
public class OlAwardData
{
    /// <summary>Asks for the online time reward state (tp 1).</summary>
    public void GetChaOLTm()
    {
        _send(1);
    }

    /// <summary>Asks for the experience left from offline time (tp 2).</summary>
    public void GetUndoExp()
    {
        _send(2);
    }

    void _send(int tp)
    {
        c2s_olawd req = new c2s_olawd();
        req.tp = tp;
        NetworkManager.ClientHandle.Send(req);
    }
}

namespace NetSocket.Request
{
    public class c2s_olawd : Iclient_requst
    {
        public int tp;
    }
}
