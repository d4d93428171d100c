using System.Collections.Generic;
using Cross;
using NetSocket.Request;

/// <summary>
/// The player's quests: the accepted quests and the two daily repeat quests as the server sends
/// them, their goal texts, and the requests and auto-run that the task panel starts.
/// </summary>
public class MissionManager
{
    /// <summary>The player's state of the role daily and the Rj daily: {rmis, misid, fincnt, appgoal{id, qual, qual_grp, rgld}}.</summary>
    public Variant _playerRmisInfo;
    public Variant _playerRjRmisInfo;
    /// <summary>The daily quest config shown by the task panel ({rmis, misid, ...}).</summary>
    public Variant _dailyMissionData;
    public Variant _dailyRjMissionData;
    /// <summary>What the task panel showed last.</summary>
    public Variant _lastData = new Variant();
    public Variant _lastRjData = new Variant();
    public bool curMisAccept;
    public bool curRjMisAccept;
    public bool _completeAll;
    public bool _RjMissCompleteAll;
    /// <summary>The highest star quality of a daily quest.</summary>
    public uint _max_qual = 5;

    readonly Dictionary<uint, msg_mis> _mis = new Dictionary<uint, msg_mis>();

    /// <summary>Keeps the accepted quests and hands the task panel its quest list.</summary>
    public void OnMisList(s2c_mis_list msg)
    {
        _mis.Clear();
        List<Variant> content = new List<Variant>();
        List<Variant> track = new List<Variant>();
        foreach (msg_mis m in msg.mis)
        {
            _mis[m.id] = m;
            Variant conf = LoadConfigManager.svrMissionConfig.get_mission_conf(m.id, PlayerManager.characterInfo.camp);
            MissionTrackType tp = MissionTrackType.mistype_ext;
            if (m.rmistype > 0)
            {
                tp = MissionTrackType.mistype_daily;
            }
            else if (conf != null && (int)conf["misline"] == 1)
            {
                tp = MissionTrackType.mistype_main;
                PlayerManager.characterInfo.cur_mission_id = (int)m.id;
            }
            Variant line = APP.createGroup("type", (int)tp, "misid", m.id);
            if (m.rmistype > 0)
            {
                line["rmistype"] = (int)m.rmistype;
            }
            content.Add(line);
            // The HUD's tracker: the main line is type 2, the others branch stories (7), each linked to its auto-run.
            track.Add(APP.createGroup("type", tp == MissionTrackType.mistype_main ? 2 : 7, "tp", (int)m.id,
                "str", "[url=AutoMis_" + m.id + "]" + LoadConfigManager.svrMissionConfig.getMisName(m.id) + "[/url]"));
        }
        GUIManager.TaskPanel.SetTaskContent(content);
        GUIManager.MainGUIPanel.SetTaskTrack(track);
    }

    /// <summary>Keeps the state of a daily quest and redraws it when the task panel shows that daily.</summary>
    public void OnRmisInfo(s2c_rmis_info msg)
    {
        Variant quals = new Variant();
        foreach (uint q in msg.appgoal.qual_grp)
        {
            quals.pushBack(q);
        }
        Variant appgoal = APP.createGroup("id", msg.appgoal.id, "qual_grp", quals, "rgld", msg.appgoal.rgld);
        if (msg.appgoal.qual > 0)
        {
            appgoal["qual"] = msg.appgoal.qual;
        }
        if (quals.Count > 0)
        {
            _max_qual = (uint)quals.Count;
        }
        Variant info = APP.createGroup("rmis", msg.rmis, "misid", msg.misid, "fincnt", msg.fincnt, "appgoal", appgoal);
        if (msg.tp == 2)
        {
            _playerRjRmisInfo = info;
            curRjMisAccept = msg.accepted;
            _RjMissCompleteAll = msg.complete_all;
            if (_dailyRjMissionData != null && GUIManager.TaskPanel.currType == 1)
            {
                refreshRjMission();
            }
        }
        else
        {
            _playerRmisInfo = info;
            curMisAccept = msg.accepted;
            _completeAll = msg.complete_all;
            if (_dailyMissionData != null && GUIManager.TaskPanel.currType == 2)
            {
                _refreshDailyMission();
            }
        }
    }

    /// <summary>Shows the role daily on the task panel, asking the server for its state first if none came yet.</summary>
    public void _refreshDailyMission()
    {
        if (_playerRmisInfo == null)
        {
            NetworkManager.ClientHandle.Send(new c2s_get_rmis_info { rmis = _dailyMissionData["rmis"]._uint });
            return;
        }
        _dailyMissionData["misid"] = _playerRmisInfo["misid"];
        TaskPanel panel = GUIManager.TaskPanel;
        panel.setAwdData();
        panel.setGoalData();
        panel.changeLabel();
    }

    /// <summary>Shows the Rj daily on the task panel, asking the server for its state first if none came yet.</summary>
    public void refreshRjMission()
    {
        if (_playerRjRmisInfo == null)
        {
            NetworkManager.ClientHandle.Send(new c2s_get_rmis_info { rmis = _dailyRjMissionData["rmis"]._uint });
            return;
        }
        _dailyRjMissionData["misid"] = _playerRjRmisInfo["misid"];
        TaskPanel panel = GUIManager.TaskPanel;
        panel.setRjAwdData();
        panel.setRjGoalData();
        panel.changeRjLabel();
    }

