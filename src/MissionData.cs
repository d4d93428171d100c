using System.Collections.Generic;
using Cross;
using NetSocket.Request;

/// <summary>
/// The player's missions as the server sends them, and the mission requests.
/// </summary>
public class MissionData
{
    readonly Dictionary<uint, msg_mis_state> _miss = new Dictionary<uint, msg_mis_state>();
    readonly HashSet<uint> _fin = new HashSet<uint>();
    readonly Dictionary<int, int> _lines = new Dictionary<int, int>();

    public void OnMisState(s2c_mis_state_res msg)
    {
        foreach (msg_mis_state m in msg.miss)
        {
            _miss[m.misid] = m;
        }
        foreach (uint id in msg.fin)
        {
            _fin.Add(id);
            _miss.Remove(id);
        }
        foreach (msg_mis_line l in msg.lines)
        {
            _lines[l.line] = l.proc;
        }
        if (msg.fin.Count > 0)
        {
            GUIManager.MainGUIPanel.ShowMissionDoneEffect();
        }
    }

    /// <summary>The server's answer to accepting a mission (res 0: accepted), told to the player's AI.</summary>
    public void OnAcceptMisRes(s2c_accept_mis_res msg)
    {
        PlayController.Instance.components.aiMgr.onAcceptMis(msg.misid, msg.res == 0);
    }

    /// <summary>The server's answer to handing a mission in (res 0: done), told to the player's AI.</summary>
    public void OnComitMisRes(s2c_comit_mis_res msg)
    {
        PlayController.Instance.components.aiMgr.onCommitMis(msg.misid, msg.res == 0);
    }

    /// <summary>The state of an accepted mission: 0 running, 1 goals met, 2 done (repeat missions); -1 not accepted.</summary>
    public int get_mis_state(uint misid)
    {
        msg_mis_state m;
        return _miss.TryGetValue(misid, out m) ? m.state : -1;
    }

    /// <summary>The goals of the accepted mission are met.</summary>
    public bool is_mis_complete(uint misid)
    {
        return get_mis_state(misid) >= 1;
    }

    /// <summary>The mission was handed in.</summary>
    public bool is_mis_has_complete(uint misid)
    {
        return _fin.Contains(misid);
    }

    /// <summary>The id of the last mission handed in on a mission line; 0 when none.</summary>
    public int get_line_proc(int line)
    {
        int proc;
        _lines.TryGetValue(line, out proc);
        return proc;
    }

    /// <summary>The award fields of a mission's config ({exp, gld, itm[]}), or null.</summary>
    public Variant get_mis_award(uint misid)
    {
        Variant conf = LoadConfigManager.svrMissionConfig.get_mission_conf(misid, PlayerManager.characterInfo.camp);
        return conf == null || conf["awards"] == null ? null : conf["awards"]["award"];
    }

    /// <summary>The player meets the accept checks of the mission (misid 0: no mission).</summary>
    public bool is_canAutoMisForAttchk(uint misid)
    {
        if (misid == 0)
        {
            return false;
        }
        Variant conf = LoadConfigManager.svrMissionConfig.get_mission_conf(misid, PlayerManager.characterInfo.camp);
        return conf != null && PlayerManager.chks.attchk(PlayerManager.characterInfo, conf["accept"]["attchk"]);
    }

    /// <summary>Hands a mission in.</summary>
    public void comit_mis(uint misid, bool dblAwd, bool useYb)
    {
        c2s_comit_mis req = new c2s_comit_mis();
        req.misid = misid;
        req.dbl_awd = dblAwd;
        req.use_yb = useYb;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>The equipment changed in the way data["tp"] names: the server re-checks the goals of that kind.</summary>
    public void equip_change(Variant data)
    {
        _sendGoalCheck(data["tp"]._str, 0);
    }

    /// <summary>The bag count of item tpid changed: the server re-checks the item goals.</summary>
    public void item_change(uint tpid, int cnt)
    {
        _sendGoalCheck("item", tpid);
    }

    void _sendGoalCheck(string tp, uint tpid)
    {
        if (_miss.Count == 0)
        {
            return;
        }
        c2s_mis_goal_chk req = new c2s_mis_goal_chk();
        req.tp = tp;
        req.tpid = tpid;
        NetworkManager.ClientHandle.Send(req);
    }
}

namespace NetSocket.Request
{
    /// <summary>The accepted missions, the ids handed in, and the progress of the mission lines.</summary>
    public class s2c_mis_state_res
    {
        public List<msg_mis_state> miss = new List<msg_mis_state>();
        public List<uint> fin = new List<uint>();
        public List<msg_mis_line> lines = new List<msg_mis_line>();
    }

    public class msg_mis_state
    {
        public uint misid;
        public int state;
    }

    public class msg_mis_line
    {
        public int line;
        public int proc;
    }

    public class s2c_accept_mis_res
    {
        public uint misid;
        public int res;
    }

    public class s2c_comit_mis_res
    {
        public uint misid;
        public int res;
    }

    public class c2s_comit_mis : Iclient_requst
    {
        public uint misid;
        public bool dbl_awd;
        public bool use_yb;
    }

    /// <summary>Asks the server to re-check the goals of kind tp (an equipment change kind, or "item" with tpid).</summary>
    public class c2s_mis_goal_chk : Iclient_requst
    {
        public string tp;
        public uint tpid;
    }
}
