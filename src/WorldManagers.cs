using System;
using System.Collections.Generic;
using NetSocket.Request;
using UnityEngine;

public enum SpecialNameColorType
{
    none,
    yellow,
    blue
}

/// <summary>The monsters in the scene, by iid, and the monster flags of data/maps.xml.</summary>
public class MonsterManager
{
    public static MonsterManager Instance = new MonsterManager();

    public Dictionary<uint, MonsterController> MonsterControllers = new Dictionary<uint, MonsterController>();
    /// <summary>The graves of killed bosses by mid, with their label slots.</summary>
    readonly Dictionary<uint, KeyValuePair<GameObject, int>> _graves = new Dictionary<uint, KeyValuePair<GameObject, int>>();

    /// <summary>A monster the server shows: a controller on its tile; a gathering point offers the HUD's collect icon.</summary>
    public MonsterController Spawn(uint iid, uint mid, float x, float z, bool collect = false, bool friend = false)
    {
        MonsterController mon = new GameObject("monster " + iid).AddComponent<MonsterController>();
        mon.ObType = ObjectType.Monster;
        mon.IID = iid;
        mon._info.iid = iid;
        mon._info.mid = mid;
        mon.IsCollect = collect;
        mon.allianceType = friend ? AllianceType.FriendMonster : AllianceType.EnemyMonster;
        mon.Name = SystemManager.database.GetLanguagePark("monsterName", mid.ToString());
        mon.Spawn(x, z);
        mon.AddHeadLabel(0, (int)mid);
        MonsterControllers[iid] = mon;
        if (collect)
        {
            GUIManager.MainGUIPanel.OpenCollectAPP(new AIActCollectPickItem(APP.createGroup("iid", iid)), true, mon.CacheTrans.position);
        }
        KeyValuePair<GameObject, int> grave;
        if (_graves.TryGetValue(mid, out grave))
        {
            _graves.Remove(mid);
            GUIManager.headsDisplay.RemoveHeadInfo_bossgrave(grave.Value);
            UnityEngine.Object.Destroy(grave.Key);
        }
        return mon;
    }

    /// <summary>A monster leaves the scene; a killed one is reported to the player's AI.</summary>
    public void Remove(uint iid, bool killed)
    {
        MonsterController mon;
        if (!MonsterControllers.TryGetValue(iid, out mon))
        {
            return;
        }
        MonsterControllers.Remove(iid);
        mon.ObState = ObjectState.Death;
        mon.RemoveHeadLabel();
        if (mon.IsCollect)
        {
            // The icon goes only when no gathering point is left in view; else it offers one still there.
            MonsterController other = null;
            foreach (MonsterController m in MonsterControllers.Values)
            {
                if (m.IsCollect)
                {
                    other = m;
                }
            }
            if (other != null)
            {
                GUIManager.MainGUIPanel.OpenCollectAPP(new AIActCollectPickItem(APP.createGroup("iid", other.IID)), true, other.CacheTrans.position);
            }
            else
            {
                GUIManager.MainGUIPanel.OpenCollectAPP(null, false, Vector3.zero);
            }
        }
        if (killed && IsDropDownBoss(mon._info.mid) && !_graves.ContainsKey(mon._info.mid))
        {
            // A killed boss leaves its grave until it comes back.
            GameObject grave = new GameObject("grave " + mon._info.mid);
            grave.transform.position = mon.CacheTrans.position;
            int index = GUIManager.headsDisplay.AddHeadInfo_bossgrave(grave, mon.Name, null);
            _graves[mon._info.mid] = new KeyValuePair<GameObject, int>(grave, index);
            GUIManager.headsDisplay.UpdateHeadinfoContent_bossgrave(index, SystemManager.database.GetLanguagePark("bossgrave", "killed"));
        }
        UnityEngine.Object.Destroy(mon.gameObject);
        if (killed && PlayController.Instance != null)
        {
            PlayController.Instance.components.aiMgr.onKillMon((int)mon._info.mid);
        }
    }

