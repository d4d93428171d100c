using System;
using System.Collections.Generic;
using Cross;
using NetSocket.Request;

/// <summary>
/// Dungeons, arenas and guild territories: what the server sent of them, and the requests that enter them.
/// </summary>
public class LevelData
{
    /// <summary>The player is inside a level.</summary>
    public bool in_level;
    public int current_lvl;
    public uint current_diff;

    bool _battleSrv;
    s2c_get_lvlmis_res _lvlmis;
    s2c_clanter_res _clanter;
    List<Variant> _records = new List<Variant>();
    readonly Dictionary<uint, msg_lvls_info> _lvls = new Dictionary<uint, msg_lvls_info>();
    readonly Dictionary<uint, msg_lvlshare> _shares = new Dictionary<uint, msg_lvlshare>();
    readonly Dictionary<uint, uint> _clterOwners = new Dictionary<uint, uint>();
    readonly Dictionary<uint, msg_clanter_office_awd> _offices = new Dictionary<uint, msg_clanter_office_awd>();

    public void OnEnterLvl(s2c_enter_lvl_res msg)
    {
        in_level = true;
        current_lvl = (int)msg.ltpid;
        current_diff = msg.diff_lvl;
        _battleSrv = msg.battle_srv;
    }

    public void OnLeaveLvl(s2c_leave_lvl_res msg)
    {
        in_level = false;
        _battleSrv = false;
        GUIManager.CopyEndPanel.expLevelExp += msg.exp;
        GUIManager.MainGUIPanel.ShowFbExpInfo(GUIManager.CopyEndPanel.expLevelExp > 0);
    }

    /// <summary>The player is in a level on the battle server, where the bag cannot be used.</summary>
    public bool IsInBattleSrvLvl()
    {
        return in_level && _battleSrv;
    }

    public void OnLvlInfo(s2c_lvl_info_res msg)
    {
        _lvls[msg.ltpid] = msg.info;
    }

    /// <summary>The player's state in a level, or null when the server sent none.</summary>
    public msg_lvls_info get_lvl_cnt(uint ltpid)
    {
        msg_lvls_info info;
        _lvls.TryGetValue(ltpid, out info);
        return info;
    }

    public void OnLvlmis(s2c_get_lvlmis_res msg)
    {
        _lvlmis = msg;
    }

    /// <summary>The chapter (tower) progress, or null before the server sent it.</summary>
    public s2c_get_lvlmis_res get_lvlmis_data()
    {
        return _lvlmis;
    }

    public void OnLvlShare(s2c_lvlshare_res msg)
    {
        _shares[msg.tp] = msg.share;
    }

    public msg_lvlshare GetLvlShareByTp(uint tp)
    {
        msg_lvlshare share;
        _shares.TryGetValue(tp, out share);
        return share;
    }

    /// <summary>The reward items {id, cnt} of a dungeon's difficulty, from the level config; null when none.</summary>
    public Variant GetItems(int ltpid, int lv)
    {
        Variant conf = LoadConfigManager.svrLevelConfig.get_level_data((uint)ltpid);
        Variant diff = conf == null ? null : LoadConfigManager.Find(conf["diff_lvl"], "lv", lv.ToString());
        return diff == null ? null : diff["item"];
    }

