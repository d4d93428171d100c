/*
 * Drives the quest panel (TaskPanel) and the rank panel (pad_Wuxun) through a scripted game server
 * and checks what their widgets show and which requests the client sends. Static helpers build
 * server messages and find UI parts, and each Fact starts a fresh game before it pushes messages,
 * clicks or ticks. Both panels are shared instances taken from GUIManager, so within one test
 * every call sees the state left by the calls before it. Order matters throughout: the quest list
 * is pushed before a panel opens, and daily state is pushed after the daily tab is shown so the
 * panel has data when a line is clicked. Rank tests set the player's fields with TestGame.Self,
 * and the open rank panel redraws from those changes.
 */
using System.Collections.Generic;
using System.Linq;
using Cross;
using NetSocket.Request;
using UnityEngine;
using Xunit;

/// <summary>
/// The first group of tests covers quest tabs, daily quests, goal text and rewards. From
/// Rank_tiers_come_from_the_class_skill_rows on, the tests cover the rank panel and its equipment
/// pages.
/// </summary>
public class QuestTests
{
    /// <summary>
    /// Returns the single TaskPanel held by GUIManager, so every helper and assert in a test works
    /// on the same object.
    /// </summary>
    static TaskPanel Panel()
    {
        return GUIManager.TaskPanel;
    }

    /// <summary>
    /// Builds a quest entry with exactly one goal. Quest 3001 gets goal 2001 and every other id
    /// gets goal 2002, and done becomes that goal's count. For example, Mis(3001, 1, 1) yields goal
    /// 2001 with count 1, which is the 1 in the "(1/3)" text checked later.
    /// </summary>
    static msg_mis Mis(uint id, uint rmistype = 0, uint done = 0)
    {
        return new msg_mis { id = id, rmistype = rmistype, goal = { new msg_mis_goal { id = id == 3001 ? 2001u : 2002u, cnt = done } } };
    }

    /// <summary>The game started, the player of camp 1 and his quests as the server sends them: main 1001, extra 2001 and 2002, dailies 3001 (role) and 3002 (Rj).</summary>
    static Server.GameServer StartWithQuests()
    {
        // The player is put in camp 1 before any quest arrives.
        Server.GameServer server = TestGame.Start(m => m.camp = 1);
        // All five quests arrive in one list. Only 3001 and 3002 carry an rmistype (1 and 2), and
        // only 3001 has a goal count above zero.
        server.Push(new s2c_mis_list { mis = { Mis(1001), Mis(2001), Mis(2002), Mis(3001, 1, 1), Mis(3002, 2) } });
        return server;
    }

    /// <summary>
    /// Builds one daily's state. tp fills both tp and rmis, and misid is 3000 + tp, so Rmis(1)
    /// describes quest 3001 and Rmis(2) describes quest 3002. The goal carries reward id randid (11
    /// unless given), quality 2 within the group 1..3, and a gold value of 30, which appears in the
    /// Rj refresh label.
    /// </summary>
    static s2c_rmis_info Rmis(uint tp, uint fincnt = 3, bool accepted = false, uint randid = 11)
    {
        return new s2c_rmis_info { tp = tp, rmis = tp, misid = 3000 + tp, fincnt = fincnt, accepted = accepted, appgoal = new msg_rmis_appgoal { id = randid, qual = 2, qual_grp = { 1, 2, 3 }, rgld = 30 } };
    }

