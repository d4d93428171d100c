/*
 * Exercises the main HUD panel end to end. Each test starts the game, usually through
 * TestGame.Start with a hook that sets the player's own values. It then pushes server messages or
 * clicks controls, advances time with Engine.Tick, and checks which objects are active, what
 * labels and bars read, and which requests reached the fake server. The static helpers read shared
 * singletons: the player info, the HUD panel, the language table and the pop tip. Every assertion
 * therefore sees whatever the last push, click or tick left, so the order of steps inside a test
 * matters.
 */
using System.Collections.Generic;
using System.Linq;
using Cross;
using NetSocket.Request;
using Server;
using UnityEngine;
using Xunit;

public class MainHudTests
{
    static RoleInfo Me { get { return PlayerManager.characterInfo; } }
    static Pad_MainGUI Hud { get { return GUIManager.MainGUIPanel; } }
    static string Lang(string t, string k) { return SystemManager.database.GetLanguagePark(t, k); }
    static string PopTip { get { return UIToolTipManager.Instance.popTipLabel.text; } }

    /// <summary>
    /// Only cid and name are set, so the teammate's hp and level keep their defaults.
    /// </summary>
    static team_teammate Mate(uint cid, string name) { return new team_teammate { cid = cid, name = name }; }

    /// <summary>
    /// Rows without data are skipped. First throws when no row shows that cid, so a member missing
    /// from the tracker fails the test right here.
    /// </summary>
    static template_main_team Slot(uint cid) { return Hud.hasTeamList.First(s => s.data != null && s.data.cid == cid); }

    /// <summary>
    /// activeSelf looks only at the object itself, not its parents. The object's name is the
    /// failure message, so a failing check names the object.
    /// </summary>
    static void On(params GameObject[] gos) { Assert.All(gos, g => Assert.True(g.activeSelf, g.name)); }

    static void Off(params GameObject[] gos) { Assert.All(gos, g => Assert.False(g.activeSelf, g.name)); }

    static void Open(PadBase pad) { Assert.True(pad.IsShow(), pad.name); }

    /// <summary>Opens a member's buttons: a click on a selected member closes them, the next opens them.</summary>
    static void Menu(uint cid)
    {
        TestGame.Click(Slot(cid).gameObject);
        if (!Hud.arrBtnGo.activeSelf)
        {
            TestGame.Click(Slot(cid).gameObject);
        }
        On(Hud.arrBtnGo);
    }

    /// <summary>
    /// Reads the first n objects' activeSelf into an array, so a test can compare a whole pattern
    /// with one Assert.Equal.
    /// </summary>
    static bool[] Shown(GameObject[] gos, int n) { return gos.Take(n).Select(g => g.activeSelf).ToArray(); }

    [Fact]
    public void The_hud_opens_on_login_with_the_players_values()
    {
        // Boots through a bare GameManager instead of TestGame.Start, so the HUD stays hidden
        // until the first self info arrives.
        Engine.Reset();
        new GameObject("GameManager").AddComponent<GameManager>();
        Assert.False(Hud.IsShow());
        GameServer server = NetworkManager.ClientHandle.Server;
        server.Push(new s2c_self_info { cid = 7, name = "me", level = 1, sex = 1 });
        Open(Hud);
        Assert.Equal("head_1", Hud.Sprite_HeadIcon.spriteName);
        // At level 1 the tutorial pad opens along with the HUD.
        Open(GUIManager.TutorialPad);
        Engine.Tick(3.1f);
        // vipSign[0] stands for no vip; vipSign[1] shows once vip is above zero (1 here, 2 in the
        // next test).
        Assert.Equal(new[] { true, false }, Shown(Hud.vipSign, 2));
        // With clanid 0 no clan request list is asked for. The push below adds clan 3.
        Assert.Null(server.Last<c2s_get_clan_reqs>());
        server.Push(new s2c_self_info { cid = 7, name = "me", level = 1, sex = 1, vip = 1, clanid = 3 });
        Assert.Equal(new[] { false, true }, Shown(Hud.vipSign, 2));
        // The 2 s tick lets the red-dot check's pause expire, so this explicit check runs and
        // sends the clan request.
        Engine.Tick(2f);
        Hud.CheckSelfRedPoint();
        Assert.NotNull(server.Last<c2s_get_clan_reqs>());
    }

    [Fact]
    public void Setup_pools_buffs_shows_vip_shield_tutorial_then_checks_dots()
    {
        GameServer server = TestGame.Start(m => { m.cid = 7; m.level = 110; m.vip = 2; });
        // Setup builds the buff slot pools in advance: 20 full slots and 10 small ones.
        Assert.Equal(20, Hud.buffParent.childCount);
        Assert.Equal(10, Hud.litBuffParent.childCount);
        Assert.Equal(new[] { false, true }, Shown(Hud.vipSign, 2));
        On(Hud.sheildSlider.gameObject);
        // The ladder request is not sent at setup; it goes out 3 s later with tp 4.
        Assert.Null(server.Last<c2s_olarena_ladder>());
        Engine.Tick(3f);
        Assert.Equal(4, server.Last<c2s_olarena_ladder>().tp);
        TestGame.Self(m => m.level = 44);
        Hud.JudgeOpenStrongerFunc();
        On(Hud.getStrongerObj);
        TestGame.Click(Hud.getStrongerObj);
        Open(GUIManager.pad_GetStronger);
        // Dropping to level 1 and showing the pad again reopens the tutorial at guide 1.
        TestGame.Self(m => m.level = 1);
        Hud.ShowPad(false);
        Hud.ShowPad(true);
        Open(GUIManager.TutorialPad);
        Assert.Equal(1, GUIManager.TutorialPad.curGuideId);

        // A restart with default values brings back the non-vip sign and hides the shield bar that
        // level 110 showed.
        TestGame.Start();
        Assert.Equal(new[] { true, false }, Shown(Hud.vipSign, 2));
        Off(Hud.sheildSlider.gameObject);
    }

    [Fact]
    public void Own_values_fill_head_name_bars_and_power()
    {
        GameServer server = TestGame.Start();
        // hp 500 exceeds max_hp 400, so the label reads 400/400 and the bar is full. mp 50/200
        // gives 0.25, shield 30/60 gives 0.5, and agry 500 fills half the anger sprite. The head
        // sprite combines carr 2, sex 1 and camp 1.
        server.Push(new s2c_self_info { level = 120, camp = 1, sex = 1, carr = 2, carrlvl = 3, hp = 500, max_hp = 400, mp = 50, max_mp = 200, shield = 30, max_shield = 60, agry = 500, combpt = 999, max_exp_ = 100 });
        Assert.Equal(new[] { "head_2_1_1", "120级(三转) 正派", "400/400", "30/60", "999" },
            new[] { Hud.Sprite_HeadIcon.spriteName, Hud.Lable_Name.text, Hud.Lable_HpShow.text, Hud.sheildLable.text, Hud.Lable_Power.text });
        Assert.Equal(new[] { 1f, 0.25f, 0.5f, 0.5f }, new[] { Hud.HpSlider.value, Hud.MpSlider.value, Hud.sheildSlider.value, Hud.Sprite_Angry.fillAmount });
        On(Hud.sheildSlider.gameObject);
        Assert.Equal(new Vector3(-19, -19, 0), Hud.MpSlider.transform.localPosition);
        // A mp change keeps the stored max: 100/200 = 0.5.
        server.Push(new s2c_mp_change { mp = 100 });
        Assert.Equal(0.5f, Hud.MpSlider.value);
    }

