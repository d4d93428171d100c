/*
 * Drives the main in-game HUD: portrait and HP, MP, shield, rage and experience bars, buff tiles,
 * chat preview and scrolling horn ticker, task and team trackers, PK state, boss HP, collection
 * progress and the icon menus that open other panels. Values are read from
 * PlayerManager.characterInfo and GameDataManager and pushed into NGUI widgets, while other code
 * calls back in through GUIManager.MainGUIPanel. Awake fills the buff tile pools, Start wires
 * click listeners, and OnEnable refreshes readouts, schedules a red-point check and recomputes
 * unlocked icons. Update scrolls the ticker, advances collection and runs a per-second countdown
 * saved to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using Cross;
using Mogo.Util;
using NetSocket.Request;
using UnityEngine;
using Object = UnityEngine.Object;
using Color = UnityEngine.Color;

//主UI
public class Pad_MainGUI : PadBase 
{
    /// <summary>
    /// Padding appended after each of the three copies of a horn message in ShowTalkMsg, so the
    /// repeats are spaced apart while the ticker scrolls.
    /// </summary>
    const string Halfblank = "                                  ";

    /// <summary>
    /// isOne is inherited from PadBase; this pad sets it to false as soon as it is constructed.
    /// </summary>
    public Pad_MainGUI()
    {
        isOne = false;
    }

    List<missionTemplate> _missionList = new List<missionTemplate>();
    /// <summary>
    /// Pools of buff tiles built once in Awake: 20 large tiles in buffs under buffParent and 10
    /// small ones in litBuffs under litBuffParent. refreshStateTileInfo only toggles and updates
    /// these tiles and never creates more.
    /// </summary>
    List<template_main_buff> buffs = new List<template_main_buff>();
    List<template_main_buff> litBuffs = new List<template_main_buff>();

    public GameObject SystemSettingRed;

    public ShowPowerAndAdd showPower;

    public GameObject MainArrow;
    public GameObject Arrow1;
    public GameObject Arrow2;
    /// <summary>
    /// Full pixel width of the experience bar at 100 percent. UpdateExp maps exp / max_exp onto
    /// 0..1136, and getExp maps the width back to a percentage.
    /// </summary>
    private float maxExpWidth = 1136;

    public TweenScale BuffBg;
    public TweenScale BagBg;

    public UISprite autoGame;
    public GameObject autoEffect;
    public UISprite autoffSprite;
    /// <summary>
    /// Whether auto-battle is on. SetAutoEffect and AutoGame write it; OnClickAutoGame uses it to
    /// pick start or stop, and ShowFindEff uses it to suppress the find effect.
    /// </summary>
    bool isAuto = false;

    public GameObject _taskTrack;
    public GameObject FirstIcon;
    public GameObject[] needShowUI;
    public GameObject[] needHideUI;
    public GameObject IconAll;

    // 任务列表
    public GameObject _taskList;

    // 任务列表模板
    public GameObject _missionTemplate;

    /// <summary>
    /// The newest ten received chat messages, oldest first; ShowTalkMsg drops from the front when
    /// an eleventh arrives.
    /// </summary>
    List<NetSocket.Request.s2c_chat_msg> _mainChat = new List<NetSocket.Request.s2c_chat_msg>();

    public template_main_chat template_chat;
    /// <summary>
    /// Ten pooled chat rows under _talkTable, created on the first ShowTalkMsg call and reused by
    /// every later call.
    /// </summary>
    List<template_main_chat> _initChat = new List<template_main_chat>();

    //buff
    public Transform buffParent;
    public Transform litBuffParent;
    public template_main_buff template_buff;
    public template_main_buff lit_buff;
    public UITable _taskTable;
    public GameObject talkList;
    public UIToggle tasktog;
    public UIToggle teamtog;
    public GameObject _smalltalkicon;
    public UITable _talkTable;

    public UILabel buffCount;
    public GameObject buffWindow;
    public GameObject litbuffWindow;
    public RichText hornLabel;
    public UILabel pkstate;
    public UILabel pkstateclone;
    public GameObject hornBox;
    /// <summary>
    /// Queue of pre-formatted horn messages waiting for the ticker. Update takes the front entry
    /// each time the label is back at its idle x of 160.
    /// </summary>
    List<HornStruct> hornList = new List<HornStruct>();
    float hornTime;
    bool hornStart;
    /// <summary>
    /// Distance the horn label moves left on every frame in Update.
    /// </summary>
    Vector3 step = new Vector3(1f, 0f, 0f);

    public Transform BranchStoryList;   //支条任务

    //任务完成动画
    public GameObject mainLine;

    //红点
    public GameObject[] SelfRedPoint;
    public GameObject HeadRed;
    public GameObject[] MessageRedPoint;

    //摇杆
    public GameObject FsvJoy;

    //任务完成动画
    public TweenScale MissionDoneEffect;
    public UISpriteAnimation MissionDoneEffect1;

    public UISprite Adbg;

    /// <summary>
    /// Seconds left on the countdown tip, loaded from PlayerPrefs in Start and setRidertimer.
    /// Update decrements it once per timertick while the player is below level 50.
    /// </summary>
    int ridestimer = 0;
    float timertick = 1f;
    /// <summary>
    /// Time.time at which the next countdown tick may run; Update pushes it forward by timertick
    /// after each tick.
    /// </summary>
    float timer = 0f;

    public UIWidget leftdepth;

    public GameObject genzhanzhong;
    public BossHurtRank bossHurtRank;
    public GameObject chatred;

    public GameObject FindEff;

    public GameObject fbExpInfo;
    public UILabel fbExpLable;

    public GameObject lable3D;
    public GameObject lable2D;

    /// <summary>
    /// Static, so other code can read the current view choice without a reference to this pad.
    /// OnClickView3D flips it together with the two labels.
    /// </summary>
    public static bool choose3D = true;

    /// <summary>
    /// Switches between the two view labels. If the 3D label is visible it shows the 2D one and
    /// sets choose3D false; otherwise it shows 3D and sets it true.
    /// </summary>
    public void OnClickView3D()
    {
        if (lable3D.activeSelf)
        {
            this.lable2D.SetActive(true);
            this.lable3D.gameObject.SetActive(false);
            Pad_MainGUI.choose3D = false;
        }
        else
        {
            this.lable3D.SetActive(true);
            this.lable2D.SetActive(false);
            Pad_MainGUI.choose3D = true;
        }

    }

    /// <summary>
    /// Creates both buff tile pools before any refresh can use them. It then sets the
    /// stronger-entry icon by level, forces FirstIcons[6] visible and hooks the collect icon's
    /// first child to OnclickCollectApp.
    /// </summary>
    protected override void Awake()
    {
        AddBuffTemplate();
        AddLitBuff();

        // 首次开启默认领取
        JudgeOpenStrongerFunc();
        FirstIcons[6].SetActive(true);
        UIEventListener.Get(CollectIcon.transform.GetChild(0).gameObject).onClick = OnclickCollectApp;
    }

    public GameObject CollectIcon;

    public GameObject[] vipSign;

    UIPanel mainuipanel;

    /// <summary>
    /// Any VIP level above zero shows vipSign[1] and hides vipSign[0]; level 0 does the opposite.
    /// The array needs at least two entries.
    /// </summary>
    public void ShowSign()
    {
        uint vip = PlayerManager.characterInfo.vip;
        if (vip > 0)
        {
            vipSign[0].SetActive(false);
            vipSign[1].SetActive(true);

        }
        else
        {
            vipSign[0].SetActive(true);
            vipSign[1].SetActive(false);
        }
    }

    /// <summary>
    /// ridestimer comes from a per-character PlayerPrefs key built from cid and a fixed suffix; a
    /// missing key gives PlayerPrefs' default of 0. Below level 105 the shield slider is hidden and
    /// the HP slider sits at y 3; otherwise it sits at y 6 and the shield is shown. InitGameObject
    /// then wires the click listeners.
    /// </summary>
    protected override void Start()
    {
        ridestimer = PlayerPrefs.GetInt(PlayerManager.characterInfo.cid + "_320");

        if (PlayerManager.characterInfo.level < 105)
        {
            HpSlider.transform.localPosition = new Vector3(48, 3, 0);
            this.sheildSlider.gameObject.SetActive(false);
        }
        else
        {
            HpSlider.transform.localPosition = new Vector3(48, 6, 0);
            this.sheildSlider.gameObject.SetActive(true);
        }
        InitGameObject();
        int offLineOpenLevel = LoadConfigManager.svrGeneralConfig.GetOffLineOpenLevel();
        ShowSign();
    }

    /// <summary>
    /// Shows the dungeon experience total kept by CopyEndPanel inside a green colour tag. bl only
    /// controls visibility; the text is rewritten on every call.
    /// </summary>
    public void ShowFbExpInfo(bool bl)
    {
        fbExpLable.text = "[00ff00]" + SystemManager.database.GetLanguagePark("newpanel", "exp") + GUIManager.CopyEndPanel.expLevelExp + "[-]";
        fbExpInfo.SetActive(bl);
    }

    /// <summary>
    /// Closing the popup also asks CopyEndPanel to clear its stored level experience, so the next
    /// ShowFbExpInfo starts from the cleared value.
    /// </summary>
    public void OnClickCloseExpInfo()
    {
        fbExpInfo.SetActive(false);
        GUIManager.CopyEndPanel.clearLeveExp();
    }

    /// <summary>
    /// Applies the level-105 layout at runtime: MP slider and power label moved and shield slider
    /// shown. Below 105 nothing changes, so this method only ever reveals the shield.
    /// </summary>
    public void ShowShieldSlider()
    {
        if (PlayerManager.characterInfo.level >= 105)
        {
            this.MpSlider.transform.localPosition = new Vector3(-19f, -19f, 0);
            this.sheildSlider.gameObject.SetActive(true);
            if (Lable_Power_parent != null)
            {
                this.Lable_Power_parent.transform.localPosition = new Vector3(-47f, -19f, 0f);
            }
        }
    }

    /// <summary>
    /// Fades the whole panel instead of deactivating it. The UIPanel is looked up on first use and
    /// cached. Hiding sets alpha to 0.01 rather than 0. Showing re-sorts the widgets and marks the
    /// panel dirty so NGUI rebuilds it.
    /// </summary>
    public void ChangeAlpha(bool show)
    {
        if (mainuipanel == null)
        {
            mainuipanel = base.transform.GetComponent<UIPanel>();
        }
        if (mainuipanel == null)
        {
            UnityEngine.Debug.LogWarning("can not get main ui panle");
            return;
        }

        if (show)
        {
            mainuipanel.alpha = 255;
            mainuipanel.SortWidgets();
            mainuipanel.SetDirty();
        } else {
            mainuipanel.alpha = 0.01f;
        }
    }


    
    /// <summary>
    /// Runs each time the HUD becomes active. It refreshes the guide arrow and the character
    /// readouts and schedules CheckSelfRedPoint three seconds later. It starts tutorial 1 for
    /// level-1 characters, slides the right icon strip back left and recomputes which icons are
    /// unlocked.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        ShowArrow(true, false);
        SetCharacterInfo();
        Invoke("CheckSelfRedPoint", 3);

        if (PlayerManager.characterInfo.level == 1)
        {
            GUIManager.TutorialPad.DoGuildById(1);
        }
        MoveIconRight(this.gameObject, false);
        CheckLevelOrMission();
    }
    public GameObject BossLevelGo;
    public UILabel BossLevelLable;
    public UILabel BossKillTipLable;
    /// <summary>
    /// Shows the boss level and an optional drop warning for monster mid; isHide hides both. A
    /// missing monster or a level of 0 also hides both and returns. The warning needs four things:
    /// MonsterManager reports a dropping boss, the boss level is at most 100, the player is at
    /// least 10 levels above it, and the language entry is not empty. For example, player 75
    /// against boss 60 is a gap of 15, so the warning shows. Every other path falls through to
    /// hiding the warning.
    /// </summary>
    public void OnBossHpInfoChanged(uint mid, bool isHide)
    {
        if (isHide)
        {
            BossLevelGo.SetActive(false);
            BossKillTipLable.gameObject.SetActive(false);
        }
        else
        {
            Monster data = SystemManager.database.GetMonster((int)mid);
            if (data == null || data.monLvl == 0)
            {
                if (BossLevelGo.activeSelf)
                {
                    BossLevelGo.SetActive(false);
                }
                if (BossKillTipLable.gameObject.activeSelf)
                {
                    BossKillTipLable.gameObject.SetActive(false);
                }
                return;
            }

            int bossLevel = data.monLvl;
            BossLevelLable.text = "LV: " + bossLevel.ToString();

            if (!BossLevelGo.activeSelf)
            {
                BossLevelGo.SetActive(true);
            }
            if (MonsterManager.Instance != null)
            {
                if (MonsterManager.Instance.IsDropDownBoss(mid))
                {
                    if (bossLevel <= 100)
                    {
                        if ((PlayerManager.characterInfo.level - bossLevel) >= 10)
                        {
                            string dropWarning = SystemManager.database.GetLanguagePark("target", "boss_drop_waring");
                            if (!string.IsNullOrEmpty(dropWarning))
                            {
                                BossKillTipLable.text = dropWarning;

                                if (!BossKillTipLable.gameObject.activeSelf)
                                {
                                    BossKillTipLable.gameObject.SetActive(true);
                                }
                                return;
                            }
                        }
                    }
                }
            }

            if (BossKillTipLable.gameObject.activeSelf)
            {
                BossKillTipLable.gameObject.SetActive(false);
            }
        }
        
    }

    //角色信息
    public UISprite Sprite_HeadIcon;
    public UILabel Lable_Name;
    public UILabel Lable_FramLevel;

    public UILabel Lable_HpShow;
    public UISlider HpSlider;

    public UISlider MpSlider;

    public UISlider sheildSlider;

    public UILabel sheildLable;

    /// <summary>
    /// isSetHead makes the portrait sprite get built once. tempCamp remembers the camp it was built
    /// for, so SetCharacterInfo rebuilds it only when the camp changes.
    /// </summary>
    bool isSetHead = false;
    uint tempCamp;

    public UISprite Sprite_Angry;
    public UISprite Sprte_Angry1;

    public UILabel Lable_Power;
    public GameObject Lable_Power_parent;

    public UISprite Sprite_Exp;
    public UILabel Lable_Exp;
    /// <summary>
    /// Widths for the experience animation. ExpCurrentWidth is the width when UpdateExp started and
    /// ExpGoalWidth is the target. The per-tick step comes from their difference, which stays fixed
    /// for the whole animation.
    /// </summary>
    int ExpCurrentWidth;
    int ExpGoalWidth;
    /// <summary>
    /// Id of the running experience animation timer, or 0 when none runs. It is kept so a new
    /// UpdateExp call or the last animation step can delete the timer.
    /// </summary>
    uint exptimer = 0;

    public GameObject Thumb;

    /// <summary>
    /// Camp 0 uses a head sprite named from sex only. Other camps use career, sex and camp; for
    /// example career 2, sex 1, camp 1 gives head_2_1_1. The name label joins the level, the level
    /// word, the transfer title (only when carrlvl is above 0) and the camp text.
    /// </summary>
    public void SetCharacterInfo()
    {
        if (!isSetHead)
        {
            isSetHead = true;
            tempCamp = PlayerManager.characterInfo.camp;
            if (tempCamp == 0)
            {
                Sprite_HeadIcon.spriteName = string.Format("{0}{1}", "head_", PlayerManager.characterInfo.sex.ToString());
            }
            else
            {
                Sprite_HeadIcon.spriteName = string.Format("{0}{1}{2}{3}{4}{5}", "head_", PlayerManager.characterInfo.carr.ToString(), "_", PlayerManager.characterInfo.sex.ToString(), "_", PlayerManager.characterInfo.camp.ToString());
            }
            Sprite_HeadIcon.MakePixelPerfect();
        }

        if (tempCamp != PlayerManager.characterInfo.camp)
        {
            tempCamp = PlayerManager.characterInfo.camp;
            Sprite_HeadIcon.spriteName = string.Format("{0}{1}{2}{3}{4}{5}", "head_", PlayerManager.characterInfo.carr.ToString(), "_", PlayerManager.characterInfo.sex.ToString(), "_", PlayerManager.characterInfo.camp.ToString());
            Sprite_HeadIcon.MakePixelPerfect();
        }
        string sTransferName  = string.Empty;
        if (PlayerManager.characterInfo.carrlvl > 0)
        {
            sTransferName = "("+ SystemManager.database.GetLanguagePark("transfer", "transfar_" + PlayerManager.characterInfo.carrlvl) + ")";
        }
        Lable_Name.text = PlayerManager.characterInfo.level + SystemManager.database.GetLanguagePark("newpanel", "level") + sTransferName  +" "+SystemManager.database.GetLanguagePark("camp", string.Empty + PlayerManager.characterInfo.camp);

        Lable_FramLevel.text = PlayerManager.characterInfo.level.ToString();
        UpdateRoleValue();
        UpdateShieldValue();
    }

    /// <summary>
    /// HP is clamped to 0..max_hp before display, so an over-max value shows as full: hp 1200 with
    /// max 1000 shows 1000/1000 and a full slider. MP multiplies by 1.0f so 30/120 gives 0.25
    /// rather than integer 0. The method then cascades into rage, power, experience and shield.
    /// </summary>
    public void UpdateRoleValue()
    {
        float hpNum = PlayerManager.characterInfo.hp;
        if (hpNum > PlayerManager.characterInfo.max_hp)
        {
            hpNum = PlayerManager.characterInfo.max_hp;
        }
        hpNum = (hpNum < 0) ? 0 : hpNum;
        Lable_HpShow.text = string.Format("{0}", hpNum) + "/" + string.Format("{0}", PlayerManager.characterInfo.max_hp);
        HpSlider.value = hpNum / PlayerManager.characterInfo.max_hp;
        MpSlider.value = PlayerManager.characterInfo.mp * 1.0f / PlayerManager.characterInfo.max_mp;
        UpdateRoleInfo();
        UpdateShieldValue();
    }
    public void UpdateMp()
    {
        MpSlider.value = PlayerManager.characterInfo.mp * 1.0f / PlayerManager.characterInfo.max_mp;
    }

    /// <summary>
    /// Multiplying by 1.0f forces float division; shield 50 of 200 sets the slider to 0.25.
    /// </summary>
    public void UpdateShieldValue()
    {
        sheildSlider.value = PlayerManager.characterInfo.shield * 1.0f / PlayerManager.characterInfo.max_shield;
        sheildLable.text = PlayerManager.characterInfo.shield + "/" + PlayerManager.characterInfo.max_shield;
    }

    /// <summary>
    /// Rage is shown on a 0..1000 scale, so agry 250 fills both sprites to 0.25.
    /// </summary>
    public void UpdateRoleInfo()
    {
        Sprite_Angry.fillAmount = PlayerManager.characterInfo.agry / 1000.0f;
        Sprte_Angry1.fillAmount = PlayerManager.characterInfo.agry / 1000.0f;
        UpdateRolePower();
        UpdateExp();
    }

    public void UpdateRolePower()
    {
        Lable_Power.text = PlayerManager.characterInfo.combpt.ToString();
    }

    /// <summary>
    /// The target width is exp * 1136 / max_exp, so 300 of 600 gives 568. Any running animation is
    /// cancelled first. An equal width does nothing. A smaller target, such as exp restarting after
    /// a level-up, jumps at once. A larger one steps once now and then repeats on a FrameTimerHeap
    /// timer until ExpAnimation reaches the goal.
    /// </summary>
    public void UpdateExp()
    {
        ExpCurrentWidth = Sprite_Exp.width;
        ExpGoalWidth = (int)(PlayerManager.characterInfo.exp * maxExpWidth / PlayerManager.characterInfo.max_exp_);
        if (exptimer != 0)
        {
            FrameTimerHeap.DelTimer(exptimer);
            exptimer = 0;
        }
        if (ExpGoalWidth == ExpCurrentWidth)
        {
            return;
        }
        if (ExpGoalWidth <= ExpCurrentWidth)
        {

            Sprite_Exp.width = ExpGoalWidth;
            Lable_Exp.text = getExp() + "%";
        }
        else
        {
            ExpAnimation();
            exptimer = FrameTimerHeap.AddTimer(10, 10, delegate
            {
                ExpAnimation();
            });
        }
    }

    /// <summary>
    /// Converts the bar width back to a whole percentage clamped to 0..100; a width of 568 gives
    /// floor(56800 / 1136) = 50.
    /// </summary>
    private float getExp()
    {
        if (Mathf.Floor(Sprite_Exp.width * 100 / maxExpWidth) < 0)
        {
            return 0;
        }
        if (Mathf.Floor(Sprite_Exp.width * 100 / maxExpWidth) > 100)
        {
            return 100;
        }
        return Mathf.Floor(Sprite_Exp.width * 100 / maxExpWidth);
    }

    /// <summary>
    /// Each step grows the bar by one hundredth of the total distance, rounded up, so a climb takes
    /// about 100 ticks. From 0 to 568 each step is ceil(5.68) = 6, and the 95th step reaches 570,
    /// which is clamped to 568. The timer is then deleted and the thumb hidden. Nothing happens if
    /// any of the three widgets is missing.
    /// </summary>
    public void ExpAnimation()
    {
        if (Thumb != null && Sprite_Exp != null && Lable_Exp != null)
        {
            if (!Thumb.activeSelf)
            {
                Thumb.SetActive(true);
            }
            Sprite_Exp.width = Sprite_Exp.width + (int)Mathf.Ceil((ExpGoalWidth - ExpCurrentWidth) / 100.0f);
            Lable_Exp.text = getExp() + "%";

            if (Sprite_Exp.width >= ExpGoalWidth)
            {
                Sprite_Exp.width = ExpGoalWidth;
                Lable_Exp.text = getExp() + "%";
                FrameTimerHeap.DelTimer(exptimer);
                exptimer = 0;
                Thumb.SetActive(false);
            }
        }
    }


    #region 玩家的状态显示


    /// <summary>
    /// Instantiates 20 large tiles at zero offset and unit scale under buffParent. The UITable on
    /// buffParent lays them out when refreshStateTileInfo asks for a reposition.
    /// </summary>
    public void AddBuffTemplate()
    {
        for (int i = 0; i < 20; i++)
        {
            template_main_buff newBuff = Instantiate(this.template_buff);
            newBuff.transform.parent = this.buffParent;
            newBuff.transform.localPosition = Vector3.zero;
            newBuff.transform.localScale = Vector3.one;
            this.buffs.Add(newBuff);
        }
    }

    /// <summary>
    /// Same as AddBuffTemplate, but for the 10 small tiles under litBuffParent.
    /// </summary>
    public void AddLitBuff()
    {
        for (int i = 0; i < 10; i++)
        {
            template_main_buff newBuff = Instantiate(this.lit_buff);
            newBuff.transform.parent = this.litBuffParent;
            newBuff.transform.localPosition = Vector3.zero;
            newBuff.transform.localScale = Vector3.one;
            this.litBuffs.Add(newBuff);
        }
    }

    #endregion
    /// <summary>
    /// Stops the AI manager when isAuto is set and starts it otherwise; SetAutoEffect then records
    /// the new state in isAuto.
    /// </summary>
    public void OnClickAutoGame()
    {
        if (isAuto)
        {
            PlayController.Instance.components.aiMgr.stop();
            SetAutoEffect(false);
        }
        else { PlayController.Instance.components.aiMgr.AutoGame(); SetAutoEffect(true); }
    }

    //启动挂机
    public void AutoGame()
    {
        isAuto = true;
        PlayController.Instance.components.aiMgr.AutoGame();
        SetAutoEffect(true);
    }


    /// <summary>
    /// While auto-battle runs, the button sprite is faded to 0.01 and the effect is shown. The team
    /// sprite is picked by whether team_id is above 0, the same rule
    /// ChangeAutoffSpriteWhenTidChange applies on team changes.
    /// </summary>
    public void SetAutoEffect(bool Auto) 
    {
        autoGame.alpha = (Auto == false) ? 1f : 0.01f;
        autoEffect.SetActive(Auto);

        if (GameDataManager.teamData.team_id > 0)
        {
            autoffSprite.spriteName = "组队经验加成中";
        }
        else
        {
            autoffSprite.spriteName = "组队有经验加成";
        }
        
        isAuto = Auto;
    }

    public bool isAutoFight()
    {
        return isAuto;
    }
    
    //更改组队状态改变图片
    public void ChangeAutoffSpriteWhenTidChange(bool hasteam)
    {
        // The sprite is only swapped while it is active in the hierarchy; a hidden sprite gets its
        // name on the next SetAutoEffect call.
        if (autoffSprite.gameObject.activeInHierarchy)
        {
            if (hasteam)
            {
                autoffSprite.spriteName = "组队经验加成中";
            }
            else
            {
                autoffSprite.spriteName = "组队有经验加成";
            }
        }
    }

    public void OnClickVip()
    {
        GUIManager.PadShop.SetCurrentToggle(3);
        GUIManager.PadShop.ShowPad(true);
    }

    public void OnClickFriend()
    {
        GUIManager.padSheild.ShowPad(true);
    }

    /// <summary>
    /// Replays a scale tween from its start: type 1 uses the buff background and type 2 the bag
    /// background. Any other value does nothing.
    /// </summary>
    public void IconShake(int ShakeType)
    {
        switch (ShakeType)
        {
            case 1:
                BuffBg.enabled = true;
                BuffBg.ResetToBeginning();
                BuffBg.PlayForward();
                break;
            case 2:
                BagBg.enabled = true;
                BagBg.ResetToBeginning();
                BagBg.PlayForward();
                break;
            default:
                return;
        }

    }

    /// <summary>
    /// Routes one incoming chat message. A type 6 message is dropped when its spec has tp 25 and a
    /// par equal to the configured skillboss value. Type 11 becomes a rolling tip and type 12 a
    /// popup; neither reaches the chat list. Type 2 is also queued for the horn ticker. Every
    /// message that gets past these checks is added to the ten-line preview, and each call
    /// schedules the preview to hide 30 seconds later.
    /// </summary>
    public void ShowTalkMsg(NetSocket.Request.s2c_chat_msg msg)
    {
        if (msg.tp == 6)
        {
            if (msg.spec != null && msg.spec.tp == 25 && msg.spec.par == LoadConfigManager.clientGeneralConfig.GetCommonConf("skillboss")._uint32)
            {
                return;
            }
        }

        if (msg.tp == 11)
        {
            UIToolTipManager.Instance.ShowRollTipMessage(msg.msg, 1);
            return;
        }
        if (msg.tp == 12)
        {
            UIToolTipManager.Instance.ShowPopTipMessage(msg.msg, PopTipMsgType.SYSMSG_TYPE_MIDMSG);
            return;
        }

        talkList.SetActive(true);

        //第一个是世界
        if (msg.tp == 2)
        {
            string hornText = string.Empty;
            string senderText = string.Empty;
            // Sender text stays empty when cid is 0. The local player is shown with the "me" text;
            // anyone else is shown as an underlined link carrying name and cid.
            if (msg.cid > 0)
            {
                if (msg.cid == PlayerManager.characterInfo.cid)
                {
                    senderText = "[u] " + SystemManager.database.GetLanguagePark("chat", "text_me") + "[/u]";
                }
                else
                {
                    senderText = "[u]" + "[url=openui_checkTip_" + msg.nm + "_" + msg.cid + "]" + msg.nm + "[/url]" + "[/u]";
                }
            }
            string mainchat;
            // A message containing yy= shows the number after it divided by 1000 with integer
            // division, so yy=4500 shows 4. Any other text goes through ShieldString first.
            if (msg.msg.Contains("yy="))
            {
                string[] msgParts = msg.msg.split("yy=");
                mainchat = "@ef99 " + (msgParts[1].ToInt() / 1000) + "\"";
            }
            else
            {
                mainchat = SystemManager.database.ShieldString(msg.msg);
            }

            // Sender and text are repeated three times with padding, so one ticker pass shows the
            // message several times.
            for (int i = 0; i < 3; i++)
            {
                hornText += "[28e7f8]" + senderText + "：[ffaf46]" + mainchat + Halfblank;
            }
            HornStruct horn = new HornStruct();
            horn.text = hornText;
            horn.time = (uint)NetSocket.Connection.cur_server_tm / 1000;

            hornList.Add(horn);
        }

        // The ten rows are created on the first message only. Each row and its children go on
        // layer 23 and start hidden.
        if (_initChat.Count == 0)
        {
            for (int i = 0; i < 10; i++)
            {
                template_main_chat newtalk = Instantiate(this.template_chat);
                newtalk.transform.parent = _talkTable.transform;
                newtalk.transform.localPosition = Vector3.zero;
                newtalk.transform.localScale = Vector3.one;
                NGUITools.SetLayer(newtalk.gameObject, 23);
                NGUITools.SetChildLayer(newtalk.transform, 23);
                NGUITools.SetActive(newtalk.gameObject, false);
                _initChat.Add(newtalk);
            }
        }

        // Keeps only the newest ten messages by dropping from the front.
        _mainChat.Add(msg);
        while (_mainChat.Count > 10)
        {
            _mainChat.RemoveAt(0);
        }

        // Rows are filled from the end of the pool: message i (oldest first) goes to row Count - i
        // - 1. With 3 messages, rows 9, 8 and 7 get messages 0, 1 and 2, and rows 0 to 6 are
        // hidden.
        for (int i = 0; i < _initChat.Count; i++)
        {
            if (i < _mainChat.Count)
            {
                _initChat[_initChat.Count - i - 1].gameObject.SetActive(true);
                _initChat[_initChat.Count - i - 1].UpdateMsg(_mainChat[i]);
            }
            else
            {
                _initChat[_initChat.Count - i - 1].gameObject.SetActive(false);
            }
        }
        _talkTable.repositionNow = true;
        // Each call schedules its own 30-second hide, and nothing here cancels an earlier one.
        APP.Instance.timer.doOnce(30000, closetalkicon);
    }

    /// <summary>
    /// Any positive number shows the badge with its count; zero or below hides it.
    /// </summary>
    public void ShowChatIcon(int number)
    {
        if (number > 0)
        {
            chatred.SetActive(true);
            chatred.GetComponentInChildren<UILabel>().text = number.ToString();
        }
        else
        {
            chatred.SetActive(false);
        }
    }

    /// <summary>
    /// Horn queue entry: the pre-formatted ticker text and the server time, divided by 1000, taken
    /// when it was queued.
    /// </summary>
    struct HornStruct
    {
        public string text;
        public uint time;
    }

    void closetalkicon()
    {
        talkList.SetActive(false);
    }

    #region 采集进度计算
    /// <summary>
    /// collectTime holds the seconds left, with 0 meaning idle. collectLastTime holds the total and
    /// is the denominator of the progress fraction. collectDo runs on completion.
    /// </summary>
    private float collectTime = 0;
    private float collectLastTime = 0;
    private Action collectDo;
    //进度
    public UISprite collectBar;

    /// <summary>
    /// Any non-zero remaining time counts as collecting.
    /// </summary>
    public bool isInCollect()
    {
        return collectTime != 0;
    }

    /// <summary>
    /// 设置采集进度条
    /// </summary>
    /// <param name="time">时间（秒）</param>
    /// <param name="Do"></param>
    public void SetCollectBar(float time , Action Do)
    {
        // A new bar starts only when none is running; calls made during a collection are ignored,
        // callback included. On the map tested by IsInTreasureLvl, progress fills the collect
        // icon's first child. Elsewhere collectBar is emptied and shown.
        if (collectTime == 0)
        {
            collectTime = time;
            collectLastTime = time;
            collectDo = Do;
            // IsInTreasureLvl is called twice. The first call's result is unused.
            IsInTreasureLvl();
            if (IsInTreasureLvl())
            {
                CollectIcon.transform.GetChild(0).GetComponent<UISprite>().fillAmount = 0f;
            }
            else
            {
                collectBar.fillAmount = 0f;
                collectBar.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// True only while the current map id equals 794. It decides which widget shows collection
    /// progress.
    /// </summary>
    bool IsInTreasureLvl()
    {
        return MapManager.Instance.currentId == 794;
    }

    /// <summary>
    /// 停止进度条
    /// </summary>
    public void StopCollect()
    {
        // Clears the timer and callback. On the IsInTreasureLvl map it empties the icon fill and
        // lets OpenCollectAPP show the icon again; elsewhere it empties and hides collectBar.
        collectTime = 0;
        collectLastTime = 0;
        collectDo = null;
        if (IsInTreasureLvl())
        {
            CollectIcon.transform.GetChild(0).GetComponent<UISprite>().fillAmount = 0f;
            canShowCollect = true;
        }
        else
        {
            collectBar.fillAmount = 0;
            collectBar.gameObject.SetActive(false);
        }
    }

    #endregion
    /// <summary>
    /// Main mission text saved by SetTaskTrack; OnClickMain extracts its [url=...] target.
    /// </summary>
    string tempUrl;

    public void OnClickOpenChat()
    {
        GUIManager.chattingroomPanel.ShowPad(true);
    }

    public void SetMissionEffectTrue()
    {
        mainLine.SetActive(true);
    }

    public void SetMissionEffFalse()
    {
        mainLine.SetActive(false);
    }

    /// <summary>
    /// 设置任务追踪
    /// </summary>
    /// <param name="content"></param>
    bool exMisType9 = true;
    bool exMisType10 = true;
    bool exMisType11 = true;
    bool exMisType14 = true;

    bool exMisType4 = true;
    bool exMisType7 = true;

    /// <summary>
    /// Rebuilds the task tracker from server entries, each a Variant. Entries whose wm is "0" are
    /// skipped. Type 2 is the main mission; types 4, 6 and 7 are sorted into lists. The lists are
    /// then merged into branchstory in a fixed order and written into pooled rows under
    /// BranchStoryList. The sorting and filling are skipped when _taskList or _missionTemplate is
    /// missing, but BranchStoryList is still repositioned at the end.
    /// </summary>
    public void SetTaskTrack(List<Variant> content)
    {
        // Resetting the flags on each call makes "first of its kind" and "any of its kind" refer
        // to this content list only. Types 9, 10 and 11 use them to admit only a first entry;
        // types 14, 7 and 4 use them to record that an entry arrived.
        exMisType9 = true;
        exMisType10 = true;
        exMisType11 = true;
        exMisType14 = true;

        exMisType4 = true;
        exMisType7 = true;

        List<Variant> branchstory = new List<Variant>();
        List<Variant> clanMailList = new List<Variant>();
        List<Variant> ExmistypeTemp9List = new List<Variant>();
        List<Variant> ExmistypeTemp10List = new List<Variant>();
        List<Variant> ExmistypeTemp11List = new List<Variant>();

        List<Variant> ExmistypeTemp14List = new List<Variant>();
        List<Variant> clanTaskList = new List<Variant>();
        List<Variant> clanLimit = new List<Variant>();

        Variant mainMission = new Variant();
        if (_taskList != null && _missionTemplate != null)
        {
            for (int i = 0; i < content.Count; i++)
            {
                if (content[i].ContainsKey("wm") && (string)content[i]["wm"] == "0")
                {
                    continue;
                }
                if (content[i].ContainsKey("type"))
                {
                    // Every type 2 entry plays the main-line effect, hidden again after 3000 on
                    // APP's timer. If several type 2 entries arrive, the last one becomes the main
                    // mission.
                    if (content[i]["type"]._int32 == 2)
                    {
                        GUIManager.MainGUIPanel.SetMissionEffectTrue();
                        APP.Instance.timer.doOnce(3000, () =>
                        {
                            GUIManager.MainGUIPanel.SetMissionEffFalse();
                        });
                        mainMission = content[i];
                    }
                    else if (content[i]["type"]._int32 == 6)
                    {
                        // Type 6 entries are sorted by ExmistypeTemp. For 9, 10 and 11 only the
                        // first of each is kept. All 12 and 13 entries go to clan mail. All 14
                        // entries are kept and mark that one exists. Other values are dropped.
                        if (content[i].ContainsKey("ExmistypeTemp") && (int)content[i]["ExmistypeTemp"] == 9)
                        {
                            if (exMisType9)
                            {
                                ExmistypeTemp9List.Add(content[i]);
                                exMisType9 = false;
                            }

                        }
                        else if (content[i].ContainsKey("ExmistypeTemp") && (int)content[i]["ExmistypeTemp"] == 10)
                        {
                            if (exMisType10)
                            {
                                ExmistypeTemp10List.Add(content[i]);
                                exMisType10 = false;
                            }

                        }
                        else if (content[i].ContainsKey("ExmistypeTemp") && (int)content[i]["ExmistypeTemp"] == 11)
                        {
                            if (exMisType11)
                            {
                                ExmistypeTemp11List.Add(content[i]);
                                exMisType11 = false;
                            }

                        }
                        else if (content[i].ContainsKey("ExmistypeTemp") && ((int)content[i]["ExmistypeTemp"] == 12 || (int)content[i]["ExmistypeTemp"] == 13))
                        {
                            clanMailList.Add(content[i]);
                        }
                        else if (content[i].ContainsKey("ExmistypeTemp") && content[i]["ExmistypeTemp"]._int == 14)
                        {
                            ExmistypeTemp14List.Add(content[i]);
                            exMisType14 = false;
                        }
                    }
                    else if (content[i]["type"]._int32 == 7)
                    {
                        branchstory.Add(content[i]);
                        exMisType7 = false;
                    }
                    else if (content[i]["type"]._int32 == 4)
                    {
                        clanTaskList.Add(content[i]);
                        exMisType4 = false;
                    }
                }
            }

            // mainMission starts as an empty Variant, so without a type 2 entry it has no "str" and the main
            // slot is left as it was.
            if (mainMission != null && mainMission.ContainsKey("str"))
            {
                missionTemplate mt = _taskList.transform.GetChild(0).GetComponent<missionTemplate>();
                mt.gameObject.SetActive(true);
                mt.desc.text = mainMission["str"]._str.Trim();
                tempUrl = mainMission["str"]._str.Trim();
                mt.desc.ResizeCollider();

                if (PlayerManager.characterInfo.cur_mission_id == 0)
                {
                    Variant mistask = LoadConfigManager.svrMissionConfig.get_mis_by_line(1);
                    if (mistask != null && mistask.Count > 0)
                    {
                        if (mistask.ContainsKey(mainMission["tp"]._int))
                        {
                            if (mistask[mainMission["tp"]._int].ContainsKey("camp"))
                            {
                                PlayerManager.characterInfo.cur_mission_id = mistask[mainMission["tp"]._int]["camp"][(int)PlayerManager.characterInfo.camp]["accept"]["premis"]._int;
                            }
                            else
                            {
                                PlayerManager.characterInfo.cur_mission_id = mistask[mainMission["tp"]._int]["accept"]["premis"]._int;
                            }
                            GUIManager.MainGUIPanel.CheckLevelOrMission();
                            GUIManager.BagPanel.SetTransShow();
                        }
                    }
                }
            }

            // The clan daily row is considered only when no type 4 entry arrived and the level is
            // at least 49. It asks ClanPanel for the clan task count, and the row is built only
            // for a player in a clan with fewer than 8 completions. Zero completions shows the
            // details hint; 3 completions shows (3/8).
            if (branchstory.Count >= 0 && exMisType4 && PlayerManager.characterInfo.level >= 49)
            {
                GUIManager.ClanPanel._clanTask.GetClanTask();
                if (PlayerManager.characterInfo._clanid != 0
                    && GUIManager.ClanPanel._clanTask.hasFinishNum < 8)
                {
                    string myClanTask;
                    if (GUIManager.ClanPanel._clanTask.hasFinishNum == 0)
                    {
                        myClanTask = SystemManager.database.GetLanguagePark("newpanel", "dailyTask")
                            + "\n"
                            + SystemManager.database.GetLanguagePark("newpanel", "checkdetails");
                    }
                    else
                    {
                        myClanTask = SystemManager.database.GetLanguagePark("newpanel", "dailyTask")
                            + "\n"
                            + SystemManager.database.GetLanguagePark("newpanel", "clantaskComplete")
                            + "(" + GUIManager.ClanPanel._clanTask.hasFinishNum + "/8)"
                            + "[/url]";
                    }
                    // A bare dictionary Variant with only str, so the row filler below treats it
                    // like a server entry.
                    Variant clanDailyEntry = new Variant();
                    clanDailyEntry.setToDct();
                    clanDailyEntry["str"] = myClanTask;
                    clanLimit.Add(clanDailyEntry);
                }
            }

            // Final order after the type 7 entries: type 14, clan mail, type 4, clan daily, then
            // types 9, 10 and 11. Clan mail is added only when no type 14, 7 or 4 entry arrived
            // and no clan daily row was built.
            if (ExmistypeTemp14List.Count > 0)
            {
                for (int i = 0; i < ExmistypeTemp14List.Count; i++)
                {
                    branchstory.Add(ExmistypeTemp14List[i]);
                }
            }

            if (clanMailList.Count > 0 && exMisType14 && exMisType7 && exMisType4 && clanLimit.Count <= 0 )
            {
                for (int i = 0; i < clanMailList.Count; i++)
                {
                    branchstory.Add(clanMailList[i]);
                }
            }

            if (clanTaskList.Count > 0)
            {
                for (int i = 0; i < clanTaskList.Count; i++)
                {
                    branchstory.Add(clanTaskList[i]);
                }
            }
            if (clanLimit.Count > 0)
            {
                for (int i = 0; i < clanLimit.Count; i++)
                {
                    branchstory.Add(clanLimit[i]);
                }
            }
            if (ExmistypeTemp9List.Count > 0)
            {
                for (int i = 0; i < ExmistypeTemp9List.Count; i++)
                {
                    branchstory.Add(ExmistypeTemp9List[i]);
                }
            }
            if (ExmistypeTemp10List.Count > 0)
            {
                for (int i = 0; i < ExmistypeTemp10List.Count; i++)
                {
                    branchstory.Add(ExmistypeTemp10List[i]);
                }
            }
            if (ExmistypeTemp11List.Count > 0)
            {
                for (int i = 0; i < ExmistypeTemp11List.Count; i++)
                {
                    branchstory.Add(ExmistypeTemp11List[i]);
                }
            }
            if (branchstory.Count > 0)
            {
                // Grows the row pool with copies of _missionTemplate on layer 23 until there is
                // one row per entry. Rows are only hidden, never destroyed.
                while (branchstory.Count > BranchStoryList.childCount)
                {
                    GameObject mission = UnityEngine.Object.Instantiate(_missionTemplate);
                    mission.transform.gameObject.layer = 23;
                    mission.name = "mission";
                    mission.transform.parent = BranchStoryList.transform;
                    mission.transform.localScale = Vector3.one;
                }
                for (int i = 0; i < branchstory.Count; i++)
                {
                    Variant itemData = branchstory[i];
                    // An entry without str leaves its row untouched, in whatever state the
                    // previous call left it.
                    if (itemData.ContainsKey("str"))
                    {
                        missionTemplate mt = BranchStoryList.GetChild(i).GetComponent<missionTemplate>();
                        mt.gameObject.SetActive(true);
                        mt.desc.text = itemData["str"]._str.Trim();

                        mt.desc.ResizeCollider();
                    }
                }
                // Hides rows beyond the current entry count.
                for (int i = branchstory.Count; i < BranchStoryList.childCount; i++)
                {
                    BranchStoryList.GetChild(i).gameObject.SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < BranchStoryList.childCount; i++)
                {
                    BranchStoryList.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
        // Runs even when the lists were skipped, so the grid lays itself out again and the scroll
        // view snaps back to its start.
        BranchStoryList.GetComponent<UIGridAuto>().repositionNow = true;
        BranchStoryList.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
    }

    /// <summary>
    /// Takes the link target from the first [url=...] tag in the main mission text;
    /// [url=abc]Go[/url] yields abc, which goes to UrlTrigger.Linkfun. Text without the tag or
    /// without a closing bracket triggers nothing. The icon menu is then collapsed through
    /// TutorialSetHeadIcon(false).
    /// </summary>
    public void OnClickMain()
    {
        if (tempUrl.IndexOf("[url=") > -1)
        {
            int startIndex = tempUrl.IndexOf("[url=") + 5;
            int endIndex = tempUrl.IndexOf("]", startIndex);
            if (endIndex > startIndex)
            {
                UrlTrigger.Linkfun(tempUrl.Substring(startIndex, endIndex - startIndex));
            }
        }

        GUIManager.MainGUIPanel.TutorialSetHeadIcon(false);
    }

    public void OnPress(GameObject button, bool flag)
    {
        if (button.transform.parent.name == "mainmission")
        {
            if (mainLine != null)
            {
            }
        }
        else if (button.transform.parent.parent == BranchStoryList)
        {
            if (mainLine != null)
            {
            }
        }
    }

    public void OnClickTaskIcon()
    {
        GUIManager.TaskPanel.ShowPad(true, 1);
    }

    /// <summary>
    /// Flips both buff windows on their own, so they stay opposite only if they started opposite,
    /// then refreshes the tiles.
    /// </summary>
    public void OnClickBuff()
    {
        buffWindow.SetActive(!buffWindow.activeSelf);
        litbuffWindow.SetActive(!litbuffWindow.activeSelf);
        refreshStateTileInfo();
    }

    /// <summary>
    /// Fills tiles from one combined list, self states first and bless states after. With 3 self
    /// and 2 bless states, tiles 0 to 2 show self states as kind 1, tiles 3 and 4 show bless states
    /// 0 and 1 as kind 2, and the rest are hidden. The count label shows the full total even past
    /// the 20 or 10 tiles. Only buffParent's table is repositioned.
    /// </summary>
    public void refreshStateTileInfo()
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            template_main_buff tbuff = buffs[i];
            if (i < PlayerManager.characterInfo._selfStates.Count + PlayerManager.characterInfo._blessStates.Count)
            {
                tbuff.gameObject.SetActive(true);
                if (i < PlayerManager.characterInfo._selfStates.Count)
                {
                    tbuff.UpdateBuff(1, PlayerManager.characterInfo._selfStates[i]);
                }
                else
                {
                    tbuff.UpdateBuff(2, PlayerManager.characterInfo._blessStates[i - PlayerManager.characterInfo._selfStates.Count]);
                }
            }
            else
            {
                tbuff.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < litBuffs.Count; i++)
        {
            template_main_buff tbuff = litBuffs[i];
            if (i < PlayerManager.characterInfo._selfStates.Count + PlayerManager.characterInfo._blessStates.Count)
            {
                tbuff.gameObject.SetActive(true);
                if (i < PlayerManager.characterInfo._selfStates.Count)
                {
                    tbuff.UpdateBuff(1, PlayerManager.characterInfo._selfStates[i]);
                }
                else
                {
                    tbuff.UpdateBuff(2, PlayerManager.characterInfo._blessStates[i - PlayerManager.characterInfo._selfStates.Count]);
                }
            }
            else
            {
                tbuff.gameObject.SetActive(false);
            }
        }
        buffCount.text = "X" + (PlayerManager.characterInfo._selfStates.Count + PlayerManager.characterInfo._blessStates.Count);
        buffParent.gameObject.GetComponent<UITable>().repositionNow = true;
    }

    /// <summary>
    /// PK selection opens only at level 50 or above; below that an error popup is shown instead.
    /// </summary>
    public void OnClickPK()
    {
        if (PlayerManager.characterInfo.level >= 50)
        {
            UIToolTipManager.ShowPK();
        }
        else
        {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("newpanel","changeMapErr"), PopTipMsgType.SYSMSG_TYPE_MSGBOX);
        }
    }

    public void OnChangePkState()
    {
        uint pkIndex = 0;
        if (UIPopupList.current != null)
        {
            // A localized popup holds keys in both its items and its value, so the value's index is
            // looked up as it is. The index is sent as the PK state.
            pkIndex = (uint)(UIPopupList.current.items.IndexOf(UIPopupList.current.value));
        }
        GameDataManager.generalData.SendPKState(pkIndex, 1);
    }

    #region 每帧进行函数判定

    /// <summary>
    /// Per-frame work: hides the ad background inside levels, handles Alt hotkeys, scrolls the horn
    /// ticker, advances collection progress and runs the countdown tip.
    /// </summary>
    void Update()
    {
        if (GameDataManager.levelData.in_level && Adbg.cachedGameObject.activeSelf)
        {
            Adbg.cachedGameObject.SetActive(false);
        }

        // Right Alt + R hides a fixed set of children chosen by index, plus the tooltip manager,
        // so it depends on the prefab's child order.
        if (Input.GetKeyDown(KeyCode.R) && Input.GetKey(KeyCode.RightAlt))
        {
            this.transform.GetChild(0).gameObject.SetActive(false);
            this.transform.GetChild(1).gameObject.SetActive(false);
            this.transform.GetChild(2).gameObject.SetActive(false);
            this.transform.GetChild(3).gameObject.SetActive(false);
            this.transform.GetChild(6).gameObject.SetActive(false);
            this.transform.GetChild(7).gameObject.SetActive(false);
            this.transform.GetChild(8).gameObject.SetActive(false);
            this.transform.GetChild(9).gameObject.SetActive(false);
            this.transform.GetChild(4).GetChild(0).gameObject.SetActive(false);
            this.transform.GetChild(4).GetChild(8).gameObject.SetActive(false);
            this.transform.GetChild(4).GetChild(10).gameObject.SetActive(false);
            UIToolTipManager.Instance.gameObject.SetActive(false);
        }

        // Left Alt + Q opens the cross-service hall. Right Alt + N forces a red-point check, and
        // Right Alt + 0 logs the language entry named by group and key.
        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.Q))
        {
            GUIManager.crossServiceHall.ShowPad(true);
        }

        if (Input.GetKeyDown(KeyCode.N) && Input.GetKey(KeyCode.RightAlt))
        {
            CheckSelfRedPoint();
        }

        if (Input.GetKeyDown(KeyCode.Alpha0) && Input.GetKey(KeyCode.RightAlt))
        {
            CheckData();
        }

        //公告的滚动条
        // The ticker uses x == 160 as its idle marker. Only at rest does it take the next queued
        // horn message. It then moves the label to 159, so the scroll step below starts on this
        // same frame and this branch does not run again until the label is reset.
        if (hornLabel.transform.localPosition.x == 160)
        {
            if (hornList.Count > 0)
            {
                hornBox.SetActive(true);
                hornLabel.SetText(hornList[0].text);
                hornList.RemoveAt(0);

                hornLabel.transform.localPosition = new Vector3(159f, 95f, 0f);
            }
        }

        // Any x left of 160 keeps moving one step per frame until the reset below.
        if (hornLabel.transform.localPosition.x < 160)
        {
            hornLabel.transform.localPosition -= step;
        }
        // Once the label has moved its full width past 0, it returns to the idle x of 160 and the
        // box hides, so the next queued message can start.
        if (hornLabel.transform.localPosition.x < -hornLabel.width)
        {
            hornLabel.transform.localPosition = new Vector3(160f, 95f, 0f);
            hornBox.SetActive(false);
        }
        #region 采集进度处理
        // Progress is elapsed time over total: with 3 seconds total and 1.2 left, the fill is (3 -
        // 1.2) / 3 = 0.6.
        if (collectTime > 0)
        {
            collectTime -= Time.deltaTime;
            if (IsInTreasureLvl())
            {
                CollectIcon.transform.GetChild(0).GetComponent<UISprite>().fillAmount
                                                         = (collectLastTime - collectTime) / collectLastTime;
            }
            else
            {
                collectBar.fillAmount = (collectLastTime - collectTime) / collectLastTime;
            }
            if (collectTime <= 0)
            {
                // The completion callback runs before StopCollect, which clears it and hides the bar,
                // with or without a callback.
                if (collectDo != null)
                {
                    collectDo();
                }
                StopCollect();
                collectTime = 0;
            }
        }
        #endregion

        // Runs once per timertick (one second) while ridestimer is not negative and the level is
        // below 50. Each tick shows the remaining time in the tooltip and counts down. Every 11th
        // tick the value is saved to PlayerPrefs so it survives restarts. Once the count drops
        // below zero or the level reaches 50, the tip is hidden.
        if (ridestimer >= 0 && PlayerManager.characterInfo.level < 50)
        {
            // Returning here skips nothing else, because this block is the last work in Update.
            if (timer > Time.time)
            {
                return;
            }

            timer = Time.time + timertick;
            if (UIToolTipManager.Instance != null)
            {
                UIToolTipManager.Instance.SetTipSprite2(true, UIUtility.get_time((uint)ridestimer).ToString());
            }
            ridestimer -= 1;
            _timer += 1;
            if (_timer > 10)
            {
                _timer = 0;
                // Saves the already decremented value. Starting at 600, the 11th tick shows 590,
                // decrements to 589, pushes _timer past 10 and stores 589.
                reinitTipTimer(ridestimer);
            }
        }
        else
        {
            if (UIToolTipManager.Instance != null && UIToolTipManager.Instance.GetTipSprite2State())
            {
                UIToolTipManager.Instance.SetTipSprite2(false, string.Empty);
            }
        }
    }
    #endregion
    /// <summary>
    /// Reloads the countdown from the same PlayerPrefs key that Start uses.
    /// </summary>
    public void setRidertimer()
    {
        ridestimer = PlayerPrefs.GetInt(PlayerManager.characterInfo.cid + "_320");
    }

    int _timer = 0;

    /// <summary>
    /// The parameter hides the _timer field; it is the seconds value to store, not the tick
    /// counter.
    /// </summary>
    private void reinitTipTimer(int _timer)
    {
        PlayerPrefs.SetInt(PlayerManager.characterInfo.cid + "_320", _timer);
    }

    /// <summary>
    /// Sets the finish callback of go's SpringPanel, if it has one. An upward move refreshes
    /// IconAll through AllIconMoveDownOver; a downward move replaces that with a callback that does
    /// nothing.
    /// </summary>
    public void SetMoveFinished(GameObject go, bool isUp)
    {
        SpringPanel spring = go.GetComponent<SpringPanel>();
        if (spring == null)
        {
            return;
        }
        if (isUp)
        {
            spring.onFinished = () => { AllIconMoveDownOver(); };
        }
        else
        {
            spring.onFinished = () => { return; };
        }
    }

    bool taskonclick;
    bool teamonclick;

    /// <summary>
    /// Opens the task panel on its first tab, but only when it is not already showing.
    /// </summary>
    public void OnClickTask()
    {
        if (!GUIManager.TaskPanel.IsShow())
        {
            GUIManager.TaskPanel.ShowPad(true, 1);
            GUIManager.TaskPanel.ShowTab(0);
            taskonclick = false;
        }
    }

    /// <summary>
    /// Opens the team panel only when it is hidden, and sets the shared titleShow1 to 1.
    /// </summary>
    public void OnClickTeam()
    {
        if (!GUIManager.Teampanel.IsShow())
        {
            GUIManager.Teampanel.ShowPad(true, 1); teamonclick = false;
            titleShow1 = 1;
        }
    }

    /// <summary>
    /// Switches to a reduced layout: hides the tracker and IconAll, turns needShowUI on and
    /// needHideUI off. ShowMainUI restores needHideUI but leaves needShowUI active.
    /// </summary>
    public void HideMainUI()
    {
        _taskTrack.SetActive(false);
        for (int i = 0; i < needShowUI.Length; i++)
        {
            needShowUI[i].SetActive(true);
        }
        for (int i = 0; i < needHideUI.Length; i++)
        {
            needHideUI[i].SetActive(false);
        }

        IconAll.SetActive(false);
    }

    public void ShowMainUI()
    {
        this.tasktog.GetComponent<BoxCollider>().enabled = true;
        _taskTrack.SetActive(true);
        FirstIcon.SetActive(true);
        for (int i = 0; i < needHideUI.Length; i++)
        {
            needHideUI[i].SetActive(true);
        }

        IconAll.SetActive(true);
    }
    /// <summary>
    /// Forces the team tab. It disables the task tab's collider so that tab cannot be clicked and
    /// hides the first icon row and IconAll; ShowMainUI turns the collider back on.
    /// </summary>
    public void ShowMainTrackUI()
    {
        teamtog.Set(true);
        GUIManager.MainGUIPanel.changetasktog();
        this.tasktog.GetComponent<BoxCollider>().enabled = false;
        _taskTrack.SetActive(true);
        FirstIcon.SetActive(false);
        IconAll.SetActive(false);
    }


    #region 红点系统
    /// <summary>
    /// Cached red-point states. Skill, compose, cloak, wuxun, xunshou and clan feed the portrait
    /// dot in SetHeadRed; the others mirror MessageRedPoint entries set through RedBack.
    /// </summary>
    bool skillRed = false;
    bool CloakRed = false;
    bool ComposeRed = false;
    bool WuxunRed = false;
    bool XunshouRed = false;
    bool ShieldRed = false;
    bool ClanRed = false;

    bool MailRed = false;
    bool SheildRed = false;
    bool WelfareRed = false;
    bool ActiveRed = false;
    bool BattleRandRed = false;
    bool NewActiveRed = false;
    bool ChargeBackRed = false;
    bool FirstPayRed = false;
    bool MarryRed = false;
    bool FriendRed = false;

    /// <summary>
    /// isNeedCheck blocks CheckSelfRedPoint for two seconds after each run. isAsked makes the
    /// activity request go out only on the first run.
    /// </summary>
    bool isNeedCheck;
    bool isAsked = false;


    /// <summary>
    /// 请求红点整理
    /// </summary>
    void SetCheckFalse()
    {
        isNeedCheck = false;
    }

    /// <summary>
    /// Recomputes all red points. It returns at once during the two-second block or when there is
    /// no loading screen object, and while the loading screen is visible it retries every second.
    /// Local checks set SelfRedPoint 0 to 6 directly; the ask methods clear their dots and send
    /// data requests. Marriage red is only refreshed for a married player, so otherwise its old
    /// value stays. Shield red needs level 105.
    /// </summary>
    public void CheckSelfRedPoint()
    {
        if (isNeedCheck || SystemManager.Loading == null)
        {
            return;
        }

        if (SystemManager.Loading.gameObject.activeSelf == true)
        {
            Invoke("CheckSelfRedPoint", 1f);
            return;
        }

        isNeedCheck = true;
        Invoke("SetCheckFalse", 2f);
        skillRed = GUIManager.SkillPanel.CheckRedPoint();
        CloakRed = GUIManager.PadCloak.CheckRedPoint();
        ComposeRed = GUIManager.ComposePanel.CheckRedPoint();
        WuxunRed = GUIManager.WuxunPanel.CheckRedPoint();
        XunshouRed = GUIManager.padXunshou.CheckRedPoint();
        FriendRed = GUIManager.FriendPanel.IsNeedShowRed();
        if (PlayerManager.characterInfo.marryid > 0)
        {
            MarryRed = GUIManager.MarryPanel.CheckRedPoint();
        }
        if (PlayerManager.characterInfo.level >= 105)
        {
            ShieldRed = GUIManager.padSheild.CheckRedPoint();
        }
        else
        {
            ShieldRed = false;
        }

        RedBack(ShieldRed, 3);

        SelfRedPoint[0].SetActive(skillRed);
        SelfRedPoint[1].SetActive(CloakRed);
        SelfRedPoint[2].SetActive(ComposeRed);
        SelfRedPoint[3].SetActive(WuxunRed);
        SelfRedPoint[4].SetActive(XunshouRed);
        SelfRedPoint[5].SetActive(GUIManager.GetTreasure.CheckRedPoint());
        SelfRedPoint[6].SetActive(FriendRed);

        askClanRed();
        askWelfareRed();
        askNineTowerAndCopyMap();
        askFirstBuy();
        askChargeBack();
        if (!isAsked)
        {
            //活跃
            GameDataManager.activityData.sendGetchallengePlayerMsg(4, 0, 0);
        }
        isAsked = true;
    }

    public void setBuddyRedPoint()
    {
        FriendRed = GUIManager.FriendPanel.IsNeedShowRed();
        SelfRedPoint[6].SetActive(FriendRed);
    }

    /// <summary>
    /// Sets the skill dot only while its parent object is active, then refreshes the portrait dot.
    /// </summary>
    public void SetSkillRedPoint()
    {
        if (SelfRedPoint[0].transform.parent.gameObject.activeSelf)
        {
            skillRed = true;
            SelfRedPoint[0].SetActive(skillRed);
            SetHeadRed();
        }
    }

    /// <summary>
    /// Refreshes the festival red points and sends the new-server rebate title request. It then
    /// fires the onRadio callback for indexes 0, 1, 4, 2 and 3, in that order.
    /// </summary>
    void askChargeBack()
    {
        GUIManager.FestivalPanel.CheckRedPoint();
        //新服返利提示
        GameDataManager.lguiNewKfActivityData.SendTitleMessage(9, "shoppingact", 1, -1, false);

        GameDataManager.lguiNewKfActivityData.evtCallBack("onRadio", 0);
        GameDataManager.lguiNewKfActivityData.evtCallBack("onRadio", 1);
        GameDataManager.lguiNewKfActivityData.evtCallBack("onRadio", 4);
        GameDataManager.lguiNewKfActivityData.evtCallBack("onRadio", 2);
        GameDataManager.lguiNewKfActivityData.evtCallBack("onRadio", 3);
    }

    /// <summary>
    /// The portrait dot lights when any of skill, compose, cloak, wuxun, xunshou or clan is red.
    /// </summary>
    void SetHeadRed()
    {
        HeadRed.SetActive(skillRed || ComposeRed || CloakRed || WuxunRed || XunshouRed || ClanRed);
    }

    /// <summary>
    /// Clears the clan dot through RedBack type 1 and, for a player in a clan, asks for clan
    /// requests.
    /// </summary>
    void askClanRed()
    {
        RedBack(false, 1);

        if (PlayerManager.characterInfo._clanid > 0)
        {
            GameDataManager.clanData.get_clan_reqs();
        }
    }

    /// <summary>
    /// Clears the type 6 dot and asks the copy-map panel to check entries 0 and 1. It lights the
    /// dot again when the level mission data shows resets left or resets that can be bought.
    /// </summary>
    void askNineTowerAndCopyMap()
    {
        RedBack(false, 6);
        GUIManager.pad_CopyMap.CheckRedPoint(0);
        GUIManager.pad_CopyMap.CheckRedPoint(1);
        s2c_get_lvlmis_res lvlmis = GameDataManager.levelData.get_lvlmis_data();
        if (lvlmis != null)
        {
            if (lvlmis.reset_cnt > 0 || lvlmis.can_buy_reset_cnt > 0)
            {
                RedBack(true, 6);
            }
        }
    }
    /// <summary>
    /// 首冲红点
    /// </summary>
    void askFirstBuy()
    {
        // The first-charge dot (type 8) follows whether getTcyb returns more than 0.
        if (GameDataManager.cardData.getTcyb() > 0)
        {
            RedBack(true, 8);
        } else
        {
            RedBack(false, 8);
        }
    }

    /// <summary>
    /// Sets pkstate's text for states 0 to 4; any other value keeps the old text. refreshPk then
    /// rewrites pkstateclone from characterInfo.pk_state, not from state.
    /// </summary>
    public void ChangePk(int state)
    {
        if (state == 0)
        {
            pkstate.text = SystemManager.database.GetLanguagePark("newpanel", "peace");
        }
        else if (state == 1)
        {
            pkstate.text = SystemManager.database.GetLanguagePark("newpanel", "All");
        }
        else if (state == 2)
        {
            pkstate.text = SystemManager.database.GetLanguagePark("newpanel", "Team");
        }
        else if (state == 3)
        {
            pkstate.text = SystemManager.database.GetLanguagePark("newpanel", "Clan");
        }
        else if (state == 4)
        {
            pkstate.text = SystemManager.database.GetLanguagePark("newpanel", "influence");
        }

        refreshPk();
    }

    /// <summary>
    /// Clears the welfare dot (type 4) and sends the award, daily-mission and online-time requests.
    /// </summary>
    void askWelfareRed()
    {
        RedBack(false, 4);

        GameDataManager.awardData.SendGetAwardInfo();
        GameDataManager.dmissionData.GetDmis();
        GameDataManager.olAwardData.GetChaOLTm();
        GameDataManager.olAwardData.GetUndoExp();
    }

    /// <summary>
    /// 开服活动红点提示
    /// </summary>
    public void ShowUIRemind()
    {
        // Reads counts under keys 0 to Count - 1, passing each to the new-server panel and adding
        // it to a sum; the ChargeBackRedTips array is handled the same way. A positive sum lights
        // type 7 or type 9, and the two share MessageRedPoint[3].
        Dictionary<int, int> canGetCounts = GameDataManager.newActivityData.cntKfCanGets;
        int sevenTips = 0;
        for (int i = 0; i < canGetCounts.Count; i++)
        {
            GUIManager.NewServerActive.SetSevenDayTips(i, canGetCounts[i]);
            sevenTips += canGetCounts[i];
        }

        int backinfoTips = 0;
        for (int j = 0; j < GameDataManager.lguiNewKfActivityData.ChargeBackRedTips.Length; j++)
        {
            GUIManager.NewServerActive.SetChargeTips(j, GameDataManager.lguiNewKfActivityData.ChargeBackRedTips[j]);
            backinfoTips += GameDataManager.lguiNewKfActivityData.ChargeBackRedTips[j];
        }

        GUIManager.NewServerActive.SetRedTips();
        if (sevenTips > 0)
        {
            RedBack(true, 7);

        }
        else
        {
            RedBack(false, 7);
        }

        if (backinfoTips > 0)
        {
            RedBack(true, 9);
        }
        else
        {
            RedBack(false, 9);
        }
    }

    //处理消息红点
    public void RedBack(bool isRed, int redType)
    {
        // Maps a red type to a cached flag and a MessageRedPoint index. Type 1 goes to 5, and 2 to
        // 6 (mail, also set in three other panels). Types 3, 4, 5, 6 and 8 go to 10, 0, 1, 2 and
        // 4, while 7 and 9 both go to 3. Types 10 to 12 go to 7 to 9 without a cached flag. An
        // unknown type changes nothing but still refreshes the portrait dot.
        switch (redType)
        {
            case 1:

                // Below level 44 the clan dot is off. From 44 up, the steps below make it equal to
                // clanawd != 1 whatever isRed is: clanawd 1 forces it off and any other value
                // turns it on.
                if (PlayerManager.characterInfo.level < 44)
                {
                    ClanRed = false;
                }
                else
                {
                    ClanRed = isRed;
                    if (!ClanRed)
                    {
                        if (PlayerManager.characterInfo.clanawd != 1)
                        {
                            ClanRed = true;
                        }
                    }

                    if (PlayerManager.characterInfo.clanawd == 1)
                    {
                        ClanRed = false;
                    }
                }

                MessageRedPoint[5].SetActive(ClanRed);
                break;
            case 2:
                MailRed = isRed;
                MessageRedPoint[6].SetActive(MailRed);
                GUIManager.MailPanel.SetMailRed(MailRed);
                GUIManager.SystemPanel.SetMailRed(MailRed);
                GUIManager.FriendPanel.SetMailRed(MailRed);
                break;
            case 3:
                SheildRed = isRed;
                MessageRedPoint[10].SetActive(SheildRed);
                break;
            case 4:
                WelfareRed = isRed;
                MessageRedPoint[0].SetActive(WelfareRed);
                break;
            case 5:
                ActiveRed = isRed;
                MessageRedPoint[1].SetActive(ActiveRed);
                break;
            case 6:
                BattleRandRed = isRed;
                MessageRedPoint[2].SetActive(BattleRandRed);
                break;
            case 7:
                NewActiveRed = isRed;
                MessageRedPoint[3].SetActive(NewActiveRed || ChargeBackRed);
                break;
            case 8:
                FirstPayRed = isRed;
                MessageRedPoint[4].SetActive(FirstPayRed);
                break;
            case 9:
                ChargeBackRed = isRed;
                MessageRedPoint[3].SetActive(NewActiveRed || ChargeBackRed);
                break;
            case 10:
                MessageRedPoint[7].SetActive(isRed);
                break;
            case 11:
                MessageRedPoint[8].SetActive(isRed);
                break;
            case 12:
                MessageRedPoint[9].SetActive(isRed);
                break;
            default:
                break;
        }
        SetHeadRed();
    }

    #endregion

    public GameObject[] BottomTips;
    public UIGrid BottomTipList;
    /// <summary>
    /// Shows or hides one bottom tip for indexes up to 8, and always repositions the grid. The
    /// handlers below use OnClickMail 0, OnClickRide 1, OnClickPanda 2, OnClickTipTeam 3,
    /// OnClickTipFriend 4, OnClickWing 5, OnClickAttTeam 6, OnClickVipTip 7 and OnClickMarryTip 8.
    /// </summary>
    public void ShowBottomTip(int index, bool isshow)
    {
        if (BottomTips != null && index <= 8)
        {
            if (isshow)
            {
                BottomTips[index].SetActive(true);
            }
            else
            {
                BottomTips[index].SetActive(false);
            }
        }
        BottomTipList.repositionNow = true;
    }

    /// <summary>
    /// With isNew the mail tip always shows. Without it, the tip shows only on the first such call,
    /// after which isFirst blocks it.
    /// </summary>
    public void NeedShowMail(bool isNew = false)
    {
        if (isNew)
        {
            ShowBottomTip(0, true);
        }
        else
        {
            if (!isFirst)
            {
                ShowBottomTip(0, true);
            }
            isFirst = true;
        }
    }

    private bool isFirst = false;
    public void OnClickMail()
    {
        GUIManager.MailPanel.ShowPad(true);
        ShowBottomTip(0, false);
    }

    public void OnClickRide()
    {
        ShowBottomTip(1, false);
    }

    public void OnClickPanda()
    {
        GUIManager.ExperiencePanel.notifyPetTimeOutCallback();
        ShowBottomTip(2, false);
    }

    public void OnClickTipTeam()
    {
        GameDataManager.teamData.ShowInviteTip();
        ShowBottomTip(3, false);
    }

    public void OnClickTipFriend()
    {
        ShowBottomTip(4, false);
    }

    public void OnClickWing()
    {
        GUIManager.ExperiencePanel.notifyCloakTimeOutCallback();
        ShowBottomTip(5, false);
    }

    public void OnClickAttTeam()
    {
        GameDataManager.teamData.Add_join_req();
        ShowBottomTip(6, false);
    }

    public void OnClickVipTip()
    {
        GUIManager.PadShop.SetCurrentToggle(3);
        GUIManager.PadShop.ShowPad(true);
        ShowBottomTip(7, false);
    }

    public void OnClickMarryTip()
    {
        GUIManager.MarryPanel._toDivorce.OpenDivorceSelect();
        ShowBottomTip(8, false);
    }

    //隐藏Mian界面的部分控件
    public GameObject[] HidePart;

    /// <summary>
    /// Only type 1 is handled: every HidePart object is hidden when show is true and shown when it
    /// is false.
    /// </summary>
    public void HideMainUIPart(int type, bool show)
    {
        switch (type)
        {
            case 1:
                {
                    for (int i = 0; i < HidePart.Length; i++)
                    {
                        HidePart[i].SetActive(!show);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// The guide arrow can show only up to the configured guildArrowLevel unless force is set;
    /// above that level it is always hidden.
    /// </summary>
    public void ShowArrow(bool isShow, bool force = false)
    {
        if (PlayerManager.characterInfo.level <= (uint)LoadConfigManager.clientGeneralConfig.GetCommonConf("guildArrowLevel") || force)
        {
            MainArrow.SetActive(isShow);
        }
        else
        {
            MainArrow.SetActive(false);
        }
    }

    public TweenScale ArrowScale;
    public TweenPosition Arrowpos;
    public void Arrowbline(bool Open)
    {
        Arrow1.SetActive(Open);
    }

    public void Arrowbline2(bool open)
    {
        Arrow2.SetActive(open);
    }

    #region 任务完成动画
    /// <summary>
    /// Restarts both completion effects from the beginning and hides them one second later through
    /// MissionEffectOver.
    /// </summary>
    public void ShowMissionDoneEffect()
    {
        MissionDoneEffect.gameObject.SetActive(true);
        MissionDoneEffect.ResetToBeginning();
        MissionDoneEffect.PlayForward();

        MissionDoneEffect1.gameObject.SetActive(true);
        MissionDoneEffect1.ResetToBeginning();
        MissionDoneEffect1.Play();

        Invoke("MissionEffectOver", 1);
    }

    void MissionEffectOver()
    {
        MissionDoneEffect.gameObject.SetActive(false);
        MissionDoneEffect1.gameObject.SetActive(false);
    }
    #endregion


    #region 组队（现在叫当前队伍）
    /// <summary>
    /// 组队显示
    /// </summary>
    public template_main_team[] hasTeamList;

    public GameObject template_main_team;

    public GameObject noTeam;  //放设置按钮的脚本
    public GameObject hasTeam;
    public GameObject QuickAddTeam;
    public GameObject arrBtnGo;
    public GameObject[] ArrButton;  //0 授权， 1 授魔 2 踢人 3 移交 4 离队 5 传送 6 敬请期待

    /// <summary>
    /// 设置队伍成员的信息
    /// </summary>
    /// <param name="teamJoins"></param>
    public void set_Team_reqs(List<team_teammate> teamJoins)
    {
        // Every slot is cleared first, so members left over from a larger team disappear. The list
        // is then sorted with the leader first and filled into slots in order, and slot 0 is
        // marked leader. The quick-add button sits below the last member at 60 units per row; 3
        // members put it at y -180, and it hides at 5.
        for (int i = 0; i < hasTeamList.Length; i++)
        {
            if (hasTeamList[i] != null)
            {
                hasTeamList[i].SetPlayerData(null);
            }
        }
        SortTeamList(teamJoins);
        for (int i = 0; i < teamJoins.Count; i++)
        {
            if (hasTeamList[i] != null)
            {
                hasTeamList[i].SetPlayerData(teamJoins[i]);
                // The click handler is attached to each slot only once.
                if (hasTeamList[i].ActionOnClick == null)
                {
                    hasTeamList[i].ActionOnClick = OnClickItemInfo;
                }
                hasTeamList[i].SetSelectbg(false);
                if (i == 0)
                {
                    hasTeamList[i].SetTeamLeader();
                }
            }

        }


        if (teamJoins.Count < 5)
        {
            QuickAddTeam.SetActive(true);
            QuickAddTeam.transform.localPosition = new Vector3(0f, teamJoins.Count * -60, 0f);
        }
        else
        {
            QuickAddTeam.SetActive(false);
        }
    }

    public void OnClickQuickAddTeam()
    {
        if (!GUIManager.Teampanel.IsShow())
        {
            GUIManager.Teampanel.ShowPad(true, 1); teamonclick = false;
        }
    }

    template_main_team CurrentInfo;

    /// <summary>
    /// Clicking a member whose slot reports isShowArrBtn closes the action menu and unselects it.
    /// Otherwise the member is remembered, the button set is chosen, the menu opens and only this
    /// slot is highlighted.
    /// </summary>
    void OnClickItemInfo(template_main_team item)
    {
        if (item.isShowArrBtn)
        {
            item.SetSelectbg(false);
            arrBtnGo.SetActive(false);
        }
        else
        {
            CurrentInfo = item;
            _setArrButtonState(item);
            arrBtnGo.SetActive(true);
            for (int i = 0; i < hasTeamList.Length; i++)
            {
                hasTeamList[i].SetSelectbg(false);
            }
            item.SetSelectbg(true);
        }
    }

    /// <summary>
    /// Passes a member attribute change to every slot; each slot receives the same data.
    /// </summary>
    public void refresh_teamRemotePlayerData(NetSocket.Request.s2c_member_att_change data)
    {
        for (int i = 0; i < hasTeamList.Length; i++)
        {
            hasTeamList[i]._setRemotePlayerData(data);
        }
    }

    /// <summary>
    /// 判断队员的位置  0 授权， 1 授魔 2 踢人 3 移交 4 离队
    /// </summary>
    /// <param name="item"></param>
    void _setArrButtonState(template_main_team item)
    {
        // Buttons depend on who is looking. The leader sees 0 to 3, and a member viewing someone
        // else sees 0 and 1. Anyone viewing their own slot sees only 4 and 5, which overrides the
        // leader case. The follow check then sets 6 and 0: when this member's iid is the current
        // follow target, 6 shows and 0 hides; otherwise 6 hides and 0 shows unless the member is
        // the viewer.
        if (PlayerManager.characterInfo.cid == GameDataManager.teamData.team_leader)
        {
            ArrButton[0].SetActive(true);
            ArrButton[1].SetActive(true);
            ArrButton[2].SetActive(true);
            ArrButton[3].SetActive(true);
            ArrButton[4].SetActive(false);
            ArrButton[5].SetActive(false);
        }
        else if (PlayerManager.characterInfo.cid != item.data.cid)
        {
            ArrButton[0].SetActive(true);
            ArrButton[1].SetActive(true);
            ArrButton[2].SetActive(false);
            ArrButton[3].SetActive(false);
            ArrButton[4].SetActive(false);
            ArrButton[5].SetActive(false);
        }

        if (PlayerManager.characterInfo.cid == item.data.cid)      //自己
        {
            ArrButton[0].SetActive(false);
            ArrButton[1].SetActive(false);
            ArrButton[2].SetActive(false);
            ArrButton[3].SetActive(false);
            ArrButton[4].SetActive(true);
            ArrButton[5].SetActive(true);
        }

        uint iid = RemotePlayerManager.Instance.get_iid_by_cid(item.data.cid);

        if (RemotePlayerManager.Instance.GetFollowId() != 0 && RemotePlayerManager.Instance.GetFollowId() == iid)
        {
            ArrButton[6].SetActive(true);//敬请期待
            ArrButton[0].SetActive(false);//跟随
        }
        else
        {
            ArrButton[6].SetActive(false);
            if (PlayerManager.characterInfo.cid == item.data.cid)      //自己
            {
                ArrButton[0].SetActive(false);//跟随
            }
            else
            {
                ArrButton[0].SetActive(true);//跟随
            }
        }
    }
    public void OnClickArrbtnQuxiao()
    {
        QuXiaoGenSui();
        arrBtnGo.SetActive(false);
    }
    /// <summary>
    /// When get_iid_by_cid gives 0, a confirmation dialog offers the teleport request instead. Any
    /// other iid starts following at once.
    /// </summary>
    public void OnClickArrbtnGensui()
    {
        uint iid = RemotePlayerManager.Instance.get_iid_by_cid(CurrentInfo.data.cid);

        if (iid == 0)
        {
            UIToolTipManager.Instance.ShowDialogTip(SystemManager.database.GetLanguagePark("newpanel", "transToPlayer"), _yesGen, null, true, "確 定", "取 消");
        }
        else
        {
            _genSui(iid);
        }
    }

    /// <summary>
    /// Confirming marks a teleport as pending so a later SetChuanAndGen call moves the player.
    /// </summary>
    void _yesGen()
    {
        isChuanSong = true;
        SendMsgChuanSong();
        arrBtnGo.SetActive(false);
    }
    /// <summary>
    /// Acts only once following has started. It clears the follow target and the marker and forgets
    /// both the followed and the selected member.
    /// </summary>
    public void QuXiaoGenSui()
    {
        if (isGenSui)
        {
            RemotePlayerManager.Instance.SetFollowTarget(0);
            if (CurrentGenSuiInfo != null)
            {
                CurrentGenSuiInfo.SetGenSui(false);
            }
            genzhanzhong.SetActive(false);
            CurrentGenSuiInfo = null;
            CurrentInfo = null;
        }
    }

    template_main_team CurrentGenSuiInfo;
    bool isGenSui = false;

    /// <summary>
    /// Clears the follow marker on every slot, marks the selected member, shows the following
    /// indicator and passes the iid to RemotePlayerManager.
    /// </summary>
    void _genSui(uint iid)
    {
        for (int i = 0; i < hasTeamList.Length; i++)
        {
            hasTeamList[i].SetGenSui(false);
        }
        CurrentGenSuiInfo = CurrentInfo;
        CurrentGenSuiInfo.SetGenSui(true);
        genzhanzhong.SetActive(true);
        isGenSui = true;
        RemotePlayerManager.Instance.SetFollowTarget(iid);

        arrBtnGo.SetActive(false);
    }
    public void OnClickArrbtnChuansong()
    {
        isChuanSong = true;
        SendMsgChuanSong();
        arrBtnGo.SetActive(false);
    }

    void SendMsgChuanSong()
    {
        GameDataManager.teamData.msg_set_chuansong(CurrentInfo.data.cid);
    }

    bool isChuanSong = false;
    /// <summary>
    /// Acts only while a teleport is pending. Travel is allowed when the target map's camp is 0 or
    /// equals the player's camp. The coordinates are scaled by 0.01 before the move, so 12345
    /// becomes 123. A camp mismatch shows an error and leaves the request pending.
    /// </summary>
    public void SetChuanAndGen(s2c_create_team_res msg)
    {
        if (isChuanSong)
        {
            if (_mapCamp(msg.map_id) == 0 || _mapCamp(msg.map_id) == PlayerManager.characterInfo.camp)
            {

                isChuanSong = false;
                AImgr.goto_map(msg.map_id, (uint)(msg.x * 0.01), (uint)(msg.y * 0.01), true);
            }
            else
            {
                UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("ServerErrorCode", "-1219"), PopTipMsgType.SYSMSG_TYPE_MIDMSG);
            }
        }
    }

    /// <summary>
    /// Reads the map's camp from config and falls back to 0 when the table has no camp key.
    /// </summary>
    uint _mapCamp(uint mapid)
    {
        Variant mapTable = LoadConfigManager.svrGeneralConfig.get_entermaplvl(mapid);
        if (mapTable.ContainsKey("camp"))
        {
            return mapTable["camp"]._uint;
        }

        return 0;
    }
    /// <summary>
    /// Confirm handler for changing leader: closes the menu and tooltip, sends the request and
    /// plays the jm_ty_1 sound. _kickyes and _yesLeave follow the same pattern for kicking and
    /// leaving.
    /// </summary>
    void _yes()
    {
        arrBtnGo.SetActive(false);
        GameDataManager.teamData.change_team_leader(CurrentInfo.data.cid);
        UIToolTipManager.Instance.SetToolTipsHide();
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
    }
    public void OnClickArrbtnYijiao()
    {
        UIToolTipManager.Instance.ShowDialogTip(SystemManager.database.GetLanguagePark("newpanel", "changeLeaderTo") + CurrentInfo.data.name + "[-]？", _yes, null, true, "確 定", "取 消");
    }

    void _kickyes()
    {
        arrBtnGo.SetActive(false);
        GameDataManager.teamData.kick_team_member(CurrentInfo.data.cid);
        UIToolTipManager.Instance.SetToolTipsHide();
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
    }
    public void OnClickArrbtnQingli()
    {
        UIToolTipManager.Instance.ShowDialogTip(DebugTrace.Printf(SystemManager.database.GetLanguagePark("newpanel", "kickPlayer"), CurrentInfo.data.name), _kickyes, null, true, "確 定", "取 消");
    }

    /// <summary>
    /// Posts the player's map and integer x and z position as a gotomap link on chat channel 3,
    /// then closes the menu.
    /// </summary>
    public void OnClickArrbtnFasong()
    {
        MapInfoConfig mapInfo = SystemManager.database.GetMapInfo((int)PlayerManager.characterInfo.map_id);
        string msg = "[00ff00][url=gotomap_" + PlayerManager.characterInfo.map_id + "_" + (int)(PlayController.Instance.GetReadyBc().transform.position.x) + "_" + (int)(PlayController.Instance.GetReadyBc().transform.position.z) + "]<"
            + mapInfo.name
            + "(" + (int)(PlayController.Instance.GetReadyBc().CacheTrans.position.x) + "," + (int)(PlayController.Instance.GetReadyBc().CacheTrans.position.z) + ")>[/url][-]"
            + SystemManager.database.GetLanguagePark("newpanel", "iAmHere");
        GameDataManager.chatData.chat_msg(3, msg);
        arrBtnGo.SetActive(false);
    }
    void _yesLeave()
    {
        arrBtnGo.SetActive(false);
        GameDataManager.teamData.leave_team();
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
    }
    public void OnClickArrbtnLikai()
    {
        UIToolTipManager.Instance.ShowDialogTip(SystemManager.database.GetLanguagePark("newpanel", "quitTeam"), _yesLeave, null, true, "確 定", "取 消");
    }
    #endregion
    public void OnClickToggleTask()
    {
        arrBtnGo.SetActive(false);
    }
    /// <summary>
    /// Orders teammates by ascending idx; SortTeamList rewrites idx before sorting.
    /// </summary>
    Comparison<team_teammate> compareByIdx = (a, b) =>
       {
           return a.idx.CompareTo(b.idx);
       };
    /// <summary>
    /// Rewrites each member's idx so the leader sorts first and the others keep their order. A
    /// positive idx is zeroed, the leader keeps 0, members before the leader get i + 1 and those
    /// after get i. For [A, leader B, C] this gives A 1, B 0, C 2, sorted as B, A, C. The changes
    /// are made on the caller's objects.
    /// </summary>
    void SortTeamList(List<team_teammate> TempList)
    {
        if (TempList != null && TempList.Count > 0)
        {
            bool hadLeader = false;
            for (int i = 0; i < TempList.Count; i++)
            {
                team_teammate tm = TempList[i];
                if (tm.idx > 0)
                {
                    tm.idx = 0;
                }
                if (GameDataManager.teamData.team_leader == tm.cid)
                {
                    hadLeader = true;
                }
                else
                {
                    if (hadLeader)
                    {
                        tm.idx = i;
                    }
                    else
                    {
                        tm.idx = i + 1;
                    }
                }
            }
        }
        TempList.Sort(compareByIdx);
    }

    /// <summary>
    /// Shows hasTeam for a positive team_id and noTeam otherwise.
    /// </summary>
    public void OnClickTeamBtnWithoutLUA()
    {
        if (GameDataManager.teamData.team_id <= 0)
        {
            hasTeam.SetActive(false);
            noTeam.SetActive(true);
        }
        else
        {
            hasTeam.SetActive(true);
            noTeam.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles the mount, hiding it when mounted and showing it otherwise; below level 29 the
    /// unlock message is shown as well.
    /// </summary>
    public void OnClickRideUPorDown()
    {
        if (PlayerManager.characterInfo.level < 29)
        {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetLanguagePark("newpanel", "RiderOpen"), PopTipMsgType.SYSMSG_TYPE_MIDMSG);
        }
        if (PlayController.Instance.readyState == eReadyState.Mount)
        {
            PlayController.Instance.HideMount();
        }
        else
        {
            PlayController.Instance.ShowMount();
        }
    }

    /// <summary>
    /// 移动端摇杆
    /// </summary>
    /// <param name="IsShow"></param>
    public void SetFsvJoyState(bool IsShow)
    {
        // Parks the joystick at -9999 on all axes instead of deactivating it, and writes the
        // position only when x differs.
        if (IsShow)
        {
            if (FsvJoy.transform.localPosition.x != 0)
            {
                FsvJoy.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            if (FsvJoy.transform.localPosition.x != -9999f)
            {
                FsvJoy.transform.localPosition = Vector3.one * -9999f;
            }
        }
    }

    public GameObject otherPlayerHead;
    public UISprite otherPlayerHeadSp;
    public UILabel otherPlayerName;
    public UILabel otherPlayerHp;
    public UILabel otherLvl;
    public UISprite otherCamp;
    public GameObject bossHead;

    /// <summary>
    /// Shows or hides the target portrait; showing it while the boss head is up also refreshes the
    /// boss bar. When ro is given, head, name, HP and level come from it. Camp 1 and other camps
    /// get different camp sprites, and camp 0 overrides both with a sex-only head and the neutral
    /// sprite, as SetCharacterInfo does.
    /// </summary>
    public void ShowOtherPlayerHead(bool active, RemotePlayerInfo ro = null)
    {
        otherPlayerHead.SetActive(active);
        if (active)
        {
            if (bossHead.activeSelf)
            {
                Nordarix.Health.UpdateBossBlood(Nordarix.Health.CurrentBossBloodGuid, true);
            }
        }
        if (ro == null)
        {
            return;
        }

        otherPlayerHeadSp.spriteName = "head_" + ro.carr + "_" + ro.sex + "_" + ro.camp;
        otherPlayerName.text = ro.name;
        otherPlayerHp.text = ro.hp + "/" + ro.max_hp;
        otherLvl.text = "LV: " + ro.level.ToString();
        otherCamp.spriteName = ro.camp == 1 ? "正1" : "邪1";

        if (ro.camp == 0)
        {
            otherPlayerHeadSp.spriteName = "head_" + ro.sex;
            otherCamp.spriteName = "中立";
        }
    }
    public void OnClickOtherHead()
    {
        GUIManager.TradPanel.ShowPanel(true, trade_panel_type.SeeTip);
    }

    /// <summary>
    /// 判断加入队伍
    /// </summary>
    public void JoinTeam(bool join)
    {
        // Joining selects the team tab and leaving selects the task tab; changetasktog then swaps
        // the visible panels.
        if (join)
        {
            this.teamtog.Set(true);
            this.tasktog.Set(false);
            GUIManager.MainGUIPanel.changetasktog();
        }
        else
        {
            this.tasktog.Set(true);
            this.teamtog.Set(false);
            GUIManager.MainGUIPanel.changetasktog();
        }
    }

    public GameObject getStrongerObj;
    public int index;
    public void OnClickWantoStronger()
    {
        GUIManager.pad_GetStronger.ShowPad(true);
    }

    /// <summary>
    /// 判断开启 领取变强
    /// </summary>
    public void JudgeOpenStrongerFunc()
    {
        // The stronger entry is shown from level 44 up.
        if (PlayerManager.characterInfo.level >= 44)
        {
            getStrongerObj.SetActive(true);
        }
        else
        {
            getStrongerObj.SetActive(false);
        }
    }

    public void OnClickFriendPanel()
    {
        GUIManager.FriendPanel.ShowPad(true);
    }

    /// <summary>
    /// The find effect can only appear while auto-battle is off; hiding it works in either state.
    /// </summary>
    public void ShowFindEff(bool flag)
    {
        if (flag)
        {
            if (!isAuto)
            {
                FindEff.SetActive(true);
            }
        }
        else
        {
            FindEff.SetActive(false);
        }
    }



    // 侧边栏自动伸缩，和顶部伸缩
    public GameObject MapShowBtn;
    public GameObject MapHideBtn;

    public GameObject InfoAndIcon;
    public GameObject LevelFrame;
    public UILabel LevelFrameLabel;
    public GameObject Pk_StateObj;

    public SpringPanel springPanel;
    bool isRunned = false;
    bool isInit = false;

    public GameObject btn_closeapp;
    public GameObject btn_Openapp;
    public GameObject MoveIcon;
    public GameObject MapUpBtnUp;
    public GameObject MapUpBtnDown;
    public GameObject MapTitle;
    public UIGrid MoveIconGrid;

    /// <summary>
    /// Wires every click handler once, from Start. InBtn and outBtn slide the task panel, and the
    /// bag, team and task buttons open the bag or switch tabs. The method ends by refreshing the PK
    /// label.
    /// </summary>
    public void InitGameObject()
    {
        UIEventListener.Get(Sprite_HeadIcon.gameObject).onClick = HeadIconClick;
        UIEventListener.Get(btn_closeapp.gameObject).onClick = delegate(GameObject go) {MoveIconRight(this.gameObject, true); };
        UIEventListener.Get(btn_Openapp.gameObject).onClick = delegate(GameObject go) { TutorialSetHeadIcon1(false); };
        // Listener parameters are 1-based, so FirstIcons[0] reports 1. FirstIconClick and
        // IconAllClick compare against these numbers.
        for (int i = 0; i < FirstIcons.Length; ++i)
        {
            UIEventListener listener = UIEventListener.Get(FirstIcons[i].gameObject);
            listener.onClick = FirstIconClick;
            listener.parameter = i + 1;
        }
        for (int i = 0; i < IconAllBtn.Length; ++i)
        {
            UIEventListener listener = UIEventListener.Get(IconAllBtn[i].gameObject);
            listener.onClick = IconAllClick;
            listener.parameter = i + 1;
        }
        UIEventListener.Get(MapShowBtn.gameObject).onClick = delegate(GameObject go) { ShowMiniMap(true); };
        UIEventListener.Get(MapHideBtn.gameObject).onClick = delegate(GameObject go) { ShowMiniMap(false); };
        UIEventListener.Get(MapUpBtnUp.gameObject).onClick = delegate(GameObject go) { MoveMapUp(true); };
        UIEventListener.Get(MapUpBtnDown.gameObject).onClick = delegate(GameObject go) { MoveMapUp(false); };

        UIEventListener.Get(InBtn.gameObject).onClick = delegate(GameObject go) { ShowTask(true); };
        UIEventListener.Get(outBtn.gameObject).onClick = delegate(GameObject go) { ShowTask(false); };
        UIEventListener.Get(btnopenc.gameObject).onClick = delegate(GameObject go) { opChatroom(); };

        UIEventListener.Get(bag.gameObject).onClick = delegate(GameObject go) { OnClickBag(); };
        UIEventListener.Get(team.gameObject).onClick = delegate(GameObject go) { changetasktog(); };
        UIEventListener.Get(task.gameObject).onClick = delegate(GameObject go) { changetasktog(); };
        refreshPk();
    }

    /// <summary>
    /// Gives PK states 0 to 4 a colour tag and name for pkstateclone; any other value leaves white
    /// with empty text.
    /// </summary>
    void refreshPk()
    {
        string color = "[FFFFFFFF]";
        string pkText = string.Empty;
        switch (PlayerManager.characterInfo.pk_state)
        {
            case 0:
                color = "[5BFF2FFF]";
                pkText = SystemManager.database.GetLanguagePark("newpanel", "peace");
                break;
            case 1:
                color = "[FF4141FF]";
                pkText = SystemManager.database.GetLanguagePark("newpanel", "All");
                break;
            case 2:
                color = "[FFE200FF]";
                pkText = SystemManager.database.GetLanguagePark("newpanel", "Team");
                break;
            case 3:
                color = "[3BCEFFFF]";
                pkText = SystemManager.database.GetLanguagePark("newpanel", "Clan");
                break;
            case 4:
                color = "[CA5E23FF]";
                pkText = SystemManager.database.GetLanguagePark("newpanel", "influence");
                break;
        }
        pkstateclone.text = color + pkText;
    }

    /// <summary>
    /// 头像处的点击事件 
    /// </summary>
    /// <param name="go"></param>
    void HeadIconClick(GameObject go)
    {
        // isChangeAllIcon picks the branch and is then flipped. When true, it shows PK and level,
        // hides InfoAndIcon, springs IconAll to y -92 and slides the right strip out. When false,
        // it shows InfoAndIcon, hides PK, springs IconAll to y 100 and slides the strip back. It
        // starts true, so the first click takes the first branch.
        if (isChangeAllIcon)
        {
            isChangeAllIcon = false;
            InfoAndIcon.SetActive(false);
            LevelFrame.SetActive(true);
            LevelFrameLabel.text = PlayerManager.characterInfo.level.ToString();
            Pk_StateObj.SetActive(true);
            IconAll.SetActive(true);
            SpringPanel.Begin(IconAll, new Vector3(520, -92, 0), 8f);
            if (!isRunned)
            {
                GUIManager.MainGUIPanel.SetMoveFinished(IconAll, true);
            }
            MoveIconRight(this.gameObject, true);
        }
        else
        {
            isChangeAllIcon = true;
            InfoAndIcon.SetActive(true);
            LevelFrame.SetActive(true);
            LevelFrameLabel.text = PlayerManager.characterInfo.level.ToString();
            Pk_StateObj.SetActive(false);
            SpringPanel.Begin(IconAll, new Vector3(520, 100, 0), 8f);
            MoveIconRight(this.gameObject, false);
        }
    }

    bool isChangeAllIcon = true;
    bool firstPayPop=true;
    bool firstSevenPop=true;

    /// <summary>
    /// Forces a branch: true runs the y -92 branch and false the y 100 branch. With false it does
    /// nothing when IconAll's y is already above 0.
    /// </summary>
    public void TutorialSetHeadIcon(bool isShowAll)
    {
        if (!isShowAll)
        {
            if (IconAll.transform.localPosition.y > 0)
            {
                return;
            }
        }
        isChangeAllIcon = isShowAll;
        HeadIconClick(null);
    }

    /// <summary>
    /// Same as TutorialSetHeadIcon, without the position check.
    /// </summary>
    public void TutorialSetHeadIcon1(bool isShowAll)
    {
        isChangeAllIcon = isShowAll;
        HeadIconClick(null);
    }

    /// <summary>
    /// Turns IconAll off and on so NGUI refreshes it after a move.
    /// </summary>
    public void AllIconMoveDownOver()
    {
        IconAll.SetActive(false);
        IconAll.SetActive(true);
    }
    
    //点击左侧收缩按钮时收缩右侧图标
    public void MoveIconRight(GameObject go, bool isMoveRight)
    {
        //右推
        if (isMoveRight)
        {
            // Moving right tweens MoveIcon to x 730 over 0.5 and swaps the two buttons after a 300
            // TimerHeap delay. Moving left tweens to x 320 and swaps them at once.
            TimerHeap.AddTimer(300, 0, () =>
            {
                btn_closeapp.SetActive(false);
                btn_Openapp.SetActive(true);
            });
            TweenPosition.Begin(MoveIcon, 0.5f, new Vector3(730f, 0, 0));
        }
        else//左移
        {
            TweenPosition.Begin(MoveIcon, 0.5f, new Vector3(320f, 0, 0));
            btn_closeapp.SetActive(true);
            btn_Openapp.SetActive(false);
        }
    }

    /// <summary>
    /// The parameter is the 1-based index set in InitGameObject, and each number opens one panel.
    /// The static titleShow1 becomes 1 for 8, 11 and 12 and 0 for the others; numbers outside 1 to
    /// 12 do nothing.
    /// </summary>
    public void FirstIconClick(GameObject go)
    {
        int iconNo = System.Convert.ToInt32(go.GetComponent<UIEventListener>().parameter);
        if (iconNo == 1)//寻宝
        {
            GUIManager.GetTreasure.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 2)//福利
        {
            GUIManager.PadGiftBad.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 3)//活动返利
        {
            GUIManager.ActivityHallPanel.ShowPad(true, 1);
            titleShow1 = 0;
        }
        else if (iconNo == 4)//副本
        {
            GUIManager.pad_CopyMap.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 5)//市场
        {
            GUIManager.PlayerShopPanel.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 6)
        {
            GUIManager.FestivalPanel.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 7)
        {
            // Icon 7 opens the new-server panel on type 2, with mode 2 when IsCb is set and 1
            // otherwise.
            if (Pad_NewServerActive.IsCb)
            {
                GUIManager.NewServerActive.SetCurrentType(2, 2);
            } else
            {
                GUIManager.NewServerActive.SetCurrentType(2, 1);
            }
            GUIManager.NewServerActive.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 8)
        {
            GUIManager.NewServerActive.SetCurrentType(3, 1);
            GUIManager.NewServerActive.ShowPad(true);
            titleShow1 = 1;
        }
        else if (iconNo == 9)
        {
            GUIManager.PadShop.ShowPad(true);
            titleShow1 = 0;
        }else if (iconNo == 10)  //抽奖
        {
            GUIManager.LotteryPanel.ShowPad(true);
            titleShow1 = 0;
        } else if (iconNo == 11)
        {
            GUIManager.SevenDays.ShowPad(true);
            titleShow1 = 1;
        }else if (iconNo == 12)  //促销
        {
            GUIManager.CbActPanel.ShowPad(true);
            titleShow1 = 1;
        }
    }
    
    /// <summary>
    /// Same dispatch for the main icon grid. Numbers 13 and 18 do nothing, and 9 only resets
    /// titleShow1.
    /// </summary>
    public void IconAllClick(GameObject go)
    {
        int iconNo = System.Convert.ToInt32(go.GetComponent<UIEventListener>().parameter);
        if (iconNo == 1)//背包
        {
            GUIManager.BagPanel.ShowPad(true, 0);
            titleShow1 = 0;
        }
        else if (iconNo == 2)//技能
        {
            GUIManager.SkillPanel.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 3)//时装(道具系统)
        {
            GUIManager.PadCloak.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 4)//锻造
        {
            GUIManager.ForgePanel.ShowPad(true, 0);
            titleShow1 = 0;
        }
        else if (iconNo == 5)//制造
        {
            GUIManager.ComposePanel.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 6)//武迅(境界)
        {
            GUIManager.WuxunPanel.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 7)//寻兽
        {
            GUIManager.padXunshou.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 8)
        {
            GUIManager.MarryPanel.ShowPad(true, 1);
            titleShow1 = 0;
        }
        else if (iconNo == 9)//续费
        {
            titleShow1 = 0;
        }
        else if (iconNo == 10)//门派
        {
            GUIManager.ClanPanel.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 11)//邮件
        {
            GUIManager.MailPanel.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 12)//排行
        {
            GUIManager.PadRank.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 13)//开光
        {
        }
        else if (iconNo == 14)//兑换
        {
            GUIManager.CloakConvertPanel.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 15)//设置
        {
            GUIManager.SystemPanel.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 16)//转职
        {
            GUIManager.TranferPad.ShowPad(true);
            titleShow1 = 0;
        }
        else if (iconNo == 17)//挂机
        {
            GUIManager.BagPanel.ShowPad(true, 5);
            titleShow1 = 0;
        }
        else if (iconNo == 18)//成就
        {
        }
        else if (iconNo == 19)//facebook分享
        {
            PlatformSdkManager.Instance.ShareInterface((string)LoadConfigManager.clientGeneralConfig.GetCommonConf("facebook_url"));
            titleShow1 = 0;
        }
    }

    public void OnClickShare()
    {
    }

    /// <summary>
    /// Springs the map title to x 150 when up or to -77 when down and swaps the buttons; hide also
    /// hides the down button. Turning the title off and on makes NGUI refresh it.
    /// </summary>
    public void MoveMapUp(bool isUp, bool hide = false)
    {
        if (isUp)
        {
            MapUpBtnUp.SetActive(false);
            MapUpBtnDown.SetActive(true);
            if (hide)
            {
                MapUpBtnDown.SetActive(false);
            }
            SpringPanel.Begin(MapTitle, new Vector3(150, -82, 0), 8f);
        }
        else
        {
            MapUpBtnUp.SetActive(true);
            MapUpBtnDown.SetActive(false);
            SpringPanel.Begin(MapTitle, new Vector3(-77, -82, 0), 8f);
        }
        MapTitle.SetActive(false);
        MapTitle.SetActive(true);
    }

    /// <summary>
    /// Hides the first-charge icon and turns MoveIconGrid back on so the row is laid out again.
    /// </summary>
    public void SetFirstChargeClosed()
    {
        FirstIcons[7].SetActive(false);
        MoveIconGrid.enabled = true;
    }

    #region boss血条更新
    public GameObject BossHpContent;
    public UISprite BossHead;
    public UILabel BossName;
    public UISprite BossHpSpite;
    public UILabel BossHpNum;
    /// <summary>
    /// Guid of the boss whose bar is shown, or -1 for none.
    /// </summary>
    int mguid = -1;
    /// <summary>
    /// A hide request takes effect only for the guid currently shown, so hiding a different boss
    /// leaves this bar up. Showing takes over the bar, uses BOSS1 when no head name is given and
    /// fills in the HP.
    /// </summary>
    public void ShowBossHp(uint guid , bool isShow, string name, string headName, int hp, int hpMax)
    {
        if (!isShow)
        {
            if (mguid == guid)
            {
                BossHpContent.SetActive(false);
                mguid = -1;
            }
        }
        if (isShow)
        {
            mguid = (int)guid;
            BossHpContent.SetActive(true);
            if (headName.IsNullOrEmpty())
            {
                BossHead.spriteName = "BOSS1";
            }
            else
            {
                BossHead.spriteName = headName;
            }
            BossName.text = name;
            UpdateBossHp(hp, hpMax);
        }
    }

    /// <summary>
    /// The fill is hp / hpMax as a float. Values above 10000 use the 萬 unit rounded down, so 125000
    /// shows 12萬 while 9800 stays 9800.
    /// </summary>
    public void UpdateBossHp(int hp, int hpMax)
    {
        BossHpSpite.fillAmount = (float)hp / hpMax;
        string curhp = hp.ToString();
        if (hp > 10000)
        {
            curhp = System.Math.Floor((float)hp / 10000) + "萬";
        }
        string maxhp = hpMax.ToString();
        if (hpMax > 10000)
        {
            maxhp = System.Math.Floor((float)hpMax / 10000) + "萬";
        }
        BossHpNum.text = curhp + "/" + maxhp;
    }
    #endregion
    #region 点击的主界面最左侧的按钮，左侧Task界面滑出

    public GameObject TaskBg;
    public GameObject InBtn;
    public GameObject outBtn;
    public GameObject[] FirstIcons;
    public GameObject[] IconAllBtn;
    public GameObject tasklistui, teamui;
    public GameObject taskbtn, teambtn;

    /// <summary>
    /// Springs the task background to x -350 to slide it in or to 0 to slide it out, and shows
    /// outBtn only while it is in.
    /// </summary>
    public void ShowTask(bool isIn)
    {
        if (isIn)
        {
            SpringPanel.Begin(TaskBg, new Vector3(-350f, 0, 0), 8f);
            outBtn.SetActive(true);
        }
        else
        {
            SpringPanel.Begin(TaskBg, new Vector3(0, 0, 0), 8f);
            outBtn.SetActive(false);
        }
    }

    /// <summary>
    /// The task tab wins when both toggles are on; when neither is on nothing changes.
    /// </summary>
    public void changetasktog()
    {
        if (tasktog.value)
        {
            tasklistui.SetActive(true);
            teamui.SetActive(false);
            taskbtn.SetActive(true);
            teambtn.SetActive(false);
        }
        else if (teamtog.value)
        {
            tasklistui.SetActive(false);
            teamui.SetActive(true);
            taskbtn.SetActive(false);
            teambtn.SetActive(true);
        }
    }

    public void opChatroom()
    {
        GUIManager.chattingroomPanel.ShowPad(true);
    }

    #endregion
    
    #region 主界面按钮变化
    /// <summary>
    /// 根据玩家等级 调整相应界面按钮的显示
    /// </summary>
    /// 
    public UIGrid IconAllSort;
    public GameObject IconAllBg;

    /// <summary>
    /// Recomputes which menu icons are unlocked. Each OpenSystemData row needs level at least
    /// OpenLevel and cur_mission_id at least OpenTaskID (0 means no task). When ServerDay is set,
    /// enough server days must also have passed. Rows are matched by OpenName to one icon. A locked
    /// row whose AdLevel is set and reached asks for an unlock hint, but ShowAdTips accepts only
    /// the first hint per pass. After the loop the transfer rules override IconAllBtn 15 and 16,
    /// and the grids are turned back on to lay out again.
    /// </summary>
    public void CheckLevelOrMission()
    {
        // Hiding the hint and clearing isShowAdTips first lets this pass pick a new hint.
        ShowAdTips(false, string.Empty, string.Empty, string.Empty, string.Empty);
        isShowAdTips = false;
        long nowTime = GameDataManager.lguiNewKfActivityData.getServerTime();
        int taskId = PlayerManager.characterInfo.cur_mission_id;
        uint level = PlayerManager.characterInfo.level;
        int iLength = SystemManager.database.OpenSystemDatas.Length;
        for (int i = 0; i < iLength; ++i)
        {
            OpenSystemData data = SystemManager.database.OpenSystemDatas[i];
            // Example: level 40 with OpenLevel 45 and AdLevel 35 is locked, and since 40 >= 35 it
            // shows a hint if no earlier row already did.
            bool isLevelOk = level >= data.OpenLevel;
            bool isTaskOk = false;
            if (data.OpenTaskID == 0 || taskId >= data.OpenTaskID)
            {
                isTaskOk = true;
            }

            bool isOpenTime = true;
            if (data.ServerDay != 0)
            {
                if (SystemManager.database.GetServerDays() < data.ServerDay)
                {
                    isOpenTime = false;
                }
            }
            bool isCanOpen = isLevelOk && isTaskOk && isOpenTime;
            if (data.OpenName == "选择阵营")
            {
                if (isCanOpen)
                {

                }
                else
                {
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "阵营", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "体验疾跑1")
            {
                if (isCanOpen)
                {

                }
                else
                {
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "疾跑", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "技能")
            {
                if (isCanOpen)
                {
                    IconAllBtn[1].SetActive(true);
                }
                else
                {
                    IconAllBtn[1].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "技能", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "挂机")
            {
                if (isCanOpen)
                {
                    IconAllBtn[17].SetActive(true);
                }
                else
                {
                    IconAllBtn[17].SetActive(false);
                }
            }
            else if (data.OpenName == "福利大厅")
            {
                if (isCanOpen)
                {
                    FirstIcons[1].SetActive(true);
                }
                else
                {
                    FirstIcons[1].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "福利", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "时装")
            {
                if (isCanOpen)
                {
                    IconAllBtn[2].SetActive(true);
                }
                else
                {
                    IconAllBtn[2].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "时装", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "小熊猫")
            {
                if (isCanOpen)
                {
                    
                }
                else
                {
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "熊猫", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
                
            }
            else if (data.OpenName == "坐骑体验")
            {
                if (isCanOpen)
                {
                    
                }
                else
                {
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "坐骑", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "气功")
            {
                if (isCanOpen)
                {
                    
                }
                else
                {
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "技能", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "返利大厅")
            {
                if (isCanOpen)
                {
                    FirstIcons[5].SetActive(true);
                }
                else
                {
                    FirstIcons[5].SetActive(false);
                }
            }
            else if (data.OpenName == "锻造系统")
            {
                if (isCanOpen)
                {
                    IconAllBtn[3].SetActive(true);
                }
                else
                {
                    IconAllBtn[3].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "锻造", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "FaceBook分享")
            {
                if (isCanOpen)
                {
                    IconAllBtn[18].SetActive(true);
                }
                else
                {
                    IconAllBtn[18].SetActive(false);
                }
            }
            else if (data.OpenName == "开启1转职")
            {
                if (isCanOpen)
                {
                    IconAllBtn[15].SetActive(true);
                }
                else
                {
                    IconAllBtn[15].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "转职", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "新服活动")
            {
                if (isCanOpen)
                {
                    if (Pad_NewServerActive.IsCb)
                    {
                        FirstIcons[6].GetComponent<UISprite>().spriteName = "返利活动";
                    }
                    else
                    {
                        FirstIcons[6].GetComponent<UISprite>().spriteName = "新服";
                    }
                    FirstIcons[6].SetActive(true);
                }
                else
                {
                    FirstIcons[6].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "新服", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "副本大厅")
            {
                if (isCanOpen)
                {
                    FirstIcons[3].SetActive(true);
                }
                else
                {
                    FirstIcons[3].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "副本", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "门派")
            {
                if (isCanOpen)
                {
                    IconAllBtn[9].SetActive(true);
                }
                else
                {
                    IconAllBtn[9].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "门派", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "打宝地图")
            {
                if (isCanOpen)
                {
                    FirstIcons[0].SetActive(true);
                }
                else
                {
                    FirstIcons[0].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "打宝", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "境界")
            {
                // The angry skill is set up again whenever this row is reached, locked or not.
                if (PlayerSkillUseController.Instance != null)
                {
                    PlayerSkillUseController.Instance.InitialAngrySkill();
                }
                if (isCanOpen)
                {
                    IconAllBtn[5].SetActive(true);
                }
                else
                {
                    IconAllBtn[5].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "境界", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "日常任务")
            {
                if (isCanOpen)
                {
                    
                }
                else
                {
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "任务", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "制造")
            {
                if (isCanOpen)
                {
                    IconAllBtn[4].SetActive(true);
                }
                else
                {
                    IconAllBtn[4].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "制造", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "兑换系统")
            {
                if (isCanOpen)
                {
                    IconAllBtn[13].SetActive(true);
                }
                else
                {
                    IconAllBtn[13].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "兑换", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "二转职")
            {
                if (isCanOpen)
                {
                    
                }
                else
                {
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "转职", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "活动大厅")
            {
                if (isCanOpen)
                {
                    FirstIcons[2].SetActive(true);
                }
                else
                {
                    FirstIcons[2].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "活动", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "市场")
            {
                if (isCanOpen)
                {
                    FirstIcons[4].SetActive(true);
                }
                else
                {
                    FirstIcons[4].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "市场", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "战甲")
            {
                // Several rows drive FirstIcons[3] and two drive FirstIcons[5]. Each writes on or
                // off, so the last such row in OpenSystemDatas decides the icon's state.
                if (isCanOpen)
                {
                    FirstIcons[3].SetActive(true);
                }
                else
                {
                    FirstIcons[3].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "令牌", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "排行榜")
            {
                if (isCanOpen)
                {
                    IconAllBtn[11].SetActive(true);
                }
                else
                {
                    IconAllBtn[11].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "排行", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "内甲")
            {
                if (isCanOpen)
                {
                    FirstIcons[3].SetActive(true);
                }
                else
                {
                    FirstIcons[3].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "护心镜", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "江湖宝藏")
            {
                if (isCanOpen)
                {
                    FirstIcons[9].SetActive(true);
                }
                else
                {
                    FirstIcons[9].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "寻宝", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "驯兽师")
            {
                if (isCanOpen)
                {
                    IconAllBtn[6].SetActive(true);
                }
                else
                {
                    IconAllBtn[6].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "灵兽", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "暗器系统")
            {
                if (isCanOpen)
                {
                    FirstIcons[3].SetActive(true);
                }
                else
                {
                    FirstIcons[3].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "玉佩", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "金钟罩")
            {
                if (isCanOpen)
                {
                    IconAllBtn[12].SetActive(true);
                }
                else
                {
                    IconAllBtn[12].SetActive(false);
                    if (level >= data.AdLevel && data.AdLevel != 0)
                    {
                        ShowAdTips(true, "金钟罩", data.AdContent, data.LockCondition, data.Introduce);
                    }
                }
            }
            else if (data.OpenName == "首冲")
            {
                // The first-charge icon shows once unlocked unless it has already been claimed.
                // When the level equals OpenLevel exactly and it has not popped before, the panel
                // opens after five seconds.
                if (isCanOpen)
                {
                    FirstIcons[7].SetActive(true);
                    if (GameDataManager.cardData.IsFirstChargeGet())
                    {
                        FirstIcons[7].SetActive(false);
                    }
                    if(level==data.OpenLevel && firstPayPop) { 
                    Invoke("FirstFirstPayPop", 5f);
                    }
                }
                else
                {
                    FirstIcons[7].SetActive(false);
                }
            }
            else if (data.OpenName == "首测")
            {
                if (isCanOpen)
                {
                    FirstIcons[5].SetActive(true);
                }
                else
                {
                    FirstIcons[5].SetActive(false);
                }
            }
            else if (data.OpenName == "七日登录")
            {
                // The seven-day icon shows once unlocked; at exactly OpenLevel, and only if it has
                // not popped before, the panel opens after five seconds.
                if (isCanOpen)
                {
                    FirstIcons[10].SetActive(true);
                    if (level == data.OpenLevel && firstSevenPop)
                    {
                        Invoke("SevenDayPop", 5f);
                    }
                }
                else
                {
                    FirstIcons[10].SetActive(false);
                }
            }
            else if (data.OpenName == "合服活动")
            {
                // This icon needs both the unlock and IsCb.
                if (isCanOpen && Pad_NewServerActive.IsCb)
                {
                    FirstIcons[11].SetActive(true);
                }
                else
                {
                    FirstIcons[11].SetActive(false);
                }
            }
            else if (data.OpenName == "邮件")
            {
                if (isCanOpen)
                {
                    IconAllBtn[10].SetActive(true);
                }
                else
                {
                    IconAllBtn[10].SetActive(false);
                }
            }
            else if (data.OpenName == "侠侣")
            {
                if (isCanOpen)
                {
                    IconAllBtn[7].SetActive(true);
                }
                else
                {
                    IconAllBtn[7].SetActive(false);
                }
            }
        }

        // These run after the loop so their level rules override what the rows set for IconAllBtn
        // 15 and 16.
        TransferIconRule();
        TransmigrationIconRule();

        IconAllSort.enabled = true;
        MoveIconGrid.enabled = true;
        IconAllBg.SetActive(false);
        IconAllBg.SetActive(true);
        TempHotFix();
    }
    /// <summary>
    /// Opens the new-server panel on type 3 and clears firstPayPop so it pops only once per
    /// instance.
    /// </summary>
    void FirstFirstPayPop()
    {
        GUIManager.NewServerActive.SetCurrentType(3, 1);
        GUIManager.NewServerActive.ShowPad(true);
        titleShow1 = 1;
        firstPayPop = false;
    }

    void SevenDayPop()
    {
        sevenPanel.SetActive(true);
        firstSevenPop = false;
    }

    void TempHotFix()
    {
    }

    public GameObject AdBg;
    public UISprite AdSprite;
    public UILabel AdLevelLabel;
    public UILabel AdContentLabel;
    public UILabel AdTxtLabel;
    public UILabel AdTxt1Label;

    bool isShowAdTips = false;
    /// <summary>
    /// Once a hint is shown, later show calls are ignored until isShowAdTips is cleared; hiding
    /// does not clear it. tips is split on &amp;: the first part goes to the level label and the
    /// second to the content label, which is left empty when missing. "Lv30&amp;text" shows "Lv30"
    /// and "text".
    /// </summary>
    public void ShowAdTips(bool isShow,string spriteName ,string tips,string txt,string txt1)
    {
        if (isShow)
        {
            if (isShowAdTips)
            {
                return;
            }
            isShowAdTips = isShow;
        }
        AdBg.SetActive(isShow);
        if (isShow)
        {
            AdSprite.spriteName = spriteName;
            AdSprite.MakePixelPerfect();
            string[] tipParts = tips.split("&");
            AdLevelLabel.text = tipParts[0];
            if (tipParts.Length >=2)
            {
                AdContentLabel.text = tipParts[1];
            }
            else
            {
                AdContentLabel.text = string.Empty;
            }
            AdTxtLabel.text = txt;
            AdTxt1Label.text = txt1;
        }
    }

    /// <summary>
    /// Sets the transfer icon by the current carrlvl, and each tier needs a minimum level: 1 needs
    /// 50, 2 needs 60, 3 needs 80, 4 needs 100 and 5 needs 115. Tier 8 needs 135, tier 10 needs
    /// more than 999, and any other tier of 6 or above needs 125. When cur_mission_id equals the
    /// tier's mission id the transfer panel opens. carrlvl 0 leaves the icon as it was. Branch
    /// order matters: 10 and 8 are tested before the &gt;= 6 catch-all.
    /// </summary>
    public void TransferIconRule()
    {
        if (PlayerManager.characterInfo.carrlvl == 0)
        {
        }
        else if (PlayerManager.characterInfo.carrlvl == 1)
        {
            if (PlayerManager.characterInfo.level >= 50)
            {
                IconAllBtn[15].SetActive(true);
            }
            else
            {
                IconAllBtn[15].SetActive(false);
            }
            if (PlayerManager.characterInfo.cur_mission_id == 29070)
            {
                GUIManager.TranferPad.ShowPad(true);
            }
        }
        else if (PlayerManager.characterInfo.carrlvl == 2)
        {
            if (PlayerManager.characterInfo.level >= 60)
            {
                IconAllBtn[15].SetActive(true);
            }
            else
            {
                IconAllBtn[15].SetActive(false);
            }
            if (PlayerManager.characterInfo.cur_mission_id == 29110)
            {
                GUIManager.TranferPad.ShowPad(true);
            }
        }
        else if (PlayerManager.characterInfo.carrlvl == 3)
        {
            if (PlayerManager.characterInfo.level >= 80)
            {
                IconAllBtn[15].SetActive(true);
            }
            else
            {
                IconAllBtn[15].SetActive(false);
            }
            if (PlayerManager.characterInfo.cur_mission_id == 29150)
            {
                GUIManager.TranferPad.ShowPad(true);
            }
        }
        else if (PlayerManager.characterInfo.carrlvl == 4)
        {
            if (PlayerManager.characterInfo.level >= 100)
            {
                IconAllBtn[15].SetActive(true);
            }
            else
            {
                IconAllBtn[15].SetActive(false);
            }
            if (PlayerManager.characterInfo.cur_mission_id == 29190)
            {
                GUIManager.TranferPad.ShowPad(true);
            }
        }
        else if (PlayerManager.characterInfo.carrlvl == 5)
        {
            if (PlayerManager.characterInfo.level >= 115)
            {
                IconAllBtn[15].SetActive(true);
            }
            else
            {
                IconAllBtn[15].SetActive(false);
            }
            if (PlayerManager.characterInfo.cur_mission_id == 29230)
            {
                GUIManager.TranferPad.ShowPad(true);
            }

        }
        else if (PlayerManager.characterInfo.carrlvl == 10)
        {
            if (PlayerManager.characterInfo.level > 999)
            {
                IconAllBtn[15].SetActive(true);
            }
            else
            {
                IconAllBtn[15].SetActive(false);
            }
        }
        else if (PlayerManager.characterInfo.carrlvl == 8)
        {
            if (PlayerManager.characterInfo.level >= 135)
            {
                IconAllBtn[15].SetActive(true);
            }
            else
            {
                IconAllBtn[15].SetActive(false);
            }
            if (PlayerManager.characterInfo.cur_mission_id == 29310)
            {
                GUIManager.TranferPad.ShowPad(true);
            }
        }
        else if (PlayerManager.characterInfo.carrlvl >= 6)
        {
            if (PlayerManager.characterInfo.level >= 125)
            {
                IconAllBtn[15].SetActive(true);
            }
            else
            {
                IconAllBtn[15].SetActive(false);
            }
            if (PlayerManager.characterInfo.cur_mission_id == 29270)
            {
                GUIManager.TranferPad.ShowPad(true);
            }
        }
    }

    /// <summary>
    /// Icon 16 shows at carrlvl 6 from level 120, at 8 from 130 and at 10 from 140. Below 6 and at
    /// 7, 9 and 11 it is hidden; above 11 it is left as it was.
    /// </summary>
    public void TransmigrationIconRule()
    {
        if (PlayerManager.characterInfo.carrlvl == 6)
        {
            if (PlayerManager.characterInfo.level >= 120)
            {
                IconAllBtn[16].SetActive(true);
            }
            else
            {
                IconAllBtn[16].SetActive(false);
            }
        }
        else if (PlayerManager.characterInfo.carrlvl == 8)
        {
            if (PlayerManager.characterInfo.level >= 130)
            {
                IconAllBtn[16].SetActive(true);
            }
            else
            {
                IconAllBtn[16].SetActive(false);
            }
        }
        else if (PlayerManager.characterInfo.carrlvl == 10)
        {
            if (PlayerManager.characterInfo.level >= 140)
            {
                IconAllBtn[16].SetActive(true);
            }
            else
            {
                IconAllBtn[16].SetActive(false);
            }
        }
        else if (PlayerManager.characterInfo.carrlvl < 6)
        {
            IconAllBtn[16].SetActive(false);
        }
        else if (PlayerManager.characterInfo.carrlvl == 7)
        {
            IconAllBtn[16].SetActive(false);
        }
        else if (PlayerManager.characterInfo.carrlvl == 9)
        {
            IconAllBtn[16].SetActive(false);
        }
        else if (PlayerManager.characterInfo.carrlvl == 11)
        {
            IconAllBtn[16].SetActive(false);
        }
    }
    #endregion
    #region 改版之后新功能顶部添加 背包 顶部
    public GameObject btnopenc;
    public GameObject bag, team, task;
    /// <summary>
    /// Static value the icon handlers set to 0 or 1 depending on which panel they open.
    /// </summary>
    public static int titleShow1 = 0;

    public void OnClickBag()
    {
        GUIManager.BagPanel.ShowPad(true, 1);
    }
    #endregion
    #region 缩小地图
    public void ShowMiniMap(bool isShow)
    {

    }
    #endregion
    #region 七天登录
    public GameObject btnSevenDays;
    public GameObject sevenPanel;
    public void OnClickSevenDays()
    {
        sevenPanel.SetActive(true);
    }
    #endregion
    #region 数据
    public string group;
    public string key;
    /// <summary>
    /// Debug helper bound to Right Alt + 0. It logs the language entry at group and key as an error
    /// so it shows in the console.
    /// </summary>
    public void CheckData()
    {
        UnityEngine.Debug.LogError(SystemManager.database.GetLanguagePark(group, key));
    }
    #endregion
    #region 采集按钮显示（测试等）
    AIActCollectPickItem _pickItem;
    bool canShowCollect = true;
    /// <summary>
    /// Places the collect icon over world point trs: the point is projected to the screen with the
    /// player's camera, then into the UI camera's world space, keeping the icon's own z. Hiding, or
    /// a show blocked by canShowCollect, clears the pending pick item.
    /// </summary>
    public void OpenCollectAPP(AIActCollectPickItem pickItem,bool flag,Vector3 trs)
    {
        if (flag && canShowCollect)
        {
            _pickItem = pickItem;
            Vector3 screenPos = PlayerManager.Instance.cameraCurrent.WorldToScreenPoint(trs);
            Vector3 pos = UICamera.currentCamera.ScreenToWorldPoint(screenPos);
            pos.z = CollectIcon.transform.localPosition.z;
            CollectIcon.transform.position = pos;
            CollectIcon.SetActive(true);
        }
        else
        {
            CollectIcon.SetActive(false);
            _pickItem = null;
        }
    }
    /// <summary>
    /// Passes the stored pick item to the AI manager; does nothing after OpenCollectAPP has cleared
    /// it.
    /// </summary>
    private void OnclickCollectApp(GameObject go)
    {
        if (_pickItem != null)
        {
            PlayController.Instance.components.aiMgr.doAct(_pickItem);
        }
    }
    #endregion
}
