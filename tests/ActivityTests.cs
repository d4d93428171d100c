/*
 * Drives the activity hall end to end through a test game. Each test starts a game, opens the hall
 * from the HUD or calls ActivityData directly, pushes server replies through the GameServer and
 * then reads labels, sprites and the requests the client sent. OpenHall sets the player's camp,
 * level and cid, sends the world level, clicks the HUD icon and picks a tab. OpenArena adds a
 * ladder of twenty challengers on the arena tab. Replies take effect as soon as they are pushed,
 * so the asserts right after a Push see the updated panel, while timed work only runs under
 * Engine.Tick.
 */
using System.Collections.Generic;
using System.Linq;
using Cross;
using NetSocket.Request;
using UnityEngine;
using Xunit;

public class ActivityTests
{
    /// <summary>
    /// Reads a text from the game's language table, so these asserts follow whatever the table
    /// holds instead of a copied string.
    /// </summary>
    static string Lang(string table, string key)
    {
        return SystemManager.database.GetLanguagePark(table, key);
    }

    /// <summary>Clicks the HUD's activity icon, which opens at level 20 with quest 1002 (data/system.xml): the server's
    /// quest list and an activity reply (with no times) have the HUD check it.</summary>
    static void ClickHallIcon()
    {
        Server.GameServer server = NetworkManager.ClientHandle.Server;
        server.Push(new s2c_mis_list { mis = { new msg_mis { id = 1002 } } });
        server.Push(new s2c_get_ract_res { firstracttm = -9999999, combracttm = -9999999 });
        TestGame.Click(GUIManager.MainGUIPanel.FirstIcons[2]);
    }

    /// <summary>Opens the hall from the HUD's activity icon (on today's list), then a tab (1-5) by its toggle.</summary>
    static ActivityHall OpenHall(int tab, uint camp = 1, uint worldlvl = 2)
    {
        // Level 40 gets past the level check that level 20 fails in the entry test. Cid 5 makes
        // the player the holder that later replies name, as in the clan office award test.
        TestGame.Self(m => { m.camp = camp; m.level = 40; m.cid = 5; });
        NetworkManager.ClientHandle.Server.Push(new s2c_worldlvl_res { worldlvl = worldlvl });
        ClickHallIcon();
        // One frame lets the hall be built and shown before any of its toggles is clicked.
        Engine.Tick(Engine.FrameTime);
        ActivityHall hall = GUIManager.ActivityHallPanel;
        // Tab 1 is the list the hall opens on, so only other tabs need their toggle clicked.
        // AllToggle is zero-based, hence tab - 1.
        if (tab != 1)
        {
            TestGame.Click(hall.AllToggle[tab - 1].gameObject);
        }
        // Advancing 4.1 seconds of engine time runs the hall's timed work after opening, which the
        // callers' asserts expect to have happened.
        Engine.Tick(4.1f);
        return hall;
    }

    static ActivityPrefab Button(ActivityHall hall, int i)
    {
        // Each button is the first child of a row under OnlineList, so i follows the hall's sort
        // order, not the activity id.
        return hall.OnlineList.GetChild(i).GetChild(0).GetComponent<ActivityPrefab>();
    }

    static string PopTip()
    {
        // The label of the last pop tip, which tests read to see why an action was refused.
        return UIToolTipManager.Instance.popTipLabel.text;
    }

    static s2c_olarena_ladder Own(int count, uint? rank, int cd = 0, bool cdLock = false)
    {
        // An own-info ladder reply with one bought attempt and an unfetched award. A null rank
        // leaves self null, which the hall shows as having no rank.
        return new s2c_olarena_ladder { tp = (int)E_ListOption.E_OwnInfo, cawdcnt = count, buycnt = 1, cd = cd, cd_lock = cdLock, awdfetched = false, self = rank == null ? null : new msg_olarena_self { rank = rank.Value } };
    }