    [Fact]
    public void Exp_bar_grows_to_its_share_a_drop_jumps()
    {
        // exp 600 of max 1200 is 50%, and the bar grows to 568 px, half of a 1136 px full width.
        // The thumb shows while it grows and is gone after 6 s.
        GameServer server = TestGame.Start(m => m.max_exp_ = 1200);
        server.Push(new s2c_exp_change { exp = 600 });
        On(Hud.Thumb);
        Engine.Tick(6f);
        Assert.Equal(568, Hud.Sprite_Exp.width);
        Assert.Equal("50%", Hud.Lable_Exp.text);
        Off(Hud.Thumb);
        // Pushing the same exp again leaves the label alone, so the "-" set here survives.
        Hud.Lable_Exp.text = "-";
        server.Push(new s2c_exp_change { exp = 600 });
        Assert.Equal("-", Hud.Lable_Exp.text);
        // A drop sets the width at once: 300/1200 = 25%, or 284 px.
        server.Push(new s2c_exp_change { exp = 300 });
        Assert.Equal(284, Hud.Sprite_Exp.width);
        Assert.Equal("25%", Hud.Lable_Exp.text);
    }

    [Fact]
    public void Buffs_fill_own_then_blessings()
    {
        GameServer server = TestGame.Start();
        // The buff window stays closed until OnClickBuff.
        Off(Hud.buffWindow);
        TestGame.Click(Hud, "OnClickBuff");
        On(Hud.buffWindow);
        Off(Hud.litbuffWindow);
        // Own states fill the first slots in order, then blessings follow. Only blessing slots
        // show blessMark, and a cnt of 3 appears on slot 1.
        server.Push(new s2c_self_states { states = { new RoleState { id = 11 }, new RoleState { id = 12, cnt = 3 } }, bless = { new RoleState { id = 21 } } });
        template_main_buff[] slots = Enumerable.Range(0, 4).Select(i => Hud.buffParent.GetChild(i).GetComponent<template_main_buff>()).ToArray();
        Assert.Equal(new[] { "11", "12", "21" }, slots.Take(3).Select(s => s.icon.spriteName));
        Assert.Equal("3", slots[1].cnt.text);
        Assert.Equal(new[] { false, false, true }, slots.Take(3).Select(s => s.blessMark.activeSelf));
        Off(slots[3].gameObject);
        On(Hud.litBuffParent.GetChild(2).gameObject);
        // The count label is states plus blessings: 2 + 1 = 3. The fourth slot stays hidden, while
        // the small row shows its third entry.
        Assert.Equal("X3", Hud.buffCount.text);

        // An empty states message zeroes the count and hides the slots.
        server.Push(new s2c_self_states());
        Assert.Equal("X0", Hud.buffCount.text);
        Off(slots[0].gameObject);
    }

    [Fact]
    public void Auto_fight_toggles_the_AI_and_team_bonus()
    {
        GameServer server = TestGame.Start();
        AImgr ai = PlayController.Instance.components.aiMgr;
        Off(Hud.autoEffect);
        TestGame.Click(Hud, "OnClickAutoGame");
        // Starting auto fight runs the AI, fades the button to alpha 0.01 and shows the effect.
        // The sprite keeps its no-team name until the team id changes.
        Assert.True(ai.running);
        Assert.True(Hud.isAutoFight());
        Assert.Equal(0.01f, Hud.autoGame.alpha);
        On(Hud.autoEffect);
        Assert.Equal("组队有经验加成", Hud.autoffSprite.spriteName);
        // The find effect stays hidden while auto fight runs.
        Hud.ShowFindEff(true);
        Off(Hud.FindEff);
        Hud.ChangeAutoffSpriteWhenTidChange(true);
        Assert.Equal("组队经验加成中", Hud.autoffSprite.spriteName);

        // Once in team 5, a second click stops the AI and restores alpha 1. The in-team sprite
        // stays, and the find effect may now show.
        server.Push(new s2c_team_info { tid = 5 });
        TestGame.Click(Hud, "OnClickAutoGame");
        Assert.False(ai.running);
        Assert.Equal(1f, Hud.autoGame.alpha);
        Off(Hud.autoEffect);
        Assert.Equal("组队经验加成中", Hud.autoffSprite.spriteName);
        Hud.ShowFindEff(true);
        On(Hud.FindEff);
    }

    [Fact]
    public void The_auto_fight_sprite_follows_joining_and_leaving_a_team()
    {
        GameServer server = TestGame.Start(m => m.cid = 7);
        // Joining a team switches the sprite to its in-team name; the player's own leave message
        // switches it back.
        server.Push(new s2c_team_info { tid = 5, leader = 7, plys = { Mate(7, "me") } });
        Assert.Equal("组队经验加成中", Hud.autoffSprite.spriteName);
        server.Push(new s2c_leave_team { cid = 7 });
        Assert.Equal("组队有经验加成", Hud.autoffSprite.spriteName);
    }

    [Fact]
    public void Chat_shows_ten_newest_rows_for_30_s()
    {
        GameServer server = TestGame.Start();
        Transform rows = Hud._talkTable.transform;
        // A tp 6 message with a spec adds no chat row. tp 11 goes to the rolling tip and tp 12 to
        // the pop tip.
        server.Push(new s2c_chat_msg { tp = 6, cid = 9, nm = "bob", msg = "boss", spec = new msg_chat_spec { tp = 25, par = 9001 } });
        Assert.Equal(0, rows.childCount);
        server.Push(new s2c_chat_msg { tp = 11, msg = "roll" });
        Assert.Equal("roll", UIToolTipManager.Instance.rollTipLabel.text);
        server.Push(new s2c_chat_msg { tp = 12, msg = "mid" });
        Assert.Equal("mid", PopTip);

        // Twelve tp 1 messages leave only ten rows. The newest, m12, sits at child 0 and m3 at
        // child 9, so m1 and m2 were dropped.
        for (int i = 1; i <= 12; i++)
        {
            server.Push(new s2c_chat_msg { tp = 1, cid = 9, nm = "bob", msg = "m" + i });
        }
        Assert.Equal(10, rows.childCount);
        Assert.Equal("bob：m3", rows.GetChild(9).GetComponent<template_main_chat>().content.text);
        Assert.Equal("bob：m12", rows.GetChild(0).GetComponent<template_main_chat>().content.text);
        On(Hud.talkList);
        // The talk list hides once 30 s pass without new rows.
        Engine.Tick(30.1f);
        Off(Hud.talkList);

        Off(Hud.chatred);
        // The chat icon shows a positive unread count; 0 hides it.
        Hud.ShowChatIcon(3);
        Assert.Equal("3", Hud.chatred.GetComponentInChildren<UILabel>().text);
        Hud.ShowChatIcon(0);
        Off(Hud.chatred);
        TestGame.Click(Hud, "OnClickOpenChat");
        Open(GUIManager.chattingroomPanel);
        GUIManager.chattingroomPanel.ShowPad(false);
        // btnopenc opens the same chat room as OnClickOpenChat.
        TestGame.Click(Hud.btnopenc);
        Open(GUIManager.chattingroomPanel);
    }

