/*
 * Builds a quest panel whose toggles are named "btn_toggle_" plus a number: ShowPad switches one
 * on, ToggleTab stores its name in currTab, and ShowTab rebuilds the list from the content given
 * to SetTaskContent through UpdateMainMis, UpdateExt or UpdateDaily. For the two daily sets, the
 * set*Data methods turn player mission state into Variant records, and SetRmisAppAwdInfo and
 * SetRmisAppGoalInfo draw those records as award slots, stars and goal text. onOpenRmis and
 * onOpenRjRmis set currType, and changeLabel and changeRjLabel set currRtype. Together these two
 * fields decide what OnClickGoTo and OnClickRfreshStar act on. cacheString keeps the last goal
 * text so that OnClickGoTo can follow an "openui" link inside it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Cross;
public class TaskPanel : PadBase
{

    /// <summary>
    /// Prefab cloned by CreateGuiBagItems once for each award slot.
    /// </summary>
    public GuiBagItem templateBg;

    /// <summary>
    /// Prefab instantiated once per tab rebuild; its template_mis component fills the quest lines.
    /// </summary>
    public GameObject Template_mis;

    /// <summary>
    /// List container that is emptied and refilled on each rebuild; ShowTab also uses its UIPanel
    /// and UITable to reset scrolling and layout.
    /// </summary>
    public GameObject misParent;

    public UILabel misDesc;

    /// <summary>
    /// Quest track entries from SetTaskContent, read by their "type" key and, for daily entries,
    /// their "rmistype" key.
    /// </summary>
    List<Variant> _mContent;

    public UILabel misTitle;

    /// <summary>
    /// Award slots filled in order from index 0; creatckbag builds five of them.
    /// </summary>
    public GuiBagItem[] awardItems;

    public GameObject itemCont;

    /// <summary>
    /// Quest that OnClickGoTo auto-runs when the active tab is not the daily one and cacheString
    /// holds no "openui" link.
    /// </summary>
    public uint misId;

    /// <summary>
    /// Holds UISprite stars named "star" plus a number; SetRmisAppAwdInfo fills each star whose
    /// number is at most the record's quality.
    /// </summary>
    public GameObject starCont;

    public UILabel misNum;

    public GameObject rmis;

    /// <summary>
    /// Name of the toggle last switched on, compared against "btn_toggle_1" to "btn_toggle_3".
    /// </summary>
    string currTab;

    public UILabel btn_go_label;

    public GameObject btn_go;

    /// <summary>
    /// Daily button mode: 1 accept, 2 go to the quest, 3 hand in. Set by changeLabel and
    /// changeRjLabel, read by OnClickGoTo.
    /// </summary>
    int currRtype=0;

    /// <summary>
    /// Refresh button that is shown only in accept mode, with a label set by changeLabel or
    /// changeRjLabel.
    /// </summary>
    public UIButton btn_reFresh;

    //分日常任务，以下为用的属性和方法

    public GameObject toggleCont;
    /// <summary>
    /// 右边控件
    /// </summary>
    public GameObject right;

    /// <summary>
    /// 左边控件
    /// </summary>
    public GameObject info;

    /// <summary>
    /// Texture for the panel background.
    /// </summary>
    public UITexture taskBg;

    /// <summary>
    /// Daily subtype to preselect on the next tab build. ShowPad sets it, ShowTab hands it to
    /// UpdateDaily, and ToggleTab clears it after one use.
    /// </summary>
    int rmisType = 0;


    /// <summary>
    /// Selects the daily set for OnClickGoTo and OnClickRfreshStar: 1 means the Rj set and 2 means
    /// the role daily set.
    /// </summary>
    public int currType;

    int nowDailyCount;

    /// <summary>
    /// Text last written to misDesc by the setters; OnClickGoTo searches it for a link to follow.
    /// </summary>
    string cacheString;

    public void OnClickClose()
    {
        // Switching the first toggle on before hiding makes the panel reopen on that toggle.
        UIToggle[] toggles = toggleCont.GetComponentsInChildren<UIToggle>();
        toggles[0].value = true;
        GUIManager.TaskPanel.ShowPad(false);
    }

    void Awake()
    {
    }

    /// <summary>
    /// Rebuilds the award slots from the context menu. Because awardItems is set to null first, the
    /// check always passes and five slots are created 80 units apart.
    /// </summary>
    [ContextMenu("creatckbag")]
    public void creatckbag()
    {
        awardItems = null;
        NGUITools.DestroyChildren(itemCont.transform);
        if (awardItems == null || awardItems.Length == 0)
        {
            awardItems = CreateGuiBagItems(itemCont.transform, 5, 80f);
        }
    }

    /// <summary>
    /// Places column clones in one row under tf at x = width * i. For example, 5 slots with width
    /// 80 sit at x 0, 80, 160, 240 and 320. Each clone runs Maincreat and then gets an empty icon
    /// before it is stored.
    /// </summary>
    public GuiBagItem[] CreateGuiBagItems(Transform tf, int column, float width)
    {
        GuiBagItem[] items = new GuiBagItem[column];
        Vector3 pos = Vector3.zero;
        for (int i = 0; i < column; ++i)
        {
            GameObject g = GameObject.Instantiate<GameObject>(templateBg.gameObject);
            g.transform.parent = tf;
            pos.x = width * i;
            g.transform.localPosition = pos;
            g.transform.localScale = Vector3.one;
            g.transform.GetComponent<GuiBagItem>().Maincreat();
            g.transform.GetComponent<GuiBagItem>().SetIcon(string.Empty);
            items[i] = g.transform.GetComponent<GuiBagItem>();
        }
        return items;
    }

    public override void ShowPad(bool isShow, int type = 1)
    {
        // The base panel is shown or hidden first; toggle selection only runs when showing.
        base.ShowPad(isShow);
        if (isShow)
        {

            // Type 4 opens toggle 3 with daily subtype 3 preselected, and type 3 opens toggle 3
            // with subtype 2. Any other type leaves rmisType as it is.
            if (type == 4)
            {
                rmisType = 3;
                type = 3;
            }
            else if (type == 3)
            {
                rmisType = 2;
            }
            UIToggle[] gs = toggleCont.GetComponentsInChildren<UIToggle>();
            for (int it = 0; it < gs.Length; ++it)
            {
                // A name such as "btn_toggle_3" becomes "3" and then 3. Only the matching toggle
                // is switched on, and every other toggle is switched off.
                if (ExtensionMethods.ToInt(gs[it].name.Replace("btn_toggle_", string.Empty)) == type)
                {
                    gs[it].value = true;
                }
                else
                {
                    gs[it].value = false;
                }
            }          
        }
    }

    public void ShowTab(int rmistype = 0)
    {
        // Each branch clears misDesc and cacheString before rebuilding, so text from the previous
        // tab is neither shown nor followed by OnClickGoTo.
        if (currTab == "btn_toggle_1")
        {
            misDesc.text = string.Empty;
            
            cacheString = string.Empty;
            misNum.gameObject.SetActive(false);
            btn_go_label.text = SystemManager.database.GetLanguagePark("mission", "gotomis");
            rmis.SetActive(false);
            UpdateMainMis();
        }
        else if (currTab == "btn_toggle_2")
        {
            misDesc.text = string.Empty;
            cacheString = string.Empty;
            misNum.gameObject.SetActive(false);

            btn_go_label.text = SystemManager.database.GetLanguagePark("mission", "gotomis");
            rmis.SetActive(false);
            UpdateExt();
        }
        else if (currTab == "btn_toggle_3")
        {
            misDesc.text = string.Empty;
            cacheString = string.Empty;
            // Only the daily tab shows the remaining count and the rmis area.
            misNum.gameObject.SetActive(true);
            rmis.SetActive(true);
            UpdateDaily(rmisType);
        }
        // Scrolling is reset to the top (clip offset 0, y 191), and repositionNow makes UITable
        // lay out the freshly created list.
        misParent.GetComponent<UIPanel>().clipOffset = new Vector2(0f, 0f);
        misParent.transform.localPosition = new Vector3(misParent.transform.localPosition.x, 191f,misParent.transform.localPosition.z);
        misParent.GetComponent<UITable>().repositionNow =true;

    }

   

    public void ToggleTab()
    {

        // Toggle groups also report the toggle that turns off; only the one turning on rebuilds
        // the tab.
        if (UIToggle.current.value)
        {
            currTab = UIToggle.current.name;

            ShowTab(rmisType);
            // Clearing rmisType after one use means a later manual switch to the daily tab
            // preselects nothing.
            rmisType = 0;
        }
    }

	public void onOpenRmis()
 	{
        // Loads the role daily data (config type 1) into the mission state. It refreshes and sets
        // currType to 2 only when the data exists.
        Variant section = LoadConfigManager.clientGeneralConfig.GetDalyrepTypeRmis(1);
        PlayerManager.Instance.mission._dailyMissionData = GameDataManager.rmissionData.getRmisData(section);//角色日常
        if (PlayerManager.Instance.mission._dailyMissionData != null)
        {
            PlayerManager.Instance.mission._refreshDailyMission();
            currType = 2;
        }
 	}

    public void onOpenRjRmis()
    {
        // Same as onOpenRmis, but for the Rj daily (config type 2), and it sets currType to 1.
        Variant section = LoadConfigManager.clientGeneralConfig.GetDalyrepTypeRmis(2);
        PlayerManager.Instance.mission._dailyRjMissionData = GameDataManager.rmissionData.getRmisData(section);
        if (PlayerManager.Instance.mission._dailyRjMissionData != null)
        {
            PlayerManager.Instance.mission.refreshRjMission();
            currType = 1;
        }
    }

    public void SetTaskContent(List<Variant> content)
    {
        _mContent = content;
    }

    public void UpdateMainMis()
    {
        // Each rebuild replaces the whole list with one template_mis that shows only main-type
        // entries and preselects nothing.
        NGUITools.DestroyChildren(misParent.transform);
        GameObject g = GameObject.Instantiate(Template_mis);
        g.SetActive(true);
        g.transform.parent = misParent.transform;
        g.transform.localScale = Vector3.one;
        g.transform.localPosition = Vector3.zero;
        template_mis tm = g.GetComponent<template_mis>();
        tm.name.text = SystemManager.database.GetLanguagePark("UI_Class_mission_track", "mis_type_1");// "主线";
        tm.UpdateMis(_mContent, (int)MissionTrackType.mistype_main, 0);
    }

    /// <summary>
    /// Counts entries in _mContent whose type is daily.
    /// </summary>
    private int getDailyMisCount() {
        int count = 0;
        for (var i = 0;i < _mContent.Count;++i) {
            if (_mContent[i]["type"]._int == (int)MissionTrackType.mistype_daily) 
                ++count;
        }
        return count;
    }
    public void UpdateDaily(int rmistype =0)
    {
        // Unlike the other tabs, this passes rmisType so that a matching daily line can be
        // switched on.
        NGUITools.DestroyChildren(misParent.transform);
        GameObject dailyg = GameObject.Instantiate(Template_mis);
        dailyg.SetActive(true);
        dailyg.transform.parent = misParent.transform;
        dailyg.transform.localScale = Vector3.one;
        dailyg.transform.localPosition = Vector3.zero;
        template_mis daily_tm = dailyg.GetComponent<template_mis>();
        daily_tm.name.text = SystemManager.database.GetLanguagePark("UI_Class_mission_track", "mis_type_4");//"日常";
        daily_tm.UpdateMis(_mContent,(int)MissionTrackType.mistype_daily,rmisType);
    }

    public void UpdateExt()
    {
        // Same as UpdateMainMis, but filtered to extra-type entries.
        NGUITools.DestroyChildren(misParent.transform);
        GameObject g = GameObject.Instantiate(Template_mis);
        g.SetActive(true);
        g.transform.parent = misParent.transform;
        g.transform.localScale = Vector3.one;
        g.transform.localPosition = Vector3.zero;
        template_mis tm = g.GetComponent<template_mis>();
        tm.name.text = SystemManager.database.GetLanguagePark("UI_Class_mission_track", "mis_type_2");//"额外";
        tm.UpdateMis(_mContent, (int)MissionTrackType.mistype_ext, 0);
    }

    /// <summary>
    /// 主角日常，奖励数据
    /// </summary>
    /// <param name="misid"></param>
    public void setAwdData(uint misid=0)
    {
        Variant reData = new Variant();
        // fincnt supplies "dalycnt", the daily total, which is used below for the remaining count.
        Variant fincnt = GameDataManager.rmissionData.GetRmisDesc((int)PlayerManager.Instance.mission._dailyMissionData["rmis"]);//fincnt完成次数
        // When every role daily is done, the record has quality 0 and count 0. SetRmisAppAwdInfo
        // then returns early because the record has no "award".
        if (PlayerManager.Instance.mission._completeAll)
        {
            reData = APP.createGroup("qual", 0, "misnum", 0);   
        }
        else
        {
            // A zero misid falls back to the player's current daily quest. Quality defaults to 1
            // unless appgoal carries one, and randid comes from appgoal.
            if (misid == 0) misid = (uint)PlayerManager.Instance.mission._playerRmisInfo["misid"];
            int qual = 1;
            if (PlayerManager.Instance.mission._playerRmisInfo["appgoal"]["qual"] != null)
            {
                qual = (int)PlayerManager.Instance.mission._playerRmisInfo["appgoal"]["qual"];
            }
            int randid = (int)PlayerManager.Instance.mission._playerRmisInfo["appgoal"]["id"];

            Variant acceptedAwd;
   
            // Once the quest is accepted, the reward stored for it overrides the quality and
            // reward group.
            if (PlayerManager.Instance.mission.curMisAccept)
            {
                acceptedAwd = GameDataManager.rmissionData.GetAppawdRmis((int)misid);//奖励的质量等级
                if (acceptedAwd != null)
                {
                    qual = acceptedAwd["awd"]["qual"]._int;
                    randid = acceptedAwd["awd"]["id"]._int;
                }
            }

            Variant excfg = LoadConfigManager.svrMissionConfig.get_mis_appawd((uint)randid);
            // Returning here leaves the award slots showing their previous contents.
            if (excfg == null) return;

            Variant qualData = excfg["qual_grp"];
            Variant misdBasecfg = GameDataManager.missionData.get_mis_award(misid);
            Variant qualAward = new Variant();
            // Integer reward values grow by the quality percentage, and the division is done
            // first. For example, 250 with per 20 gives 250 + 250/100*20 = 250 + 2*20 = 290.
            // Non-integer values are copied as they are.
            foreach (string k in misdBasecfg.StrKeys)
            {
                qualAward[k] = misdBasecfg[k];
                if (qualAward[k].isInteger)
		        {
                    qualAward[k] = (Int32)misdBasecfg[k] + (Int32)misdBasecfg[k] / 100 * (Int32)qualData[qual]["per"];
		        }
            }

            reData["award"] = UIUtility.GetAwardItems(qualAward);
            // Items from the first award of the quality group are appended after the base rewards.
            // An item without "tpid" gets one copied from "id".
            if (qualData[qual].ContainsKey("awards"))
            {
                if (qualData[qual]["awards"].ContainsKey("award"))
                {
                    if (qualData[qual]["awards"]["award"][0] != null)
                    {
                        if (qualData[qual]["awards"]["award"][0].ContainsKey("itm"))
                        {
                            for (int itemindex = 0; itemindex < qualData[qual]["awards"]["award"][0]["itm"].Count; ++itemindex)
                            {
                                Variant itemData = qualData[qual]["awards"]["award"][0]["itm"][itemindex];
                                if (!itemData.ContainsKey("tpid"))
                                {
                                    if (itemData.ContainsKey("id"))
                                        itemData["tpid"] = itemData["id"];
                                }
                                reData["award"].pushBack(itemData);

                            }
                        }

                    }
                }
            }
            reData["misid"] = misid;
            // The quality is kept only when appgoal has more than two quality groups; otherwise it
            // becomes 5. GetDailyQual then maps it together with misid and randid.
            if (PlayerManager.Instance.mission._playerRmisInfo["appgoal"]["qual_grp"].Count > 2)
            {
                reData["qual"] = qual;
            }
            else
            {
                reData["qual"] = 5;
            }
            reData["qual"] = LoadConfigManager.clientGeneralConfig.GetDailyQual((int)misid, randid, (int)reData["qual"]);
            // Remaining runs are the daily total minus those finished; for example, 10 - 3 = 7.
            // When this is 0, SetRmisAppAwdInfo hides the right side.
            reData["misnum"] = (int)fincnt["dalycnt"] - (int)PlayerManager.Instance.mission._playerRmisInfo["fincnt"];
        }
        SetRmisAppAwdInfo(reData);
        
        
    }

    public void setGoalData(int misid=0)
    {
        Variant reData = new Variant();
        // When everything is complete, reData is replaced below. The record then has no misid, so
        // SetRmisAppGoalInfo leaves misDesc unchanged.
        string misinfo = SystemManager.database.GetLanguagePark("misComplete", misid.ToString());
        misinfo = "<txt text=\"" + misinfo + "\"/>";
        reData["misinfo"] = misinfo;
        if (PlayerManager.Instance.mission._completeAll)
        {
            string desc = SystemManager.database.GetLanguagePark("UI_Class_npc_carry", "completeAll");
            reData = APP.createGroup("qual", 0, "desc", desc);
        }
        else
        {

            if (misid == 0)
                misid = (int)PlayerManager.Instance.mission._playerRmisInfo["misid"];
            reData["misid"] = misid;
            int qual = 1;
            if (PlayerManager.Instance.mission._playerRmisInfo["appgoal"]["qual"] != null)
            {
                qual = (int)PlayerManager.Instance.mission._playerRmisInfo["appgoal"]["qual"];
            }
            int randid = (int)PlayerManager.Instance.mission._playerRmisInfo["appgoal"]["id"];


            reData["name"] = LoadConfigManager.svrMissionConfig.getMisName((uint)misid);


            Variant cfg = LoadConfigManager.svrMissionConfig.get_mission_conf((uint)misid, PlayerManager.characterInfo.camp);



            // The goal text uses the accepted state of the role daily. A completed goal shows a
            // fixed "done today" text instead of the goal string.
            Variant goal = PlayerManager.Instance.mission.get_goal_detail(cfg, null, "#c1472b", "onMissTrackClick", PlayerManager.Instance.mission.curMisAccept,string.Empty,string.Empty);
            
            if (goal["complete"]._bool)
            {
                reData["desc"] = SystemManager.database.GetLanguagePark("mission", "complete_mis_day");
            }
            else
            {
                reData["desc"] = goal["str"];
            }

            // When there are more than two quality groups, the mapped quality is inverted as
            // _max_qual + 1 - q. For example, max 5 and q 2 give 4. Otherwise the quality is 1.
            reData["qual"] = LoadConfigManager.clientGeneralConfig.GetDailyQual(misid,randid,qual);

            if (PlayerManager.Instance.mission._playerRmisInfo["appgoal"]["qual_grp"].Count > 2)
            {

                reData["qual"] = (float)(PlayerManager.Instance.mission._max_qual + 1 - reData["qual"]._int);
            }
            else
            {
                reData["qual"] = 1;
            }
            // The raw appgoal quality and the quest id are saved in the mission's _lastData.
            PlayerManager.Instance.mission._lastData["goalqual"] = qual;
            PlayerManager.Instance.mission._lastData["misid"] = misid;
        }
        SetRmisAppGoalInfo(reData);
    }


    public void setRjAwdData(uint misid = 0)
    {
        Variant reData = new Variant();
        Variant fincnt = GameDataManager.rmissionData.GetRmisDesc((int)PlayerManager.Instance.mission._dailyRjMissionData["rmis"]);//fincnt完成次数
        if (PlayerManager.Instance.mission._RjMissCompleteAll)
        {
            reData = APP.createGroup("qual", 0, "misnum", 0);          
        }
        else
        {

            if (misid == 0) misid = (uint)PlayerManager.Instance.mission._playerRjRmisInfo["misid"];
            int qual = 1;
            int randid = 0;
            if (PlayerManager.Instance.mission._playerRjRmisInfo != null)
            {
                if (PlayerManager.Instance.mission._playerRjRmisInfo["appgoal"]["qual"] != null)
                {
                    qual = (int)PlayerManager.Instance.mission._playerRjRmisInfo["appgoal"]["qual"];
                    randid = (int)PlayerManager.Instance.mission._playerRjRmisInfo["appgoal"]["id"];
                }
            }


            Variant acceptedAwd;

            if (PlayerManager.Instance.mission.curRjMisAccept)
            {
                acceptedAwd = GameDataManager.rmissionData.GetAppawdRmis((int)misid);//奖励的质量等级
                if (acceptedAwd != null)
                {
                    qual = (int)acceptedAwd["awd"]["qual"];
                    randid = (int)acceptedAwd["awd"]["id"];
                }
            }

            Variant excfg = LoadConfigManager.svrMissionConfig.get_mis_appawd((uint)randid);
            if (excfg == null) return;

            Variant qualData = excfg["qual_grp"];
            Variant misdBasecfg = GameDataManager.missionData.get_mis_award(misid);
            Variant qualAward = new Variant();
            foreach (string k in misdBasecfg.StrKeys)
            {
                qualAward[k] = misdBasecfg[k];
                if (qualAward[k].isInteger)
                {
                    // Same percent scaling as setAwdData: 250 with per 20 gives 290.
                    qualAward[k] = (Int32)misdBasecfg[k] + (Int32)misdBasecfg[k] / 100 * (Int32)qualData[qual]["per"];
                }
            }
            reData["award"] = UIUtility.GetAwardItems(qualAward);
            reData["misid"] = misid;
            if (PlayerManager.Instance.mission._playerRjRmisInfo["appgoal"]["qual_grp"].Count > 2)
            {
                reData["qual"] = qual;
            }
            else
            {
                reData["qual"] = 5;
            }
            PlayerManager.Instance.mission._lastRjData["awdqual"] = qual;
            reData["qual"] = LoadConfigManager.clientGeneralConfig.GetDailyQual((int)misid, randid, (int)reData["qual"]);
            reData["misnum"] = (int)fincnt["dalycnt"] - (int)PlayerManager.Instance.mission._playerRjRmisInfo["fincnt"];
        }
        SetRmisAppAwdInfo(reData);
    }

    public void setRjGoalData(int misid = 0)
    {
        Variant reData = new Variant();
        string misinfo = SystemManager.database.GetLanguagePark("misComplete", misid.ToString());
        misinfo = "<txt text=\"" + misinfo + "\"/>";
        reData["misinfo"] = misinfo;
        if (PlayerManager.Instance.mission._RjMissCompleteAll)
        {
            string desc = SystemManager.database.GetLanguagePark("UI_Class_npc_carry", "completeAll");
            reData = APP.createGroup("qual", 0, "desc", desc);
        }
        else
        {

            if (misid == 0)
                misid = (int)PlayerManager.Instance.mission._playerRjRmisInfo["misid"];

            reData["misid"] = misid;
            int qual = 1;
            if (PlayerManager.Instance.mission._playerRjRmisInfo["appgoal"]["qual"] != null)
            {
                qual = (int)PlayerManager.Instance.mission._playerRjRmisInfo["appgoal"]["qual"];
            }
            int randid = (int)PlayerManager.Instance.mission._playerRjRmisInfo["appgoal"]["id"];

            if (PlayerManager.Instance.mission.curRjMisAccept)
            {
                
            }
            reData["name"] = LoadConfigManager.svrMissionConfig.getMisName((uint)misid);


            Variant cfg = LoadConfigManager.svrMissionConfig.get_mission_conf((uint)misid, PlayerManager.characterInfo.camp);

            Variant goal = PlayerManager.Instance.mission.get_goal_detail(cfg, null, "#c1472b", "onMissTrackClick", PlayerManager.Instance.mission.curRjMisAccept, string.Empty, string.Empty);
            if (goal["complete"]._bool)
            {
                reData["desc"] = SystemManager.database.GetLanguagePark("mission", "complete_mis_day");
            }
            else
            {
                reData["desc"] = goal["str"];
            }
            reData["qual"] = LoadConfigManager.clientGeneralConfig.GetDailyQual(misid, randid, qual);

            if (PlayerManager.Instance.mission._playerRjRmisInfo["appgoal"]["qual_grp"].Count > 2)
            {
                // The same inversion as setGoalData, done here with uint arithmetic: max 5 and q 2
                // give 4.
                reData["qual"] = PlayerManager.Instance.mission._max_qual + 1 - (uint)reData["qual"];
            }
            else
            {
                reData["qual"] = 1;
            }
            PlayerManager.Instance.mission._lastRjData["goalqual"] = qual;
            PlayerManager.Instance.mission._lastRjData["misid"] = misid;
        }

        SetRmisAppGoalInfo(reData);
    }

    //////////////////自动任务////////////////
    public void SetRmisAppGoalInfo(Variant data)
    {
        // Only a record with both "desc" and "misid" changes the display; the complete-all record
        // from the goal setters has neither.
        if (data == null)
        return;
        
        if (data.ContainsKey("desc"))
        {
            if (data.ContainsKey("misid"))
            {
                
                uint misid = (uint)data["misid"];
                int state;

                state = GameDataManager.missionData.get_mis_state(misid);
                // cacheString keeps the goal text even when state 2 shows the "isAcp" text
                // instead.
                cacheString = (string)data["desc"];
                if (state == 2)//重复任务已完成则什么都不显示
                {
                     misDesc.text = SystemManager.database.GetLanguagePark("newpanel", "isAcp");
                }
                else
                {

                     misDesc.text = (string)data["desc"];
                }
            }
        }
    }

    /// <summary>
    /// Shows the goal or turn-in text and the reward items for a main or extra quest. A quest
    /// without a config shows nothing new.
    /// </summary>
    public void SetAwardData(uint mid)
    {
        // A missing config returns before misDesc is touched, so earlier text stays.
        Variant awarddata = GameDataManager.missionData.get_mis_award(mid);
        Variant misCfg = LoadConfigManager.svrMissionConfig.get_mission_conf(mid, PlayerManager.characterInfo.camp);
        if (misCfg == null)
            return;
        Variant detail = PlayerManager.Instance.mission.get_goal_detail(misCfg, null, "#c1472b", "onMissTrackClick",true,"onMissTrackOver","onMissTrackOut");
        int state = GameDataManager.missionData.get_mis_state(mid);
        string destNpc;
        // awards.npc decides how a completed goal reads. With an NPC, the text is a talk prompt
        // plus an underlined "AutoMis_" link and a travel event. Without one, it is just the link,
        // labelled by state.
        uint npcid = (uint)misCfg["awards"]["npc"];

        if ((bool)detail["complete"])
        {
            if (npcid > 0)
            {
                destNpc = SystemManager.database.GetLanguagePark("npcName", npcid.ToString());

            }
            else if (state == 2)
            {
                destNpc = SystemManager.database.GetLanguagePark("mission_manager", "complete_mis");

            }
            else
            {
                destNpc = SystemManager.database.GetLanguagePark("mission_manager", "complete");
            }
           
            if (npcid > 0)
            {
                misDesc.text = SystemManager.database.GetLanguagePark("mission_manager", "talk_npc_title") + " " + "[u][5bff2f][url=AutoMis_" + mid + "]" + destNpc + "[/url][-][/u]";
                misDesc.text += PlayerManager.Instance.mission.get_npc_trans_event(npcid, mid, "onMissTrackClick","fly");
                cacheString = misDesc.text;
            }
            else
            {


                misDesc.text = "[u][5bff2f][url=AutoMis_" + mid + "]" + destNpc + "[/url][-][/u]";
                cacheString = misDesc.text;
            }

            
        }
        else
        {
            // For an unfinished goal, cacheString keeps the goal string even when state 2 shows
            // the "isAcp" text, so OnClickGoTo can still use its link.
            cacheString = (string)detail["str"];
            if (state == 2)//重复任务已完成则什么都不显示
            {

                misDesc.text = SystemManager.database.GetLanguagePark("newpanel", "isAcp");
            }
            else
            {

                misDesc.text = (string)detail["str"];
            }
        }

        
        if (awarddata == null)
            return;

        Variant awardcfg;
        Variant data = new Variant();
        // Quests with an rmis id scale integer rewards by a bonus percent, again dividing first.
        // For example, 150 with bonus 30 gives 150 + 1*30 = 180.
        if (misCfg.ContainsKey("rmis") && misCfg["rmis"]._int > 0)
        {
            int bonusPercent = GameDataManager.rmissionData.GetRmisAppwdExp(misCfg["rmis"]._int, mid);//奖励加成数
            foreach (string k in awarddata.StrKeys)
            {
                data[k] = awarddata[k];
                if (data[k].isInteger)
                {
                    data[k] = awarddata[k]._int + awarddata[k]._int / 100 * bonusPercent;
                }
            }
            awardcfg = UIUtility.GetAwardItems(data);
        }
        else
        {
            awardcfg = UIUtility.GetAwardItems(awarddata);
        }

        // When no items are produced, the award list in the quest config is used instead.
        if (awardcfg.Count == 0)
        {
            awardcfg = UIUtility.GetAwardItems(misCfg["awards"]["award"]);
        }

        // All slots are hidden, then filled in packed order through m. Entries with a tpid appear
        // only when isShowInMisPanel allows it, while entries without one always appear.
        for (int j = 0; j < awardItems.Length; ++j)
        {
            awardItems[j].SetActive(false);
        }

        int m = 0;
        // Only the first awardItems.Length entries are examined. With five slots, a sixth entry is
        // never shown, even if earlier entries were skipped.
        for (int i = 0; i < awardItems.Length; ++i)
        {

            if (i < awardcfg._arr.Count)
            {

                if (awardcfg[i].ContainsKey("tpid"))
                {
                    if (LoadConfigManager.clientGeneralConfig.isShowInMisPanel(awardcfg[i]["tpid"]._uint))
                    {
                        awardItems[m].SetActive(true);
                        awardItems[m].ShowAwdInfo(awardcfg[i], false);
                        m++;
                    }
                }
                else if(!awardcfg[i].ContainsKey("tpid"))
                {
                    awardItems[m].SetActive(true);
                    awardItems[m].ShowAwdInfo(awardcfg[i], false);
                    m++;
                }
            }
        }
    }

    /// <summary>
    /// 点击锁定或者刷新图标
    /// </summary>
    public void OnClickRfreshStar()
    {
        // Asks the mission state to refresh or lock the stars for the set chosen by currType. The
        // sound plays in every case.
        if (currType == 1)
        {

            if (PlayerManager.Instance.mission._dailyRjMissionData != null)
            {
                if (PlayerManager.Instance.mission._playerRjRmisInfo != null)
                    PlayerManager.Instance.mission._refreshRjMissStar(PlayerManager.Instance.mission._playerRjRmisInfo["appgoal"]);
            }
        }
        else if (currType == 2)
        {
            if (PlayerManager.Instance.mission._dailyMissionData != null)
            {
                if (PlayerManager.Instance.mission._playerRmisInfo != null)
                    PlayerManager.Instance.mission.refreshStarByYb();//角色日常
            }
        }
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }

    /// <summary>
    /// Hides every award slot without touching text or stars.
    /// </summary>
    public void ClearAward()
    {
        for (int i = 0; i < awardItems.Length; ++i)
        {
            awardItems[i].SetActive(false);
        }
    }

    public void SetRmisAppAwdInfo(Variant data)
    {

        if (data == null)
            return;
        // Records without "award", such as complete-all records, change nothing here, including
        // the count and stars.
        if (data["award"] == null)
            return;



        

        // Slot i shows award i, and any slots beyond the award count are hidden.
        for (int i = 0; i < awardItems.Length; ++i)
        {

            if (i < data["award"]._arr.Count)
            {
                awardItems[i].SetActive(true);
                awardItems[i].ShowAwdInfo(data["award"][i], false);
            }
            else
            {
                awardItems[i].SetActive(false);
            }
        }

        if (data.ContainsKey("misnum"))
        {
            misNum.text = (string)data["misnum"];
            // A remaining count of zero swaps the right-hand quest area for the info area.
            if ((int)data["misnum"] == 0)//右边UI无任务
            {
                right.SetActive(false);
                info.SetActive(true);
            }
            else
            {

                right.SetActive(true);
                info.SetActive(false);
            }
        }
        
        // "star3" is read as 3. With quality 2, star1 and star2 are filled and star3 is empty;
        // with quality 0, every star is empty.
        UISprite[] starArr = starCont.GetComponentsInChildren<UISprite>();
        foreach (UISprite star in starArr)
        {

            int starNum = ((star.transform.name).Replace("star", string.Empty)).ToInt();
            if (starNum <= data["qual"]._int)
            {
                star.spriteName = "星星1";
            }
            else
            {

                star.spriteName = "星星1空";
            }
        }
    }
    /// <summary>
    /// Sets the go button and currRtype for the role daily. Accepted and ready to hand in gives
    /// commit (3), accepted gives go (2), not accepted gives accept plus refresh (1). When
    /// everything is complete the button is hidden.
    /// </summary>
    public void changeLabel()
    {
        if (PlayerManager.Instance.mission._completeAll)
        {

            btn_go.SetActive(false);
        }
        else
        {
            btn_go.SetActive(true);

            if (PlayerManager.Instance.mission.curMisAccept)
            {
                uint misid = (uint)PlayerManager.Instance.mission._dailyMissionData["misid"];
                // Hand-in needs a nonzero quest that is not yet handed in but whose goal is met;
                // any other accepted state gives go mode.
                if (misid>0 && !GameDataManager.missionData.is_mis_has_complete(misid) && GameDataManager.missionData.is_mis_complete(misid))
                {
                    btn_go_label.text = SystemManager.database.GetLanguagePark("mission", "commit_mis");
                    starCont.SetActive(true);
                    btn_reFresh.gameObject.SetActive(false);
                    currRtype = 3;
                }
                else
                {
                    starCont.SetActive(true);
                    btn_go_label.text = SystemManager.database.GetLanguagePark("mission", "gotomis");
                    btn_reFresh.gameObject.SetActive(false);
                    currRtype = 2;
                }
            }
            else
            {

                starCont.SetActive(true);
                btn_go_label.text = SystemManager.database.GetLanguagePark("mission", "accept");
                btn_reFresh.gameObject.SetActive(true);
                btn_reFresh.GetComponentInChildren<UILabel>().text = SystemManager.database.GetLanguagePark("newpanel", "refresh");
                currRtype = 1;
            }
        }
    }

    public void changeRjLabel()
    {
        if (PlayerManager.Instance.mission._RjMissCompleteAll)
        {
            btn_go.SetActive(false);
        }
        else
        {
            btn_go.SetActive(true);

            if (PlayerManager.Instance.mission.curRjMisAccept)
            {
                uint misid = (uint)PlayerManager.Instance.mission._dailyRjMissionData["misid"];
                if (misid>0 && !GameDataManager.missionData.is_mis_has_complete(misid) && GameDataManager.missionData.is_mis_complete(misid))
                {
                    btn_go_label.text = SystemManager.database.GetLanguagePark("mission", "commit_mis");
                    starCont.SetActive(true);
                    btn_reFresh.gameObject.SetActive(false);
                    currRtype = 3;
                }
                else
                {
                    starCont.SetActive(true);
                    btn_go_label.text = SystemManager.database.GetLanguagePark("mission", "gotomis");
                    btn_reFresh.gameObject.SetActive(false);
                    currRtype = 2;
                }
            }
            else
            {

                starCont.SetActive(true);
                btn_go_label.text = SystemManager.database.GetLanguagePark("mission", "accept");
                btn_reFresh.gameObject.SetActive(true);
                btn_reFresh.GetComponentInChildren<UILabel>().text = "(" + (string)PlayerManager.Instance.mission._playerRjRmisInfo["appgoal"]["rgld"] + SystemManager.database.GetLanguagePark("newpanel", "goldrefresh") + " )";
                currRtype = 1;
            }
        }
    }


    /// <summary>
    /// The daily tab acts by currRtype and currType. Other tabs follow an "openui" link in
    /// cacheString when one exists, and otherwise auto-run misId.
    /// </summary>
    public void OnClickGoTo()
    {
        if (currTab == "btn_toggle_3")
        {

            // Daily tab: mode 1 accepts the chosen set's rmis, mode 2 travels to its quest, and
            // mode 3 hands it in.
            if (currRtype == 1)
            {
                if (currType == 1)
                {
                    GameDataManager.rmissionData.AcceptRmis((uint)PlayerManager.Instance.mission._dailyRjMissionData["rmis"]);
                }
                else
                {
                    GameDataManager.rmissionData.AcceptRmis((uint)PlayerManager.Instance.mission._dailyMissionData["rmis"]);
                }

            }
            else if (currRtype == 2)
            {
                if (currType == 1)
                {
                    Gotomis((uint)PlayerManager.Instance.mission._dailyRjMissionData["misid"]);
                }
                else
                {
                    Gotomis((uint)PlayerManager.Instance.mission._dailyMissionData["misid"]);
                }
                // Toggle 1 is selected before hiding, so the panel reopens on it.
                ShowPad(true, 1);
                ShowPad(false);
            }
            else if (currRtype == 3)
            {
                if (currType == 1)
                {
                    GameDataManager.missionData.comit_mis((uint)PlayerManager.Instance.mission._dailyRjMissionData["misid"], false, false);
                }
                else
                {
                    GameDataManager.missionData.comit_mis((uint)PlayerManager.Instance.mission._dailyMissionData["misid"], false, false);
                }
            }
        }
        else if (!string.IsNullOrEmpty(cacheString) && (cacheString.Contains("openui")))
        {
            // The link target is the text between "[url=" and the next "]"; for example,
            // "[url=ABC]name" yields "ABC". An empty target is not followed.
            if (cacheString.IndexOf("[url=") > -1)
            {
                int startIndex = cacheString.IndexOf("[url=") + 5;
                int endIndex = cacheString.IndexOf("]", startIndex);
                if (endIndex > startIndex)
                {
                    string url = cacheString.Substring(startIndex, endIndex - startIndex);
                    UrlTrigger.Linkfun(url);
                }
            }
        }
        else
        {
            // Toggle 1 is selected before hiding, as in the daily go branch.
            PlayerManager.Instance.mission.AutoMis(misId);
            ShowPad(true, 1);
            ShowPad(false);
        }
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
    }

    public void Gotomis(uint misid)
    {
            // Only kill-monster goals lead anywhere. The first listed monster that has monster
            // data and a "pos" is travelled to at its first position, and the loop stops there.
            Variant misCfg = LoadConfigManager.svrMissionConfig.get_mission_conf(misid, PlayerManager.characterInfo.camp);
            if (misCfg == null)
                return;

            Variant goal = misCfg["goal"];
            if (goal.ContainsKey("kilmon"))
            {

                List<Variant> data = goal["kilmon"]._arr;
                for (int i = 0; i < data.Count; ++i)
                {
                    Variant k = data[i];
                    Variant mondata = LoadConfigManager.svrMonsterConfig.get_monster_data((uint)k["monid"]);
                    if (mondata == null)
                        continue;

                    if (k.ContainsKey("pos"))
                    {
                        Variant pdata = k["pos"][0];
                        AImgr.Transpos("kilmon", (uint)pdata["x"], (uint)pdata["y"], misid);
                        if (misCfg.ContainsKey("rmis"))
                        {
                            // Daily (rmis) quests also hide the panel once travel starts.
                            ShowPad(false);
                        }
                        break;
                    }
                }
            }
    }
}
