using System;
using System.Collections.Generic;
using NetSocket.Request;

/// <summary>
/// The player's guild as the server sends it, other guilds' base info, and the guild requests.
/// </summary>
public class ClanData
{
    /// <summary>The guild ranks (clanc).</summary>
    public const int LEADER = 1;
    public const int PRESBYTER = 2;
    public const int ZHANGLAO = 3;
    public const int HUFA = 4;

    clan_base_info _baseInfo;
    self_clan_infoC _selfInfo;
    List<clan_plysC> _plys = new List<clan_plysC>();
    List<msg_clan_req> _reqs = new List<msg_clan_req>();
    readonly Dictionary<uint, clan_base_info> _infos = new Dictionary<uint, clan_base_info>();
    readonly Dictionary<uint, Action<uint, clan_base_info>> _backs = new Dictionary<uint, Action<uint, clan_base_info>>();

    /// <summary>Keeps a guild's base info (the own guild's apart) and answers who asked for it.</summary>
    public void OnGetClanInfo(s2c_get_clan_info_res msg)
    {
        _infos[msg.clanid] = msg.info;
        if (msg.clanid == PlayerManager.characterInfo._clanid)
        {
            _baseInfo = msg.info;
        }
        Action<uint, clan_base_info> back;
        if (_backs.TryGetValue(msg.clanid, out back))
        {
            _backs.Remove(msg.clanid);
            back(msg.clanid, msg.info);
        }
    }

    public void OnClanPlys(s2c_clan_plys_res msg)
    {
        _plys = msg.plys;
    }

    public void OnSelfClanInfo(s2c_self_clan_info_res msg)
    {
        _selfInfo = msg.info;
    }

    /// <summary>The requests to join the guild; a pending one lights the guild dot on the HUD.</summary>
    public void OnClanReqs(s2c_clan_reqs_res msg)
    {
        _reqs = msg.reqs;
        GUIManager.MainGUIPanel.RedBack(_reqs.Count > 0, 1);
    }

    public clan_base_info GetClanBaseInfo()
    {
        return _baseInfo;
    }

    /// <summary>The player's own guild values (contribution), or null before the server sent them.</summary>
    public self_clan_infoC GetSelfInfo()
    {
        return _selfInfo;
    }

    public List<clan_plysC> GetClanPlys()
    {
        return _plys;
    }

    /// <summary>The player's own rank (clanc) in the guild, or 0 when not among the members.</summary>
    public int GetSelfClanc()
    {
        uint cid = PlayerManager.characterInfo.cid;
        clan_plysC self = _plys.Find(p => p.cid == cid);
        return self == null ? 0 : (int)self.clanc;
    }

    public bool selfIsClanLeader()
    {
        uint cid = PlayerManager.characterInfo.cid;
        return _plys.Exists(p => p.cid == cid && p.clanc == LEADER);
    }

    /// <summary>Gives a guild's base info to back, at once when known, else when the server answers.</summary>
    public void get_claninfo_by_clanid(uint clanid, Action<uint, clan_base_info> back)
    {
        clan_base_info info;
        if (_infos.TryGetValue(clanid, out info))
        {
            back(clanid, info);
            return;
        }
        _backs[clanid] = back;
        c2s_get_clan_info req = new c2s_get_clan_info();
        req.clanid = clanid;
        NetworkManager.ClientHandle.Send(req);
    }

    public void get_clan_reqs()
    {
        NetworkManager.ClientHandle.Send(new c2s_get_clan_reqs());
    }

    /// <summary>Changes a guild text; tp 2 is the notice.</summary>
    public void change_clan_info(uint tp, string text)
    {
        c2s_change_clan_info req = new c2s_change_clan_info();
        req.tp = tp;
        req.text = text;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>1: players join without approval; 0: requests must be approved.</summary>
    public void ChangeClanDirectJoin(int directJoin)
    {
        c2s_clan_direct_join req = new c2s_clan_direct_join();
        req.direct_join = directJoin;
        NetworkManager.ClientHandle.Send(req);
    }

    public void dismis_clan()
    {
        NetworkManager.ClientHandle.Send(new c2s_dismis_clan());
    }

    public void leave_clan()
    {
        NetworkManager.ClientHandle.Send(new c2s_leave_clan());
    }

    /// <summary>Impeaches the leader cid, using the item tpid.</summary>
    public void fire_clan_leader(uint cid, uint tpid)
    {
        c2s_fire_clan_leader req = new c2s_fire_clan_leader();
        req.cid = cid;
        req.tpid = tpid;
        NetworkManager.ClientHandle.Send(req);
    }
}

namespace NetSocket.Request
{
    public class s2c_clan_plys_res
    {
        public List<clan_plysC> plys = new List<clan_plysC>();
    }

    public class s2c_self_clan_info_res
    {
        public self_clan_infoC info;
    }

    public class s2c_clan_reqs_res
    {
        public List<msg_clan_req> reqs = new List<msg_clan_req>();
    }

    /// <summary>A player asking to join the guild.</summary>
    public class msg_clan_req
    {
        public uint cid;
        public string name;
        public uint level;
    }

    public class c2s_get_clan_info : Iclient_requst
    {
        public uint clanid;
    }

    public class c2s_get_clan_reqs : Iclient_requst
    {
    }

    public class c2s_change_clan_info : Iclient_requst
    {
        public uint tp;
        public string text;
    }

    public class c2s_clan_direct_join : Iclient_requst
    {
        public int direct_join;
    }

    public class c2s_dismis_clan : Iclient_requst
    {
    }

    public class c2s_leave_clan : Iclient_requst
    {
    }

    public class c2s_fire_clan_leader : Iclient_requst
    {
        public uint cid;
        public uint tpid;
    }
}