    [Fact]
    public void The_hall_opens_on_today_list_running_first_and_the_first_selected()
    {
        // Level 20 together with quest 1002 is enough to open the HUD icon, so this test opens the
        // hall without OpenHall.
        Server.GameServer server = TestGame.Start(m => { m.camp = 1; m.level = 20; });
        server.Push(new s2c_worldlvl_res { worldlvl = 2 });
        ClickHallIcon();
        Engine.Tick(4.1f);
        ActivityHall hall = GUIManager.ActivityHallPanel;
        Assert.True(hall.gameObject.activeSelf);
        Assert.True(hall._Online.activeSelf);
        Assert.False(hall._Pvp.activeSelf);
        Assert.True(hall.AllToggle[0].value);
        Assert.False(hall.AllToggle[4].value);
        Assert.Equal("ol_activity_bg", hall.olBG.mainTexture.name);
        Assert.Equal("activity_jjc", hall.jjcbg.mainTexture.name);
        // Activity 3 is at an npc of the other camp; 2 is closed and sorts last, past the buttons.
        Assert.Equal(4, hall.OnlineList.childCount);
        // The expected order puts activities 1, 4 and 502 ahead of 5, whose button carries the
        // other state sprite checked below.
        Assert.Equal(new[] { "icon_1", "icon_4", "icon_502", "icon_5" }, Enumerable.Range(0, 4).Select(i => Button(hall, i).icon.spriteName));
        Assert.Equal("img_1", Button(hall, 0).iconImg.spriteName);
        Assert.Equal("00:00-23:59", Button(hall, 0).timeLab.text);
        Assert.Equal("kecanjia", Button(hall, 0).showSprite.spriteName);
        Assert.Equal("jijiangkaiqi", Button(hall, 3).showSprite.spriteName);
        Assert.Equal(1, (int)hall.currAct["id"]);
        // The all-day entry has its text and no state sprite.
        Assert.Equal(Lang("script_activity", "allday"), Button(hall, 1).timeLab.text);
        Assert.True(string.IsNullOrEmpty(Button(hall, 1).showSprite.spriteName));
        // An unknown tab leaves the tab as it was.
        hall.ShowPad(true, 6);
        Assert.True(hall._Online.activeSelf);
        Assert.True(hall.AllToggle[0].value);
        // The arena tab, then back to today's list, by their toggles.
        TestGame.Click(hall.AllToggle[4].gameObject);
        Assert.True(hall._Pvp.activeSelf);
        Assert.False(hall.AllToggle[0].value);
        TestGame.Click(hall.AllToggle[0].gameObject);
        Assert.True(hall._Online.activeSelf);
        Assert.False(hall._Pvp.activeSelf);
        Assert.True(hall.AllToggle[0].value);
        Assert.False(hall.AllToggle[4].value);
        // Going back to today's list again shows four buttons with activity 1 selected.
        Assert.Equal(4, hall.OnlineList.childCount);
        Assert.Equal(1, (int)hall.currAct["id"]);
        TestGame.Click(hall, "Btn_close");
        Assert.False(hall.gameObject.activeSelf);
    }

    [Fact]
    public void Next_and_last_step_through_the_buttons_and_wrap()
    {
        TestGame.Start();
        ActivityHall hall = OpenHall(1);
        // Traced: the index starts at 0. Next gives 1 (activity 4). Last twice gives 0 and then
        // wraps to 3 (activity 5). Next from 3 wraps to 0 (activity 1).
        TestGame.Click(hall, "OnClickNextAct");
        Assert.Equal(1, hall.ActIndex);
        Assert.Equal(4, (int)hall.currAct["id"]);
        TestGame.Click(hall, "OnClicklastAct");
        TestGame.Click(hall, "OnClicklastAct");
        Assert.Equal(3, hall.ActIndex);
        Assert.Equal(5, (int)hall.currAct["id"]);
        TestGame.Click(hall, "OnClickNextAct");
        Assert.Equal(0, hall.ActIndex);
        Assert.Equal(1, (int)hall.currAct["id"]);
    }

    [Fact]
    public void The_selected_activity_shows_its_reward_items_and_clears_the_rest()
    {
        TestGame.Start();
        // No current activity yet changes nothing.
        ActivityHall hall = GUIManager.ActivityHallPanel;
        // Slot 0 is filled by hand so that a call that does nothing can be told apart from one
        // that clears the slot.
        hall.gbisBagItem[0].SetValue(7001);
        hall.ShowItems();
        Assert.Equal("7001", hall.gbisBagItem[0].icon.spriteName);
        hall = OpenHall(1);
        // Activity 1 fills two reward slots, and the third slot shows empty.
        Assert.Equal(new[] { "7001", "5001", "" }, hall.gbisBagItem.Take(3).Select(g => g.icon.spriteName));
        // Button 2 is activity 502, whose rewards leave slot 0 empty, so the slots of the earlier
        // selection are cleared.
        TestGame.Click(Button(hall, 2).gameObject);
        Assert.Equal(502, (int)hall.currAct["id"]);
        Assert.Equal("", hall.gbisBagItem[0].icon.spriteName);
    }

    [Fact]
    public void The_rule_tip_follows_the_tab()
    {
        TestGame.Start();
        ActivityHall hall = OpenHall(1);
        ToolHelpTip tip = UIToolTipManager.Instance.helpTip;
        // ShowRule picks its text from the tab shown when it is clicked: tab 1 gives the activity
        // rule, tab 5 the arena rule and tab 3 the camp rule.
        TestGame.Click(hall, "ShowRule");
        Assert.True(tip.gameObject.activeSelf);
        Assert.Equal("每天击败试炼怪物", tip.text.text);
        TestGame.Click(hall.AllToggle[4].gameObject);
        TestGame.Click(hall, "ShowRule");
        Assert.Equal(Lang("city_war", "arena"), tip.text.text);
        TestGame.Click(hall.AllToggle[2].gameObject);
        TestGame.Click(hall, "ShowRule");
        Assert.Equal(Lang("city_war", "camp_rule"), tip.text.text);
        TestGame.Click(hall, "ShowCampBUFF");
        Assert.Equal(Lang("script_activity", "campbuff"), tip.text.text);
    }