    [Fact]
    public void World_messages_scroll_in_the_horn_ticker()
    {
        GameServer server = TestGame.Start(m => m.cid = 7);
        // tp 2 messages queue for the horn ticker. Another player's name becomes a link carrying
        // name and cid (bob_9).
        server.Push(new s2c_chat_msg { tp = 2, cid = 9, nm = "bob", msg = "hi" });
        server.Push(new s2c_chat_msg { tp = 2, cid = 7, nm = "me", msg = "用外挂" });
        Engine.Tick(6f);
        On(Hud.hornBox);
        Assert.StartsWith("[28e7f8][u][url=openui_checkTip_bob_9]bob[/url][/u]：[ffaf46]hi  ", Hud.hornLabel.text);
        // The label starts at x 160 and scrolls left, so after 6 s it is below 159.
        Assert.True(Hud.hornLabel.transform.localPosition.x < 159);
        Engine.Tick(14f);
        // The player's own message shows a plain name label in place of the link, and a filtered
        // word is masked with asterisks.
        Assert.StartsWith("[28e7f8][u] 我[/u]：[ffaf46]用**  ", Hud.hornLabel.text);
        // Once the queue is empty, the label returns to x 160 and the box hides.
        Engine.Tick(15f);
        Assert.Equal(160f, Hud.hornLabel.transform.localPosition.x);
        Off(Hud.hornBox);
    }

    [Fact]
    public void Gather_bar_fills_and_the_button_gathers()
    {
        TestGame.Start();
        bool done = false;
        // The second call, made while the 5 s bar runs, is ignored. After 2 s the fill is 2/5 =
        // 0.4, and the first callback fires only when the 5 s are up.
        Hud.SetCollectBar(5f, () => done = true);
        Hud.SetCollectBar(1f, null);
        On(Hud.collectBar.gameObject);
        Engine.Tick(2f);
        Assert.Equal(0.4f, Hud.collectBar.fillAmount, 2);
        Assert.True(Hud.isInCollect());
        Engine.Tick(3.1f);
        Assert.True(done);
        Assert.False(Hud.isInCollect());
        Off(Hud.collectBar.gameObject);
    }

    [Fact]
    public void A_gathering_point_in_view_offers_the_collect_icon_which_gathers_it()
    {
        GameServer server = TestGame.Start();
        // The player stands at x 2; the gathering point enters at x 6, and the icon follows its
        // world position.
        server.Push(new s2c_map_change { map_id = 1, x = 2, y = 0 });
        server.Push(new s2c_mon_enter { iid = 940, mid = 2001, x = 6, z = 0, collect = true });
        On(Hud.CollectIcon);
        Assert.Equal(6f, Hud.CollectIcon.transform.position.x, 3);
        // Clicking the icon's first child starts the gather. 40 ticks of 0.1 s give it 4 s to
        // finish and send c2s_collect for iid 940.
        TestGame.Click(Hud.CollectIcon.transform.GetChild(0).gameObject);
        for (int i = 0; i < 40; i++)
        {
            Engine.Tick(0.1f);
        }
        Assert.Equal(940u, server.Last<c2s_collect>().iid);
        server.Push(new s2c_mon_leave { iid = 940 });
        Off(Hud.CollectIcon);
    }

    [Fact]
    public void Of_two_gathering_points_the_one_left_keeps_the_collect_icon()
    {
        GameServer server = TestGame.Start();
        server.Push(new s2c_map_change { map_id = 1, x = 2, y = 0 });
        server.Push(new s2c_mon_enter { iid = 940, mid = 2001, x = 6, z = 0, collect = true });
        // Point 941 at x 8 enters second. When it leaves, the icon goes back to 940 at x 6 instead
        // of hiding.
        server.Push(new s2c_mon_enter { iid = 941, mid = 2001, x = 8, z = 0, collect = true });
        server.Push(new s2c_mon_leave { iid = 941 });
        On(Hud.CollectIcon);
        Assert.Equal(6f, Hud.CollectIcon.transform.position.x, 3);
        server.Push(new s2c_mon_leave { iid = 940 });
        Off(Hud.CollectIcon);
    }

    [Fact]
    public void Quest_list_fills_the_tracker()
    {
        // Level 50 and clan 3 put a clan daily row after the branch quests and trigger a clan task
        // request.
        GameServer server = TestGame.Start(m => { m.level = 50; m.clanid = 3; });
        GameObject main = Hud._taskList.transform.GetChild(0).gameObject;
        Off(main);
        // Mission 1001 lands in the main row and 2001 in the branch list; each description links
        // its id through AutoMis_.
        server.Push(new s2c_mis_list { mis = { new msg_mis { id = 1001 }, new msg_mis { id = 2001 } } });
        On(main);
        Assert.Equal("[url=AutoMis_1001]初入江湖[/url]", main.GetComponent<missionTemplate>().desc.text);
        On(Hud.mainLine);
        Transform rows = Hud.BranchStoryList;
        Assert.Equal(2, rows.childCount);
        Assert.Equal("[url=AutoMis_2001]剿灭山贼[/url]", rows.GetChild(0).GetComponent<missionTemplate>().desc.text);
        Assert.Equal("[url=openui_clantask]门派日常\n点击查看详情[/url]", rows.GetChild(1).GetComponent<missionTemplate>().desc.text);
        Assert.NotNull(server.Last<c2s_get_clan_task>());
        // The main-line highlight hides after about 3 s.
        Engine.Tick(3.1f);
        Off(Hud.mainLine);

        TestGame.Self(m => m.level = 10);
        // At level 10, a track entry of type 7 with str hidden hides the first branch row.
        Hud.SetTaskTrack(new List<Variant> { APP.createGroup("type", 7, "wm", "0", "str", "hidden") });
        Off(rows.GetChild(0).gameObject);

        // Finishing 1001 shows both done effects; the first one hides again after about 1 s.
        server.Push(new s2c_mis_state_res { fin = { 1001 } });
        On(Hud.MissionDoneEffect.gameObject, Hud.MissionDoneEffect1.gameObject);
        Engine.Tick(1.1f);
        Off(Hud.MissionDoneEffect.gameObject);
    }

    [Fact]
    public void Main_quest_click_follows_its_link()
    {
        GameServer server = TestGame.Start(m => { m.level = 50; m.vip = 1; });
        server.Push(new s2c_mis_list { mis = { new msg_mis { id = 1001 } } });
        // Clicking the main row follows the gotomap link in its text and sends map 30 at (5, 6).
        Hud.SetTaskTrack(new List<Variant> { APP.createGroup("type", 2, "tp", 1001, "str", "[url=gotomap_30_5_6]王陵[/url]") });
        TestGame.Click(Hud._taskList.transform.GetChild(0).gameObject);
        c2s_goto_map sent = server.Last<c2s_goto_map>();
        Assert.Equal(new uint[] { 30, 5, 6 }, new[] { sent.map_id, sent.x, sent.y });

        // Text without a link sends no second goto request.
        Hud.SetTaskTrack(new List<Variant> { APP.createGroup("type", 2, "tp", 1001, "str", "王城") });
        TestGame.Click(Hud._taskList.transform.GetChild(0).gameObject);
        Assert.Single(server.Requests.OfType<c2s_goto_map>());
    }

