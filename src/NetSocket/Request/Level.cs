using System.Collections.Generic;

namespace NetSocket.Request
{
    /// <summary>A match was found for the cross-server arena.</summary>
    public class s2c_check_in_lvl_res
    {
        public int llid;
        public m_ply m_ply;
    }

    /// <summary>The opponent found by matching.</summary>
    public class m_ply
    {
        public string name;
        public int fcnt;
        public int win;
        public uint pt;
        public uint cwin;
    }

    public class c2s_check_in_arena : Iclient_requst
    {
        public uint arenaid;
        public bool check_in;
        public bool cross;
    }

    /// <summary>The answer to the arena check-in: the player's own arena record.</summary>
    public class s2c_check_in_arena_res
    {
        public m_ply ply;
    }

    public class c2s_enter_arena_lvl : Iclient_requst
    {
        public uint arenaid;
        public uint llid;
    }

    /// <summary>The entries left for the player in each dungeon and difficulty.</summary>
    public class s2c_lvl_cnt_res
    {
        public List<msg_lvl_cnt> lvls = new List<msg_lvl_cnt>();
    }

    public class msg_lvl_cnt
    {
        public uint ltpid;
        public int diff;
        public int free_cnt;
        public int buy_cnt;
    }

    public class c2s_skill_up : Iclient_requst
    {
        public uint skid;
        public int tp;
    }
}