    [Fact]
    public void Enter_sends_the_level_of_the_activity_or_tells_why_not()
    {
        Server.GameServer server = TestGame.Start();
        ActivityHall hall = OpenHall(1);
        // Activity 1 enters level 1 at npc 1004.
        TestGame.Click(hall, "EnterLVL");
        c2s_create_lvl sent = server.Last<c2s_create_lvl>();
        Assert.Equal(new uint[] { 1, 1004 }, new[] { sent.ltpid, sent.npcid });
        // At level 20 the click only shows a tip and sends no request.
        TestGame.Self(m => m.level = 20);
        TestGame.Click(hall, "EnterLVL");
        Assert.Equal("30级才能进入", PopTip());
        // The clan activity without a clan.
        TestGame.Self(m => { m.level = 40; m.clanid = 0; });
        // Button 2 is activity 502, the clan activity, and clanid 0 means the player has no clan.
        TestGame.Click(Button(hall, 2).gameObject);
        TestGame.Click(hall, "EnterLVL");
        Assert.Equal(Lang("newpanel", "cannotJoinByClan"), PopTip());
        // Only the first click sent a request. Both refusals sent none.
        Assert.Single(server.Requests.OfType<c2s_create_lvl>());
    }

    [Fact]
    public void The_clan_war_tab_asks_for_the_territory_and_shows_its_owner_and_holders()
    {
        Server.GameServer server = TestGame.Start();
        ActivityHall hall = OpenHall(2);
        // Opening tab 2 asks with tp 1 for territory 2 when the player is in camp 1. The camp 2
        // test expects territory 4.
        c2s_clanter req = server.Last<c2s_clanter>();
        Assert.Equal(new uint[] { 1, 2 }, new[] { (uint)req.tp, req.clteid });
        server.Push(new s2c_clanter_owner_res { clters = { new msg_clanter_owner { clteid = 2, clanid = 9 } } });
        // Each entry of show_ply_list makes the hall query that holder by cid. Clanc 2 puts this
        // holder in the rank2 row.
        server.Push(new s2c_clanter_res { cltwar_wincnt = 3, show_ply_list = { new msg_clanter_show_ply { cid = 77, clanc = 2 } } });
        Assert.NotEqual("", hall.SchoolTime.text);
        Assert.Equal("3", hall.clanNum.text);
        Assert.Equal(77u, server.Last<c2s_query_ply_info>().cid);
        server.Push(new s2c_query_ply_info_res { name = "holder", carr = 1, sex = 0, camp = 1 });
        // The row is found by its offset from the last child, so the test relies on the hall
        // keeping the same children after the holder rows.
        template_act_rank row = hall.clanWarParent.transform.GetChild(hall.clanWarParent.transform.childCount - 5).GetComponent<template_act_rank>();
        Assert.Equal("rank2", row.gameObject.name);
        Assert.Equal("holder", row.nameLab.text);
        // head_1_0_1 follows carr 1, sex 0 and camp 1 of the reply, the same pattern as head_2_1_1
        // in the camp war test.
        Assert.Equal("head_1_0_1", row.head.spriteName);
        // The owner record for territory 2 names clan 9, so the hall asks for that clan's info and
        // shows its name.
        Assert.Equal(9u, server.Last<c2s_get_clan_info>().clanid);
        server.Push(new s2c_get_clan_info_res { clanid = 9, info = new clan_base_info { clname = "Owners" } });
        Assert.Equal("Owners", hall.clanowner.text);
        // With the hall hidden a reply is ignored.
        TestGame.Click(hall, "Btn_close");
        server.Push(new s2c_clanter_res { cltwar_wincnt = 4 });
        Assert.Equal("3", hall.clanNum.text);
    }

    [Fact]
    public void A_camp_2_player_sees_the_holders_of_his_camp_territory()
    {
        Server.GameServer server = TestGame.Start();
        ActivityHall hall = OpenHall(2, 2);
        // A camp 2 player's territory is 4, so the owner record and holders for 4 are the ones
        // shown.
        Assert.Equal(4u, server.Last<c2s_clanter>().clteid);
        server.Push(new s2c_clanter_owner_res { clters = { new msg_clanter_owner { clteid = 4, clanid = 9 } } });
        server.Push(new s2c_clanter_res { show_ply_list = { new msg_clanter_show_ply { cid = 77, clanc = 2 } } });
        server.Push(new s2c_query_ply_info_res { name = "holder", carr = 1, sex = 0, camp = 2 });
        template_act_rank row = hall.clanWarParent.transform.GetChild(hall.clanWarParent.transform.childCount - 5).GetComponent<template_act_rank>();
        Assert.Equal("holder", row.nameLab.text);
    }

