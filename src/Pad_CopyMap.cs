/*
 * Runs a copy-map panel with four entries: a floor-by-floor tower page (the Nine toggle), a
 * single-player card page (Person), a team card page (Teamp), and a hand-off to another pad (group
 * 3). OnEnable hides entries the player's level has not reached, then everyRefresh sets card lock
 * states and calls SelectSet with Group to switch the matching toggle on. The two card pages share
 * fields. TorP picks the config set that GetSinglelvlInfos returns, _singleRadioIdx picks the
 * card, and _curltpid and _curlvl pick the level id and difficulty. _lvlData caches the server
 * level config, and the count, enter and sweep methods read it later. The second partial builds
 * the tower page from the lvlmis message and server replies, and the third computes red points and
 * runs the light animation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Cross;

public partial class Pad_CopyMap : PadBase
{

    public UITexture MainBG;
    public UIToggle Nine;
    public UIToggle Person;
    public UIButton Adventure;  //机缘区域
    public GameObject CopyMapPage;
    public GameObject NinePage;
    public NineContent _NineContent;
    public static int SelectIndex;
	public UICenterOnChild Child;
	
	
	/// <summary>
	/// Index of the card the player opened, 0 to 5, set by TextureClick or OnTextureClick.
	/// CheckCardCount uses it to index CopyMapData, and OnTeamBtnClick passes it to the team panel.
	/// </summary>
	private int CurrentType;

	/// <summary>
	/// Indexed by card type 0 to 5. everyRefresh reads needLevel[i] for each card, and needLevel
	/// has six slots, so this array must not hold more than six entries. The texture callbacks
	/// write Cards[0] to Cards[5], so it needs at least six.
	/// </summary>
	public CardContent[] Cards;
	public GameObject CardsGo;
	public int thisType;
	public GameObject CopyScrollObj;
	public GameObject ContentScrollObj;
	public GameObject maskbg;
	public GameObject CopyScrollObjBG;
	public UIGrid ContentGrid;
	public GameObject DownCotent;
	public UILabel DownDes;
	/// <summary>
	/// 增加道具按钮
	/// </summary>
	public GameObject AddItemBtn;
	/// <summary>
	/// 戒指的UIScrollView
	/// </summary>
	public UIScrollView ScrollViewIn;
	public UILabel BtnLabel;
	public UILabel BtnLablel1; //扫荡
	public GameObject DownSweepBtn;
	public UIButton ChallengeBtn;
	
	public GuiBagItem[] awardItems;
	public UIScrollView itemScroll;
	public GameObject AwardItemPanel;


	
	/// <summary>
	/// Index into the current config list of the card being shown. Values 0 and 1 take the
	/// ltpid-list path (selectSingleLvl, no sweep button). Values 2 and above take the
	/// per-difficulty path (selectArmorLvl), with the sweep panel and per-difficulty backgrounds.
	/// </summary>
	public int _singleRadioIdx = 0;
	protected Variant _singleLvlConf;
	/// <summary>
	/// True while the card chooser is showing. ClosePad closes the whole pad only in that state;
	/// TextureClick clears it and BackToFirstContent sets it again.
	/// </summary>
	private System.Boolean isFirst = true;
	public GameObject TempCard;
	/// <summary>
	/// Pool of card controllers made from TempCard. CheckCardCount grows it to the entry count and
	/// hides the extra ones instead of destroying them. _setBGTexture writes to slots 0 to 2 by
	/// difficulty.
	/// </summary>
	public System.Collections.Generic.List<TemCardCtr> CurrentCardList;
    public TitleShow _titleShow;

	#region 扫荡UI
	public GameObject SweepContent;
	public GameObject SweepBg;
	public UILabel SweepName;
	public GuiBagItem[] SweepAward;
	public UILabel SweepNeedItem;
	public UILabel SweepNeedMoney;
	public UILabel SweepFreeTimes;
	public UILabel SweepBuyTimes;
	public UILabel SweepCountLabel;
    public SweepPanel nineSweepPanel;
    public TowerReceiveAwd SweepAwd;
    public UITexture TowerBG;

	public UILabel SweepTimes;
	public UILabel SweepButton;

    /// <summary>
    /// Card index last passed to SetRadioState; SetUITexture reads it to choose which background to
    /// load.
    /// </summary>
    private int index = -1;
	/// <summary>
	/// Set from the cost entry's item tpid in RefreshSingleLvlInfo; onClickBuyItem buys this tpid.
	/// </summary>
	int ItemTpid; //需要的道具的id
	#endregion
	/// <summary>
	/// Star count passed to InitDownContent by the card that was clicked; SweepCopyMap opens the
	/// sweep panel only when it equals 3.
	/// </summary>
	private int starNum;


    public GameObject[] RedPoint;
    public GameObject SweepRed;

	//Centered灯光
    public UISpriteAnimation LightLeft;
    public UISpriteAnimation LightRight;
    /// <summary>
    /// Time.time of the last light start; Update compares it with a 1.5 second interval.
    /// </summary>
    private float CurrentTime = 0;

    public GameObject NoOpen;
    /// <summary>
    /// 组队开关
    /// </summary>
    public UIToggle teamToggle;
    /// <summary>
    /// Selects the config set. 0 is used for the single-player and tower tabs and 1 for the team
    /// tab. GetSinglelvlInfos, SetRadioState, SetUITexture, EnterCopyMap and teamOrPerson all
    /// branch on it, so it must be set before any of them run. OnEnable resets it to 0.
    /// </summary>
    private int TorP = 0;
    public UILabel teamLab;
    public UIButton addCountBtn;
    public UIButton teamBtn;
   
	/// <summary>
	/// Minimum level of each of the six cards, taken from the first attchk entry's min. It is
	/// filled only when the config has exactly six entries; otherwise it keeps earlier values
	/// (zeros on the first open). A value of -1 marks a card that is shown locked with an empty
	/// tip.
	/// </summary>
	private int[] needLevel = new int[6];
	private bool isFirstOpen = true;
	private List<int> ltpidsint;
	/// <summary>
	/// Currency type for paying extra entries. getLvlCntInfo resets it to 0 and sets it only when
	/// the difficulty has a cost_ch entry. The enter, sweep and team-create requests pass it on.
	/// </summary>
	private uint _curCostTp;
	/// <summary>
	/// Sent as the npc id on enter requests; the only assignment shown sets it to 0.
	/// </summary>
	private uint _npcid;
	private uint _dblvl;
	public int numErr;
	private uint SweepTpid;
	/// <summary>
	/// Per-entry state list (pass/open/lock, score, select) built by selectSingleLvl or
	/// selectArmorLvl. CheckCardCount merges entry m of it with CopyMapData[CurrentType][m] before
	/// each card is initialised.
	/// </summary>
	private Variant CopyCountArr;
	/// <summary>
	/// Card index stored by MoveScrollView and read when the delayed scroll runs.
	/// </summary>
	private int GoalIndex;
	/// <summary>
	/// One list per config entry, built by initTileLvl, holding the static reward and description
	/// data of each card tile.
	/// </summary>
	public Variant CopyMapData = new Variant();
	/// <summary>
	/// Server level config of the level being shown. setOpenState and RefreshSingleLvlInfo both
	/// overwrite it. getLvlCntInfo, EnterCopyMap, teamCreat and the sweep methods all read whatever
	/// was loaded last.
	/// </summary>
	private Variant _lvlData = new Variant();
	private bool _scriptDropFlush = true;
	/// <summary>
	/// Current difficulty as a 1-based lv key into _lvlData["diff_lvl"]. It is set by
	/// RefreshSingleLvlInfo, or by InitDownContent from the card text.
	/// </summary>
	private uint _curlvl = 1;
	/// <summary>
	/// Number of runs one sweep will do. singleCopyOpenCallBack first raises it to 1, then lowers
	/// it to free plus buy count. With no counts left it therefore ends at 0, which StartSweep
	/// rejects.
	/// </summary>
	protected int _singleSweepCnt = 1;
	protected int _curSSweepMaxCnt = 1;
	/// <summary>
	/// Highest chapter index the tower sweep list should cover; _refreshTowerPage sets it to the
	/// larger of the player's chapter and _maxPage.
	/// </summary>
	protected int _curChapterIdx = 4;

	/// <summary>
	/// Only the first show after the pad is created applies Group. Group 2 switches the single
	/// toggle on and group 4 the team toggle, turning the others off. Any other group, and every
	/// later show, leaves the toggles as they are.
	/// </summary>
	public override void ShowPad(bool isShow)
	{
		base.ShowPad(isShow);
		if (isFirstOpen)
		{
			isFirstOpen = false;
			switch (Group)
			{
				case 2:
					Person.Set(true);
					Nine.value = false;
					teamToggle.value = false;
					break;
				case 4:
					teamToggle.Set(true);
					Nine.value = false;
					Person.value = false;
					break;
			}
		}
	}

	/// <summary>
	/// Fills the fixed button and sweep labels from the language table and closes the sweep panel
	/// when its background is clicked.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		SweepButton.text = SystemManager.database.GetLanguagePark("scriptlevel","sweep");
		SweepTimes.text = SystemManager.database.GetLanguagePark("scriptlevel","sweepCount");
		BtnLabel.text = SystemManager.database.GetLanguagePark("scriptlevel","enterlvl");
		BtnLablel1.text = SystemManager.database.GetLanguagePark("scriptlevel","sweep");
		UIEventListener.Get(SweepBg).onClick = OnClickSweepBg;
	}
    /// <summary>
    /// 当点击扫荡界面以外，任一位置关闭扫荡界面。
    /// </summary>
    void OnClickSweepBg(GameObject go)
    {
        SweepContent.SetActive(false);
    }
	
    private int _curRadio = 0;
    protected int _curltpid;
    private bool firstCreate = true;
    private int _curTile;
    private bool _change = false;
    private Variant _levelList;
    private Variant  _clientConf;
  
    private bool _isFirst = false;
    public int Group;
    public int SmallGroup = 0;
    public bool Istrans = false;
    public UIGrid titleGrid;
	/// <summary>
	/// Reloads the config list for the current TorP into _singleLvlConf and returns it.
	/// </summary>
	protected Variant getsingleLvlConf()
	{
		_singleLvlConf = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(TorP);
		return _singleLvlConf;
	}
	/// <summary>
	/// Shows or hides each tab from open-system entries 7/1 to 7/4 against the player's level.
	/// Hidden entries for 7/3 also clear the red point on that button. If the tower tab is hidden
	/// while the single tab is open, Group is forced to 2, so the later SelectSet opens the single
	/// page instead of a hidden tab.
	/// </summary>
	private void CheckToggleShow()
	{
		OpenSystemPageData data = SystemManager.database.getOpenSystemPageDataById(7,1);
		if(PlayerManager.characterInfo.level < data.OpenLevel)
		{
			Nine.gameObject.SetActive(false);
		}
		else
		{
			Nine.gameObject.SetActive(true);
		}
		
		data = SystemManager.database.getOpenSystemPageDataById(7,2);
		if(PlayerManager.characterInfo.level < data.OpenLevel)
		{
			Person.gameObject.SetActive(false);
		}
		else
		{
			if(Nine.gameObject.activeSelf == false)
			{
				Group = 2;
			}
			Person.gameObject.SetActive(true);
		}
		
		data = SystemManager.database.getOpenSystemPageDataById(7,3);
		if(data != null)
		{
			if(PlayerManager.characterInfo.level < data.OpenLevel)
			{
				Adventure.gameObject.SetActive(false);
                SetJHQYRedPoint(false);
			}
			else
			{
				Adventure.gameObject.SetActive(true);
				GameDataManager.playerFunData.getRichman(1,1,false);
			}
		}

		data = SystemManager.database.getOpenSystemPageDataById(7,4);
		if(data != null)
		{
			if(PlayerManager.characterInfo.level < data.OpenLevel)
			{
				teamToggle.gameObject.SetActive(false);
			}
			else
			{
				teamToggle.gameObject.SetActive(true);
			}
		}
		titleGrid.enabled = true;
	}

    /// <summary>
    /// Order matters here: TorP is reset before CheckToggleShow and everyRefresh, because both read
    /// the single-player config and CheckToggleShow may rewrite Group, which everyRefresh passes to
    /// SelectSet. The background texture loads asynchronously and is applied only if it arrives
    /// non-null.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        LuaHelper.LoadTexture("uibg2",(Texture2D tex)=>
                {
                    if (tex != null)
                    {
                        MainBG.mainTexture = tex;
                    }
                });

		TorP = 0;
		CheckToggleShow();
		NoOpen.SetActive(false);
		everyRefresh();
    }

	/// <summary>
	/// 每次打开都做的刷新
	/// </summary>
	void everyRefresh()
	{
		// Reads each card's minimum level, then sets lock overlays and tip text on every card.
		// Cards 4 and 5 also need server days: with needLevel[4] at 45, a level-50 player on
		// server day 2 still sees card 4 locked, because fewer than 3 days have passed. Card 5
		// needs 8 days.
		_singleLvlConf = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(TorP);
		if (_singleLvlConf._arr.Count == 6)
		{
			for (int i = 0; i < _singleLvlConf._arr.Count; i++)
			{
				needLevel[i] = _singleLvlConf[i]["attchk"][0]["min"]._int;
			}
		}
		else
		{
			DebugTrace.Log("单人副本的数量：" + _singleLvlConf._arr.Count);
		}


		for (int i =0;i<Cards.Length;i++)
		{
			// A min level of -1 locks the card outright, with no requirement text.
			if (needLevel[i] == -1)
			{
				Cards[i].notOpen.SetActive(true);
				Cards[i].notOpenTip.SetActive(true);
				if (Cards[i].notOpenTip.activeSelf)
				{
					Cards[i].notOpenTip.GetComponent<UILabel>().text = string.Empty;
				}
			}
			else if (i == 4 || i == 5)
			{
				int serverDays = SystemManager.database.GetServerDays();
				// (i != 4 ? 8 : 3) gives 3 days for card 4 and 8 for card 5; the same value is
				// printed in the tip.
				Cards[i].notOpen.SetActive(PlayerManager.characterInfo.level < needLevel[i] || serverDays < (i != 4 ? 8 : 3));
				Cards[i].notOpenTip.SetActive(PlayerManager.characterInfo.level < needLevel[i] || serverDays < (i != 4 ? 8 : 3));
				if (Cards[i].notOpenTip.activeSelf)
				{
					Cards[i].notOpenTip.GetComponent<UILabel>().text
						= DebugTrace.Printf(SystemManager.database.GetLanguagePark("lan_panel", "copymap1"), needLevel[i].ToString(), (i != 4 ? 8 : 3).ToString());
				}
			}
			else
			{
				Cards[i].notOpen.SetActive(PlayerManager.characterInfo.level < needLevel[i]);
				Cards[i].notOpenTip.SetActive(PlayerManager.characterInfo.level < needLevel[i]);
				if (Cards[i].notOpenTip.activeSelf)
				{
					Cards[i].notOpenTip.GetComponent<UILabel>().text = DebugTrace.Printf(SystemManager.database.GetLanguagePark("lan_panel", "copymap2"), needLevel[i].ToString());
				}
			}
		}
		// Runs after the lock states are set, so a transfer open (Istrans) via OnTextureClick sees
		// the current cards.
		SelectSet(Group, SmallGroup, Istrans);

		LuaHelper.LoadTexture("tower_bg", _setTowerBg);
	}

    /** @brief 副本前往按钮上的红点函数 */
    public void SetJHQYRedPoint(bool isShow)
    {
        if (isShow)
        {
            OpenSystemPageData data = SystemManager.database.getOpenSystemPageDataById(7, 3);

            if (data != null)
            {
                if (PlayerManager.characterInfo.level >= data.OpenLevel)
                {
                    RedPoint[3].SetActive(isShow);
                }
            }
        }
        else
        {
            RedPoint[3].SetActive(isShow);
        }
        GUIManager.MainGUIPanel.RedBack(false, 6);

        for (int i = 0; i < RedPoint.Length; i++)
        {
            if (RedPoint[i].activeSelf)
            {
                GUIManager.MainGUIPanel.RedBack(true, 6);
            }
        }
    }


    /// <summary>
    /// 面板关闭是调用函数
    /// </summary>
    protected override void OnDisable()
    {
        // Recomputes the main panel's red dot from the current red points, then puts Group,
        // SmallGroup and Istrans back to their defaults, so the next open lands on the tower tab
        // unless a caller sets Group first. It also turns off all three toggles and unloads every
        // texture this pad may have loaded.
        base.OnDisable();

        GUIManager.MainGUIPanel.RedBack(false, 6);
        for (int i = 0; i < RedPoint.Length; i++)
        {
            if (RedPoint[i].activeSelf)
            {
                GUIManager.MainGUIPanel.RedBack(true, 6);
            }
        }

        Group = 1;
		SmallGroup = 0;
		Istrans = false;
		Nine.Set(false);
		LuaHelper.UnloadObject("uibg2", false);
		LuaHelper.UnloadObject("tower_bg", false);
		Person.Set(false);
		teamToggle.Set(false);
		LuaHelper.UnloadObject("copymap_jy", false);
		LuaHelper.UnloadObject("copymap_zb", false);
		LuaHelper.UnloadObject("copymap_zj", false);
		LuaHelper.UnloadObject("copymap_nj", false);
		LuaHelper.UnloadObject("copymap_xs", false);
		LuaHelper.UnloadObject("copymap_aq", false);

        LuaHelper.UnloadObject("copymap_zjpt", false);
        LuaHelper.UnloadObject("copymap_zjjy", false);
        LuaHelper.UnloadObject("copymap_zjem", false);
        LuaHelper.UnloadObject("copymap_njpt", false);
        LuaHelper.UnloadObject("copymap_njjy", false);
        LuaHelper.UnloadObject("copymap_njem", false);
        LuaHelper.UnloadObject("copymap_xspt", false);
        LuaHelper.UnloadObject("copymap_xsjy", false);
        LuaHelper.UnloadObject("copymap_xsem", false);
        LuaHelper.UnloadObject("copymap_aqpt", false);
        LuaHelper.UnloadObject("copymap_aqjy", false);
        LuaHelper.UnloadObject("copymap_aqem", false);

        LuaHelper.UnloadObject("fb_jymj", false);
        LuaHelper.UnloadObject("fb_bsmj", false);
        LuaHelper.UnloadObject("fb_zwkf", false);
    }
	/// <summary>
	/// Assigns the tower background when the async load returns a texture; a null result leaves the
	/// old one.
	/// </summary>
	private void _setTowerBg(Texture2D txt)
	{
		if (txt != null)
		{
			TowerBG.mainTexture = txt;
		}
	}

	/// <summary>
	/// Switches the toggle for the group and shows the team button only for group 4. Group 3 hands
	/// off to another pad and returns before any card opens. The card-open coroutine starts only
	/// while this object is active, because Unity cannot start coroutines on an inactive
	/// GameObject.
	/// </summary>
	protected void SelectSet(int group, int smallgroup = 0, bool IsTrans = false)
	{
		if (group == 1)
		{ 
			Nine.Set(true);
		}
		else if (group == 2)
		{
			Person.Set(true);
			teamBtn.gameObject.SetActive(false);
		}
		else if (group == 3)
		{
			OpenRichMan();
			return;
		}
		else if (group == 4)
		{
			teamToggle.Set(true);
			teamBtn.gameObject.SetActive(true);
		}
		if (this.gameObject.activeSelf)
		{
			StartCoroutine(OpenCopyType(smallgroup, IsTrans));
		}
	}
    /// <summary>
    /// Shows the tower page for group 1 and the card page for group 2; any other value hides both.
    /// </summary>
    protected void SelectPage(int group)
    {
        NinePage.SetActive(group == 1);
        CopyMapPage.SetActive(group == 2);
    }
    /// <summary>
    /// When IsTrans is set, waits one frame, then opens card smallgroup as if clicked; otherwise it
    /// does nothing.
    /// </summary>
    IEnumerator OpenCopyType(int smallgroup, bool IsTrans)
    {
		if (IsTrans)
		{
			yield return null;
			OnTextureClick(smallgroup);
		}
		
    }

    /// <summary>
    /// A negative subidx keeps the current _singleRadioIdx, and a negative idx is treated as 0 (the
    /// tower page).
    /// </summary>
    public void OpenUI(int idx = 0, int subidx = 0)
    {
        if (subidx >= 0)
        {
            _singleRadioIdx = subidx;
        }
        OpenMultiLevel(idx < 0 ? 0 : idx);
    }

    /// <summary>
    /// Builds _clientConf on the first call only, then always runs openCallBack.
    /// </summary>
    public void OpenMultiLevel(int data)
    {
        if (!_isFirst)
        {
            _isFirst = true;
            if (_clientConf == null)
            {
                getConf();
            }
        }
        openCallBack(data);
    }

    /// <summary>
    /// For every client multi-level group and each of its difficulties, takes the first server
    /// multi-level entry with the same room. If room info exists for that room, it adds cnt, bpt,
    /// room, image and difficulty data. The result is keyed by the group's id.
    /// </summary>
    public void getConf()
    {
        _clientConf = new Variant();

        List<Variant> arr = LoadConfigManager.svrLevelConfig.GetMultiLevel();
        Variant levelgrp = LoadConfigManager.clientGeneralConfig.GetMultilevel();
        Variant cnf_room = LoadConfigManager.svrGeneralConfig.GetRoomInfo();
        foreach (Variant level in levelgrp._dct)
        {
            Variant item = new Variant();
            foreach (Variant diff in level["level"]._dct)
            {

                foreach (Variant svr_level in arr)
                {
                    if (svr_level["room"] == diff["room"])
                    {
                        int room = (int)svr_level["room"];

                        if (cnf_room[room])
                        {
                            Variant t = APP.createGroup(
                               "cnt", cnf_room[room]["cnt"]
                                , "bpt", cnf_room[room]["bpt"]
                                , "room", (int)svr_level["room"]
                               , "img", diff["bg"]
                               , "diff_lvl", svr_level["diff_lvl"]);
                            item.pushBack(t);
                        }
                        // The search stops at the first room match even when no room info was
                        // found, so each difficulty adds at most one entry.
                        break;
                    }
                }

            }
            _clientConf[level["id"]] = item;
        }

    }

    /// <summary>
    /// Rebuilds the tile data before refreshing, because the refresh paths read CopyMapData through
    /// the cards.
    /// </summary>
    public void openCallBack(int data)
    {
		_curRadio = data;
		initTileLvl();
        refreshPageData(_curRadio);
    }

    /// <summary>
    /// Rebuilds CopyMapData from the config list for TorP. Types 0 and 1 hold a comma list of level
    /// ids, and each id becomes one entry built from its first difficulty. Other types hold one
    /// level id, and each of its difficulties becomes one entry. entryIdx counts the entries within
    /// one type.
    /// </summary>
    protected void initTileLvl()
    {
		CopyMapData = new Variant();
		_singleLvlConf = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(TorP);
		int entryIdx;
		for (int lvlType = 0; lvlType < _singleLvlConf.Length; lvlType++)//关卡显示的类型
		{
			Variant singleEntry = _singleLvlConf[lvlType];
			Variant lvldata;
			Variant entries = new Variant();
			entryIdx = 0;
			Variant ChkInfo;
			Variant AwardInfo;
			Variant ExpInfo;
			Variant ItemInfo;
			uint teamexp;
			// Level ids missing from the server config are skipped, so a type can end up with
			// fewer entries than ids in its list.
			if (lvlType < 2)
			{
				string[] ltpids = singleEntry["ltpid"]._str.split(",");

				foreach (string ltpidStr in ltpids)
				{
					lvldata = LoadConfigManager.svrLevelConfig.get_level_data(uint.Parse(ltpidStr));
					if (lvldata == null)
						continue;
					ChkInfo = lvldata["diff_lvl"]._arr[0];
					ItemInfo = LoadConfigManager.clientGeneralConfig.GetScriptItem((int)lvldata["tpid"], 1);
					AwardInfo = ChkInfo["score_awd_tm"][0];
					string chkStr = string.Empty;
					string levelsStr = string.Empty;
					string desc = string.Empty;
					string leve = string.Empty;
					// Team exp prefers the tExp of the client script item for difficulty 1;
					// otherwise it falls back to the exp of the first score award.
					if (ItemInfo != null && ItemInfo["awd"][0].ContainsKey("tExp"))
					{
						ExpInfo = ItemInfo["awd"][0];
						teamexp = (uint)ExpInfo["tExp"];
					}
					else
					{
						teamexp = (uint)AwardInfo["exp"];
					}
					Variant suipian = new Variant();
					if (AwardInfo.ContainsKey("itm"))
					{
						suipian = AwardInfo["itm"][0];
					}

					levelsStr = SystemManager.database.GetLanguagePark("singlelvl", "needlvl");
					if (lvlType == 0)
					{
						desc = SystemManager.database.GetLanguagePark("singlelvl", "explvldesc");
					}
					else
					{
						desc = SystemManager.database.GetLanguagePark("singlelvl", "eqplvldesc");
					}
                    
					Variant attchk = checks.ChkToObj(ChkInfo["attchk"][0]);
					// Career-level text is built only when the check has a carrlvl key and the
					// level id is listed in singleLvlChkCarrlvl. A showlvl entry replaces the min
					// and max that are displayed.
					if (attchk.ContainsKey("carrlvl") && isShowCarrLvlChk(uint.Parse(ltpidStr)))
					{
						
						chkStr = SystemManager.database.GetLanguagePark("singlelvl", "carrlvlchk");
						string theMin = SystemManager.database.GetLanguagePark("transfer", "carr_" + (string)ChkInfo["attchk"][0]["min"]);
						string theMax = SystemManager.database.GetLanguagePark("transfer", "carr_" + (string)ChkInfo["attchk"][0]["max"]);
						if (ChkInfo.ContainsKey("showlvl"))
						{
							theMin = SystemManager.database.GetLanguagePark("transfer", "carr_" + (string)ChkInfo["showlvl"][0]["min"]);
							theMax = SystemManager.database.GetLanguagePark("transfer", "carr_" + (string)ChkInfo["showlvl"][0]["max"]);			
						}
						levelsStr = DebugTrace.Printf(chkStr, theMin, theMax);

						chkStr = levelsStr;
					}
					// A level check replaces chkStr, so when both checks exist the level text wins
					// in desc. levelsStr is still formatted from showlvl when present, else from
					// attchk.
					if (attchk.ContainsKey("level"))
					{
						chkStr = SystemManager.database.GetLanguagePark("singlelvl", "levelchk");
						if (ChkInfo.ContainsKey("showlvl"))
						{
							chkStr = DebugTrace.Printf(chkStr, (string)ChkInfo["showlvl"][0]["min"], (string)ChkInfo["showlvl"][0]["max"]);
							levelsStr = DebugTrace.Printf(levelsStr, (string)ChkInfo["showlvl"][0]["min"], (string)ChkInfo["showlvl"][0]["max"]);
						}
						else
						{
							chkStr = DebugTrace.Printf(chkStr, (string)ChkInfo["attchk"][0]["min"], (string)ChkInfo["attchk"][0]["max"]);
							levelsStr = DebugTrace.Printf(levelsStr, (string)ChkInfo["attchk"][0]["min"], (string)ChkInfo["attchk"][0]["max"]);
						}
					}



					desc = chkStr + desc;


					entries.pushBack(APP.createGroup("idx", entryIdx,
						"state", "lock",
						"suipian", suipian,
						"exp", teamexp,
						"gold", AwardInfo["gld"],
						"desc", desc,
						"needlvl", levelsStr,
						"type", lvlType));
					++entryIdx;
				}
				CopyMapData.pushBack(entries);
			}
			else
			{
				// For a missing level config, no list is pushed for this type, so later types sit
				// one index lower in CopyMapData.
				lvldata = LoadConfigManager.svrLevelConfig.get_level_data((uint)singleEntry["ltpid"]);
				if (lvldata == null)
				{
					continue;
				}
				for (int i = 0; i < lvldata["diff_lvl"]._dct.Count; ++i)
				{
					Variant copy_entry = lvldata["diff_lvl"]._dct[i];
					Variant entry = copy_entry["score_awd_tm"][0];
					string desc = string.Empty;
					ItemInfo = LoadConfigManager.clientGeneralConfig.GetScriptItem((int)lvldata["tpid"], (int)copy_entry["lv"]);
					if (ItemInfo != null && ItemInfo["awd"][0].ContainsKey("tExp"))
					{

						ExpInfo = ItemInfo["awd"][0];

						teamexp = (uint)ExpInfo["tExp"];

					}
					else
					{
						teamexp = (uint)entry["exp"];

					}
					int upgraded = 0;
					int petexp = 0;
					int nobv = 0;
					if (entry.ContainsKey("itm")) { upgraded = (int)entry["itm"][0]["cnt"]; }//升级单个符文的产物数量；
					if (entry.ContainsKey("pet_breeder_pt")) { petexp = (int)entry["pet_breeder_pt"]; }//奖励育兽师经验
					if (entry.ContainsKey("nobpt")) { nobv = (int)entry["nobpt"]; }//贵族声望
					var arr = APP.createGroup("exp", entry["exp"], "gold", entry["gld"], "suipian", upgraded, "state", "lock", "idx", entryIdx, "chk", desc,
						"petexp", petexp,"nobv",nobv);
					// Type 5 entries carry an extra anqi key for the card to read.
					if (lvlType == 5)
					{
						arr["anqi"]="anqi";
					}
					entries.pushBack(arr);

					++entryIdx;
				}
				CopyMapData.pushBack(entries);
			}

		}
    }
    /// <summary>
    /// 当前ltpid在配置的列表中，才显示职业等级要求，否则不显示
    /// </summary>
    /// <param name="ltpid"></param>
    /// <returns></returns>
    public bool isShowCarrLvlChk(uint  ltpid)
    {
        if (ltpidsint == null)
        {
            ltpidsint = new List<int>();
            Variant arr = LoadConfigManager.clientGeneralConfig.GetCommonConf("singleLvlChkCarrlvl");
            string[] arr1 = arr._str.split(",");
            for (int i = 0; i < arr1.Length; ++i)
                ltpidsint.Add(arr1[i].ToInt());
        }

        for (int i = 0; i < ltpidsint.Count; ++i)
        {
            if (ltpidsint[i] == ltpid)
                return true;
        }
        return false;
    }
    /// <summary>
    /// 刷新界面数据
    /// </summary>
    /// <param name="idx"></param>
    public void refreshPageData(int idx)
    {
        // Does nothing while the pad is hidden. idx 0 refreshes the tower page; 1 and 4 refresh
        // the card info with no preset difficulty; every value then refreshes the open state. The
        // player's 3D display is set up only on the first refresh.
        if (!IsShow()) return;
        _curRadio = idx;
        RoleInfo role = PlayerManager.characterInfo;
		
        if (firstCreate)
        {
            _NineContent.SetPlayer3DShow();
            firstCreate = false;
        }

        if (idx == 0)
        {
			_refreshTowerPage();
        }
        else if (idx == 1)
        {
            RefreshSingleLvlInfo(0);
        }
        else if (idx == 4)
        {
            RefreshSingleLvlInfo(0);
        }

		setOpenState();
    }
	/// <summary>
	/// 开启副本前设置开启状态
	/// </summary>
	private void setOpenState()
	{
		// Visits each config entry whose attribute check or time check fails. Each one gets a
		// requirement text (optm shown as optm + 1, then the level min) and a count label.
		// Registration time is passed as 0. This overwrites _lvlData with the last failing entry's
		// level, so callers that need their own level must load it afterwards.
		_singleLvlConf = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(TorP);
		RoleInfo role = PlayerManager.characterInfo;
		int now_tm = (int)NetSocket.Connection.cur_server_tm;
		long firstrechargtm = GameDataManager.activityData.firstracttmt;
		long regtm = 0;
		for (int n = 0; n < _singleLvlConf.Length; ++n)
		{
			if (!PlayerManager.chks.attchk(role, _singleLvlConf[n]["attchk"]) || !checks.check_tm(now_tm, _singleLvlConf[n], firstrechargtm, regtm))
			{
                string optmStr = string.Empty;
                string levelStr;
                if (_singleLvlConf[n].ContainsKey("optm"))
                {
                    optmStr = SystemManager.database.GetLanguagePark("singlelvl", "optmstr");
                    optmStr = DebugTrace.Printf(optmStr, ((int)_singleLvlConf[n]["optm"] + 1).ToString());
                }
                if (_singleLvlConf[n]["attchk"]!=null && (string)_singleLvlConf[n]["attchk"][0]["name"] == "level")
                {
                    levelStr = SystemManager.database.GetLanguagePark("singlelvl", "levelstr");
                    optmStr += DebugTrace.Printf(levelStr, (string)_singleLvlConf[n]["attchk"][0]["min"]);
                }
                
                uint curLtpid = _singleLvlConf[n]["ltpid"]._uint;
                // A zero ltpid is taken to mean a comma list, resolved to the first level the
                // player qualifies for.
                if (curLtpid == 0)
                {
                    string[] ltpids = _singleLvlConf[n]["ltpid"]._str.split(",");
                    if (ltpids != null)
                    {
                        curLtpid = (uint)getCurLtpid(ltpids);
                    }
                }
                _lvlData = LoadConfigManager.svrLevelConfig.get_level_data(curLtpid);
                if (_lvlData != null)
                {
                    Variant lvlinfo = msgToVariant(GameDataManager.levelData.get_lvl_cnt(curLtpid));
                    Variant thediff = GetDiff(_lvlData, lvlinfo);
                    Variant lvlCntInfo = GameDataManager.playerEnterData.GetLevelCntInfo(curLtpid, thediff["lv"]._int);
                    // Red when free plus buy counts are both used up, green otherwise. The label
                    // shows the free count when above 0, else the buy count when above 0, else the
                    // free count (0). For example, free 0 and buy 2 gives green text with 2.
                    string colorCtr = (lvlCntInfo["free_cnt"]._int + lvlCntInfo["buy_cnt"]._int <= 0) ? "[ff0000]" : "[00ff00]";
                    if (lvlCntInfo["free_cnt"]._int > 0)
                    {
                        SetRadioState(n, false, colorCtr + SystemManager.database.GetLanguagePark("lan_panel", "copymap3") + lvlCntInfo["free_cnt"]._int, optmStr);
                    }
                    else if (lvlCntInfo["buy_cnt"]._int > 0)
                    {
                        SetRadioState(n, false, colorCtr + SystemManager.database.GetLanguagePark("lan_panel", "copymap4") + lvlCntInfo["buy_cnt"]._int, optmStr);
                    }
                    else
                    {
                        SetRadioState(n, false, colorCtr + SystemManager.database.GetLanguagePark("lan_panel", "copymap3") + lvlCntInfo["free_cnt"]._int, optmStr);
                    }
                }
                else
                {
                    SetRadioState(n, false, SystemManager.database.GetLanguagePark("lan_panel", "copymap3") + 0, optmStr);
                }
			}
		}
	}
    /// <summary>
    /// In team mode, an entry whose min level is -1 gets placeholder name and description texts;
    /// other entries get team label keys by index. Single mode uses per-index ui_text keys. Both
    /// store desc as the card's EnterLevel, remember the index and start its texture load. The
    /// texture load reads the index field, so it must be set first.
    /// </summary>
    private void SetRadioState(int idx,bool state,string leftCnt,string desc="")
    {
		if (TorP == 1)
		{
			_singleLvlConf = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(TorP);
			if (_singleLvlConf[idx]["attchk"][0]["min"]._int == -1)
			{
				Cards[idx].NameLabel.text = SystemManager.database.GetLanguagePark("lan_panel", "copymap5");
				Cards[idx].DesLabel.text = "[C7BA9C]" + SystemManager.database.GetLanguagePark("lan_panel", "copymap6") + "[-]";
			}
			else
			{
				Cards[idx].NameLabel.text = SystemManager.database.GetLanguagePark("teampCopy", "teamCopyLab_" + idx);
				Cards[idx].DesLabel.text = "[C7BA9C]" + SystemManager.database.GetLanguagePark("teampCopy", "teamCopyLabs_" + idx) + "[-]  " + leftCnt;
			}
			Cards[idx].isShowTips.SetActive(state);
			Cards[idx].EnterLevel = desc;
			index = idx;
			SetUITexture();
		}
		else
		{
			Cards[idx].NameLabel.text = SystemManager.database.GetLanguagePark("ui_text", "mdlg_teamName_txt_" + idx);
			Cards[idx].DesLabel.text = "[C7BA9C]" + SystemManager.database.GetLanguagePark("ui_text", "mdlg_teamlvl_txt_" + idx) + "[-]  " + leftCnt;
			Cards[idx].isShowTips.SetActive(state);
			Cards[idx].EnterLevel = desc;
			index = idx;
			SetUITexture();
		}
        
    }

   
	/// <summary>
	/// Starts an async load for the card in index. Team mode has three textures, with cards 2 to 5
	/// sharing one; single mode has one per card. The callbacks match on the texture name rather
	/// than the index, because index may have changed before the load finishes.
	/// </summary>
	public void SetUITexture()
    {
		if(TorP == 1)
		{
			switch (index)
			{
				case 0:
					LuaHelper.LoadTexture("fb_jymj", _setZDTexture);
					break;
				case 1:
					LuaHelper.LoadTexture("fb_bsmj", _setZDTexture);
					break;
				case 2:
					LuaHelper.LoadTexture("fb_zwkf", _setZDTexture);
					break;
				case 3:
					LuaHelper.LoadTexture("fb_zwkf", _setZDTexture);
					break;
				case 4:
					LuaHelper.LoadTexture("fb_zwkf", _setZDTexture);
					break;
				case 5:
					LuaHelper.LoadTexture("fb_zwkf", _setZDTexture);
					break;

				default:
					Debug.Log("idx:" + index);
					break;
			}
		}
		else
		{
			switch (index)
			{
				case 0:
					LuaHelper.LoadTexture("copymap_jy", _setBGTexture);
					break;
				case 1:
					LuaHelper.LoadTexture("copymap_zb", _setBGTexture);
					break;
				case 2:
					LuaHelper.LoadTexture("copymap_zj", _setBGTexture);
					break;
				case 3:
					LuaHelper.LoadTexture("copymap_nj", _setBGTexture);
					break;
				case 4:
					LuaHelper.LoadTexture("copymap_xs", _setBGTexture);
					break;
				case 5:
					LuaHelper.LoadTexture("copymap_aq", _setBGTexture);
					break;
				default:
					Debug.Log("idx:" + index);
					break;
			}
		}
     
    }

	/// <summary>
	/// Routes a team-mode texture to card slots by name; the shared one is written to cards 2 to 5.
	/// </summary>
	private void _setZDTexture(Texture2D txt)
	{
		if (txt != null)
		{
			switch (txt.name)
			{
				
				case "fb_jymj":
					Cards[0].Bgtex.mainTexture = txt;
					break;
				case "fb_bsmj":
					Cards[1].Bgtex.mainTexture = txt;
					break;
				case "fb_zwkf":
					Cards[2].Bgtex.mainTexture = txt;
					Cards[3].Bgtex.mainTexture = txt;
					Cards[4].Bgtex.mainTexture = txt;
					Cards[5].Bgtex.mainTexture = txt;
					break;
			}
		}

	}
	/// <summary>
	/// Routes single-mode textures to the top cards by name. The per-difficulty ones go to pooled
	/// card slots 0, 1 or 2 by their suffix, so those need CurrentCardList to hold at least three
	/// cards.
	/// </summary>
	private void _setBGTexture(Texture2D txt)
	{
		if (txt != null)
		{
			switch (txt.name)
			{
				case "copymap_jy":
					Cards[0].Bgtex.mainTexture = txt;
					break;
				case "copymap_zb":
					Cards[1].Bgtex.mainTexture = txt;
					break;
				case "copymap_zj":
					Cards[2].Bgtex.mainTexture = txt;
					break;
				case "copymap_nj":
					Cards[3].Bgtex.mainTexture = txt;
					break;
				case "copymap_xs":
					Cards[4].Bgtex.mainTexture = txt;
					break;
				case "copymap_aq":
					Cards[5].Bgtex.mainTexture = txt;
					break;

				//组队下的背景
                case "copymap_zjpt":
					CurrentCardList[0].BgTex.mainTexture = txt;
					break;
                case "copymap_zjjy":
					CurrentCardList[1].BgTex.mainTexture = txt;
					break;
				case "copymap_zjem":
					CurrentCardList[2].BgTex.mainTexture = txt;
					break;
                case "copymap_njpt":
					CurrentCardList[0].BgTex.mainTexture = txt;
					break;
                case "copymap_njjy":
					CurrentCardList[1].BgTex.mainTexture = txt;
					break;
                case "copymap_njem":
					CurrentCardList[2].BgTex.mainTexture = txt;
					break;
                case "copymap_xspt":
					CurrentCardList[0].BgTex.mainTexture = txt;
					break;
                case "copymap_xsjy":
					CurrentCardList[1].BgTex.mainTexture = txt;
					break;
                case "copymap_xsem":
					CurrentCardList[2].BgTex.mainTexture = txt;
					break;
                case "copymap_aqpt":
					CurrentCardList[0].BgTex.mainTexture = txt;
					break;
                case "copymap_aqjy":
					CurrentCardList[1].BgTex.mainTexture = txt;
					break;
                case "copymap_aqem":
					CurrentCardList[2].BgTex.mainTexture = txt;
					break;
                default:
                    Debug.Log("动态图片名字：" + txt.name);
                    break;
            }
		}
		else
		{
			Debug.Log("text:"+txt +"...index:"+index);
		}
	}

    /// <summary>
    /// Resolves the level and difficulty of the selected card, builds its state list and writes the
    /// count and cost text under the card. selectdif is honoured only for cards 2 and up and only
    /// when above 0. Otherwise _curlvl comes from GetDiff: the first unlocked difficulty above the
    /// finished one.
    /// </summary>
    public void RefreshSingleLvlInfo(uint selectdif = 0)
    {

		_singleLvlConf = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(TorP);
		var lvlinfo = _singleLvlConf[_singleRadioIdx];
		if (lvlinfo == null || !this.gameObject.activeSelf)
		{
			return;
		}
		// Runs before _lvlData is loaded below, because setOpenState overwrites _lvlData.
		setOpenState();
		_curltpid = (int)lvlinfo["ltpid"];
		string[] ltpids = null;

        if (lvlinfo["ltpid"]._str != string.Empty)
        {
            ltpids = lvlinfo["ltpid"]._str.split(",");
        }
		if (ltpids != null && ltpids.Length > 1)
		{
			_curltpid = getCurLtpid(ltpids);
		}
        
		_lvlData = LoadConfigManager.svrLevelConfig.get_level_data((uint)_curltpid);
        if (_lvlData == null)
        {
            return;
        }
        Variant lvlinfo1 = msgToVariant(GameDataManager.levelData.get_lvl_cnt((uint)_curltpid));
        Variant thediff = GetDiff(_lvlData, lvlinfo1);
        _curlvl = selectdif > 0 && _singleRadioIdx >= 2 ? selectdif : (uint)thediff["lv"];
		// Needs _curltpid, _curlvl and _lvlData to be set, as they are at this point.
		singleCopyOpenCallBack();
        
		if (_singleRadioIdx < 2)
		{
			selectSingleLvl(_singleRadioIdx, _curltpid);
		}
		else
		{
			selectArmorLvl(_singleRadioIdx, (int)_curlvl, (int)thediff["lv"]);
		}
		// diff_lvl is keyed by the 1-based lv; a missing difficulty stops the refresh before any
		// text is written.
		Variant ltpleveldata = _lvlData["diff_lvl"][(Variant)_curlvl];

        if (ltpleveldata == null)
        {
            return;
        }
		Variant currNode;
		string needLvl = string.Empty;


        // Builds the level requirement text from the first check named level, using the no-max
        // text when max is absent.
        if (ltpleveldata.ContainsKey("attchk"))
        {
            Variant chks = ltpleveldata["attchk"];
            Variant chk = null;
			foreach (Variant chk1 in chks._dct)
			{
				if ("level" == (string)chk1["name"])
				{
					chk = chk1;
					break;
				}
			}

            if (chk != null)
            {
				if (chk["max"] != null)
				{
					needLvl = SystemManager.database.GetLanguagePark("team_lvl", "need_lvl");
				}
				else
				{
					needLvl = SystemManager.database.GetLanguagePark("team_lvl", "need_lvl_nomax");
				}
				var mini = string.Empty;
				var maxValue = string.Empty ;
                if (chk.ContainsKey("min"))
                {
                    mini = (string)chk["min"];
                }
                if (chk.ContainsKey("max"))
                {
                    maxValue = (string)chk["max"];
                }

				needLvl = DebugTrace.Printf( needLvl, mini, maxValue);
				
            }
        }
        Variant cnflvl = GameDataManager.playerEnterData.GetLevelCntInfo((uint)_curltpid, (int)_curlvl);

		string lvlcntstr = SystemManager.database.GetLanguagePark("team_lvl", "last_cnt");//"剩余挑战次数：%s次/天"
		string lvlcntbuystr = SystemManager.database.GetLanguagePark("multiLvlInfo", "singCanbuycnt");// "可购买%s次";
		currNode = APP.createGroup(
		"needLvl", needLvl
		,"last_cnt", DebugTrace.Printf(lvlcntstr, (string)cnflvl["free_cnt"])
		,"curlvl", _curlvl
		,"last_buy_cnt", DebugTrace.Printf(lvlcntbuystr, (string)cnflvl["buy_cnt"]));
		// Shows the free count. When none are left, it is replaced by the buy count text in red.
		DownDes.text = DebugTrace.Printf(SystemManager.database.GetLanguagePark("scriptenter", "leftcnt"),currNode["last_cnt"]._str);
		string color = (int)cnflvl["free_cnt"] <= 0 ? "[ff0000]" : "[00ff00]";
		if (cnflvl["free_cnt"]._int > 0)
		{
			DownDes.text = DownDes.text;
		}
		else
		{
			DownDes.text = color + currNode["last_buy_cnt"]._str;
		}

		// Without a cost entry, the add-item button and sweep panel are hidden and no item line is
		// added.
		if (!ltpleveldata.ContainsKey("cost"))
		{
			AddItemBtn.SetActive(false);
			SweepClose();
			return;
		}
		for (int k = 0; k < ltpleveldata["cost"][0].StrKeys.Count; ++k)
		{
			string key = ltpleveldata["cost"][0].StrKeys[k];
			if (key == "expenditm")
			{
				int itmTpid = (int)ltpleveldata["cost"][0]["expenditm"][0]["tpid"];
				int needCnt = (int)ltpleveldata["cost"][0]["expenditm"][0]["cnt"];
				int itmcnt = (int)PlayerManager.bagPacks.pkg_get_item_count_bytpid((uint)itmTpid);
				string itmname = SystemManager.database.GetLanguagePark("itemname", (string)ltpleveldata["cost"][0]["expenditm"][0]["tpid"] + "");

				string lang;
				// The item name turns red when the bag holds fewer than one run needs. The name is
				// then prepended to the count text and ItemTpid is kept for the buy button.
				if (needCnt > itmcnt)
				{
					lang = SystemManager.database.GetLanguagePark("team_lvl", "needitem_red");
					itmname = SystemManager.database.GetLanguagePark("lan_panel", "copymap7") + ("[f90808]" + itmname) + ("[-]");
                }
                else
                {
					itmname = SystemManager.database.GetLanguagePark("lan_panel", "copymap7") + itmname;
					lang = SystemManager.database.GetLanguagePark("team_lvl", "needitem");
				}
				lang = DebugTrace.Printf(lang, (string)ltpleveldata["cost"][0]["expenditm"][0]["tpid"], itmname, (string)ltpleveldata["cost"][0]["expenditm"][0]["cnt"]);
				//得到翻译
				lang = LoadConfigManager.clientGeneralConfig.TransToSuperText(lang);
				DownDes.text = itmname + "[-]\n" + DownDes.text;
				ItemTpid = itmTpid;
				AddItemBtn.SetActive(true);
			}
		}
        SweepClose();
    }
	/// <summary>
	/// Recomputes the run counts of the current level and difficulty, clamps the sweep count into
	/// range and, for cards 2 and up, fills the sweep panel. It does nothing while getLvlCntInfo
	/// returns null.
	/// </summary>
	protected void singleCopyOpenCallBack()
	{


		Variant lvlCntInfo = getLvlCntInfo((uint)_curltpid);
		if (lvlCntInfo == null)
		{
			return;
		}
		msg_lvls_info lvlinfo = GameDataManager.levelData.get_lvl_cnt((uint)_curltpid);
		_curSSweepMaxCnt = (int)lvlCntInfo["buy_cnt"] + (int)lvlCntInfo["free_cnt"];

		Variant lvl_diff_items = GameDataManager.levelData.GetItems(_curltpid, (int)_curlvl);
		Variant curDiffLvl = _lvlData["diff_lvl"][(Variant)_curlvl];
		Variant score_awd_tm = curDiffLvl["score_awd_tm"];
		int _free_cnt = lvlCntInfo["free_cnt"]._int;
		int _buy_cnt = lvlCntInfo["buy_cnt"]._int;
		// The lower bound is applied before the upper one. With free 0 and buy 0 the count becomes
		// 1, then 0.
		if (_singleSweepCnt < 1)
		{
			_singleSweepCnt = 1;
		}
		if (_singleSweepCnt > _free_cnt + _buy_cnt)
		{
			_singleSweepCnt = _free_cnt + _buy_cnt;
		}
		string[] singleItems = _setSingleNeedItem(_lvlData, _curlvl);
		
		// The profit shown comes from the last score award entry, scaled by the sweep count.
		string[] getItem = _setCalProfit(score_awd_tm[score_awd_tm.Length - 1], _singleSweepCnt != 0 ? _singleSweepCnt : 1);

		string YbStr = _setConYb(_curltpid);

		string NameStr = SystemManager.database.GetLanguagePark("team_lvl", "check_" + _curltpid);
		string TempStr1 = SystemManager.database.GetLanguagePark("team_lvl", "diff_" + _curlvl);
		
		if (_singleRadioIdx >= 2)
		{
			InitSweepContent(NameStr, lvl_diff_items, getItem, singleItems, YbStr, _free_cnt, _buy_cnt, _singleSweepCnt);
		}

	}
    
	//计算单个副本的扫荡内容，也就是获得的物品
	private string[] _setCalProfit(Variant data, int num)
	{
		// Gold and exp are shown in units of 10000 with integer division. With gld 25000 and num 3
		// that is 75000 / 10000 = 7 followed by the unit text. Item counts are multiplied without
		// scaling.
		List<string> profits = new List<string>();
		int unitValue = 10000;
		string tempUnit = SystemManager.database.GetLanguagePark("team_lvl", "teamlvl_profit");//万
		if (data.ContainsKey("gld"))
		{
			profits.Add(((int)data["gld"] * num / unitValue) + tempUnit);
		}
		if (data.ContainsKey("exp"))
		{
			profits.Add(((int)data["exp"] * num / unitValue) + tempUnit);
		}
		if (data.ContainsKey("itm"))
		{
			profits.Add(((int)data["itm"][0]["cnt"] * num) + "");
		}

		return profits.ToArray();
	}

	//扫荡消耗元宝，计算后的文字内容
	private string _setConYb(int curltpid)
	{
		// Builds the currency-cost line for the sweep from the field _curltpid and the first
		// canbuy_enter_lvl_conf entry. If free runs cover the sweep, it shows no cost. With free 2
		// and a sweep of 3, it shows the unit cost for 1 paid run. With no free runs, every run is
		// paid.
		Variant lvlCntInfo = getLvlCntInfo((uint)_curltpid);

		//可购买扫荡的次数
		Variant buy_copy_cnt = _lvlData["canbuy_enter_lvl_conf"];
		if (lvlCntInfo["free_cnt"]._int > 0)
		{
			if (lvlCntInfo["free_cnt"]._int >= _singleSweepCnt)
			{
				string costStr = SystemManager.database.GetLanguagePark("team_lvl", "need_no");
				return SystemManager.database.GetLanguagePark("rideskill", "needYb_n")+ "  " + costStr;
			}
			else
			{
				string costStr = string.Empty;
				if (buy_copy_cnt[0].ContainsKey("costyb"))
				{
					Variant costyb = buy_copy_cnt[0]["costyb"];
					costStr = SystemManager.database.GetLanguagePark("team_lvl", "needitem_green");
					costStr = DebugTrace.Printf(costStr, costyb._str, (_singleSweepCnt - lvlCntInfo["free_cnt"]._int).ToString());
				}
				return SystemManager.database.GetLanguagePark("rideskill", "needYb_n")+ "  " + costStr;
			}

		}
		else
		{
			string costStr = string.Empty;

			if (buy_copy_cnt != null && buy_copy_cnt[0].ContainsKey("costyb"))
			{
				Variant costyb = buy_copy_cnt[0]["costyb"];
				costStr = SystemManager.database.GetLanguagePark("team_lvl", "needitem_green");
				costStr = DebugTrace.Printf(costStr, (string)costyb, _singleSweepCnt.ToString());
			}

			return SystemManager.database.GetLanguagePark("rideskill", "needYb_n") + "  " + costStr;
		}
	}

	/// <summary>
	/// Builds the item-cost line for the sweep panel, reading the current difficulty from the
	/// fields. Without a cost entry, it shows no item and hides the panel's add-item button. With
	/// an expenditm cost, it remembers SweepTpid and shows the item name with the sweep count as
	/// the amount needed.
	/// </summary>
	private string[] _setSingleNeedItem(Variant lvldata, uint curlvl)
	{

		List<string> needItems = new List<string>();
		Variant curDiffLvl = _lvlData["diff_lvl"][(Variant)_curlvl];
		if (!curDiffLvl.ContainsKey("cost"))
		{
			string needItemStr = SystemManager.database.GetLanguagePark("team_lvl", "need_no");
			needItems.Add(SystemManager.database.GetLanguagePark("rideskill", "needItm_n") + "  " + needItemStr);
			this.SweepNeedItem.transform.parent.FindChild("AddItemBtn").gameObject.SetActive(false);
			return needItems.ToArray();
		}
		else
		{
			this.SweepNeedItem.transform.parent.FindChild("AddItemBtn").gameObject.SetActive(true);
			if (curDiffLvl["cost"][0].ContainsKey("expenditm"))
			{
				int itmTpid = (int)curDiffLvl["cost"][0]["expenditm"][0]["tpid"];
				this.SweepTpid = (uint)itmTpid;
				int itmcnt = (int)PlayerManager.bagPacks.pkg_get_item_count_bytpid((uint)itmTpid);
				string itmname = SystemManager.database.GetLanguagePark("itemname", curDiffLvl["cost"][0]["expenditm"][0]["tpid"]._str);
				string needItemStr;
				if (_singleSweepCnt > itmcnt)
				{
					needItemStr = SystemManager.database.GetLanguagePark("team_lvl", "needitem");
				}
				else
				{
					needItemStr = SystemManager.database.GetLanguagePark("team_lvl", "needitem");
				}

				needItemStr = DebugTrace.Printf(needItemStr, itmname, _singleSweepCnt.ToString());
				needItems.Add(SystemManager.database.GetLanguagePark("rideskill", "needItm_n") + "  " + needItemStr);
			}
			return needItems.ToArray();
		}


	}


    public void CloseAwardItemPanel()
    {
        AwardItemPanel.SetActive(false);
    }

    /// <summary>
    /// Fills the award slots with the items of the level at difficulty lv and hides slots past the
    /// item count. The scroll is moved back to the start. A null item list leaves the panel
    /// unchanged.
    /// </summary>
    private void _setSingleLvlAwd(string data, uint lv)
    {
        Variant awd = GameDataManager.levelData.GetItems(int.Parse(data), (int)lv);
        if (awd != null)
        {
            AwardItemPanel.SetActive(true);

            for (int i = 0; i < awardItems.Length; ++i)
            {
                if (i < awd.Count)
                {
                    awardItems[i].gameObject.SetActive(true);

                    awardItems[i].SetValue((int)awd[i]["id"]);
                    awardItems[i].SetItemNum((int)awd[i]["cnt"], 0);
                }
                else
                {
                    awardItems[i].gameObject.SetActive(false);
                }
            }
            itemScroll.SetDragAmount(0f, 0f, false);
        }
    }
    /// <summary>
    /// Returns a star score. For time scoring, thresholds are sorted ascending and the first
    /// threshold that is not below the best time gives Length - i. With thresholds 60, 120 and 180
    /// and a best time of 100, i is 1 and the score is 2. A best time of 0 scores 0. Kill scoring
    /// counts down from the highest threshold that kmcnt reaches.
    /// </summary>
    protected int _getCurScore(Variant data, int diff_lvl = -1)
    {
        if (_lvlData == null || data == null) return 0;

        int besttm = 0;
        Variant diffLvl = null;
        if (data.ContainsKey("diff_lvl") && _lvlData["diff_lvl"].ContainsKey((int)data["diff_lvl"]))
        {
            diffLvl = _lvlData["diff_lvl"][(int)data["diff_lvl"]];
        }

        // An explicit diff_lvl replaces the one looked up from data.
        if (diff_lvl != -1)
        {
            diffLvl = _lvlData["diff_lvl"][diff_lvl];
        }

        int score = 0;
        Variant hp_info = null;
        if (diffLvl != null )
        {
            if (diffLvl.ContainsKey("score_awd_tm"))
            {
                // Uses the overall best time when the data's difficulty is the finished one;
                // otherwise it looks up the per-difficulty best time.
                if (data["diff_lvl"] == data["fin_diff"] && data.ContainsKey("diff_besttm"))
                {
                    besttm = (int)data["besttm"];
                }
                else if (data.ContainsKey("diff_besttm"))
                {
                    besttm = getBestTm(data["diff_besttm"], diff_lvl);
                }
                // Sorts the config list in place, so the shared config stays sorted for later
                // callers.
                diffLvl["score_awd_tm"]._dct.Sort(sortdiflvltm);
                for (int i = 0; i < diffLvl["score_awd_tm"].Length; ++i)
                {
                    hp_info = (diffLvl["score_awd_tm"][i]);
                    if (besttm != 0 && besttm <= (int)hp_info["tm"])
					{
						
                        score = diffLvl["score_awd_tm"].Length - i;
                        break;
                    }               
                }
            }
            else if (diffLvl.ContainsKey("score_awd_km"))
            {
                // With counts 10, 20 and 30 and kmcnt 25, the loop stops at i = 2.
                diffLvl["score_awd_km"]._dct.Sort((a, b) => ((int)a["cnt"]).CompareTo((int)b["cnt"]));
                for (int i = diffLvl["score_awd_km"].Length; i > 0; --i)
                {
                    hp_info = (diffLvl["score_awd_km"][i - 1]);
                    if ((int)data["kmcnt"] >= (int)hp_info["cnt"])
                    {
                        score = i;
                        break;
                    }
                }
            }
        }
        return score;
    }

    /// <summary>
    /// Orders score entries by ascending tm.
    /// </summary>
    protected int sortdiflvltm(Variant a, Variant b)
    {
        Variant tmA = a["tm"];
        Variant tmB = b["tm"];
        if ((int)tmA > (int)tmB)
            return 1;
        else if ((int)tmA < (int)tmB)
            return -1;
        else
            return 0;
    }

    /// <summary>
    /// Returns 0 when no entry matches the difficulty, which _getCurScore treats as no score.
    /// </summary>
    protected int getBestTm(Variant arr, int difflvl)
    {
        foreach (Variant data in arr._dct)
        {
            if ((int)data["diff_lvl"] == difflvl)
                return data["besttm"]._int;
        }
        return 0;
    }

    /// <summary>
    /// Returns null when there is no message or no per-difficulty list; GetDiff and _getCurScore
    /// both handle a null result.
    /// </summary>
    protected Variant msgToVariant(msg_lvls_info msg)
    {

        if (msg == null || msg.diff_besttm == null) return null;
        Variant diffBesttm = new Variant();
        for (int i = 0; i < msg.diff_besttm.Count; i++)
        {
            diffBesttm.pushBack(APP.createGroup(
                "diff_lvl", msg.diff_besttm[i].diff_lvl
                , "besttm", msg.diff_besttm[i].besttm));
        }

        Variant data = APP.createGroup(
            "cntleft", msg.cntleft, //剩余小级副本挑战次数
            "fin_diff", msg.fin_diff,
            "fcnt", msg.fcnt,//剩余副本进入次数
            "besttm", msg.besttm,
            "score", msg.score,
            "lastetm", msg.lastetm,
            "kmcnt", msg.kmcnt,
            "diff_besttm", diffBesttm);

        return data;

	}
    /// <summary>
    /// Builds one state entry per difficulty of the card's level. Difficulties below maxlvl are
    /// pass, maxlvl is open and later ones lock. With maxlvl 2 that gives pass, open, lock. The
    /// entry at lvlidx is marked selected, and item id and count come from the first score award.
    /// </summary>
    protected void selectArmorLvl(int idx, int lvlidx, int maxlvl)
    {
		_singleLvlConf = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(TorP);
		Variant diffinfo = _singleLvlConf[idx];
		Variant cfglvlinfo = LoadConfigManager.svrLevelConfig.get_level_data((uint)diffinfo["ltpid"]);
		msg_lvls_info lvinfo = GameDataManager.levelData.get_lvl_cnt((uint)diffinfo["ltpid"]);
		Variant entries = new Variant();
		if (cfglvlinfo == null)
		{
			return;
		}
		Variant lvlinfo = msgToVariant(lvinfo);
		for (int i = 0; i <= cfglvlinfo["diff_lvl"].Length - 1; ++i)
		{

			string state;
			string desc = string.Empty;
			int score = _getCurScore(lvlinfo, (int)cfglvlinfo["diff_lvl"]._arr[i]["lv"]);
			//装备材料副本增加显示特殊图片id
			string bcscript = (string)LoadConfigManager.clientGeneralConfig.GetCommonConf("scriptCompt");
			string[] dscription = bcscript.split(",");
			int itmtpid = 0;
			int itmCnt = 0;
			if (cfglvlinfo["diff_lvl"]._arr[i].ContainsKey("score_awd_tm"))
			{
				if (cfglvlinfo["diff_lvl"]._arr[i]["score_awd_tm"]._arr.Count > 0 && cfglvlinfo["diff_lvl"]._arr[i]["score_awd_tm"]._arr[0].ContainsKey("itm"))
				{
					itmtpid = (int)cfglvlinfo["diff_lvl"]._arr[i]["score_awd_tm"]._arr[0]["itm"]._arr[0]["id"];
					itmCnt = (int)cfglvlinfo["diff_lvl"]._arr[i]["score_awd_tm"]._arr[0]["itm"]._arr[0]["cnt"];
				}
			}

			desc = string.Empty;

            bool select = false;
            
            // i is 0-based while maxlvl and lvlidx are 1-based lv values, hence i + 1.
            if (i + 1 < maxlvl)
            {
                state = "pass";
            }
            else if (i + 1 == maxlvl)
            {
                state = "open";
						
			}
            else
            {
                state = "lock";
            }
            if (i + 1 == lvlidx)
            {
                select = true;
            }

			entries.pushBack(APP.createGroup("state", state
					, "score", score
					, "diff_lvl", cfglvlinfo["diff_lvl"]._arr[i]["lv"]
					, "select", select
					, "itm_id", itmtpid
					, "itm_cnt", itmCnt));
		}
		CopyCountArr = entries;
    }

    /// <summary>
    /// Builds one entry per level id in the card's comma list, comparing ids numerically with
    /// curltpid. For the list 101,102,103 with current 102 that gives pass, open (selected), lock.
    /// Ids without a server config are skipped.
    /// </summary>
    protected void selectSingleLvl(int idx, int curltpid)
    {
		_singleLvlConf = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(TorP); 
		Variant lvlinfo = _singleLvlConf[idx];
		
        string[] subs = lvlinfo["ltpid"]._str.split(",");
        Variant ltpleveldata;
        Variant diffinfo;
        Variant msgsingle;
        Variant entries = new Variant();
        for (int i = 1; i <= subs.Length; ++i)
        {
            ltpleveldata = LoadConfigManager.svrLevelConfig.get_level_data(uint.Parse(subs[i - 1]));

            msgsingle = msgToVariant(GameDataManager.levelData.get_lvl_cnt(uint.Parse(subs[i - 1])));
            if (ltpleveldata == null)
            {
                continue;
            }
            diffinfo = ltpleveldata["diff_lvl"]._arr[0];
            string state;
            string desc;
            int score = _getCurScore(msgsingle, (int)diffinfo["lv"]);
			string bcscript = (string)LoadConfigManager.clientGeneralConfig.GetCommonConf("scriptCompt");
			string[] dscription = bcscript.split(",");
            desc = string.Empty;
            if (int.Parse(subs[i - 1]) < curltpid)
            {
                state = "pass";
                entries.pushBack(APP.createGroup("state", state, "score", score));
            }
            else if (int.Parse(subs[i - 1]) > curltpid)
            {
                state = "lock";
                entries.pushBack(APP.createGroup("state", state, "score", score));
            }
            else
            {
                state = "open";
                entries.pushBack(APP.createGroup("state", state, "score", score, "select", true));
            }


        }
		CopyCountArr = entries;
    }

    /// <summary>
    /// Walks the difficulties in order. Each one that passes its attribute check and, if present,
    /// its level_check becomes the candidate. The walk continues while the candidate is not above
    /// the finished difficulty. With fin_diff 1 and difficulties 1 to 3 all passing, the result is
    /// 2. It defaults to 1, and max is the difficulty count minus one.
    /// </summary>
    protected Variant GetDiff(Variant lvlconf, Variant lvlinfo)
    {
        int tp = 1;
        int max = 0;
        if (lvlconf.ContainsKey("diff_lvl"))
        {
            Variant diff_lvls = lvlconf["diff_lvl"];
            RoleInfo role = PlayerManager.characterInfo;
            for (int i = 0; i < diff_lvls._dct.Count; ++i)
            {
                Variant item = diff_lvls._dct[i];
                if (item.ContainsKey("attchk")
                    && checks.is_attchk(item["attchk"], role))
                {
                    // With no level info, difficulties that carry a level_check are skipped, and
                    // the first one without a level_check ends the walk.
                    if (!item.ContainsKey("level_check") || (lvlinfo != null && level_check(item["level_check"][0], lvlinfo["diff_besttm"])))
                    {
						tp = (int)item["lv"];
                        
                        if (lvlinfo != null && (int)item["lv"] <= (int)lvlinfo["fin_diff"])
						{
                            continue;
						}
                        else
                            break;
                    }
                }
            }
            max = diff_lvls.Length - 1;
        }
        return APP.createGroup("lv", tp, "max", max);
    }
    /// <summary>
    /// Passes when a best time is recorded for the check's difficulty and is not above its
    /// score_awd_tm limit. For a limit of 120, a best time of 100 passes and 130 fails.
    /// </summary>
    protected bool level_check(Variant check, Variant difbest)
    {
        Variant passInfo = null;
        for (int i = 0; i < difbest._dct.Count; ++i)
        {
            Variant item = difbest._dct[i];
            if (item["diff_lvl"]._int == check["diff_lvl"]._int)
            {
                passInfo = item;
                break;
            }
        }
        if (passInfo == null || (int)passInfo["besttm"] > (int)check["score_awd_tm"])
            return false;

        return true;
    }

	/// <summary>
	/// Returns the first id whose first difficulty's attribute check passes for the player, or 0
	/// when none does. For example, if only the second of three ids passes, its id is returned.
	/// </summary>
	protected int getCurLtpid(string[] ltpids)
    {
        uint ltpid = uint.Parse(ltpids[0]);
        bool has = false;
        for (int i = 0; i < ltpids.Length; ++i)
        {
            string p = ltpids[i];
            Variant lvldata = LoadConfigManager.svrLevelConfig.get_level_data(uint.Parse(p));
            if (lvldata != null)
            {
                ltpid = uint.Parse(p);
                Variant condCheck = lvldata["diff_lvl"]._arr[0]["attchk"];
                if (PlayerManager.chks.config_util_attchk(condCheck,PlayerManager.characterInfo.getChecksData()))
                {
                    has = true;
                    break;
                }
            }
        }
        if (!has)
            ltpid = 0;

        return (int)ltpid;
    }

	/// <summary>
	/// In single mode, entering with no free runs left goes to clkVipBuy only when buys remain;
	/// with none left it does nothing. A missing free_cnt or a positive one enters at once with the
	/// cost type. Team mode needs a team of at least three, and only the leader can send the create
	/// request; the other cases show a tip and may open the team panel.
	/// </summary>
	public void EnterCopyMap()
	{
        Variant lvlCntInfo = getLvlCntInfo(_lvlData["tpid"]._uint);
		if (TorP != 1)
		{
            PadBase.cachePb = null;
            PadBase.callback = null;
			if (lvlCntInfo.ContainsKey("free_cnt") && (int)lvlCntInfo["free_cnt"] <= 0)
			{
				if ((lvlCntInfo.ContainsKey("buy_cnt") && (int)lvlCntInfo["buy_cnt"] > 0))
				{
					clkVipBuy();
				}
			}
			else
			{
				GameDataManager.levelData.enter_script(_lvlData["tpid"]._uint, _npcid, (int)_curlvl, false, (int)_curCostTp);
			}
		}
		else
		{
			if (!GameDataManager.teamData.selfHasTeam)
			{
				UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "copymap8"), PopTipMsgType.SYSMSG_TYPE_MIDMSG);
				OnTeamBtnClick();
			}
			else
			{
				int memberCount = GameDataManager.teamData.TeamPlayNum();
				if (memberCount >= 3)
				{
					if (GameDataManager.teamData.team_leader == PlayerManager.characterInfo.cid)
					{
						teamCreat();
					}
					else
					{
						UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "copymap9"), PopTipMsgType.SYSMSG_TYPE_MIDMSG);

					}
				}
				else
				{
					UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "copymap10"), PopTipMsgType.SYSMSG_TYPE_MIDMSG);
					OnTeamBtnClick();
				}
			}
		}
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
	}
    /// <summary>
    /// Shows the error text keyed by numErr, formatted with the returned player's name; a null
    /// reply shows a generic tip.
    /// </summary>
    public void OnGetPlyData(NetSocket.Request.s2c_query_ply_info_res data)
    {

        if (data != null)
        {
            string login_err = SystemManager.database.GetLanguagePark("teampCopy", "" + numErr);
            string login_err1 = DebugTrace.Printf(login_err, data.name);
            UIToolTipManager.Instance.ShowPopTipMessage(login_err1, PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0, false);

        }
        else
        {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "copymap11"), PopTipMsgType.SYSMSG_TYPE_MIDMSG);
        }
    }

	/// <summary>
	/// Closes this pad and opens the team panel with the current card type preselected.
	/// </summary>
	public void OnTeamBtnClick()
	{
		ShowPad(false);
		GUIManager.Teampanel.SetSelectCopyMap(CurrentType,true);
		GUIManager.Teampanel.ShowPad(true, 1);
	}

    /// <summary>
    /// Requests a team instance of the current level at its first difficulty. The cost type is set
    /// only when getLvlCntInfo found one.
    /// </summary>
    private void teamCreat()
    {
		var msg = new NetSocket.Request.c2s_create_lvl();
		msg.npcid = 0;
        msg.ltpid = _lvlData["tpid"]._uint;
        msg.diff_lvl =  _lvlData["diff_lvl"]._arr[0]["lv"]._uint;
		//单个副本进行购买的时候，用的是货币购买
		if (_curCostTp != 0)
			msg.cost_tp = (int)_curCostTp;
		NetworkManager.ClientHandle.Send(msg);
    }


    /// <summary>
    /// Sweeping needs three stars and either VIP or at least the level's wipeneedlvl, which is 0
    /// when the config has none. The panel is activated before singleCopyOpenCallBack fills it.
    /// </summary>
    public void SweepCopyMap()
    {
        Variant lvlData = LoadConfigManager.svrLevelConfig.get_level_data(_lvlData["tpid"]._uint);
        uint wipeneedlvl = 0;
        if(lvlData == null)
        {
            Debug.Log("svrLevelConfig为空");
        }
        
        if (lvlData.ContainsKey("wipeneedlvl"))
        {
            wipeneedlvl = lvlData["wipeneedlvl"]._uint;
        }
        if (starNum == 3)
        {
            if (PlayerManager.characterInfo.isVip || PlayerManager.characterInfo.level >= wipeneedlvl)
            {
                SweepContent.SetActive(true);
                singleCopyOpenCallBack();
            }
            else
            {
                UIToolTipManager.Instance.ShowPopTipMessage(DebugTrace.Printf(SystemManager.database.GetLanguagePark("lan_panel", "copymap12"),wipeneedlvl + ""), PopTipMsgType.SYSMSG_TYPE_CENTER3);
            }
        }
        else 
        {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "copymap13"), PopTipMsgType.SYSMSG_TYPE_CENTER3);
        }
    }

	//打开扫荡界面之后
    private void InitSweepContent(string NameStr, Variant awardItem,  string[] itemNum,string[] NeedItem, string YbStr,int freeCnt,int butCnt, int sweepCount)
    {
        // Shows one award slot per profit string. awardItem is indexed in parallel, so it must
        // have at least as many entries as itemNum. Falls back to a fixed text when there is no
        // item-cost line.
        SweepName.text = NameStr;
        for (int i = 0; i < SweepAward.Length; ++i)
        {
            if (i < itemNum.Length)
            {
                SweepAward[i].gameObject.SetActive(true);
                SweepAward[i].SetValue((int)awardItem[i]["id"]);
				SweepAward[i].ShowSpecialNum(itemNum[i]);
            }
            else
            {
                SweepAward[i].gameObject.SetActive(false);
            }
        }
        SweepNeedMoney.text = YbStr;
		if (NeedItem != null && NeedItem.Length > 0)
		{
			SweepNeedItem.text = NeedItem[0];
		}
		else
		{
			SweepNeedItem.text =SystemManager.database.GetLanguagePark("lan_panel", "copymap14");
		}
		SweepFreeTimes.text = SystemManager.database.GetLanguagePark("scriptlevel", "freeTime") + freeCnt;
		SweepBuyTimes.text = DebugTrace.Printf(SystemManager.database.GetLanguagePark("multiLvlInfo", "singCanbuycnt"),butCnt.ToString());
        SweepCountLabel.text = sweepCount.ToString();

    }

    public void SweepClose()
    {
        SweepContent.SetActive(false);
    }

    /// <summary>
    /// A sweep count within the free runs is sent at once. A larger count asks for confirmation
    /// first, quoting the item and currency lines already in the sweep panel. For example, free 2
    /// and a sweep of 5 means 3 paid runs. A difficulty outside 1 to 3 is only logged; the request
    /// is still sent.
    /// </summary>
    public void StartSweep()
    {
        if (_singleSweepCnt <= 0)
        {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("newpanel", "nosweeptimes"), PopTipMsgType.SYSMSG_TYPE_MIDMSG);
            return;
        }
		Variant lvlCntInfo = getLvlCntInfo((uint)_curltpid);
		int freeNum = 0;
		int buyNum = 0;

		if (_singleSweepCnt <= lvlCntInfo["free_cnt"]._int)
		{
			freeNum = _singleSweepCnt;
			buyNum = 0;
		}
		else if (_singleSweepCnt > lvlCntInfo["free_cnt"]._int)
		{
			freeNum = lvlCntInfo["free_cnt"]._int;
			buyNum = _singleSweepCnt - lvlCntInfo["free_cnt"]._int;
		}

		if (_singleSweepCnt > lvlCntInfo["free_cnt"]._int)
		{
			string sweepStr = DebugTrace.Printf(SystemManager.database.GetLanguagePark("lan_panel", "copymap15"), SweepNeedItem.text, SweepNeedMoney.text);

			UIToolTipManager.Instance.ShowSystemTip(sweepStr, () =>
			{
                if (_curlvl == uint.MinValue || _curlvl > 3)//当前副本难度
                {
                    Debug.Log("当前副本难度:" + _curlvl);
                }
				GameDataManager.playerFunData.SweepSingleLvl((uint)_curltpid, _curlvl, (uint)_singleSweepCnt, _curCostTp);
			}, () =>
			{
				return;
			}, "確定", "取消");
		}
		else
		{
            if (_curlvl == uint.MinValue || _curlvl > 3)//当前副本难度
            {
                Debug.Log("当前副本难度:" + _curlvl);
            }
			GameDataManager.playerFunData.SweepSingleLvl((uint)_curltpid, _curlvl, (uint)_singleSweepCnt, _curCostTp);
		}
	}
	private bool buy_Sweep_lvl(int tpid, int freecnt=0, int buycnt=0, int diff=1)
	{
		return true;
	}
	public void AddSweepItem()
	{
		Variant item_info = LoadConfigManager.svrItemConfig.get_item_conf(SweepTpid);
		if (item_info == null)
			return;
	}

    /// <summary>
    /// The new count is clamped by singleCopyOpenCallBack. At free 2 and buy 1, pressing this at 3
    /// stays at 3.
    /// </summary>
    public void AddSweepNum()
    {

        _singleSweepCnt += 1;
        singleCopyOpenCallBack();
    }

    /// <summary>
    /// Going below 1 is raised back to 1 by singleCopyOpenCallBack while any run is left.
    /// </summary>
    public void MinusSweepNum()
    {
        _singleSweepCnt -= 1;
        singleCopyOpenCallBack();
    }



    /// <summary>
    /// Returns free_cnt and buy_cnt for the current difficulty, or null when no level or difficulty
    /// is loaded. It resets _curCostTp, then takes the cost type of the first cost_ch entry.
    /// Shared-count levels use the share data when it exists, else the share config's daily counts.
    /// Others use the per-level count data. The argument is read only on the per-level paths.
    /// </summary>
    protected Variant getLvlCntInfo(uint curltpid)
    {
		if (_lvlData == null || !_lvlData["diff_lvl"].ContainsKey((int)_curlvl))
        {
            return null;
        }

		Variant diffData = _lvlData["diff_lvl"][(int)_curlvl];
		Variant lvlCntInfo;
		_curCostTp = 0;
		if (diffData.ContainsKey("cost_ch"))//单个副本进入需要特殊货币的情况
		{
			lvlCntInfo = new Variant();
			Variant currSingleShare = null;
			foreach (Variant singleShare in diffData["cost_ch"]._arr)
			{
				currSingleShare = singleShare;
				break;
			}
			_curCostTp = (uint)currSingleShare["tp"];
			int group_tp = (int)currSingleShare["cost"][0]["share"][0]["tp"];
			  Variant scgroupinfo = LoadConfigManager.svrGeneralConfig.GetLevelShare((uint)group_tp);
				msg_lvlshare shareData = GameDataManager.levelData.GetLvlShareByTp((uint)group_tp);
            
				if (shareData != null && scgroupinfo != null)
				{
					uint buyCnt = shareData.buycnt;
					int bcCnt = 0;//无限制可购买s2c_lvlshare_notice协议可能会返回-9999999，导致后端数据错误
					int scgroupCnt = scgroupinfo["buycnt"]._int + scgroupinfo["vipbuycnt"]._int;
					if (shareData.costbuycnt != -9999999)
					{
						bcCnt = shareData.costbuycnt;
					}

					// A VIP under the combined cap gets the VIP extra buys added.
					if (PlayerManager.characterInfo.vip > 0)
                    {
						if (buyCnt + bcCnt < scgroupCnt)
						{
							buyCnt += scgroupinfo["vipbuycnt"]._uint;
						}
					}
					else
					{
						// A non-VIP over the base cap loses the VIP extra, bottoming at 0. With
						// base 3, extra 2 and 4 bought, 4 > 3 and 4 > 2, so the count becomes 2.
						if (buyCnt + bcCnt > scgroupinfo["buycnt"]._int)
						{
							if (buyCnt > scgroupinfo["vipbuycnt"]._int)
							{
								buyCnt -= scgroupinfo["vipbuycnt"]._uint;
							}
							else
							{
								buyCnt = 0;
							}
						}
					}

					lvlCntInfo = APP.createGroup("buy_cnt", buyCnt, "free_cnt", shareData.cntleft);
			}
            else if (scgroupinfo != null)
            {
                int cnt_num;
                if (PlayerManager.characterInfo.vip > 0)
                {
                    cnt_num = scgroupinfo["buycnt"]._int + scgroupinfo["vipbuycnt"]._int;
                }
                else
                {
                    cnt_num = scgroupinfo["buycnt"]._int;
                }
                lvlCntInfo = APP.createGroup("buy_cnt", cnt_num, "free_cnt", scgroupinfo["dailyrep"]);
            }
            else if(scgroupinfo == null)
            {
                lvlCntInfo = GameDataManager.playerEnterData.get_lvl_cnt_str(curltpid);
            }

        }
        else
        {
            lvlCntInfo = GameDataManager.playerEnterData.get_lvl_cnt_str(curltpid);
        }
        return lvlCntInfo;

    }

    /// <summary>
    /// Refuses while free runs remain or no buys are left. Otherwise it opens the entry flow with
    /// the buy flag set.
    /// </summary>
    public void clkVipBuy()
    {

        string tips;
        Variant lvlCntInfo = getLvlCntInfo(_lvlData["tpid"]._uint);
        if (lvlCntInfo["free_cnt"]._int > 0)
        {
            tips = SystemManager.database.GetLanguagePark("scriptenter", "nobuy");
            UIToolTipManager.Instance.ShowPopTipMessage(tips, PopTipMsgType.SYSMSG_TYPE_MIDMSG);
        }
        else if (lvlCntInfo["buy_cnt"]._int <= 0)
        {
            tips = SystemManager.database.GetLanguagePark("scriptenter", "nobuycnt");
            UIToolTipManager.Instance.ShowPopTipMessage(tips, PopTipMsgType.SYSMSG_TYPE_MIDMSG);
        }
        else
        {
            GUIManager.ScriptEnter.ToEnterScript(_lvlData["tpid"]._uint, (int)_npcid, (int)_curlvl, true);
        }
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
    }

    //单人购买道具
    public void onClickBuyItem()
    {
        // Opens the shop's buy dialog for one of ItemTpid, paid in gold. After a purchase, the
        // card info is refreshed so the cost text reflects the new bag count.
        TempShop buyData = new TempShop();
        buyData.buyType = "shop";
        buyData.tpid = (uint)ItemTpid;
        buyData.npcid = 0;
        buyData.mktp = 1;
        buyData.buydata = null;
        buyData.gift_cid = -1;
        buyData.cnt = 1;
        buyData.usegold = true;
        buyData.buyCallback = delegate() {
            RefreshSingleLvlInfo(0);
        };
        UIToolTipManager.Instance.ShowShopSecondPad(true, buyData);
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
        
    }

    /// <summary>
    /// Reacts only to toggles in group 310 being turned on; turning one off shows its sprite again.
    /// TorP is set first in each branch, because OpenUI, SelectSet and everyRefresh read the config
    /// set. The team branch also hides the challenge button and card slots 4 and 5, which the other
    /// branches show again.
    /// </summary>
    public void LeftOptionValueChanged()
    {

        if (UIToggle.current.value && UIToggle.current.group == 310)
        {
			ChallengeBtn.gameObject.SetActive(true);

			CardsGo.transform.GetChild(4).gameObject.SetActive(true);
			CardsGo.transform.GetChild(5).gameObject.SetActive(true);
			if (UIToggle.current.name == "Nine")
			{
				TorP = 0;
				OpenUI(0, 0);
				CopyMapPage.SetActive(false);
				NinePage.SetActive(true);
				Nine.Set(true);
			}
			else if (UIToggle.current.name == "Person")
			{
				// OpenUI(1, SmallGroup) makes SmallGroup the selected card before the counts and
				// lock states are rebuilt.
				TorP = 0;
				NinePage.SetActive(false);
				CopyMapPage.SetActive(true);
				BackToFirstContent();
				Group = 2;
				SelectSet(Group, SmallGroup, Istrans);
				OpenUI(1,SmallGroup);
				singleCopyOpenCallBack();
				everyRefresh();
				
			}
			else if (UIToggle.current.name == "Teamp")
			{
				TorP = 1;
				NinePage.SetActive(false);
				CopyMapPage.SetActive(true);
				ChallengeBtn.gameObject.SetActive(false);
				CardsGo.transform.GetChild(4).gameObject.SetActive(false);
				CardsGo.transform.GetChild(5).gameObject.SetActive(false);
				
				TeamDataRefresh();
				BackToFirstContent();
				Group = 4;
				SelectSet(Group, SmallGroup, Istrans);
				OpenUI(4, SmallGroup);
				singleCopyOpenCallBack();
				everyRefresh();

			}
			// The active toggle hides its own sprite; teamOrPerson then sets the buttons for the
			// new mode.
			UIToggle.current.GetComponent<UISprite>().enabled = false;
			teamOrPerson();
        }
        else
        {
            UIToggle.current.GetComponent<UISprite>().enabled = true;
        }
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
    }


    /// <summary>
    /// Maps the clicked object's name 01 to 06 to card types 0 to 5; any other name stays at 0. It
    /// checks the level and server-day gates before opening, so a locked card only shows a tip.
    /// isFirst is cleared so ClosePad returns to the chooser.
    /// </summary>
    public void TextureClick(GameObject obj)
	{
		isFirst = false;
		CurrentType = 0;
		switch (obj.name)
		{
			case "01":
				CurrentType = 0;
				break;
			case "02":
				CurrentType = 1;
				break;
			case "03":

				CurrentType = 2;
				break;
			case "04":

				CurrentType = 3;
				break;
			case "05":

				CurrentType = 4;
				break;
			case "06":

				CurrentType = 5;
				break;
		}
		if (PlayerManager.characterInfo.level < needLevel[CurrentType])
		{

			UIToolTipManager.Instance.ShowPopTipMessage(DebugTrace.Printf(SystemManager.database.GetLanguagePark("lan_panel", "copymap16"), needLevel[CurrentType].ToString()), PopTipMsgType.SYSMSG_TYPE_MIDMSG);
			return;
		}
		if (CurrentType == 4 && SystemManager.database.GetServerDays() < 3)
		{
			UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "copymap17"), PopTipMsgType.SYSMSG_TYPE_MIDMSG);
			return;
		}
		if (CurrentType == 5 && SystemManager.database.GetServerDays() < 8)
		{
			UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("lan_panel", "copymap18"), PopTipMsgType.SYSMSG_TYPE_MIDMSG);
			return;
		}

		CopyScrollObj.SetActive(false);
		CopyScrollObjBG.SetActive(false);

		_singleRadioIdx = CurrentType;
		RefreshSingleLvlInfo(0);
		InitContentScrollIn();

	}
	/// <summary>
	/// Same as TextureClick without the level and day gates; used for opening a card directly.
	/// </summary>
	public void OnTextureClick(int type)
	{
		CurrentType = type;

		CopyScrollObj.SetActive(false);
		CopyScrollObjBG.SetActive(false);

		_singleRadioIdx = type;
		RefreshSingleLvlInfo(0);
		InitContentScrollIn();
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
	}


	/// <summary>
	/// Shows the card list for the current CopyCountArr; nothing happens until one has been built.
	/// The clip offset is adjusted through DelayAction(2, ...), and centring on a card simulates a
	/// click on it.
	/// </summary>
	private void InitContentScrollIn()
	{
		if (CopyCountArr == null)
		{
			return;
		}
		DownCotent.SetActive(true);
		ContentScrollObj.SetActive(true);
		maskbg.SetActive(true);
		ContentGrid.enabled = true;
		ContentGrid.repositionNow = true;

		CheckCardCount(CopyCountArr);
		CenterFinish();
		DelayAction(2, () =>
		{
			ScrollViewIn.GetComponent<UIPanel>().clipOffset = new Vector2(ScrollViewIn.GetComponent<UIPanel>().clipOffset.x, 1f);
			
		});
		CenterFinish();
	}
	/// <summary>
	/// Grows the pool to the entry count, then initialises each visible card from
	/// CopyMapData[CurrentType][m] merged with CopyCountArr[m]. When the tile data has fewer
	/// entries, the card gets an empty Variant. Cards past the count are hidden.
	/// </summary>
	private void CheckCardCount(Variant CopyCountArr)
	{
		var count = CopyCountArr.Count;
		while (CurrentCardList.Count < count)
		{
			var card = GameObject.Instantiate(TempCard);
			card.transform.parent = ContentGrid.transform;
			var cardctr = card.GetComponent<TemCardCtr>();
			card.SetActive(true);
			if (cardctr != null)
			{
				CurrentCardList.Add(cardctr);
			}
		}

		for (var m = 0; m < CurrentCardList.Count; m++)
		{
			if (m < count)
			{
				CurrentCardList[m].gameObject.name = m + "";
				var varycards = new Variant();
				if (CopyMapData[CurrentType].Count > m)
				{

					varycards = CopyMapData[CurrentType][m].mergeFrom(CopyCountArr[m]);

				}
				CurrentCardList[m].InitCard(varycards, m, _singleRadioIdx, TorP);
				CurrentCardList[m].gameObject.SetActive(true);

				// Per-difficulty backgrounds are loaded only for cards 2 and up, after InitCard
				// has set the text they are chosen by.
				if (_singleRadioIdx >= 2)
				{
					LoadTexture(_singleRadioIdx, m);
				}

			}
			else
			{
				CurrentCardList[m].gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Chooses a background by card type and by which of the three difficulty words the card's
	/// UpText contains; other text is only logged. Types 0 and 1 load nothing.
	/// </summary>
	private void LoadTexture(int Num,int i)
	{
		string NameStr = CurrentCardList[i].UpText.text;
        switch (Num)
        {
            case 2:
                if (NameStr.Contains("普通"))
                {                   
                    LuaHelper.LoadTexture("copymap_zjpt", _setBGTexture);
                }
                else if (NameStr.Contains("精英"))
                {
                    LuaHelper.LoadTexture("copymap_zjjy", _setBGTexture);

                }
                else if (NameStr.Contains("噩梦"))
                {
                    LuaHelper.LoadTexture("copymap_zjem", _setBGTexture);
                }
                else
                {
                    Debug.Log("副本名字：" + NameStr);
                }
                break;
            case 3:
                if (NameStr.Contains("普通"))
                {
                    LuaHelper.LoadTexture("copymap_njpt", _setBGTexture);
                }
                else if (NameStr.Contains("精英"))
                {   
					LuaHelper.LoadTexture("copymap_njjy", _setBGTexture);
                    
                }
                else if (NameStr.Contains("噩梦"))
                {
					LuaHelper.LoadTexture("copymap_njem", _setBGTexture);
                }
                else
                {
                    Debug.Log("副本名字：" + NameStr);
                }
                break;
            case 4:
                if (NameStr.Contains("普通"))
                {
					LuaHelper.LoadTexture("copymap_xspt", _setBGTexture);

                }
                else if (NameStr.Contains("精英"))
                {
					LuaHelper.LoadTexture("copymap_xsjy", _setBGTexture);
                    
                }
                else if (NameStr.Contains("噩梦"))
                {
					LuaHelper.LoadTexture("copymap_xsem", _setBGTexture);
                }
                else
                {
                    Debug.Log("副本名字：" + NameStr);

                }
                break;
            case 5:
                if (NameStr.Contains("普通"))
                {
					LuaHelper.LoadTexture("copymap_aqpt", _setBGTexture);
					
                }
                else if (NameStr.Contains("精英"))
                {
					LuaHelper.LoadTexture("copymap_aqjy", _setBGTexture);
                    
                }
                else if (NameStr.Contains("噩梦"))
                {
					LuaHelper.LoadTexture("copymap_aqem", _setBGTexture);
                }
                else
                {
                    Debug.Log("副本名字：" + NameStr);

                }
                break;
        }
    }
	/// <summary>
	/// Returns to the card chooser and hides the detail area. isFirst is set again so the next
	/// ClosePad closes the pad.
	/// </summary>
	public void BackToFirstContent()
	{
		DownCotent.SetActive(false);
		isFirst = true;
		CopyScrollObj.SetActive(true);
		CopyScrollObjBG.SetActive(true);
		ContentScrollObj.SetActive(false);
		maskbg.SetActive(false);
	}

	//直接进入副本后将镜头移至中心处
	public void CenterFinish()
	{
		// Makes centring on a card act as a click on it. The handler is replaced on each call, so
		// repeated calls leave one handler.
		if (Child != null)
		{
			Child.onCenter = (obj) =>                          //obj是SpringPanel传来的  
			{
				TemCardCtr card = obj.GetComponent<TemCardCtr>();
				if (card != null)
				{
					card.ClickMessage();
				}
			};
		}
	}
	/// <summary>
	/// At the chooser the pad is hidden. In either case an open cloak panel is closed instead of
	/// returning to the chooser.
	/// </summary>
	public void ClosePad()
	{
		if (isFirst)
		{
			ShowPad(false);
		}
		if (GUIManager.CloakConvertPanel.IsShow())
		{
			GUIManager.CloakConvertPanel.ShowPad(false);
		}
		else
		{
			BackToFirstContent();
		}
	}
	/// <summary>
	/// Records the card's stars and difficulty and sets the action buttons. isOpen enables or greys
	/// both the sweep and challenge buttons together.
	/// </summary>
	public void InitDownContent(bool isOpen,string text,int num)
	{
		starNum = num;
		// _curlvl is taken from the difficulty word in the card text. Anything other than the first
		// two words counts as difficulty 3.
		if (text.Contains("普通"))
		{
			_curlvl = 1;
		}
		else if (text.Contains("精英"))
		{
			_curlvl = 2;
		}
		else
		{
			_curlvl = 3;
		}
		// Cards 0 and 1 have no sweep button.
		if (_singleRadioIdx == 0 || _singleRadioIdx == 1)
		{
			DownSweepBtn.SetActive(false);
		}
		else
		{
			DownSweepBtn.SetActive(true);
		}
		if (isOpen)
		{
			DownSweepBtn.GetComponent<UIButton>().enabled = true;
			DownSweepBtn.GetComponent<UISprite>().SetGray(false);
			ChallengeBtn.enabled = true;
			ChallengeBtn.GetComponent<UISprite>().SetGray(false);
		}
		else
		{
			DownSweepBtn.GetComponent<UIButton>().enabled = false;
			DownSweepBtn.GetComponent<UISprite>().SetGray(true);
			ChallengeBtn.enabled = false;
			ChallengeBtn.GetComponent<UISprite>().SetGray(true);
		}

	}

	#region [手动居中代码]
	/// <summary>
	/// Debounces the scroll: each call cancels a pending move, so only the last index within 0.1
	/// seconds is used.
	/// </summary>
	public void MoveScrollView(int index)
    {
        GoalIndex = index;
		CancelInvoke("DelayMoveScroll");
		Invoke("DelayMoveScroll", 0.1f);
    }
    /// <summary>
    /// Each card is 174 units wide, so index 3 springs to x = -522 at y 29. When the spring
    /// finishes, that card's click handler runs.
    /// </summary>
    private void DelayMoveScroll()
    {
        SpringPanel sp = SpringPanel.Begin(ContentScrollObj, new Vector3(GoalIndex * -174, 29, 0), 8f);
        sp.onFinished = () => 
        {
            CurrentCardList[GoalIndex].ClickMessage();
        };
    }
	#endregion
	#region [装备副本显示累计奖励的位置]
	/// <summary>
	/// 装备副本道具切换
	/// </summary>
	/// <param name="index"></param>
	public void ShowAwardItemWindow(int index)
	{
		// Finds the config list that contains the current level id and shows the awards at
		// difficulty 1. It uses the id at index when the list is long enough, else the current id.
		// Only the inner search stops on a match, so later lists are still scanned.
		string[] curTemArr = null;
		Variant levelList = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(TorP);
		for (int i = 0; i < levelList.Length; i++)
		{
			Variant t = levelList[i];
			if (t["ltpid"]._str != string.Empty)
			{
				curTemArr = t["ltpid"]._str.split(",");
			}
			for (int j = 0; j < curTemArr.Length; j++)
			{
				if (curTemArr[j] == _lvlData["tpid"]._str)
				{
					if (curTemArr.Length > index)
						_setSingleLvlAwd(curTemArr[index], 1);
					else
						_setSingleLvlAwd(curTemArr[j], 1);
					break;
				}

			}
		}
	}
	#endregion

	/// <summary>
	/// Serializable so the six card entries can be set in the Inspector.
	/// </summary>
	[System.Serializable]
	public class CardContent
	{
		public UITexture Bgtex;
		public UILabel NameLabel;
		public UILabel DesLabel;
		public GameObject isShowTips;
		public bool isCanEnter;
		public string EnterLevel;
		public GameObject notOpen;
		public GameObject notOpenTip;
		public UISprite suoBg;
	}

}
#region [卫宝传送副本]
public partial class Pad_CopyMap : PadBase
{
	protected int _can_buy_reset_cnt = 0;//可购买重置次数，请使用服务端返回的数据
	protected int _reset_cnt = 0;
	protected int _curChapter;//当前章节
	protected int _curIdx = 0;
	/// <summary>
	/// Lower bound for _curChapterIdx, so the sweep list spans at least that many chapters.
	/// </summary>
	protected int _maxPage = 4;
	/// <summary>
	/// A floor index equal to this rolls over to floor 0 of the next chapter.
	/// </summary>
	protected int _maxIdx = 18;
	private Variant _towerLvlData;

	/// <summary>
	/// Window bounds written by _getCurPageInfo; begin is left one past end after the copy loop.
	/// </summary>
	private int begin = -1;
	private int end = -1;
	/// <summary>
	/// Clear records fetched for the tower; refreshTowerRecord looks up the current floor in them.
	/// </summary>
	private List<Variant> records = new List<Variant>();
	private int _lvlmisLen = 0;
	///当前选择的章节
	protected int _curselectCha;
	/// <summary>
	/// 刷新卫宝传送副本的内容
	/// </summary>
	private void _refreshTowerPage()
	{
		// Rebuilds the tower page from the cached lvlmis message. Red points show only above level
		// 50 with free or buyable resets. With no message, it returns after clearing them. Chapter
		// 0 is treated as 1. The floor index is turned into a display floor, prelvlmis is looked
		// up for it (0 when not found), and the reset texts and floor tiles are refreshed.
		int prelvlmis = 0;
		_lvlmisLen = LoadConfigManager.svrLevelConfig.get_levelmis_datalen();
		var msg = GameDataManager.levelData.get_lvlmis_data();

		RedPoint[0].SetActive(false);
		SweepRed.SetActive(false);
		if (msg != null)
		{
			if (PlayerManager.characterInfo.level > 50)
			{
				if (msg.reset_cnt > 0 || msg.can_buy_reset_cnt > 0)
				{
					RedPoint[0].SetActive(true);
					SweepRed.SetActive(true);
				}
			}
		}
		else
		{
			return;
		}

		List<Variant> levels = LoadConfigManager.svrLevelConfig.Getlvlmis()._arr;


		_curChapter = (int)msg.chapter;
		if (_curChapter == 0)
		{
			_curChapter = 1;
		}
		// _curChapterIdx is the player's chapter when above _maxPage, else _maxPage.
		if (msg.chapter > _maxPage)
		{
			_curChapterIdx = (int)msg.chapter;
		}
		else
		{
			_curChapterIdx = _maxPage;
		}
		int floorIdx = (int)msg.idx;
		bool maxidex = msg.maxidx == msg.idx ? true : false;
		if (!msg.is_enter)
		{
			//  idx==0是第一层
			if (msg.idx == 0)
				_NineContent.SetCha3DVsb(false);
		}

		// floorIdx becomes 1-based once the player has entered or passed floor 0. Example: idx 5 with
		// is_enter gives floorIdx 6.
		if (msg.is_enter || floorIdx > 0)
			floorIdx++;

		// The 3D model is hidden whenever floorIdx lands on a multiple of 6, including 0.
		if (floorIdx % 6 == 0)
		{
			_NineContent.SetCha3DVsb(false);
		}

		// Reaching _maxIdx moves the display to floor 0 of the next chapter.
		if (floorIdx == _maxIdx)
		{
			maxidex = true;
			_curChapter += 1;
			floorIdx = 0;
		}

		List<Variant> levelMisData = LoadConfigManager.svrLevelConfig.get_levelmis_byChapter((uint)_curChapter);

		if (levelMisData == null)
		{
			return;
		}
		for (int i = 0; i < levelMisData.Count; i++)
		{
			Variant data = levelMisData[i];
			if (data["idx"]._int32 == floorIdx)
			{
				prelvlmis = data["prelvlmis"]._int32;
				break;
			}
		}
		// Reset texts are rewritten from the message; VIP players get a different buyable-count
		// text.
		if (msg.reset_cnt >= 0)
		{
			_reset_cnt = (int)msg.reset_cnt;
			string pretStr = UIUtility.GetHtmlText("multiLvlInfo", "freecnt");
			_NineContent.SetResetCnt(DebugTrace.Printf(pretStr, msg.reset_cnt.ToString()));
			string str = UIUtility.GetHtmlText("multiLvlInfo", "canbuycnt");
			if (PlayerManager.characterInfo.isVip)
			{
				str = UIUtility.GetHtmlText("multiLvlInfo", "vipcanbuycnt");
			}
			_NineContent.SetRestBuyCnt(DebugTrace.Printf(str, msg.can_buy_reset_cnt.ToString()));
		}

		if (msg.can_buy_reset_cnt >= 0)
		{
			_can_buy_reset_cnt = (int)msg.can_buy_reset_cnt;
		}
		_NineContent.SetChapter(_curChapter);
		_setCurTowerInfo(prelvlmis, _curChapter);
		_setChapter();
	}







	/// <summary> 刷新卫宝传送副本的物品展示页面 </summary>
	public void RefreshTowerDropItemPage(Variant data)
	{
		// Caches data as the selected tower floor, which EnterLVL, the sweep list and
		// UpdateTowerData read. It sets the npc id to 0 and adds an exchange link to each drop
		// item: the first links to one shop page and the rest to another. The floor is shown as
		// index - 1 over maxFloor, then the first-pass records are requested.
		if (data == null)
			return;
		_towerLvlData = data;

		_npcid = 0;
		Variant lvldata = LoadConfigManager.svrLevelConfig.get_level_data(data["tpid"]._uint);
		Variant lvlItems = GameDataManager.levelData.GetItems(data["tpid"]._int32, data["diff_lvl"]._int32);
		List<Variant> items = lvlItems == null ? null : lvlItems._arr;
		int tppk = 0;
		string strChar = SystemManager.database.GetLanguagePark("tower", "cnt");
		string strBack;
		Variant prop;

		for (int i = 0; items != null && i < items.Count; i++)
		{
			prop = items[i];
			tppk = PlayerManager.bagPacks.GetItemCount((int)prop["tpid"]);
			strBack = SystemManager.database.GetLanguagePark("tower", "exchange_" + i);
			if (i == 0)
			{
				prop["exchange"] = "<txt text=\"" + strBack + " \" onclick='onClkExchange' clickpar='openui:spiritAnmal' format='MtTfExchange'/>";
			}
			else
			{
				prop["exchange"] = "<txt text=\"" + strBack + " \" onclick='onClkExchange' clickpar='openui:mdlg_scoreshop' format='MtTfExchange'/>";
			}
		}
		if (items != null)
		{
			_NineContent.SetDropAwd(items);
		}
		//父类设置卫宝传送副本的层数
		_NineContent.SetCurFloor((data["index"]._int - 1).ToString(), data["maxFloor"]._str);
		string strFloor = SystemManager.database.GetLanguagePark("tower", "floor");
		strFloor = DebugTrace.Printf(strFloor, data["index"]._str);

		_onTowerProcess();
	}




	/// <summary>
	/// 设置卫宝传送副本信息只需要刷新两页
	/// </summary>
	/// <param name="prelvlmis">当前挑战的副本</param>
	/// <param name="chapter">当前章节</param>
	protected void _setCurTowerInfo(int prelvlmis, int chapter)
	{
		// Converts the window of up to four floors around prelvlmis into display data, adding the
		// chapter's floor count to each entry.
		List<Variant> retData = new List<Variant>();
		List<Variant> levels = LoadConfigManager.svrLevelConfig.get_levelmis_byChapter((uint)chapter);
		if (levels == null)
		{
			return;
		}
		int maxFloor = levels.Count;

		List<Variant> data = _getCurPageInfo(prelvlmis, levels);
		if (data == null)
		{
			return;
		}
		for (int i = 0; i < data.Count; ++i)
		{
			Variant item = data[i];
			if (item != null)
			{
				Variant info = GetTowerClientData((uint)prelvlmis, item);
				info["maxFloor"] = maxFloor;
				retData.Add(info);
			}
		}

		_NineContent.SetTowerTileInfo(retData);



	}

	/// <summary>
	/// Compares the floor's prelvlmis with the current one. With current 5, a floor at 7 can be
	/// entered, one at 5 can be entered and is selected, and one at 3 cannot be entered. It also
	/// adds the boss name, difficulty, scene config, floor number and chapter.
	/// </summary>
	public Variant GetTowerClientData(uint prelvlmis, Variant lvlmisData)
	{
		Variant retData = new Variant();
		string name = SystemManager.database.GetLanguagePark("tower", "name");
		if (prelvlmis < lvlmisData["prelvlmis"]._uint)
		{
			retData["enter"] = true;
			retData["select"] = false;
		}
		else if (prelvlmis == lvlmisData["prelvlmis"]._uint)
		{
			retData["enter"] = true;
			retData["select"] = true;
		}
		else
		{
			retData["enter"] = false;
			retData["select"] = false;
		}

		Variant scenecfg = LoadConfigManager.clientGeneralConfig.GetTowerLvlMis((int)lvlmisData["tpid"]);
		uint floor = LoadConfigManager.svrLevelConfig.GetLevelMisFloor(lvlmisData);
		retData["bossName"] = SystemManager.database.GetLanguagePark("monName", lvlmisData["lvlmis_boss"]._str);
		retData["diff_lvl"] = (int)lvlmisData["lvlmis_diff"];
		retData["gen_conf"] = scenecfg;
		retData["index"] = floor;
		retData["tpid"] = lvlmisData["tpid"]._uint;
		retData["chapter"] = lvlmisData["chapter"];
		retData["lvlname"] = DebugTrace.Printf(name, floor.ToString());//设置第多少层
		return retData;
	}

	/// <summary>
	/// Picks four consecutive floors around the current one, or returns null when it is not found.
	/// Even index i starts at i - 2 (0 stays 0), and odd i starts at i - 1, except 17, which starts
	/// at 14. The end is start + 3, capped at the last floor. Index 6 gives 4 to 7, index 7 gives 6
	/// to 9, and with 18 floors index 17 gives 14 to 17.
	/// </summary>
	protected List<Variant> _getCurPageInfo(int prelvlmis, List<Variant> arr)
	{
		int idx = -1;
		int totalLen = arr.Count;//18层，全部的层数
		List<Variant> retData = null;
		for (int i = 0; i < arr.Count; ++i)
		{
			if (arr[i]["prelvlmis"]._int32 == prelvlmis)
			{
				idx = i;
				break;
			}
		}

		if (idx != -1)
		{
			retData = new List<Variant>();
			// begin 是目前挑战的层数
			if (idx % 2 == 0)
			{
				if (idx == 0)
				{
					begin = idx;
				}
				else
				{
					begin = idx - 2;
				}
			}
			else
			{
				if (idx == 17)//第18层
				{
					begin = idx - 3;
				}
				else
				{
					begin = idx - 1;
				}

			}
			end = begin + 3;
			if (end > totalLen - 1)
			{
				end = totalLen - 1;
			}
			while (begin <= end)
			{
				retData.Push(arr[begin]);
				begin++;
			}

		}
		return retData;
	}

	/// <summary>
	/// Requests the record list for the whole floor range; _onTowerBack receives the result.
	/// </summary>
	public void _onTowerProcess()
	{
		records = GameDataManager.levelData.GetRecord(0, 0, _lvlmisLen);
	}
	/// <summary>
	/// Stores the records and refreshes the first-pass text for the cached floor.
	/// </summary>
	public void _onTowerBack(List<Variant> arr)
	{
		records = arr;
		refreshTowerRecord(records, _towerLvlData);
	}

	/// <summary>
	/// Shows the first record whose ltpid matches the floor's tpid, with its name and time. Without
	/// a match the default name is kept and no time is set. Only pushes to the view while the pad
	/// is shown.
	/// </summary>
	public void refreshTowerRecord(List<Variant> dataArr, Variant  lvlData = null)
	{
		if (dataArr == null)
		{

			return;
		}

		Variant data = new Variant();
		string nameStr = SystemManager.database.GetLanguagePark("script_activity", "not_yet");
		for (int i = 0; i < dataArr.Count; i++)
		{
			Variant record = dataArr[i];
			if (record != null &&
				lvlData != null &&
				(int)record["ltpid"] == (int)lvlData["tpid"])//record里是服务器数据，lvlData是客户端配表数据
			{
				nameStr = record["name"]._str;
				string time = UIUtility.get_time(record["tm"]._uint, true, true);
				data["tm"] = time;
				break;
			}
		}
		nameStr = LoadConfigManager.clientGeneralConfig.TransToSuperText(nameStr);
		data["name"] = nameStr;
		if (IsShow())
		{
			_NineContent.SetFirstPass(data);
		}
	}
	protected void _setChapter()
	{
	}

	/// <summary>
	/// 卫宝传送副本的进入选项
	/// </summary>
	public void EnterLVL()
	{
		// Requires RefreshTowerDropItemPage to have cached a floor. Floors whose enter flag is
		// false only show a tip.
		string lang;
		if (_towerLvlData["enter"]._bool)
		{
            PadBase.cachePb = null;
            PadBase.callback = null;
            GUIManager.ScriptEnter.ToEnterScript(_towerLvlData["tpid"]._uint, (int)_npcid, _towerLvlData["diff_lvl"]._int32, false);
            GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
        }
        else
		{

			lang = SystemManager.database.GetLanguagePark("script_activity", "hadpassed");
			UIToolTipManager.Instance.ShowPopTipMessage(lang, PopTipMsgType.SYSMSG_TYPE_MSGBOX);
		}
	}

	public Variant Get_towerLvlData()
	{
		return _towerLvlData;
	}

	public void UpdateTowerData(NetSocket.Request.s2c_ply_msg data)
	{
		// subtp 1 updates the reset counts; a free count of zero leaves the cached one and the texts.
		// subtp 2 and 3 rebuild the whole tower page.
		if (data.subtp == 1)
		{
			if (data.reset_cnt > 0)
			{
				_reset_cnt = (int)data.reset_cnt;
				string str = UIUtility.GetHtmlText("multiLvlInfo", "freecnt");
				_NineContent.SetResetCnt(DebugTrace.Printf(str, data.reset_cnt.ToString()));
				str = UIUtility.GetHtmlText("multiLvlInfo", PlayerManager.characterInfo.isVip ? "vipcanbuycnt" : "canbuycnt");
				_NineContent.SetRestBuyCnt(DebugTrace.Printf(str, data.can_buy_reset_cnt.ToString()));
			}
			if (data.can_buy_reset_cnt >= 0)
			{
				_can_buy_reset_cnt = (int)data.can_buy_reset_cnt;
			}
		}
		else if (data.subtp == 2)
		{
			_refreshTowerPage();
		}
		else if (data.subtp == 3)//扫荡
		{
			_refreshTowerPage();
			// Sweep rewards are shown only when the reply carries items.
			if (data.itms != null)
			{
				var levels = LoadConfigManager.svrLevelConfig.get_levelmis_byChapter(data.chapter);
				var passIdx = (int)data.idx + 1;
				if (data.chapter < _towerLvlData["chapter"]._uint)
				{
					passIdx = levels.Count;
				}
				SaoDangOpenCB(data);
			}
		}
		sweepUIOpenCallBack();
	}
	/// <summary>
	/// Shows the sweep result only while the sweep panel is open. Type 30 shows the passed floor as
	/// idx + 1 with the items; other types leave it unchanged.
	/// </summary>
	public void SaoDangOpenCB(NetSocket.Request.s2c_ply_msg data)
	{
		if (!nineSweepPanel.gameObject.activeSelf)
		{
			return;
		}

		_curSweepType = data.tp;
		if (data.tp == 30)
		{
			string desc = SystemManager.database.GetLanguagePark("multiLvlInfo", "havePass");
			SweepAwd.gameObject.SetActive(true);
			SweepAwd.Setdesc(DebugTrace.Printf(desc, (data.idx + 1).ToString()), true);
			SweepAwd.SetItem(data.itms);
		}
		else if (data.tp == 38)//boss武器库
		{
			SweepAwd.gameObject.SetActive(true);
			SweepAwd.Setdesc(string.Empty, false);
			SweepAwd.SetItem(data.itms);
		}
	}
	#region [扫荡]
	/// <summary>
	/// Last sweep type received; set by SaoDangOpenCB.
	/// </summary>
	protected uint _curSweepType = 30;
	/// <summary>
	/// 打开扫荡界面
	/// </summary>
	public void openSweepUI()
	{
		// flag records whether this method hid the 3D model.
		nineSweepPanel.gameObject.SetActive(true);
        sweepUIOpenCallBack();
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
        if (GUIManager.pad_CopyMap._NineContent.ModelTrans.gameObject.activeSelf)
        {
            GUIManager.pad_CopyMap._NineContent.ModelTrans.gameObject.SetActive(false);
            flag = true;
        }
        else
        {
            flag = false;
        }
          
	}
    public bool flag = true;
	/// <summary>
	/// Fills the sweep panel with the chapter list and the current reset counts; skipped while the
	/// pad is hidden.
	/// </summary>
	protected void sweepUIOpenCallBack()
	{
		if (!IsShow())
			return;
		var listdata = getSweepChaInfos();
		nineSweepPanel.SetData(listdata);

		NetSocket.Request.s2c_get_lvlmis_res lvlmisData = GameDataManager.levelData.get_lvlmis_data();

		nineSweepPanel.SetUIinfo((int)lvlmisData.reset_cnt, (int)lvlmisData.can_buy_reset_cnt);
	}
	/// <summary>
	/// Each chapter is cloned before its keys are set, so the shared config entries are not
	/// changed. The current chapter shows the cached floor's index. Earlier chapters are marked
	/// passed. For example, with _curChapterIdx 7 and ten chapters configured, eight entries come
	/// out, for chaInfo[7] down to chaInfo[0].
	/// </summary>
	protected List<Variant> getSweepChaInfos()
	{
		List<Variant> chaInfo = LoadConfigManager.clientGeneralConfig.GetChapterConf();
		List<Variant> multiLvl = LoadConfigManager.svrLevelConfig.GetMultiLevel();
		if (chaInfo == null)
		{
			return null;
		}

		// Lists at least chapters 0..5, as far as the chapter config goes. The loop runs from len
		// down to 0 inclusive, so len + 1 entries come out, newest first.
		int len = _curChapterIdx >= 5 ? _curChapterIdx : 5;
		Variant chaData;
		int maxLen = chaInfo.Count - 1;
		len = Math.Min(len, maxLen);
		List<Variant> retData = new List<Variant>();
		for (; len >= 0; --len)
		{
			chaData = chaInfo[len].clone();//请看List 里同一个Variant对象所带来的问题
			List<Variant> lvlMisArr = LoadConfigManager.svrLevelConfig.get_levelmis_byChapter((uint)chaData["id"]);
			chaData["cur"] = false;
			chaData["pass"] = false;
			chaData["floor"] = lvlMisArr.Count + 1;
			chaData["maxfloor"] = lvlMisArr.Count;
			chaData["cahpter"] = len + 1;
			chaData["curCha"] = _curChapter;
			// maxcnt is free plus buyable resets.
			chaData["maxcnt"] = _reset_cnt + _can_buy_reset_cnt;
			if (chaData["id"]._int32 == _curChapter)
			{
				chaData["cur"] = true;
				chaData["floor"] = _towerLvlData["index"];
			}
			else if (chaData["id"]._int32 < _curChapter)
			{
				chaData["pass"] = true;
			}
			retData.Add(chaData);
		}
		return retData;
	}
	/// <summary>
	/// 扫荡卫宝传送副本
	/// </summary>
	/// <param name="cha"></param>
	public void buycntAndSweep(int cha)
	{
		// With free resets left, it sends the sweep and asks for its result through DelayAction(5,
		// ...). With none left, it goes to the purchase path. If no resets can be bought, it shows
		// a warning. If the price tier for the next reset costs more currency than the player has,
		// it offers the shop. Otherwise it confirms the purchase.
		_curselectCha = cha;
		NetSocket.Request.s2c_get_lvlmis_res lvlmisData = GameDataManager.levelData.get_lvlmis_data();
		if (lvlmisData.reset_cnt == 0)
		{
			uint yb = (uint)(PlayerManager.characterInfo.yb);

			// boughtCnt is the number of resets already bought (the maximum minus those still
			// buyable). It selects the price tier for the next purchase.
			int boughtCnt = LoadConfigManager.svrGeneralConfig.Get_buyLvlmis_reset_maxcnt() - _can_buy_reset_cnt;
			if (_can_buy_reset_cnt <= 0)
			{
				string warn = SystemManager.database.GetLanguagePark("lan_panel", "copymap19");
				UIToolTipManager.Instance.ShowDialogTip(warn, null, null, true, "確 定", "取 消");
				return;
			}
			else if (boughtCnt < 0)
			{
				return;
			}
			// boughtCnt picks the price tier: with a max of 5 and 3 still buyable, tier 2 applies.
			Variant cfg = LoadConfigManager.svrGeneralConfig.Get_buyLvlmis_reset_cnt(boughtCnt);
			if (cfg == null)
			{
				return;
			}
			string tips = SystemManager.database.GetLanguagePark("ui_text", "noYB");
			if (yb < cfg["cost_yb"]._uint)
			{
				string warn = SystemManager.database.GetLanguagePark("firstcharge", "notenoughmoney");
				UIToolTipManager.Instance.ShowDialogTip(warn, () =>
				{
					GUIManager.PadShop.SetCurrentToggle(2);
					GUIManager.PadShop.ShowPad(true);
				}, null, true, "確 定", "取 消");

			}
			else
			{
				_onClkAddCnt();
			}
		}
		else
		{
			SendSweepTowerMsg(cha);
			DelayAction(5, getTowerSweepAwd);
		}
	}

	/// <summary>
	/// Looks up the same price tier as buycntAndSweep and asks the player to confirm it; confirming
	/// calls _sendAddResetCnt.
	/// </summary>
	private void _onClkAddCnt()
	{
		int boughtCnt = LoadConfigManager.svrGeneralConfig.Get_buyLvlmis_reset_maxcnt() - _can_buy_reset_cnt;
		if (boughtCnt < 0)
		{
			return;
		}
		string tipText = SystemManager.database.GetLanguagePark("team_lvl", "resetcnt");
		Variant cfg = LoadConfigManager.svrGeneralConfig.Get_buyLvlmis_reset_cnt(boughtCnt);
		if (cfg == null)
		{
			return;
		}
		tipText = DebugTrace.Printf(tipText, cfg["cost_yb"]._str);
		string tips = SystemManager.database.GetLanguagePark("UIMBCheck", "not_warning_again");
		UIToolTipManager.Instance.ShowDialogTip(tipText, _sendAddResetCnt, null, true, "確 定", "取 消");
	}

	/// <summary>
	/// Sends the purchase (subtp 1), then the sweep (subtp 3) for the chosen chapter, then asks for
	/// the result (subtp 4) through DelayAction(5, ...).
	/// </summary>
	protected void _sendAddResetCnt()
	{
		SendlvlTowerMsg(1);
		SendSweepTowerMsg(_curselectCha);
		DelayAction(5, getTowerSweepAwd);
	}

	/// <summary>
	/// 获得卫宝传送副本的扫荡结果
	/// </summary>
	public void getTowerSweepAwd()
	{
		// Subtype 4 asks for the sweep result.
		SendlvlTowerMsg(4);
	}

	/// <summary>
	/// Sends a type-30 request with the given subtype; subtype 4 also sets a fixed ltpid.
	/// </summary>
	public void SendlvlTowerMsg(int number)
	{
		var msg = new NetSocket.Request.c2s_ply_msg();
		msg.tp = 30;
		if (number == 4)
		{
			msg.ltpid = 999;
		}
		msg.subtp = (uint)number;

		NetworkManager.ClientHandle.Send(msg);
	}

	/// <summary>
	/// Sends a type-30 sweep request (subtype 3) for the chapter.
	/// </summary>
	public void SendSweepTowerMsg(int chapter)
	{
		var msg = new NetSocket.Request.c2s_ply_msg();
		msg.tp = 30;
		msg.subtp = 3;
		msg.chapter = (uint)chapter;
		NetworkManager.ClientHandle.Send(msg);
	}
	#endregion
}
#endregion
#region [红点]
public partial class Pad_CopyMap : PadBase
{
	


	/// <summary>
	/// Checks up to six entries of config set type and lights RedPoint[type + 1] when any unlocked
	/// entry still has free or buyable runs. Entries with optm also need that many server days.
	/// Each entry first clears the point, and the loop stops at the first one that lights it. The
	/// return value is always false; the result is the red point's state.
	/// </summary>
	public bool CheckRedPoint(int type)
	{

		Variant conf = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(type);

		AssignLtpids(conf);

		for (int i = 0; i < 6; i++)
		{
			var lvlinfo = conf[i];
			if (lvlinfo == null)
			{
				continue;
			}
			int curltpid = (int)lvlinfo["ltpid"];
			// ltpidsA is rebuilt on each call, one entry per config, null where the config is missing
			// or its ltpid is empty.
			if (ltpidsA[i] == null)
			{
				if (lvlinfo["ltpid"]._str != string.Empty)
				{
					ltpidsA[i] = lvlinfo["ltpid"]._str.split(",");
				}
			}
			if (ltpidsA[i] != null && ltpidsA[i].Length > 1)
			{
				curltpid = getCurLtpid(ltpidsA[i]);
			}
			Variant lvlData = LoadConfigManager.svrLevelConfig.get_level_data((uint)curltpid);
			if (lvlData == null)
			{
				continue;
			}
			Variant lvlinfo1 = msgToVariant(GameDataManager.levelData.get_lvl_cnt((uint)curltpid));
			Variant thediff = GetDiff(lvlData, lvlinfo1);
			int lv = (int)thediff["lv"];
			// Clearing at the start of each entry means a later entry with no runs turns off a
			// point only if no earlier entry lit it, since lighting breaks the loop.
			RedPoint[type + 1].SetActive(false);
			Variant lvlCnt = GameDataManager.playerEnterData.GetLevelCntInfo((uint)curltpid, lv);
			if (lvlCnt["free_cnt"]._int > 0 || (lvlCnt["buy_cnt"]._int > 0))
			{
				// A min level of 0 or below, such as the -1 of a closed entry, never lights the
				// point.
				if (conf[i]["attchk"][0]["min"]._int > 0 && PlayerManager.characterInfo.level >= conf[i]["attchk"][0]["min"]._int)
				{
					if (conf[i].ContainsKey("optm"))
					{
						if (SystemManager.database.GetServerDays() >= conf[i]["optm"]._int)
						{
							RedPoint[type + 1].SetActive(true);
                            GUIManager.MainGUIPanel.RedBack(true, 6);
                            break;
						}
					}
					else
					{
						RedPoint[type + 1].SetActive(true);
                        GUIManager.MainGUIPanel.RedBack(true, 6);
                        break;
					}
				}
				else
				{
					RedPoint[type + 1].SetActive(false);
				}
			}

		}
		return false;
	}

	/// <summary>
	/// Per-entry split id lists for CheckRedPoint, rebuilt by AssignLtpids on each check.
	/// </summary>
	List<string[]> ltpidsA = new List<string[]>();
	/// <summary>
	/// Clears the list and adds six slots, null where the config entry is missing or its ltpid is
	/// empty.
	/// </summary>
	private void AssignLtpids(Variant conf)
	{
		ltpidsA.Clear();
		if(ltpidsA.Count == 0)
		{
			for (int i = 0; i < 6; i++)
			{
				var lvlinfo = conf[i];
				if (lvlinfo == null)
				{
					ltpidsA.Add(null);
					continue;
				}

				if (lvlinfo["ltpid"]._str != string.Empty)
				{
					ltpidsA.Add(lvlinfo["ltpid"]._str.split(","));
				}
				else
				{
					ltpidsA.Add(null);
				}
			}
		}
	}
    private void StartLightLeft()
    {
        LightLeft.ResetToBeginning();
        LightLeft.Play();
    }

    private void StartLightRight()
    {
        LightRight.ResetToBeginning();
        LightRight.Play();
    }

    /// <summary>
    /// Every 1.5 seconds it restarts the left light, and the right one 0.1 seconds later.
    /// </summary>
    void Update()
    {
        if (Time.time - CurrentTime > 1.5f)
        {
            CurrentTime = Time.time;
            StartLightLeft();
            Invoke("StartLightRight", 0.1f);
        }
    }

    /// <summary>
    /// Uses the min level of the first cached config entry, so _singleLvlConf must already be
    /// loaded.
    /// </summary>
    public void NoOpenTips()
    {
        UIToolTipManager.Instance.ShowPopTipMessage(DebugTrace.Printf(SystemManager.database.GetLanguagePark("lan_panel", "copymap20"), _singleLvlConf[0]["attchk"][0]["min"]._str), PopTipMsgType.SYSMSG_TYPE_MIDMSG);

    }

    /// <summary>
    /// The member count turns green at three players, the same minimum EnterCopyMap needs to create
    /// a team instance.
    /// </summary>
    private void TeamDataRefresh()
    {
        string labFormat = SystemManager.database.GetLanguagePark("teampCopy", "teamLab");
        int PlayerNum = GameDataManager.teamData.TeamPlayNum();

        string numColor;
        if (PlayerNum >= 3)
        {
            numColor = "00FF00";
        }
        else
        {
            numColor = "FF0000";
        }
        teamLab.text = DebugTrace.Printf(labFormat, numColor, PlayerNum.ToString());

    }
    /// <summary>
    /// 是否是组队
    /// </summary>
    private void teamOrPerson()
    {
        // Team mode shows the member label and hides the buy-count and add-item buttons; single
        // mode does the reverse.
        if (TorP == 1)
        {
            teamLab.gameObject.SetActive(true);
            addCountBtn.gameObject.SetActive(false);
            AddItemBtn.gameObject.SetActive(false);
        }
        else
        {
            teamLab.gameObject.SetActive(false);
            addCountBtn.gameObject.SetActive(true);
            AddItemBtn.gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// Closes this pad before opening the other one, the hand-off SelectSet uses for group 3.
	/// </summary>
	public void OpenRichMan()
	{
		ShowPad(false);
		GUIManager.PadPlayCraps.ShowPad(true);
	}
}
#endregion
