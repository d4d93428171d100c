/*
 * Runs the team panel. It shows the player's team slots and a list of public teams filtered by the
 * viewed dungeon, and lets a leader pick, change, publish or enter an experience or gem dungeon.
 * Dungeon choices come from the client level lists of type 1 and 2, whose comma-separated ltpid
 * entries are matched against the player's level or class level to fill CopyTpid, minPly, diff_lvl
 * and costTp. NowServCopyTpid holds the team's running dungeon as passed to SetNowServCopyltpid,
 * and setTitleMsg compares it with the viewed CopyTpid to decide which buttons to show. Team
 * pushes arrive through set_teammates, add_teammate, remove_teammate and get_publish_team, which
 * mostly redraw only while IsShow() is true; ShowPad(true) rebuilds everything in a fixed order.
 */
using System.Collections.Generic;
using Cross;
using NetSocket.Request;
using UnityEngine;

/// <summary>
/// Overrides ShowPad and hooks the OnEnable and OnDisable of PadBase; its fields keep their state
/// across openings, except CopyTpid, which OnDisable resets to 0.
/// </summary>
public class TeamScript : PadBase {
    /// <summary>
    /// 最大队伍人数。
    /// </summary>
    private const int _maxTeamMemberNum = 10;
    /// <summary>
    /// 是否是刚进来的
    /// </summary>
    private bool isFirstClick = true;
    /// <summary>
    /// 主背景
    /// </summary>
    public UITexture MainBg;
    /// <summary>
    /// 队伍成员列表
    /// </summary>
    public Transform TeamPrefabList;
    /// <summary>
    /// 大类
    /// </summary>
    public UIToggle toggle1;
    /// <summary>
    /// toggle1 is switched on for the no-dungeon view and toggle2 for a dungeon view; the click
    /// handlers always set both together.
    /// </summary>
    public UIToggle toggle2;

    /// <summary>
    /// 申请界面。
    /// </summary>
    public GameObject teampage;
    /// <summary>
    /// 左侧有队tween
    /// </summary>
    public GameObject youdui;
    /// <summary>
    /// 左侧无队tween
    /// </summary>
    public GameObject wudui;
    /// <summary>
    /// 副本类型
    /// </summary>
    public UILabel copyName;
    /// <summary>
    /// 副本人数
    /// </summary>
    public UILabel copyNum;
    /// <summary>
    /// Highlight of the experience tab (select1) or the gem tab (select2); ChangTogNew hides both
    /// when the overview tab is chosen.
    /// </summary>
    public GameObject select1;
    public GameObject select2;
    /// <summary>
    /// 经验副本字体
    /// </summary>
    public UILabel lableName1;
    /// <summary>
    /// 宝石副本字体
    /// </summary>
    public UILabel lableName2;
    /// <summary>
    /// 自动接收申请。
    /// </summary>
    public UIToggle _receiveApply;

    /// <summary>
    /// 自动接收申请。
    /// </summary>
    public GameObject receiveApply;

    /// <summary>
    /// CreatTeamBtn and QuitTeamBtn swap with team membership in SetSelfTeamInfo, and recruitBtn is
    /// shown only to leaders there and in some of setTitleMsg's leader cases.
    /// </summary>
    public GameObject CreatTeamBtn;
    public GameObject QuitTeamBtn;
    public GameObject recruitBtn;