    public bool IsDropDownBoss(uint mid)
    {
        return MapManager.Instance.WorldData("monster", "mid", mid.ToString(), "dropdownboss") == "1";
    }

    public SpecialNameColorType CheckMonNameColorSpecial(int mid)
    {
        string color = MapManager.Instance.WorldData("monster", "mid", mid.ToString(), "namecolor");
        return color == null ? SpecialNameColorType.none : (SpecialNameColorType)Enum.Parse(typeof(SpecialNameColorType), color);
    }
}

/// <summary>The NPCs of the current map, created on first use at their place in data/maps.xml.</summary>
public class NpcManager
{
    public static NpcManager Instance = new NpcManager();

    readonly Dictionary<uint, NPCController> _npcs = new Dictionary<uint, NPCController>();

    /// <summary>The NPC of an id on the current map, or null.</summary>
    public NPCController GetNpc(uint npcid)
    {
        NPCController npc;
        if (_npcs.TryGetValue(npcid, out npc) && npc != null)
        {
            return npc;
        }
        Map_npcInfo info = MapManager.Instance.get_NPC((int)npcid);
        if (info == null || info.mapid != MapManager.Instance.currentId)
        {
            return null;
        }
        npc = new GameObject("npc " + npcid).AddComponent<NPCController>();
        npc.ObType = ObjectType.Npc;
        npc.IID = npcid + 100000000u;
        npc.Name = SystemManager.database.GetLanguagePark("npcName", npcid.ToString());
        npc.Spawn(info.x, info.y);
        npc.AddHeadLabel();
        _npcs[npcid] = npc;
        return npc;
    }

    /// <summary>The map changes: the NPCs of the old one go.</summary>
    public void Clear()
    {
        foreach (NPCController npc in _npcs.Values)
        {
            if (npc != null)
            {
                npc.RemoveHeadLabel();
                UnityEngine.Object.Destroy(npc.gameObject);
            }
        }
        _npcs.Clear();
    }
}

/// <summary>Another player near the local one.</summary>
public class RemotePlayerInfo
{
    public uint cid;
    public uint iid;
    public string name;
    public uint carr;
    public uint sex;
    public uint camp;
    public uint level;
    public int hp;
    public int max_hp;
    public BaseController controller;
}

/// <summary>
/// The other players in the scene (by iid), the player queries sent to the server with their pending callbacks, and following.
/// </summary>
public class RemotePlayerManager
{
    public static RemotePlayerManager Instance = new RemotePlayerManager();

    public Dictionary<uint, RemotePlayerInfo> RemotePlayerInfos = new Dictionary<uint, RemotePlayerInfo>();
    public Dictionary<uint, Action<uint, s2c_query_ply_info_res>> backActlist = new Dictionary<uint, Action<uint, s2c_query_ply_info_res>>();
    readonly Queue<uint> _pending = new Queue<uint>();
    uint _followId;

    /// <summary>A player comes into view: a controller at its tile, in place of the one it had.</summary>
    public void AddPlayer(RemotePlayerInfo info, float x, float z)
    {
        RemotePlayerInfo old;
        if (RemotePlayerInfos.TryGetValue(info.iid, out old))
        {
            old.controller.RemoveHeadLabel();
            UnityEngine.Object.Destroy(old.controller.gameObject);
        }
        info.controller = new GameObject("player " + info.cid).AddComponent<BaseController>();
        info.controller.ObType = ObjectType.RemoteCharacter;
        info.controller.IID = info.iid;
        info.controller.Name = info.name;
        info.controller.allianceType = AllianceOf(info);
        info.controller.Spawn(x, z);
        info.controller.AddHeadLabel(info.camp);
        RemotePlayerInfos[info.iid] = info;
    }

