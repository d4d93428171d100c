using System.Collections.Generic;

namespace NetSocket.Request
{
    public class c2s_join_team_req : Iclient_requst
    {
        public uint tid;
        public uint ltpid;
        public int npcid;
        public uint ldiff;
    }

    public class c2s_confirm_join_team_req : Iclient_requst
    {
        public uint cid;
        public bool accept;
    }

    public class c2s_invite_join_team : Iclient_requst
    {
        public uint cid;
        public string msg;
    }

    /// <summary>The requests to join the player's team.</summary>
    public class s2c_team_join_reqs
    {
        public List<team_join_reqs> reqs = new List<team_join_reqs>();
    }
}

/// <summary>A team in a team list.</summary>
public class team_info
{
    public uint tid;
    public uint ltpid;
    public uint ldiff;
    public string lname;
    public uint llevel;
    public uint lcarr;
    public uint lsex;
    public uint camp;
    public uint curcnt;
}

/// <summary>A player in a list of join requests, invitable or nearby players.</summary>
public class team_join_reqs
{
    public uint cid;
    public string name;
    public uint level;
    public uint carr;
    public uint sex;
    public uint camp;
    public uint sameteam;
}