    /// <summary>Re-rolls the role daily's star quality, paid with yb.</summary>
    public void refreshStarByYb()
    {
        NetworkManager.ClientHandle.Send(new c2s_refresh_rmis_qual { rmis = _dailyMissionData["rmis"]._uint, cost_tp = 1 });
    }

    /// <summary>Re-rolls the Rj daily's star quality, paid with the appgoal's rgld gold.</summary>
    public void _refreshRjMissStar(Variant appgoal)
    {
        if (PlayerManager.characterInfo.gold < appgoal["rgld"]._int)
        {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("firstcharge", "notenoughmoney"), PopTipMsgType.SYSMSG_TYPE_MIDMSG);
            return;
        }
        NetworkManager.ClientHandle.Send(new c2s_refresh_rmis_qual { rmis = _dailyRjMissionData["rmis"]._uint, cost_tp = 2 });
    }

    /// <summary>Whether the quest is in the list of accepted quests.</summary>
    public bool IsAccepted(uint misid)
    {
        return _mis.ContainsKey(misid);
    }

    /// <summary>Lets the player's AI run the quest.</summary>
    public void AutoMis(uint misid)
    {
        if (PlayController.Instance == null)
        {
            return;
        }
        AImgr ai = PlayController.Instance.components.aiMgr;
        ai.stop();
        ai.doAct(new AIActDoMission(APP.createGroup("misid", misid)));
    }

    /// <summary>Whether an unfinished accepted quest collects the item (by its tpid).</summary>
    public bool IsMissionColiTm(Variant item)
    {
        foreach (uint misid in _mis.Keys)
        {
            Variant conf = LoadConfigManager.svrMissionConfig.get_mission_conf(misid, PlayerManager.characterInfo.camp);
            if (conf == null || conf["goal"] == null || !conf["goal"].ContainsKey("colitm") || GameDataManager.missionData.is_mis_complete(misid))
            {
                continue;
            }
            foreach (Variant g in conf["goal"]["colitm"]._arr)
            {
                if (g["tpid"]._uint == item["tpid"]._uint)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The goal of a quest config as {complete, str}: one line per target, "name done/needed" from
    /// the language table mission/goal_{kind}, in the colour given, linked to AutoMis_{id} when a
    /// click handler is given. progress ({target id: count}) replaces the kept counts when given.
    /// </summary>
    public Variant get_goal_detail(Variant conf, Variant progress, string color, string clickFun, bool accepted, string overFun, string outFun)
    {
        uint misid = conf["id"]._uint;
        bool complete = accepted && GameDataManager.missionData.is_mis_complete(misid);
        string text = string.Empty;
        Variant goal = conf["goal"];
        if (goal != null)
        {
            foreach (string kind in goal.StrKeys)
            {
                foreach (Variant g in goal[kind]._arr)
                {
                    uint id = g.ContainsKey("monid") ? g["monid"]._uint : g.ContainsKey("tpid") ? g["tpid"]._uint : (uint)g["npcid"];
                    string table = kind == "kilmon" ? "monsterName" : g.ContainsKey("tpid") ? "itemname" : "npcName";
                    // A goal without a count (a talk) is one thing to do.
                    uint cnt = g.ContainsKey("cnt") ? g["cnt"]._uint : 1;
                    uint done = complete ? cnt : goal_cnt(misid, id, progress);
                    string line = DebugTrace.Printf(SystemManager.database.GetLanguagePark("mission", "goal_" + kind),
                        SystemManager.database.GetLanguagePark(table, id.ToString()), done.ToString(), cnt.ToString());
                    text += (text.Length > 0 ? "\n" : string.Empty) + line;
                }
            }
        }
        string str = "[" + color.TrimStart('#') + "]" + text + "[-]";
        if (!string.IsNullOrEmpty(clickFun))
        {
            str = "[url=AutoMis_" + misid + "]" + str + "[/url]";
        }
        return APP.createGroup("complete", complete, "str", str);
    }

    /// <summary>The link that flies the player to the quest's NPC (fly_{npcid}_{misid}), named by the language text mission/{type}.</summary>
    public string get_npc_trans_event(uint npcid, uint misid, string clickFun, string type)
    {
        return " [url=" + type + "_" + npcid + "_" + misid + "][u]" + SystemManager.database.GetLanguagePark("mission", type) + "[/u][/url]";
    }

    uint goal_cnt(uint misid, uint id, Variant progress)
    {
        if (progress != null)
        {
            return (uint)progress[id.ToString()];
        }
        msg_mis m;
        if (_mis.TryGetValue(misid, out m))
        {
            foreach (msg_mis_goal g in m.goal)
            {
                if (g.id == id)
                {
                    return g.cnt;
                }
            }
        }
        return 0;
    }
}

/// <summary>
/// The group of a quest in the task panel's list (the language keys mis_type_1/2/4 name them).
/// </summary>
public enum MissionTrackType
{
    mistype_main = 1,
    mistype_ext = 2,
    mistype_daily = 4,
}