    /// <summary>
    /// 退出当前副本
    /// </summary>
    public GameObject ExitNoBtn;
    /// <summary>
    /// 进入副本
    /// </summary>
    public GameObject enterCopyBtn;
    /// <summary>
    /// AddGoalBtn and ChangeGoalBtn are driven only by setTitleMsg, depending on how the running
    /// and viewed dungeons compare.
    /// </summary>
    public GameObject AddGoalBtn;
    public GameObject ChangeGoalBtn;
    /// <summary>
    /// 查看申请
    /// </summary>
    public GameObject applyBtn;
    /// <summary>
    /// Red marker on the apply button, switched by setApplyRed together with the button's scale
    /// tween.
    /// </summary>
    public GameObject applyRed;
    /// <summary>
    /// TeamTeamObj holds the public team list; each row is a clone of teamTeamItem parented under
    /// teamTeamLis.
    /// </summary>
    public GameObject TeamTeamObj;
    public Transform teamTeamLis;
    public GameObject teamTeamItem;
    /// <summary>
    /// Shown when the filtered public list has no entries.
    /// </summary>
    public GameObject noLabel;
    public GameObject down;
    public GameObject eventLisn;
    public GameObject list2Tween;
    public UILabel timer;
    /// <summary>
    /// Shown instead of enterCopyBtn while the countdown started by a failed entry check is still
    /// running.
    /// </summary>
    public GameObject enterCopyBtnGray;
    /// <summary>
    /// Shown by SvrLevelData on the first qualifying experience click and hidden by
    /// OnClickHelpTips.
    /// </summary>
    public GameObject helpTips;
    /// <summary>
    /// 是否已经注册过回调函数。
    /// </summary>
    private bool _isRegProcess { get; set; }
    /// <summary>
    /// 请求队伍成员信息时间间隔。
    /// </summary>
    private long _update_teamMbInfo_tmspace = 120000;
    /// <summary>
    /// 某队伍成员信息上传时间
    /// </summary>
    private long _update_teamMbInfo_tm = 0;
    /// <summary>
    /// 界面重新打开时的重复刷新事件的处理
    /// </summary>
    private TimerHandler _timerHandle;
    /// <summary>
    /// 当前页码
    /// </summary>
    private int _CurPageIndex = -1;
    /// <summary>
    /// 向上向下的箭头
    /// </summary>
    private bool isUp;
    //0为默认 1为经验副本 2为宝石副本
    private int levelState = 0;
    //现在队伍副本tpid
    private int NowServCopyTpid = 0;
    //即时面板数据经验地图
    private int CopyTpid = 0;
    //即时面板数据宝石地图
    private int costTp = 0;
    //难度等级
    private uint diff_lvl = 1;
    //是否退队
    bool isExit = false;
    /// <summary>
    /// Auto level entry for the ltpid being checked; only its maxlvl is read, into uimax.
    /// </summary>
    Variant autolvl;
    /// <summary>
    /// Server level data of the last ltpid read by SvrLevelData or SetNowLevelCosttp.
    /// </summary>
    Variant LvlDataSvr = new Variant();
    /// <summary>
    /// Set by SetSelectCopyMap: 0 opens the experience view, 1 the gem view, and any other value
    /// opens neither.
    /// </summary>
    int SelectCurrentType = -1;
    /// <summary>
    /// 地图配置的等级限制
    /// </summary>
    int min = 0;
    /// <summary>
    /// max and uimax are filled by SvrLevelData; max prefers the showlvl maximum over the attchk
    /// one, while uimax comes from autolvl.
    /// </summary>
    int max = 0;
    int uimax = 0;
    /// <summary>
    /// Minimum team size of the chosen dungeon; shown in copyNum and checked by enterLevel before
    /// the create request.
    /// </summary>
    int minPly = 0;
    /// <summary>
    /// Requirement text built by SvrLevelData for the matched entry and put in front of the recruit
    /// text in openSendTeamMsg.
    /// </summary>
    string sendStrmsg = string.Empty;
    /// <summary>
    /// Cache of the singleLvlChkCarrlvl ids; null until isShowCarrLvlChk first runs.
    /// </summary>
    List<int> ltpidsint = null;
    /// <summary>
    /// Passed to ShowWriteTip and then set to false, so only the first openSendTeamMsg call passes
    /// true.
    /// </summary>
    bool isFirstInput = true;
    /// <summary>
    /// One-shot flag read and cleared by _openPanelLogic.
    /// </summary>
    bool SelectCopyMap = false;
    /// <summary>
    /// 本公会成员信息。
    /// </summary>
    private List<team_teammate> _selfTeamMates = null;
    /// <summary>
    /// 申请队伍列表
    /// </summary>
    private List<team_join_reqs> _applyTeamArr = new List<team_join_reqs>();
    /// <summary>
    /// Last public team list received by get_publish_team, kept unfiltered.
    /// </summary>
    private List<team_info> _pubedTeamArr = new List<team_info>();
    /// <summary>
    /// 队伍成员数组
    /// </summary>
    public teamprefab[] _teamMemberArr = null;
    /// <summary>
    /// 请求队伍成员信息时间戳。
    /// </summary>
    protected long _lastUpdateTm = 0L;
    /// <summary>
    /// 请求队伍成员信息时间间隔。
    /// </summary>
    protected int UPDATE_TM = 1000 * 60 * 1;
    /// <summary>
    /// 是否是第一次打开队伍界面。
    /// </summary>
    private bool _isFirstOpenTeamInfo = true;
    /// <summary>
    /// Resource names registered through AddRoleBG; OnDisable unloads each one and then starts a
    /// new empty list.
    /// </summary>
    private List<string> rolebgs = new List<string>();
    /// <summary>
    /// Wires the arrow area's click to SetUpDown, which flips isUp and shows down only while isUp
    /// is false.
    /// </summary>
    protected override void Awake() {
        UIEventListener.Get(eventLisn).onClick = SetUpDown;
    }
    protected override void OnEnable() {
        base.OnEnable();
        // Loads the background on every enable; a null texture leaves MainBg unchanged. OnDisable
        // holds the matching unload of the same name.
        LuaHelper.LoadTexture("uibg2", (tex) => {
            if (tex != null) {
                MainBg.mainTexture = tex;
            }
        });

    }
    private void SetUpDown(GameObject GO) {
        isUp = !isUp;
        down.SetActive(!isUp);
    }
    public void ChangTogNew() {
        // Acts only when a toggle of group 110 is switched on. Title resets the view to no dungeon
        // (CopyTpid 0) and redraws titles and lists; Title1 changes nothing.
        if (UIToggle.current.value && UIToggle.current.group == 110) {
            if (UIToggle.current.name == "Title") {
                down.SetActive(true);
                select1.SetActive(false);
                select2.SetActive(false);
                CopyTpid = 0;
                setTitleMsg();
                SetTeamTeamData();
            }
            else if (UIToggle.current.name == "Title1") {
            }
        }
    }
    public void OnClickHelpTips() {
        // Hides the help tips that SvrLevelData shows on the first qualifying experience click.
        helpTips.SetActive(false);
    }
    /// <summary>
    /// 经验副本
    /// </summary>
    public void OnClickExpfbChangeMsg() {
        // Unlike OnClickExpfb, recomputes the experience entry even while in a team;
        // _openPanelLogic uses this variant.
        levelState = 1;
        toggle1.Set(false);
        toggle2.Set(true);
        select1.SetActive(true);
        select2.SetActive(false);
        // SvrLevelData must run before setTitleMsg and SetTeamTeamData, because both read the
        // CopyTpid and minPly it writes.
        SvrLevelData(1);
        setTitleMsg();
        SetTeamTeamData();
    }
    /// <summary>
    /// 经验副本
    /// </summary>
    public void OnClickExpfb() {
        levelState = 1;
        toggle1.Set(false);
        toggle2.Set(true);
        select1.SetActive(true);
        select2.SetActive(false);
        // In a team the viewed dungeon is left as it was; only a player without a team gets a
        // recomputed entry, and isFirstClick makes the help tip appear on the first qualifying
        // click only, after which SvrLevelData clears it.
        if (GameDataManager.teamData.team_id == 0) {
            SvrLevelData(1, isFirstClick);

        }
        setTitleMsg();
        SetTeamTeamData();
    }
    /// <summary>
    /// 宝石副本
    /// </summary>
    public void OnClickBaoShifb() {
        // Same sequence as OnClickExpfbChangeMsg with list type 2, lighting select2 instead of
        // select1.
        levelState = 2;
        toggle1.Set(false);
        toggle2.Set(true);
        select1.SetActive(false);
        select2.SetActive(true);
        SvrLevelData(2);
        setTitleMsg();
        SetTeamTeamData();
    }
    /// <summary>
    /// Colours the requirement labels of the experience and gem tabs. For each list it searches the
    /// ltpids for the first entry that fits the player, but only when the player's level is above
    /// the first entry's min; the label then shows the min of the entry where the search stopped,
    /// of the last entry when none fits, or of the first entry when the search is skipped, red if
    /// the player is below it and green otherwise.
    /// </summary>
    public void SetFbLv() {
        Variant levelInfos = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(1);//经验本
        string[] svrInfoArr = ExtensionMethods.split(levelInfos[0]["ltpid"]._str, ",");
        Variant ldata = LoadConfigManager.svrLevelConfig.get_level_data(uint.Parse(svrInfoArr[0]));
        // These locals hide the min and max fields, so SetFbLv leaves the values written by
        // SvrLevelData untouched.
        int min = ldata["diff_lvl"]._arr[0]["attchk"]._arr[0]["min"]._int;
        int max = ldata["diff_lvl"]._arr[0]["attchk"]._arr[0]["max"]._int;
        if (ldata["diff_lvl"]._arr[0].ContainsKey("showlvl")) {
            max = ldata["diff_lvl"]._arr[0]["showlvl"]._arr[0]["max"]._int;
        }
        // Example: first entry min 30 and player level 30 skip the search, so label one shows 30
        // in green; at level 25 it is red; at level 31 the later entries are searched.
        if (PlayerManager.characterInfo.level > min) {
            for (int j = 0; j < svrInfoArr.Length; j++) {
                ldata = LoadConfigManager.svrLevelConfig.get_level_data(uint.Parse(svrInfoArr[j]));
                min = ldata["diff_lvl"]._arr[0]["attchk"]._arr[0]["min"]._int;
                max = ldata["diff_lvl"]._arr[0]["attchk"]._arr[0]["max"]._int;
                if (ldata["diff_lvl"]._arr[0].ContainsKey("showlvl")) {
                    max = ldata["diff_lvl"]._arr[0]["showlvl"]._arr[0]["max"]._int;
                }
                // An attchk with carrlvl makes min and max class levels, so the player's carrlvl
                // is tested; otherwise level is tested, and chkok 2 adds a second range from
                // attchk entry 1 that carrlvl must also fit.
                Variant attchk = checks.ChkToObj(ldata["diff_lvl"]._arr[0]["attchk"]._arr[0]);
                if (attchk.ContainsKey("carrlvl")) {
                    if (min <= PlayerManager.characterInfo.carrlvl && max >= PlayerManager.characterInfo.carrlvl) {
                        break;
                    }
                }
                else {
                    int lb;
                    int hb;
                    if (ldata["diff_lvl"]._arr[0]["attchk"]._arr[0].ContainsKey("chkok")) {
                        if (ldata["diff_lvl"]._arr[0]["attchk"]._arr[0]["chkok"]._int == 2) {
                            lb = ldata["diff_lvl"]._arr[0]["attchk"]._arr[1]["min"]._int;
                            hb = ldata["diff_lvl"]._arr[0]["attchk"]._arr[1]["max"]._int;
                            if (min <= PlayerManager.characterInfo.level && max >= PlayerManager.characterInfo.level && lb <= PlayerManager.characterInfo.carrlvl && hb >= PlayerManager.characterInfo.carrlvl) {
                                break;
                            }
                        }
                    } else {
                        if (min <= PlayerManager.characterInfo.level && max >= PlayerManager.characterInfo.level) {
                            break;
                        }
                    }
                }
            }
        }
        Variant levelInfos2 = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(2);//宝石本
        // Index 1 of the type-2 list, matching the type - 1 rule used by SvrLevelData.
        string[] svrInfoArr2 = ExtensionMethods.split(levelInfos2[1]["ltpid"]._str, ",");
        Variant ldata1 = LoadConfigManager.svrLevelConfig.get_level_data(uint.Parse(svrInfoArr2[0]));
        int min1 = ldata1["diff_lvl"]._arr[0]["attchk"]._arr[0]["min"]._int;
        int max1 = ldata1["diff_lvl"]._arr[0]["attchk"]._arr[0]["max"]._int;
        if (ldata1["diff_lvl"]._arr[0].ContainsKey("showlvl")) {
            max1 = ldata1["diff_lvl"]._arr[0]["showlvl"]._arr[0]["max"]._int;
        }
        if (PlayerManager.characterInfo.level > min1) {
            for (int j = 0; j < svrInfoArr2.Length; j++) {
                ldata1 = LoadConfigManager.svrLevelConfig.get_level_data(uint.Parse(svrInfoArr2[j]));
                min1 = ldata1["diff_lvl"]._arr[0]["attchk"]._arr[0]["min"]._int;
                max1 = ldata1["diff_lvl"]._arr[0]["attchk"]._arr[0]["max"]._int;
                if (ldata1["diff_lvl"]._arr[0].ContainsKey("showlvl")) {
                    max1 = ldata1["diff_lvl"]._arr[0]["showlvl"]._arr[0]["max"]._int;
                }
                Variant attchk = checks.ChkToObj(ldata1["diff_lvl"]._arr[0]["attchk"]._arr[0]);
                if (attchk.ContainsKey("carrlvl")) {
                    if (min1 <= PlayerManager.characterInfo.carrlvl && max1 >= PlayerManager.characterInfo.carrlvl) {
                        break;
                    }
                }
                else {
                    int lb;
                    int hb;
                    if (ldata1["diff_lvl"]._arr[0]["attchk"]._arr[0].ContainsKey("chkok")) {
                        if (ldata1["diff_lvl"]._arr[0]["attchk"]._arr[0]["chkok"]._int == 2) {
                            lb = ldata1["diff_lvl"]._arr[0]["attchk"]._arr[1]["min"]._int;
                            hb = ldata1["diff_lvl"]._arr[0]["attchk"]._arr[1]["max"]._int;
                            if (min1 <= PlayerManager.characterInfo.level && max1 >= PlayerManager.characterInfo.level && lb <= PlayerManager.characterInfo.carrlvl && hb >= PlayerManager.characterInfo.carrlvl) {
                                break;
                            }
                        }
                    } else {
                        if (min1 <= PlayerManager.characterInfo.level && max1 >= PlayerManager.characterInfo.level) {
                            break;
                        }
                    }
                }
            }
        }
        // Reads ldata from the search above, so label one reflects the stopping entry; for class
        // checks the text comes from the transfer table keyed by that min.
        Variant attchk2 = checks.ChkToObj(ldata["diff_lvl"]._arr[0]["attchk"]._arr[0]);
        if (attchk2.ContainsKey("carrlvl")) {
            string transfer = SystemManager.database.GetLanguagePark("transfer", "transfar_" + min);
            if (PlayerManager.characterInfo.carrlvl < min) {
                // NGUI colour markup: red when the player's class level is below the entry's
                // minimum, green otherwise.
                lableName1.text = "[FF0000](" + transfer + ")[-]";
            }
            else {
                lableName1.text = "[00ff00](" + transfer + ")[-]";
            }
        }
        else {
            // Level checks show the minimum level followed by the xunshou2 text, coloured the same
            // way by the player's level.
            if (PlayerManager.characterInfo.level < min) {
                lableName1.text = "[FF0000](" + min + SystemManager.database.GetLanguagePark("lan_panel", "xunshou2") + ")[-]";
            }
            else {
                lableName1.text = "[00ff00](" + min + SystemManager.database.GetLanguagePark("lan_panel", "xunshou2") + ")[-]";
            }
        }
        Variant attchk1 = checks.ChkToObj(ldata1["diff_lvl"]._arr[0]["attchk"]._arr[0]);
        if (attchk1.ContainsKey("carrlvl")) {
            string transfer = SystemManager.database.GetLanguagePark("transfer", "transfar_" + min1);
            if (PlayerManager.characterInfo.carrlvl < min1) {
                lableName2.text = "[FF0000](" + transfer + ")[-]";
            }
            else {
                lableName2.text = "[00ff00](" + transfer + ")[-]";
            }
        }
        else {
            if (PlayerManager.characterInfo.level < min1) {
                lableName2.text = "[FF0000](" + min1 + SystemManager.database.GetLanguagePark("lan_panel", "xunshou2") + ")[-]";
            }
            else {
                lableName2.text = "[00ff00](" + min1 + SystemManager.database.GetLanguagePark("lan_panel", "xunshou2") + ")[-]";
            }
        }
    }
    /// <summary>
    /// 设置TeamTeam的数据
    /// </summary>
    public void SetTeamTeamData() {
        // Without a team, requests the public list and shows its container. A leader viewing a
        // dungeon other than the running one also sees the public list instead of the member
        // slots; everyone else sees the slots with the list and its empty label hidden.
        if (GameDataManager.teamData.team_id == 0) {
            _refreshPubedTeamData();
            TeamTeamObj.SetActive(true);
        }
        else {
            if (GameDataManager.teamData.team_leader == PlayerManager.characterInfo.cid && GameDataManager.teamData.team_id != 0 && NowServCopyTpid != CopyTpid) {
                _refreshPubedTeamData();
                TeamTeamObj.SetActive(true);
                TeamPrefabList.gameObject.SetActive(false);
            }
            else {
                TeamTeamObj.SetActive(false);
                noLabel.SetActive(false);
                TeamPrefabList.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    ///修改队伍目标
    /// </summary>
    public void OnClickChangeTeamType() {
        // Asks for confirmation with the viewed dungeon's name; the change is sent only by
        // _yesChanger, which runs on confirm.
        UIToolTipManager.Instance.ShowDialogTip(SystemManager.database.GetLanguagePark("lan_panel", "team1") + SystemManager.database.GetLanguagePark("zuduifuben", "zuduifuben_" + CopyTpid) + "？", _yesChanger, null, true, "確 定", "取 消");
    }
    private void _yesChanger() {
        // Sends the current CopyTpid, costTp and diff_lvl, so these describe whatever tab
        // SvrLevelData last filled.
        GameDataManager.teamData.change_teamType((uint)CopyTpid, (uint)costTp, diff_lvl);
    }
    /// <summary>
    /// 查找队伍
    /// </summary>
    public void OnClickFindTeam() {
        UIToolTipManager.Instance.ShowTeamPanelTip();
    }
    /// <summary>
    ///查看申请
    /// </summary>
    public void OnClickApplyBtn() {
        GUIManager.MainGUIPanel.ShowBottomTip(6, false);
        UIToolTipManager.Instance.ShowApplyPanelTip();
    }
    public void SetNowServCopyltpid(int id) {
        // Announces only a real change: id 0 gets the team2 text, any other id team3 followed by
        // that dungeon's name.
        if (NowServCopyTpid != id) {
            if (id == 0) {
                UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "team2"), PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0);
            }
            else {
                UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "team3") + SystemManager.database.GetLanguagePark("zuduifuben", "zuduifuben_" + id), PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0);
            }
        }
        // The viewed dungeon follows the running one, then _openPanelLogic selects the matching
        // tab and redraws.
        NowServCopyTpid = id;
        CopyTpid = NowServCopyTpid;
        //打開界面判定
        _openPanelLogic();
    }
    /// <summary>
    /// 退出现在队伍
    /// </summary>
    public void OnClickExitNo() {
        // isExit makes the next setTitleMsg switch toggle1 back on. The team type is reset to 0
        // before publish_team is sent with the still unchanged NowServCopyTpid.
        isExit = true;
        GameDataManager.teamData.change_teamType(0, 0, diff_lvl);
        GameDataManager.teamData.publish_team(3, (uint)NowServCopyTpid, diff_lvl);
    }
    /// <summary>
    ///进入副本
    /// </summary>
    public void OnClickEnterLevel() {
        // Sends the running dungeon, not the viewed one, together with the current costTp and
        // diff_lvl.
        GameDataManager.teamData.AskTeamCondition((uint)NowServCopyTpid, (uint)costTp, diff_lvl);
    }
    public void SetAskTeamCondition() {
        // Re-derives costTp and diff_lvl from the running dungeon before asking to enter, because
        // the view may have been switched to another dungeon since.
        SetNowLevelCosttp();
        GameDataManager.teamData.AskEnterCondition((uint)NowServCopyTpid, (uint)costTp, diff_lvl);
    }
    public void SetShowCentPly(s2c_create_team_res data) {
        // Closes this panel and the team tip and opens the TeamConfirm pad; data is not read.
        ShowPad(false);
        UIToolTipManager.Instance.ToolTeamPanelTip.Show(false);
        GUIManager.TeamConfirm.ShowPad(true);
    }
    public void AskTeamBack(s2c_create_team_res data) {
        // Only the leader acts on the result: success goes to enterLevel, failure starts a
        // 10-second lock on the enter button. Other members only get the team5 text.
        bool res = data.res;
        uint cid = data.cid;
        if (GameDataManager.teamData.team_leader == PlayerManager.characterInfo.cid) {
            if (res) {
                enterLevel();
            }
            else {
                UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "team4"), PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0);
                // Ten one-second ticks of _updateTeampopTime bring leastTime to 0 and restore the
                // enter button, while setTitleMsg shows the gray button as long as it is above 0.
                // The old loop is cleared first so two loops never count down at once.
                leastTime = 10;
                timer.text = "[ff0000]" + leastTime + "S[-]";
                timer.gameObject.SetActive(true);
                APP.Instance.timer.clearTimer(_timerHandle);
                _timerHandle = APP.Instance.timer.doLoop(1000, _updateTeampopTime);
            }
        }
        else {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "team5"), PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0);
        }
        // On failure every member closes TeamConfirm and comes back to page 1 of this panel.
        if (!res) {
            GUIManager.TeamConfirm.ShowPad(false);
            ShowPad(true, 1);
        }
    }
    private void enterLevel() {
        // Example: with minPly 3, a team of two gets the team7 text; a team of three lets the
        // leader send the create request and a chat notice.
        int teamSize = GameDataManager.teamData.TeamPlayNum();
        if (teamSize >= minPly) {
            if (GameDataManager.teamData.team_leader == PlayerManager.characterInfo.cid) {
                teamCreat();
                string chatText = string.Empty;
                // levelState picks the experience or gem notice; with levelState 0 the chat text
                // stays empty.
                if (levelState == 1) {
                    chatText = DebugTrace.Printf(SystemManager.database.GetLanguagePark("char", "team_jingyan"), PlayerManager.characterInfo.name);
                }
                else if (levelState == 2) {
                    chatText = DebugTrace.Printf(SystemManager.database.GetLanguagePark("char", "team_baoshi"), PlayerManager.characterInfo.name);
                }
                GameDataManager.chatData.chat_msg(7, chatText, 0, false, 0, null);
            }
            else {
                UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "team6"), PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0);
            }
        }
        else {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "team7"), PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0);
        }
    }

    void teamCreat() {
        // Builds the create request for the running dungeon with npcid 0; cost_tp is left unset
        // when costTp is 0.
        c2s_create_lvl c = new c2s_create_lvl();
        c.npcid = 0;
        c.ltpid = (uint)NowServCopyTpid;
        c.diff_lvl = diff_lvl;
        if (costTp != 0) {
            c.cost_tp = costTp;
        }
        NetworkManager.ClientHandle.Send(c);
    }
    /// <summary>
    /// 设置副本类型
    /// </summary>
    public void setTitleMsg() {
        if (isExit) {
            isExit = false;
            toggle1.Set(true);
        }
        // Three cases follow: no team, plain member, leader. Without a team the left side shows
        // the no-team tween and the labels name the viewed dungeon; a member has every leader
        // button hidden.
        if (GameDataManager.teamData.team_id == 0) {//没加队伍
            SetIsAddTeam(false);
            if (CopyTpid == 0) {
                copyName.text = SystemManager.database.GetLanguagePark("lan_panel", "team8");
                copyNum.text = SystemManager.database.GetLanguagePark("lan_panel", "team8");
            }
            else {
                copyName.text = SystemManager.database.GetLanguagePark("zuduifuben", "zuduifuben_" + CopyTpid);
                copyNum.text = minPly.ToString();
            }
        }
        else if (GameDataManager.teamData.team_leader != PlayerManager.characterInfo.cid) {//不是队长
            ExitNoBtn.SetActive(false);
            recruitBtn.SetActive(false);
            enterCopyBtn.SetActive(false);
            AddGoalBtn.SetActive(false);
            ChangeGoalBtn.SetActive(false);
            receiveApply.SetActive(false);
            applyBtn.SetActive(false);
            if (CopyTpid != 0) {
                copyName.text = SystemManager.database.GetLanguagePark("zuduifuben", "zuduifuben_" + CopyTpid);
                copyNum.text = minPly.ToString();
            }
            else {
                copyName.text = SystemManager.database.GetLanguagePark("lan_panel", "team8");
                copyNum.text = SystemManager.database.GetLanguagePark("lan_panel", "team8");
            }
        }
        else if (GameDataManager.teamData.team_leader == PlayerManager.characterInfo.cid) {//是队长
            // Leader buttons depend on the running dungeon and the viewed one. Example: running 0
            // and viewed 5 offers AddGoalBtn; running 5 and viewed 7 offers ChangeGoalBtn; running
            // 5 and viewed 5 offers exit, recruit and enter.
            if (NowServCopyTpid != 0 && NowServCopyTpid == CopyTpid) {//当前副本
                ExitNoBtn.SetActive(true);
                recruitBtn.SetActive(true);
                // leastTime above 0 means the countdown from a failed entry check is still
                // running.
                if ((leastTime) > 0) {
                    enterCopyBtn.SetActive(false);
                    enterCopyBtnGray.SetActive(true);
                }
                else {
                    enterCopyBtn.SetActive(true);
                    enterCopyBtnGray.SetActive(false);
                }
                receiveApply.SetActive(true);
                applyBtn.SetActive(true);
                AddGoalBtn.SetActive(false);
                ChangeGoalBtn.SetActive(false);
            }
            else if (NowServCopyTpid != 0 && NowServCopyTpid != CopyTpid && CopyTpid != 0) {//不同副本
                ChangeGoalBtn.SetActive(true);
                applyBtn.SetActive(true);
                recruitBtn.SetActive(false);
                ExitNoBtn.SetActive(false);
                AddGoalBtn.SetActive(false);
                enterCopyBtnGray.SetActive(false);
                enterCopyBtn.SetActive(false);
                receiveApply.SetActive(false);
            }
            else if (NowServCopyTpid != 0 && NowServCopyTpid != CopyTpid && CopyTpid == 0) {//不同副本Tpid为目标
                applyBtn.SetActive(true);
                ChangeGoalBtn.SetActive(false);
                recruitBtn.SetActive(false);
                ExitNoBtn.SetActive(false);
                AddGoalBtn.SetActive(false);
                enterCopyBtn.SetActive(false);
                receiveApply.SetActive(false);
                enterCopyBtnGray.SetActive(false);
            }
            else if (NowServCopyTpid == 0 && CopyTpid != 0) {//在大厅的副本Tpid为目标
                applyBtn.SetActive(true);
                AddGoalBtn.SetActive(true);
                receiveApply.SetActive(false);
                recruitBtn.SetActive(false);
                ChangeGoalBtn.SetActive(false);
                ExitNoBtn.SetActive(false);
                enterCopyBtn.SetActive(false);
            }
            else if (NowServCopyTpid == 0 && CopyTpid == 0) {//在大厅的副本
                applyBtn.SetActive(true);
                receiveApply.SetActive(true);
                recruitBtn.SetActive(true);
                AddGoalBtn.SetActive(false);
                ChangeGoalBtn.SetActive(false);
                ExitNoBtn.SetActive(false);
                enterCopyBtn.SetActive(false);
                copyName.text = SystemManager.database.GetLanguagePark("lan_panel", "team8");
                copyNum.text = SystemManager.database.GetLanguagePark("lan_panel", "team8");
            }
            else {
                applyBtn.SetActive(true);
                receiveApply.SetActive(true);
                AddGoalBtn.SetActive(false);
                recruitBtn.SetActive(false);
                ChangeGoalBtn.SetActive(false);
                ExitNoBtn.SetActive(false);
                enterCopyBtn.SetActive(false);
                copyName.text = SystemManager.database.GetLanguagePark("lan_panel", "team8");
                copyNum.text = SystemManager.database.GetLanguagePark("lan_panel", "team8");
            }
            // Overrides whatever labels a branch set, so a leader always sees the viewed dungeon's
            // name and minPly, or the team8 text when no dungeon is viewed.
            if (CopyTpid == 0) {
                copyName.text = SystemManager.database.GetLanguagePark("lan_panel", "team8");
                copyNum.text = SystemManager.database.GetLanguagePark("lan_panel", "team8");
            }
            else {
                copyName.text = SystemManager.database.GetLanguagePark("zuduifuben", "zuduifuben_" + CopyTpid);
                copyNum.text = minPly.ToString();
            }
        }
    }
    /// <summary>
    /// Picks the entry of list type (1 experience, 2 gem) that fits the player and writes it into
    /// the shared fields read by setTitleMsg, creatTeam, _yesChanger and teamCreat.
    /// </summary>
    private void SvrLevelData(int type, bool isFirst = false) {
        Variant levelInfos = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(type);
        // Index type - 1 maps type 1 to entry 0 and type 2 to entry 1. SetFbLv, SetNowLevelCosttp
        // and _openPanelLogic read the same entries, so all of them must change together.
        string[] svrInfoArr = ExtensionMethods.split(levelInfos[type - 1]["ltpid"]._str, ",");
        if (svrInfoArr != null && svrInfoArr.Length > 0) {
            // The first entry is read only for its minimum level, which guards the whole list.
            LvlDataSvr = LoadConfigManager.svrLevelConfig.get_level_data(uint.Parse(svrInfoArr[0]));
            int cmin = LvlDataSvr["diff_lvl"]._arr[0]["attchk"]._arr[0]["min"]._int;
            // Returns before the loop, so CopyTpid, minPly, diff_lvl and costTp keep their earlier
            // values when the player is below the first entry's minimum level.
            if (cmin > PlayerManager.characterInfo.level) {
                UIToolTipManager.Instance.ShowPopTipMessage(DebugTrace.Printf(SystemManager.database.GetLanguagePark("lan_panel", "team9"), cmin.ToString()), PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0);
                return;
            }
            if (isFirst) {
                isFirstClick = false;
                helpTips.SetActive(true);
            }
            // Takes the first ltpid whose level or class range fits the player. If none fits,
            // CopyTpid and minPly stay unchanged, while min, max, diff_lvl, costTp and uimax hold
            // the values of the last entry checked.
            for (int j = 0; j < svrInfoArr.Length; j++) {
                LvlDataSvr = LoadConfigManager.svrLevelConfig.get_level_data(uint.Parse(svrInfoArr[j]));
                // autolvl is read before the range test, so every checked id needs a maxlvl entry.
                autolvl = LoadConfigManager.clientGeneralConfig.GetAutoToLevel(uint.Parse(svrInfoArr[j]));

                min = LvlDataSvr["diff_lvl"]._arr[0]["attchk"]._arr[0]["min"]._int;
                max = LvlDataSvr["diff_lvl"]._arr[0]["attchk"]._arr[0]["max"]._int;
                if (LvlDataSvr["diff_lvl"]._arr[0].ContainsKey("showlvl")) {
                    max = LvlDataSvr["diff_lvl"]._arr[0]["showlvl"]._arr[0]["max"]._int;
                }
                diff_lvl = LvlDataSvr["diff_lvl"]._arr[0]["lv"]._uint;
                // costTp is the tp of the first cost_ch entry and diff_lvl the lv of the first
                // diff_lvl entry; both are rewritten for each entry checked.
                costTp = (int)LvlDataSvr["diff_lvl"]._arr[0]["cost_ch"]._arr[0]["tp"];
                uimax = (int)autolvl["maxlvl"];
                Variant attchk = checks.ChkToObj(LvlDataSvr["diff_lvl"]._arr[0]["attchk"]._arr[0]);
                if (attchk.ContainsKey("carrlvl")) {
                    if (min <= PlayerManager.characterInfo.carrlvl && max >= PlayerManager.characterInfo.carrlvl) {
                        CopyTpid = LvlDataSvr["tpid"]._int;
                        minPly = LvlDataSvr["minply"]._int;
                        // Class matches describe the range with the transfer names of min and max;
                        // level matches use team10 with min and uimax, so the text shows the auto
                        // level cap rather than max.
                        string str = SystemManager.database.GetLanguagePark("singlelvl", "carrlvlchk");
                        string transfer1 = SystemManager.database.GetLanguagePark("transfer", "carr_" + min);
                        string transfer2 = SystemManager.database.GetLanguagePark("transfer", "carr_" + max);
                        sendStrmsg = DebugTrace.Printf(str, transfer1, transfer2);
                        break;
                    }
                }
                else {
                    int lb;
                    int hb;
                    if (LvlDataSvr["diff_lvl"]._arr[0]["attchk"]._arr[0].ContainsKey("chkok")) {
                        if (LvlDataSvr["diff_lvl"]._arr[0]["attchk"]._arr[0]["chkok"]._int == 2) {
                            lb = LvlDataSvr["diff_lvl"]._arr[0]["attchk"]._arr[1]["min"]._int;
                            hb = LvlDataSvr["diff_lvl"]._arr[0]["attchk"]._arr[1]["max"]._int;
                            if (min <= PlayerManager.characterInfo.level && max >= PlayerManager.characterInfo.level && lb <= PlayerManager.characterInfo.carrlvl && hb >= PlayerManager.characterInfo.carrlvl) {
                                CopyTpid = LvlDataSvr["tpid"]._int;
                                minPly = LvlDataSvr["minply"]._int;
                                sendStrmsg = DebugTrace.Printf(SystemManager.database.GetLanguagePark("lan_panel", "team10"), min.ToString(), uimax.ToString());
                                break;
                            }
                        }
                    } else {
                        if (min <= PlayerManager.characterInfo.level && max >= PlayerManager.characterInfo.level) {
                            CopyTpid = LvlDataSvr["tpid"]._int;
                            minPly = LvlDataSvr["minply"]._int;
                            sendStrmsg = DebugTrace.Printf(SystemManager.database.GetLanguagePark("lan_panel", "team10"), min.ToString(), uimax.ToString());
                            break;
                        }
                    }
                }
            }
        }
    }
    //判定是否显示职业
    public bool isShowCarrLvlChk(uint ltpid) {
        // Reports whether ltpid is one of the comma-separated ids in the singleLvlChkCarrlvl
        // common config; the list is parsed once and kept, so later config changes are not seen.
        if (ltpidsint == null) {
            ltpidsint = new List<int>();
            Variant lvlInfo = LoadConfigManager.clientGeneralConfig.GetCommonConf("singleLvlChkCarrlvl");
            string[] lvlInfoArr = ExtensionMethods.split(lvlInfo._str, ",");
            for (int j = 0; j < lvlInfoArr.Length; j++) {
                ltpidsint.Add(lvlInfoArr[j].ToInt());
            }
        }
        for (int j = 0; j < ltpidsint.Count; j++) {
            if (ltpidsint[j] == ltpid) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Restores costTp and diff_lvl from the running dungeon's own level data, whichever tab is
    /// viewed.
    /// </summary>
    private void SetNowLevelCosttp() {
        Variant levelInfos = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(1);//经验本
        string[] svrInfoArr = ExtensionMethods.split(levelInfos[0]["ltpid"]._str, ",");
        // Searches the experience list first, then the gem list. If the id is in neither, costTp and
        // diff_lvl keep their old values.
        for (int i = 0; i < svrInfoArr.Length; i++) {
            if (NowServCopyTpid == int.Parse(svrInfoArr[i])) {
                LvlDataSvr = LoadConfigManager.svrLevelConfig.get_level_data((uint)NowServCopyTpid);
                costTp = (int)LvlDataSvr["diff_lvl"]._arr[0]["cost_ch"]._arr[0]["tp"];
                diff_lvl = LvlDataSvr["diff_lvl"]._arr[0]["lv"]._uint;
                return;
            }
        }
        Variant levelInfos2 = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(2);//宝石本
        string[] svrInfoArr2 = ExtensionMethods.split(levelInfos2[1]["ltpid"]._str, ",");
        for (int j = 0; j < svrInfoArr2.Length; j++) {
            if (NowServCopyTpid == int.Parse(svrInfoArr2[j])) {
                LvlDataSvr = LoadConfigManager.svrLevelConfig.get_level_data((uint)NowServCopyTpid);
                costTp = (int)LvlDataSvr["diff_lvl"]._arr[0]["cost_ch"]._arr[0]["tp"];
                diff_lvl = LvlDataSvr["diff_lvl"]._arr[0]["lv"]._uint;
                return;
            }
        }
    }
    /// <summary>
    ///创建队伍列表
    /// </summary>
    private teamTeamItem CreatTeamItem() {
        // Parents a new row under teamTeamLis, which raises its childCount; RefreshNearTeambyData
        // relies on this to address rows by index.
        GameObject g = Instantiate(teamTeamItem);
        g.transform.parent = teamTeamLis;
        g.transform.localScale = Vector3.one;
        return g.GetComponent<teamTeamItem>();
    }
    /// <summary>
    /// 接受公开队伍信息
    /// </summary>
    /// <param name="data"></param>
    public void get_publish_team(s2c_get_pubed_team_res data) {
        // Stored even while the panel is hidden, but only filtered and drawn while IsShow() is
        // true.
        _pubedTeamArr = data.teaminfo;
        if (_shouldSetTeamPanel()) {
            _getNearbyData();
        }
    }
    /// <summary>
    /// 周围队伍数据
    /// </summary>
    private void _getNearbyData() {
        // Keeps teams on the viewed dungeon and, while in a team, leaves out the player's own
        // team. With CopyTpid 0 only teams whose ltpid is 0 pass.
        if (_pubedTeamArr != null) {
            List<team_info> infoArr = new List<team_info>();
            for (int i = 0; i < _pubedTeamArr.Count; i++) {
                if (GameDataManager.teamData.team_id == 0) {
                    if (CopyTpid == _pubedTeamArr[i].ltpid) {
                        infoArr.Add(_pubedTeamArr[i]);
                    }
                }
                else {
                    if (GameDataManager.teamData.team_id != _pubedTeamArr[i].tid && CopyTpid == _pubedTeamArr[i].ltpid) {
                        infoArr.Add(_pubedTeamArr[i]);
                    }
                }
            }
            if (infoArr != null) {
                RefreshNearTeambyData(infoArr);
            }
        }
    }
    /// <summary>
    /// 刷新周围队伍数据
    /// </summary>
    private void RefreshNearTeambyData(List<team_info> data) {
        // Reuses rows: extra rows are hidden, missing rows are created, then rows 0 to Count-1 get
        // their data and are shown. Example: 5 rows and 3 teams hide rows 3 and 4 and fill rows 0
        // to 2.
        if (data == null || data.Count <= 0) {
            noLabel.SetActive(true);
        }
        else {
            noLabel.SetActive(false);
        }
        if (data != null) {
            if (teamTeamLis.childCount > data.Count) {//比原来的数量少
                for (int i = data.Count; i < teamTeamLis.childCount; i++) {
                    teamTeamLis.GetChild(i).gameObject.SetActive(false);
                }
                for (int i = 0; i < data.Count; i++) {
                    teamTeamLis.GetChild(i).GetComponent<teamTeamItem>().SetData(data[i]);
                    teamTeamLis.GetChild(i).gameObject.SetActive(true);
                }
            }
            else if (teamTeamLis.childCount < data.Count) {//比原来的数量多
                for (int i = teamTeamLis.childCount; i < data.Count; i++) {
                    CreatTeamItem();
                }
                for (int i = 0; i < data.Count; i++) {
                    teamTeamLis.GetChild(i).GetComponent<teamTeamItem>().SetData(data[i]);
                    teamTeamLis.GetChild(i).gameObject.SetActive(true);
                }
            }
            else if (teamTeamLis.childCount == data.Count) {
                for (int i = 0; i < data.Count; i++) {
                    teamTeamLis.GetChild(i).GetComponent<teamTeamItem>().SetData(data[i]);
                    teamTeamLis.GetChild(i).gameObject.SetActive(true);
                }
            }
            teamTeamLis.GetComponent<UIGrid>().enabled = true;
        }
    }
    /// <summary>
    /// Only page 1 turns teampage on; other pages leave it as it was.
    /// </summary>
    private void _changeTog() {
        if (_CurPageIndex == 1) {
            teampage.SetActive(true);
        }
    }
    protected override void OnDisable() {
        base.OnDisable();
        // Resets the viewed dungeon so the next opening starts from _openPanelLogic's choice;
        // NowServCopyTpid is kept.
        CopyTpid = 0;
        //每个界面OnDisAble中重新添加一次lua动态加载的脚本的释放，已保证所有动态加载的脚本得到释放。
        LuaHelper.UnloadObject("uibg2", false);
        // Every name registered through AddRoleBG is unloaded, then the list is replaced by an
        // empty one.
        for (int i = 0; i < rolebgs.Count; i++) {
            LuaHelper.UnloadObject(rolebgs[i], false);
        }
        rolebgs = new List<string>();
    }
    /// <summary>
    /// On show the order matters: the page index first, because _changeTog and _setTeamPanelInfo
    /// read it; member data before _openPanelLogic selects the tab and redraws titles; SetFbLv last
    /// to colour the labels. Page 1 shows the member slots, page 3 lets refrsh request the list.
    /// Hiding only calls the base.
    /// </summary>
    public override void ShowPad(bool isShow, int index = 1) {
        base.ShowPad(isShow);
        if (isShow) {
            _CurPageIndex = index;
            RefreshMateInfo();
            _changeTog();
            //开启初始化队伍界面
            _setTeamPanelInfo();
            _openPanelLogic();
            SetFbLv();
        }
    }
    /// <summary>
    /// 刷新玩家等级信息
    /// </summary>
    public void RefreshMateInfo() {
        // Copies the player's own level directly and asks RemotePlayerManager about every other
        // mate; ResetMateInfo writes their level when the answer comes.
        if (_selfTeamMates != null) {
            for (int i = 0; i < _selfTeamMates.Count; i++) {
                if (_selfTeamMates[i].cid == PlayerManager.characterInfo.cid) {
                    _selfTeamMates[i].level = PlayerManager.characterInfo.level;
                }
                else {
                    RemotePlayerManager.Instance.GetPlayerInfoByCid(_selfTeamMates[i].cid, ResetMateInfo, -1, false, false);
                }
            }
        }
    }
    private void ResetMateInfo(uint cid, s2c_query_ply_info_res info) {
        // Updates every mate entry with that cid, not just the first.
        for (int i = 0; i < _selfTeamMates.Count; i++) {
            if (_selfTeamMates[i].cid == cid) {
                _selfTeamMates[i].level = info.level;
            }
        }
    }
    public void SetSelectCopyMap(int type, bool bl) {
        // Only stores the choice; it takes effect on the next _openPanelLogic, such as through
        // ShowPad or SetNowServCopyltpid.
        SelectCopyMap = bl;
        SelectCurrentType = type;
    }
    /// <summary>
    ///开啟邏輯提取
    /// </summary>
    void _openPanelLogic() {
        // A dungeon pre-selected through SetSelectCopyMap overrides the normal opening logic once,
        // and the flag is cleared so later opens behave normally.
        if (SelectCopyMap) {
            if (SelectCurrentType == 0) {
                OnClickExpfbChangeMsg();
            }
            else if (SelectCurrentType == 1) {
                OnClickBaoShifb();
            }
            if (list2Tween.activeSelf == false) {
                list2Tween.SetActive(true);
            }
            SelectCopyMap = false;
        }
        else {
            // Without a team or without a running dungeon, the overview tab is shown with no
            // dungeon viewed.
            if ((GameDataManager.teamData.team_id == 0 || NowServCopyTpid == 0)) {//没组队或者没开始副本
                toggle1.Set(true);
                CopyTpid = 0;
                setTitleMsg();
                SetTeamTeamData();
            }
            else {//开启副本
                toggle2.Set(true);
                Variant levelInfos = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(1);//经验本
                Variant levelInfos2 = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(2);//宝石本
                string[] svrInfoArr = ExtensionMethods.split(levelInfos[0]["ltpid"]._str, ",");
                string[] svrInfoArr2 = ExtensionMethods.split(levelInfos2[1]["ltpid"]._str, ",");
                // Ids are compared as strings. A running dungeon found in neither list leaves
                // toggle2 selected without redrawing a view.
                if (System.Array.Exists(svrInfoArr, (a) => { return a == NowServCopyTpid.ToString(); })) {
                    OnClickExpfbChangeMsg();
                }
                if (System.Array.Exists(svrInfoArr2, (a) => { return a == NowServCopyTpid.ToString(); })) {
                    OnClickBaoShifb();
                }
            }
        }
    }
    /// <summary>
    /// 关闭menu界面
    /// </summary>
    public void close() {
        ShowPad(false);
    }
    //重置信息
    public void initTeamPanel() {
        // Forces page 1 and rebuilds the member part, without _openPanelLogic or SetFbLv.
        _CurPageIndex = 1;
        _changeTog();
        _setTeamPanelInfo();
    }
    /// <summary>
    /// 自动接收申请
    /// </summary>
    public void setAutoReceive() {
        // Flips the stored auto-accept flag locally; no request is sent here.
        if (GameDataManager.teamData.CheckBoxApplyStatus) {
            GameDataManager.teamData.CheckBoxApplyStatus = false;
        }
        else {
            GameDataManager.teamData.CheckBoxApplyStatus = true;
        }
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }
    /// <summary>
    /// 接收邀请
    /// </summary>
    public void setReceiveApply() {

        // Sends the opposite of the current CheckBoxInvStatus; the flag itself is not changed
        // here.
        if (GameDataManager.teamData.CheckBoxInvStatus) {
            GameDataManager.teamData.msg_set_dir_join(false);
        }
        else {
            GameDataManager.teamData.msg_set_dir_join(true);
        }
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }
    //设置离线状态
    public void SetInviteTeamPlayer(teamprefab itemdata) {
        // State 0 for the player and for online mates with a nonzero iid, 1 for online mates whose
        // iid is 0, 2 for offline mates.
        if (PlayerManager.characterInfo.cid == itemdata.cid) {
            itemdata.SetPlyState(0);
        }
        else {
            uint iid = RemotePlayerManager.Instance.get_iid_by_cid(itemdata.cid);
            if (itemdata.online) {
                if (iid != 0) {
                    itemdata.SetPlyState(0);
                }
                else {
                    itemdata.SetPlyState(1);
                }
            }
            else {
                itemdata.SetPlyState(2);
            }
        }
    }
    /// <summary>
    /// 队伍人信息提示
    /// </summary>
    private void _openTips() {
        if (_selfTeamMates == null || _selfTeamMates.Count == 0) {
            return;
        }
        Dictionary<uint, RemotePlayerInfo> infos = RemotePlayerManager.Instance.RemotePlayerInfos;
        //推队人数目
        string strRes;
        string teamNumStr = SystemManager.database.GetLanguagePark("UIMUTeaminfo", "curTeamNum");
        teamNumStr = DebugTrace.Printf(teamNumStr, _selfTeamMates.Count.ToString());
        strRes = teamNumStr;
        //队长
        string leaderStr = SystemManager.database.GetLanguagePark("UIMUTeaminfo", "teamLeader");
        string leaderName = string.Empty;
        //推队员
        string memberTitleStr = SystemManager.database.GetLanguagePark("UIMUTeaminfo", "teamMember");
        string memberName;
        string memberStr = string.Empty;
        string memberOfflineStr = string.Empty;
        string offlineStr = SystemManager.database.GetLanguagePark("UIMUTeaminfo", "away");
        //计算 推队长和推队员
        for (int i = 0; i < _selfTeamMates.Count; i++) {
            var mate = _selfTeamMates[i];
            if (mate.cid == GameDataManager.teamData.team_leader) {
                leaderName = mate.name;
                //不在离队中就提示【离队中】
                foreach (KeyValuePair<uint, RemotePlayerInfo> pair in infos) {
                    uint k = pair.Key;
                    if (pair.Value.cid == mate.cid) {
                        break;
                    }
                    leaderName += offlineStr;
                }
            }
            else {
                memberName = mate.name;
                foreach (KeyValuePair<uint, RemotePlayerInfo> pair in infos) {
                    RemotePlayerInfo info = pair.Value;
                    if (info.cid == mate.cid) {
                        memberOfflineStr = string.Empty;
                        break;
                    }
                    else {
                        memberOfflineStr = offlineStr;
                    }
                }
                memberStr += memberTitleStr + memberName + memberOfflineStr + "{br}";
            }
        }
        if (memberStr == string.Empty) {
            memberStr = "{br}";
        }
        leaderStr = DebugTrace.Printf(leaderStr, leaderName);
        strRes += leaderStr;
        strRes += memberStr;
        strRes += SystemManager.database.GetLanguagePark("UIMUTeaminfo", "tips_memnum_" + _selfTeamMates.Count);
    }
    /// <summary>
    ///组队
    /// </summary>
    public void creatTeam() {
        // Creates the team for the values SvrLevelData last set for the viewed tab, then sends the
        // current invitation flag.
        GameDataManager.teamData.create_teamToLtpid((uint)CopyTpid, (uint)costTp, diff_lvl);
        GameDataManager.teamData.msg_set_dir_join(GameDataManager.teamData.CheckBoxInvStatus);
    }
    /// <summary>
    /// 退出队伍申请
    /// </summary>
    public void leaveTeam() {
        UIToolTipManager.Instance.ShowDialogTip(SystemManager.database.GetLanguagePark("lan_panel", "team11"), _yesLeave, null, true, "確 定", "取 消");
    }
    public void _yesLeave() {
        GameDataManager.teamData.leave_team();
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }
    /// <summary>
    ///  刷新
    /// </summary>
    public void refrsh() {
        // Only page 3 requests the public list; the click sound plays in any case.
        if (_CurPageIndex == 3) {
            _refreshPubedTeamData();
        }
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }
    private void SetRefrshGret(System.Action fun) {
        // Starts a one-second loop and stores its handle in _timerHandle, replacing any handle
        // held there.
        _timerHandle = APP.Instance.timer.doLoop(1000, fun);
    }
    /// <summary>
    /// 发送聊天
    /// </summary>
    public void openSendTeamMsg() {
        // Without a running dungeon the input box gets the team14 text; otherwise the default text
        // joins sendStrmsg, the dungeon name and team15, plus team17 for ids above 2023.
        if (NowServCopyTpid == 0) {
            UIToolTipManager.Instance.ShowWriteTip(SystemManager.database.GetLanguagePark("lan_panel", "team12"), SystemManager.database.GetLanguagePark("lan_panel", "team13"), SystemManager.database.GetLanguagePark("lan_panel", "team14"), _sendTeamMsg, isFirstInput);
        }
        else {
            string vipstr = string.Empty;
            if (NowServCopyTpid > 2023) {//这个地图没有VIP
                vipstr = SystemManager.database.GetLanguagePark("lan_panel", "team17");
            }
            UIToolTipManager.Instance.ShowWriteTip(SystemManager.database.GetLanguagePark("lan_panel", "team12"), SystemManager.database.GetLanguagePark("lan_panel", "team13"), sendStrmsg + SystemManager.database.GetLanguagePark("zuduifuben", "zuduifuben_" + NowServCopyTpid) + SystemManager.database.GetLanguagePark("lan_panel", "team15") + vipstr, _sendTeamMsg, isFirstInput);
        }
        isFirstInput = false;
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }
    public void _sendTeamMsg(string msg) {
        if (msg == string.Empty || msg == null) {
            return;
        }
        int dirJoin;
        if (GameDataManager.teamData.CheckBoxInvStatus)
            dirJoin = 1;
        else dirJoin = 0;

        // Puts an NGUI link before the typed text whose tag carries team id, dirJoin (1 when
        // CheckBoxInvStatus is set), running dungeon id and diff_lvl, joined by underscores; the
        // label shows the member count over 5. Example: team 12, flag set, dungeon 2001, diff 1
        // give ApplyTeam_12_1_2001_1.
        msg = "[url=ApplyTeam_" + GameDataManager.teamData.team_id + "_" + dirJoin + "_" + NowServCopyTpid + "_" + diff_lvl + "][u][00ff00]" + "<" + SystemManager.database.GetLanguagePark("lan_panel", "team16") + "(" + (_selfTeamMates.Count) + "/5)>" + "[-][/u][/url]" + msg;
        GameDataManager.chatData.chat_msg(7, msg, 0, false, 0, null);
    }

    /// <summary>
    /// 刷新*如果界面打开就更新信息
    /// </summary>
    private void _onRefreshTeamPanel() {
        //请求队伍成员信息限制
        if (_shouldUpdateTeamMbInfo()) {
            //拉取队员人物属性。
            for (int i = 0; i < _selfTeamMates.Count; i++) {
                // Runs only on the first set_teammates call and at most once per interval; each
                // mate's details come back through _getTeamMbDetailInfo, which stores their
                // carrlvl.
                team_teammate member = _selfTeamMates[i];
                RemotePlayerManager.Instance.GetPlayerInfoByCid(member.cid, _getTeamMbDetailInfo, -1, false, false);
            }
            //如果界面打开就更新信息
            if (_shouldSetTeamPanel()) {
                _setTeamPanelInfo();
            }
        }
    }
    /// <summary>
    /// 请求队伍成员信息。
    /// </summary>
    private bool _shouldUpdateTeamMbInfo() {
        // The interval is 120000 ms of server time. Example: a check at 500000 passes and sets the
        // next pass to 620000; a check at 600000 returns false. The starting value 0 lets the
        // first check through.
        if (NetSocket.Connection.cur_server_tm >= _update_teamMbInfo_tm) {
            _update_teamMbInfo_tm = NetSocket.Connection.cur_server_tm + _update_teamMbInfo_tmspace;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 获取队员的转职等级信息
    /// </summary>
    /// <param name="cid"></param>
    /// <param name="info"></param>
    private void _getTeamMbDetailInfo(uint cid, s2c_query_ply_info_res info) {
        // Stores the class level on the first matching mate, then drops that cid's pending entry
        // from backActlist.
        for (int i = 0; i < _selfTeamMates.Count; i++) {
            if (_selfTeamMates[i].cid == cid) {
                _selfTeamMates[i].carrlvl = info.carrlvl;
                break;
            }
        }
        if (RemotePlayerManager.Instance.backActlist.ContainsKey(cid)) {
            RemotePlayerManager.Instance.backActlist.Remove(cid);
        }
    }
    /// <summary>
    /// 判断是否应该更新队伍面板的信息。
    /// </summary>
    /// <returns></returns>
    private bool _shouldSetTeamPanel() {
        // This and _shouldSetTeamInfo both reduce to IsShow(), so panel and info refreshes always
        // happen together.
        if (IsShow()) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 判断是否应该更新队伍的信息。
    /// </summary>
    /// <returns></returns>
    private bool _shouldSetTeamInfo() {
        if (IsShow()) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 初始化队伍界面。
    /// </summary>
    private void _setTeamPanelInfo() {
        // Away flags are refreshed on every call; slots, buttons and idx values only on page 1.
        _teamMemberIsNear();
        if (_CurPageIndex == 1) {
            _alwaysSetTeamInfo();
        }
    }
    /// <summary>
    /// 初始化队伍界面。
    /// </summary>
    private void _alwaysSetTeamInfo() {
        // idx values first, then detail requests, buttons and finally the slots, which read the
        // updated mates.
        _updateTeamMemberIdx();
        _updateTeammateInfo();
        SetSelfTeamInfo();
        if (GameDataManager.teamData.selfHasTeam) {
            RefreshSelfTeamMates(_selfTeamMates);
        }
        else {
            // Without a team every slot is hidden.
            if (_teamMemberArr != null) {
                for (int i = 0; i < _teamMemberArr.Length; i++) {
                    _teamMemberArr[i].gameObject.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// 设置自己的队伍数据
    /// </summary>
    private void SetSelfTeamInfo() {
        if (GameDataManager.teamData.selfHasTeam) {
            CreatTeamBtn.SetActive(false);
            QuitTeamBtn.SetActive(true);
            // Only the leader gets the recruit button.
            if (GameDataManager.teamData.isLeader) {
                recruitBtn.SetActive(true);
            }
            else {
                recruitBtn.SetActive(false);
            }
        }
        else {
            CreatTeamBtn.SetActive(true);
            QuitTeamBtn.SetActive(false);
            recruitBtn.SetActive(false);//招募按钮灰掉
        }
    }
    /// <summary>
    /// 刷新队伍成员。
    /// </summary>
    /// <param name="plyArr"></param>
    public void RefreshSelfTeamMates(List<team_teammate> plyArr) {
        team_teammate member;
        //先将队伍成员全部清除掉。
        for (int i = 0; i < _teamMemberArr.Length; i++) {
            // Every slot is cleared and shown before data is set, so slots past the member count
            // stay visible with null data; slots are clickable only for the leader.
            _teamMemberArr[i].SetData(null);
            if (GameDataManager.teamData.team_leader == PlayerManager.characterInfo.cid) {
                _teamMemberArr[i].SetIsClick(true);
            }
            else {
                _teamMemberArr[i].SetIsClick(false);
            }
            _teamMemberArr[i].gameObject.SetActive(true);
        }

        //设置成员信息数据。
        for (int i = 0; i < plyArr.Count; i++) {
            // Members fill slots by index, so the list may not hold more members than
            // _teamMemberArr has slots.
            member = plyArr[i];
            _teamMemberArr[i].SetData(member);
            SetInviteTeamPlayer(_teamMemberArr[i]);
        }
    }
    /// <summary>
    /// 队伍成员是否离开
    /// </summary>
    private void _teamMemberIsNear() {
        // A mate counts as near only when some RemotePlayerInfos entry has the same cid; a cid of
        // 0 always stays far away.
        if (_selfTeamMates == null) {
            return;
        }
        Dictionary<uint, RemotePlayerInfo> infos = RemotePlayerManager.Instance.RemotePlayerInfos;
        for (int i = 0; i < _selfTeamMates.Count; i++) {
            _selfTeamMates[i].isFaraway = true;
            if (_selfTeamMates[i].cid > 0) {
                foreach (KeyValuePair<uint, RemotePlayerInfo> pair in infos) {
                    uint k = pair.Key;
                    RemotePlayerInfo info = pair.Value;
                    if (_selfTeamMates[i].cid == info.cid) {
                        _selfTeamMates[i].isFaraway = false;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 刷新公开队伍列表数据
    /// </summary>
    private void _refreshPubedTeamData() {
        // Requests the public team list with fixed arguments; filtering by CopyTpid happens in
        // _getNearbyData on the received list.
        GameDataManager.teamData.get_pubed_team(0, 10, 0);
    }
    /// <summary>
    /// 接受玩家入队申请
    /// </summary>
    /// <param name="reqs"></param>
    public void set_join_reqs(List<team_join_reqs> reqs) {
        // Keeps the list passed in, not a copy, so add_teammate's RemoveAt also edits the caller's
        // list.
        _applyTeamArr = reqs;
    }
    /// <summary>
    /// 更新队员的idx属性。
    /// </summary>
    protected void _updateTeamMemberIdx() {
        // Leader gets 0, mates before the leader get i + 1, mates after get i. Example: [A, L, B,
        // C] with L leading gives A 1, L 0, B 2, C 3.
        if (_selfTeamMates != null) {
            bool isLeader = false;
            for (int i = 0; i < _selfTeamMates.Count; i++) {
                team_teammate member = _selfTeamMates[i];
                if (member.idx > 0) {
                    member.idx = 0;
                }
                if (GameDataManager.teamData.team_leader == member.cid) {
                    isLeader = true;
                }
                else if (isLeader) {
                    member.idx = i;
                }
                else {
                    member.idx = (i + 1);
                }
            }
        }
    }
    /// <summary>
    /// 更新队员信息。
    /// </summary>
    protected void _updateTeammateInfo() {
        // Works in seconds: UPDATE_TM of 60000 ms becomes 60. Example: server time 1000000 ms
        // gives 1000, so the next requests go out from second 1060.
        int ticks = (int)(NetSocket.Connection.cur_server_tm / 1000);
        if (ticks < _lastUpdateTm) {
            return;
        }
        _lastUpdateTm = ticks + UPDATE_TM / 1000;
        if (_selfTeamMates != null) {
            for (int i = 0; i < _selfTeamMates.Count; i++) {
                RemotePlayerManager.Instance.GetPlayerInfoByCid(_selfTeamMates[i].cid, PlyInfoRes, -1, false, false);
            }
        }
    }
    /// <summary>
    /// 设置队伍信息
    /// </summary>
    private void _setTeamInfo() {
        if (_selfTeamMates != null) {
            _openTips();
        }
    }
    /// <summary>
    /// 设置是否有队伍
    /// </summary>
    /// <param name="bl"></param>
    public void SetIsAddTeam(bool bl) {
        //左侧界面
        youdui.SetActive(bl);
        wudui.SetActive(!bl);
    }
    /// <summary>
    /// 设置applyBtn发亮
    /// </summary>
    /// <param name="bl"></param>
    public void setApplyRed(bool bl) {
        // Switches the apply button's scale tween; when off the scale is set back to 1 so the
        // button does not stay at a mid-tween size.
        applyRed.SetActive(bl);
        applyBtn.GetComponent<TweenScale>().enabled = bl;
        if (!bl) { applyBtn.GetComponent<TweenScale>().transform.localScale = new Vector3(1, 1, 1); }
    }
    /// <summary>
    /// 修改队员信息队列
    /// </summary>
    /// <param name="plys"></param>
    public void set_teammates(List<team_teammate> plys) {
        // Stores the list, runs the throttled member refresh on the first call only, recomputes
        // away flags, then passes each member through add_teammate, which redraws once per member
        // while shown.
        _selfTeamMates = plys;
        if (!_isRegProcess) {
            _onRefreshTeamPanel();
            _isRegProcess = true;
        }
        _teamMemberIsNear();
        for (int i = 0; i < plys.Count; i++) {
            team_teammate player = plys[i];
            add_teammate(player);
        }
        openTeamInfo();
    }
    /// <summary>
    /// 添加队员
    /// </summary>
    /// <param name="ply"></param>
    public void add_teammate(team_teammate ply) {
        // Drops at most one pending join request with the same cid.
        if (_applyTeamArr != null) {
            team_join_reqs req = null;
            for (int i = 0; i < _applyTeamArr.Count; i++) {
                req = _applyTeamArr[i];
                if (req.cid == ply.cid) {
                    _applyTeamArr.RemoveAt(i);
                    break;
                }
            }
        }

        // Details are fetched for everyone but the player and stored by PlyInfoRes.
        if (ply.cid != PlayerManager.characterInfo.cid) {
            RemotePlayerManager.Instance.GetPlayerInfoByCid(ply.cid, PlyInfoRes, -1, false, false);
        }

        //如果界面打开就更新信息
        if (_shouldSetTeamPanel()) {
            _setTeamPanelInfo();
        }
        //如果界面打开就更新信息
        if (_shouldSetTeamInfo()) {
            _setTeamInfo();
        }
    }
    public void changeAllTeamMate() {
        if (_selfTeamMates != null) {
            // Hides the slot objects and starts an empty member list; does nothing if no list was
            // ever set.
            for (int i = 0; i < TeamPrefabList.childCount; i++) {
                TeamPrefabList.GetChild(i).gameObject.SetActive(false);
            }
            _selfTeamMates = new List<team_teammate>();
        }
    }
    /// <summary>
    /// 删除队员
    /// </summary>
    /// <param name="cid"></param>
    public void remove_teammate(uint cid) {
        // Only the player's own removal clears the team view and dungeon ids; any removal redraws
        // through OnTeamChange.
        if (cid == PlayerManager.characterInfo.cid) {
            SetIsAddTeam(false);
            SetLeave_teamData();
        }
        OnTeamChange();
    }
    public void SetLeave_teamData() {
        // Clears the running, viewed and cost values, so the next setTitleMsg falls back to the
        // no-dungeon texts.
        NowServCopyTpid = 0;
        CopyTpid = 0;
        costTp = 0;
    }
    /// <summary>
    /// 改变队伍
    /// </summary>
    public void OnTeamChange() {
        // Does nothing while hidden; the next ShowPad rebuilds the panel instead.
        if (_shouldSetTeamPanel()) {
            _setTeamPanelInfo();
            _setTeamInfo();
            SetTeamTeamData();
        }
    }
    /// <summary>
    /// 设置队长。
    /// </summary>
    /// <param name="cid"></param>
    public void set_team_leader(uint cid) {
        // The cid is not read; the slots are rebuilt from teamData's current leader.
        if (_shouldSetTeamPanel()) {
            _setTeamPanelInfo();
        }
    }
    /// <summary>
    /// 请求玩家属性响应。
    /// </summary>
    /// <param name="cid"></param>
    /// <param name="data"></param>
    protected void PlyInfoRes(uint cid, s2c_query_ply_info_res data) {
        // Stores the full reply on the first matching mate and clears that cid's backActlist
        // entry, like _getTeamMbDetailInfo.
        for (int i = 0; i < _selfTeamMates.Count; i++) {
            team_teammate member = _selfTeamMates[i];
            if (member.cid == cid) {
                member.data = data;
                break;
            }
        }
        if (RemotePlayerManager.Instance.backActlist.ContainsKey(cid)) {
            RemotePlayerManager.Instance.backActlist.Remove(cid);
        }
    }
    public void openTeamInfo() {
    }
    /// <summary>
    /// 活动推荐图标
    /// </summary>
    protected void _msgBox() {
    }
    /// <summary>
    /// Seconds left on the enter lock; 0 until AskTeamBack sets it to 10.
    /// </summary>
    float leastTime;
    public void _updateTeampopTime() {
        // Stops counting once leastTime is below zero.
        if (leastTime < 0) {
            return;
        }
        // Example: from 10 the first tick shows 9S; the tenth tick reaches 0, hides the timer,
        // stops the loop and restores the enter button.
        leastTime -= 1;
        if (leastTime > 0) {
            timer.text = "[ff0000]" + leastTime + "S[-]";
        }
        else {
            timer.gameObject.SetActive(false);
            APP.Instance.timer.clearTimer(_timerHandle);
            enterCopyBtn.SetActive(true);
            enterCopyBtnGray.SetActive(false);
        }
    }
    /// <summary>
    /// Names added here are unloaded in OnDisable.
    /// </summary>
    public void AddRoleBG(string s) {
        rolebgs.Add(s);
    }
}
