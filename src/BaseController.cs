/*
 * Scene objects that place themselves on a tile, build a model with a name anchor, and queue
 * callbacks until that model exists. Each controller's ControllerComponents hold a Locomotor,
 * which moves it node by node along a path every frame, and a SkillMgr, which tracks cooldowns and
 * cast time. Awake must build the components before Update or any walk can run. PlayController,
 * the player's character, loads its skills from world data, follows a leader when idle, and
 * changes walk speed with its mount; walks of the main character and all skill casts are also sent
 * to the server.
 */
using System;
using System.Collections.Generic;
using NetSocket.Request;
using UnityEngine;

/// <summary>
/// AddHeadLabel passes ObType to the head display as an int, so reordering these members changes
/// the number it receives.
/// </summary>
public enum ObjectType
{
    MajorCharacter,
    RemoteCharacter,
    Monster,
    Boss,
    Npc,
    DropItem,
    LocalMonster
}

public enum ObjectState
{
    Standby,
    Run,
    Attack,
    Death
}

public enum eReadyState
{
    Normal,
    Mount
}

public enum AllianceType
{
    None,
    FriendMonster,
    EnemyMonster,
    EnemyCharacter,
    TeammateCharacter
}

/// <summary>Distances of the game logic, in tiles.</summary>
public static class LogicConstants
{
    public const float OPEN_NPC_DISTANCE = 3f;
}

/// <summary>
/// A character or object of the scene: its kind, state, model and parts. Its transform is its place (x, z = tile).
/// </summary>
public class BaseController : MonoBehaviour
{
    public ObjectType ObType;
    public ObjectState ObState = ObjectState.Standby;
    public uint IID;
    public string Name;
    public AllianceType allianceType;
    /// <summary>
    /// Set to -1 when there is no head label; AddHeadLabel stores the display's index here and
    /// RemoveHeadLabel resets it to -1.
    /// </summary>
    public int mHeadInfoIndex = -1;
    public bool CanShowName = true;
    public bool shield;
    public ControllerComponents components;
    public AnimState AnimState = new AnimState();
    public CacheModelInfo cacheModelInfo;

    GameObject _model;
    /// <summary>
    /// Callbacks waiting for the model, added by WhenSpawnDone before Spawn and cleared once Spawn
    /// has run them.
    /// </summary>
    readonly List<Action> _spawnDone = new List<Action>();

    /// <summary>The spawned model; null until Spawn.</summary>
    public GameObject MainObject
    {
        get { return _model; }
    }

    /// <summary>
    /// Returns the same object as MainObject.
    /// </summary>
    public GameObject CoreModel
    {
        get { return _model; }
    }

    public Transform CacheTrans
    {
        get { return transform; }
    }

    /// <summary>
    /// Update dereferences components, so a subclass that overrides Awake must still call
    /// base.Awake, as PlayController does.
    /// </summary>
    protected virtual void Awake()
    {
        components = new ControllerComponents(this);
    }

    protected virtual void Update()
    {
        components.locomotor.Update();
    }

    /// <summary>Places the controller on a tile and creates its model, with a name anchor above it; runs what waited for it.</summary>
    public void Spawn(float x, float z)
    {
        transform.position = new Vector3(x, 0, z);
        _model = new GameObject(name + " model");
        _model.transform.SetParent(transform);
        _model.transform.localPosition = Vector3.zero;
        GameObject anchor = new GameObject("name");
        anchor.transform.SetParent(_model.transform);
        anchor.transform.localPosition = new Vector3(0, 2, 0);
        cacheModelInfo = new CacheModelInfo { nameTrans = anchor.transform };
        // Runs the callbacks over a copy, so the enumeration survives if the list changes while
        // they run.
        foreach (Action act in _spawnDone.ToArray())
        {
            act();
        }
        _spawnDone.Clear();
    }

    /// <summary>
    /// If the model already exists, act runs now; otherwise it waits until Spawn.
    /// </summary>
    public void WhenSpawnDone(Action act)
    {
        if (_model != null)
        {
            act();
        }
        else
        {
            _spawnDone.Add(act);
        }
    }

    /// <summary>Gives the controller its head label (players: force id; monsters: mid for the name colour), placed every frame.</summary>
    public void AddHeadLabel(uint forceid = 0, int mid = 0)
    {
        HeadsDisplay heads = GUIManager.headsDisplay;
        mHeadInfoIndex = heads.AddHeadInfo(CoreModel, (int)ObType, Name, forceid);
        heads.UpdateHeadDisplay(this, false, mid);
        // Registers the controller under its IID, replacing any entry already held for that IID.
        PlayerManager.Instance.Recipients[IID] = this;
    }

    /// <summary>The controller goes: its label is freed.</summary>
    public void RemoveHeadLabel()
    {
        PlayerManager.Instance.Recipients.Remove(IID);
        GUIManager.headsDisplay.RemoveHeadInfo(mHeadInfoIndex);
        mHeadInfoIndex = -1;
    }