    [Fact]
    public void Clan_war_buttons_enter_the_war_fetch_the_office_award_and_show_its_state()
    {
        Server.GameServer server = TestGame.Start();
        ActivityHall hall = OpenHall(2);
        // Clan 9 lets gotoClanWar pass the clan check that clanid 0 fails below.
        TestGame.Self(m => m.clanid = 9);
        TestGame.Click(hall, "gotoClanWar");
        c2s_create_lvl sent = server.Last<c2s_create_lvl>();
        // The clan war enters level 401 at npc 1001.
        Assert.Equal(new uint[] { 401, 1001 }, new[] { sent.ltpid, sent.npcid });
        TestGame.Click(hall, "getClanAwd");
        // getClanAwd sends tp 2 for territory 2.
        Assert.Equal(new uint[] { 2, 2 }, new[] { (uint)server.Last<c2s_clanter>().tp, server.Last<c2s_clanter>().clteid });
        server.Push(new s2c_clanter_res { show_ply_list = { new msg_clanter_show_ply { cid = 5, clanc = 1 } } });
        // Cid 5 is the player's own cid set by OpenHall. State 1 shows notGetClanAwd and state 0
        // hides it.
        server.Push(new s2c_clter_office_awd_res { cid = 5, state = 1 });
        Assert.True(hall.notGetClanAwd.activeSelf);
        server.Push(new s2c_clter_office_awd_res { cid = 5, state = 0 });
        Assert.False(hall.notGetClanAwd.activeSelf);
        // Without a clan the war is not entered.
        TestGame.Self(m => m.clanid = 0);
        TestGame.Click(hall, "gotoClanWar");
        Assert.Equal(Lang("newpanel", "cannotJoinByClan"), PopTip());
        Assert.Single(server.Requests.OfType<c2s_create_lvl>());
    }

    [Fact]
    public void The_camp_war_tab_shows_the_winning_side_and_its_players()
    {
        Server.GameServer server = TestGame.Start();
        ActivityHall hall = OpenHall(3);
        // Tab 3 opens with the war shown as running and an award request (tp 1, level 301) already
        // sent.
        Assert.Equal(Lang("script_activity", "doing"), hall.WarTime.text);
        Assert.Contains(server.Requests.OfType<c2s_award>(), a => a.tp == 1 && a.ltpid == 301);
        server.Push(new s2c_award_res
        {
            side_pt = { new msg_level_sidept { sideid = 1, pt = 100 }, new msg_level_sidept { sideid = 2, pt = 50 } },
            side_wincnt = 2,
            pt_plys_ary = { new msg_pt_plys_ary { cid = 31, camp = 1 }, new msg_pt_plys_ary { cid = 32, camp = 2 }, new msg_pt_plys_ary { cid = 33, camp = 1 } },
        });
        // Side 1 has 100 points against side 2's 50, so the owner label takes side 1's text.
        // side_wincnt goes straight into campNum.
        Assert.Equal("zheng", hall.campowner.text);
        Assert.Equal("2", hall.campNum.text);
        // Only players of the player's camp 1 are queried, one at a time: 31 first, then 33 after
        // 31's reply. 32 of camp 2 is skipped.
        Assert.Equal(31u, server.Last<c2s_query_ply_info>().cid);
        server.Push(new s2c_query_ply_info_res { name = "first", carr = 2, sex = 1, camp = 1 });
        Assert.Equal(33u, server.Last<c2s_query_ply_info>().cid);
        server.Push(new s2c_query_ply_info_res { name = "second", carr = 1, sex = 1, camp = 1 });
        Transform parent = hall.campWarParent.transform;
        // The two rows sit six and five children from the end, in the order the players were
        // listed.
        template_act_rank first = parent.GetChild(parent.childCount - 6).GetComponent<template_act_rank>();
        Assert.Equal(new[] { "first", "head_2_1_1" }, new[] { first.nameLab.text, first.head.spriteName });
        Assert.Equal("second", parent.GetChild(parent.childCount - 5).GetComponent<template_act_rank>().nameLab.text);
        TestGame.Click(hall, "gotoCampWar");
        // The camp war enters level 501 at npc 201.
        Assert.Equal(new uint[] { 501, 201 }, new[] { server.Last<c2s_create_lvl>().ltpid, server.Last<c2s_create_lvl>().npcid });
        // The reward button sends tp 2. After 5.5 seconds of ticks the hall sends a tp 1 request
        // again.
        TestGame.Click(hall.GetRewardBtn);
        Assert.Equal(2, server.Last<c2s_award>().tp);
        Engine.Tick(5.5f);
        Assert.Equal(1, server.Last<c2s_award>().tp);
        // Without side points the placeholder shows.
        server.Push(new s2c_award_res());
        Assert.True(hall.campowner1.activeSelf);
        Assert.False(hall.campowner.gameObject.activeSelf);
    }

