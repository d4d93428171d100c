using System.Collections.Generic;
using Cross;
using NetSocket.Request;

/// <summary>The kinds of the activity messages (c2s_ract and s2c_get_ract_res tp).</summary>
public enum E_RankActInfoType
{
    E_RankAct_RankGetInfoReq = 1,
    E_RankAct_GetAwdRes = 2,
    E_AwdAct_GetInfoReq = 3,
    E_AwdAct_RecInfoAck = 4,
    E_GetYbActInfoReq = 5,
    E_GetYbActAwdRes = 6,
    E_Castaway_GetInfoReq = 7,
    E_Getcastawayacttmchkrt_get_info_req = 8,
    E_Getcastawayacttmchkrt_send_awd_req = 9,
    E_Getcastawayacttmchkrt_set_rem_req = 10,
    E_Getcastawayacttmchkrt_getplybetinfo_req = 11,
}

/// <summary>Whether the first-place reward of an activity was fetched (s2c_get_ract_res fget).</summary>
public enum E_fget
{
    FGET_NOGET = 0,
    FGET_FGET = 1,
}

/// <summary>
/// The opening-server, merge-server and shopping activities: their replies, times and claimable counts.
/// </summary>
public class NewActivityData
{
    public const string TYPE_KFACT = "kfact";
    public const string TYPE_HFACT = "hfact";
    public const string TYPE_ACT1 = "act1";

    /// <summary>Claimable targets of each opening-server activity, by its place in the config.</summary>
    public Dictionary<int, int> cntKfCanGets = new Dictionary<int, int>();

    readonly List<uint> _kfIds = new List<uint>();
    readonly Dictionary<uint, s2c_get_ract_res> _acts = new Dictionary<uint, s2c_get_ract_res>();

    public void GetActivityRes(s2c_get_ract_res msg)
    {
        _acts[msg.ractid] = msg;
        int idx = _kfIds.IndexOf(msg.ractid);
        if (idx < 0)
        {
            return;
        }
        int cnt = 0;
        foreach (awdacts act in msg.target_acts)
        {
            cnt += act.tar.FindAll(t => t.leftcnt > 0 && !t.selfgot).Count;
        }
        cntKfCanGets[idx] = cnt;
        GUIManager.MainGUIPanel.ShowUIRemind();
    }

    public void GetKfactData()
    {
        _kfIds.Clear();
        cntKfCanGets.Clear();
        foreach (uint id in _request(TYPE_KFACT))
        {
            cntKfCanGets[_kfIds.Count] = 0;
            _kfIds.Add(id);
        }
    }

    public void GetHfactData()
    {
        _request(TYPE_HFACT);
    }

    public void GetAct1Data()
    {
        _request(TYPE_ACT1);
    }

    public void GetShopingActData()
    {
        _request(ActivityData.TYPE_SHOPPING);
    }

    /// <summary>Asks the state of every activity of the config type; gives their ids.</summary>
    List<uint> _request(string type)
    {
        List<uint> ids = new List<uint>();
        Variant confs = LoadConfigManager.svrGeneralConfig.GetActConfByType(type);
        if (confs == null)
        {
            return ids;
        }
        foreach (Variant conf in confs._intDct)
        {
            c2s_ract req = new c2s_ract();
            req.tp = (int)E_RankActInfoType.E_AwdAct_GetInfoReq;
            req.ractid = conf["id"]._uint;
            NetworkManager.ClientHandle.Send(req);
            ids.Add(req.ractid);
        }
        return ids;
    }

    /// <summary>Every time window (tmchk) of the activity has ended.</summary>
    public bool IsActOver(Variant act)
    {
        if (act == null || !act.ContainsKey("tmchk"))
        {
            return false;
        }
        foreach (Variant t in act["tmchk"]._arr)
        {
            if (!t.ContainsKey("te") || _elapsed(t) <= (long)t["te"])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>A time window (tmchk) of the activity has begun; an activity without one always has.</summary>
    public bool IsActStart(Variant act)
    {
        if (act == null || !act.ContainsKey("tmchk"))
        {
            return true;
        }
        foreach (Variant t in act["tmchk"]._arr)
        {
            if (!t.ContainsKey("tb") || _elapsed(t) >= (long)t["tb"])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Seconds since the window's start: tp 1 the server opening, tp 2 the merge, else absolute.</summary>
    static long _elapsed(Variant t)
    {
        long start = t["tp"]._int == 1 ? GameDataManager.activityData.firstracttmt : t["tp"]._int == 2 ? GameDataManager.activityData.combracttm : 0;
        return NetSocket.Connection.cur_server_tm / 1000 - start;
    }
}

namespace NetSocket.Request
{
    /// <summary>An activity request; tp is an E_RankActInfoType.</summary>
    public class c2s_ract : Iclient_requst
    {
        public int tp;
        public uint ractid;
    }
}