    [Fact]
    public void Quest_and_team_buttons()
    {
        TestGame.Start().Push(new s2c_mis_list());
        TestGame.Click(Hud, "OnClickTaskIcon");
        Open(GUIManager.TaskPanel);
        GUIManager.TaskPanel.ShowPad(false);
        // The tracker opens on the quest tab.
        On(Hud.tasklistui, Hud.taskbtn);
        Off(Hud.teamui, Hud.teambtn);
        TestGame.Click(Hud.taskbtn);
        Open(GUIManager.TaskPanel);

        // IconAllBtn[0] opens the bag; the team toggle then swaps the tracker to the team tab.
        TestGame.Click(Hud.IconAllBtn[0]);
        Open(GUIManager.BagPanel);
        TestGame.Click(Hud.teamtog.gameObject);
        Off(Hud.tasklistui, Hud.taskbtn);
        On(Hud.teamui, Hud.teambtn);
        // Clicking teambtn while the team panel already shows with type 2 leaves titleShow1 at 0.
        // Once the panel is closed, the same click opens it and sets titleShow1 to 1.
        GUIManager.Teampanel.ShowPad(true, 2);
        TestGame.Click(Hud.teambtn);
        Assert.Equal(0, Pad_MainGUI.titleShow1);
        GUIManager.Teampanel.ShowPad(false);
        TestGame.Click(Hud.teambtn);
        Open(GUIManager.Teampanel);
        Assert.Equal(1, Pad_MainGUI.titleShow1);
        GUIManager.Teampanel.ShowPad(false);
        TestGame.Click(Hud.QuickAddTeam);
        Open(GUIManager.Teampanel);

        // With no team, the team button shows the noTeam row. JoinTeam then swaps the tracker
        // between the team tab and the quest tab.
        TestGame.Click(Hud, "OnClickTeamBtnWithoutLUA");
        On(Hud.noTeam);
        Off(Hud.hasTeam);
        Hud.JoinTeam(true);
        On(Hud.teamui);
        Off(Hud.tasklistui);
        Hud.JoinTeam(false);
        On(Hud.tasklistui);
        Off(Hud.teamui);
    }

    [Fact]
    public void Team_tracker_and_member_buttons()
    {
        GameServer server = TestGame.Start(m => m.cid = 7);
        // Rows are sorted leader first, so cids 8, 7, 9 fill the first three rows. The fourth row
        // is hidden, and the quick-add button sits below at y -180.
        server.Push(new s2c_team_info { tid = 1, leader = 8, plys = { Mate(7, "me"), Mate(8, "lead"), Mate(9, "bob") } });
        Assert.Equal(new uint[] { 8, 7, 9 }, Hud.hasTeamList.Take(3).Select(s => s.data.cid));
        On(Hud.hasTeamList[0].leaderMark);
        Off(Hud.hasTeamList[3].gameObject);
        On(Hud.QuickAddTeam);
        Assert.Equal(new Vector3(0, -180, 0), Hud.QuickAddTeam.transform.localPosition);

        // As a non-leader, clicking another member shows only buttons 0 and 1. A second click on
        // the same row closes them, and a button click while closed sends nothing.
        TestGame.Click(Slot(9).gameObject);
        On(Hud.arrBtnGo);
        Assert.Equal(new[] { true, true, false, false, false, false, false }, Shown(Hud.ArrButton, 7));
        TestGame.Click(Slot(9).gameObject);
        Off(Hud.arrBtnGo);
        TestGame.Click(Hud.ArrButton[1]);
        Assert.Null(server.Last<c2s_team_chuansong>());
        // On the player's own row only buttons 4 and 5 show.
        TestGame.Click(Slot(7).gameObject);
        Assert.Equal(new[] { false, false, false, false, true, true, false }, Shown(Hud.ArrButton, 7));

        // After the leader change, cid 7 moves to row 0. As leader, the player sees buttons 0 to 3
        // on another member.
        server.Push(new s2c_team_leader_change { cid = 7 });
        Assert.Equal(7u, Hud.hasTeamList[0].data.cid);
        TestGame.Click(Slot(9).gameObject);
        Assert.Equal(new[] { true, true, true, true, false, false, false }, Shown(Hud.ArrButton, 7));
        // The quest tab, with a team, shows the quest list without the team's.
        TestGame.Click(Hud.tasktog.gameObject);
        On(Hud.tasklistui, Hud.taskbtn);
        Assert.False(Hud.QuickAddTeam.activeInHierarchy);
    }

    [Fact]
    public void A_members_change_shows_on_its_row_and_a_player_entering_again_replaces_the_old_one()
    {
        GameServer server = TestGame.Start(m => m.cid = 7);
        server.Push(new s2c_team_info { tid = 1, leader = 7, plys = { Mate(7, "me"), Mate(8, "amy"), Mate(9, "bob") } });
        // Member 9 is also in view as remote player iid 50, which the next change updates together
        // with the row.
        server.Push(new s2c_ply_enter { info = new RemotePlayerInfo { iid = 50, cid = 9, name = "bob", level = 47, hp = 30, max_hp = 120 } });
        BaseController old = RemotePlayerManager.Instance.RemotePlayerInfos[50].controller;
        // Level 48 and hp 90/120 = 0.75 land on both the row and the remote player's values.
        server.Push(new s2c_member_att_change { cid = 9, level = 48, hp = 90, max_hp = 120 });
        Assert.Equal(new object[] { "48", 0.75f }, new object[] { Slot(9).levelLab.text, Slot(9).hpBar.value });
        RemotePlayerInfo bob = RemotePlayerManager.Instance.RemotePlayerInfos[50];
        Assert.Equal(new[] { 48, 90 }, new[] { (int)bob.level, bob.hp });
        // A member out of view gets its values too.
        server.Push(new s2c_member_att_change { cid = 8, level = 30, hp = 10, max_hp = 40 });
        Assert.Equal(new object[] { "30", 0.25f }, new object[] { Slot(8).levelLab.text, Slot(8).hpBar.value });
        // The same iid entering again destroys the old controller on the next frame; Unity's null
        // check then reports it as null, and only one controller with IID 50 remains.
        server.Push(new s2c_ply_enter { info = new RemotePlayerInfo { iid = 50, cid = 9, name = "bob" } });
        Engine.Tick(Engine.FrameTime);
        Assert.True(old == null);
        Assert.Single(Object.FindObjectsOfType<BaseController>(), c => c.IID == 50);
    }

    [Fact]
    public void A_rows_health_bar_follows_its_member_when_the_rows_are_refilled()
    {
        GameServer server = TestGame.Start(m => { m.cid = 7; m.hp = 500; m.max_hp = 1000; });
        // Bars start at 500/1000 = 0.5, 60/120 = 0.5 and 90/120 = 0.75.
        server.Push(new s2c_team_info { tid = 1, leader = 7, plys = { Mate(7, "me"), new team_teammate { cid = 8, name = "amy", hp = 60, max_hp = 120 },
            new team_teammate { cid = 9, name = "bob", hp = 90, max_hp = 120 } } });
        Assert.Equal(new[] { 0.5f, 0.5f, 0.75f }, new[] { Slot(7).hpBar.value, Slot(8).hpBar.value, Slot(9).hpBar.value });
        server.Push(new s2c_member_att_change { cid = 8, level = 30, hp = 30, max_hp = 120 });
        TestGame.Self(m => m.hp = 250);
        // When the rows refill after amy leaves, each bar takes its own member's latest values:
        // the player 250/1000 = 0.25 and bob 0.75. Bars are not tied to row position.
        server.Push(new s2c_leave_team { cid = 8 });
        Assert.Equal(new[] { 0.25f, 0.75f }, new[] { Slot(7).hpBar.value, Slot(9).hpBar.value });
    }