    [Fact]
    public void The_world_level_war_tab_shows_the_title_the_first_player_and_enters_the_war()
    {
        Server.GameServer server = TestGame.Start();
        // World level 1 picks these title sprites and model_7057, shown before any first player is
        // known.
        ActivityHall hall = OpenHall(4, worldlvl: 1);
        Assert.Equal("txdy", hall.titleSp.spriteName);
        Assert.Equal("00", hall.title.spriteName);
        Assert.True(hall.title.GetComponent<UISpriteAnimation>().enabled);
        Assert.Equal("model_7057", hall.modelParent.transform.GetChild(hall.modelParent.transform.childCount - 1).name);
        Assert.NotNull(server.Last<c2s_get_worship>());
        Assert.Equal(Lang("script_activity", "doing"), hall.WLActsTime.text);
        // UpDataWLFirst asks for the player by cid and fills NameLabel from the reply.
        hall.UpDataWLFirst(88);
        Assert.Equal(88u, server.Last<c2s_query_ply_info>().cid);
        server.Push(new s2c_query_ply_info_res { name = "champion", carr = 3, sex = 1, camp = 2 });
        Assert.Equal("champion", hall.NameLabel.text);
        // The player's model appears only after 3.5 seconds of ticks. Its name follows carr 3 and
        // sex 1 of the reply.
        Engine.Tick(3.5f);
        Transform model = hall.modelParent.transform.GetChild(hall.modelParent.transform.childCount - 1);
        Assert.Equal("char_3_1", model.name);
        // Dragging over the model parent adds UIDragRotation to its first child.
        UICamera.Notify(hall.modelParent.gameObject, "OnDrag", new Vector2(10, 0));
        Assert.NotNull(hall.modelParent.transform.GetChild(0).GetComponent<UIDragRotation>());
        TestGame.Click(hall, "GotoBattle");
        // The world level war enters level 502 at npc 1003.
        Assert.Equal(new uint[] { 502, 1003 }, new[] { server.Last<c2s_create_lvl>().ltpid, server.Last<c2s_create_lvl>().npcid });
        // Cid 0 asks for nobody.
        int asked = server.Requests.OfType<c2s_query_ply_info>().Count();
        hall.UpDataWLFirst(0);
        Assert.Equal(asked, server.Requests.OfType<c2s_query_ply_info>().Count());
    }

    [Fact]
    public void The_world_level_tab_shows_the_first_player_the_worship_answer_names()
    {
        Server.GameServer server = TestGame.Start();
        ActivityHall hall = OpenHall(4, worldlvl: 1);
        // A worship reply naming cid 88 starts the same query that UpDataWLFirst does.
        server.Push(new s2c_get_worship_res { cid = 88 });
        Assert.Equal(88u, server.Last<c2s_query_ply_info>().cid);
        server.Push(new s2c_query_ply_info_res { name = "champion", carr = 3, sex = 1 });
        Assert.Equal("champion", hall.NameLabel.text);
    }

    static ActivityHall OpenArena(Server.GameServer server)
    {
        ActivityHall hall = OpenHall(5);
        // Twenty challengers ranked 0 to 19, all at level 30, named p0 to p19.
        List<msg_olarena_challenge> players = Enumerable.Range(0, 20).Select(i => new msg_olarena_challenge { name = "p" + i, rank = (uint)i, level = 30 }).ToList();
        server.Push(new s2c_olarena_ladder { tp = (int)E_ListOption.E_HighInfo, challenge = players });
        return hall;
    }

    [Fact]
    public void The_arena_tab_shows_the_challengers_and_the_own_rank_attempts_and_power()
    {
        Server.GameServer server = TestGame.Start(m => m.combpt = 1234);
        ActivityHall hall = OpenArena(server);
        Assert.Contains(server.Requests.OfType<c2s_olarena_ladder>(), r => r.tp == (int)E_ListOption.E_HighInfo);
        Assert.Contains(server.Requests.OfType<c2s_olarena_ladder>(), r => r.tp == (int)E_ListOption.E_OwnInfo);
        Assert.True(hall._Pvp.activeSelf);
        // The slots show the ladder from its end: slot k holds p(19 - k), so slot 0 shows p19 and
        // slot 2 shows p17.
        Assert.Equal("p19", hall.modelPvp[0].nameLab.text);
        Assert.Equal("p17", hall.modelPvp[2].nameLab.text);
        // Clicking a slot shows its attack button only.
        TestGame.Click(hall.modelPvp[2].gameObject);
        Assert.True(hall.modelPvp[2].atkBtn.activeSelf);
        Assert.False(hall.modelPvp[0].atkBtn.activeSelf);
        server.Push(Own(3, 4));
        // 3 of 10 attempts shows in green, and with attempts left the red point is on.
        Assert.Equal("[00ff00]3/10", hall.pvpCount.text);
        Assert.True(hall.RedPoint.activeSelf);
        // The reply's rank is zero-based: rank 4 shows as 5.
        Assert.Equal("5", hall.pvpRank.text);
        Assert.Equal("军团宝箱 x2", hall.pvpWward[0].text);
        // combpt 1234 from Start becomes one tag per digit.
        Assert.Equal("[h1][h2][h3][h4]", hall.pvpCom.text);
        // Without a rank the rank reads "none".
        server.Push(Own(3, null));
        Assert.Equal(Lang("tranlive", "none"), hall.pvpRank.text);
        Assert.True(hall.pvpNoAward.activeSelf);
    }