    public bool IsValid()
    {
        // The this != null check uses Unity's overloaded equality, so a destroyed component counts
        // as invalid.
        return this != null && _model != null && ObState != ObjectState.Death;
    }

    public bool IsShield()
    {
        return shield;
    }

    /// <summary>The controller that stands for this one on the map (the rider itself).</summary>
    public BaseController GetReadyBc()
    {
        return this;
    }
}

/// <summary>The anchors of a model.</summary>
public class CacheModelInfo
{
    public Transform nameTrans;
}

/// <summary>The action a character is playing.</summary>
public class AnimState
{
    public float attackEnd;

    public bool IsInAttacking()
    {
        // UseSkill sets attackEnd to the current time plus castTime, so this is true for that long
        // after a cast.
        return Time.time < attackEnd;
    }
}

/// <summary>The parts of a controller.</summary>
public class ControllerComponents
{
    public AImgr aiMgr;
    public Locomotor locomotor;
    public SkillMgr skillmgr;
    public AttrMgr attr = new AttrMgr();
    public EquipModelMgr equipModelMgr = new EquipModelMgr();
    public PetMgr petMgr = new PetMgr();

    public ControllerComponents(BaseController owner)
    {
        // Only these two parts need the owner; aiMgr stays null here and is set by subclasses such
        // as PlayController.
        locomotor = new Locomotor(owner);
        skillmgr = new SkillMgr(owner);
    }
}

public class AttrMgr
{
    public BaseAttrib mBaseAttrib = new BaseAttrib();
}

public class BaseAttrib
{
    public uint level;
}

/// <summary>The weapon and forge effects shown on the model.</summary>
public class EquipModelMgr
{
    public bool wpnEffHidden;
    public int wpnEffRefreshes;

    public void RefreshWpnEff(bool hide)
    {
        wpnEffHidden = hide;
        wpnEffRefreshes++;
    }
}

public class PetMgr
{
    public BaseController baobaocontroller;
}

/// <summary>Walks a controller along a path of tiles, a few tiles per second.</summary>
public class Locomotor
{
    readonly BaseController _owner;
    List<MapNode> _path;
    /// <summary>
    /// Index of the node being walked to; moveToPoint starts it at 1, skipping path[0], which is
    /// taken as the starting tile.
    /// </summary>
    int _next;
    Action _onReach;
    public float speed = 5f;
    public int _lastSendMoveMsg = -1000;
    public int _moveMsgInterval = 200;

    public Locomotor(BaseController owner)
    {
        _owner = owner;
    }

    /// <summary>
    /// True while a path is held; Stop, and arriving at the last node, clear it.
    /// </summary>
    public bool moving
    {
        get { return _path != null; }
    }

    /// <summary>
    /// The path needs at least two nodes, because Update reads path[1] first. For the main
    /// character the end tile is sent scaled by 100: tile (12.5, 3) becomes x 1250, y 300.
    /// </summary>
    public void moveToPoint(List<MapNode> path)
    {
        _path = path;
        _next = 1;
        _owner.ObState = ObjectState.Run;
        if (_owner.ObType == ObjectType.MajorCharacter)
        {
            MapNode end = path[path.Count - 1];
            _lastSendMoveMsg = APP.Instance.timer.getTimer();
            NetworkManager.ClientHandle.Send(new c2s_move { x = (uint)(end.x * 100), y = (uint)(end.y * 100) });
        }
    }

    /// <summary>Walks up to another controller and then calls onReach.</summary>
    public void MoveToCharacter(BaseController target, Action onReach, bool stopNear)
    {
        Vector3 from = _owner.CacheTrans.position;
        Vector3 to = target.CacheTrans.position;
        List<MapNode> path = MapManager.Instance.findPath(new Point(from.x, from.z), new Point(to.x, to.z));
        // stopNear drops the last node so the walk ends one node short of the target: a 5-node
        // path becomes 4.
        if (path != null && stopNear && path.Count > 1)
        {
            path.RemoveAt(path.Count - 1);
        }
        // With no path, or only the start node, there is nothing to walk, so onReach runs at once.
        if (path == null || path.Count <= 1)
        {
            onReach?.Invoke();
            return;
        }
        moveToPoint(path);
        _onReach = onReach;
    }

    public void Stop()
    {
        _path = null;
        _onReach = null;
        if (_owner.ObState == ObjectState.Run)
        {
            _owner.ObState = ObjectState.Standby;
        }
    }

    /// <summary>The walk is over: the AI and the waiting caller are told.</summary>
    public void _onReachPos(bool walked)
    {
        // The callback is saved before Stop clears it, so it still runs, and it can start a new
        // walk that Stop will not wipe.
        Action onReach = _onReach;
        Stop();
        // walked is true only when Update reaches the last node, so only finished walks notify the
        // AI.
        if (walked && _owner.components.aiMgr != null)
        {
            _owner.components.aiMgr.onReachPos();
        }
        onReach?.Invoke();
    }

