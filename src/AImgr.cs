/*
 * Runs the player character's automatic play from a Unity component. Each frame, once SetInst has
 * given it the major character's controller, it fires the next ready skill at the current target,
 * runs the default states, may start the main mission line after an idle wait, and advances a
 * stack of BaseAI acts. doAct queues an act and sets the running state; process takes acts off the
 * stack with Pop, calls active once, then calls process every frame until it returns true.
 * MoveToPt turns a destination into a path, detouring through a map portal when that is shorter,
 * and the cross callbacks block it while a portal is in use. The static teleport helpers check
 * level, map and VIP rules, send a map request to the server, and keep arrival data in a static
 * field that _fast_to_map_arrive consumes once.
 */
using Cross;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NetSocket.Request;


public class AImgr : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Values of _state. Only AIS_RUN counts as running, and stop and pause each react differently
    /// to the other two values.
    /// </summary>
    protected const uint AIS_STOP = 0;
    protected const uint AIS_RUN = 1;
    protected const uint AIS_PAUSE = 2;
    /// <summary>
    /// Number of seconds a SetAiStateParam flag stays true for every type except autoBuy, which
    /// gets 5.
    /// </summary>
    private const int VALIDTIME = 2;

    #endregion
    /// <summary>
    /// Controller this manager acts for, set by SetInst. Update does nothing while it is null, and
    /// most methods use it without a null check.
    /// </summary>
    private BaseController inst;
    private float hitLock;
    private SkillDetailTemplate playerSkillConfig;
    private float inActionTime;
    private Vector3 cachePos;
    private bool isOnFloatAttack;




    public bool isAutoFight = false;
    /// <summary>
    /// When true, DoAutoFight casts skills at the skill manager's current target.
    /// </summary>
    public bool isTargeKill = false;
    /// <summary>
    /// When true, process may start the main mission line by itself after the player has stood idle
    /// long enough.
    /// </summary>
    public bool isAutoMission = false;

    private int SkillStep = 0;
    protected uint _state;
    /// <summary>
    /// Queued acts. SetInst creates the list, doAct fills it (onCommitMis adds to it directly), and
    /// it is emptied by _pickNextAct, stop and the Delete methods.
    /// </summary>
    protected List<BaseAI> _actStack;
    /// <summary>
    /// Act that process is running. It is null between acts, and the next act is picked on the
    /// following frame.
    /// </summary>
    protected BaseAI _curAct;
    /// <summary>
    /// AI 可默认执行的状态列表
    /// </summary>
    protected List<AIStateBase> _defaultStateVec = new List<AIStateBase>();
    /// <summary>
    /// action构成
    /// tp-类型
    ///param-参数
    /// </summary>
    protected Cross.Variant action = new Cross.Variant();
    /// <summary>
    /// Auto-mission settings from the client config: the level range minlvl..maxlvl, an optional
    /// misid and standTime. All of them are read in process.
    /// </summary>
    protected Cross.Variant _autoMisConf;
    /// <summary>
    /// Timer value at which the idle wait for auto-mission began. Zero or -1 means no wait is in
    /// progress.
    /// </summary>
    protected float _stopTime;
    protected float _hideAllConfTm;
    protected float _hideAllTm;
    protected bool _onMapChanging = false;
    protected bool _is_script_out;
    private List<System.Action> actionList = new List<System.Action>();

    /// <summary>
    /// Time.time of the last DoAutoFight pass. Together with _autofightGap it limits skill attempts
    /// to one per 0.1 seconds.
    /// </summary>
    private float _autofightTime = 0;
    private float _autofightGap = 0.1f;
    /// <summary>
    /// Monsters that getTargetMonster ignores because their path was longer than 45 nodes. stop
    /// clears it.
    /// </summary>
    private List<uint> _skipMonArr = new List<uint>();
    /// <summary>
    /// Monsters whose path was already checked and accepted, so getTargetMonster does not run
    /// findPath for them again. stop clears it.
    /// </summary>
    private List<uint> _findMonArr = new List<uint>();
    /// <summary>
    /// Monsters already handed out in random mode. removeMon keeps it near 100 entries, and stop
    /// does not clear it.
    /// </summary>
    private List<uint> _randMonArr = new List<uint>();

    /// <summary>
    /// Filter passed to FindNearDropItems when loot is scanned.
    /// </summary>
    protected OnPickupFilter _pickFilterFun;
    /// <summary>
    /// Default loot search radius, used by GetNearItemDrop when its distance argument is -1.
    /// </summary>
    private uint c_pickDistance = 5u;
    /// <summary>
    /// Loot cache filled by GetNearItemDrop. Callers take entry 0 and remove it by drop id.
    /// </summary>
    public List<dropItem> _currLootItem = new List<dropItem>();

    /// <summary>
    /// Maps a flag name to the Time.realtimeSinceStartup value at which the flag expires.
    /// </summary>
    private Dictionary<string, float> _aiState = new Dictionary<string, float>();

    /// <summary>
    /// Destination last handed to the path step in MoveToPt. A call whose destination compares
    /// equal returns true without pathing again. stop clears it.
    /// </summary>
    public Point _curStop;
    /// <summary>
    /// Makes onMapChangeFin request the answer-game data at most once per instance.
    /// </summary>
    private bool hasSendQA;
    /// <summary>
    /// Arrival data for the pending teleport. fast_to_map and RecommendAuto set it, and
    /// _fast_to_map_arrive reads and clears it.
    /// </summary>
    public static Cross.Variant _fast_to_map_going_data;
    public static Dictionary<int, Cross.Variant> _lineMiss = new Dictionary<int, Cross.Variant>(20);
    /// <summary>
    /// Cached language text, loaded on first use in _goto_map_with_ask.
    /// </summary>
    private static string t_noTransItem = string.Empty;

    /// <summary>
    /// Gives action its default shape of tp 0 with no param, the same shape cleardata restores.
    /// </summary>
    private void Awake()
    {
        action["tp"] = 0;
        action["param"] = null;
    }

    /// <summary>
    /// Only the player's own character is driven; for any other controller, or before SetInst,
    /// nothing runs. Auto-fight is tried before the act stack is advanced.
    /// </summary>
    private void Update()
    {
        if (inst != null && inst.ObType == ObjectType.MajorCharacter)
        {
            DoAutoFight();
            process();
        }
    }

    /// <summary>
    /// True between reqChangeMap and onMapChangeFin. While it is set, process does not start a new
    /// act.
    /// </summary>
    public bool onMapChanging
    {
        get
        {
            return _onMapChanging;
        }
    }
    public bool is_script_out
    {
        get
        {
            return _is_script_out;
        }
    }
    /// <summary>
    /// Read by _reach_to_npc to decide what happens on reaching an NPC: tp selects the case and
    /// param holds that case's data.
    /// </summary>
    public Cross.Variant getaction()
    {
        return action;
    }

    /// <summary>
    /// Resets action to tp 0 with no param. goto_npc calls it before setting a new action, and
    /// _reach_to_npc calls it after handling one.
    /// </summary>
    public void cleardata()
    {
        action["tp"] = 0;
        action["param"] = null;
    }

    

    /// <summary>
    /// Must run before this component does anything. It sets the controller, loads the auto-mission
    /// config and replaces the act stack with an empty one, which drops any queued acts. For the
    /// player's character it also appends a default state and sets the pick filter on the player's
    /// manager. process calls it again whenever that manager has no default states.
    /// </summary>
    public void SetInst(BaseController bc)
    {
        inst = bc;
        _autoMisConf = LoadConfigManager.clientGeneralConfig.GetAutoMis();
        _actStack = new List<BaseAI>();
        if (inst.ObType == ObjectType.MajorCharacter)
        {
            PlayController.Instance.components.aiMgr.addDefaultStates(GameDataManager.systemData._defaultData);//默认状态
            PlayController.Instance.components.aiMgr.SetPickFilterFun(GameDataManager.systemData.pickItemFilter);
        }
    }

    /// <summary>
    /// Throttled by Time.time to one attempt per _autofightGap. A skill id of 0 from getNextSkillId
    /// means nothing can be cast, and the pass ends without action.
    /// </summary>
    private void DoAutoFight()
    {
        if (Time.time - _autofightTime > _autofightGap)
        {
            _autofightTime = Time.time;
            if (isTargeKill && inst.components.skillmgr.target != null)
            {

                int skillId = inst.components.skillmgr.getNextSkillId();
                if (skillId != 0)
                {

                    GUIManager.MainGUIPanel.ShowFindEff(false);
                    inst.components.skillmgr.UseSkill(skillId, true);

                }
            }
        }
    }

    /// <summary>
    /// Returns the instance id of a monster to attack, or 0 when none fits. A candidate must be
    /// valid, match monid when monid is above 0, not be on the skip list, not be a collectable when
    /// needFilterCollect is set, and not be a friendly monster. With isRandom the first candidate
    /// not handed out before wins; otherwise the one nearest the player wins. If the player is not
    /// valid, the whole AI is stopped first.
    /// </summary>
    public uint getTargetMonster(uint monid, Point pos = null, uint rang = 0, bool needFilterCollect = false, bool isRandom = false)
    {
        if (!PlayController.Instance.IsValid())
        {
            PlayController.Instance.components.aiMgr.stop();
            return 0;
        }
        uint nearestRange = uint.MaxValue;
        uint miniId = 0;
        Dictionary<uint, MonsterController> monsters = MonsterManager.Instance.MonsterControllers;
        foreach (var m in monsters)
        {
            MonsterController monster = m.Value;
            if (!monster.IsValid())
            {
                continue;
            }
            // A monid of 0 accepts every monster type.
            if (monid > 0 && monster._info.mid != monid)
            {
                continue;
            }
            if (_skipMonArr.IndexOf(monster._info.iid) >= 0)
            {
                continue;
            }
            if (needFilterCollect && monster.IsCollect)
            {
                continue;
            }
            if (monster.allianceType == AllianceType.FriendMonster)
            {
                continue;
            }
            // With pos, only monsters within rang of that map point count. pos.y holds a world z,
            // and the test point takes the monster's own height, so the distance is measured on
            // the ground plane: pos (10,20) and a monster at (13,y,24) give 5.
            if (pos != null)
            {
                Vector3 temppos = new Vector3(pos.x, monster.MainObject.transform.position.y, pos.y);
                float range = Math.Abs(Vector3.Distance(temppos, monster.MainObject.transform.position));
                if (range > rang)
                {
                    continue;
                }
                // Each monster's route is checked once. A path longer than 45 nodes puts the
                // monster on the skip list until stop, and a shorter path marks it as checked. A
                // null or empty path records nothing, so the check runs again on the next call and
                // the monster is still considered.
                if (_findMonArr.IndexOf(monster.IID) < 0)
                {
                    Point end = new Point(monster.MainObject.transform.position.x, monster.MainObject.transform.position.z);
                    Vector3 playerPos = PlayController.Instance.GetReadyBc().CacheTrans.position;
                    Point start = new Point(playerPos.x, PlayController.Instance.GetReadyBc().CacheTrans.position.z);
                    List<MapNode> tempPath = MapManager.Instance.findPath(start, end);
                    if (tempPath != null && tempPath.Count > 0)
                    {
                        if (tempPath.Count > 45)
                        {
                            _skipMonArr.Add(monster.IID);
                            continue;
                        }
                        _findMonArr.Add(monster.IID);
                    }
                }
            }
            // Random mode takes the first candidate, in dictionary order, that is not yet in
            // _randMonArr, and records it. It returns 0 once every candidate has been handed out.
            if (isRandom)
            {
                if (_randMonArr.IndexOf(monster.IID) < 0)
                {
                    miniId = monster.IID;
                    removeMon();
                    PushMon(miniId);
                    break;
                }
            }
            else
            {
                // The distance uses the full 3D positions of the player and the monster.
                float mon_range = System.Math.Abs(Vector3.Distance(PlayController.Instance.GetReadyBc().CacheTrans.position, monster.MainObject.transform.position));
                if (mon_range < nearestRange)
                {
                    nearestRange = (uint)mon_range;
                    miniId = monster.IID;
                }
            }
        }
        return miniId;
    }

    public BaseAI curAct
    {
        get { return _curAct; }
    }

    /// <summary>
    /// Queues an act and sets the running state, even from pause. process takes the act on a frame
    /// when no act is current.
    /// </summary>
    public void doAct(BaseAI act)
    {
        _actStack.Push(act);
        _state = AIS_RUN;
    }

    /// <summary>
    /// A paused AI counts as not running.
    /// </summary>
    public bool running
    {
        get { return _state == AIS_RUN; }
    }

    /// <summary>
    /// The result depends on _state. From run it clears the act stack, the current act, both
    /// monster lists, _curStop and the skill target, ends any collect, then hides the auto and find
    /// effects and stops movement. From stop it only hides the effects and stops movement. From
    /// pause it returns at once, so the state, the queue and the effects stay as they are.
    /// </summary>
    public void stop()
    {
        if (AIS_STOP != _state)
        {
            if (!running)
            {
                return;
            }
            _state = AIS_STOP;
            _curAct = null;
            _actStack.Clear();
            _skipMonArr.Clear();
            _findMonArr.Clear();
            _curStop = null;
            this.inst.components.skillmgr.target = null;
            if (GUIManager.MainGUIPanel.isInCollect()) {
                GUIManager.MainGUIPanel.StopCollect();
            }
            
        }
        GUIManager.MainGUIPanel.SetAutoEffect(false);
        GUIManager.MainGUIPanel.ShowFindEff(false);
        inst.components.locomotor.Stop();
    }

    /// <summary>
    /// Returns null on an empty stack. process treats that as the end of the queue and calls stop.
    /// </summary>
    protected BaseAI _pickNextAct()
    {
        if (_actStack.Count > 0)
        {
           return _actStack.Pop();
        }
        return null;
    }

    /// <summary>
    /// Removes every queued AIActKillTarget. The match is on exact type, so subclasses stay. i
    /// steps back after each removal so the entry shifted into that slot is checked too. The
    /// current act is not touched.
    /// </summary>
    public void DeleteAIKILLAct() 
    {
        for (int i = 0; i < _actStack.Count; i++)
        {
            if (_actStack[i].GetType() == typeof(AIActKillTarget)) 
            {
                _actStack.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Same pattern as DeleteAIKILLAct, for AIActMoveTo and AIActCrossMapMove. The continue after a
    /// removal keeps the entry at i from being tested twice in one pass.
    /// </summary>
    public void DeleteAIMove()
    {
        for (int i = 0; i < _actStack.Count; i++)
        {
            if (_actStack[i].GetType() == typeof(AIActMoveTo))
            {
                _actStack.RemoveAt(i);
                i--;
                continue;
            }
            if (_actStack[i].GetType() == typeof(AIActCrossMapMove))
            {
                _actStack.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// 找出AIActDoMisLine中的任务id
    /// </summary>
    /// <returns></returns>
    public uint GetCurAIDoMisId() {
        // The current act is checked first. An AIActDoMission gives its own id, and an
        // AIActDoMisLine gives its sub-act's id when that sub-act is an AIActDoMission. Failing
        // that, the first queued AIActDoMission in list order is used. The result 0 means no
        // mission, and _getCurCrossPoint passes it to CanUseCross as it is.
        if (_curAct != null) {
            if (_curAct.GetType() == typeof(AIActDoMission)) {
                return ((AIActDoMission)_curAct).MisId;
            } else if (_curAct.GetType() == typeof(AIActDoMisLine) && ((AIActDoMisLine)_curAct)._curSubAct != null && ((AIActDoMisLine)_curAct)._curSubAct.GetType() == typeof(AIActDoMission)) {
                return ((AIActDoMission)((AIActDoMisLine)_curAct)._curSubAct).MisId;
            }
        }

        for (int i = 0; i < _actStack.Count; i++) {
            if (_actStack[i].GetType() == typeof(AIActDoMission)) {
                return ((AIActDoMission)_actStack[i]).MisId;
            }
        }

        return 0;
    }

    /// <summary>
    /// 转换当前的AI动作
    /// </summary>
    /// <param name="iid"></param>
    public void ChangeTarget(int iid = 0)
    {
        // Only the running act is retargeted; queued acts keep their targets.
        if (_curAct != null)
        {
            curAct.ChangeTarget(iid);
        }
       
    }

    /// <summary>
    /// Only a running AI can pause. Movement stops, but the current act and the queue are kept, and
    /// process does not advance them until something sets the state back to run, such as doAct.
    /// </summary>
    public void pause()
    {
        if (!running)
        {
            return;
        }
        _state = AIS_PAUSE;
        inst.components.locomotor.Stop();
    }

    #region Default_State_Process
    /// <summary>
    /// Each call appends one more state. process runs every state in the order added, once per
    /// frame.
    /// </summary>
    public void addDefaultStates(Cross.Variant defaultStates)
    {
        AIStateDefault defaultState = new AIStateDefault(defaultStates);
        _defaultStateVec.Add(defaultState);
    }
    #endregion

    public void SetPickFilterFun(OnPickupFilter fun)
    {
        _pickFilterFun = fun;
    }

    public dropItem GetNearItemDrop(int distance = -1)
    {
        // Loot is cached. A new scan happens only when the cache is empty, and the caller always
        // gets the first cached entry. Entries must be removed through RemoveItemDrop or
        // PickDropItm, or the same drop is returned again.
        if (_currLootItem.Count == 0)
        {
            // This list only decides whether any drop exists. The cached list comes from the
            // radius search below.
            List<dropItem> loots = GameDataManager.itemData.get_drop_items();
            if (loots.Count > 0)
            {
                // A bag with no empty grid switches to the filtered copy below.
                bool is_bag_full = PlayerManager.bagPacks.get_empty_grids() == 0u;
                bool is_gold_full = false;
                if (is_bag_full)
                {
                    if (is_gold_full)
                    {
                        return null;
                    }
                }
                // -1 selects the default radius c_pickDistance, which is 5.
                if (distance == -1)
                {
                    loots = GameDataManager.itemData.FindNearDropItems(c_pickDistance, 0, _pickFilterFun);
                }
                else
                {
                    loots = GameDataManager.itemData.FindNearDropItems((uint)distance, 0, _pickFilterFun);
                }
                // With room in the bag, the whole search result becomes the cache.
                if (!is_bag_full && !is_gold_full)
                {
                    _currLootItem = loots;
                }
                else
                {
                    // Full bag: gold drops are kept. An item drop is kept only if
                    // CheckSuperposition accepts its id and count, with a count of 0 treated as 1.
                    // Drops with neither gold nor an item are skipped.
                    for (int i = 0; i < loots.Count; i++)
                    {
                        dropItem loot = loots[i];
                        if (loot.gold != null)
                        {
                            if (is_gold_full)
                            {
                                continue;
                            }
                        }
                        else if (is_bag_full == true)
                        {
                            if (loot.itm != null)
                            {
                                int cnt = 1;
                                if (loot.itm.cnt > 0)
                                {
                                    cnt = (int)loot.itm.cnt;
                                }
                                if (!PlayerManager.bagPacks.CheckSuperposition((int)loot.itm.id, cnt))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        _currLootItem.Add(loot);
                    }
                }
            }
        }
        if (_currLootItem.Count == 0)
        {
            return null;
        }
        else
        {
            return _currLootItem[0];
        }
    }

    /// <summary>
    /// Removes only the first entry with that drop id. An id that is not in the cache is ignored.
    /// </summary>
    public void RemoveItemDrop(uint id)
    {
        for (int i = 0; i < _currLootItem.Count; i++)
        {
            if (id == _currLootItem[i].dpid)
            {
                _currLootItem.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Runs once per frame in a fixed order: default states, then the auto-mission check, then the
    /// act stack. The act-stack step is skipped unless the state is run.
    /// </summary>
    public void process()
    {
        int curtime = APP.Instance.timer.getTimer();
        if (_defaultStateVec.Count > 0)
        {
            for (int i = 0; i < _defaultStateVec.Count; i++)
            {
                AIStateBase iter = _defaultStateVec[i];
                iter.process();
            }
        }
        else
        {
            // With no default states yet, SetInst on the player's manager registers them, and they
            // run from the next frame.
            PlayController.Instance.components.aiMgr.SetInst(PlayController.Instance);
        }
        if (isAutoMission)
        {
            // Auto-mission needs a config, a stopped or paused AI and a standing character. Any
            // other case resets the idle timer.
            if (_autoMisConf != null && !running && inst.ObState == ObjectState.Standby)
            {
                // && binds before ||. Either the level lies in minlvl..maxlvl inclusive, or a
                // misid is configured and that mission is not complete yet.
                if ((uint)_autoMisConf["minlvl"] <= inst.components.attr.mBaseAttrib.level && (uint)_autoMisConf["maxlvl"] >= inst.components.attr.mBaseAttrib.level || (_autoMisConf.ContainsKey("misid") && _autoMisConf["misid"]._str != string.Empty && !GameDataManager.missionData.is_mis_has_complete((uint)_autoMisConf["misid"])))
                {
                    if (isCanautoMis())
                    {
                        if (_stopTime > 0)
                        {
                            if (curtime - _stopTime >= (float)_autoMisConf["standTime"])
                            {
                                stop();
                                AIActDoMisLine tempAct = new AIActDoMisLine(APP.createGroup("misline", 1));
                                doAct(tempAct);
                                _stopTime = -1;
                            }
                        }
                        else
                        {
                            _stopTime = APP.Instance.timer.getTimer();
                        }
                    }
                }
            }
            else
            {
                _stopTime = -1;
            }
        }

        

        if (!running)
        {
            return;
        }
        

        // A new act is taken only when none is current and no map change is under way. An empty
        // queue stops the AI. active runs once per act, on the frame the act is taken, before its
        // first process call.
        if (_curAct == null)
        {
          
            if (_onMapChanging)
            {
                return;
            }
            _curAct = _pickNextAct();
            if (_curAct == null)
            {
                this.stop();
                return;
            }
            _curAct.active();
        }

        // process returning true ends the act, and the next act is taken on the following frame.
        if (_curAct.process())
        {
            _curAct = null;
        }
    }
    bool isCanautoMis()
    {
        int tlineProc = GameDataManager.missionData.get_line_proc(1);
        Cross.Variant curlineInfos = LoadConfigManager.svrMissionConfig.get_mis_by_line(1);
        uint misId = 0;
        foreach (Cross.Variant item in curlineInfos._dct)
        {
            if (item["id"]._int <= tlineProc)
            {
                continue;
            }
            Cross.Variant val = null;
            if (item.ContainsKey("camp"))
            {
                if (item["camp"].ContainsKey((int)PlayerManager.characterInfo.camp))
                {
                    val = item["camp"][PlayerManager.characterInfo.camp];
                }
            }
            else
            {
                val = item;
            }
            if (val == null)
            {
                continue;
            }
            if ((int)val["accept"]["premis"] == tlineProc)
            {
                misId = val["id"];
                break;
            }
        }
        return GameDataManager.missionData.is_canAutoMisForAttchk(misId);
    }

    #region PickMonster
    /// <summary>
    /// Called before each PushMon. Once the list holds more than 100 ids, Shift drops one, so the
    /// list never holds more than 101.
    /// </summary>
    private void removeMon()
    {
        if (_randMonArr.Count > 100)
        {
            _randMonArr.Shift();
        }
    }

    private void PushMon(uint iid)
    {
        _randMonArr.Push(iid);
    }
    #endregion

    #region CrossMapMove
    /// <summary>
    /// True while a portal crossing is under way. MoveToPt refuses to move during that time.
    /// </summary>
    public bool _isCrossing = false;
    /// <summary>
    /// Portal point that MoveToPt last chose as an intermediate destination. The next call uses it
    /// to tell whether the portal was reached.
    /// </summary>
    protected Point _curCrossPoint;
    /// <summary>
    /// Timer value until which MoveToPt treats every move as arrived. It is set after a collision
    /// error.
    /// </summary>
    protected int _crossErrorTm = 0;
    /// <summary>
    /// Timer value before which MoveToPt refuses to move. It is set from the crossing's duration.
    /// </summary>
    protected int _crossEndTm = 0;
    #region AutoPath
    protected List<Point> _curCrossPointArr;
    private int _toEndCrossRange = 0;
    private int _toLastCrossRange = 0;
    private Point _crossPoint;


    #endregion

    /// <summary>
    /// Ends the crossing state and opens a window of 650 timer units in which MoveToPt reports
    /// arrival at once instead of pathing.
    /// </summary>
    public void CrossCollisionError()
    {
        _isCrossing = false;
        _crossErrorTm = APP.Instance.timer.getTimer() + 650;
    }

    /// <summary>
    /// Ends the crossing state and blocks MoveToPt until 500 timer units plus the crossing's tm
    /// have passed. Example: at 1000 with tm 300, moves resume at 1800.
    /// </summary>
    public void SetCrossCollisionData(cross data)
    {
        _isCrossing = false;
        _crossEndTm = APP.Instance.timer.getTimer() + 500 + (int)data.tm;
    }

    public void SetCrossStart()
    {
        _isCrossing = true;
    }

    public void SetCrossEnd()
    {
        _isCrossing = false;
    }

    /// <summary>
    /// Starts a walk toward map point (tx, ty), possibly by way of a portal. false means no walk
    /// was started: a crossing or its cooldown, an attack, death, the move-message interval, an
    /// unusable path or a path longer than maxStep. true means a walk started or the move is
    /// treated as done, in most of those cases after the locomotor has been told
    /// _onReachPos(false).
    /// </summary>
    public bool MoveToPt(uint tx, uint ty, uint maxStep = 0, System.Action act = null)
    {
        int curTime = APP.Instance.timer.getTimer();
        if (_isCrossing)
        {
            return false;
        }
        if (_crossEndTm > curTime)
        {
            return false;
        }
        if (inst.AnimState.IsInAttacking())
        {
            return false;
        }
        if (PlayController.Instance.ObState == ObjectState.Death)
        {
            return false;
        }
        // Rate limit shared with the locomotor: no new path is sent until _moveMsgInterval has
        // passed since its last move message.
        if ((curTime - inst.components.locomotor._lastSendMoveMsg) < inst.components.locomotor._moveMsgInterval)
        {
            return false;
        }
        Vector3 pos = inst.GetReadyBc().CacheTrans.position;
        Point curPos = new Point(pos.x, inst.GetReadyBc().CacheTrans.position.z);
        Point destPos = new Point(tx, ty);
        // Inside a collision error window, every call counts as arrived.
        if (_crossErrorTm > curTime)
        {
            inst.components.locomotor._onReachPos(false);
            return true;
        }
        // A previous call routed through a portal. If the player now stands on that portal, or the
        // portal chains on to another (conCross), the leg is over: arrival is reported and the
        // portal forgotten, so the next call plans afresh.
        if (_curCrossPoint != null && curPos.x == _curCrossPoint.x && curPos.y == _curCrossPoint.y)
        {
            inst.components.locomotor._onReachPos(false);
            _curCrossPoint = null;
            return true;
        }
        if (_curCrossPoint != null)
        {
            Cross.Variant _tempCrossPoint = MapManager.Instance.GetMapCrossPoint(_curCrossPoint.x, _curCrossPoint.y);
            if (_tempCrossPoint != null && _tempCrossPoint.ContainsKey("conCross"))
            {
                inst.components.locomotor._onReachPos(false);
                _curCrossPoint = null;
                return true;
            }
        }
        // Any other remembered portal is dropped, and the route is planned again.
        _curCrossPoint = null;
        if (curPos.x == destPos.x && curPos.y == destPos.y)
        {
            inst.components.locomotor._onReachPos(false);
            return true;
        }
        // The destination matches the walk already started, so the call reports it handled without
        // pathing again.
        if (_curStop == destPos)
        {
            return true;
        }
        // beOut marks that no path reaches the destination from here.
        bool beOut = false;
        List<MapNode> path = MapManager.Instance.findPath(curPos, destPos);
        if (path == null)
        {
            beOut = true;
        }
        // Portals are considered only while the main panel's auto-fight is off.
        if (!GUIManager.MainGUIPanel.isAutoFight())
        {
            _curCrossPoint = _getCurCrossPoint(curPos, destPos);
            if (_curCrossPoint != null)
            {
                Cross.Variant _mapCrossPoint = MapManager.Instance.GetMapCrossPoint(_curCrossPoint.x, _curCrossPoint.y);
                // A candidate with no portal config is dropped. When the destination has no path,
                // any configured candidate is kept as it is; the tests below run only when a
                // direct path exists.
                if (_mapCrossPoint == null)
                {
                    _curCrossPoint = null;
                }
                else if (!beOut)
                {
                    // If the player stands on the candidate, this counts as arrival inside an
                    // error window. Otherwise the candidate is dropped and the direct path is
                    // used.
                    if (curPos.x == _curCrossPoint.x && curPos.y == _curCrossPoint.y)
                    {
                        if (_crossErrorTm > curTime)
                        {
                            inst.components.locomotor._onReachPos(false);
                            return true;
                        }
                        _curCrossPoint = null;
                    }
                    else if (_mapCrossPoint != null)
                    {
                        // Squared distances are compared without a square root. For example,
                        // current (0,0) and destination (30,40) give 2500. A portal exiting at
                        // (10,10) gives 400+900=1300, which is smaller, so the portal is kept as a
                        // candidate.
                        // A portal to another map never shortens a walk on this one.
                        int f = System.Math.Abs(curPos.x - destPos.x);
                        int f1 = System.Math.Abs(curPos.y - destPos.y);
                        int directRange = f * f + f1 * f1;
                        int crossToX = _mapCrossPoint["to_x"]._int;
                        int crossToY = _mapCrossPoint["to_y"]._int;
                        // A chained portal (conCross) is followed one step: the portal at its exit
                        // is looked up, and that portal's exit is used instead.
                        if (_mapCrossPoint.ContainsKey("conCross"))
                        {
                            _mapCrossPoint = MapManager.Instance.GetMapCrossPoint(crossToX, crossToY);
                            crossToX = _mapCrossPoint["to_x"]._int;
                            crossToY = _mapCrossPoint["to_y"]._int;
                        }
                        int f2 = System.Math.Abs(crossToX - destPos.x);
                        int f3 = System.Math.Abs(crossToY - destPos.y);
                        int exitRange = f2 * f2 + f3 * f3;
                        if (directRange < exitRange || _mapCrossPoint["to_map"]._uint != MapManager.Instance.currentId)
                        {
                            _curCrossPoint = null;
                        }
                        else
                        {
                            // Second test, on path lengths. The portal is dropped when no path
                            // leads from its exit, or when the direct path has fewer nodes than
                            // the path to the portal plus the path from its exit. Example: a
                            // direct path of 60 nodes, 10 to the portal and 20 from the exit keeps
                            // the portal; a direct path of 25 drops it.
                            List<MapNode> toCrossPath = MapManager.Instance.findPath(curPos, _curCrossPoint);
                            List<MapNode> fromExitPath = MapManager.Instance.findPath(new Point(crossToX, crossToY), destPos);
                            int directSteps = 0;
                            int fromExitSteps = 0;
                            int toCrossSteps = 0;
                            if (path != null)
                            {
                                directSteps = path.Count;
                            }
                            if (fromExitPath != null)
                            {
                                fromExitSteps = fromExitPath.Count;
                            }
                            if (toCrossPath != null)
                            {
                                toCrossSteps = toCrossPath.Count;
                            }
                            if (fromExitSteps == 0)
                            {
                                _curCrossPoint = null;
                            }
                            else if (directSteps < toCrossSteps + fromExitSteps)
                            {
                                _curCrossPoint = null;
                            }
                        }
                    }
                }
            }
            else if (_curCrossPoint == null && beOut)
            {
                // No portal and no path: arrival is reported, and the AI stops once any error
                // window has run out.
                inst.components.locomotor._onReachPos(false);
                if (curTime > _crossErrorTm)
                {
                    this.stop();
                }
            }
            // A surviving portal replaces the destination for this leg.
            if (_curCrossPoint != null)
            {
                destPos = _curCrossPoint;
                path = MapManager.Instance.findPath(curPos, destPos);
            }
        }
        // Recorded before the checks below, so it holds the portal whenever one was chosen.
        _curStop = destPos;
        // A path of one node or none leaves nothing to walk, and a running character is stopped.
        if (path == null || path.Count <= 1)
        {
            if (PlayController.Instance.ObState == ObjectState.Run)
            {
                inst.components.locomotor.Stop();
            }
            return false;
        }
        // A maxStep of 0 means no limit. Otherwise a longer path is refused: maxStep 20 with a
        // 25-node path returns false, and nothing moves.
        if (path.Count > 0 && maxStep > 0 && maxStep < path.Count)
        {
            return false;
        }
        inst.components.locomotor.moveToPoint(path);
        return true;
    }
    #endregion

    #region AutoGame

    /// <summary>
    /// 自动游戏
    /// </summary>
    public void AutoGame()
    {
        // Restarts auto play. The target is cleared and the AI stopped, then one AIActAutoGame is
        // queued with the current level's node config, or with an empty config outside a level.
        UIUtility.beginAutoGame = true;
        inst.components.skillmgr.target = null;
        stop();
        Cross.Variant item = new Cross.Variant();
        if (GameDataManager.levelData.in_level)
        {
            int tlvlid = GameDataManager.levelData.current_lvl;
            uint diff = GameDataManager.levelData.current_diff;
            item = LoadConfigManager.clientGeneralConfig.get_lvl_node(tlvlid, (int)diff);
        }
        AIActAutoGame act = new AIActAutoGame(APP.createGroup("nodes", item));
        GUIManager.MainGUIPanel.ShowFindEff(false);
        PlayController.Instance.components.aiMgr.doAct(act);
    }

    /// <summary>
    /// 在AI移动中判断是否有物指定的掉落物
    /// </summary>
    /// <param name="dpid"></param>
    public void PickDropItm(uint dpid)
    {
        // The drop is removed from the cache when it is there, and the pick request is sent either
        // way.
        if (_currLootItem.Count > 0)
        {
            for (int i = 0; i < _currLootItem.Count; i++)
            {
                dropItem iter = _currLootItem[i];
                if (iter.dpid == dpid)
                {
                    _currLootItem.RemoveAt(i);
                    break;
                }
            }
        }

        GameDataManager.itemData.pick_drop_item(dpid);
    }

    /// <summary>
    /// A tpid of 0 clears the flag. Any other value sets it to expire 5 seconds from now for
    /// autoBuy, and VALIDTIME seconds from now for other types. realtimeSinceStartup keeps counting
    /// when Time.timeScale changes. Example: autoBuy set at 100.0 reads true until 105.0.
    /// </summary>
    public void SetAiStateParam(string type, uint tpid)
    {
        int validSeconds;
        if (type == "autoBuy")
        {
            validSeconds = 5;
        }
        else
        {
            validSeconds = VALIDTIME;
        }
        if (tpid != 0)
        {
            if (_aiState.ContainsKey(type))
            {
                _aiState[type] = Time.realtimeSinceStartup + validSeconds;
            }
            else
            {
                _aiState.Add(type, Time.realtimeSinceStartup + validSeconds);
            }
        }
        else
        {
            _aiState.Remove(type);
        }
    }

    /// <summary>
    /// False for an unknown type, or once the expiry time is reached.
    /// </summary>
    public bool GetAiStateParam(string type)
    {
        if (!_aiState.ContainsKey(type))
        {
            return false;
        }
        return Time.realtimeSinceStartup < _aiState[type];
    }
    #endregion

    #region SendMapCollision
    /// <summary>
    /// Reports a portal collision to the server with tp 34 and subtp 1. The exit position is scaled
    /// by 100, so (12, 7) goes out as (1200, 700).
    /// </summary>
    public void SendCrossCollision(int cross_id, int x, int y)
    {
        c2s_ply_msg msg = new c2s_ply_msg();
        msg.tp = 34;
        msg.subtp = 1u;
        msg.cross = new cross();
        msg.cross.to_pos = new to_pos();
        msg.cross.cross_id = (uint)cross_id;
        msg.cross.to_pos.x = (uint)(x * 100);
        msg.cross.to_pos.y = (uint)(y * 100);
        NetworkManager.ClientHandle.Send(msg);
    }
    #endregion

    /// <summary>
    /// Portal points recorded through _addFindCrossPoint. _getCurCrossPoint steers away from the
    /// latest one and removes a point when it is chosen again.
    /// </summary>
    protected List<Point> _hasFindCrossPointArr = new List<Point>();
    protected Point _lastFindCrossPoint = new Point(0, 0);
    /// <summary>
    /// Last end used by _getCurCrossPoint. A changed end resets the portal history.
    /// </summary>
    private Point _lastFindEnd = new Point(0, 0);
    private Point _lastFindStart = new Point(0, 0);

    public void _addFindCrossPoint(int x, int y)
    {
        _hasFindCrossPointArr.Push(new Point(x, y));
    }

    /// <summary>
    /// A locomotor arrival is passed to the current act only while the AI is running.
    /// </summary>
    public void onReachPos()
    {
        if(!running){
            return;
        }
        if (_curAct != null)
        {
            _curAct.onReachPos();
        }
    }

    #region Auto_Path
    /// <summary>
    /// Chooses a portal from MapManager's path points toward end, or returns null when there are no
    /// path points or none qualify. Points without portal config are skipped, as are mission-bound
    /// portals that CanUseCross rejects. The winner is removed from the history.
    /// </summary>
    protected Point _getCurCrossPoint(Point start, Point end)
    {
        if (_lastFindEnd.x != end.x && _lastFindEnd.y != end.y)
        {
            _lastFindEnd.x = end.x;
            _lastFindEnd.y = end.y;
            _lastFindStart.x = start.x;
            _lastFindStart.y = start.y;
            _hasFindCrossPointArr.Clear();
            _lastFindCrossPoint.x = 0;
            _lastFindCrossPoint.y = 0;
        }
        _curCrossPointArr = MapManager.Instance.GetPathPoint();
        _toEndCrossRange = 0;
        _toLastCrossRange = 0;
        _crossPoint = null;
        if (_curCrossPointArr != null)
        {
            Point tempPoint;
            int i;
            //记录离 end 最进的地图传送点
                for (i = 0; i < _curCrossPointArr.Count; i++)
                {
                    tempPoint = _curCrossPointArr[i];
                    Cross.Variant crossConf = MapManager.Instance.GetMapCrossPoint(tempPoint.x, tempPoint.y);
                    if (crossConf == null)
                    {
                        continue;
                    }
                    int crossId = crossConf["id"]._int;
                    // A mission-bound portal is usable only if CanUseCross allows it for the
                    // mission the AI is doing now.
                    if (LoadConfigManager.clientGeneralConfig.IsMisUseCross(crossId))
                    {
                        uint task_id = GetCurAIDoMisId();
                        if (!LoadConfigManager.clientGeneralConfig.CanUseCross(task_id, crossId))
                        {
                            continue;
                        }
                    }
                    int f2 = System.Math.Abs(crossConf["to_x"]._int - end.x);
                    int f3 = System.Math.Abs(crossConf["to_y"]._int - end.y);
                    int toEndRange = f2 * f2 + f3 * f3;
                    // With a history and more than one path point, distance is measured from each
                    // exit to the last recorded point, and the largest wins. Otherwise it is
                    // measured to end, and the smallest wins. Both use squared lengths, and 0
                    // marks that no candidate has been taken yet.
                    if (_curCrossPointArr.Count > 1 && _hasFindCrossPointArr.Count > 0)
                    {
                        int lastPtIndex = _hasFindCrossPointArr.Count - 1;
                        int f = System.Math.Abs(crossConf["to_x"]._int - _hasFindCrossPointArr[lastPtIndex].x);
                        int f1 = System.Math.Abs(crossConf["to_y"]._int - _hasFindCrossPointArr[lastPtIndex].y);
                        int toLastRange = f * f + f1 * f1;
                        if (_toLastCrossRange == 0)
                        {
                            _crossPoint = tempPoint;
                            _toLastCrossRange = toLastRange;
                        }
                        else if (toLastRange > _toLastCrossRange)
                        {
                            _crossPoint = tempPoint;
                            _toLastCrossRange = toLastRange;
                        }
                    }
                    else
                    {
                        if (_toEndCrossRange == 0)
                        {
                            _crossPoint = tempPoint;
                            _toEndCrossRange = toEndRange;
                        }
                        else if (toEndRange < _toEndCrossRange)
                        {
                            _crossPoint = tempPoint;
                            _toEndCrossRange = toEndRange;
                        }
                    }
                }
            if (_crossPoint != null)
            {
                for (i = 0; i < _hasFindCrossPointArr.Count; i++)
                {
                    Point point = _hasFindCrossPointArr[i];
                    if (point.x == _crossPoint.x && point.y == _crossPoint.y)
                    {
                        _hasFindCrossPointArr.RemoveRange(i, 1);
                        break;
                    }
                }
            }
            return _crossPoint;
        }
        return null;
    }
    #endregion

    #region MAP_CHANGE_PROCESS

    /// <summary>
    /// Stops process from taking new acts until onMapChangeFin.
    /// </summary>
    public void reqChangeMap()
    {
        _onMapChanging = true;
    }
    /// <summary>
    /// 地图跳转完成后的回调函数
    /// </summary>
    public void onMapChangeFin()
    {
        // Clears the hold, refreshes card, weekly, invest and education data, and asks once for
        // the answer-game data if none is loaded.
        _onMapChanging = false;
        _showGame();
        if (GameDataManager.playerFunData.answerdata == null && !hasSendQA)
        {
            hasSendQA = true;
            GameDataManager.playerFunData.get_answer_game_init(1u);
        }
    }


    protected void _showGame()
    {
        GameDataManager.cardData.get_itmcards();
        GameDataManager.playerFunData.GetWeekInfo();
        GameDataManager.playerFunData.GetUplvlInvestInfo();
        GameDataManager.educationData.GetEducationData();
    }
    #endregion

    /// <summary>
    /// Forwarded to the current act only. With no act the event is dropped, as in onKillMon.
    /// </summary>
    public void onAcceptMis(uint misid, bool suc)
    {
        if (_curAct != null)
        {
            _curAct.onAcceptMis(misid, suc);
        }
    }


    public void onCommitMis(uint misid, bool suc)
    {
        if (_curAct != null)
        {
            _curAct.onCommitMis(misid, suc);
        }
        else
        {
            Cross.Variant conf = LoadConfigManager.svrMissionConfig.get_mission_conf(misid, PlayerManager.characterInfo.camp);
            if (conf != null && conf["misline"]._int == 1)
            {
                stop();
                _actStack.Add(new AIActDoMisLine(APP.createGroup("misline", 1)));
                _state = AIS_RUN;
            }
        }
    }


    public void onKillMon(int monid)
    {
        if (_curAct != null)
        {
            _curAct.onKillMon(monid);
        }
    }

    /// <summary>
    /// 读取飞鞋道具的数量
    /// </summary>
    /// <returns></returns>
    public static int get_fly_item_cnt()
    {
        // Totals the bag counts for every template id that the item config lists as a fly item.
        int tot = 0;
        List<Cross.Variant> flyitms = LoadConfigManager.svrItemConfig.get_fly_item_tpid();
        for (int i = 0; i < flyitms.Count; i++)
        {
            tot += PlayerManager.bagPacks.GetItemCount(flyitms[i]._int);
        }

        return tot;
    }

    /// <summary>
    /// Teleport item template id. 0 means not loaded yet, so a config lookup that returns 0 is
    /// repeated on the next call.
    /// </summary>
    private static uint _trans_item_tpid = 0;

    /// <summary>
    /// 获取传送类型的道具的ID
    /// </summary>
    static void _get_trans_item_tpid()
    {
        if (_trans_item_tpid != 0)
        {
            return;
        }
        _trans_item_tpid = LoadConfigManager.clientGeneralConfig.get_itemId_byFeatures("trans");
    }

    /// <summary>
    /// 传送地图ByMapId，没有客户端不会发送寻路请求
    /// </summary>
    /// <param name="mid"></param>
    /// <param name="tx"></param>
    /// <param name="ty"></param>
    /// <param name="ask">是否提示是否确认传送</param>
    public static void goto_map(uint mid, uint tx, uint ty, bool ask = true, Cross.Variant data = null)
    {
        // Teleporting is refused inside a level, and a message is shown.
        if (GameDataManager.levelData.in_level)
        {
            string cantTrans = SystemManager.database.GetLanguagePark("mission_manager", "t_cantTrans");
            UIToolTipManager.Instance.ShowPopTipMessage(cantTrans, PopTipMsgType.SYSMSG_TYPE_MIDMSG);
            return;
        }
        if (!can_goto_special_map(mid))
        {
            return;
        }
        // tp 1 marks a map teleport, and itmtpid stays 0 unless _goto_map sets an item to spend.
        // VIP players teleport for free; everyone else goes through the item and ask flow.
        Cross.Variant info = APP.createGroup("tp", 1, "map_id", mid, "x", tx, "y", ty, "itmtpid", 0);
        if (is_self_can_free_trans())
        {
            fast_to_map(info, data);
        }
        else
        {
            _goto_map_need(info, ask, data);
        }
    }

    /// <summary>
    /// True unless the map has a limit the player fails. Type 0 needs a weapon: among pieces that
    /// pass CheckTimeOut, one must have a template id in the comma list need or sit at position 11.
    /// For example, need "101,102" with 102 equipped passes. A null equipment list also passes.
    /// Type 1 needs a VIP level of at least need, and other types pass.
    /// </summary>
    public static bool can_goto_special_map(uint map_id)
    {
        bool rst = true;
        Cross.Variant map_limit = LoadConfigManager.clientGeneralConfig.GetMapLimit(map_id);
        if (map_limit != null)
        {
            if (map_limit["type"]._int == 0)
            {
                uint pos_wep = 11;
                List<EquipInfo> loseq = PlayerManager.characterInfo.eqp;
                if (loseq != null)
                {
                    bool has_need_wep = false;
                    for (int i = 0; i < loseq.Count; i++)
                    {
                        EquipInfo equip = loseq[i];
                        if (!GameDataManager.itemData.CheckTimeOut(equip))
                        {
                            continue;
                        }
                        string[] wepstl = ((string)map_limit["need"]).split(",");
                        for (int j = 0; j < wepstl.Length; j++)
                        {
                            string wep = wepstl[j];
                            int wep_id = ExtensionMethods.ToInt(wep);
                            if (equip.tpid == wep_id)
                            {
                                has_need_wep = true;
                            }
                        }
                        Cross.Variant eqinfo = LoadConfigManager.svrItemConfig.get_item_conf(equip.tpid);
                        if (eqinfo != null && eqinfo["conf"] != null)
                        {
                            if (eqinfo["conf"]["pos"]._uint == pos_wep)
                            {
                                has_need_wep = true;
                            }
                        }
                        if (has_need_wep)
                        {
                            break;
                        }
                    }
                    rst = has_need_wep;
                }
            }
            else if ((int)map_limit["type"] == 1)
            {
                rst = map_limit["need"]._uint <= GameDataManager.vipInfoData.GetVIPlvl();
            }
        }
        return rst;
    }

    public void RecommendAuto(int mapid)
    {
        // Random position sets are keyed by 20000 plus the map id, so map 3 reads set 20003. One
        // position is picked at random.
        int randomPosId = 20000 + mapid;
        Cross.Variant positions = LoadConfigManager.clientGeneralConfig.getRandPosConfById(randomPosId);
        if (positions != null)
        {
            Cross.Variant poss = positions["pos"];
            int posCount = poss.Count;
            System.Random ran = new System.Random();
            int pos_num = ran.Next(0, posCount);
            Cross.Variant pos = poss[pos_num];
            int fly_item_cnt = get_fly_item_cnt();
            // With free teleport or a fly item, a position with act is reached by teleport. act is
            // split on ':' into fields: map, x and y sit in fields 1 to 3, with an optional line
            // in field 4. Fewer than four fields end the call.
            if (is_self_can_free_trans() || fly_item_cnt > 0)
            {
                if (pos.ContainsKey("act"))
                {
                    string[] actFields = pos["act"]._str.split(":");
                    int len = actFields.Length;
                    if (len < 4)
                    {
                        return;
                    }
                    uint map_id = ExtensionMethods.ToUint(actFields[1]);
                    uint ptx = ExtensionMethods.ToUint(actFields[2]);
                    uint pty = ExtensionMethods.ToUint(actFields[3]);
                    int change_line = -1;
                    if (len > 4)
                    {
                        change_line = ExtensionMethods.ToInt(actFields[4]);
                    }
                    goto_map(map_id, ptx, pty, true, APP.createGroup("map", map_id));
                    // Set after goto_map, so it replaces whatever arrival data that call stored.
                    // On arrival, autoGame starts auto play.
                    _fast_to_map_going_data = new Cross.Variant();
                    _fast_to_map_going_data["fun"] = new Cross.Variant();
                    _fast_to_map_going_data["fun"]._action = () =>
                    {
                        autoGame(change_line);
                    };
                    return;
                }
            }
            // Otherwise the player walks: the AI is stopped, and a cross-map move to the position
            // and an auto-game act with that single node are both queued.
            stop();
            AIActCrossMapMove AiCross = new AIActCrossMapMove(APP.createGroup("mpid", pos["mapid"]._int, "x", pos["x"], "y", pos["y"]));
            Cross.Variant np = new Cross.Variant();
            np["nodes"] = new Cross.Variant();
            np["nodes"].pushBack(APP.createGroup("x", pos["x"]._int, "y", pos["y"]._int));
            GUIManager.MainGUIPanel.SetAutoEffect(true);
            AIActAutoGame AiGame = new AIActAutoGame(np);
            PlayController.Instance.components.aiMgr.doAct(AiGame);
            PlayController.Instance.components.aiMgr.doAct(AiCross);
        }
    }

    /// <summary>
    /// 传送到某地
    /// </summary>
    /// <param name="goal"></param>
    /// <param name="trans_x"></param>
    /// <param name="trans_y"></param>
    /// <param name="misid"></param>
    public static void Transpos(string goal, uint trans_x, uint trans_y, uint misid = 0)
    {
        // Inside a level, the message uses a different popup type from goto_map. Otherwise the
        // call hands over to TrantoMis with automis data, so arrival starts AutoMis for misid.
        if (GameDataManager.levelData.in_level)
        {
            string cantTrans = SystemManager.database.GetLanguagePark("mission_manager", "t_cantTrans");
            UIToolTipManager.Instance.ShowPopTipMessage(cantTrans, PopTipMsgType.SYSMSG_TYPE_RB1);
            return;
        }
        //传送到地图某一点
        TrantoMis(misid, goal, trans_x, trans_y, true, APP.createGroup("automis", true, "misid", misid));
    }

    /// <summary>
    /// Free teleport depends only on VIP status.
    /// </summary>
    public static bool is_self_can_free_trans()
    {
        return GameDataManager.vipInfoData.isVip();
    }
    /// <summary>
    /// Offers to buy one teleport item with gold. After the purchase, _confirmTransMap retries the
    /// pending transfer stored in _transData. _trans_item_tpid must already be loaded.
    /// </summary>
    static void _showFastBuy()
    {
        TempShop data = new TempShop();
        data.buyType = "items";
        data.tpid = _trans_item_tpid;
        data.npcid = 0;
        data.usegold = true;
        data.gift_cid = -1;
        data.cnt = 1;
        data.buydata = null;
        data.buyCallback = _confirmTransMap;
        UIToolTipManager.Instance.ShowShopSecondPad(true, data);
    }
    /// <summary>
    /// 传送到某地去做某任务
    /// </summary>
    /// <param name="misid"></param>
    /// <param name="goal"></param>
    /// <param name="tx"></param>
    /// <param name="ty"></param>
    /// <param name="ask"></param>
    /// <param name="data"></param>
    public static void TrantoMis(uint misid, string goal, uint tx, uint ty, bool ask = true, Cross.Variant data = null)
    {
        if (GameDataManager.levelData.in_level)
        {
            string cantTrans = SystemManager.database.GetLanguagePark("mission_manager", "t_cantTrans");
            UIToolTipManager.Instance.ShowPopTipMessage(cantTrans, PopTipMsgType.SYSMSG_TYPE_MIDMSG);
            return;
        }
        // tp 3 teleports to a mission goal. This path makes no map limit check of its own.
        Cross.Variant info = APP.createGroup("tp", 3, "misid", misid,
            "goal", goal, "x", tx, "y", ty, "itmtpid", 0);
        if (is_self_can_free_trans())
        {
            fast_to_map(info, data);
        }
        else
        {
            _goto_map_need(info, ask, data);
        }
    }

    public static void _goto_map_need(Cross.Variant info, bool ask, Cross.Variant data = null)
    {
        // The pending request is kept in the static _transData because _confirmTransMap, used as a
        // button and purchase callback, takes no arguments. A newer request overwrites it.
        _transData = APP.createGroup("info", info, "data", data);
        if (ask == true)
        {
            _goto_map_with_ask(info, data);
        }
        else
        {
            _goto_map_no_ask(info, data);
        }
    }

    private static Cross.Variant _transData = 0;

    /// <summary>
    /// Loads the item id and goes straight to the transfer, with no dialog.
    /// </summary>
    static void _goto_map_no_ask(Cross.Variant info, Cross.Variant data)
    {
        if (_trans_item_tpid == 0)
        {
            _get_trans_item_tpid();
        }
        _confirmTransMap();
    }

    /// <summary>
    /// 传送
    /// </summary>
    /// <param name="info"></param>
    /// <param name="data"></param>
    static void _goto_map_with_ask(Cross.Variant info, Cross.Variant data)
    {
        uint cid = PlayerManager.characterInfo.cid;
        string noticeText = SystemManager.database.GetLanguagePark("mission_manager", "trans_notice");
        string checkBoxText = SystemManager.database.GetLanguagePark("mission_manager", "chkBox_label");
        if (_trans_item_tpid == 0)
        {
            _get_trans_item_tpid();
        }
        if (t_noTransItem == string.Empty)
        {
            t_noTransItem = SystemManager.database.GetLanguagePark("mission_manager", "t_noTransItem");
        }
        Cross.Variant itm_info = LoadConfigManager.svrItemConfig.get_item_conf(_trans_item_tpid);
        int itm_cnt = get_fly_item_cnt();
        string label = SystemManager.database.GetLanguagePark("itemname", _trans_item_tpid.ToString());
        noticeText = DebugTrace.Printf(noticeText, new string[] { label, itm_cnt.ToString() });
        // With any fly item in the bag, the transfer goes ahead without the dialog.
        if (itm_cnt > 0)
        {
            _confirmTransMap();
            return;
        }
        // Cancelling the dialog falls back to walking to the target map, but only when the request
        // carries a map id.
        // The walk carries the arrival data, which runs when the walk enters that map.
        UIToolTipManager.Instance.ShowDialogTip(noticeText, _confirmTransMap, () =>
        {
            if (info.ContainsKey("map_id"))
            {
                AIActCrossMapMove AiCross = new AIActCrossMapMove(APP.createGroup("mpid", info["map_id"]._int, "x", info["x"], "y", info["y"], "data", data));
                PlayController.Instance.components.aiMgr.doAct(AiCross);
            }
        }, true, "確 定", "取 消");
    }
    /// <summary>
    /// Runs the request last stored by _goto_map_need.
    /// </summary>
    static void _confirmTransMap()
    {
        _goto_map(_transData["info"], _transData["data"]);
    }

    static void _goto_map(Cross.Variant info, Cross.Variant data)
    {
        // Checked again here because this runs later, from a dialog or purchase callback.
        if (GameDataManager.levelData.in_level)
        {
            string cantTrans = SystemManager.database.GetLanguagePark("mission_manager", "t_cantTrans");
            UIToolTipManager.Instance.ShowPopTipMessage(cantTrans, PopTipMsgType.SYSMSG_TYPE_MIDMSG);
            return;
        }
        if (info["map_id"] != null)
        {
            if (!can_goto_special_map((uint)info["map_id"]))
            {
                return;
            }
        }
        // VIP players teleport for free. Everyone else spends one teleport item, and with none
        // left the fast-buy pad opens.
        if (is_self_can_free_trans())
        {
            fast_to_map(info, data);
            return;
        }
        int itm_cnt = PlayerManager.bagPacks.GetItemCount((int)_trans_item_tpid);
        if (itm_cnt == 0)
        {
            _showFastBuy();
            return;
        }
        info["itmtpid"] = _trans_item_tpid;
        fast_to_map(info, data);
    }

    /// <summary>
    /// Entry checks apply when map_id is above 0. Meeting resetlvl_single skips every level check.
    /// Otherwise a higher required resetlvl, or a map level above the player's, shows a message and
    /// stops the call. Example: map level 50 against player level 45 shows the level message with
    /// 50.
    /// </summary>
    public static void fast_to_map(Cross.Variant info, Cross.Variant data = null)
    {
        if (info == null)
        {
            return;
        }
        if (info.ContainsKey("map_id") && info["map_id"]._uint > 0)
        {
            Cross.Variant level_data = LoadConfigManager.svrGeneralConfig.get_entermaplvl(info["map_id"]._uint);
            uint map_lvl = level_data["lvl"]._uint;
            if (!(level_data.ContainsKey("resetlvl_single") && level_data["resetlvl_single"]._uint <= PlayerManager.characterInfo.resetlvl))
            {
                if (level_data.ContainsKey("resetlvl") && level_data["resetlvl"]._int > PlayerManager.characterInfo.resetlvl)
                {
                    string map_lvl_resetlvl = SystemManager.database.GetLanguagePark("mapneedLvl", "enter_map_resetlvl");
                    UIToolTipManager.Instance.ShowPopTipMessage(map_lvl_resetlvl, PopTipMsgType.SYSMSG_TYPE_MIDMSG);
                    return;
                }
                if (map_lvl > PlayerManager.characterInfo.level)
                {
                    string map_lvl_lvl = SystemManager.database.GetLanguagePark("mapneedLvl", "enter_map_lvl");
                    map_lvl_lvl = DebugTrace.Printf(map_lvl_lvl, new string[] { map_lvl.ToString() });
                    UIToolTipManager.Instance.ShowPopTipMessage(map_lvl_lvl, PopTipMsgType.SYSMSG_TYPE_MIDMSG);
                    return;
                }
            }
        }
        // The arrival data is stored and the AI stopped before the request is sent.
        _fast_to_map_going_data = data;
        PlayController.Instance.components.aiMgr.stop();
        goto_map(info);
    }

    /// <summary>
    /// Copies only the keys present in info into the message; missing fields keep their defaults.
    /// </summary>
    private static void goto_map(Cross.Variant info)
    {
        c2s_goto_map msg = new c2s_goto_map();
        if (info.ContainsKey("tp"))
        {
            msg.tp = info["tp"]._uint;
        }
        if (info.ContainsKey("itmtpid"))
        {
            msg.itmtpid = info["itmtpid"]._uint;
        }
        if (info.ContainsKey("x"))
        {
            msg.x = info["x"]._uint;
        }
        if (info.ContainsKey("y"))
        {
            msg.y = info["y"]._uint;
        }
        if (info.ContainsKey("map_id"))
        {
            msg.map_id = info["map_id"]._uint;
        }
        if (info.ContainsKey("misid"))
        {
            msg.misid = info["misid"]._uint;
        }
        if (info.ContainsKey("npcid"))
        {
            msg.npcid = info["npcid"]._uint;
        }
        if (info.ContainsKey("goal"))
        {
            msg.goal = info["goal"]._str;
        }
        NetworkManager.ClientHandle.Send(msg);
    }

    /// <summary>
    /// 传送到位置后，开始自动游戏 回调
    /// </summary>
    /// <param name="change_line"></param>
    public static void autoGame(int change_line = -1)
    {
        // Stops the AI and restarts auto play through AutoGame.
        PlayController.Instance.components.aiMgr.stop();
        PlayController.Instance.components.aiMgr.AutoGame();
    }

    /// <summary>
    /// 传送到地图
    /// </summary>
    public void _fast_to_map_arrive()
    {
        // Consumes the arrival data once, and clears it at the end whatever it held. npc sends the
        // player to that NPC, waiting for the NPC to spawn when needed and passing misid when
        // present. fun runs the stored action. automis with misid starts automatic play of that
        // mission.
        if (_fast_to_map_going_data != null)
        {
            if (_fast_to_map_going_data.ContainsKey("npc"))
            {
                NPCController npc = NpcManager.Instance.GetNpc((uint)_fast_to_map_going_data["npc"]);
                if (_fast_to_map_going_data.ContainsKey("misid"))
                {
                    uint misid = (uint)_fast_to_map_going_data["misid"];
                    if (npc != null)
                    {
                        if (npc.MainObject != null)
                        {
                            goto_npc(npc, misid);
                        }
                        else
                        {
                            npc.WhenSpawnDone(() =>
                            {
                                goto_npc(npc, misid);
                            });
                        }
                    }
                }
                else
                {
                    if (npc != null)
                    {
                        if (npc.MainObject != null)
                        {
                            goto_npc(npc);
                        }
                        else
                        {
                            npc.WhenSpawnDone(() =>
                            {
                                goto_npc(npc);
                            });
                        }
                    }
                }
            }
            if (_fast_to_map_going_data.ContainsKey("fun"))
            {
                _fast_to_map_going_data["fun"]._action();
            }
            if (_fast_to_map_going_data.ContainsKey("automis"))
            {
                if (_fast_to_map_going_data.ContainsKey("misid"))
                {
                    PlayerManager.Instance.mission.AutoMis((uint)_fast_to_map_going_data["misid"]);
                }
            }
        }
        _fast_to_map_going_data = null;
    }
    #region AIGoto
    public void goto_npc(BaseController npc, uint misid = 0)
    {
        // Replaces action. With a misid the reach is handled as case 2 with that mission;
        // otherwise the action stays at tp 0. A player already in range is handled at once;
        // otherwise MoveToCharacter walks there and handles it in its callback.
        cleardata();
        if (misid > 0)
        {
            action["tp"] = 2;
            action["param"] = APP.createGroup("misid", misid);
        }
        if (IsNearbyPlayer(npc))
        {
            _reach_to_npc(npc);
        }
        else
        {
            inst.components.locomotor.MoveToCharacter(npc, () =>
            {
                _reach_to_npc(npc);
            }, true);
        }
    }
    /// <summary>
    /// Acts on the stored action once the NPC is reached, then clears it. Several cases check range
    /// again, since the walk may end away from the NPC, and clear the action when it is too far.
    /// </summary>
    protected void _reach_to_npc(BaseController lgcha)
    {

        Cross.Variant reachdata = getaction();
        int atype = 0;
        Cross.Variant data = null;
        if (reachdata != null)
        {
            atype = (int)reachdata["tp"];
            data = reachdata["param"];
        }
        Cross.Variant mis = null;
        BaseController ob;
        // Case 2 opens the mission at this NPC, taken from the player's camp config; without a
        // mission, the NPC's functions open. The panel and the NPC config take the IID minus
        // 100000000.
        if (atype == 2)
        {
            if (!IsNearbyPlayer(lgcha))
            {
                this.cleardata();
                return;
            }
            ob = lgcha;
            if (data != null && data.ContainsKey("misid"))
            {
                mis = LoadConfigManager.svrMissionConfig.get_mission_conf((uint)data["misid"], PlayerManager.characterInfo.camp);
            }
            if (mis == null)
            {
                this.cleardata();
                GUIManager.NpcPanel.OpenNPCFun(ob.IID - 100000000u);
                return;
            }
            GUIManager.NpcPanel.OpenNpcFunOrMis(ob.IID - 100000000u, (uint)mis["id"]);
        }
        else if (atype == 3)
        {
            Cross.Variant mons = data["monsters"];
            int mon = (int)mons._arr[0];
        }
        else if (atype == 4)
        {
            if (!IsNearbyPlayer(lgcha))
            {
                this.cleardata();
                return;
            }
        }
        else if (atype == 5)
        {
            // Case 5 enters a scripted level with the stored npc, level and difficulty, without a
            // range check.
            uint npcid = (uint)data["npcid"];
            uint mlvlid = (uint)data["ltpid"];
            int difficult = (int)data["lvldiff"];
            GameDataManager.levelData.enter_script(mlvlid, npcid, difficult, false);
        }
        else if (atype == 6)
        {
            if (!IsNearbyPlayer(lgcha))
            {
                this.cleardata();
                return;
            }
        }
        else if (atype != 8 && atype != 7 && lgcha != null)
        {
            // Remaining cases other than 7 and 8 need an NPC. The mission comes from the NPC's
            // camp, or from camp 0. Missing NPC config or data returns before the final cleardata,
            // which leaves action set.
            if (!IsNearbyPlayer(lgcha))
            {
                this.cleardata();
                return;
            }
            Cross.Variant npcinfo = LoadConfigManager.svrNpcConfig.get_npc_data(lgcha.IID - 100000000u);
            if (npcinfo == null || data == null)
            {
                return;
            }
            if (npcinfo.ContainsKey("camp"))
            {
                mis = LoadConfigManager.svrMissionConfig.get_mission_conf((uint)data["misid"], (uint)npcinfo["camp"]);
            }
            else
            {
                mis = LoadConfigManager.svrMissionConfig.get_mission_conf((uint)data["misid"], 0u);
            }
            if (mis == null)
            {
                this.cleardata();
                GUIManager.NpcPanel.OpenNPCFun(lgcha.IID - 100000000u);
                return;
            }
            GUIManager.NpcPanel.OpenNpcFunOrMis(lgcha.IID - 100000000u, (uint)mis["id"]);
        }
        this.cleardata();
    }

    /// <summary>
    /// In range when the ground distance is at most OPEN_NPC_DISTANCE. Each axis offset is
    /// truncated to an int before squaring: offsets 3.7 and 4.9 become 3 and 4, which gives 5.
    /// </summary>
    public bool IsNearbyPlayer(BaseController t_ac)
    {
        if (t_ac == null || t_ac.MainObject == null)
        {
            return false;
        }
        if (PlayController.Instance.GetReadyBc() == null)
        {
            return false;
        }
        //获取计算距离
        int x = (int)((PlayController.Instance.GetReadyBc().CacheTrans.position.x - t_ac.MainObject.transform.position.x) );
        int z = (int)((PlayController.Instance.GetReadyBc().CacheTrans.position.z - t_ac.MainObject.transform.position.z) );
        double dis = System.Math.Sqrt(x * x + z * z);
        if (dis > LogicConstants.OPEN_NPC_DISTANCE)
        {
            return false;
        }
        return true;
    }

    #endregion
}