    /// <summary>Enters a dungeon through an npc at a difficulty; costTp is the entry cost type.</summary>
    public void enter_script(uint ltpid, uint npcid, int diff, bool buy, int costTp = 0)
    {
        c2s_create_lvl req = new c2s_create_lvl();
        req.npcid = npcid;
        req.ltpid = ltpid;
        req.diff_lvl = (uint)diff;
        req.cost_tp = costTp;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>A refused dungeon entry that names a team member: the dungeon panel tells whom (res picks the text).</summary>
    public void OnCreateLvlRes(s2c_create_lvl_res msg)
    {
        if (msg.res == 0 || msg.cid == 0)
        {
            return;
        }
        GUIManager.pad_CopyMap.numErr = msg.res;
        RemotePlayerManager.Instance.GetPlayerInfoByCid(msg.cid, (cid, data) => GUIManager.pad_CopyMap.OnGetPlyData(data), 1);
    }

    /// <summary>Asks for the tower's first-pass records; returns those the server sent last.</summary>
    public List<Variant> GetRecord(int tp, int begin, int end)
    {
        c2s_get_lvl_record req = new c2s_get_lvl_record();
        req.tp = tp;
        req.begin = begin;
        req.end = end;
        NetworkManager.ClientHandle.Send(req);
        return _records;
    }

    public void OnLvlRecord(s2c_lvl_record_res msg)
    {
        _records = new List<Variant>();
        foreach (msg_lvl_record r in msg.records)
        {
            _records.Add(APP.createGroup("ltpid", r.ltpid, "name", r.name, "tm", r.tm));
        }
        if (GUIManager.pad_CopyMap.IsShow())
        {
            GUIManager.pad_CopyMap._onTowerBack(_records);
        }
    }

    /// <summary>Asks how many players worship nearby.</summary>
    public void GetWorship()
    {
        NetworkManager.ClientHandle.Send(new c2s_get_worship());
    }

    public void check_in_arena(uint arenaid, bool check_in, bool cross)
    {
        c2s_check_in_arena req = new c2s_check_in_arena();
        req.arenaid = arenaid;
        req.check_in = check_in;
        req.cross = cross;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>Enters the arena level that matching found: para holds arenaid and llid.</summary>
    public void EnterArenaLvl(Variant para)
    {
        c2s_enter_arena_lvl req = new c2s_enter_arena_lvl();
        req.arenaid = para["arenaid"]._uint;
        req.llid = para["llid"]._uint;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>The territory reply (to c2s_clanter tp 1): kept, and shown on the activity hall.</summary>
    public void OnClanterRes(s2c_clanter_res msg)
    {
        _clanter = msg;
        update_clanter_office_info(msg, true);
        GUIManager.ActivityHallPanel.UpdateCltWarInfo(msg);
    }

    /// <summary>The last territory reply (the hall shows one territory at a time), or null.</summary>
    public s2c_clanter_res GetClanTerrInfo(uint clteid, Action<s2c_clanter_res> back)
    {
        if (back != null && _clanter != null)
        {
            back(_clanter);
        }
        return _clanter;
    }

    /// <summary>Keeps the office holders of a territory reply by cid; clear drops the former ones.</summary>
    public void update_clanter_office_info(s2c_clanter_res res, bool clear)
    {
        if (clear)
        {
            _offices.Clear();
        }
        foreach (msg_clanter_show_ply ply in res.show_ply_list)
        {
            msg_clanter_office_awd awd;
            if (!_offices.TryGetValue(ply.cid, out awd))
            {
                awd = new msg_clanter_office_awd();
                awd.state = 1;
                _offices[ply.cid] = awd;
            }
            awd.clanc = (uint)ply.clanc;
        }
    }

    /// <summary>The office and award state (0 fetched) of the holder cid in the office group key, or null.</summary>
    public msg_clanter_office_awd get_clanter_office_info(uint key, int cid)
    {
        msg_clanter_office_awd awd;
        _offices.TryGetValue((uint)cid, out awd);
        return awd;
    }

    /// <summary>Fetches the office award of the office group key (c2s_clanter tp 2).</summary>
    public void get_clter_office_awd(uint key)
    {
        c2s_clanter req = new c2s_clanter();
        req.tp = 2;
        req.clteid = key;
        NetworkManager.ClientHandle.Send(req);
    }

    public void OnClterOfficeAwd(s2c_clter_office_awd_res msg)
    {
        msg_clanter_office_awd awd;
        if (_offices.TryGetValue(msg.cid, out awd))
        {
            awd.state = msg.state;
        }
        GUIManager.ActivityHallPanel.GetAwdRes();
    }

    public void OnClanterOwners(s2c_clanter_owner_res msg)
    {
        foreach (msg_clanter_owner o in msg.clters)
        {
            _clterOwners[o.clteid] = o.clanid;
        }
    }

    /// <summary>The id of the guild holding the territory; 0 when none does.</summary>
    public uint GetClteOwnerClanId(uint clteid)
    {
        uint clanid;
        _clterOwners.TryGetValue(clteid, out clanid);
        return clanid;
    }

    public bool IsCltNotOwn(uint clteid)
    {
        return GetClteOwnerClanId(clteid) == 0;
    }
}

namespace NetSocket.Request
{
    /// <summary>The player entered level ltpid; battle_srv: on the battle server.</summary>
    public class s2c_enter_lvl_res
    {
        public uint ltpid;
        public uint diff_lvl;
        public bool battle_srv;
    }

    /// <summary>The player left the level; exp: the experience the level gave.</summary>
    public class s2c_leave_lvl_res
    {
        public uint exp;
    }

    public class s2c_lvl_info_res
    {
        public uint ltpid;
        public msg_lvls_info info;
    }

    /// <summary>The shared entry counts of the level group tp.</summary>
    public class s2c_lvlshare_res
    {
        public uint tp;
        public msg_lvlshare share;
    }

    /// <summary>The reply to c2s_create_lvl: res 0 entered, else the error and the member (cid) it concerns.</summary>
    public class s2c_create_lvl_res
    {
        public int res;
        public uint cid;
    }

    public class c2s_get_lvl_record : Iclient_requst
    {
        public int tp;
        public int begin;
        public int end;
    }

    public class s2c_lvl_record_res
    {
        public List<msg_lvl_record> records = new List<msg_lvl_record>();
    }

    /// <summary>The first player (name) to pass floor ltpid, at tm.</summary>
    public class msg_lvl_record
    {
        public uint ltpid;
        public string name;
        public uint tm;
    }

    public class c2s_get_worship : Iclient_requst
    {
    }

    /// <summary>The answer to c2s_get_worship: the world level's first player (cid 0: none).</summary>
    public class s2c_get_worship_res
    {
        public uint cid;
    }

    public class s2c_clter_office_awd_res
    {
        public uint cid;
        public uint state;
    }

    public class s2c_clanter_owner_res
    {
        public List<msg_clanter_owner> clters = new List<msg_clanter_owner>();
    }

    public class msg_clanter_owner
    {
        public uint clteid;
        public uint clanid;
    }
}
