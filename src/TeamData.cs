using System.Collections.Generic;
using NetSocket.Request;

/// <summary>
/// The player's team as the server sends it, and the team requests.
/// </summary>
public class TeamData
{
    /// <summary>The requests to join the player's team.</summary>
    public List<team_join_reqs> join_reqs = new List<team_join_reqs>();

    public void OnJoinReqs(s2c_team_join_reqs msg)
    {
        join_reqs = msg.reqs;
    }

    public void join_team_req(uint tid, uint ltpid, int npcid, uint ldiff)
    {
        c2s_join_team_req req = new c2s_join_team_req();
        req.tid = tid;
        req.ltpid = ltpid;
        req.npcid = npcid;
        req.ldiff = ldiff;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>Answers a join request; the request is answered and leaves the list.</summary>
    public void cofirm_join_team_req(uint cid, bool accept)
    {
        c2s_confirm_join_team_req req = new c2s_confirm_join_team_req();
        req.cid = cid;
        req.accept = accept;
        NetworkManager.ClientHandle.Send(req);
        join_reqs.RemoveAll(r => r.cid == cid);
    }

    public void invite_join_team(uint cid, string msg)
    {
        c2s_invite_join_team req = new c2s_invite_join_team();
        req.cid = cid;
        req.msg = msg;
        NetworkManager.ClientHandle.Send(req);
    }
}