    [Fact]
    public void Follow_and_transport()
    {
        GameServer server = TestGame.Start(m => { m.cid = 7; m.camp = 1; m.level = 50; m.vip = 1; });
        server.Push(new s2c_team_info { tid = 1, leader = 7, plys = { Mate(7, "me"), Mate(9, "bob") } });
        // A transport reply before any transport request moves nothing.
        server.Push(new s2c_create_team_res { tp = 3, map_id = 30, x = 1234, y = 5678 });
        Assert.Null(server.Last<c2s_goto_map>());

        server.Push(new s2c_ply_enter { info = new RemotePlayerInfo { iid = 50, cid = 9, name = "bob" } });
        Off(Hud.genzhanzhong);
        Menu(9);
        // Button 0 follows bob's iid 50 and marks both his row and the HUD. Button 6 then clears
        // the follow id to 0.
        TestGame.Click(Hud.ArrButton[0]);
        Assert.Equal(50u, RemotePlayerManager.Instance.GetFollowId());
        On(Slot(9).genSuiMark, Hud.genzhanzhong);
        Menu(9);
        TestGame.Click(Hud.ArrButton[6]);
        Assert.Equal(0u, RemotePlayerManager.Instance.GetFollowId());
        Off(Hud.genzhanzhong, Hud.arrBtnGo);

        Menu(9);
        // Button 1 asks to transport to cid 9. The reply's coordinates are divided by 100, so 1234
        // and 5678 become 12 and 56.
        TestGame.Click(Hud.ArrButton[1]);
        Assert.Equal(9u, server.Last<c2s_team_chuansong>().cid);
        server.Push(new s2c_create_team_res { tp = 3, map_id = 30, x = 1234, y = 5678 });
        c2s_goto_map sent = server.Last<c2s_goto_map>();
        Assert.Equal(new uint[] { 30, 12, 56 }, new[] { sent.map_id, sent.x, sent.y });

        // With camp 2 the same reply shows the -1219 server error text and sends no second goto.
        TestGame.Self(m => m.camp = 2);
        Menu(9);
        TestGame.Click(Hud.ArrButton[1]);
        server.Push(new s2c_create_team_res { tp = 3, map_id = 30, x = 1234, y = 5678 });
        Assert.Equal(Lang("ServerErrorCode", "-1219"), PopTip);
        Assert.Single(server.Requests.OfType<c2s_goto_map>());
    }

    [Fact]
    public void Member_dialogs_and_position()
    {
        GameServer server = TestGame.Start(m => m.cid = 7);
        server.Push(new s2c_map_change { map_id = 1, x = 2, y = 0 });
        server.Push(new s2c_team_info { tid = 1, leader = 7, plys = { Mate(7, "me"), Mate(9, "bob") } });
        ToolDialogTip dialog = UIToolTipManager.Instance.dialogTip;
        Menu(9);
        // Button 3 asks before handing over leadership. Cancel sends nothing, and the buttons stay
        // open for a second try.
        TestGame.Click(Hud.ArrButton[3]);
        Assert.Equal("确定把队长移交给[00ff00]bob[-]？", dialog.text.text);
        TestGame.Click(dialog.cancelBtn);
        Assert.Null(server.Last<c2s_change_team_leader>());
        TestGame.Click(Hud.ArrButton[3]);
        TestGame.Click(dialog.okBtn);
        Assert.Equal(9u, server.Last<c2s_change_team_leader>().cid);
        Menu(9);
        // Button 2 asks before kicking; ok sends the kick for cid 9.
        TestGame.Click(Hud.ArrButton[2]);
        Assert.Equal("确定把bob请出队伍？", dialog.text.text);
        TestGame.Click(dialog.okBtn);
        Assert.Equal(9u, server.Last<c2s_kick_team_member>().cid);

        Menu(7);
        // On the player's own row, button 4 leaves after the dialog is confirmed.
        TestGame.Click(Hud.ArrButton[4]);
        TestGame.Click(dialog.okBtn);
        Assert.NotNull(server.Last<c2s_leave_team>());
        Menu(7);
        // Button 5 posts the player's position to chat tp 3 as a gotomap link with map id and
        // coordinates. After the map change, the link follows map 20 at (3, 2).
        TestGame.Click(Hud.ArrButton[5]);
        c2s_chat_msg sent = server.Last<c2s_chat_msg>();
        Assert.Equal(3, sent.tp);
        Assert.Equal("[00ff00][url=gotomap_1_2_0]<青石镇(2,0)>[/url][-]我在这里", sent.msg);
        server.Push(new s2c_map_change { map_id = 20, x = 3, y = 2 });
        Menu(7);
        TestGame.Click(Hud.ArrButton[5]);
        Assert.Equal("[00ff00][url=gotomap_20_3_2]<王城(3,2)>[/url][-]我在这里", server.Last<c2s_chat_msg>().msg);
        Menu(9);
        // Toggling the task tab closes the member buttons.
        TestGame.Click(Hud, "OnClickToggleTask");
        Off(Hud.arrBtnGo);
    }

    [Fact]
    public void Pk_mode()
    {
        GameServer server = TestGame.Start(m => m.level = 49);
        // Below level 50 the PK button only shows the changeMapErr tip.
        TestGame.Click(Hud, "OnClickPK");
        Assert.Equal(Lang("newpanel", "changeMapErr"), PopTip);
        Off(UIToolTipManager.Instance.pkTip);
        TestGame.Self(m => m.level = 50);
        TestGame.Click(Hud, "OnClickPK");
        On(UIToolTipManager.Instance.pkTip);

        // The head click shows the PK row; the player picks a mode from its list.
        TestGame.Click(Hud.Sprite_HeadIcon.gameObject);
        On(Hud.Pk_StateObj);
        Hud.Pk_StateObj.transform.Find("pk").GetComponent<UIPopupList>().value = "组队";
        // Picking a mode in the popup sends pk_state 2 with tp 1.
        Assert.Equal(new[] { 2, 1 }, new[] { (int)server.Last<c2s_pk_state>().pk_state, server.Last<c2s_pk_state>().tp });

        server.Push(new s2c_pk_state_res { pk_state = 3 });
        // The reply sets the plain label and a clone prefixed with a colour code.
        Assert.Equal(new[] { "门派", "[3BCEFFFF]门派" }, new[] { Hud.pkstate.text, Hud.pkstateclone.text });
    }

    [Fact]
    public void Ride_countdown()
    {
        // The device keeps the time left from an earlier session.
        TestGame.Start(m => { m.cid = 7; m.level = 20; PlayerPrefs.SetInt("7_320", 65); });
        UILabel tip = UIToolTipManager.Instance.TipSprite2Label;
        On(UIToolTipManager.Instance.TipSprite2.gameObject);
        // Stored 65 seconds are shown at once and count down by one per second.
        Assert.Equal(UIUtility.get_time(65), tip.text);
        Engine.Tick(1f);
        Assert.Equal(UIUtility.get_time(64), tip.text);
        Engine.Tick(11f);
        // The count is written back to PlayerPrefs as it runs, and reads 54 after these ticks.
        Assert.Equal(54, PlayerPrefs.GetInt("7_320"));

        PlayerPrefs.SetInt("7_320", 5);
        // setRidertimer re-reads the stored 5. The loop ticks frames until the label changes, then
        // expects the new value.
        Hud.setRidertimer();
        string old = tip.text;
        while (tip.text == old)
        {
            Engine.Tick(Engine.FrameTime);
        }
        Assert.Equal(UIUtility.get_time(5), tip.text);

        // At level 50 the countdown tip hides on the next tick.
        TestGame.Self(m => m.level = 50);
        Engine.Tick(0.1f);
        Off(UIToolTipManager.Instance.TipSprite2.gameObject);
    }