    [Fact]
    public void The_cooldown_counts_down_in_red_and_clearing_it_asks_then_sends()
    {
        Server.GameServer server = TestGame.Start();
        ActivityHall hall = OpenArena(server);
        // cd is an absolute time in server seconds (cur_server_tm divided by 1000). Now plus 150
        // seconds leaves about two and a half minutes, hence the red 00:02: prefix. cd_lock is
        // set.
        server.Push(Own(3, 4, (int)(NetSocket.Connection.cur_server_tm / 1000) + 150, true));
        // A 0.3-second tick lets the countdown label refresh.
        Engine.Tick(0.3f);
        Assert.StartsWith(Lang("newpanel", "challenge") + "[ff0000]00:02:", hall.pvpTime.text);
        Assert.True(hall.clerEff.activeSelf);
        Assert.False(hall.RedPoint.activeSelf);
        TestGame.Click(hall, "OnClickClerTime");
        ToolDialogTip dialog = UIToolTipManager.Instance.dialogTip;
        // Clearing first asks in a dialog. The request is sent only when ok is clicked.
        Assert.Equal("花费2元宝清除冷却？", dialog.text.text);
        TestGame.Click(dialog.okBtn);
        Assert.Equal((int)E_ListOption.E_ClearInfo, server.Last<c2s_olarena_ladder>().tp);
        server.Push(new s2c_olarena_ladder { tp = (int)E_ListOption.E_ClearInfo, cd = 0, cd_lock = false });
        Engine.Tick(0.3f);
        // After the clear reply the timer reads zero in green and the clear effect is hidden.
        Assert.Equal(Lang("newpanel", "challenge") + "[00ff00]00:00:00", hall.pvpTime.text);
        Assert.False(hall.clerEff.activeSelf);
        // With nothing to clear only a tip shows.
        TestGame.Click(hall, "OnClickClerTime");
        Assert.Equal(Lang("newpanel", "CloseCdFail"), PopTip());
    }

    [Fact]
    public void Without_attempts_the_buy_tip_opens_with_price_and_purchases()
    {
        Server.GameServer server = TestGame.Start();
        ActivityHall hall = OpenArena(server);
        server.Push(Own(0, 4));
        // Zero attempts reads in red and shows the add-count effect.
        Assert.Equal("[ff0000]0/10", hall.pvpCount.text);
        Assert.True(hall.addCountEff.activeSelf);
        TestGame.Click(hall, "OnClickAddCount");
        ToolPvpBuyCountTip tip = UIToolTipManager.Instance.ToolPvpBuyCountTip;
        Assert.True(tip.gameObject.activeSelf);
        // The cost is 20, and 1/5 comes from the buycnt of 1 that Own always sends.
        Assert.Equal(new[] { "20", "1/5" }, new[] { tip.costLabel.text, tip.countLabel.text });
        TestGame.Click(tip.buyBtn);
        Assert.False(tip.gameObject.activeSelf);
        // With attempts left nothing is bought.
        server.Push(Own(2, 4));
        TestGame.Click(hall, "OnClickAddCount");
        Assert.Equal(Lang("newpanel", "hastimes"), PopTip());
        Assert.False(tip.gameObject.activeSelf);
    }

    [Fact]
    public void The_log_asks_for_the_fights_and_lists_them_newest_first()
    {
        Server.GameServer server = TestGame.Start();
        ActivityHall hall = OpenArena(server);
        TestGame.Click(hall, "OnClickOpenLog");
        Assert.Equal((int)E_ListOption.E_GetLogInfo, server.Last<c2s_olarena_ladder>().tp);
        Assert.True(hall.logPanle.activeSelf);
        // The reply lists a then b, and the rows show b first. The win flag picks the wording of
        // each row.
        server.Push(new s2c_olarena_ladder { tp = (int)E_ListOption.E_GetLogInfo, logs = { new msg_olarena_logs { name = "a", rank = 3 }, new msg_olarena_logs { name = "b", win = true, rank = 2 } } });
        LogTemplate[] rows = hall.logPvpParent.GetComponentsInChildren<LogTemplate>();
        Assert.Equal(new[] { "你战胜了b，排名2", "你败给了a，排名3" }, rows.Select(r => r.content.text));
        // A null list keeps the rows.
        hall.setlogInfo(null);
        Assert.Equal(2, hall.logPvpParent.GetComponentsInChildren<LogTemplate>().Length);
        // The rows array read before stays valid, since the hall reuses its rows.
        Assert.Equal("你战胜了b，排名2", rows[0].content.text);
        // A shorter list later fills the first rows and hides the rest.
        server.Push(new s2c_olarena_ladder { tp = (int)E_ListOption.E_GetLogInfo, logs = { new msg_olarena_logs { name = "c", rank = 5 } } });
        Assert.Equal("你败给了c，排名5", rows[0].content.text);
        Assert.False(rows[1].gameObject.activeSelf);
        TestGame.Click(hall, "logPanle/OnClickCloseLog");
        Assert.False(hall.logPanle.activeSelf);
    }

