using System.Collections.Generic;

namespace NetSocket.Request
{
    /// <summary>The player's accepted quests, sent whole whenever they change.</summary>
    public class s2c_mis_list
    {
        public List<msg_mis> mis = new List<msg_mis>();
    }

    /// <summary>An accepted quest: rmistype is its daily kind (1 the role daily, 2 the Rj daily, 0 a main or extra quest); goal holds the counts done per target id.</summary>
    public class msg_mis
    {
        public uint id;
        public uint rmistype;
        public List<msg_mis_goal> goal = new List<msg_mis_goal>();
    }

    public class msg_mis_goal
    {
        public uint id;
        public uint cnt;
    }

    /// <summary>The player's state of a daily repeat quest; tp 1 the role daily, 2 the Rj daily.</summary>
    public class s2c_rmis_info
    {
        public uint tp;
        public uint rmis;
        public uint misid;
        public uint fincnt;
        public bool accepted;
        public bool complete_all;
        public msg_rmis_appgoal appgoal = new msg_rmis_appgoal();
    }

    /// <summary>The reward roll of a daily quest: reward id, star quality (0 not rolled), quality groups and the gold cost of a re-roll.</summary>
    public class msg_rmis_appgoal
    {
        public uint id;
        public uint qual;
        public List<uint> qual_grp = new List<uint>();
        public uint rgld;
    }

    /// <summary>Asks for the player's state of a daily repeat quest.</summary>
    public class c2s_get_rmis_info : Iclient_requst
    {
        public uint rmis;
    }

    /// <summary>Re-rolls the star quality of a daily repeat quest; cost_tp 1 pays yb, 2 gold.</summary>
    public class c2s_refresh_rmis_qual : Iclient_requst
    {
        public uint rmis;
        public uint cost_tp;
    }
}