    static template_mis_line[] Lines(TaskPanel panel)
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so only the
        // lines currently shown are counted.
        return panel.misParent.GetComponentsInChildren<template_mis_line>();
    }

    static UIToggle Tab(TaskPanel panel, string n)
    {
        // Includes inactive toggles and matches them by the name "btn_toggle_" + n. First throws
        // if no toggle has that name.
        return panel.toggleCont.GetComponentsInChildren<UIToggle>(true).First(t => t.name == "btn_toggle_" + n);
    }

    /// <summary>The role daily (3001) picked on the daily tab, with its state from the server.</summary>
    static TaskPanel RoleDaily(Server.GameServer server, s2c_rmis_info info)
    {
        TaskPanel panel = Panel();
        // Opens on type 3, the daily tab, so that the 3001 line exists before the click.
        panel.ShowPad(true, 3);
        // The daily info is pushed before the click so the picked line has rewards and counts to
        // show.
        server.Push(info);
        // Picks the line whose misData misid is 3001, the rmistype 1 daily.
        TestGame.Click(Lines(panel).First(l => l.misData["misid"]._uint == 3001).gameObject);
        return panel;
    }

    [Fact]
    public void Open_selects_the_tab_of_the_type()
    {
        StartWithQuests();
        TaskPanel panel = Panel();
        // Opening with type 2 turns on tab 2 and turns off tab 1.
        panel.ShowPad(true, 2);
        Assert.True(panel.gameObject.activeSelf);
        Assert.True(Tab(panel, "2").value);
        Assert.False(Tab(panel, "1").value);
        Assert.Equal("支线", panel.misParent.GetComponentInChildren<template_mis>().name.text);
        // Type 4 has no tab of its own and lands on tab 3, with the same group header as type 3.
        panel.ShowPad(true, 4);
        Assert.True(Tab(panel, "3").value);
        Assert.Equal("日常", panel.misParent.GetComponentInChildren<template_mis>().name.text);
    }

    [Fact]
    public void The_hud_quest_button_opens_the_main_tab_with_its_lines()
    {
        StartWithQuests();
        TaskPanel panel = Panel();
        // The HUD task button always opens tab 1. With the quests pushed by StartWithQuests, only
        // main quest 1001 becomes a line.
        GUIManager.MainGUIPanel.OnClickTask();
        Assert.True(Tab(panel, "1").value);
        Assert.Equal(new[] { "初入江湖" }, Lines(panel).Select(l => l.desc.text));
    }

    [Fact]
    public void Tabs_list_the_quests_of_their_group_and_reset_the_scroll()
    {
        StartWithQuests();
        TaskPanel panel = Panel();
        panel.ShowPad(true, 1);
        Assert.Equal("主线", panel.misParent.GetComponentInChildren<template_mis>().name.text);
        Assert.Equal(new[] { "初入江湖" }, Lines(panel).Select(l => l.desc.text));
        // The rmis block is hidden on the main tab and appears on the daily tab.
        Assert.False(panel.rmis.activeSelf);
        // The scroll is moved away first, so the 191 checked after the tab switch shows that
        // switching tabs resets it.
        panel.misParent.transform.localPosition = new Vector3(0, 50, 0);
        TestGame.Click(Tab(panel, "3").gameObject);
        Assert.Equal("日常", panel.misParent.GetComponentInChildren<template_mis>().name.text);
        Assert.Equal(new[] { "日常除害", "日常巡山" }, Lines(panel).Select(l => l.desc.text));
        Assert.True(panel.misNum.gameObject.activeSelf);
        Assert.True(panel.rmis.activeSelf);
        Assert.Equal(191f, panel.misParent.transform.localPosition.y);
        // The tab turning off alone rebuilds nothing.
        Tab(panel, "3").value = false;
        // Two lines are still there after the tab turns off, so a tab only rebuilds the list when
        // it turns on.
        Assert.Equal(2, Lines(panel).Length);
    }

    [Fact]
    public void A_group_makes_a_line_per_entry_of_its_type_and_picks_the_daily_kind_later()
    {
        Server.GameServer server = StartWithQuests();
        TaskPanel panel = Panel();
        // Four entries are given: two with type 4 and an rmistype, one with no type, and one with
        // no rmistype. The assert below shows that they make two lines.
        panel.SetTaskContent(new List<Variant> { APP.createGroup("type", 4, "rmistype", 1, "misid", 3001), APP.createGroup("type", 4, "rmistype", 2, "misid", 3002),
            APP.createGroup("rmistype", 1, "misid", 3001), APP.createGroup("type", 4, "misid", 3001) });
        panel.ShowPad(true, 3);
        Assert.Equal(2, Lines(panel).Length);
        // The second line belongs to the rmistype 2 entry, which is picked later.
        UIToggle rj = Lines(panel)[1].GetComponent<UIToggle>();
        Assert.False(rj.value);
        // The daily kind is not picked while the panel opens. It is picked only after 0.6 seconds
        // of ticks, when the second line turns on.
        Engine.Tick(0.6f);
        Assert.True(rj.value);
        // currType is 1 for the rmistype 2 daily, while the role daily (rmistype 1) gives 2 in the
        // next test.
        Assert.Equal(1, panel.currType);
        // Picking the daily asks the server for its state with rmis 2.
        Assert.Equal(2u, server.Last<c2s_get_rmis_info>().rmis);
        Assert.True(panel.right.activeSelf);
        // Leaving for the main tab empties the list, hides the right side and brings back the info
        // area.
        TestGame.Click(Tab(panel, "1").gameObject);
        Assert.Empty(Lines(panel));
        Assert.False(panel.right.activeSelf);
        Assert.True(panel.info.activeSelf);
    }

    [Fact]
    public void A_daily_kind_shows_its_rewards_stars_and_count()
    {
        Server.GameServer server = StartWithQuests();
        TaskPanel panel = RoleDaily(server, Rmis(1));
        // The role daily gives currType 2, and the mission store records 3001 as the current
        // daily.
        Assert.Equal(2, panel.currType);
        Assert.Equal(3001u, PlayerManager.Instance.mission._dailyMissionData["misid"]._uint);
        // Three rewards come from reward id 11 with fincnt 3: exp 290, gld 50 and one of item
        // 5002. The fourth reward row stays hidden.
        Assert.Equal(new[] { "exp", "gld", "5002" }, panel.awardItems.Take(3).Select(a => a.icon.spriteName));
        Assert.Equal(new[] { "290", "50", "1" }, panel.awardItems.Take(3).Select(a => a.num.text));
        Assert.False(panel.awardItems[3].gameObject.activeSelf);
        // With fincnt 3 the count shows 7, and with fincnt 10 below it shows 0.
        Assert.Equal("7", panel.misNum.text);
        // Quality 2 gives two sprites of the first kind followed by three of the second, five
        // stars in all.
        Assert.Equal(new[] { "星星1", "星星1", "星星1空", "星星1空", "星星1空" }, panel.starCont.GetComponentsInChildren<UISprite>().Select(s => s.spriteName));
        // An unknown reward id leaves the row as it was.
        server.Push(Rmis(1, 9, false, 99));
        Assert.Equal("7", panel.misNum.text);
        // Once the count reaches 0, the right side hides and the info area shows, as when leaving
        // the daily tab.
        server.Push(Rmis(1, 10));
        Assert.Equal("0", panel.misNum.text);
        Assert.False(panel.right.activeSelf);
        Assert.True(panel.info.activeSelf);
        // The Rj daily: its rewards without the quality's items.
        TestGame.Click(Lines(panel).First(l => l.misData["misid"]._uint == 3002).gameObject);
        // Rmis(2, 1) refers to quest 3002 with fincnt 1, which shows a count of 4.
        server.Push(Rmis(2, 1));
        Assert.Equal(1, panel.currType);
        Assert.Equal("4", panel.misNum.text);
        Assert.Equal(new[] { "exp" }, panel.awardItems.Where(a => a.gameObject.activeSelf).Select(a => a.icon.spriteName));
        // The Rj daily keeps only the exp reward, here 120, and every other reward row is hidden.
        Assert.Equal("120", panel.awardItems[0].num.text);
        // The lines are one group: the role line clicked again picks it again.
        TestGame.Click(Lines(panel).First(l => l.misData["misid"]._uint == 3001).gameObject);
        Assert.Equal(2, panel.currType);
    }

    [Fact]
    public void Daily_goal_text_and_go_button_follow_the_quest_state()
    {
        Server.GameServer server = StartWithQuests();
        TaskPanel panel = RoleDaily(server, Rmis(1));
        // The goal text links to AutoMis_3001, and (1/3) uses the count of 1 that Mis(3001, 1, 1)
        // gave goal 2001.
        Assert.Equal("[url=AutoMis_3001][c1472b]击杀山贼 (1/3)[-][/url]", panel.misDesc.text);
        // While the daily is not accepted, the go button offers to accept it and the refresh
        // button is shown.
        Assert.Equal("接受", panel.btn_go_label.text);
        Assert.True(panel.btn_reFresh.gameObject.activeSelf);
        Assert.Equal("刷新", panel.btn_reFresh.GetComponentInChildren<UILabel>().text);
        // Once the daily is accepted, the go label changes and refresh is hidden.
        server.Push(Rmis(1, 3, true));
        Assert.Equal("前往", panel.btn_go_label.text);
        Assert.False(panel.btn_reFresh.gameObject.activeSelf);
        // After each quest state change, a fresh daily info push follows before the assert. State
        // 1 gives the done-today text and the hand-in label.
        server.Push(new s2c_mis_state_res { miss = { new msg_mis_state { misid = 3001, state = 1 } } });
        server.Push(Rmis(1, 3, true));
        Assert.Equal("今日任务已完成", panel.misDesc.text);
        Assert.Equal("提交", panel.btn_go_label.text);
        // State 2 gives a different done text.
        server.Push(new s2c_mis_state_res { miss = { new msg_mis_state { misid = 3001, state = 2 } } });
        server.Push(Rmis(1, 3, true));
        Assert.Equal("今日已完成", panel.misDesc.text);
        // The Rj daily's refresh shows its gold cost.
        panel.onOpenRjRmis();
        server.Push(Rmis(2));
        Assert.Equal("(30金币刷新 )", panel.btn_reFresh.GetComponentInChildren<UILabel>().text);
        // All done hides the go button.
        s2c_rmis_info all = Rmis(2);
        all.complete_all = true;
        // complete_all hides the go button whatever the other fields say.
        server.Push(all);
        Assert.False(panel.btn_go.activeSelf);
    }

    [Fact]
    public void Refresh_star_asks_the_server_for_the_open_daily()
    {
        Server.GameServer server = StartWithQuests();
        // No daily open yet, nothing is asked.
        GUIManager.TaskPanel.OnClickRfreshStar();
        // OfType filters the request log, so an empty result means no refresh request was sent at
        // all.
        Assert.Empty(server.Requests.OfType<c2s_refresh_rmis_qual>());
        TaskPanel panel = RoleDaily(server, Rmis(1));
        // The role daily's refresh sends rmis 1 with cost_tp 1.
        TestGame.Click(panel.btn_reFresh.gameObject);
        Assert.Equal(new uint[] { 1, 1 }, new[] { server.Last<c2s_refresh_rmis_qual>().rmis, server.Last<c2s_refresh_rmis_qual>().cost_tp });
        panel.onOpenRjRmis();
        server.Push(Rmis(2));
        // The player gets 100 gold before the Rj refresh, which costs 30 gold here. That refresh
        // sends rmis 2 with cost_tp 2.
        TestGame.Self(m => m.gold = 100);
        TestGame.Click(panel.btn_reFresh.gameObject);
        Assert.Equal(new uint[] { 2, 2 }, new[] { server.Last<c2s_refresh_rmis_qual>().rmis, server.Last<c2s_refresh_rmis_qual>().cost_tp });
    }

    [Fact]
    public void Go_accepts_goes_or_hands_in_the_daily()
    {
        Server.GameServer server = StartWithQuests();
        TaskPanel panel = RoleDaily(server, Rmis(1));
        // Not yet accepted, so go sends an accept request for rmis 1.
        TestGame.Click(panel.btn_go);
        Assert.Equal(1u, server.Last<c2s_accept_rmis>().rmis);
        server.Push(new s2c_mis_state_res { miss = { new msg_mis_state { misid = 3001, state = 1 } } });
        // State 1 with accepted set makes go hand in the quest, so a commit request for misid 3001
        // is sent.
        server.Push(Rmis(1, 3, true));
        TestGame.Click(panel.btn_go);
        Assert.Equal(3001u, server.Last<c2s_comit_mis>().misid);
        // State 0 with accepted set makes go move the player instead. The player is given vip 1
        // before that click.
        server.Push(new s2c_mis_state_res { miss = { new msg_mis_state { misid = 3001, state = 0 } } });
        server.Push(Rmis(1, 3, true));
        TestGame.Self(m => m.vip = 1);
        TestGame.Click(panel.btn_go);
        c2s_goto_map go = server.Last<c2s_goto_map>();
        // The move request carries x 10, y 20 and the quest id 3001. The panel then closes and tab
        // 1 is selected again.
        Assert.Equal(new uint[] { 10, 20, 3001 }, new[] { go.x, go.y, go.misid });
        Assert.False(panel.gameObject.activeSelf);
        Assert.True(Tab(panel, "1").value);
    }

    [Fact]
    public void Go_on_a_quest_tab_runs_the_picked_quest()
    {
        StartWithQuests();
        TaskPanel panel = Panel();
        panel.ShowPad(true, 2);
        // Clicking a line on tab 2 sets misId to that line's quest.
        TestGame.Click(Lines(panel).First(l => l.misData["misid"]._uint == 2001).gameObject);
        Assert.Equal(2001u, panel.misId);
        // A goal text without an openui link runs the quest by its id.
        TestGame.Click(panel.btn_go);
        // The AI manager's current quest becomes 2001, and going also closes the panel.
        Assert.Equal(2001u, PlayController.Instance.components.aiMgr.GetCurAIDoMisId());
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void Picking_a_quest_shows_its_goal_and_rewards()
    {
        Server.GameServer server = StartWithQuests();
        TaskPanel panel = Panel();
        panel.ShowPad(true, 2);
        TestGame.Click(Lines(panel).First(l => l.misData["misid"]._uint == 2001).gameObject);
        // Quest 2001 is not done, so its goal text links to it and shows a count of 0. Its only
        // reward is exp.
        Assert.Equal("[url=AutoMis_2001][c1472b]击杀野狼 (0/10)[-][/url]", panel.misDesc.text);
        Assert.Equal(new[] { "exp" }, panel.awardItems.Where(a => a.gameObject.activeSelf).Select(a => a.icon.spriteName));
        // Done with an NPC to see: the link to it; item 9999 is not shown in the panel.
        server.Push(new s2c_mis_state_res { miss = { new msg_mis_state { misid = 2002, state = 1 } } });
        // Quest 2002, in state 1, shows the hand-in text with an NPC link and a fly link built
        // from 1001 and 2002.
        TestGame.Click(Lines(panel).First(l => l.misData["misid"]._uint == 2002).gameObject);
        Assert.Equal("交付： [u][5bff2f][url=AutoMis_2002]李老汉[/url][-][/u] [url=fly_1001_2002][u]传送[/u][/url]", panel.misDesc.text);
        Assert.Equal(new[] { "exp", "5001" }, panel.awardItems.Where(a => a.gameObject.activeSelf).Select(a => a.icon.spriteName));
        // The second reward row shows item 5001 with count 2.
        Assert.Equal("2", panel.awardItems[1].num.text);
        // A quest without award data shows its text only.
        panel.SetAwardData(2003);
        Assert.Equal("[url=AutoMis_2003][c1472b]击杀山贼 (0/1)[-][/url]", panel.misDesc.text);
        Assert.Equal(2, panel.awardItems.Count(a => a.gameObject.activeSelf));
    }

    [Fact]
    public void A_quest_without_config_shows_no_goal()
    {
        Server.GameServer server = TestGame.Start(m => m.camp = 1);
        // This quest has no rmistype and no goals.
        server.Push(new s2c_mis_list { mis = { new msg_mis { id = 2999 } } });
        TaskPanel panel = Panel();
        panel.ShowPad(true, 2);
        TestGame.Click(Lines(panel).First(l => l.misData["misid"]._uint == 2999).gameObject);
        // misId is set even when the quest has no config, and the goal text is left empty.
        Assert.Equal(2999u, panel.misId);
        Assert.Equal(string.Empty, panel.misDesc.text);
    }

    [Fact]
    public void A_talk_goal_names_the_npc_to_see()
    {
        Server.GameServer server = TestGame.Start(m => m.camp = 1);
        // Only quest 1002 is in the list, so the main tab holds just that line.
        server.Push(new s2c_mis_list { mis = { new msg_mis { id = 1002 } } });
        TaskPanel panel = Panel();
        panel.ShowPad(true, 1);
        TestGame.Click(Lines(panel).First(l => l.misData["misid"]._uint == 1002).gameObject);
        Assert.Equal("[url=AutoMis_1002][c1472b]拜访李老汉 (0/1)[-][/url]", panel.misDesc.text);
    }

    [Fact]
    public void A_second_done_quest_replaces_the_first_link()
    {
        Server.GameServer server = StartWithQuests();
        // Two state changes arrive in one push: 1001 is in state 1 and 1002 is in state 2.
        server.Push(new s2c_mis_state_res { miss = { new msg_mis_state { misid = 1001, state = 1 }, new msg_mis_state { misid = 1002, state = 2 } } });
        TaskPanel panel = Panel();
        panel.ShowPad(true, 1);
        // Each SetAwardData call rewrites misDesc as a whole. State 1 and state 2 give different
        // link texts, both in the same underlined link form.
        panel.SetAwardData(1001);
        Assert.Equal("[u][5bff2f][url=AutoMis_1001]完成任务[/url][-][/u]", panel.misDesc.text);
        panel.SetAwardData(1002);
        Assert.Equal("[u][5bff2f][url=AutoMis_1002]已完成[/url][-][/u]", panel.misDesc.text);
    }

    [Fact]
    public void Close_goes_back_to_the_first_tab_and_hides()
    {
        StartWithQuests();
        TaskPanel panel = Panel();
        panel.ShowPad(true, 2);
        panel.SetAwardData(2001);
        // Invokes the panel's close handler by name. Closing reselects tab 1 and hides the panel.
        TestGame.Click(panel, "OnClickClose");
        Assert.True(Tab(panel, "1").value);
        Assert.False(panel.gameObject.activeSelf);
        // ClearAward hides every award row, including the ones turned on by SetAwardData(2001).
        panel.ClearAward();
        Assert.DoesNotContain(panel.awardItems, a => a.gameObject.activeSelf);
    }

    /// <summary>The rank panel, for a player of class 3, camp 1 unless given.</summary>
    static pad_Wuxun Wuxun(uint noblv, uint level, uint nobpt, int carr = 3, uint camp = 1)
    {
        // Sets class, camp, a fixed name, rank (noblv), level and rank points (nobpt) on the
        // player, then returns the shared rank panel without opening it.
        TestGame.Self(m => { m.carr = carr; m.camp = camp; m.name = "阿武"; m.noblv = noblv; m.level = level; m.nobpt = nobpt; });
        return GUIManager.WuxunPanel;
    }

    static UIToggle WuxunTog(pad_Wuxun panel, string name)
    {
        // Searches inactive toggles as well and matches them by exact name. First throws if no
        // toggle has that name.
        return panel.GetComponentsInChildren<UIToggle>(true).First(t => t.name == name);
    }

    static string[] Row(pad_Wuxun panel, int i)
    {
        // A stat row's first three children are labels: stat name, current value and the gain at
        // the next rank.
        Transform row = panel.AttList.transform.GetChild(i);
        return Enumerable.Range(0, 3).Select(c => row.GetChild(c).GetComponent<UILabel>().text).ToArray();
    }

    [Fact]
    public void Rank_tiers_come_from_the_class_skill_rows()
    {
        TestGame.Start();
        pad_Wuxun panel = Wuxun(7, 50, 0);
        panel.ShowPad(true);
        // For class 3 at rank 7, the current tier icon is tt_5 and the model is model_906.
        Assert.Equal("tt_5", panel.GetCurTaitanIcon());
        Assert.Equal("model_906", panel.modelParent.transform.GetChild(0).name);
        TestGame.Self(m => m.noblv = 40);
        // At rank 40 the current tier icon is empty.
        Assert.Equal(string.Empty, panel.GetCurTaitanIcon());
    }

    [Fact]
    public void Opening_from_the_hud_shows_the_rank_stats_name_power_model_and_skills()
    {
        TestGame.Start();
        pad_Wuxun panel = Wuxun(1, 95, 0);
        // HUD icon 5 opens the rank panel.
        TestGame.Click(GUIManager.MainGUIPanel.IconAllBtn[5]);
        Assert.True(panel.gameObject.activeSelf);
        // At rank 1, life is 100 and the next rank adds 100. Attack is 10~10 with the same gain.
        Assert.Equal(new[] { "生命", "100", "[00ff00]（下级↑：100)" }, Row(panel, 0));
        Assert.Equal(new[] { "攻击", "10~10", "[00ff00]（下级↑：10~10)" }, Row(panel, 1));
        Assert.Equal("阿武", panel.labRoleName.text);
        Assert.Equal("[ffffff]校尉", panel.lvlname.text);
        Assert.Equal("[z2][z0]", panel.Zdl.text);
        Assert.Equal("model_900", panel.modelParent.transform.GetChild(0).name);
        Assert.Equal("tt_0", panel.SkillPage.GetComponent<TaitanSkillPage>().skillIcons[0].spriteName);
        // The equipment button is shown at level 95.
        Assert.True(panel.EqpBtn.activeSelf);
        // No rank yet, no rank name; then, hidden, nothing is redrawn.
        TestGame.Self(m => m.noblv = 0);
        Assert.Equal("无武勋", panel.lvlname.text);
        panel.ShowPad(false);
        TestGame.Self(m => m.noblv = 1);
        // While hidden, the panel ignores player changes, so the old name stays until it is drawn
        // again.
        Assert.Equal("无武勋", panel.lvlname.text);
    }

    [Fact]
    public void A_class_1_player_at_rank_7_sees_the_rank_name_in_its_colour_the_model_and_skills()
    {
        TestGame.Start();
        // Class 1 in camp 2 at rank 7 gets the green-coded rank name, model_106 and tier icon
        // tt_5.
        pad_Wuxun panel = Wuxun(7, 95, 0, 1, 2);
        TestGame.Click(GUIManager.MainGUIPanel.IconAllBtn[5]);
        Assert.Equal("[00ff00]先锋", panel.lvlname.text);
        Assert.Equal("model_106", panel.modelParent.transform.GetChild(0).name);
        Assert.Equal("tt_5", panel.SkillPage.GetComponent<TaitanSkillPage>().skillIcons[0].spriteName);
    }

    [Fact]
    public void Enhanced_equipment_put_on_again_shows_its_extra_stat_row()
    {
        Server.GameServer server = TestGame.Start();
        // Wear gives item 3119 the id 10, which the removal and addition below refer to.
        Wear(server, 3119);
        pad_Wuxun panel = Wuxun(1, 95, 0);
        panel.ShowPad(true);
        // The eighth stat row belongs to the worn item 3119.
        GameObject extra = panel.AttList.transform.GetChild(7).gameObject;
        Assert.True(extra.activeSelf);
        server.Push(new s2c_change_eqp_res { res = 1, rmv = { new EquipInfo { id = 10, tpid = 3119 } } });
        // Taking off id 10 hides that row at once.
        Assert.False(extra.activeSelf);
        server.Push(new s2c_change_eqp_res { res = 1, add = new EquipInfo { id = 10, tpid = 3119 } });
        panel.ShowPad(false);
        panel.ShowPad(true);
        // After id 10 is put on again, the row shows only once the panel has been closed and
        // reopened.
        Assert.True(extra.activeSelf);
    }

    [Fact]
    public void Conditions_colour_the_needs_and_the_button_raises_the_rank()
    {
        Server.GameServer server = TestGame.Start();
        pad_Wuxun panel = Wuxun(1, 35, 250);
        panel.ShowPad(true);
        // Level 35 of 40 and points 250 of 300 both get the FF0000 colour prefix. The gray button
        // replaces the upgrade button.
        Assert.Equal(new[] { "[FF0000]35/40", "[FF0000]250/300" }, new[] { panel.NeedLvl.text, panel.NeedNob.text });
        Assert.False(panel.btn_UpGrade.activeSelf);
        Assert.True(panel.btn_UpGradeGr.activeSelf);
        // Too few points, nothing is asked.
        panel.OnClick_btn();
        Assert.DoesNotContain(server.Requests.OfType<c2s_ply_msg>(), m => m.tp == 10);
        // With level 45 and 300 points both needs turn to the 00ff00 prefix, and the live button
        // returns.
        TestGame.Self(m => { m.level = 45; m.nobpt = 300; });
        Assert.Equal(new[] { "[00ff00]45/40", "[00ff00]300/300" }, new[] { panel.NeedLvl.text, panel.NeedNob.text });
        Assert.True(panel.btn_UpGrade.activeSelf);
        TestGame.Click(panel.btn_UpGrade);
        // A single click sends exactly one tp 10 player message.
        Assert.Single(server.Requests.OfType<c2s_ply_msg>(), m => m.tp == 10);
        // Stars fill by rank: one at rank 1, two at rank 7 and all at rank 10.
        Assert.Equal(new[] { "星星1", "星星1空" }, new[] { panel.StarList[0].spriteName, panel.StarList[1].spriteName });
        TestGame.Self(m => m.noblv = 7);
        Assert.Equal(2, panel.StarList.Count(st => st.spriteName == "星星1"));
        TestGame.Self(m => m.noblv = 10);
        Assert.All(panel.StarList, st => Assert.Equal("星星1", st.spriteName));
        // The last rank.
        TestGame.Self(m => m.noblv = 40);
        // Rank 40 shows a max-level text in place of the level need. The point need stays at 300,
        // and only the gray button shows.
        Assert.Equal(new[] { "已满级", "300" }, new[] { panel.NeedLvl.text, panel.NeedNob.text });
        Assert.True(panel.btn_UpGradeGr.activeSelf);
    }

    [Fact]
    public void Page_tabs_switch_pages_skills_and_tier_preview()
    {
        TestGame.Start();
        pad_Wuxun panel = Wuxun(1, 95, 0);
        panel.ShowPad(true);
        Engine.Tick(Engine.FrameTime);
        TestGame.Click(WuxunTog(panel, "SkillBtn").gameObject);
        Assert.True(panel.SkillPage.activeSelf);
        Assert.False(panel.UpGradePage.activeSelf);
        TestGame.Click(WuxunTog(panel, "PreviewBtn").gameObject);
        Assert.True(panel.PreviewPage.activeSelf);
        Assert.False(panel.lvlname.gameObject.activeSelf);
        PreviewItem[] tiers = panel.PreviewList.GetComponentsInChildren<PreviewItem>(true);
        // Preview tier icons step by 5: tt_0, tt_5 and tt_10. The second tier's label is 2, and
        // the eighth tier's icon is tt_35.
        Assert.Equal(new[] { "tt_0", "tt_5", "tt_10" }, tiers.Take(3).Select(t => t.icon.spriteName));
        Assert.Equal("2", tiers[1].tierLab.text);
        Assert.Equal("tt_35", tiers[7].icon.spriteName);
        // Previewing tier 8 and then going to the upgrade page puts the player's own rank 1 model,
        // model_900, back after a frame and shows the rank name again.
        TestGame.Click(tiers[7].gameObject);
        TestGame.Click(panel, "OnClickGoToUpGrade");
        Engine.Tick(Engine.FrameTime);
        Assert.Equal("model_900", panel.modelParent.transform.GetChild(0).name);
        Assert.True(panel.UpGradePage.activeSelf);
        Assert.True(panel.lvlname.gameObject.activeSelf);
        TestGame.Click(WuxunTog(panel, "Btneqp").gameObject);
        // The equipment toggle swaps the Taitan page for the TaitanEqp page.
        Assert.True(panel.TaitanEqp.activeSelf);
        Assert.False(panel.Taitan.activeSelf);
        // A toggle turning off alone changes nothing.
        WuxunTog(panel, "Btneqp").value = false;
        // Only a toggle turning on switches pages, so turning it off alone leaves TaitanEqp shown.
        Assert.True(panel.TaitanEqp.activeSelf);
    }

    [Fact]
    public void The_skill_page_holds_the_rank_and_follows_the_servers_values()
    {
        TestGame.Start();
        pad_Wuxun panel = Wuxun(5, 95, 0);
        panel.ShowPad(true);
        UISprite[] icons = panel.SkillPage.GetComponent<TaitanSkillPage>().skillIcons;
        // At rank 5 the skill icons run from tt_0 at index 0 to tt_4 at index 4.
        Assert.Equal(new[] { "tt_0", "tt_4" }, new[] { icons[0].spriteName, icons[4].spriteName });
        TestGame.Self(m => m.noblv = 40);
        // At rank 40 they run from tt_35 to tt_39, and the fifth icon is shown.
        Assert.Equal(new[] { "tt_35", "tt_39" }, new[] { icons[0].spriteName, icons[4].spriteName });
        Assert.True(icons[4].gameObject.activeSelf);
    }

    [Fact]
    public void Side_buttons_help_shop_and_close()
    {
        TestGame.Start();
        pad_Wuxun panel = Wuxun(1, 50, 0);
        panel.ShowPad(true);
        TestGame.Click(panel, "OnClickBtnRemark");
        // The help tip opens with the rank help text.
        Assert.Equal("武勋说明", UIToolTipManager.Instance.helpTip.text.text);
        Assert.True(UIToolTipManager.Instance.helpTip.gameObject.activeSelf);
        TestGame.Click(panel, "OnBuyItem");
        Assert.True(UIToolTipManager.Instance.shopSecondPad.gameObject.activeSelf);
        // The shop opens on item 3001 with a count of 1.
        Assert.Equal(new[] { "3001", "1" }, new[] { UIToolTipManager.Instance.shopSecondPad.item.icon.spriteName, UIToolTipManager.Instance.shopSecondPad.countLabel.text });
        TestGame.Click(panel, "OnClickClose");
        Assert.False(panel.gameObject.activeSelf);
    }

    static void Wear(Server.GameServer server, params uint[] tpids)
    {
        // Each worn item gets id 10 + its index, so Wear(server, 3016, 3018, 3018) gives ids 10,
        // 11 and 12. The items arrive in one player detail push.
        msg_player_detail worn = new msg_player_detail();
        for (int i = 0; i < tpids.Length; i++)
        {
            worn.equip.Add(new EquipInfo { id = 10 + (uint)i, tpid = tpids[i], cnt = 1 });
        }
        server.Push(new s2c_player_detail_info { pinfo = worn });
    }

    [Fact]
    public void The_equipment_bag_shows_rank_items_with_arrows_in_open_slots()
    {
        Server.GameServer server = TestGame.Start();
        Wear(server, 3017);
        // The bag has maxi 4 open slots and three items: id 1 (3016), id 2 (3117, count 3) and id
        // 3 (3002).
        server.Push(new s2c_get_items_res { info = new msg_pkg_info { maxi = 4, eqp = { new EquipInfo { id = 1, tpid = 3016, cnt = 1 }, new EquipInfo { id = 2, tpid = 3117, cnt = 3 }, new EquipInfo { id = 3, tpid = 3002, cnt = 1 } } } });
        pad_Wuxun panel = Wuxun(1, 95, 0);
        panel.ShowPad(true);
        TestGame.Click(WuxunTog(panel, "Btneqp").gameObject);
        GuiBagItem[] slots = panel.gbisBagItem;
        // The item of position 1 is not shown.
        Assert.Equal(new[] { "3016", "3117", "" }, slots.Take(3).Select(g => g.icon.spriteName));
        // Against the worn 3017, item 3016 gets the up arrow and 3117 the down arrow.
        Assert.Equal(new[] { "向上箭头", "向下箭头" }, slots.Take(2).Select(g => g.upSprite.spriteName));
        Assert.True(slots[1].upSprite.gameObject.activeSelf);
        // Of six slots, the first four are open (maxi 4) and the last two show locks.
        Assert.Equal(new[] { false, false, false, false, true, true }, slots.Select(g => g.lockSprite.gameObject.activeSelf));
        TestGame.Click(slots[0].gameObject);
        Assert.True(UIToolTipManager.Instance.itemTip.gameObject.activeSelf);
        // Clearing slot 2's arrow and count lets the next two calls prove that they restore them:
        // CheckBagItemScore sets the arrow again and UpdateBagItems(2) sets the count 3 again.
        slots[1].upSprite.spriteName = string.Empty;
        slots[1].num.text = string.Empty;
        panel.CheckBagItemScore();
        panel.UpdateBagItems(2);
        Assert.Equal(new[] { "向下箭头", "3" }, new[] { slots[1].upSprite.spriteName, slots[1].num.text });
        // Removing item id 1 empties the first slot.
        panel.RemoveBagItem(1);
        Assert.Null(slots[0].bagItem);
    }

    [Fact]
    public void An_open_empty_slot_of_the_equipment_bag_shows_no_tip()
    {
        Server.GameServer server = TestGame.Start();
        // maxi 4 with no items gives open slots that are all empty.
        server.Push(new s2c_get_items_res { info = new msg_pkg_info { maxi = 4 } });
        pad_Wuxun panel = Wuxun(1, 95, 0);
        panel.ShowPad(true);
        TestGame.Click(WuxunTog(panel, "Btneqp").gameObject);
        TestGame.Click(panel.gbisBagItem[0].gameObject);
        // Clicking an empty open slot does not open the item tip.
        Assert.False(UIToolTipManager.Instance.itemTip.gameObject.activeSelf);
    }

    [Fact]
    public void Worn_rank_equipment_fills_its_slots_from_level_90()
    {
        Server.GameServer server = TestGame.Start();
        Wear(server, 3016, 3018, 3018);
        // Level 89 is one below the level at which the worn slots appear.
        pad_Wuxun panel = Wuxun(1, 89, 0);
        panel.ShowPad(true);
        // Below level 90 there are no slots.
        Assert.Empty(panel.EqpLisLeft.GetComponentsInChildren<GuiBagItem>());
        TestGame.Self(m => m.level = 90);
        GuiBagItem[] left = panel.EqpLisLeft.GetComponentsInChildren<GuiBagItem>();
        GuiBagItem[] right = panel.EqpListRight.GetComponentsInChildren<GuiBagItem>();
        // The left column puts 3016 in the first slot and both 3018 items in the third and fourth
        // slots. The second and fifth slots stay empty.
        Assert.Equal(new[] { "3016", "", "3018", "3018", "" }, left.Select(g => g.icon.spriteName));
        Assert.Equal(new[] { "武器", "衣服", "护手", "护手", "鞋子" }, left.Select(g => g.background.spriteName));
        Assert.Equal(new[] { "项链", "耳环", "耳环", "戒指", "戒指" }, right.Select(g => g.background.spriteName));
        // The third stat row shows 30 for that stat with these items worn.
        Assert.Equal(new[] { "防御", "30" }, Row(panel, 2).Take(2));
        // Id 12 is the second 3018, so only the fourth left slot empties.
        server.Push(new s2c_change_eqp_res { res = 1, rmv = { new EquipInfo { id = 12, tpid = 3018 } } });
        Assert.Equal(new[] { "3016", "", "3018", "", "" }, left.Select(g => g.icon.spriteName));
    }

    [Fact]
    public void Red_dot_when_the_next_rank_is_within_reach()
    {
        TestGame.Start();
        pad_Wuxun panel = Wuxun(1, 45, 300);
        // Rank 1 with level 45 and 300 points meets both needs of 40 and 300, so the red dot
        // shows.
        Assert.True(panel.CheckRedPoint());
        // The level too low.
        TestGame.Self(m => m.level = 35);
        // At level 35 the level need of 40 is no longer met, so the red dot is gone.
        Assert.False(panel.CheckRedPoint());
    }

    [Fact]
    public void Ranks_run_to_40_and_the_one_before_the_last_shows_its_next_gains()
    {
        TestGame.Start();
        // At rank 12 with level 95 and 2500 points, the HUD self red point at index 3 turns on.
        pad_Wuxun panel = Wuxun(12, 95, 2500);
        GUIManager.MainGUIPanel.CheckSelfRedPoint();
        Assert.True(GUIManager.MainGUIPanel.SelfRedPoint[3].activeSelf);
        TestGame.Self(m => m.noblv = 39);
        panel.ShowPad(true);
        // At rank 39 the next-gain text still shows the next rank's +100 life.
        Assert.Equal("[00ff00]（下级↑：100)", Row(panel, 0)[2]);
    }

    [Fact]
    public void Background_model_drag_draw_order_and_close_reset()
    {
        TestGame.Start();
        pad_Wuxun panel = Wuxun(1, 95, 0);
        panel.ShowPad(true);
        // The panel's background texture is uibg1.
        Assert.Equal("uibg1", panel.MainBg.mainTexture.name);
        Transform model = panel.modelParent.transform.GetChild(0);
        // A drag of 10 along x turns the model to -5 on y, checked to one decimal place.
        UICamera.Notify(panel.modelParent.gameObject, "OnDrag", new Vector2(10f, 0f));
        Assert.Equal(-5f, model.localEulerAngles.y, 1);
        MeshRenderer mesh = model.GetComponent<MeshRenderer>();
        Engine.Tick(Engine.FrameTime);
        // After a frame, the model's material takes the render queue of the draw call that belongs
        // to the Pad_wuxun panel.
        Assert.Equal(UIDrawCall.activeList.ToList().First(d => d.panel.name == "Pad_wuxun").finalRenderQueue, mesh.material.renderQueue);
        // With the model hidden its order is left as it is.
        mesh.material.renderQueue = 2000;
        panel.modelParent.gameObject.SetActive(false);
        Engine.Tick(Engine.FrameTime);
        // A hidden model keeps the queue it was set to.
        Assert.Equal(2000, mesh.material.renderQueue);
        TestGame.Click(WuxunTog(panel, "Btneqp").gameObject);
        // Closing the panel puts it back on the Taitan page even though TaitanEqp was open.
        TestGame.Click(panel, "OnClickClose");
        Assert.True(panel.Taitan.activeSelf);
        Assert.False(panel.TaitanEqp.activeSelf);
    }
}