    /// <summary>A player of the player's team is a teammate, one of the other camp an enemy (camp 0 is none).</summary>
    AllianceType AllianceOf(RemotePlayerInfo info)
    {
        if (GameDataManager.teamData.teammates.Exists(t => t.cid == info.cid))
        {
            return AllianceType.TeammateCharacter;
        }
        uint camp = PlayerManager.characterInfo.camp;
        return camp != 0 && info.camp != 0 && info.camp != camp ? AllianceType.EnemyCharacter : AllianceType.None;
    }

    /// <summary>The team or the player's camp changed: the players in view are friend or foe anew, their names coloured so.</summary>
    public void UpdateAlliance()
    {
        foreach (RemotePlayerInfo info in RemotePlayerInfos.Values)
        {
            info.controller.allianceType = AllianceOf(info);
            GUIManager.headsDisplay.UpdateHeadDisplay(info.controller);
        }
    }

    public void RemovePlayer(uint iid)
    {
        RemotePlayerInfo info;
        if (RemotePlayerInfos.TryGetValue(iid, out info))
        {
            RemotePlayerInfos.Remove(iid);
            info.controller.RemoveHeadLabel();
            UnityEngine.Object.Destroy(info.controller.gameObject);
        }
        if (_followId == iid)
        {
            _followId = 0;
        }
    }

    /// <summary>Asks the server for a player's details; the answer goes to the callback kept in backActlist.</summary>
    public void GetPlayerInfoByCid(uint cid, Action<uint, s2c_query_ply_info_res> callback, int tp, bool showTip = false, bool withEquip = false)
    {
        backActlist[cid] = callback;
        _pending.Enqueue(cid);
        NetworkManager.ClientHandle.Send(new c2s_query_ply_info { cid = cid, tp = tp, show_tip = showTip, with_equip = withEquip });
    }

    /// <summary>The server's answer to the oldest query still open.</summary>
    public void OnQueryPlyInfoRes(s2c_query_ply_info_res res)
    {
        if (_pending.Count == 0)
        {
            return;
        }
        uint cid = _pending.Dequeue();
        Action<uint, s2c_query_ply_info_res> callback;
        if (backActlist.TryGetValue(cid, out callback))
        {
            callback(cid, res);
        }
    }

    /// <summary>The iid of a player in view, or 0.</summary>
    public uint get_iid_by_cid(uint cid)
    {
        foreach (KeyValuePair<uint, RemotePlayerInfo> pair in RemotePlayerInfos)
        {
            if (pair.Value.cid == cid)
            {
                return pair.Key;
            }
        }
        return 0;
    }

    public uint GetFollowId()
    {
        return _followId;
    }

    /// <summary>Follows a player in view (0 stops following).</summary>
    public void SetFollowTarget(uint iid)
    {
        _followId = iid;
        if (iid == 0 && PlayController.Instance != null)
        {
            PlayController.Instance.components.locomotor.Stop();
        }
    }

    public BaseController FollowTarget
    {
        get
        {
            RemotePlayerInfo info;
            return _followId != 0 && RemotePlayerInfos.TryGetValue(_followId, out info) ? info.controller : null;
        }
    }
}

namespace NetSocket.Request
{
    /// <summary>A monster comes into the player's view, on a tile.</summary>
    public class s2c_mon_enter
    {
        public uint iid;
        public uint mid;
        public float x;
        public float z;
        public bool collect;
        public bool friend;
    }

    /// <summary>A monster leaves the player's view; killed when it died.</summary>
    public class s2c_mon_leave
    {
        public uint iid;
        public bool killed;
    }

    /// <summary>Another player comes into the player's view, on a tile.</summary>
    public class s2c_ply_enter
    {
        public RemotePlayerInfo info;
        public float x;
        public float z;
    }

    /// <summary>Another player leaves the player's view.</summary>
    public class s2c_ply_leave
    {
        public uint iid;
    }

    public class c2s_query_ply_info : Iclient_requst
    {
        public uint cid;
        public int tp;
        public bool show_tip;
        public bool with_equip;
    }
}