    [Fact]
    public void The_daily_reward_lists_the_bands_the_own_rank_and_fetches_once()
    {
        Server.GameServer server = TestGame.Start();
        ActivityHall hall = OpenArena(server);
        TestGame.Click(hall, "OnClickDayReward");
        Assert.True(hall.rewardPanle.activeSelf);
        // Before any own info arrives, the rank label is hidden and the other label shows the text
        // below.
        Assert.False(hall.rewardRank.gameObject.activeSelf);
        // Without a rank the rank reads "not yet".
        Assert.Equal(Lang("script_activity", "not_yet"), hall.NOrewardRank.text);
        server.Push(Own(3, 4));
        TestGame.Click(hall, "OnClickDayReward");
        TemplateReward[] bands = hall.rewardParent.GetComponentsInChildren<TemplateReward>();
        // The bands come from data: ranks 1, 2 to 10 and 11 to 100.
        Assert.Equal(new[] { "第1-1名", "第2-10名", "第11-100名" }, bands.Select(b => b.rankLab.text));
        // Rank 4 shows as [h5], the same plus one as on pvpRank.
        Assert.Equal("[h5]", hall.rewardRank.text);
        Assert.Equal("7001", hall.MyRankReward[0].icon.spriteName);
        TestGame.Click(hall.rewardButton.gameObject);
        Assert.Equal((int)E_ListOption.E_GetAward, server.Last<c2s_olarena_ladder>().tp);
        server.Push(new s2c_olarena_ladder { tp = (int)E_ListOption.E_GetAward, awdfetched = true });
        // The fetched reply greys the reward button.
        Assert.Equal(Color.gray, hall.rewardButton.color);
        TestGame.Click(hall, "rewardPanle/CloseDayReward");
        Assert.False(hall.rewardPanle.activeSelf);
    }

    [Fact]
    public void Rank_list_leaves_for_the_arena_ranking_and_the_icons_swap_their_popups()
    {
        TestGame.Start();
        ActivityHall hall = OpenHall(5);
        // Both popups start hidden. Each icon shows its own popup and hides the other one.
        Assert.False(hall.wuxunInfo.activeSelf || hall.jyinfo.activeSelf);
        TestGame.Click(hall, "OnClickWuxunIcon");
        Assert.True(hall.wuxunInfo.activeSelf);
        TestGame.Click(hall, "OnClickJingyanIcon");
        Assert.True(hall.jyinfo.activeSelf);
        Assert.False(hall.wuxunInfo.activeSelf);
        PadRank rank = GUIManager.PadRank;
        // Leaving for the rank list closes the hall and opens PadRank on its tab index 3.
        TestGame.Click(hall, "OnClickRankList");
        Assert.False(hall.gameObject.activeSelf);
        Assert.True(rank.gameObject.activeSelf);
        Assert.True(rank.tabs[3].value);
        Assert.False(rank.tabs[0].value);
    }

    [Fact]
    public void Arena_requests_carry_their_kind_and_range()
    {
        Server.GameServer server = TestGame.Start();
        ActivityData data = GameDataManager.activityData;
        data.GetChallengePlayerInfo();
        Assert.Equal((int)E_ListOption.E_HighInfo, server.Last<c2s_olarena_ladder>().tp);
        // The third argument is an exclusive end: 0 and 10 go out as begin 0 and end 9.
        data.sendGetchallengePlayerMsg(4, 0, 10);
        c2s_olarena_ladder range = server.Last<c2s_olarena_ladder>();
        Assert.Equal(new uint[] { 4, 0, 9 }, new[] { (uint)range.tp, range.begin_idx, range.end_idx });
        UIToolTipManager.Instance.ShowToolPvpBuyCountTip();
        // Buying from the tip sends E_ReWard with a count of 1.
        TestGame.Click(UIToolTipManager.Instance.ToolPvpBuyCountTip.buyBtn);
        Assert.Equal(new uint[] { (uint)E_ListOption.E_ReWard, 1 }, new[] { (uint)server.Last<c2s_olarena_ladder>().tp, server.Last<c2s_olarena_ladder>().count });
        data.sendClearCdTimeMsg();
        Assert.Equal((int)E_ListOption.E_ClearInfo, server.Last<c2s_olarena_ladder>().tp);
    }

    [Fact]
    public void The_bought_count_reply_updates_the_buy_tip_and_empty_replies_are_ignored()
    {
        Server.GameServer server = TestGame.Start();
        ActivityHall hall = OpenArena(server);
        server.Push(Own(0, 4));
        TestGame.Click(hall, "OnClickAddCount");
        // An E_ReWard reply with buycnt 2 changes the tip's count to 2/5.
        server.Push(new s2c_olarena_ladder { tp = (int)E_ListOption.E_ReWard, buycnt = 2 });
        Assert.Equal("2/5", UIToolTipManager.Instance.ToolPvpBuyCountTip.countLabel.text);
        // Null replies change nothing.
        ActivityData data = GameDataManager.activityData;
        // Each of these null replies leaves the attempts label and the tip's count as they were.
        data.refreshChallengePlayerInfo(null);
        data.refreshSelfInfo(null);
        data.refreshMaxChallengeTimesMsg(null);
        Assert.Equal("[ff0000]0/10", hall.pvpCount.text);
        Assert.Equal("2/5", UIToolTipManager.Instance.ToolPvpBuyCountTip.countLabel.text);
    }

    static s2c_get_ract_res Ract(E_RankActInfoType tp, uint ractid, long firstracttm = -9999999, long combracttm = -9999999)
    {
        // -9999999 in both time fields is how these tests send a reply that carries no time.
        return new s2c_get_ract_res { tp = (int)tp, ractid = ractid, firstracttm = firstracttm, combracttm = combracttm };
    }

