using System.Collections.Generic;
using Cross;
using NetSocket.Request;
using UnityEngine;

/// <summary>A skill's settings as the AI reads them.</summary>
public class SkillDetailTemplate
{
    public int id;
    public float range;
}

/// <summary>A state the AI checks every frame, running or not.</summary>
public abstract class AIStateBase
{
    public abstract void process();
}

/// <summary>The default state: with "autopick" set, an idle player picks up drops nearby.</summary>
public class AIStateDefault : AIStateBase
{
    readonly Variant _conf;

    public AIStateDefault(Variant conf)
    {
        _conf = conf;
    }

    public override void process()
    {
        AImgr ai = PlayController.Instance.components.aiMgr;
        if (_conf == null || !_conf["autopick"]._bool || ai.running || PlayController.Instance.ObState != ObjectState.Standby)
        {
            return;
        }
        dropItem drop = ai.GetNearItemDrop();
        if (drop != null)
        {
            ai.PickDropItm(drop.dpid);
        }
    }
}

/// <summary>An action of the AI stack: active() when it starts, process() every frame until it returns true.</summary>
public abstract class BaseAI
{
    protected Variant _param;
    protected bool _reached;

    protected BaseAI(Variant param)
    {
        _param = param;
    }

    protected static AImgr Mgr
    {
        get { return PlayController.Instance.components.aiMgr; }
    }

    protected static Vector3 PlayerPos
    {
        get { return PlayController.Instance.GetReadyBc().CacheTrans.position; }
    }

    protected static bool At(int x, int y)
    {
        return PlayerPos.x == x && PlayerPos.z == y;
    }

    public virtual void active()
    {
        _reached = false;
    }

    public abstract bool process();

    public virtual void onReachPos()
    {
        _reached = true;
    }

    public virtual void onAcceptMis(uint misid, bool suc)
    {
    }

    public virtual void onCommitMis(uint misid, bool suc)
    {
    }

    public virtual void onKillMon(int monid)
    {
    }

    public virtual void ChangeTarget(int iid)
    {
    }
}

/// <summary>Walks to {x, y} on the current map.</summary>
public class AIActMoveTo : BaseAI
{
    public AIActMoveTo(Variant param) : base(param)
    {
    }

    public override bool process()
    {
        if (_reached || At(_param["x"]._int, _param["y"]._int))
        {
            return true;
        }
        if (!PlayController.Instance.components.locomotor.moving)
        {
            Mgr.MoveToPt(_param["x"]._uint, _param["y"]._uint);
        }
        return false;
    }
}

/// <summary>Walks to {x, y} on map {mpid}, through the portal that leads there, or asks to teleport when none does.</summary>
public class AIActCrossMapMove : BaseAI
{
    bool _crossing;

    public AIActCrossMapMove(Variant param) : base(param)
    {
    }

    public override bool process()
    {
        MapManager map = MapManager.Instance;
        uint mpid = _param["mpid"]._uint;
        if (map.currentId == mpid)
        {
            if (_crossing)
            {
                _crossing = false;
            }
            if (_reached || At(_param["x"]._int, _param["y"]._int))
            {
                return true;
            }
            if (!PlayController.Instance.components.locomotor.moving)
            {
                Mgr.MoveToPt(_param["x"]._uint, _param["y"]._uint);
            }
            return false;
        }
        if (_crossing)
        {
            return false;
        }
        foreach (Point p in map.GetPathPoint() ?? new List<Point>())
        {
            Variant cross = map.GetMapCrossPoint(p.x, p.y);
            if (cross["to_map"]._uint != mpid)
            {
                continue;
            }
            if (At(p.x, p.y))
            {
                _crossing = true;
                _reached = false;
                // The arrival data this walk carries (none: null) is what the map change it asks for runs.
                AImgr._fast_to_map_going_data = _param["data"];
                Mgr.reqChangeMap();
                Mgr.SendCrossCollision(cross["id"]._int, cross["to_x"]._int, cross["to_y"]._int);
            }
            else if (!PlayController.Instance.components.locomotor.moving)
            {
                Mgr.MoveToPt((uint)p.x, (uint)p.y);
            }
            return false;
        }
        AImgr.goto_map(mpid, _param["x"]._uint, _param["y"]._uint);
        return true;
    }
}