    [Fact]
    public void Red_dot_check_and_its_2_s_pause()
    {
        // Level 35, nobility points 100 and clan 3 feed the check.
        GameServer server = TestGame.Start(m => { m.level = 35; m.nobpt = 100; m.clanid = 3; });
        Off(Hud.SelfRedPoint.Take(7).Append(Hud.HeadRed).Concat(Hud.MessageRedPoint.Take(11)).ToArray());
        GUIManager.FriendPanel.SetMailRed(true);
        // A skill to learn and a free hunt light those panels' dots (no code of the fragment does).
        GUIManager.SkillPanel.redPoint.SetActive(true);
        GUIManager.GetTreasure.redPoint.SetActive(true);
        Hud.CheckSelfRedPoint();
        // Dot 0 follows the skill panel, dot 3 the nobility points and dot 6 the mail. The check
        // also sends the ladder request and the clan request list.
        Assert.Equal(new[] { true, false, false, true, false, true, true }, Shown(Hud.SelfRedPoint, 7));
        Assert.Equal(4, server.Last<c2s_olarena_ladder>().tp);
        Assert.NotNull(server.Last<c2s_get_clan_reqs>());

        TestGame.Self(m => m.nobpt = 0);
        // A check within 2 s of the last one changes nothing, so dot 3 stays on.
        Hud.CheckSelfRedPoint();
        On(Hud.SelfRedPoint[3]);
        // After 2.1 s the check runs again and clears dot 3, yet only one ladder request was ever
        // sent.
        Engine.Tick(2.1f);
        Hud.CheckSelfRedPoint();
        Off(Hud.SelfRedPoint[3]);
        Assert.Single(server.Requests.OfType<c2s_olarena_ladder>());
    }

    [Fact]
    public void Each_red_type_lights_its_dot()
    {
        TestGame.Start(m => m.level = 50);
        // Maps red type 1..12 to a MessageRedPoint index; entry 0 is never read because types
        // start at 1. For example, type 3 lights dot 6, and types 7 and 9 share dot 3.
        int[] dot = { -1, 5, 6, 10, 0, 1, 2, 3, 4, 3, 7, 8, 9 };
        for (int type = 1; type <= 12; type++)
        {
            Hud.RedBack(true, type);
            Assert.True(Hud.MessageRedPoint[dot[type]].activeSelf, "type " + type);
        }
        // Clearing type 7 leaves the shared dot 3 on.
        Hud.RedBack(false, 7);
        On(Hud.MessageRedPoint[3]);
        bool[] before = Shown(Hud.MessageRedPoint, 20);
        // Type 13 has no dot, so clearing it changes none of the first 20.
        Hud.RedBack(false, 13);
        Assert.Equal(before, Shown(Hud.MessageRedPoint, 20));

        Hud.RedBack(false, 9);
        // Not merged: the opening activity (31, data/svr_general.xml) is asked; its reply has 2 targets to claim.
        NetworkManager.ClientHandle.Server.Push(new s2c_get_ract_res { combracttm = -1 });
        NetworkManager.ClientHandle.Server.Push(new s2c_get_ract_res { ractid = 31, target_acts = { new awdacts { tar = { new tar { leftcnt = 1 }, new tar { leftcnt = 1 } } } } });
        On(GUIManager.NewServerActive.sevenDayRed[0], Hud.MessageRedPoint[3]);
        Off(GUIManager.NewServerActive.chargeTabRed);

        GUIManager.FriendPanel.SetMailRed(true);
        // With mail red set, the buddy check lights dot 6; the skill check lights dot 0 and the
        // head dot.
        Hud.setBuddyRedPoint();
        On(Hud.SelfRedPoint[6]);
        Hud.SetSkillRedPoint();
        On(Hud.SelfRedPoint[0], Hud.HeadRed);
    }

    [Fact]
    public void Bottom_tips()
    {
        GameServer server = TestGame.Start();
        Off(Hud.BottomTips);
        // Index 9 shows no tip.
        Hud.ShowBottomTip(9, true);
        Off(Hud.BottomTips);
        // An empty join-request list keeps tip 6 off. One request shows it, and clicking it hides
        // the tip and asks for the list.
        server.Push(new s2c_team_join_reqs());
        Off(Hud.BottomTips[6]);
        server.Push(new s2c_team_join_reqs { reqs = { new team_join_reqs { cid = 3, name = "bob" } } });
        On(Hud.BottomTips[6]);
        TestGame.Click(Hud.BottomTips[6]);
        Off(Hud.BottomTips[6]);
        Assert.NotNull(server.Last<c2s_get_team_join_reqs>());

        Hud.NeedShowMail();
        On(Hud.BottomTips[0]);
        // Clicking the mail tip hides it and opens the mail panel. A plain NeedShowMail then keeps
        // it off, while NeedShowMail(true) shows it again.
        TestGame.Click(Hud.BottomTips[0]);
        Off(Hud.BottomTips[0]);
        Open(GUIManager.MailPanel);
        Hud.NeedShowMail();
        Off(Hud.BottomTips[0]);
        Hud.NeedShowMail(true);
        On(Hud.BottomTips[0]);

        Hud.ShowBottomTip(8, true);
        TestGame.Click(Hud.BottomTips[8]);
        Open(GUIManager.MarryPanel);
        Hud.ShowBottomTip(7, true);
        TestGame.Click(Hud.BottomTips[7]);
        Open(GUIManager.PadShop);
        // Each tip's button hides its own tip.
        for (int i = 0; i < 9; i++)
        {
            Hud.ShowBottomTip(i, true);
            TestGame.Click(Hud.BottomTips[i]);
            Assert.DoesNotContain(Hud.BottomTips, t => t.activeSelf);
        }
    }

    [Fact]
    public void Boss_health_until_it_dies()
    {
        GameServer server = TestGame.Start(m => m.level = 45);
        // 123456 and 500000 are shown in whole ten-thousands, 12 and 50. The fill is 123456/500000
        // ≈ 0.2469. Boss 2001 is level 30, and for a level-45 player the drop warning shows.
        server.Push(new s2c_boss_hp { guid = 5, mid = 2001, name = "狼王", head = "", hp = 123456, max_hp = 500000 });
        On(Hud.BossHpContent);
        Assert.Equal(new[] { "BOSS1", "狼王", "12萬/50萬", "LV: 30", Lang("target", "boss_drop_waring") },
            new[] { Hud.BossHead.spriteName, Hud.BossName.text, Hud.BossHpNum.text, Hud.BossLevelLable.text, Hud.BossKillTipLable.text });
        Assert.Equal(0.2469f, Hud.BossHpSpite.fillAmount, 3);
        On(Hud.BossLevelGo, Hud.BossKillTipLable.gameObject);

        // A call for a different guid leaves the panel up; only guid 5 reaching hp 0 hides it.
        Hud.ShowBossHp(6, false, null, null, 0, 0);
        On(Hud.BossHpContent);
        server.Push(new s2c_boss_hp { guid = 5, mid = 2001, hp = 0, max_hp = 500000 });
        Off(Hud.BossHpContent, Hud.BossLevelGo);
    }

