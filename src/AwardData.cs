using NetSocket.Request;

/// <summary>
/// Rewards: the camp war rank requests (the reply goes to the activity hall) and the welfare info.
/// </summary>
public class AwardData
{
    /// <summary>Asks for the camp war rank of level ltpid (tp 1).</summary>
    public void GetPvpRankInfo(uint ltpid)
    {
        _send(1, ltpid);
    }

    /// <summary>Fetches the camp war rank reward of level ltpid (tp 2).</summary>
    public void GetPvpRankAwd(uint ltpid)
    {
        _send(2, ltpid);
    }

    /// <summary>Asks for the welfare rewards (tp 0).</summary>
    public void SendGetAwardInfo()
    {
        _send(0, 0);
    }

    void _send(int tp, uint ltpid)
    {
        c2s_award req = new c2s_award();
        req.tp = tp;
        req.ltpid = ltpid;
        NetworkManager.ClientHandle.Send(req);
    }
}

namespace NetSocket.Request
{
    public class c2s_award : Iclient_requst
    {
        public int tp;
        public uint ltpid;
    }
}