    public void Update()
    {
        if (_path == null)
        {
            return;
        }
        // The distance for this frame may be spread over several nodes. With speed 5 and deltaTime
        // 0.1 the step is 0.5: a node 0.3 away is reached and the remaining 0.2 carries on toward
        // the next node.
        float step = speed * Time.deltaTime;
        while (_path != null && step > 0)
        {
            MapNode node = _path[_next];
            Vector3 pos = _owner.CacheTrans.position;
            // The node's y is used as the world z; the current height is kept.
            Vector3 goal = new Vector3(node.x, pos.y, node.y);
            float dist = Vector3.Distance(pos, goal);
            if (dist > step)
            {
                // Moves the fraction step/dist of the way toward the goal and ends the frame.
                _owner.CacheTrans.position = pos + (goal - pos) * (step / dist);
                return;
            }
            _owner.CacheTrans.position = goal;
            step -= dist;
            if (++_next >= _path.Count)
            {
                // _onReachPos clears _path, which ends the loop.
                _onReachPos(true);
            }
        }
    }
}

/// <summary>The skills a controller can cast, their cooldowns, and its current target.</summary>
public class SkillMgr
{
    readonly BaseController _owner;
    /// <summary>
    /// Maps each skill id to the time it is ready again; an id missing from the map has never been
    /// cast, so it is ready.
    /// </summary>
    readonly Dictionary<int, float> _readyAt = new Dictionary<int, float>();
    public BaseController target;
    public List<int> skills = new List<int>();
    public float cooldown = 1f;
    public float castTime = 0.5f;

    public SkillMgr(BaseController owner)
    {
        _owner = owner;
    }

    /// <summary>The first skill whose cooldown is over, or 0.</summary>
    public int getNextSkillId()
    {
        // The order of the skills list sets their priority.
        foreach (int id in skills)
        {
            float at;
            if (!_readyAt.TryGetValue(id, out at) || at <= Time.time)
            {
                return id;
            }
        }
        return 0;
    }

    public void UseSkill(int skillId, bool auto)
    {
        // Every skill uses the same cooldown and cast time; the target IID is sent as 0 when there
        // is no target.
        _readyAt[skillId] = Time.time + cooldown;
        _owner.AnimState.attackEnd = Time.time + castTime;
        NetworkManager.ClientHandle.Send(new c2s_cast_skill { skid = (uint)skillId, tar_iid = target == null ? 0 : target.IID, auto = auto });
    }
}

/// <summary>The player's own character.</summary>
public class PlayController : BaseController
{
    public static PlayController Instance;
    public eReadyState readyState;

    protected override void Awake()
    {
        // Instance and ObType are set before base.Awake, so moveToPoint already treats this
        // controller as the main character.
        Instance = this;
        ObType = ObjectType.MajorCharacter;
        base.Awake();
        components.aiMgr = gameObject.AddComponent<AImgr>();
        // Reads the skills as a comma-separated list of ids, so "101,102" adds 101 and 102;
        // int.Parse throws on any entry that is not a number.
        string skills = MapManager.Instance.WorldData("player", null, null, "skills");
        foreach (string id in skills.Split(','))
        {
            components.skillmgr.skills.Add(int.Parse(id));
        }
    }

    void Start()
    {
        // SetInst is called in Start, after the Awake of every object in the scene has run.
        components.aiMgr.SetInst(this);
    }

    protected override void Update()
    {
        // The level is copied before the base Update, every frame.
        components.attr.mBaseAttrib.level = PlayerManager.characterInfo.level;
        base.Update();
        BaseController leader = RemotePlayerManager.Instance.FollowTarget;
        // Following starts only when idle and more than 2 units from the leader; stopNear makes it
        // stop one node short of the leader.
        if (leader != null && !components.locomotor.moving && Vector3.Distance(CacheTrans.position, leader.CacheTrans.position) > 2f)
        {
            components.locomotor.MoveToCharacter(leader, null, true);
        }
    }

    public void ShowMount()
    {
        readyState = eReadyState.Mount;
        // Mounted walking speed is 8; HideMount sets it back to 5, whatever it was before.
        components.locomotor.speed = 8f;
    }

    public void HideMount()
    {
        readyState = eReadyState.Normal;
        components.locomotor.speed = 5f;
    }
}

/// <summary>A monster or a gathering point.</summary>
public class MonsterController : BaseController
{
    public MonsterInfo _info = new MonsterInfo();
    public bool IsCollect;
}

public class MonsterInfo
{
    public uint mid;
    public uint iid;
}

public class NPCController : BaseController
{
}

namespace NetSocket.Request
{
    /// <summary>A walk of the player to a tile, in hundredths of a tile.</summary>
    public class c2s_move : Iclient_requst
    {
        public uint x;
        public uint y;
    }

    public class c2s_cast_skill : Iclient_requst
    {
        public uint skid;
        public uint tar_iid;
        public bool auto;
    }
}