/// <summary>Fights a monster ({iid}, or the nearest of {mid}) until it is gone.</summary>
public class AIActKillTarget : BaseAI
{
    uint _iid;

    public AIActKillTarget(Variant param) : base(param)
    {
    }

    public override void active()
    {
        base.active();
        _iid = _param.ContainsKey("iid") ? _param["iid"]._uint : Mgr.getTargetMonster(_param["mid"]._uint);
    }

    public override void ChangeTarget(int iid)
    {
        _iid = iid != 0 ? (uint)iid : Mgr.getTargetMonster(_param["mid"]._uint);
    }

    public override bool process()
    {
        PlayController player = PlayController.Instance;
        MonsterController mon;
        if (!MonsterManager.Instance.MonsterControllers.TryGetValue(_iid, out mon) || !mon.IsValid())
        {
            player.components.skillmgr.target = null;
            return true;
        }
        player.components.skillmgr.target = mon;
        Vector3 pos = mon.CacheTrans.position;
        if (Vector3.Distance(PlayerPos, pos) > 2f)
        {
            if (!player.components.locomotor.moving)
            {
                Mgr.MoveToPt((uint)pos.x, (uint)pos.z);
            }
            return false;
        }
        player.components.locomotor.Stop();
        int skill = player.components.skillmgr.getNextSkillId();
        if (skill != 0 && !player.AnimState.IsInAttacking())
        {
            player.components.skillmgr.UseSkill(skill, true);
        }
        return false;
    }
}

/// <summary>Plays on its own: picks up drops, fights the nearest monster, else walks the {nodes} in turn. Runs until stopped.</summary>
public class AIActAutoGame : BaseAI
{
    BaseAI _sub;
    int _node;

    public AIActAutoGame(Variant param) : base(param)
    {
    }

    public override void onReachPos()
    {
        if (_sub != null)
        {
            _sub.onReachPos();
        }
    }

    public override bool process()
    {
        if (_sub != null)
        {
            if (!_sub.process())
            {
                return false;
            }
            _sub = null;
        }
        dropItem drop = Mgr.GetNearItemDrop();
        if (drop != null)
        {
            Mgr.PickDropItm(drop.dpid);
            return false;
        }
        uint iid = Mgr.getTargetMonster(0, null, 0, true);
        if (iid != 0)
        {
            _sub = new AIActKillTarget(APP.createGroup("iid", iid));
        }
        else if (_param["nodes"] != null && _param["nodes"].Count > 0)
        {
            Variant node = _param["nodes"][_node++ % _param["nodes"].Count];
            _sub = new AIActMoveTo(APP.createGroup("x", node["x"], "y", node["y"]));
        }
        if (_sub != null)
        {
            _sub.active();
        }
        return false;
    }
}

/// <summary>
/// Does one mission {misid}: walks to the NPC that gives it (accept.npcid; on another map, goes there first) unless the mission list
/// holds it accepted, then fights its goal monsters (goal.kilmon) until its goals are met and walks to the NPC
/// that takes it back (commit.npc, else the giver), opening the NPC's mission dialog; over when the mission is committed.
/// </summary>
public class AIActDoMission : BaseAI
{
    public uint MisId;
    bool _accepted;
    bool _done;
    /// <summary>The NPC to go to next; gone to from process(), as the teleport to another map stops the AI.</summary>
    uint _npcid;
    BaseAI _sub;

    public AIActDoMission(Variant param) : base(param)
    {
        MisId = param["misid"]._uint;
        _accepted = PlayerManager.Instance.mission.IsAccepted(MisId);
    }

    public override void active()
    {
        base.active();
        Variant conf = LoadConfigManager.svrMissionConfig.get_mission_conf(MisId, PlayerManager.characterInfo.camp);
        if (conf == null)
        {
            _done = true;
            return;
        }
        Variant kilmon = conf["goal"] == null ? null : conf["goal"]["kilmon"];
        if (_accepted && kilmon != null && kilmon.Count > 0 && !GameDataManager.missionData.is_mis_complete(MisId))
        {
            _sub = new AIActKillTarget(APP.createGroup("mid", kilmon[0]["monid"]));
            _sub.active();
            return;
        }
        _npcid = _accepted ? CommitNpc(conf) : conf["accept"]["npcid"]._uint;
    }

