/*
 * Drives a tabbed activity panel with five pages, chosen by currPanelId 1 to 5: the day's activity
 * list, the clan territory war, the camp war, the world-level war and the PVP ladder. ShowPad or a
 * ChangeTo* method shows one page's root object and hides the other four. Each switch then fills
 * that page from config and cached game data and sends its requests: the activity list through
 * refreshDayList, the other pages through refreshPageData. Reply data comes back through public
 * methods such as UpdatePvpRank, UpdateCltWarInfo, FreshData, SetSelfInfo and setlogInfo, which
 * fill labels, rank templates and models. Several steps finish later through callbacks or
 * DelayAction: player lookups, atlas loading and model building. Update drives the PVP cooldown
 * text from the server clock every fifth frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cross;
using NetSocket;
using NetSocket.Request;

public class ActivityHall : PadBase
{
    public GuiBagItem templateBg;
    public GameObject _Single; //单人内容
    public GameObject _School; //师门内容
    public GameObject _Influence; //势力内容
    public GameObject _Online; //活动内容
	public GameObject _Pvp;// pvp内容

    public GameObject ActPrefab;
    public GuiBagItem[] gbisBagItem;
    public Transform bag;
    public UITexture olBG;
    public UITexture slzbg;
    public UITexture jjcbg;
    public Transform OnlineList;
    public template_act_rank template_rank_school;   // template for clan war.
    public template_act_rank template_act_rank_influence; //template for camp war.
    public GameObject clanWarParent;
    public GameObject campWarParent;
    public UICenterOnChild Child;
   
	/// <summary>
	/// Index of the selected activity slot. OnClickNextAct and OnClicklastAct step it, and it is
	/// used as a child index of OnlineList.
	/// </summary>
	public int ActIndex = 0;
    /// <summary>
    /// Page shown: 1 activity list, 2 clan war, 3 camp war, 4 world-level war, 5 PVP. ChangeToggle,
    /// ShowRule and refreshPageData all branch on it. ChangeToSchool, ChangeToInfluence and
    /// ChangeToSingleTog return early when it already holds their id.
    /// </summary>
    public int currPanelId;
    public Variant currAct;
    /// <summary>
    /// True until the first ChangeToOnline has run refreshDayList. While it is true, refreshDayList
    /// creates the activity slots and fills them after a delay.
    /// </summary>
    private bool firstOpen = true;

    /// <summary>
    /// NPC and level ids of the activity being entered, set by EnterLVL. changeCurLtpId does
    /// nothing while either one is 0.
    /// </summary>
    private uint _curNpcId;
    private uint _curLtpId;
    /// <summary>
    /// refreshDayList returns at once unless this is 0.
    /// </summary>
    private uint _pageIdx;

    /// <summary>
    /// Six clan-war rank templates, built once by InitClanWar and indexed 0 to 5 by
    /// _setOwnClansInfo.
    /// </summary>
    private List < template_act_rank > list_clan_rank;
    /// <summary>
    /// Six camp-war rank templates, built once by InitCampWar and filled one slot per reply by
    /// GetPlayerInfoRes.
    /// </summary>
    private List < template_act_rank > list_camp_rank;

    public UILabel SchoolTime;
    public UILabel WarTime;
    //世界等级战
    public UILabel WLActsTime;
    public UIToggle tog;
    public UIToggle[] AllToggle;
    public TitleShow _titleShow;//显示称号的组件

    public UILabel clanNum; // number of clan who own the clanter office.
    public UILabel clanowner;  // clan's name who own the clanter office.
    public UILabel campNum; // number of clan who own the clan office.
    public UILabel campowner; // clanhost that occupy the camp office.
    public GameObject campowner1;

    public GameObject GetRewardBtn;//快速领取按钮排名奖励

    //title related.
    public UISprite title;
    public UISprite titleSp;
    public GameObject JoinIn;
    private string CurrentLoadTitleName = string.Empty;


    public GuiModelBag modelParent; //Panel of showing model of some sex.
    public UILabel NameLabel; //玩家名称

    public GameObject notGetClanAwd;

    //the list of activities that is going on.
    public List < Variant > _actDatas;

    //the day of today.
    private long _day_tm = 0;


    /// <summary>
    /// 0xffffffff means the clan-war NPC id has not been read from config yet. gotoClanWar fills it
    /// on first use and reuses it after that.
    /// </summary>
    private uint cacheNPCid = 0xffffffff;

	#region camp war;
	protected Variant _campWarConf;
    /// <summary>
    /// True until refreshDayList first stores the server time in _day_tm.
    /// </summary>
    private bool _is_first_update = true;
    private DateTime _day_date = new DateTime();
    /// <summary>
    /// Index into _rnkary of the player whose info is being requested. UpdatePvpRank resets it to
    /// 0.
    /// </summary>
    private int _rnkIdx = 0;
    /// <summary>
    /// Up to six ranked players of the winning camp, in the order received. Their names and heads
    /// are loaded one at a time.
    /// </summary>
    private List<msg_pt_plys_ary> _rnkary = new List<msg_pt_plys_ary>();

    private string _start = string.Empty;    // the start time of the city war.
    private string _progress = string.Empty;    // the clock of the city war.
    private string _end = string.Empty; // the ending time of the city war.
    protected string _soon = string.Empty;   // is start the city war soon.
    #endregion
    /////////////
    #region clan for;
    private Variant _tercon;
    protected Variant _clanWarConf = null;
    protected int _getNum = 0;
	protected int _askNum = 0;
    protected string next_city_war = string.Empty;
    #endregion
    ///
    #region scrho world war;
    private List<uint> ltpids;
    private string wuxunEquipIdText;
    /// <summary>
    /// Parsed form of wuxunEquipIdText, filled together with it on the first isWxEqp call.
    /// </summary>
    private string[] wuxunEquipIds;
    private bool _fstOpFace = true;

    #endregion
    ///
    #region World Lvl challenge
    protected List < ChallengeData > _PlyPMArray;
  
    protected s2c_olarena_ladder _challengerPlayerData = null; ///< data of the challenged players.
    public bool _isChallenged = false; ///< true after a challenge, so the challenged players' data is requested again.

    protected s2c_olarena_ladder _selfChallengeInfo = null;   ///< myself challenge info.
    
    public bool cd_lock = false; ///< if the cd time is locked.
    /// <summary>
    /// Server time in seconds when the challenge cooldown ends. timeProcess subtracts the current
    /// server second from it to get the time left.
    /// </summary>
    private int cd = 0;
    /// <summary>
    /// Daily purchase limit, read from today_ladder_buy_cnt in myselfdata and compared with
    /// _buyCount in OnClickAddCount.
    /// </summary>
    protected int _firstGetBuyTimes = 0;
    protected int _LimitTimes = 0;
    protected int _CostYb = 0; // YB for buying once.

    /// <summary>
    /// Purchases already made today, taken from buycnt by SetChallengeTimes.
    /// </summary>
    protected int _buyCount;
    /// <summary>
    /// Set by _onClearTime so that the next SetSelfInfo reply is handled as the answer to the
    /// cooldown clear.
    /// </summary>
    private bool isClearingCd = false;
    /// <summary>
    /// Last known award-fetched flag. It is kept when a reply leaves awdfetched null.
    /// </summary>
    private bool awdfetched = false;
    /// <summary>
    /// Whole minutes of cooldown left, recomputed every fifth frame. It is the price shown for
    /// clearing the cooldown, and 0 blocks the clear.
    /// </summary>
    private int CostYbForClear = 0;

    /// <summary>
    /// Challenges left as last shown. Buying more is only offered while this is 0.
    /// </summary>
    private int curLeftPvpCount = 0;
    
    private bool firstWLModel=true;
    #endregion
    public UILabel pvpTime;
    public UILabel pvpCount;
    public GameObject RedPoint; ///<红点
    public UILabel pvpRank;
    public UILabel pvpCom;
    public GameObject pvpAward1;
    public GameObject pvpWward2;
    public UILabel[] pvpWward;
    public GameObject pvpNoAward;

    public ModePanel[] modelPvp;
    public GameObject clerEff; ///< 清除cd 特效
    public GameObject addCountEff; ///<增加挑战次数提示特效
    
    public GameObject logPanle; 
    public GameObject logPvp;
    public GameObject logPvpParent;
    public UIGrid logGrid;

    public GameObject rewardPanle;
    public GameObject rewardItem;
    public Transform rewardParent;
    public UILabel rewardRank;
    public UILabel NOrewardRank;
    public GuiBagItem[] MyRankReward;

    public UISprite rewardButton;

    /// <summary>
    /// One-based ladder rank of this player, or -1 when the reply has no self entry.
    /// </summary>
    private int myNowRank = -1;
    /// <summary>
    /// Last log list received. It is kept when setlogInfo gets null.
    /// </summary>
    private List < msg_olarena_logs > logArray = new List < msg_olarena_logs > ();
    private List < LogTemplate > logPvps = new List < LogTemplate > ();

    /// <summary>
    /// Reward rows for the whole rank table, created on the first setRankAwdList together with
    /// rankAwd and reused after that.
    /// </summary>
    private TemplateReward[] rewardRows;
    private Variant rankAwd;

    public GameObject wuxunInfo;
    public UILabel wuxuninfolable;
    public GameObject jyinfo;
    public UILabel jingyaninfolable;
    
    #region template;
    /// <summary>
    /// Shows the world-level war page and loads its animated title atlas. It returns at once when
    /// page 4 is already shown, so repeated clicks neither reload data nor reload the atlas.
    /// </summary>
    public void ChangeToSingleTog()
    {
        if (this.currPanelId == 4)
            return ;
        this.currPanelId = 4;
        refreshPageData(currPanelId);
        _Online.SetActive(false);
        _School.SetActive(false);
        _Influence.SetActive(false);
        _Single.SetActive(true);
        _Pvp.SetActive(false);

        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);


		// titleSp gets a fixed sprite, while title is switched to the txdy_Atlas animation by
		// GetTitleAtlas.
		if (null != title){            
			titleSp.spriteName = "txdy";
			titleSp.MakePixelPerfect ();

			StartCoroutine (GetTitleAtlas ("txdy_Atlas", title));
		}
    }

    /// <summary>
    /// Shows the PVP page. Unlike the other page switches it has no early return, so each call asks
    /// for ladder data again.
    /// </summary>
    public void ChangeToPVP()
    {
        currPanelId = 5;
        refreshPageData(currPanelId);
        _Online.SetActive(false);
        _School.SetActive(false);
        _Influence.SetActive(false);
        _Single.SetActive(false);
        _Pvp.SetActive(true);
        GameDataManager.activityData.GetSelfChallengeInfoMsg();
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }

	/// <summary>
	/// Coroutine that moves item to the named title atlas and starts a 12 fps sprite animation on
	/// it. It first unloads the old atlas asset by its lowercased name, and it records the
	/// requested name in CurrentLoadTitleName.
	/// </summary>
	IEnumerator GetTitleAtlas(string titleAtlasName, UISprite item){
        UIAtlas atlas = null;
        if (item.atlas != null) {
            LuaHelper.UnloadObject(item.atlas.name.ToLower(), false);
            item.atlas = null;
		}

        CurrentLoadTitleName = titleAtlasName;
		
		// Without LuaPanelManager.Instance nothing is loaded, and item keeps no atlas because it
		// was cleared above.
		if (null != LuaPanelManager.Instance) {
			// Yielding on the manager's coroutine waits until LoadAtlas has called back, so atlas
			// is set before the lines below run.
			yield return LuaPanelManager.Instance.StartCoroutine(
				LuaPanelManager.Instance.LoadAtlas<UIAtlas>(
					titleAtlasName.ToLower(),
					(UIAtlas obj)=>{
						if (null == obj) {
							Debug.LogError ("Download title name failed  !!!  ===  " + titleAtlasName.ToLower ());
						}
						atlas = obj;
					}
				)
			);
			// atlas stays null when the load fails, which leaves the sprite without an atlas.
			item.atlas = atlas;

			// The sprite starts at frame 00 of the new atlas, and then the animation is rebuilt
			// and restarted from its first frame.
			item.spriteName = "00";

			UISpriteAnimation usa = item.gameObject.GetComponent<UISpriteAnimation> ();
			if (null == usa) {
				// The animation component is added on first use and reused on later calls.
				usa = item.gameObject.AddComponent<UISpriteAnimation> ();
			}

			usa.enabled = true;
			usa.framesPerSecond = 12;
			usa.RebuildSpriteList ();
			usa.ResetToBeginning ();
			usa.Play ();

        }
	}

	/// <summary>
	/// Shows the activity list page. Unlike the other page switches it rebuilds the day's list on
	/// every call, even when page 1 is already showing.
	/// </summary>
	public void ChangeToOnline()
	{
        currPanelId = 1;
        tog.value = true;

		if (firstOpen)
		{
			refreshDayList();
			// firstOpen is cleared only after refreshDayList, because that call needs it still
			// true on the first open to create the activity slots.
			firstOpen = false;

			_Online.SetActive(true);
			_School.SetActive(false);
			_Influence.SetActive(false);
			_Single.SetActive(false);
            _Pvp.SetActive(false);
		}
		else
		{
			refreshDayList();
			_Online.SetActive(true);
			_School.SetActive(false);
			_Influence.SetActive(false);
			_Single.SetActive(false);
            _Pvp.SetActive(false);

		}

        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
	}

    /// <summary>
    /// Shows the clan-war page and returns at once when page 2 is already showing.
    /// </summary>
    public void ChangeToSchool()
    {
        if (currPanelId == 2)
            return;
        currPanelId = 2;
        _Online.SetActive(false);
        _School.SetActive(true);
        _Influence.SetActive(false);
        _Single.SetActive(false);
        _Pvp.SetActive(false);
        // The rank templates must exist before refreshPageData, because the update paths index
        // list_clan_rank.
        InitClanWar();
        refreshPageData(currPanelId);
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }

    /// <summary>
    /// Shows the camp-war page and returns at once when page 3 is already showing.
    /// </summary>
    public void ChangeToInfluence()
    {
        if (currPanelId == 3)
            return;
        currPanelId = 3;
        _Online.SetActive(false);
        _School.SetActive(false);
        _Influence.SetActive(true);
        _Single.SetActive(false);
        _Pvp.SetActive(false);
        // The rank templates must exist before refreshPageData, because GetPlayerInfoRes indexes
        // list_camp_rank.
        InitCampWar();
        refreshPageData(currPanelId);
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }

    /// <summary>
    /// Select the toggle that belongs to the current panel.
    /// </summary>
    public void ChangeToggle()
    {
        // Turns on the toggle whose GameObject name matches the current page and turns all the
        // others off. With a page id outside 1 to 5 the name stays empty, so every toggle ends up
        // off unless one has an empty name.
        string togName = string.Empty;
        switch (currPanelId)
        {
            case 1:
                togName = "BtnOnline";
                break;
            case 2:
                togName = "Btnschool";
                break;
            case 3:
                togName = "Btninfluence";
                break;
            case 4:
                togName = "BtnSingle";
                break;
            case 5:
                togName = "Btnpvp";
                break;
        }
        for (int i = 0; i < AllToggle.Length; i++)
        {
            if (string.Compare(AllToggle[i].name, togName) == 0)
                AllToggle[i].value = true;
            else
                AllToggle[i].value = false;
        }
    }

    /// <summary>
    /// An id of 1 to 5 switches to that page. Any other id opens the pad on whatever page
    /// currPanelId already holds. Toggles are synced after the switch, so they show the page
    /// actually on screen.
    /// </summary>
    public override void ShowPad(bool isShow, int id = 1)
    {
        base.ShowPad(isShow);
        if (isShow)
        {
            if (id == 1)
                ChangeToOnline();
            else if (id == 2)
                ChangeToSchool();
            else if (id == 3)
                ChangeToInfluence();
            else if (id == 4)
                ChangeToSingleTog();
            else if (id == 5)
                ChangeToPVP();
            ChangeToggle();
        }
    }

    /// <summary>
    /// Loads the three page backgrounds by asset name each time the panel is enabled. OnDisable
    /// unloads the same names.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        LuaHelper.LoadTexture("ol_activity_bg", _setOLBGTexture);
        LuaHelper.LoadTexture("activity_slz", _setSLZ_BGTexture);
        LuaHelper.LoadTexture("activity_jjc", _setJJC_BGTexture);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        LuaHelper.UnloadObject("ol_activity_bg", false);
        LuaHelper.UnloadObject("activity_slz", false);
        LuaHelper.UnloadObject("activity_jjc", false);
    }

    /// <summary>
    /// A null texture leaves olBG with its previous texture. The two setters below work the same
    /// way.
    /// </summary>
    private void _setOLBGTexture(Texture2D txt)
    {
        if (txt != null)
            olBG.mainTexture = txt;
    }

    private void _setSLZ_BGTexture(Texture2D txt)
    {
        if (txt != null)
            slzbg.mainTexture = txt;
    }

    private void _setJJC_BGTexture(Texture2D txt)
    {
        if (txt != null)
            jjcbg.mainTexture = txt;
    }

    /// <summary>
    /// Select the activity whose button gets centered.
    /// </summary>
    public void CenterFinish()
    {
        // Centering an activity slot in the scroll view selects it. The first child of each slot
        // holds the ActivityPrefab whose OnClickAct is called.
        UICenterOnChild center = Child;
        if (center != null)
        {
            center.onCenter = (GameObject obj) =>
            {
                ActivityPrefab act = obj.transform.GetChild(0).GetComponent<ActivityPrefab>();
                if (act != null)
                {
                    act.OnClickAct();
                }
            };
        }
    }

    public void Btn_close()
    {
        ShowPad(false);
    }

    protected override void Start()
    {
        base.Start();
        CenterFinish();
    }

    void Update()
    {
        timeProcess();
    }

    /// <summary>
    /// Instantiates column copies of templateBg under tf in one row, each with unit scale and an
    /// empty icon, at x = width * n. With column 5 and width 85 the items sit at x 0, 85, 170, 255
    /// and 340.
    /// </summary>
    public GuiBagItem[] CreateGuiBagItems(Transform tf,int column,float width)
    {
        GuiBagItem[] ret = new GuiBagItem[column];

        Vector3 pos = Vector3.zero;
        for (int n = 0; n < column; n ++)
        {
            GameObject go = GameObject.Instantiate(templateBg.gameObject);
            go.transform.parent = tf;
            pos.x = width * n;
            go.transform.localPosition = pos;
            go.transform.localScale = Vector3.one;
            go.transform.GetComponent<GuiBagItem>().Maincreat();
            go.transform.GetComponent<GuiBagItem>().SetIcon(string.Empty);
            ret[n] = go.transform.GetComponent<GuiBagItem>();

        }

        return ret;
    }
    /// <summary>
    /// Adds one PVP log row under logPvpParent at its origin and returns its LogTemplate for
    /// setlogInfo to fill.
    /// </summary>
    public LogTemplate CreateGuiLogItems()
    {
        LogTemplate ret;

        GameObject go = GameObject.Instantiate(logPvp);
        go.transform.parent = this.logPvpParent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        ret = go.transform.GetComponent<LogTemplate>();

        return ret;
    }
    /// <summary>
    /// Adds one active reward row under rewardParent at its origin. setRankAwdList fills it.
    /// </summary>
    public TemplateReward CreateGuiRewardItems()
    {
        TemplateReward ret;

        GameObject go = GameObject.Instantiate(rewardItem);
        go.transform.parent = this.rewardParent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        ret = go.transform.GetComponent<TemplateReward>();

        return ret;
    }
    /// <summary>
    /// Can also be run from the component's context menu in the Unity editor. gbisBagItem is
    /// cleared first, so the check below always passes and five new reward slots replace all
    /// children of bag.
    /// </summary>
    [ContextMenu("creatckbag")]
    public void creatckbag()
    {
        gbisBagItem = null;
        NGUITools.DestroyChildren(bag.transform);
        if (gbisBagItem == null || gbisBagItem.Length == 0)
        {
            gbisBagItem = CreateGuiBagItems(bag.transform, 5, 85f);
        }

    }
    /// <summary>
    /// Rebuilds the activity list for the current server day. It loads and filters the day's
    /// activities into _actDatas and gives each one an open state. It then keeps at most one entry
    /// with id 572 and fills the slots.
    /// </summary>
    public void refreshDayList()
    {
        if (_pageIdx != 0) return;
        
        long now_date = NetSocket.Connection.cur_server_tm;
        DateTime day_t = APP.Instance.timer.ConvertIntDateTime(now_date / 1000);
        // _day_tm keeps the first server time seen. It is moved to now only when the calendar day
        // of the server clock has changed since then.
        if (_is_first_update)
        {
            _day_tm = now_date;
            _is_first_update = false;
        }
        else
        {
            _day_date = APP.Instance.timer.ConvertIntDateTime(_day_tm / 1000);
            if (_day_date.Year != day_t.Year || _day_date.Month != day_t.Month || _day_date.Day != day_t.Day)
            {
                _day_tm = now_date;
            }
        }

        getActsData(day_t);

        List < Variant > _curOpenActs = new List<Variant>();

        // Server time is in milliseconds, while the open-state checks compare seconds.
        long c_tm = NetSocket.Connection.cur_server_tm / 1000;

        //set activity status.
        for (int i = 0; i < _actDatas.Count; i++)
        {
            // is_activity_over writes isopen and the show sprite into the Variant it is given and
            // returns that same Variant. So _curOpenActs holds the entries of _actDatas
            // themselves.
            var ret = this.is_activity_over(_actDatas[i], c_tm);
            _curOpenActs.Add(ret);
        }

        //to set the activity in "572", only display one acitivity in "572" one time.

        List < Variant > nameSame = new List < Variant > ();
        // Activity 572 can appear twice. Both entries are gathered here so that only one stays in
        // the list, unless neither has started yet.
        for (int i = 0; i < _curOpenActs.Count; i++){
            if ((string)_curOpenActs[i]["id"] == "572"){
                nameSame.Add(_curOpenActs[i]);
            }
        }


        // isopen is 0 running, 1 not yet started, 2 closed. A running first entry drops the
        // second, and a closed first entry is dropped. If the first has not started, a running
        // second drops the first, a closed second is dropped, and two unstarted entries both stay.
        // Any count other than two is only logged.
        if (nameSame.Count == 2){
            if (nameSame[0]["isopen"]._int == 0){
                _curOpenActs.Remove(nameSame[1]);
            }else if (nameSame[0]["isopen"]._int == 2){
                _curOpenActs.Remove(nameSame[0]);
            }else if (nameSame[0]["isopen"]._int == 1){
                if (nameSame[1]["isopen"]._int == 0){
                    _curOpenActs.Remove(nameSame[0]);
                }else if (nameSame[1]["isopen"]._int == 1){
                }else if (nameSame[1]["isopen"]._int == 2){
                    _curOpenActs.Remove(nameSame[1]);
                }
            }
        }else{
            Debug.Log("获取到的奇珍宝阁数量:" + nameSame.Count);
        }


        // firstly, once when open the activityhall panel, then generate the acitivities button prefab in the scrollview panel.
        // generate the acitivities button prefab when firstOpen.
        if (firstOpen) {
            // On the first open the slots are instantiated now and filled after DelayAction(4).
            // Later calls fill the existing slots at once.
            SetOnlineAct();

            this.DelayAction(4, () => {
                SetActInfo(_curOpenActs);
            });


        }else
            SetActInfo(_curOpenActs);
    }
    /// <summary>
    /// Builds _actDatas for the given date. It takes the weekday list without ishort entries plus
    /// the world-level list and orders them by config position. It then filters and translates them
    /// and finally sorts them by getActSortNum.
    /// </summary>
    public void getActsData(DateTime now_date)
    {
        // Parsing the weekday's own name back into DayOfWeek gives its number, Sunday 0 to
        // Saturday 6, and that number selects the config day.
        List<Variant> nowdayActArr = LoadConfigManager.clientActivityViewConf.get_day_data((int)System.Enum.Parse(typeof(System.DayOfWeek), now_date.DayOfWeek.ToString()));
        int n = 0;
        // Walking backwards lets RemoveAt drop entries without skipping the entry that moves into
        // the removed slot.
        for (n = nowdayActArr.Count - 1; n >= 0; n--)
        {
            if (nowdayActArr[n].ContainsKey("ishort") && nowdayActArr[n]["ishort"]._bool == true)
            {
                nowdayActArr.RemoveAt (n);
            }
        }
        
        List<Variant> worldlvlActArr = LoadConfigManager.clientActivityViewConf.get_worldlvl_data((int)(PlayerManager.characterInfo.worldlvl));
        // World-level activities come before the weekday ones in the joined list that
        // sort_day_data orders.
        this._actDatas = sort_day_data(worldlvlActArr.Concat(nowdayActArr).ToList<Variant>());


        if (this._actDatas != null)
        {
            List < Variant > shownActs = new List < Variant > ();
            List < Variant > tmchks = new List < Variant > ();
            for (n = 0; n < this._actDatas.Count; n++)
            {
                Variant act = this._actDatas[n];
                // act_tmchk wins over tmchk when both are present.
                if (act.ContainsKey("act_tmchk"))
                    tmchks = act["act_tmchk"]._arr;
                else if (act.ContainsKey("tmchk"))
                    tmchks = act["tmchk"]._arr;

                // The second '_'-separated field of act_place is passed to IsNpcSameCamp. An
                // activity is skipped when its time check is level-closed or when that test fails.
                uint camp = System.Convert.ToUInt32(act["act_place"]._str.split("_")[1]);
                if (tmchks != null && UIUtility.IsLvlClosed(tmchks) 
                    || !UIUtility.IsNpcSameCamp(camp) )
                {
                    continue;
                }
                
                shownActs.Add(translateData(act));
            }
            
            // From here on _actDatas holds translated Variants, not the raw config rows.
            this._actDatas = shownActs;
            long day_t = NetSocket.Connection.cur_server_tm;
            for (n = 0; n < this._actDatas.Count; n++)
            {
                // Each translated entry gets a sortnum. The sort below orders by it ascending, so
                // running activities come first.
                this._actDatas[n]["sortnum"] = (Variant)this.getActSortNum(this._actDatas[n], day_t);
            }
            this._actDatas.Sort(delegate(Variant small, Variant big){
                return small["sortnum"]._int.CompareTo(big["sortnum"]._int);
            });
        }

        GameDataManager.playerFunData.UpdateWorldLvl();
    }
	#endregion
    /// <summary>
    /// translate the activities data from client xml to more easier way to use for activityhall panel.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private Variant translateData(Variant data)
    {
        // Builds a display Variant from one raw config row: language texts for name, level, count,
        // descriptions and prize, plus a time string, a travel target and, when drop is set, the
        // award items.
        Variant ret = new Variant();
        ret["id"] = (Variant)data["id"]._int;
        ret["icon"] = data["icon"];
        ret["iconimg"] = data["iconimg"];
        ret["name"] = (Variant)SystemManager.database.GetLanguagePark("activity_view_xml", (string)data["name"]);
        ret["level"] = (Variant)SystemManager.database.GetLanguagePark("activity_view_xml", (string)data["need_lvl"]);
        ret["cnt"] = (Variant)SystemManager.database.GetLanguagePark("activity_view_xml", (string)data["all_cnt"]);
        ret["desc1"] = (Variant)SystemManager.database.GetLanguagePark("activity_view_xml", (string)data["desc1"]);
        ret["desc2"] = (Variant)SystemManager.database.GetLanguagePark("activity_view_xml", (string)data["desc2"]);
        if (data.ContainsKey("showicon"))
        {
            ret["showicon"] = (Variant)((bool)data["showicon"]);
        }
        string tmStr;

        // allday 1 shows a shared all-day text and allday 2 a text keyed by the activity id. Any
        // other value shows the first time window as HH:MM-HH:MM.
        if (data["allday"] != null && (int)data["allday"] == 1)
        {

            tmStr = SystemManager.database.GetLanguagePark("script_activity", "allday");
        }
        else if (data["allday"] != null && (int)data["allday"] == 2)
        {

            tmStr = SystemManager.database.GetLanguagePark("script_activity", (string)data["id"]);

        }
        else
        {
            string start_h;
            string start_min;
            string end_h;
            string end_min;
            // Adding a leading 0 and keeping the last two characters pads single digits: h 9 gives
            // 09, and h 15 gives 015 and then 15.
            start_h = ("0" + data["act_tmchk"][0]["dtb"]["h"]._str).Substring(("0" + data["act_tmchk"][0]["dtb"]["h"]._str).Length - 2);
            end_h = ("0" + data["act_tmchk"][0]["dte"]["h"]._str).Substring(("0" + data["act_tmchk"][0]["dte"]["h"]._str).Length - 2);
            start_min = ("0" + data["act_tmchk"][0]["dtb"]["min"]._str).Substring(("0" + data["act_tmchk"][0]["dtb"]["min"]._str).Length - 2);
            end_min = ("0" + data["act_tmchk"][0]["dte"]["min"]._str).Substring(("0" + data["act_tmchk"][0]["dte"]["min"]._str).Length - 2);

            tmStr = start_h + ":" + start_min + "-" + end_h + ":" + end_min;

        }

        if (data.ContainsKey("allday"))
        {
            ret["allday"] = data["allday"];
        }

        ret["act_tmchk"] = data["act_tmchk"];
        ret["timeStr"] = (Variant)tmStr;

        // An npc_<id> place becomes transnpc:<id> and also sets npcid and mapid. Any other
        // non-empty place string is used as the travel target as it is.
        if (data.ContainsKey("act_place") && data["act_place"]._str != string.Empty)
        {

            string[] place = data["act_place"]._str.split("_");
            if (place[0] == "npc")
            {
                uint npcid = System.Convert.ToUInt32(place[1]);
                ret["npcid"] = (Variant)npcid;
                uint mapid = LoadConfigManager.svrMapConfig.get_npc_map_id(npcid);
                ret["mapid"] = (Variant)mapid;
                Map_npcInfo info =  MapManager.Instance.get_NPC((int)npcid);
                ret["trans"] = (Variant)string.Format("transnpc:{0}", npcid);
            }
            else
            {
                //传送
                ret["trans"] = (Variant)data["act_place"]._str;
            }


        }
        if (data.ContainsKey("drop"))
        {

            // Only the first drop entry is read. Its comma-separated items become tpid entries
            // under itm.
            Variant arrDrop = data["drop"][0];
            string itemsInfo = arrDrop["items"]._str;
            Variant itmsd = new Variant();
            if (!itemsInfo.IsNullOrEmpty())
            {
                string[] itemStr = itemsInfo.split(",");

                for (int n = 0; n < itemStr.Length; n++)
                {
                    itmsd.pushBack(APP.createGroup(new object[2] { "tpid", itemStr[n] }));
                }
            }

            // Every field of the drop entry is copied as a string next to itm before GetAwardItems
            // turns it into the itms list.
            Variant tempDelDrop = new Variant();
            tempDelDrop.useDct();
            foreach (KeyValuePair<string,Variant> item in  arrDrop._udct)
            {
                string str = (string)item.Value;
                tempDelDrop[item.Key] = (Variant)str;
            }
            tempDelDrop["itm"] = itmsd;
            ret["itms"] = UIUtility.GetAwardItems(tempDelDrop);

        }
        ret["prize"] = (Variant)SystemManager.database.GetLanguagePark("activity_view_xml", (string)data["prize"]);
        return ret;

    }

    /// <summary>
    /// Sort the activities of the day by their configured position.
    /// </summary>
    public List<Variant> sort_day_data(List<Variant> arr)
    {
        // Insertion sort by config position. Each entry goes before the first kept entry for which
        // compare_pos(entry, kept) is true, and otherwise at the end.
        List<Variant> ret = new List<Variant>();
        List<Variant> src = arr;
        for (int i = 0; i < src.Count; i++)
        {
            // set_show_data marks each entry with is_activity_st on the way in.
            set_show_data(src[i]);
            if (ret.Count == 0)
            {
                ret.Add(src[i]);
            }
            else
            {
                for (int j = 0; j < ret.Count; j++)
                {
                    if (LoadConfigManager.clientActivityViewConf.compare_pos(src[i], ret[j]))
                    {
                        ret.Insert(j, src[i]);
                        break;
                    }
                    if (j == ret.Count - 1)
                    {
                        ret.Add(src[i]);
                        break;
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Sort number of an activity: running ones first, then coming ones, then closed ones, each by start time.
    /// </summary>
    protected int getActSortNum(Variant actdata, long curtm)
    {
        // curtm is in milliseconds. The window bounds are built on today's server date in seconds.
        long now_tm = curtm / 1000;
        Variant tmchk = actdata["act_tmchk"][0];
        DateTime day_t = APP.Instance.timer.ConvertIntDateTime(curtm / 1000);
        long end_tm = APP.Instance.timer.createByYMDHMS(day_t.Year, day_t.Month, day_t.Day, tmchk["dte"]["h"]._int, tmchk["dte"]["min"]._int, 0, 0);
        long start_tm = APP.Instance.timer.createByYMDHMS(day_t.Year, day_t.Month, day_t.Day, tmchk["dtb"]["h"]._int, tmchk["dtb"]["min"]._int, 0, 0);
        int sortnum;
        if (start_tm > now_tm)
        {
            sortnum = 1;
        }
        else if (now_tm > end_tm)
        {
            sortnum = 2;
        }
        else
        {
            sortnum = 0;
        }
        // The state weight times 10000 plus the start time as hhmm. Running from 19:30 gives 1930,
        // not yet started at 20:00 gives 12000, and closed at 12:00 gives 21200. The ascending
        // sort therefore groups by state and then by start time.
        sortnum = sortnum * 10000 + tmchk["dtb"]["h"]._int * 100 + tmchk["dtb"]["min"]._int;
        return sortnum;
    }

    /// <summary>
    /// Writes is_activity_st, and when it is false also sets is_te to false.
    /// </summary>
    private void set_show_data(Variant day_t_data)
    {
        if (is_activity_st(day_t_data))
        {
            day_t_data["is_activity_st"] = (Variant)true;
        }
        else
        {
            day_t_data["is_activity_st"] = (Variant)false;
            day_t_data["is_te"] = (Variant)false;
        }
    }

    /// <summary>
    /// Any allday key counts as started. Otherwise the first window on today's server date must
    /// contain now, with the start excluded and the end included.
    /// </summary>
    private bool is_activity_st(Variant day_t_data)
    {
        if (day_t_data.ContainsKey("allday"))
            return true;

        Variant tmchk = day_t_data["act_tmchk"][0];
        DateTime day_t = APP.Instance.timer.ConvertIntDateTime(NetSocket.Connection.cur_server_tm / 1000);
        long now_tm = NetSocket.Connection.cur_server_tm / 1000;
        long start_tm = APP.Instance.timer.createByYMDHMS(day_t.Year, day_t.Month, day_t.Day, tmchk["dtb"]["h"]._int, tmchk["dtb"]["min"]._int, 0, 0);
        long end_tm = APP.Instance.timer.createByYMDHMS(day_t.Year, day_t.Month, day_t.Day, tmchk["dte"]["h"]._int, tmchk["dte"]["min"]._int, 0, 0);
        if (start_tm < now_tm && now_tm <= end_tm)
            return true;

        return false;
    }

    /// <summary>
    /// Set the open state and the state sprite of an activity.
    /// </summary>
    public Variant is_activity_over(Variant day_t_data, long c_tm)
    {
        // allday 1 gives isopen 3 and allday 2 gives isopen 4, neither with a show sprite. Other
        // entries get 1 before the start, 2 after the end and 0 within the window, each with its
        // own sprite name. Here a now equal to the start already counts as running.
        if (day_t_data.ContainsKey("allday") && (int)day_t_data["allday"] == 1)
        {
            day_t_data["isopen"] = (Variant)3;
            return day_t_data;
        }
        if (day_t_data.ContainsKey("allday") && (int)day_t_data["allday"] == 2)
        {
            day_t_data["isopen"] = (Variant)4;
            return day_t_data;
        }
        Variant tmchk = day_t_data["act_tmchk"][0];
        DateTime day_t = APP.Instance.timer.ConvertIntDateTime(NetSocket.Connection.cur_server_tm / 1000);
        long now_tm = c_tm;
        long start_tm = APP.Instance.timer.createByYMDHMS(day_t.Year, day_t.Month, day_t.Day, tmchk["dtb"]["h"]._int, tmchk["dtb"]["min"]._int, 0, 0);
        long end_tm = APP.Instance.timer.createByYMDHMS(day_t.Year, day_t.Month, day_t.Day, tmchk["dte"]["h"]._int, tmchk["dte"]["min"]._int, 0, 0);
        if (start_tm > now_tm)
        {
            day_t_data["isopen"] = (Variant)1;
            day_t_data["show"] = (Variant)"jijiangkaiqi";
            return day_t_data;
        }
        if (now_tm > end_tm)
        {
            day_t_data["isopen"] = (Variant)2;
            day_t_data["show"] = (Variant)"yiguanbi";
            return day_t_data;
        }
        day_t_data["isopen"] = (Variant)0;
        day_t_data["show"] = (Variant)"kecanjia";
        return day_t_data;
    }

    /// <summary>
    /// Refers to the camp Panel, direct to the scrho war panel.
    /// </summary>

	#region camp war;
	public void _setCampWarInfo()
	{
		// The camp-war level id comes from the common config key campid. Without level data
		// nothing is updated.
		uint ltpid = LoadConfigManager.clientGeneralConfig.GetCommonConf ("campid")._uint;
		Variant lconf = LoadConfigManager.svrLevelConfig.get_level_data(ltpid);
		if (lconf == null)
			return;

        if (_campWarConf == null) _campWarConf = LoadConfigManager.clientGeneralConfig.GetCampWarConf();
		
		string time_txt;
		
		if (lconf.ContainsKey("tmchk"))
		{
            
			long ctmsec = NetSocket.Connection.cur_server_tm;
			long firstracttmt = GameDataManager.activityData.firstracttmt;
			long combracttm = GameDataManager.activityData.combracttm;
			// next_start_tm returns 0 or less while the war is running. Otherwise it returns the
			// next start, shown as month, day, hour and minute.
			long ntm = ConfigUtility.next_start_tm (ctmsec, lconf ["tmchk"]._arr, firstracttmt, combracttm);
			
			DateTime ttmt = APP.Instance.timer.ConvertIntDateTime(ntm);

			if(ntm <= 0){
				time_txt = SystemManager.database.GetLanguagePark("script_activity", "doing");
			} else 
			{
				time_txt = SystemManager.database.GetLanguagePark("script_activity", "next_city_war");
				time_txt = DebugTrace.Printf (time_txt, ttmt.Month.ToString(), ttmt.Day.ToString(), get_time_txt(ttmt.Hour), get_time_txt (ttmt.Minute));
			}
		}
		else
		{
			time_txt = SystemManager.database.GetLanguagePark("script_activity", "doing");
		}
		
		SetWarTime(time_txt);
        // Also asks for the camp-war rank info of this level.
        GameDataManager.awardData.GetPvpRankInfo(ltpid);
	}
    /// <summary>
    /// Pads to two digits: 7 gives 07 and 12 stays 12.
    /// </summary>
    private string get_time_txt (int time)
    {
        return time >= 10 ? Convert.ToString(time) : "0" + Convert.ToString(time);
    }
    /// <summary>
    /// Update the pvp rank for campwar,if the campwar is open.
    /// </summary>
    /// <param name="data">the returned data.</param>
    public void UpdatePvpRank(s2c_award_res data)
    {

        // A null or empty player list in the reply is treated as no players.
        List<msg_pt_plys_ary> tempPlys = new List<msg_pt_plys_ary>();
        if (data.pt_plys_ary != null && data.pt_plys_ary.Count > 0)
            tempPlys = data.pt_plys_ary;

        //get the time to get award.
        int awdtm = data.pvp_pt_awdtm;
        // The reward button is hidden only when the player is ranked, pvp_pt_rnk_tm is set and
        // pvp_pt_awdtm is earlier than it. In every other case it is shown.
        if (data.selfidx > 0)
        {
            if (data.pvp_pt_rnk_tm != 0 && awdtm < data.pvp_pt_rnk_tm)
            {
                this.GetRewardBtn.SetActive(false);
            }else 
                this.GetRewardBtn.SetActive(true);
        }else 
            this.GetRewardBtn.SetActive(true);


        // set the side who has win.
        int wins = 0;
        if (data.side_pt != null && data.side_pt.Count > 0)
        {
            wins = _getWinSidePt(data.side_pt);
        }
        // With no winner the placeholder is shown and nothing else is updated, so the count and
        // rank rows keep their previous contents.
        if (wins == 0)
        {
            campowner1.SetActive(true);
            campowner.gameObject.SetActive(false);
            return;
        }
        else
        {
            campowner1.SetActive(false);
            campowner.gameObject.SetActive(true);
        }

        // Side 1 shows one owner text and any other winner shows the other.
        if (wins == 1)
        {
            campowner.text = "zheng";
        }
        else
        {
            campowner.text = "xie";
        }

        if (data.side_wincnt > 0)
        {
            campNum.text = data.side_wincnt.ToString();
        }
        else
        {
            campNum.text = "0";
        }
        // Starts the chain in getValue that fills list_camp_rank from slot 0.
        _rnkary = _getWinSideRank(wins, tempPlys);
        _rnkIdx = 0;
        getValue();
    }
    /// <summary>
    /// To get the player info.
    /// </summary>
    private void getValue()
    {
        // Players are requested one at a time. Each reply fills slot _rnkIdx and then asks for the
        // next, so _rnkIdx always matches the reply being handled.
        if (_rnkIdx < _rnkary.Count)
            RemotePlayerManager.Instance.GetPlayerInfoByCid(_rnkary[_rnkIdx].cid
                , GetPlayerInfoRes, 1);
    }

    /// <summary>
    /// To get the player info back.
    /// </summary>
    /// <param name="cid">the player's cid.</param>
    /// <param name="data">the returned data.</param>
    private void GetPlayerInfoRes(uint cid, s2c_query_ply_info_res data)
    {
        // _rnkIdx is at most 5, because _getWinSideRank keeps six players and list_camp_rank has six
        // templates.
        list_camp_rank[_rnkIdx].name.text = data.name;
        // The head sprite name joins class, sex and camp: carr 2, sex 1 and camp 1 give
        // head_2_1_1.
        list_camp_rank[_rnkIdx].head.spriteName = "head_" + data.carr + "_" + data.sex + "_" + data.camp;
        _rnkIdx++;
        getValue();
        // The pending callback entry for this cid is removed after its reply has been handled.
        if (RemotePlayerManager.Instance.backActlist.ContainsKey(cid))
            RemotePlayerManager.Instance.backActlist.Remove(cid);
    }

    /// <summary>
    /// Get the side with more points, 0 when both sides are equal.
    /// </summary>
    protected int _getWinSidePt(List<msg_level_sidept> arr)
    {
        int n = 0;
        // Keys are side ids, so a repeated sideid makes Dictionary.Add throw.
        Dictionary<uint, msg_level_sidept> sides = new Dictionary<uint, msg_level_sidept>();
        for (; n < arr.Count; n++)
        {
            sides.Add(arr[n].sideid, arr[n]);
        }
        int wins = 0;
        // Side 1's points are compared with those of the side in the last entry. 30 against 20
        // returns 1, 20 against 30 returns the id stored under key 2, and a tie returns 0. Entries
        // with sideid 1, and with sideid 2 when side 1 loses, must be present.
        if (sides[1].pt > sides[arr[n - 1].sideid].pt)
        {
            wins = (int)sides[1].sideid;
        }
        else if (sides[1].pt < sides[arr[n - 1].sideid].pt)
        {
            wins = (int)sides[2].sideid;
        }
        return wins;
    }

    /// <summary>
    /// Get at most six ranked players of the winning side.
    /// </summary>
    protected List<msg_pt_plys_ary> _getWinSideRank(int win_side, List<msg_pt_plys_ary> arr)
    {
        // Keeps the players whose camp equals the winning side, in the order received, and cuts
        // the list to six: nine matches keep the first six.
        List<msg_pt_plys_ary> ret = new List<msg_pt_plys_ary>();
        for (int i = 0; i < arr.Count; i++)
        {
            if (arr[i].camp == win_side)
            {
                ret.Add(arr[i]);
            }
        }
        if (ret.Count > 6)
        {
            ret.RemoveRange(6, ret.Count - 6);
        }
        return ret;
    }
    #endregion
    ///////////////////////////////

    #region clan war

    /// <summary>
    /// Refer to the school panel, to direct to the clan war panel.
    /// </summary>

    public void InitClanWar()
    {
        // Runs once. The six templates, named rank1 to rank6, are created under clanWarParent,
        // cleared, and kept for every later update.
        if (list_clan_rank == null)
        {
            list_clan_rank = new List<template_act_rank>();
            for (int i = 1; i < 7; i++)
            {
                template_act_rank prefabItem = UnityEngine.Object.Instantiate(template_rank_school);
                prefabItem.transform.parent = clanWarParent.transform;
                prefabItem.transform.localPosition = Vector3.zero;
                prefabItem.transform.localScale = Vector3.one;
                prefabItem.name = "rank" + i;
                prefabItem.gameObject.SetActive (true);
                prefabItem.CleanClanWar();
                list_clan_rank.Add(prefabItem);
            }
        }
    }
    public void InitCampWar()
    {

        // Runs once. The six templates, named rank1 to rank6, are created under campWarParent,
        // cleared with Clean, and kept for every later update.
        if (list_camp_rank == null)
        {
            list_camp_rank = new List<template_act_rank>();
            for (int i = 1; i < 7; i++)
            {
                template_act_rank prefabItem = UnityEngine.Object.Instantiate(template_act_rank_influence);
                prefabItem.transform.parent = campWarParent.transform;
                prefabItem.transform.localPosition = Vector3.zero;
                prefabItem.transform.localScale = Vector3.one;
                prefabItem.name = "rank" + i;
                prefabItem.gameObject.SetActive (true);
                prefabItem.Clean();
                list_camp_rank.Add(prefabItem);
            }
        }
    }
    /// <summary>
    /// Refer to the school panel, to set the time text for the clan war.
    /// </summary>
    /// <param name="txt"></param>
    public void SetSchoolTime(string txt)
    {
        SchoolTime.text = txt;
    }
    public void SetWarTime(string txt)
    {
        WarTime.text= txt;
    }
    //世界等级战
    public void SetWLActstm(string txt)
    {
        WLActsTime.text = txt;
    }

    /// <summary>
    /// Show the rule tip of the current panel.
    /// </summary>
    public void ShowRule()
    {
        // Page 1 uses the selected activity's desc1, or an empty text. Pages 2 to 5 use fixed
        // city_war keys, and any other page shows an empty tip.
        string ruleTxt = string.Empty;
        if (currPanelId == 1)
        {
            //设定显示规则数据来源
            ruleTxt = currAct.ContainsKey("desc1")?currAct["desc1"]._str:"";
        }
        else if (currPanelId == 2)
        {
            ruleTxt = UIUtility.transformTxt("city_war", "city_war_rule");
        }
        else if (currPanelId == 3)
        {
            ruleTxt = UIUtility.transformTxt("city_war", "camp_rule");
        }
        else if (currPanelId == 4)
        {
            ruleTxt = UIUtility.transformTxt("city_war", "WL_rule");
        }
        else if (currPanelId == 5)
        {
            ruleTxt = UIUtility.transformTxt("city_war", "arena");
        }

        UIToolTipManager.Instance.ShowHelpTip(ruleTxt);

        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }
    /// <summary>
    /// to show the tips of camp buff.
    /// </summary>
    public void ShowCampBUFF()
    {
        string ruleTxt = UIUtility.transformTxt("script_activity", "campbuff");
        UIToolTipManager.Instance.ShowHelpTip(ruleTxt);
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }
    /// <summary>
    /// call to generate the max count of the activities button.
    /// </summary>
	public void SetOnlineAct(){
		// Creates one slot fewer than there are activities, each named by its index, under
		// OnlineList. SetActInfo stops at the slot count, so the last activity in the list gets no
		// slot.
		for (int i = 0; i < _actDatas.Count - 1; i++)
        {
			GameObject go = GameObject.Instantiate(ActPrefab);
			go.name = i.ToString();
            go.transform.parent = OnlineList;
            go.transform.localScale = new Vector3(1, 1, 1);
        }
	}
    

    /// <summary>
    /// call to update the activity prefab info;
    /// </summary>
    /// <param name="cur"></param>
	public void SetActInfo(List<Variant> cur){
		// Fills the slots in list order. The first child of each slot holds its ActivityPrefab and
		// UICenterOnClick.
		for (int i = 0; i < cur.Count; i++)
        {
			if (i >= OnlineList.transform.childCount)
            {
				return;
			}
			ActivityPrefab actItem = OnlineList.transform.GetChild(i).GetChild(0).GetComponent<ActivityPrefab>();

			actItem.SetInfo((string)cur[i]["iconimg"],(string)cur[i]["timeStr"],(string)cur[i]["icon"],(string)cur[i]["show"],cur[i]);

			// One slot is selected and centered. With the tip sprite visible, that is slot 0 when
			// the first activity's icon is sbqzbg and slot 1 otherwise. With no tip visible it is
			// slot 0.
			if (UIToolTipManager.Instance.TipSprite.isActiveAndEnabled)
            {
				if ((string)cur[0]["icon"] == "sbqzbg")
                {
					if (i == 0)
                    {
						actItem.OnClickAct();
						UICenterOnClick ccc = OnlineList.transform.GetChild(i).GetChild(0).GetComponent<UICenterOnClick>();
						ccc.OnClick();
					}
				}
				else
                {
                    if (i == 1)
					{
						actItem.OnClickAct();
						UICenterOnClick ccc = OnlineList.transform.GetChild(i).GetChild(0).GetComponent<UICenterOnClick>();
						ccc.OnClick();
					}
				}
            }
            else
            {
                if (i == 0)
                {
                    actItem.OnClickAct();
                    UICenterOnClick ccc = OnlineList.transform.GetChild(i).GetChild(0).GetComponent<UICenterOnClick>();
                    ccc.OnClick();
                }
            }
        }
	}

    /// <summary>
    /// Callback to turn to next page.
    /// </summary>
    public void OnClickNextAct()
    {
        // The cycle covers the Count - 1 slots that SetOnlineAct created. With 5 activities,
        // ActIndex runs from 0 to 3 and wraps from 3 back to 0.
        int total = _actDatas.Count - 1;
        if (ActIndex < total - 1)
        {
            ActIndex++;
        }
        else
        {
            ActIndex = 0;
        }
        
        ActivityPrefab actItem = OnlineList.transform.GetChild(ActIndex).GetChild(0).GetComponent<ActivityPrefab>();
        UICenterOnClick cclick = OnlineList.transform.GetChild(ActIndex).GetChild(0).GetComponent<UICenterOnClick>();
        actItem.OnClickAct();
        cclick.OnClick();
    }

    /// <summary>
    /// Callback to turn to previous page.
    /// </summary>
    public void OnClicklastAct()
    {
        // Stepping back from 0 wraps to the last slot: with 5 activities it goes to 3.
        int total = _actDatas.Count - 1;
        if (ActIndex > 0)
        {
            ActIndex--;
        }
        else
        {
            ActIndex = total - 1;
        }
        ActivityPrefab actItem = OnlineList.transform.GetChild(ActIndex).GetChild(0).GetComponent<ActivityPrefab>();
        UICenterOnClick cclick = OnlineList.transform.GetChild(ActIndex).GetChild(0).GetComponent<UICenterOnClick>();
        actItem.OnClickAct();
        cclick.OnClick();
    }

    /// <summary>
    /// Show the reward items of the current activity.
    /// </summary>
    public void ShowItems()
    {
        // Reads the items of the activity selected on GUIManager.ActivityHallPanel. Slots past its
        // item count are cleared, and slots with index 6 or more are not touched.
        if (GUIManager.ActivityHallPanel.currAct != null)
        {
            for (int i = 0; i < gbisBagItem.Length; i++)
            {
                if (i < 6)
                {
                    if (i < GUIManager.ActivityHallPanel.currAct["itms"].Count)
                    {

                        Variant itm = GUIManager.ActivityHallPanel.currAct["itms"][i];
                        gbisBagItem[i].SetValue((int)itm["tpid"]);
                    }
                    else
                    {
                        gbisBagItem[i].SetValue(null);
                    }
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// Direct from activity panel to enter the script.
    /// </summary>
    #region enter script;
    public void gotoCampWar()
    {
        // changeCurLtpId only refines _curLtpId from the ids that EnterLVL stored. The entry call
        // below passes its own fixed level and NPC ids.
        changeCurLtpId();
        GUIManager.ScriptEnter.EnterScript(501, 201);
		GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }
    /// <summary>
    /// Get the camp office award.
    /// </summary>
    public void GetCampwarWard()
    {
        // Asks for the camp-war rank award and then, after DelayAction(5), asks for the rank info
        // again.
        uint ltpid = LoadConfigManager.clientGeneralConfig.GetCommonConf ("campid")._uint;
        GameDataManager.awardData.GetPvpRankAwd(ltpid);
        this.DelayAction(5, () =>
            {
                GameDataManager.awardData.GetPvpRankInfo(ltpid);
            });
    }
    public void gotoClanWar()
    {
        // Both config values are comma lists indexed by camp - 1, so camp 2 picks the second
        // entry.
        if ( cacheNPCid == 0xffffffff) {
            string npcstr = (string)LoadConfigManager.clientGeneralConfig.GetCommonConf("clanWarNPC");
            cacheNPCid = System.Convert.ToUInt32(npcstr.split(",")[PlayerManager.characterInfo.camp - 1]);
        }
        string ltpstr = (string)LoadConfigManager.clientGeneralConfig.GetCommonConf("clanWarid");
        uint ltpid = System.Convert.ToUInt32(ltpstr.split(",")[PlayerManager.characterInfo.camp - 1]);
        // A clan id of 0 or 0xffffffff means no clan, and then only a tip is shown.
        if (PlayerManager.characterInfo._clanid > 0 && PlayerManager.characterInfo._clanid != 0xffffffff)
        {

            GUIManager.ScriptEnter.EnterScript(ltpid, cacheNPCid);

            GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);

        }else
        {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark ("newpanel", "cannotJoinByClan"), 
                                                       PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0, false);
        }
    }
    /// <summary>
    /// Get the reward of the own clan of the clan office.
    /// </summary>
    public void getClanAwd()
    {
        // camp * 2 gives territory 2 for camp 1 and territory 4 for camp 2, the same ids that
        // OpenFaceUI picks.
        GameDataManager.levelData.get_clter_office_awd(PlayerManager.characterInfo.camp * 2);
		GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }
    /// <summary>
    /// Enters the world-level war level for the player's world level, at the NPC from WLWarNpc. A
    /// world level past the configured list gives level id 0.
    /// </summary>
    public void GotoBattle()
    {
        uint ltpid =  getCurWLWarLtpid((int)PlayerManager.characterInfo.worldlvl);
        uint npc_id = LoadConfigManager.clientGeneralConfig.GetCommonConf("WLWarNpc")._uint;
        GUIManager.ScriptEnter.EnterScript(ltpid, npc_id);
    }

    /// <summary>
    /// Updates the award marker only while the clan-war page is active.
    /// </summary>
    public void GetAwdRes()
    {
        if (_School.activeSelf)
            setAwdState();
    }
    private void setAwdState()
    {
        int state = -1;
        int clanc = -1;
        uint cid = PlayerManager.characterInfo.cid;
        uint camp = PlayerManager.characterInfo.camp;
        
        // Office award info for this camp's territory and this player. Without it, state stays -1.
        msg_clanter_office_awd o_awd = GameDataManager.levelData.get_clanter_office_info(camp * 2, (int)cid);

        if(o_awd != null)   
        {
            state = (int)o_awd.state;
            clanc = (int)o_awd.clanc;
        }
        // The not-fetched marker is hidden only for state 0. Any other state, including missing
        // info, shows it.
        if (state == 0 )
        {
            notGetClanAwd.SetActive(false);
        }
        else
        {
            notGetClanAwd.SetActive(true);
        }
    }
    #endregion
    #region helpers;
    /// <summary>
    /// to enter the ltp form npcid.
    /// </summary>
    /// <param name="npcid"></param>
    protected void _gotoNpc(uint npcid)
    {
        // Travels to a point two units past the NPC on x and y, with the map and NPC as target.
        // Nothing happens for an NPC that is not in config.
        NpcsInfo npc = LoadConfigManager.svrMapConfig.get_npc_info(npcid);
        uint map_id = LoadConfigManager.svrMapConfig.get_npc_map_id(npcid);
        if (npc != null)
        {
            Variant target = new Variant();
            target["map"] = (Variant)map_id;
            target["npc"] = (Variant)npcid;

            UIUtility.TrantoNPC(npcid, (uint)(npc.npc_x + 2), (uint)(npc.npc_y + 2), true, target);
        }
    }

	public void EnterLVL()
	{
		_curLtpId = _curNpcId = 0;
		// changeCurLtpId may then replace the activity id with a level reached through the NPC's
		// entry list.
		_curNpcId =  this.currAct["npcid"]._uint32;
		_curLtpId = this.currAct["id"]._uint32;
		changeCurLtpId();
		// Levels 502 and 512 need a clan. A clan id of 0 or 0xffffffff stops here with a tip.
		if (_curLtpId == 502 || _curLtpId == 512){
			if (PlayerManager.characterInfo._clanid <= 0 || PlayerManager.characterInfo._clanid == 0xffffffff)
			{
				UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark ("newpanel", "cannotJoinByClan"), 
				                                            PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0, false);
				return;
			}
		}

		if (currAct != null) {
			if(currAct.ContainsKey("level"))
			{
                // The first two characters of the level text are read as the required level, so a
                // text starting with 40 requires level 40.
                int lvl = System.Convert.ToInt32(this.currAct["level"]._str.Substring (0, 2));
				if((int)(PlayerManager.characterInfo.level) >= lvl)
				{
					GUIManager.ScriptEnter.EnterScript(_curLtpId, _curNpcId);

					GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
				}else
				{
					string sMsg = SystemManager.database.GetLanguagePark ("scriptenter", "needEnterLevel");
					sMsg = DebugTrace.Printf (sMsg, new string[]{ lvl.ToString() });
					
					UIToolTipManager.Instance.ShowPopTipMessage(sMsg, PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0, false);
				}
			}
		}
	}
	/// <summary>
	/// Chooses, among the NPC's lentry levels with ids from 101 to 1999, one that the player may
	/// enter. A level with worldlvl must match the player's world level. A level without it must
	/// have no attchk in its first difficulty, or must pass that check. Later entries overwrite
	/// earlier ones, so the last match wins, and with no match _curLtpId is left unchanged.
	/// </summary>
	public void changeCurLtpId()
	{
		if (_curNpcId == 0 || _curLtpId == 0)
			return;

		Variant npcinfo = LoadConfigManager.svrNpcConfig.get_npc_data(_curNpcId);
		if (npcinfo.ContainsKey ("lentry")) {

			List < Variant > entry_arr = npcinfo ["lentry"]._arr;
			Variant info;
			for (int i = 0; i < entry_arr.Count; i ++) {
                uint ltpid = entry_arr [i]._uint;
				info = LoadConfigManager.svrLevelConfig.get_level_data (ltpid);
				if (info.ContainsKey ("worldlvl")) {
					if (info ["worldlvl"]._uint == PlayerManager.characterInfo.worldlvl && ltpid > 100 && ltpid < 2000) {
						_curLtpId = ltpid;
					}
				}else
				{
					bool has_lvlchk = info["diff_lvl"]._arr[0].ContainsKey("attchk");
					bool lvlchk_pass	=	false;
					if (has_lvlchk)
					{
						lvlchk_pass = PlayerManager.chks.attchk(PlayerManager.characterInfo
						                                        , info["diff_lvl"]._arr[0]["attchk"]._arr [0]);
					}
					if (!has_lvlchk || lvlchk_pass)
					{

						if (ltpid > 100 && ltpid < 2000) {
							_curLtpId = ltpid;
						}
					}
				}

			}

		}

	}

    #endregion

    #region panel reflush;
    /// <summary>
    /// Page 2 requests clan-war data, 3 camp-war data, 4 world-level war data and 5 ladder data.
    /// Page 1 is filled by refreshDayList instead.
    /// </summary>
    private void refreshPageData(int idx)
    {
        if (idx == 2)
        {
            OpenFaceUI();
        }
        else if (idx == 3)
        {
            _setCampWarInfo();
        }
        else if (idx == 4)
        {
            _setWLWarInfo();
        }
		else if(idx == 5)
		{
			ShowInfoText();
        }
    }
    private void reflushActsPage()
    {
        refreshDayList();
    }
    #endregion
    #region pannel openFaceUI
    public void OpenFaceUI()
    {
        if (_clanWarConf == null) _clanWarConf = LoadConfigManager.clientGeneralConfig.GetClanWarConf();
        uint camp = PlayerManager.characterInfo.camp ;
        // Camp 2 reads territory 4, and any other camp reads territory 2.
        uint ltpid = 2;
        if(camp==2)
        {
            ltpid = 4;
        }
        this._tercon = LoadConfigManager.svrLevelConfig.get_clan_territory(ltpid);

        // Asks the server for this territory's info. If GetClanTerrInfo already holds a reply,
        // that reply is shown at once below.
        c2s_clanter req = new c2s_clanter();
        req.tp = 1;
        req.clteid = _tercon["id"]._uint;
        NetworkManager.ClientHandle.Send(req);

        if (_tercon != null)
        {
            s2c_clanter_res res = GameDataManager.levelData.GetClanTerrInfo(_tercon["id"]._uint32, null);
            if (res != null)
            {
                GameDataManager.levelData.update_clanter_office_info(res, true);
                UpdateCltWarInfo(res);
            }
        }
    }

    /// <summary>
    /// refresh the clan war panel. If the activity panel is opend, then refresh it.
    /// Called in handle.c2s_clanter_res
    /// </summary>
    /// <param name="data"></param>
    public void UpdateCltWarInfo(s2c_clanter_res data)
    {
        // Nothing is updated while the pad is hidden.
        if (IsShow() == false)
            return;

        string time_txt = string.Empty;


        if (_tercon != null)
        {
            LevelData levelData = GameDataManager.levelData;
            long ctmsec = NetSocket.Connection.cur_server_tm;
            long firstracttmt = GameDataManager.activityData.firstracttmt;
            long combracttm = GameDataManager.activityData.combracttm;

            long ntm = ConfigUtility.next_start_tm (ctmsec, _tercon["warlvl"]["tmchk"]._arr, firstracttmt, combracttm);
            if(ntm <= 0){
                time_txt = SystemManager.database.GetLanguagePark("city_war", "is_war");
            }
            int id = _tercon["id"]._int;

            DateTime cdtm = APP.Instance.timer.ConvertIntDateTime(ctmsec / 1000);
            DateTime ttmt = APP.Instance.timer.ConvertIntDateTime(ntm);


            next_city_war = SystemManager.database.GetLanguagePark("city_war", "next_city_war");
            next_city_war = DebugTrace.Printf(next_city_war, ttmt.Month.ToString(), ttmt.Day.ToString(), get_time_txt(ttmt.Hour), get_time_txt(ttmt.Minute));
            //to occupy some of the clanter office.
            if (levelData.IsCltNotOwn((uint)id))
            {
                // For a territory nobody owns, the text is the next war time, or the war-running
                // text while ntm is 0 or less.
                if(ntm>0)
                    time_txt = next_city_war;
                else
                {
                    time_txt = SystemManager.database.GetLanguagePark("city_war", "is_war");
                }
            }
            else
            {
                if (ntm > 0)
                {
                    Variant warlvl = _tercon["warlvl"]["tmchk"][0];
                    // For an owned territory, the time of day in minutes is compared with the
                    // first war window. With a window of 20:00 to 21:00, 19:00 (1140) shows the
                    // next war time, 21:00 (1260) or later shows no_citywar, and 20:30 (1230)
                    // leaves the text empty.
                    if (cdtm.Hour * 60 + cdtm.Minute < (int)warlvl["dtb"]["h"] * 60 + (int)warlvl["dtb"]["min"])
                    {
                        time_txt = next_city_war;
                    }
                    else if (cdtm.Hour * 60 + cdtm.Minute >= (int)warlvl["dte"]["h"] * 60 + (int)warlvl["dte"]["min"])
                    {
                        time_txt = SystemManager.database.GetLanguagePark("city_war", "no_citywar");
                    }
                }
                
                // clanNum keeps its previous text when the win count is 0.
                if (data.cltwar_wincnt > 0)
                {
                    clanNum.text = data.cltwar_wincnt.ToString();
                }
                
                if (data.show_ply_list.Count>0)
                {
                    _setOwnClansInfo(data.show_ply_list);
                    
                }
                
                // The owner clan name arrives later, through getInfo.
                uint clanid = GameDataManager.levelData.GetClteOwnerClanId(_tercon["id"]._uint32);
                GameDataManager.clanData.get_claninfo_by_clanid(clanid, getInfo);
            }
            SetSchoolTime(time_txt);
        }
    }

    /// <summary>
    /// Puts the owner clan name from the clan lookup into clanowner.
    /// </summary>
    private void getInfo(uint clanid, clan_base_info info)
    {
        clanowner.text = info.clname;
    }

	protected void _setOwnClansInfo(List<msg_clanter_show_ply> arr = null)
	{
		_getNum = 0; _askNum = 0;
        uint camp = PlayerManager.characterInfo.camp;
        if (arr != null)
        {
            // A copy, so that matched players can be removed without changing the caller's list.
            List < msg_clanter_show_ply > arr_clone = new List < msg_clanter_show_ply > ();
            arr.ForEach(delegate(msg_clanter_show_ply i){
                arr_clone.Add(i);
            });

            int min = 0; int max = 0;
            // Camp 1 reads clan-war config rows 0 to 5 and camp 2 reads rows 6 to 11. Any other
            // camp reads none.
            if (camp == 1)
            {
                min = 0;
                max = 6;
            }
            if (camp == 2)
            {
                min = 6;
                max = 12;
            }

            for (int n = min; n < max; n++)
            {
                // idx maps the row to template slot 0 to 5, and the row's idx field must read
                // slot+1 and camp. For camp 2, row 8 gives slot 2 and expects 3_2.
                long idx = n - (camp - 1) * 6;
                if (_clanWarConf._arr[n].ContainsKey("idx") && 
                    _clanWarConf._arr[n]["idx"]._str == ((idx + 1)+"_"+camp) )
                {
                    // list_clan_rank must already hold six templates. InitClanWar runs before
                    // refreshPageData for this reason.
                    template_act_rank rank_temp = list_clan_rank[(int)idx];
                    Variant item = _clanWarConf._arr[n];
                    for (int i = 0; i < arr_clone.Count; i++)
                    {
                        // The first player with the row's clanc fills this slot and is removed, so
                        // a player fills at most one slot. The head arrives later through
                        // UpdateDataHead.
                        if (item["clanc"]._int32 == arr_clone[i].clanc)
                        {
                            rank_temp.UpdateData(arr_clone[i]);
                            RemotePlayerManager.Instance.GetPlayerInfoByCid(arr_clone[i].cid
                                , rank_temp.UpdateDataHead, 1);
                            arr_clone.RemoveRange(i, 1);
                            break;
                        }
                    }
                }
            }

        }	
    }
    #endregion
    #region entertainment


    /// <summary>
    /// Shows the world-level war page: the placeholder model on the first call, a worship request,
    /// and the next start text for the level that matches the player's world level.
    /// </summary>
    public void _setWLWarInfo()
    {
        initWLModel();
        uint curLtpid = getCurWLWarLtpid((int)PlayerManager.characterInfo.worldlvl);
        GameDataManager.levelData.GetWorship();//请求周围膜拜人数消息
        SetWLActstm(getActStarTm(curLtpid));


    }

    protected uint getCurWLWarLtpid(int worldlvl)
    {
        // The list is parsed once and shared with isWLWar. With three entries, world level 2 gives
        // the third id, and world level 3 or more gives 0.
        if (ltpids == null)
        {
            ltpids = new List<uint>();
            string ltpidstr = LoadConfigManager.clientGeneralConfig.GetCommonConf("WLWarLvl")._str;
            string[] ltpidarry = ltpidstr.split(",");
            for (int i = 0; i < ltpidarry.Length; i++)
            {
                ltpids.Add(ltpidarry[i].ToUint());
            }
        }
        if (ltpids.Count > worldlvl)
        {
            return ltpids[worldlvl];
        }

        return 0;
    }

    protected bool isWLWar(uint ltpid)
    {
        if (ltpids == null)
        {
            ltpids = new List<uint>();
            string ltpidstr = LoadConfigManager.clientGeneralConfig.GetCommonConf("WLWarLvl")._str;
            string[] ltpidarry = ltpidstr.split(",");
            for (int i = 0; i < ltpidarry.Length; i++)
            {
                ltpids.Add(ltpidarry[i].ToUint());
            }
        }
        bool isWar=false;
        // True when any configured level id equals ltpid.
        for (int i = 0; i < ltpids.Count; i++)
        {
            if (ltpid == ltpids[i])
            {
                isWar = true;
            }
        }
        return isWar;
    }

    /// <summary>
    /// Builds the same time text as the camp-war page. It is empty when the level has no config. It
    /// is the running text when the level has no tmchk or next_start_tm is 0 or less. Otherwise it
    /// gives the month, day, hour and minute of the next start.
    /// </summary>
    protected string getActStarTm(uint ltpid)
    {
        Variant lconf = LoadConfigManager.svrLevelConfig.get_level_data(ltpid);
        if (lconf == null)
            return string.Empty;

      
        string time_txt;

        if (lconf.ContainsKey("tmchk"))
        {
            long ctmsec = NetSocket.Connection.cur_server_tm;
            long firstracttmt = GameDataManager.activityData.firstracttmt;
            long combracttm = GameDataManager.activityData.combracttm;
            long ntm = ConfigUtility.next_start_tm(ctmsec, lconf["tmchk"]._arr, firstracttmt, combracttm);

            DateTime ttmt = APP.Instance.timer.ConvertIntDateTime(ntm);


            if (ntm <= 0)
            {
                time_txt = SystemManager.database.GetLanguagePark("script_activity", "doing");
            }
            else
            {
                time_txt = SystemManager.database.GetLanguagePark("script_activity", "next_city_war");
                time_txt = DebugTrace.Printf(time_txt, ttmt.Month.ToString(), ttmt.Day.ToString(), get_time_txt(ttmt.Hour), get_time_txt(ttmt.Minute));
            }
        }
        else
        {
            time_txt = SystemManager.database.GetLanguagePark("script_activity", "doing");
        }

        return time_txt;
    }

    #region first level player

    /// <summary>
    /// Reply handler for UpDataWLFirst. It shows the player's name and model, then drops the
    /// pending callback entry.
    /// </summary>
    public void onGetWLPlayerInfoRes(uint cid, s2c_query_ply_info_res data)
    {
        NameLabel.text = data.name;

        AddModeToPanel(data);
        if (RemotePlayerManager.Instance.backActlist.ContainsKey(cid))
            RemotePlayerManager.Instance.backActlist.Remove(cid);
    }
    private bool isWxEqp(string id)
    {
        if (wuxunEquipIdText == null)
        {
            wuxunEquipIdText = (string)LoadConfigManager.clientGeneralConfig.GetCommonConf("wuxunequipid");
            wuxunEquipIds = wuxunEquipIdText.split(",");
        }
        // Matches the tpid text exactly against the comma list that is loaded once from
        // wuxunequipid.
        if (System.Array.IndexOf(wuxunEquipIds, id) >= 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Create the camp war panel.
    /// </summary>
    public void AddModeToPanel(s2c_query_ply_info_res data)
    {

        // The model is built after DelayAction(3). An active edu equipment or weapon replaces the
        // default look with its config tpid.
        this.DelayAction(3, () =>
                        {
                            uint weaponId = 0;
                            bool isWeapon = false;
                            uint eqpId = 0;
                            bool isEdu = false;
                            if(data.edu_equip != null && data.edu_equip.is_active)
                            {
                                eqpId = LoadConfigManager.clientGeneralConfig.GetEduTpid(data.edu_equip.id, data.edu_equip.line);
                                isEdu = true;
                            }
                            if (data.edu_weapon != null && data.edu_weapon.is_active)
                            {
                                weaponId = LoadConfigManager.clientGeneralConfig.GetEduTpid(data.edu_weapon.id, data.edu_weapon.line);
                                isWeapon = true;
                            }
                            modelParent.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);

                            modelParent.SpawnGuiCharModel(modelParent.transform, (int)data.carr, (int)data.sex,
                                                       (int)eqpId , (int)weaponId, 150f, isEdu, isWeapon, null,150, false, false);
                            // With at least 15 equipment entries, flvl values are gathered from
                            // the pieces other than tpid 44651 and the wuxun items. An effect is
                            // added when the first gathered value is above 6.
                            if (data.equip.Count >= 15)
                            {
                                List<uint> vec = new List<uint>();
                                for (int i = 0; i < data.equip.Count; i++)
                                {
                                    if(data.equip[i].tpid != 44651 && (!isWxEqp(data.equip[i].tpid.ToString())))
                                    {
                                        vec.Add(data.equip[i].flvl);
                                    }
                                }
                                if (vec[0] > 6)
                                {
                                    modelParent.AddWuxunEffectToModel((int)vec[0],(int)data.camp);
                                }
                            }

                        });



    }
    #endregion
    /// <summary>
    /// cid 0 means there is no player to query.
    /// </summary>
    public void UpDataWLFirst(uint cid)
    {
        if (cid != 0)
            RemotePlayerManager.Instance.GetPlayerInfoByCid(cid, onGetWLPlayerInfoRes, 1);
    }

    public void initWLModel()
    {
        if (firstWLModel)
        {
            // Runs once: a placeholder NPC model is spawned before any player reply arrives.
            modelParent.SpawnNuiModel(modelParent.transform, 7057, 300f, 0f, null, 0f, 0f, false, false);
            modelParent.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            modelParent.GetComponentInChildren<Transform>().localScale = new Vector3(150f, 150f, 150f);
            firstWLModel = false;
        }
    }

    #region rotate param
    private UIDragRotation _dragRotate = null;
    /// <summary>
    /// The rotation component is added to the model's first child on the first drag and reused for
    /// every later drag.
    /// </summary>
    private void OnDragObject(GameObject go, Vector2 deltaPos)
    {
        if (_dragRotate == null)
        {
            _dragRotate = modelParent.transform.GetChild(0).gameObject.AddComponent<UIDragRotation>();
        }

        if (_dragRotate != null)
        {
            _dragRotate.OnDragObject(deltaPos);
        }

    }
    /// <summary>
    /// Routes drag events on modelParent to OnDragObject from startup.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(modelParent.gameObject).onDrag += OnDragObject;
    }
    #endregion
    #endregion
    #region PVP challenge
    /// <summary>
    /// The cached opponent list is replaced only when none exists or _isChallenged is set.
    /// Otherwise the incoming data is ignored and the cached list is drawn again.
    /// </summary>
    public void FreshData(s2c_olarena_ladder data)
    {
        if (_challengerPlayerData == null || _isChallenged)
        {
            _challengerPlayerData = data;
            _isChallenged = false;
        }
        SetPlayersInfo(_challengerPlayerData);
    }

    public void SetPlayersInfo(s2c_olarena_ladder challengeplyInfo)
    {
        List<ChallengeData> plyArray = new List<ChallengeData>();
        _PlyPMArray = new List<ChallengeData>();
        if (challengeplyInfo.challenge != null)
        {
            for (int i = 0; i < challengeplyInfo.challenge.Count; i++)
            {
                ChallengeData cdata = new ChallengeData(challengeplyInfo.challenge[i]);
                plyArray.Add(cdata);
            }
        }
        // An empty challenge list leaves _PlyPMArray as a new empty list and does not touch the
        // models.
        if (plyArray == null || plyArray.Count == 0)
            return;

        _PlyPMArray = plyArray;
        for (int i = 0; i < _PlyPMArray.Count; i++)
        {
            // Monster opponents have their id replaced by the monster config's mid before display.
            if (_PlyPMArray[i].ismon)
            {
                Variant mon = LoadConfigManager.svrMonsterConfig.get_monster_data(_PlyPMArray[i].id);
                if (mon != null)
                {
                    _PlyPMArray[i].id = (uint)mon["mid"];
                }
            }
        }
        SetPlyModeChallengeTileInfo();
    }

    private void SetPlyModeChallengeTileInfo()
    {
        for (int i = 0; i < modelPvp.Length; i++)
        {
            // Panels take opponents in reverse order: with three panels, panel 0 shows entry 2 and
            // panel 2 shows entry 0. There must be at least as many entries as panels.
            modelPvp[i].SetValue(_PlyPMArray[modelPvp.Length - 1 - i]);
            // The click handler is set only once per panel.
            if (modelPvp[i].ActionOnClick == null)
            {
                modelPvp[i].ActionOnClick = OnClickMode;
            }
            modelPvp[i].SetShowAtk(false);
        }
    }

    /// <summary>
    /// Highlights the clicked opponent. The others are grayed and hide their attack marker.
    /// </summary>
    public void OnClickMode(ModePanel go)
    {
        for (int i = 0; i < modelPvp.Length; i++)
        {
            if (modelPvp[i] != go)
            {
                modelPvp[i].SetShowAtk(false);
                modelPvp[i].SetModeGray(true);
            }
        }
        go.SetModeGray(false);
        go.SetShowAtk(true);
    }

    public void ShowInfoText()
    {
        // The opponent list is requested only when none is cached or after a challenge. The self
        // info is requested on every call.
        if (_challengerPlayerData == null || _isChallenged)
        {
            GameDataManager.activityData.GetChallengePlayerInfo();
        }
        else
        {
            SetPlayersInfo(_challengerPlayerData);
        }
        GameDataManager.activityData.GetSelfChallengeInfoMsg();
    }

    public void SetSelfInfo(s2c_olarena_ladder data)
    {
        // A reply to a cooldown clear only updates cd and the lock and shows the clear tip with
        // the price. The rest of the panel is left as it is.
        if (isClearingCd)
        {
            cd = data.cd;
            cd_lock = (bool)data.cd_lock;
            isClearingCd = false;
            string msg = DebugTrace.Printf(SystemManager.database.GetLanguagePark("newpanel", "clearCd"), new string[] { CostYbForClear.ToString() });
            UIToolTipManager.Instance.ShowPopTipMessage(msg, PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0, false);
        }
        else
        {
            // When cawdcnt is -9999999, the count is taken from the last known count minus one,
            // and not below 0. A last count of 3 gives 2. On a first reply the last count is
            // -9999999 itself, which gives 0.
            int lastCnt = _selfChallengeInfo != null ? _selfChallengeInfo.cawdcnt : data.cawdcnt;
            _selfChallengeInfo = data;
            if (data.cawdcnt == -9999999)
            {
                if (lastCnt > 0)
                    _selfChallengeInfo.cawdcnt = lastCnt - 1;
                else
                    _selfChallengeInfo.cawdcnt = 0;
            }
            cd = data.cd;
            // A null cd_lock keeps the previous lock state.
            if (data.cd_lock != null)
                cd_lock = (bool)data.cd_lock;
            myselfdata();
        }
    }

    protected void myselfdata()
    {
        // Reads the daily buy limit, the daily challenge count and the price of one purchase from
        // the server general config.
        _firstGetBuyTimes = (int)LoadConfigManager.svrGeneralConfig.get_game_general_object("today_ladder_buy_cnt");
        _LimitTimes = (int)LoadConfigManager.svrGeneralConfig.get_game_general_object("olarena_day_plunder_cnt");
        _CostYb = (int)LoadConfigManager.svrGeneralConfig.get_game_general_object("olarena_buy_cnt_cost_yb");
        SetGetAwardsButton(_selfChallengeInfo);
        if (_selfChallengeInfo != null)
        {
            SetChallengeTimes(_selfChallengeInfo.cawdcnt, _selfChallengeInfo.buycnt);
        }
        if (_selfChallengeInfo.self != null)
        {
            Variant awd = LoadConfigManager.svrGeneralConfig.GetCurRank_awd(_selfChallengeInfo.self.rank);
            if (awd != null)
            {
                // Rank award items: the first name goes to the wuxun label and the second to the
                // jingyan label. Each item also gets 'name xcount' in pvpWward, which needs one
                // label per item.
                for (int i = 0; i < awd["itm"].Length; i++)
                {
                    if (i == 0)
                    {
                        wuxuninfolable.text = SystemManager.database.GetLanguagePark("itemname", (string)awd["itm"][i]["id"]);
                    }
                    if (i == 1)
                    {
                        jingyaninfolable.text = SystemManager.database.GetLanguagePark("itemname", (string)awd["itm"][i]["id"]);
                    }
                    pvpWward[i].text = SystemManager.database.GetLanguagePark("itemname", (string)awd["itm"][i]["id"]) + " x" + (string)awd["itm"][i]["cnt"];
                }
            }
            // No items shows the no-award marker, one item shows only the first award, and two or
            // more show both.
            if (awd == null || awd["itm"].Length == 0)
            {
                pvpWward[0].text = string.Empty;
                pvpWward[1].text = string.Empty;
                pvpAward1.SetActive(false);
                pvpWward2.SetActive(false);
                pvpNoAward.SetActive(true);
            }
            else if (awd != null && awd["itm"].Length < 2)
            {
                pvpAward1.SetActive(true);
                pvpWward2.SetActive(false);
                pvpWward[1].text = string.Empty;
                pvpNoAward.SetActive(false);
            }
            else if (awd != null && awd["itm"].Length >= 2)
            {
                pvpWward2.SetActive(true);
                pvpAward1.SetActive(true);
                pvpNoAward.SetActive(false);
            }
            // The rank from the server is zero-based, so rank 0 is shown as 1.
            pvpRank.text = (_selfChallengeInfo.self.rank + 1).ToString();
            myNowRank = (int)_selfChallengeInfo.self.rank + 1;
        }
        else
        {
            pvpWward[0].text = string.Empty;
            pvpWward[1].text = string.Empty;
            pvpAward1.SetActive(false);
            pvpWward2.SetActive(false);
            pvpNoAward.SetActive(true);
            pvpRank.text = SystemManager.database.GetLanguagePark("tranlive", "none");
            myNowRank = -1;
        }
        string combpt = PlayerManager.characterInfo.combpt.ToString();
        string combTxt = string.Empty;
        // Each digit of the combat points is wrapped in [h] tags: 305 becomes [h3][h0][h5].
        for (int i = 0; i < combpt.Length; i++)
        {
            combTxt += string.Format("[h{0}]", combpt[i]);
        }
        pvpCom.text = combTxt;
    }

    /// <summary>
    /// Price for clearing the cooldown, in minutes, as last computed by timeProcess.
    /// </summary>
    public int GetCostYbForClear()
    {
        return CostYbForClear;
    }

    protected void timeProcess()
    {
        // Runs every fifth frame.
        if (Time.frameCount % 5 == 0)
        {
            long now_tm = NetSocket.Connection.cur_server_tm / 1000;
            long left_tm;
            left_tm = cd - now_tm;
            // Minutes left, rounded down. 150 seconds gives 2, and 59 seconds gives 0, which makes
            // OnClickClerTime refuse the clear.
            if (left_tm > 0)
                CostYbForClear = (int)left_tm / 60;
            else
                CostYbForClear = 0;

            if (left_tm > 0)
            {
                string str = UIUtility.get_time((uint)left_tm, true, true);
                ShowCdTime(str, cd_lock);
            }
            else
            {
                ShowCdTime("00:00:00", false);
            }
        }
    }

    /// <summary>
    /// A locked cooldown shows in red with the clear effect on, and any other shows in green with
    /// it off. The colors are NGUI color tags.
    /// </summary>
    public void ShowCdTime(string str, bool isLock)
    {
        string color;
        if (isLock)
        {
            if (!clerEff.activeSelf)
                clerEff.SetActive(true);
            color = "[ff0000]";
        }
        else
        {
            if (clerEff.activeSelf)
                clerEff.SetActive(false);
            color = "[00ff00]";
        }
        pvpTime.text = SystemManager.database.GetLanguagePark("newpanel", "challenge") + color + str;
    }

    public void OnClickAddCount()
    {
        // A purchase dialog opens only while today's purchases are below the limit and no
        // challenges are left. Otherwise a tip says why it does not.
        if (_buyCount < _firstGetBuyTimes)
        {
            if (curLeftPvpCount <= 0)
            {
                UIToolTipManager.Instance.ToolPvpBuyCountTip.SetMsg((uint)_CostYb, (uint)_firstGetBuyTimes, _buyCount);
                UIToolTipManager.Instance.ShowToolPvpBuyCountTip();
            }
            else
            {
                UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("newpanel", "hastimes"), PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0, false);
            }
        }
        else
        {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("newpanel", "buyMax"), PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0, false);
        }
    }

    public void OnClickClerTime()
    {
        // The clear dialog shows the current minute count as its price. With 0 minutes a failure
        // tip is shown instead.
        if (CostYbForClear > 0)
        {
            UIToolTipManager.Instance.ShowDialogTip(DebugTrace.Printf(SystemManager.database.GetLanguagePark("newpanel", "CloseAllCD"), new string[] { CostYbForClear.ToString() }),
                                                    _onClearTime, null, true, "確 定", "取 消");
        }
        else
        {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("newpanel", "CloseCdFail"), PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0, false);
        }
    }

    /// <summary>
    /// Marks the next self-info reply as the clear result before the request is sent.
    /// </summary>
    private void _onClearTime()
    {
        isClearingCd = true;
        GameDataManager.activityData.sendClearCdTimeMsg();
    }

    public void SetChallengeTimes(int cawdcnt, int buycont)
    {
        string color = "[00ff00]";
        // A count below 1 is shown as 0 in red, with the add-count effect on. With 2 left and a
        // limit of 5, the label reads [00ff00]2/5.
        if (cawdcnt < 1)
        {
            addCountEff.SetActive(true);
            color = "[ff0000]";
            cawdcnt = 0;
        }
        else
        {
            addCountEff.SetActive(false);
        }
        curLeftPvpCount = cawdcnt;
        _buyCount = buycont;
        pvpCount.text = color + cawdcnt + "/" + _LimitTimes;
        // The red points here and on the main GUI (id 12) show only when challenges are left and
        // the cooldown is not locked.
        RedPoint.SetActive(cawdcnt > 0 && !cd_lock);
        GUIManager.MainGUIPanel.RedBack(cawdcnt > 0 && !cd_lock, 12);
    }
    #endregion
    #region PVP log
    public void setlogInfo(List < msg_olarena_logs > logs)
    {
        // A null list redraws the last logs received.
        if (logs != null)
        {
            this.logArray = logs;
        }

        // Log rows are only ever added and never removed; rows past the logs are hidden. Logs fill
        // them in reverse order.
        if (logArray.Count - logPvps.Count > 0)
        {
            for (int n = logArray.Count - logPvps.Count, m = 0; m < n; m++)
            {
                this.logPvps.Add(this.CreateGuiLogItems());
            }
        }
        // With three logs and five rows, rows 3 and 4 are hidden, row 0 shows logArray[2] and row
        // 2 shows logArray[0].
        for (int i = 0; i < this.logPvps.Count; i++)
        {
            this.logPvps[i].gameObject.SetActive(i < this.logArray.Count);
            if (i < this.logArray.Count)
                this.logPvps[i].SetValue(this.logArray[this.logArray.Count - 1 - i]);
        }
        logGrid.repositionNow = true;
    }
    public void OnClickOpenLog()
    {
        this.OpenLog();
    }
    public void OnClickCloseLog()
    {
        this.CloseLog();
    }
    
    #endregion
    /// <summary>
    /// Open the log panel.
    /// </summary>
    #region pvplog
	public void OpenLog()
    {
        // Requests the log list and shows the panel at once. The rows are filled when setlogInfo
        // receives the list.
        GameDataManager.activityData.sendGetChallengeLogMsg();
        logPanle.SetActive(true);
    }
    public void CloseLog()
    {
        logPanle.SetActive(false);
    }
    
    public void OnClickRankList()
    {
        // needCallBack is set before this pad hides and the rank pad opens on its Pvp toggle.
        PadBase.needCallBack = true;
        GUIManager.ActivityHallPanel.ShowPad(false);
        GUIManager.PadRank.SetCurToggle("Pvp");
        GUIManager.PadRank.ShowPad(true);

    }

    void setRankAwdList()
    {
        // The full rank award table is built into rows only once. Later opens only update the
        // player's own rank part.
        if (rankAwd == null)
        {
            rankAwd = LoadConfigManager.svrGeneralConfig.GetCurRank_awd();
            rewardRows = new TemplateReward[rankAwd.Length];
            for (int num = 0; num < rankAwd.Length; num++)
            {
                rewardRows[num] = this.CreateGuiRewardItems();
                rewardRows[num].SetValue(rankAwd[num]);
            }
        }
        // The player's own award is looked up with the zero-based rank myNowRank - 1.
        Variant myAwd = LoadConfigManager.svrGeneralConfig.GetCurRank_awd ((uint)(myNowRank - 1));
        if (myNowRank > 0)
        {
            rewardRank.gameObject.SetActive(true);
            NOrewardRank.gameObject.SetActive(false);
            rewardRank.text = UIUtility.transToArtword(myNowRank.ToString(), "[h{0}]");
        }
        else
        {
            rewardRank.gameObject.SetActive(false);
            NOrewardRank.gameObject.SetActive(true);
            NOrewardRank.text = SystemManager.database.GetLanguagePark("script_activity", "not_yet");
        }
        // When the own award exists, the rank label is shown. Each item count is cnt times nobpt,
        // or cnt times the first expmin when only exp is set: cnt 2 with nobpt 500 shows 1000.
        if (myAwd != null)
        {

            rewardRank.gameObject.SetActive(true);
            NOrewardRank.gameObject.SetActive(false);
            for (int i = 0; i < myAwd["itm"].Length; i++)
            {
                MyRankReward[i].SetValue((int)myAwd["itm"][i]["id"]);
                Variant itemConf = LoadConfigManager.svrItemConfig.get_item_conf((uint)myAwd["itm"][i]["id"]);
                if (itemConf["conf"].ContainsKey("modatt"))
                {
                    Variant modatt = itemConf["conf"]["modatt"][0];
                    if (modatt.ContainsKey("nobpt"))
                    {
                        MyRankReward[i].SetItemNum((int)myAwd["itm"][i]["cnt"] * (int)modatt["nobpt"], 0);
                    }
                    else if (modatt.ContainsKey("exp"))
                    {
                        MyRankReward[i].SetItemNum((int)myAwd["itm"][i]["cnt"] * (int)modatt["exp"][0]["expmin"], 0);
                    }
                    
                }
            }
        }

    }

    /// <summary>
    /// Opens the daily reward panel and refreshes its contents.
    /// </summary>
    public void OnClickDayReward()
    {
        rewardPanle.SetActive(true);
        setRankAwdList();
    }
    public void CloseDayReward()
    {
        rewardPanle.SetActive(false);
    }

    public void GetDailyAwards()
    {
        GameDataManager.activityData.SendGetAwards();
    }


    /// <summary>
    /// 显示悟道物品的详细信息
    /// </summary>
    public void OnClickWuxunIcon(){
        // Toggles the wuxun detail and closes the experience detail, so the two are not left open
        // together.
        if (wuxunInfo != null)
        {
            wuxunInfo.SetActive(!wuxunInfo.activeSelf);
        }
        if (jyinfo.activeSelf)
        {
            jyinfo.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles the experience detail and closes the wuxun detail, so the two are not left open
    /// together.
    /// </summary>
    public void OnClickJingyanIcon()
    {
        if (jyinfo != null)
        {
            jyinfo.SetActive(!jyinfo.activeSelf);
        }
        if (wuxunInfo.activeSelf)
        {
            wuxunInfo.SetActive(false);
        }
    }
    #endregion
    #region new add 9,17
    public void SetGetAwardsButton(s2c_olarena_ladder data)
    {
        // A null field keeps the last known flag. The button is grayed once the award has been
        // fetched.
        if (data.awdfetched != null)
            this.awdfetched = (bool)data.awdfetched;

        this.rewardButton.SetGray(this.awdfetched);
    }
    #endregion
}