    [Fact]
    public void Activity_replies_keep_rank_states_kill_targets_and_the_opening_day()
    {
        Server.GameServer server = TestGame.Start(m => m.level = 40);
        ActivityData data = GameDataManager.activityData;
        // Kill counts or a claim reply before any activity is built change nothing.
        server.Push(new s2c_ply_msg { awdact_killmon = { new km { monid = 2001, cnt = 0 } } });
        server.Push(Ract(E_RankActInfoType.E_AwdAct_RecInfoAck, 1));
        Assert.Null(data.GetAwdActInfo(1));
        // A rank reply with self_idx 2 and an opening time marks the first band finished and
        // claimable. It also sets firstracttmt to hour 0 of that opening day.
        s2c_get_ract_res rank = Ract(E_RankActInfoType.E_RankAct_RankGetInfoReq, 2, 1700000000);
        rank.self_idx = 2;
        server.Push(rank);
        first_mode fin = data._rankActInfo[2].finAwdState[0];
        Assert.True(fin.isFin && fin.isCanGet);
        Assert.Equal(APP.Instance.timer.ConvertIntDateTime(1700000000).Date, APP.Instance.timer.ConvertIntDateTime(data.firstracttmt).Date);
        Assert.Equal(0, APP.Instance.timer.ConvertIntDateTime(data.firstracttmt).Hour);
        long opening = data.firstracttmt;
        s2c_get_ract_res info = Ract(E_RankActInfoType.E_AwdAct_GetInfoReq, 1);
        // Targets 1 and 2 have one claim left each. Target 2 needs 4 kills of monster 2001.
        info.awdacts.Add(new awdacts { id = 1, tar = { new tar { tid = 1, leftcnt = 1 }, new tar { tid = 2, leftcnt = 1 } } });
        info.target_acts.Add(new awdacts { id = 1, tar = { new tar { tid = 2, monid = 2001, cnt = 4 } } });
        server.Push(info);
        re_obj_class kill = data.GetAwdActInfo(1);
        // Target 1 can be claimed, while target 2, with no kills counted, is not finished.
        Assert.True(kill.tarFinStates[1].isCanGet);
        Assert.False(kill.tarFinStates[2].isFin);
        // A reached target of an activity whose rewards are not kept for its end can be claimed while it runs.
        Assert.True(data.GetAwdActInfo(3).tarFinStates[1].isCanGet);
        server.Push(new s2c_ply_msg { awdact_killmon = { new km { monid = 2001, cnt = 0 } } });
        // A kill count of 0 leaves the target's count at 0.
        Assert.Equal(0u, kill.tarinfo.tar[0].cnt);
        // A reply without the opening time keeps it.
        server.Push(Ract(E_RankActInfoType.E_RankAct_RankGetInfoReq, 2));
        Assert.Equal(opening, data.firstracttmt);
    }

    [Fact]
    public void A_config_time_window_counts_from_the_opening_day()
    {
        Server.GameServer server = TestGame.Start();
        ActivityData data = GameDataManager.activityData;
        Variant window = APP.createGroup("tmchk", APP.createGroup("optm", 1, "cltm", 2));
        // With no opening time yet there is no window.
        Assert.Null(data.set_time_str(window));
        server.Push(Ract(E_RankActInfoType.E_RankAct_RankGetInfoReq, 1, 1700000000));
        act_tm_str tm = data.set_time_str(window);
        // optm and cltm count days from the opening day: start is opening + 1 day and end is
        // opening + (1 + 2) days, both multiplied by 1000 into milliseconds.
        Assert.Equal(new[] { (data.firstracttmt + 86400) * 1000, (data.firstracttmt + 3 * 86400) * 1000 }, new[] { tm.act_startm, tm.act_endtm });
        // Without a time check there is no window.
        Assert.Null(data.set_time_str(APP.createGroup("id", 1)));
    }

    [Fact]
    public void Not_merged_server_loads_the_opening_activities_once_however_many_replies()
    {
        Server.GameServer server = TestGame.Start();
        // combracttm -1 is the not-merged case. Activity 31 is requested on the first reply only.
        server.Push(Ract(0, 0, combracttm: -1));
        server.Push(Ract(0, 0, combracttm: -1));
        Assert.Single(server.Requests.OfType<c2s_ract>(), r => r.ractid == 31);
    }

    [Fact]
    public void A_claimed_lottery_reward_shows_as_claimed()
    {
        Server.GameServer server = TestGame.Start();
        s2c_get_ract_res info = Ract(E_RankActInfoType.E_GetYbActInfoReq, 2);
        // self_idx 2 makes band 0 claimable.
        info.ybract = new ybract { self_idx = 2 };
        server.Push(info);
        ybract lottery = GameDataManager.activityData._ybActInfo[2];
        Assert.True(lottery.finAwdState[0].isCanGet);
        s2c_get_ract_res claim = Ract(E_RankActInfoType.E_GetYbActAwdRes, 2);
        // gotawd marks band 0 as claimed: finished and no longer claimable.
        claim.gotawd = true;
        server.Push(claim);
        Assert.True(lottery.finAwdState[0].isFin);
        Assert.False(lottery.finAwdState[0].isCanGet);
    }
}