    /// <summary>The NPC that takes the mission back: commit.npc, else the one that gives it.</summary>
    static uint CommitNpc(Variant conf)
    {
        return conf["commit"] != null && conf["commit"]["npc"] != null ? conf["commit"]["npc"]._uint : conf["accept"]["npcid"]._uint;
    }

    public override void onAcceptMis(uint misid, bool suc)
    {
        if (misid == MisId && suc)
        {
            _accepted = true;
            active();
        }
    }

    public override void onCommitMis(uint misid, bool suc)
    {
        if (misid == MisId && suc)
        {
            _done = true;
        }
    }

    public override void onReachPos()
    {
        if (_sub != null)
        {
            _sub.onReachPos();
        }
    }

    public override bool process()
    {
        if (_sub != null && _sub.process())
        {
            _sub = null;
            // The next goal monster, looked for again while none is in view, until the goals are met; then the hand-in.
            active();
        }
        if (_npcid != 0)
        {
            _done = !UIUtility.GotoNpc(_npcid, MisId, true);
            _npcid = 0;
        }
        return _done;
    }
}

/// <summary>Does the missions of line {misline} in order, each after the one it needs (accept.premis), until none is left.</summary>
public class AIActDoMisLine : BaseAI
{
    public BaseAI _curSubAct;

    public AIActDoMisLine(Variant param) : base(param)
    {
    }

    public override void onAcceptMis(uint misid, bool suc)
    {
        if (_curSubAct != null)
        {
            _curSubAct.onAcceptMis(misid, suc);
        }
    }

    public override void onCommitMis(uint misid, bool suc)
    {
        if (_curSubAct != null)
        {
            _curSubAct.onCommitMis(misid, suc);
        }
    }

    public override void onReachPos()
    {
        if (_curSubAct != null)
        {
            _curSubAct.onReachPos();
        }
    }

    uint NextMission()
    {
        int line = _param["misline"]._int;
        int proc = GameDataManager.missionData.get_line_proc(line);
        foreach (Variant item in LoadConfigManager.svrMissionConfig.get_mis_by_line(line)._dct)
        {
            Variant val = item.ContainsKey("camp") ? item["camp"][PlayerManager.characterInfo.camp] : item;
            if (val != null && val["id"]._int > proc && val["accept"]["premis"]._int == proc)
            {
                return val["id"]._uint;
            }
        }
        return 0;
    }

    public override bool process()
    {
        if (_curSubAct == null)
        {
            uint misid = NextMission();
            if (misid == 0)
            {
                return true;
            }
            _curSubAct = new AIActDoMission(APP.createGroup("misid", misid));
            _curSubAct.active();
        }
        if (_curSubAct.process())
        {
            _curSubAct = null;
        }
        return false;
    }
}

/// <summary>Gathers a gathering point {iid}: walks up to it, fills the collect bar for {time} seconds (3 by default), then asks the server.</summary>
public class AIActCollectPickItem : BaseAI
{
    bool _collecting;
    bool _done;

    public AIActCollectPickItem(Variant param) : base(param)
    {
    }

    public override void active()
    {
        base.active();
        _collecting = false;
        _done = false;
    }

    public override bool process()
    {
        MonsterController mon;
        if (_done || !MonsterManager.Instance.MonsterControllers.TryGetValue(_param["iid"]._uint, out mon) || !mon.IsValid())
        {
            return true;
        }
        Vector3 pos = mon.CacheTrans.position;
        if (Vector3.Distance(PlayerPos, pos) > 2f)
        {
            if (!PlayController.Instance.components.locomotor.moving)
            {
                Mgr.MoveToPt((uint)pos.x, (uint)pos.z);
            }
            return false;
        }
        if (!_collecting)
        {
            _collecting = true;
            PlayController.Instance.components.locomotor.Stop();
            float time = _param.ContainsKey("time") ? (float)_param["time"] : 3f;
            GUIManager.MainGUIPanel.SetCollectBar(time, () =>
            {
                NetworkManager.ClientHandle.Send(new c2s_collect { iid = mon.IID });
                _done = true;
            });
        }
        return false;
    }
}

namespace NetSocket.Request
{
    /// <summary>Gathers a gathering point.</summary>
    public class c2s_collect : Iclient_requst
    {
        public uint iid;
    }
}