    [Fact]
    public void Another_boss_dying_leaves_the_shown_boss_as_it_is()
    {
        GameServer server = TestGame.Start(m => m.level = 45);
        server.Push(new s2c_boss_hp { guid = 5, mid = 2001, name = "狼王", head = "", hp = 123456, max_hp = 500000 });
        // The guid 6 death leaves guid 5's panel, name and level as they are.
        server.Push(new s2c_boss_hp { guid = 6, mid = 2002, hp = 0, max_hp = 1000 });
        On(Hud.BossHpContent, Hud.BossLevelGo, Hud.BossKillTipLable.gameObject);
        Assert.Equal(new[] { "狼王", "LV: 30" }, new[] { Hud.BossName.text, Hud.BossLevelLable.text });
    }

    [Fact]
    public void Other_player_head()
    {
        TestGame.Start();
        Off(Hud.otherPlayerHead);
        // The head sprite combines carr 2, sex 1 and camp 2, and camp 2 picks its own camp sprite.
        Hud.ShowOtherPlayerHead(true, new RemotePlayerInfo { carr = 2, sex = 1, camp = 2, name = "bob", hp = 50, max_hp = 80, level = 33 });
        On(Hud.otherPlayerHead);
        Assert.Equal(new[] { "head_2_1_2", "邪1", "bob", "50/80", "LV: 33" },
            new[] { Hud.otherPlayerHeadSp.spriteName, Hud.otherCamp.spriteName, Hud.otherPlayerName.text, Hud.otherPlayerHp.text, Hud.otherLvl.text });
        // Camp 0 falls back to head_1 and the neutral camp sprite.
        Hud.ShowOtherPlayerHead(true, new RemotePlayerInfo { carr = 2, sex = 1, camp = 0, name = "neutral" });
        Assert.Equal(new[] { "head_1", "中立" }, new[] { Hud.otherPlayerHeadSp.spriteName, Hud.otherCamp.spriteName });

        Hud.ShowOtherPlayerHead(false);
        // Showing without info reuses the last player shown.
        Hud.ShowOtherPlayerHead(true);
        On(Hud.otherPlayerHead);
        Assert.Equal("neutral", Hud.otherPlayerName.text);

        // Clicking the head opens the trade panel on its see tip, not the trade page.
        TestGame.Click(Hud, "otherPlayerHead/OnClickOtherHead");
        Open(GUIManager.TradPanel);
        On(GUIManager.TradPanel.seeTip);
        Off(GUIManager.TradPanel.tradePage);
    }

    [Fact]
    public void Open_rows_unlock_icons_and_fill_the_ad()
    {
        // At level 8 icon 1 stays locked, and the ad shows the next unlock, skills at level 10.
        GameServer server = TestGame.Start(m => m.level = 8);
        server.Push(new s2c_get_ract_res());
        Off(Hud.IconAllBtn[1]);
        On(Hud.AdBg);
        Assert.Equal("技能", Hud.AdSprite.spriteName);
        Assert.Equal(new[] { "10级", "学习技能", "10级开启", "学习新技能" },
            new[] { Hud.AdLevelLabel.text, Hud.AdContentLabel.text, Hud.AdTxtLabel.text, Hud.AdTxt1Label.text });

        TestGame.Self(m => m.level = 20);
        // Level 20 with mission 1002 unlocks icon 1 and FirstIcons[2]. The ad moves on to the next
        // row, which has an empty content label.
        server.Push(new s2c_mis_list { mis = { new msg_mis { id = 1002 } } });
        server.Push(new s2c_get_ract_res());
        On(Hud.IconAllBtn[1], Hud.FirstIcons[2]);
        Assert.Equal("打宝", Hud.AdSprite.spriteName);
        Assert.Equal(new[] { "打宝", "" }, new[] { Hud.AdLevelLabel.text, Hud.AdContentLabel.text });
        // Going back to mission 1001 hides FirstIcons[2] again, so that icon depends on mission
        // progress as well as level.
        server.Push(new s2c_mis_list { mis = { new msg_mis { id = 1001 } } });
        server.Push(new s2c_get_ract_res());
        Off(Hud.FirstIcons[2]);

        Hud.SetFirstChargeClosed();
        Off(Hud.FirstIcons[7]);
    }

    [Fact]
    public void The_sprint_and_welfare_rows_keep_their_level_and_day_rules()
    {
        GameServer server = TestGame.Start(m => m.level = 12);
        server.Push(new s2c_get_ract_res());
        // At level 12 the ad shows the row that opens at 15.
        Assert.Equal(new[] { "疾跑", "15级开启" }, new[] { Hud.AdSprite.spriteName, Hud.AdTxtLabel.text });
        // The server opened today: the welfare icon waits for day 2.
        Off(Hud.FirstIcons[1]);
    }

    [Fact]
    public void Head_click_and_top_icons()
    {
        GameServer server = TestGame.Start();
        // The head click swaps the info block for the PK row and level frame. After 3 s the icon
        // column sits at (520, -92).
        TestGame.Click(Hud.Sprite_HeadIcon.gameObject);
        Off(Hud.InfoAndIcon);
        On(Hud.Pk_StateObj, Hud.LevelFrame);
        Engine.Tick(3f);
        Assert.Equal(new Vector3(520, -92, 0), Hud.IconAll.transform.localPosition);
        On(Hud.btn_Openapp);
        TestGame.Click(Hud.Sprite_HeadIcon.gameObject);
        On(Hud.InfoAndIcon);
        Off(Hud.Pk_StateObj);

        TestGame.Self(m => m.level = 30);
        server.Push(new s2c_mis_list { mis = { new msg_mis { id = 1002 } } });
        // The server opened 3 days ago: the welfare icon is open.
        server.Push(new s2c_get_ract_res { firstracttm = NetSocket.Connection.cur_server_tm / 1000 - 3 * 86400 });
        // FirstIcons 0 to 11 open these panels in order. Icons 6 and 7 both open NewServerActive,
        // and the last one leaves its curType at 3.
        PadBase[] panels = { GUIManager.GetTreasure, GUIManager.PadGiftBad, GUIManager.ActivityHallPanel, GUIManager.pad_CopyMap,
            GUIManager.PlayerShopPanel, GUIManager.FestivalPanel, GUIManager.NewServerActive, GUIManager.NewServerActive, GUIManager.PadShop,
            GUIManager.LotteryPanel, GUIManager.SevenDays, GUIManager.CbActPanel };
        for (int i = 0; i < panels.Length; i++)
        {
            TestGame.Click(Hud.FirstIcons[i]);
            Open(panels[i]);
        }
        Assert.Equal(3, GUIManager.NewServerActive.curType);
        Assert.Equal(1, Pad_MainGUI.titleShow1);
        // Right after the earlier clicks, icon 12 leaves titleShow1 at 1. After icon 0 is clicked,
        // icon 12 sets it to 0.
        TestGame.Click(Hud.FirstIcons[12]);
        Assert.Equal(1, Pad_MainGUI.titleShow1);
        TestGame.Click(Hud.FirstIcons[0]);
        TestGame.Click(Hud.FirstIcons[12]);
        Assert.Equal(0, Pad_MainGUI.titleShow1);
    }

    [Fact]
    public void Side_icons_and_menu_buttons()
    {
        TestGame.Start(m => { m.level = 30; m.carr = 3; });
        Hud.CheckLevelOrMission();
        // Button 8 does not open the bag.
        TestGame.Click(Hud.IconAllBtn[8]);
        Assert.False(GUIManager.BagPanel.IsShow());
        // Null entries mark buttons this loop does not click.
        PadBase[] panels = { GUIManager.BagPanel, GUIManager.SkillPanel, GUIManager.PadCloak, GUIManager.ForgePanel, GUIManager.ComposePanel,
            GUIManager.WuxunPanel, GUIManager.padXunshou, GUIManager.MarryPanel, null, GUIManager.ClanPanel, GUIManager.MailPanel, GUIManager.PadRank,
            null, GUIManager.CloakConvertPanel, GUIManager.SystemPanel, GUIManager.TranferPad };
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i] != null)
            {
                TestGame.Click(Hud.IconAllBtn[i]);
                Open(panels[i]);
            }
        }
        GUIManager.BagPanel.ShowPad(false);
        // Level 120 with carrlvl 6 needs a fresh check before buttons 16 and 18 respond. Button 16
        // opens the bag, and button 18 hands a share link to the platform manager.
        TestGame.Self(m => { m.level = 120; m.carrlvl = 6; });
        Hud.CheckLevelOrMission();
        TestGame.Click(Hud.IconAllBtn[16]);
        Open(GUIManager.BagPanel);
        TestGame.Click(Hud.IconAllBtn[18]);
        Assert.Equal("http://example.com/share", PlatformSdkManager.Instance.LastSharedUrl);

        GUIManager.BagPanel.ShowPad(false);
        TestGame.Click(Hud.bag);
        Open(GUIManager.BagPanel);
        TestGame.Click(Hud, "OnClickVip");
        Open(GUIManager.PadShop);
        TestGame.Click(Hud, "OnClickFriend");
        Open(GUIManager.padSheild);
        TestGame.Click(Hud, "OnClickFriendPanel");
        Open(GUIManager.FriendPanel);
        Off(Hud.sevenPanel);
        TestGame.Click(Hud.btnSevenDays);
        On(Hud.sevenPanel);
    }

    [Fact]
    public void Layout_switches()
    {
        TestGame.Start();
        // Hiding the main UI hides the tracker, hide-list objects and icons, and shows the
        // needShowUI objects; ShowMainUI restores them.
        Hud.HideMainUI();
        Off(Hud._taskTrack, Hud.needHideUI[0], Hud.IconAll);
        On(Hud.needShowUI[0]);
        Hud.ShowMainUI();
        On(Hud._taskTrack, Hud.FirstIcon, Hud.needHideUI[0], Hud.IconAll);
        // The track-only layout shows the team tab, hides the icons and disables the quest
        // toggle's collider.
        Hud.ShowMainTrackUI();
        On(Hud.teamui);
        Off(Hud.FirstIcon, Hud.IconAll);
        Assert.False(Hud.tasktog.GetComponent<BoxCollider>().enabled);
        // Part 1 maps to HidePart[0].
        Hud.HideMainUIPart(1, true);
        Off(Hud.HidePart[0]);

        Hud.ChangeAlpha(false);
        // Alpha 0.01 instead of 0 keeps the panel nearly invisible but present.
        Assert.Equal(0.01f, Hud.GetComponent<UIPanel>().alpha);
        Hud.SetFsvJoyState(false);
        // The joystick is hidden by moving it to x -9999.
        Assert.Equal(-9999f, Hud.FsvJoy.transform.localPosition.x);
        Hud.Arrowbline(false);
        Off(Hud.Arrow1);
        Hud.IconShake(2);
        Assert.True(Hud.BagBg.enabled);

        On(Hud.lable3D);
        Off(Hud.lable2D);
        // Each click flips the static choose3D and swaps which label shows.
        TestGame.Click(Hud, "OnClickView3D");
        Assert.False(Pad_MainGUI.choose3D);
        On(Hud.lable2D);
        Off(Hud.lable3D);
        TestGame.Click(Hud, "OnClickView3D");
        Assert.True(Pad_MainGUI.choose3D);
        On(Hud.lable3D);

        Off(Hud.fbExpInfo);
        Hud.ShowFbExpInfo(true);
        On(Hud.fbExpInfo);
        TestGame.Click(Hud, "fbExpInfo/OnClickCloseExpInfo");
        Off(Hud.fbExpInfo);
    }

    [Fact]
    public void Mount_toggle()
    {
        TestGame.Start(m => m.level = 30);
        // At level 30 the ride button mounts and shows no pop tip; a second click dismounts.
        TestGame.Click(Hud, "OnClickRideUPorDown");
        Assert.Equal(eReadyState.Mount, PlayController.Instance.readyState);
        Off(UIToolTipManager.Instance.popTipLabel.gameObject);
        TestGame.Click(Hud, "OnClickRideUPorDown");
        Assert.NotEqual(eReadyState.Mount, PlayController.Instance.readyState);
        // At level 28 the click only shows the RiderOpen tip.
        TestGame.Self(m => m.level = 28);
        TestGame.Click(Hud, "OnClickRideUPorDown");
        Assert.Equal(Lang("newpanel", "RiderOpen"), PopTip);
    }

    [Fact]
    public void Debug_keys()
    {
        GameServer server = TestGame.Start();
        // With RightAlt held, N sends the ladder request with tp 4.
        Input.Press(KeyCode.RightAlt);
        Input.Press(KeyCode.N);
        Engine.Tick(Engine.FrameTime);
        Assert.Equal(4, server.Last<c2s_olarena_ladder>().tp);
        // The developer types the table and key into the inspector while the game runs.
        Hud.group = "chat";
        Hud.key = "text_me";
        // 0 logs the text found under group and key with an "Error: " prefix.
        Input.Press(KeyCode.Alpha0);
        Engine.Tick(Engine.FrameTime);
        Assert.Equal("Error: 我", Debug.Messages.Last());
        // R hides child 0 and the tooltip manager and shows child 5.
        Input.Press(KeyCode.R);
        Engine.Tick(Engine.FrameTime);
        Off(Hud.transform.GetChild(0).gameObject);
        On(Hud.transform.GetChild(5).gameObject);
        Off(UIToolTipManager.Instance.gameObject);
        Input.Release(KeyCode.RightAlt);
        // With LeftAlt, Q opens the cross-server hall.
        Input.Press(KeyCode.LeftAlt);
        Input.Press(KeyCode.Q);
        Engine.Tick(Engine.FrameTime);
        Open(GUIManager.crossServiceHall);
    }

    [Fact]
    public void Gather_without_action_ends_and_unknown_pk_colour_is_valid()
    {
        GameServer server = TestGame.Start();
        // A 1 s bar with no action still ends and hides after 1.2 s.
        Hud.SetCollectBar(1f, null);
        Engine.Tick(1.2f);
        Assert.False(Hud.isInCollect());
        Off(Hud.collectBar.gameObject);
        // Unknown pk_state 9 gives the clone a white colour code with no text.
        server.Push(new s2c_pk_state_res { pk_state = 9 });
        Assert.Equal("[FFFFFFFF]", Hud.pkstateclone.text);
    }

    [Fact]
    public void Boss_drop_warning_needs_a_drop_boss_far_below()
    {
        TestGame.Start(m => m.level = 45);
        // Boss 2002 is level 40, only 5 below 45, and gets no warning. Boss 2001 at level 30 is 9
        // below a level-39 player and gets none either.
        Hud.OnBossHpInfoChanged(2002, false);
        Assert.Equal("LV: 40", Hud.BossLevelLable.text);
        Off(Hud.BossKillTipLable.gameObject);
        TestGame.Self(m => m.level = 39);
        Hud.OnBossHpInfoChanged(2001, false);
        Off(Hud.BossKillTipLable.gameObject);
        // An unknown boss id hides the level row.
        Hud.OnBossHpInfoChanged(9999, false);
        Off(Hud.BossLevelGo);
    }
}
