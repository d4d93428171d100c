/*
 * Drives the client's AImgr and HeadsDisplay through a scripted game. TestGame.Start builds the
 * client, server.Push feeds it server messages, and Engine.Tick advances time. The tests then read
 * back what the client sent through server.Requests and server.Last, or inspect the UI and the
 * AI's state. Each test starts a new game, so the static Ai and Heads properties re-read the
 * singletons on every access rather than caching them. Helpers and server messages give positions
 * in tiles, while the client's own move and portal requests carry them times 100, as tile 4 sent
 * as 400 shows.
 */
using System.Collections.Generic;
using System.Linq;
using NetSocket.Request;
using UnityEngine;
using Xunit;

public class AiHeadTests
{
    /// <summary>
    /// Read through PlayController.Instance on every access, so after a new game starts it returns
    /// that game's AImgr, never one left from an earlier test.
    /// </summary>
    static AImgr Ai
    {
        get { return PlayController.Instance.components.aiMgr; }
    }

    /// <summary>
    /// Re-read on every access for the same reason as Ai: each test builds a new GUI.
    /// </summary>
    static HeadsDisplay Heads
    {
        get { return GUIManager.headsDisplay; }
    }

    /// <summary>Starts the game with the player put by the server on a tile of a map (data/maps.xml).</summary>
    static Server.GameServer Enter(uint map, uint x, uint y)
    {
        // Level 10 is set on the player model before the server places the player. The single
        // frame tick lets the map change be handled, so the test starts with the player already
        // standing on (x, y).
        Server.GameServer server = TestGame.Start(m => m.level = 10);
        server.Push(new s2c_map_change { map_id = map, x = x, y = y });
        Engine.Tick(Engine.FrameTime);
        return server;
    }

    /// <summary>The server shows a monster on a tile.</summary>
    static MonsterController Mon(uint iid, uint mid, float x, float z, bool friend = false)
    {
        // Pushed through the client's own server handle, so callers need not hold the GameServer
        // that Enter returned. The lookup by iid right after the push relies on the enter message
        // being handled within Push.
        NetworkManager.ClientHandle.Server.Push(new s2c_mon_enter { iid = iid, mid = mid, x = x, z = z, friend = friend });
        return MonsterManager.Instance.MonsterControllers[iid];
    }

    /// <summary>The server shows another player on a tile.</summary>
    static BaseController Ply(uint iid, string name, uint camp = 0)
    {
        // cid is always iid + 100, so team messages name players by that sum: cid 7102 is the
        // player with iid 7002. Every player made here appears at tile (5, 5).
        NetworkManager.ClientHandle.Server.Push(new s2c_ply_enter { info = new RemotePlayerInfo { cid = iid + 100, iid = iid, name = name, camp = camp }, x = 5, z = 5 });
        return RemotePlayerManager.Instance.RemotePlayerInfos[iid].controller;
    }

    static Vector3 PlayerPos
    {
        get { return PlayController.Instance.CacheTrans.position; }
    }

    /// <summary>
    /// Valid only while bc holds a slot. After the owner leaves, the controller keeps its index but
    /// the slot is emptied, as the leave tests check.
    /// </summary>
    static HeadTexInfo Label(BaseController bc)
    {
        return Heads.mHeadInfos[bc.mHeadInfoIndex];
    }

    /// <summary>
    /// Steps in 0.1 s ticks until the running total reaches seconds, so timers, moves and cooldowns
    /// see many small frames. Engine.Tick with a large value is used where one big step is wanted
    /// instead.
    /// </summary>
    static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            Engine.Tick(0.1f);
        }
    }

    /// <summary>
    /// The player stands on (2, 0) and the gold drop on (3, 0), one tile away, so one 0.1 s tick is
    /// enough for the idle AI to ask for dpid 7. The Same check shows Ai is the AImgr component on
    /// the player object itself.
    /// </summary>
    [Fact]
    public void The_bound_ai_picks_up_a_near_drop_while_idle()
    {
        Server.GameServer server = Enter(1, 2, 0);
        Assert.Same(Ai, PlayController.Instance.GetComponent<AImgr>());
        server.Push(new s2c_drop_items { items = { new dropItem { dpid = 7, x = 3, y = 0, gold = new msg_itm { cnt = 50 } } } });
        Engine.Tick(0.1f);
        Assert.Equal(7u, server.Last<c2s_pick_drop_item>().dpid);
    }

    /// <summary>
    /// Two drops pushed 0.4 s apart must each produce exactly one request, in arrival order. A
    /// repeated request for drop 7 during the 0.8 s would make the sequence longer than { 7, 8 }.
    /// </summary>
    [Fact]
    public void An_idle_pick_asks_once_for_each_drop()
    {
        Server.GameServer server = Enter(1, 2, 0);
        server.Push(new s2c_drop_items { items = { new dropItem { dpid = 7, x = 3, y = 0, gold = new msg_itm { cnt = 50 } } } });
        Run(0.4f);
        server.Push(new s2c_drop_items { items = { new dropItem { dpid = 8, x = 4, y = 0, gold = new msg_itm { cnt = 5 } } } });
        Run(0.4f);
        Assert.Equal(new uint[] { 7, 8 }, server.Requests.OfType<c2s_pick_drop_item>().Select(r => r.dpid));
    }

    /// <summary>
    /// doAct on (0, 7) and then on (4, 0) runs the later action first: the first move sent is x =
    /// 400, tile 4 times 100. After 4.5 s the player ends on (0, 7), the older action, and with the
    /// queue empty running is false. Calling stop during a move clears curAct and also halts the
    /// locomotor.
    /// </summary>
    [Fact]
    public void Queued_actions_run_newest_first_and_the_ai_stops_when_none_is_left()
    {
        Server.GameServer server = Enter(1, 0, 0);
        Ai.doAct(new AIActMoveTo(APP.createGroup("x", 0, "y", 7)));
        Ai.doAct(new AIActMoveTo(APP.createGroup("x", 4, "y", 0)));
        Engine.Tick(0.1f);
        Assert.Equal(400u, server.Last<c2s_move>().x);
        Run(4.5f);
        Assert.Equal(new Vector3(0, 0, 7), PlayerPos);
        Assert.False(Ai.running);
        Ai.doAct(new AIActMoveTo(APP.createGroup("x", 10, "y", 7)));
        Run(0.5f);
        Ai.stop();
        Assert.False(Ai.running);
        Assert.Null(Ai.curAct);
        Assert.False(PlayController.Instance.components.locomotor.moving);
    }

    /// <summary>
    /// A three-second gather bar is started and then an action is queued. stop must close the bar
    /// as well, not only the AI's own actions.
    /// </summary>
    [Fact]
    public void Stop_ends_a_gather_in_progress()
    {
        Enter(1, 0, 0);
        GUIManager.MainGUIPanel.SetCollectBar(3f, () => { });
        Ai.doAct(new AIActMoveTo(APP.createGroup("x", 4, "y", 0)));
        Ai.stop();
        Assert.False(GUIManager.MainGUIPanel.isInCollect());
    }

    /// <summary>
    /// With isTargeKill on, setting the skill manager's target makes the AI cast at it: skill 101
    /// at iid 901, flagged auto. A second cast follows within 0.2 s. The count then stays at 2
    /// through the next 0.6 s, which shows that the cooldown holds back further casts.
    /// </summary>
    [Fact]
    public void Kill_target_mode_casts_the_next_ready_skill_on_the_target()
    {
        Server.GameServer server = Enter(1, 2, 0);
        Ai.isTargeKill = true;
        PlayController.Instance.components.skillmgr.target = Mon(901, 2001, 3, 0);
        Engine.Tick(0.2f);
        c2s_cast_skill cast = server.Requests.OfType<c2s_cast_skill>().First();
        Assert.Equal(new uint[] { 101, 901 }, new[] { cast.skid, cast.tar_iid });
        Assert.True(cast.auto);
        // No skill is ready (id 0; both cool down for 1 s once cast): nothing is cast.
        Run(0.2f);
        Assert.Equal(2, server.Requests.OfType<c2s_cast_skill>().Count());
        Run(0.6f);
        Assert.Equal(2, server.Requests.OfType<c2s_cast_skill>().Count());
    }

    [Fact]
    public void Auto_quest_starts_the_main_line_after_standing_idle()
    {
        Server.GameServer server = Enter(1, 2, 0);
        server.Push(new s2c_mis_state_res { lines = { new msg_mis_line { line = 1, proc = 1001 } } });
        // Not standing by (walking 2 tiles, 0.4 s): the wait restarts and nothing starts.
        Ai.isAutoMission = true;
        Assert.True(Ai.MoveToPt(4, 0));
        Run(0.5f);
        Assert.False(Ai.running);
        Run(4.5f);
        Assert.False(Ai.running);
        Run(0.7f);
        Assert.True(Ai.running);
        Assert.IsType<AIActDoMisLine>(Ai.curAct);
    }

    /// <summary>
    /// The map id equals the camp: camp 1 enters map 1 at (2, 5) and camp 2 enters map 2 at (8, 2),
    /// each near its camp's NPC. After 5.2 s of idling with auto quest on, the NPC panel shows that
    /// camp's NPC name and the first mission name. Each pass calls Enter, so the second camp starts
    /// a new game.
    /// </summary>
    [Fact]
    public void A_new_player_of_either_camp_starts_the_main_line_at_his_camp_s_npc()
    {
        // Camp 1's NPC 1001 stands on map 1, camp 2's NPC 1002 on map 2.
        foreach (uint camp in new uint[] { 1, 2 })
        {
            Enter(camp, camp == 1 ? 2u : 8u, camp == 1 ? 5u : 2u);
            TestGame.Self(m => m.camp = camp);
            Ai.isAutoMission = true;
            Run(5.2f);
            Assert.True(GUIManager.NpcPanel.IsShow());
            Assert.Equal(new[] { camp == 1 ? "李老汉" : "王掌柜", "初入江湖" }, new[] { GUIManager.NpcPanel.npcName.text, GUIManager.NpcPanel.misName.text });
        }
    }

    /// <summary>
    /// From (2, 0) with range 10, monster 902 on (3, 1) is about 1.4 away, 901 on (6, 0) is 4 away,
    /// and 903 on (19, 7) is about 18.4 away, out of range. So the nearest monster, 902, is chosen.
    /// </summary>
    [Fact]
    public void The_target_is_the_nearest_valid_monster_in_range()
    {
        Enter(1, 2, 0);
        Mon(901, 2001, 6, 0);
        Mon(902, 2001, 3, 1);
        Mon(903, 2001, 19, 7);
        Assert.Equal(902u, Ai.getTargetMonster(2001, new Point(2, 0), 10));
        // A friendly monster is no target.
        NetworkManager.ClientHandle.Server.Push(new s2c_mon_leave { iid = 902 });
        Mon(904, 2001, 3, 1, true);
        Assert.Equal(901u, Ai.getTargetMonster(0, new Point(2, 0), 10));
        Assert.Equal(0u, Ai.getTargetMonster(2002, new Point(2, 0), 10));
        // The player is dead: the AI stops and finds nothing.
        Ai.doAct(new AIActMoveTo(APP.createGroup("x", 4, "y", 0)));
        // Death is set while a move is queued; the next getTargetMonster call both returns 0 and
        // leaves the AI stopped.
        PlayController.Instance.ObState = ObjectState.Death;
        Assert.Equal(0u, Ai.getTargetMonster(0, new Point(2, 0), 10));
        Assert.False(Ai.running);
    }

    /// <summary>
    /// The bag size comes from s2c_get_items_res. With the player on (2, 0), drop 1 on (4, 0) is 2
    /// tiles away, inside the default reach of 5, while drop 2 on (12, 0) at 10 tiles is found only
    /// with a reach of 20. PickDropItm only asks the server; the drop stays listed until
    /// s2c_rmv_drop_items removes it.
    /// </summary>
    [Fact]
    public void Loot_is_the_first_drop_within_five_and_picking_asks_the_server()
    {
        Server.GameServer server = Enter(1, 2, 0);
        server.Push(new s2c_get_items_res { info = new msg_pkg_info { maxi = 40 } });
        // No drops: nothing.
        Assert.Null(Ai.GetNearItemDrop());
        server.Push(new s2c_drop_items { items = { new dropItem { dpid = 2, x = 12, y = 0, itm = new msg_itm { id = 5010, cnt = 1 } }, new dropItem { dpid = 1, x = 4, y = 0, itm = new msg_itm { id = 5010, cnt = 1 } } } });
        Assert.Equal(1u, Ai.GetNearItemDrop().dpid);
        Ai.PickDropItm(1);
        Assert.Equal(1u, server.Last<c2s_pick_drop_item>().dpid);
        server.Push(new s2c_rmv_drop_items { dpids = { 1 } });
        Assert.Null(Ai.GetNearItemDrop());
        Assert.Equal(2u, Ai.GetNearItemDrop(20).dpid);
        // A full bag keeps gold and items that stack only.
        Ai.RemoveItemDrop(2);
        // maxi 0 is pushed to fill the bag. The gold drop 3, 12 tiles away, is still returned with
        // a reach of 20.
        server.Push(new s2c_get_items_res { info = new msg_pkg_info { maxi = 0 } });
        server.Push(new s2c_drop_items { items = { new dropItem { dpid = 3, x = 14, y = 0, gold = new msg_itm { cnt = 9 } } } });
        Assert.Equal(3u, Ai.GetNearItemDrop(20).dpid);
    }

    /// <summary>
    /// The player on (3, 0) starts a 0.5 s cast at monster 901 on (4, 0), which is in reach.
    /// Stopping the AI does not end the cast, so MoveToPt refuses. After a further 0.5 s the cast
    /// is over and the move to (3, 3) is sent as (300, 300).
    /// </summary>
    [Fact]
    public void Move_to_a_point_walks_a_path_round_the_walls()
    {
        Server.GameServer server = Enter(1, 3, 0);
        // Attacking (a 0.5 s cast at a monster in reach): no move.
        Mon(901, 2001, 4, 0);
        Ai.doAct(new AIActKillTarget(APP.createGroup("iid", 901)));
        Engine.Tick(0.1f);
        Ai.stop();
        Assert.False(Ai.MoveToPt(3, 3));
        Engine.Tick(0.5f);
        Assert.True(Ai.MoveToPt(3, 3));
        Assert.Equal(new uint[] { 300, 300 }, new[] { server.Last<c2s_move>().x, server.Last<c2s_move>().y });
        Run(3f);
        Assert.Equal(new Vector3(3, 0, 3), PlayerPos);
    }

    [Fact]
    public void A_cross_map_move_asks_for_the_portal_and_goes_on_after_the_map_change()
    {
        // The cross-map move starts from (17, 4) on map 1 and walks to the portal. Within 1 s it
        // sends c2s_ply_msg with tp 34, subtp 1 and cross 1, targeting (100, 400), which is the
        // arrival tile (1, 4) times 100.
        Server.GameServer server = Enter(1, 17, 4);
        Ai.doAct(new AIActCrossMapMove(APP.createGroup("mpid", 2, "x", 5, "y", 4)));
        Run(1f);
        c2s_ply_msg cross = server.Last<c2s_ply_msg>();
        Assert.Equal(new uint[] { 34, 1, 1, 100, 400 }, new uint[] { (uint)cross.tp, cross.subtp, cross.cross.cross_id, cross.cross.to_pos.x, cross.cross.to_pos.y });
        Assert.True(Ai.onMapChanging);
        int answers = server.Requests.OfType<c2s_answer_game>().Count();
        // Handling the map change clears onMapChanging and sends the listed info requests. The
        // answer game count taken just before must not grow, so the answer game is asked only once
        // per game. The queued move then reaches (5, 4) within 2 s.
        server.Push(new s2c_map_change { map_id = 2, x = 1, y = 4 });
        Assert.False(Ai.onMapChanging);
        Assert.NotNull(server.Last<c2s_get_itmcards>());
        Assert.NotNull(server.Last<c2s_get_week_info>());
        Assert.NotNull(server.Last<c2s_get_uplvl_invest>());
        Assert.NotNull(server.Last<c2s_get_edu>());
        Assert.Equal(answers, server.Requests.OfType<c2s_answer_game>().Count());
        Run(2f);
        Assert.Equal(new Vector3(5, 0, 4), PlayerPos);
    }

    [Fact]
    public void A_walk_to_another_map_goes_on_to_its_spot_after_the_map_change()
    {
        // The gotomap link from map 2 opens a teleport dialog. Clicking cancel declines the
        // teleport, so the AI walks to the portal, sends tp 34, and after arriving on map 1 at
        // (18, 4) walks on to (3, 5).
        Server.GameServer server = Enter(2, 3, 4);
        UrlTrigger.Linkfun("gotomap_1_3_5");
        TestGame.Click(UIToolTipManager.Instance.dialogTip.cancelBtn);
        Run(1f);
        Assert.Equal(34u, server.Last<c2s_ply_msg>().tp);
        server.Push(new s2c_map_change { map_id = 1, x = 18, y = 4 });
        Run(5f);
        Assert.Equal(new Vector3(3, 0, 5), PlayerPos);
    }

    [Fact]
    public void Queued_actions_wait_for_the_map_change_and_the_answer_game_is_asked_once()
    {
        // Enter has already sent one answer game request with tp 1. After reqChangeMap, a queued
        // move does not start until the map change arrives. It then starts within one tick, and
        // still only that one answer game request exists.
        Server.GameServer server = Enter(1, 2, 0);
        Assert.Equal(1u, server.Last<c2s_answer_game>().tp);
        Ai.reqChangeMap();
        Ai.doAct(new AIActMoveTo(APP.createGroup("x", 4, "y", 0)));
        Run(0.5f);
        Assert.Null(Ai.curAct);
        server.Push(new s2c_map_change { map_id = 1, x = 2, y = 0 });
        Engine.Tick(0.1f);
        Assert.IsType<AIActMoveTo>(Ai.curAct);
        Assert.Single(server.Requests.OfType<c2s_answer_game>());
    }

    [Fact]
    public void Auto_game_fights_the_nearest_monster()
    {
        // The gathering point 906 on (3, 0) is nearer than monster 905 on (6, 0), yet only 905 is
        // cast at.
        Server.GameServer server = Enter(1, 2, 0);
        Mon(905, 2001, 6, 0);
        // A gathering point is no target.
        server.Push(new s2c_mon_enter { iid = 906, mid = 2001, x = 3, z = 0, collect = true });
        TestGame.Click(GUIManager.MainGUIPanel, "OnClickAutoGame");
        Assert.True(UIUtility.beginAutoGame);
        Assert.True(GUIManager.MainGUIPanel.isAutoFight());
        Run(2f);
        Assert.Equal(905u, server.Last<c2s_cast_skill>().tar_iid);
        // Not in a level: the auto game has no nodes to walk once no monster is left.
        server.Push(new s2c_mon_leave { iid = 905, killed = true });
        // Auto game is not inside a level, so once 905 is killed the player stays where it was for
        // 1 s while AIActAutoGame remains current.
        Vector3 at = PlayerPos;
        Run(1f);
        Assert.Equal(at, PlayerPos);
        Assert.IsType<AIActAutoGame>(Ai.curAct);
    }

    [Fact]
    public void A_recommended_spot_is_walked_to_and_then_played()
    {
        // RecommendAuto(1) walks from (10, 1) to (15, 1) within 2 s and then hands over to
        // AIActAutoGame.
        Enter(1, 10, 1);
        Ai.RecommendAuto(1);
        Run(2f);
        Assert.Equal(new Vector3(15, 0, 1), PlayerPos);
        Assert.IsType<AIActAutoGame>(Ai.curAct);
    }

    [Fact]
    public void A_vip_teleports_to_the_spot_and_the_auto_game_starts_on_arrival()
    {
        // For a VIP, RecommendAuto(2) teleports instead of walking: goto_map with tp 1 to map 2,
        // tile (10, 5). The stored arrival data starts the auto game on the first tick after the
        // map change and is then cleared.
        Server.GameServer server = Enter(1, 2, 0);
        TestGame.Self(m => m.vip = 1);
        Ai.RecommendAuto(2);
        c2s_goto_map go = server.Last<c2s_goto_map>();
        Assert.Equal(new uint[] { 1, 2, 10, 5 }, new[] { go.tp, go.map_id, go.x, go.y });
        server.Push(new s2c_map_change { map_id = 2, x = 10, y = 5 });
        Engine.Tick(0.1f);
        Assert.IsType<AIActAutoGame>(Ai.curAct);
        Assert.Null(AImgr._fast_to_map_going_data);
        // An "act" of fewer than 4 fields: nothing.
        Ai.stop();
        int sent = server.Requests.OfType<c2s_goto_map>().Count();
        Ai.RecommendAuto(3);
        Assert.Equal(sent, server.Requests.OfType<c2s_goto_map>().Count());
        Assert.False(Ai.running);
    }

    [Fact]
    public void Timed_flags_last_five_seconds_for_auto_buy_and_two_else()
    {
        // autoBuy is set to 5002 and other to 1. After 3 s only autoBuy is still on, so other ends
        // within 2 s. After 5.1 s autoBuy is off too. Setting a flag to 0 ends it at once.
        Enter(1, 2, 0);
        Ai.SetAiStateParam("autoBuy", 5002);
        Ai.SetAiStateParam("other", 1);
        Engine.Tick(3f);
        Assert.True(Ai.GetAiStateParam("autoBuy"));
        Assert.False(Ai.GetAiStateParam("other"));
        Engine.Tick(2.1f);
        Assert.False(Ai.GetAiStateParam("autoBuy"));
        Ai.SetAiStateParam("autoBuy", 5002);
        Ai.SetAiStateParam("autoBuy", 0);
        Assert.False(Ai.GetAiStateParam("autoBuy"));
        // A flag never set.
        Assert.False(Ai.GetAiStateParam("unknown"));
    }

    [Fact]
    public void A_main_line_commit_with_no_action_starts_the_mission_line()
    {
        Server.GameServer server = Enter(1, 2, 0);
        server.Push(new s2c_mis_state_res { lines = { new msg_mis_line { line = 1, proc = 1001 } } });
        server.Push(new s2c_comit_mis_res { misid = 1001, res = 0 });
        Assert.True(Ai.running);
        Engine.Tick(0.1f);
        Assert.IsType<AIActDoMisLine>(Ai.curAct);
    }

    [Fact]
    public void A_commit_ends_the_running_mission_and_is_ignored_otherwise()
    {
        // AutoMis(1002) puts AIActDoMission for 1002 in place. Its commit stops the AI within 0.3
        // s. A later commit for 2001 while the AI is off starts nothing.
        Server.GameServer server = Enter(1, 3, 0);
        PlayerManager.Instance.mission.AutoMis(1002);
        Engine.Tick(0.1f);
        Assert.Equal(1002u, Assert.IsType<AIActDoMission>(Ai.curAct).MisId);
        server.Push(new s2c_comit_mis_res { misid = 1002, res = 0 });
        Run(0.3f);
        Assert.False(Ai.running);
        // The AI is not running: a commit off the main line starts nothing.
        server.Push(new s2c_comit_mis_res { misid = 2001, res = 0 });
        Assert.False(Ai.running);
    }

    [Fact]
    public void Teleports_send_goto_map_and_refuse_in_a_level()
    {
        // For a VIP the gotomap link sends goto_map with tp 1, map 10, tile (5, 1) and no item.
        // Transpos sends tp 3 with mission 1001, the tile and the goal string. The following map
        // change clears the stored arrival data.
        Server.GameServer server = Enter(1, 2, 0);
        TestGame.Self(m => m.vip = 1);
        UrlTrigger.Linkfun("gotomap_10_5_1");
        c2s_goto_map go = server.Last<c2s_goto_map>();
        Assert.Equal(new uint[] { 1, 10, 5, 1, 0 }, new[] { go.tp, go.map_id, go.x, go.y, go.itmtpid });
        AImgr.Transpos("kilmon", 6, 7, 1001);
        go = server.Last<c2s_goto_map>();
        Assert.Equal(new uint[] { 3, 1001, 6, 7 }, new[] { go.tp, go.misid, go.x, go.y });
        Assert.Equal("kilmon", go.goal);
        server.Push(new s2c_map_change { map_id = 1, x = 6, y = 7 });
        // Not VIP, no teleport item: the dialog asks, and OK opens the quick shop for the item.
        TestGame.Self(m => m.vip = 0);
        int sent = server.Requests.OfType<c2s_goto_map>().Count();
        AImgr.goto_map(2, 9, 3);
        ToolDialogTip dialog = UIToolTipManager.Instance.dialogTip;
        Assert.Contains("传送", dialog.text.text);
        TestGame.Click(dialog.okBtn);
        Assert.True(UIToolTipManager.Instance.shopSecondPad.gameObject.activeSelf);
        Assert.Equal(sent, server.Requests.OfType<c2s_goto_map>().Count());
        // In a level: a tip, nothing sent.
        server.Push(new s2c_enter_lvl_res { ltpid = 702 });
        AImgr.goto_map(2, 9, 3);
        Assert.Equal("副本中不能传送", UIToolTipManager.Instance.popTipLabel.text);
        Assert.Equal(sent, server.Requests.OfType<c2s_goto_map>().Count());
    }

    [Fact]
    public void Arrival_walks_to_the_stored_npc_or_runs_the_stored_mission()
    {
        // TrantoNPC for a VIP stores the NPC group. After the map change to (1, 5), the player
        // walks within OPEN_NPC_DISTANCE of (9, 2) and the stored data is cleared.
        Server.GameServer server = Enter(1, 2, 0);
        TestGame.Self(m => m.vip = 1);
        UIUtility.TrantoNPC(1002, 1, 5, true, APP.createGroup("map", 2, "npc", 1002));
        server.Push(new s2c_map_change { map_id = 2, x = 1, y = 5 });
        Run(3f);
        Assert.True(Vector3.Distance(PlayerPos, new Vector3(9, 0, 2)) <= LogicConstants.OPEN_NPC_DISTANCE);
        Assert.Null(AImgr._fast_to_map_going_data);
        // Arrival with no stored data: the player stays.
        server.Push(new s2c_map_change { map_id = 2, x = 1, y = 5 });
        Run(1f);
        Assert.Equal(new Vector3(1, 0, 5), PlayerPos);
        // A teleport for a mission runs the mission on arrival.
        AImgr.Transpos("kilmon", 3, 3, 1002);
        server.Push(new s2c_map_change { map_id = 1, x = 3, y = 3 });
        Engine.Tick(0.1f);
        Assert.Equal(1002u, Assert.IsType<AIActDoMission>(Ai.curAct).MisId);
    }

    [Fact]
    public void Walking_to_an_npc_opens_its_mission_by_the_npc_id()
    {
        // fly_1001_1002 from (9, 0) walks to NPC 1001 on this map. The panel opens with npc 1001
        // and mission 1002, in the same order as the link's two numbers.
        Enter(1, 9, 0);
        UrlTrigger.Linkfun("fly_1001_1002");
        Run(4f);
        Assert.True(GUIManager.NpcPanel.IsShow());
        Assert.Equal(new uint[] { 1001, 1002 }, new[] { GUIManager.NpcPanel.npcid, GUIManager.NpcPanel.misid });
    }

    [Fact]
    public void A_link_or_a_quest_to_an_npc_on_another_map_goes_to_its_map_and_beside_it()
    {
        // The quest runner and the fly link each send goto_map to map 2 tile (9, 2), so exactly
        // two such requests are counted. After arriving on (1, 4), the walk ends with the panel
        // for NPC 1002 and mission 1001.
        Server.GameServer server = Enter(1, 2, 0);
        TestGame.Self(m => { m.vip = 1; m.camp = 2; });
        // Mission 1001 of camp 2 is taken at NPC 1002, on map 2: the quest runner and the link go there.
        PlayerManager.Instance.mission.AutoMis(1001);
        Engine.Tick(0.1f);
        UrlTrigger.Linkfun("fly_1002_1001");
        Assert.Equal(2, server.Requests.OfType<c2s_goto_map>().Count(g => g.map_id == 2 && g.x == 9 && g.y == 2));
        server.Push(new s2c_map_change { map_id = 2, x = 1, y = 4 });
        Run(3f);
        Assert.True(GUIManager.NpcPanel.IsShow());
        Assert.Equal(new uint[] { 1002, 1001 }, new[] { GUIManager.NpcPanel.npcid, GUIManager.NpcPanel.misid });
    }

    [Fact]
    public void The_quest_runner_for_mission_2001_walks_to_npc_1003_and_opens_its_dialog()
    {
        // Entered on map 2 at (1, 4), the runner walks within OPEN_NPC_DISTANCE of (10, 5) and
        // opens NPC 1003 with mission 2001.
        Enter(2, 1, 4);
        UrlTrigger.Linkfun("AutoMis_2001");
        Run(3f);
        Assert.Equal(new uint[] { 1003, 2001 }, new[] { GUIManager.NpcPanel.npcid, GUIManager.NpcPanel.misid });
        Assert.True(Vector3.Distance(PlayerPos, new Vector3(10, 0, 5)) <= LogicConstants.OPEN_NPC_DISTANCE);
    }

    [Fact]
    public void A_vip_s_quest_runner_teleports_to_the_npc_on_another_map_and_goes_on_with_the_mission()
    {
        // For a VIP, the runner teleports to map 2 tile (10, 5) and opens the NPC within 0.5 s of
        // arriving. After the mission is accepted, it attacks monster 951 (mid 2002) on (8, 5)
        // within 1 s.
        Server.GameServer server = Enter(1, 2, 0);
        TestGame.Self(m => m.vip = 1);
        UrlTrigger.Linkfun("AutoMis_2001");
        Engine.Tick(0.1f);
        c2s_goto_map go = server.Last<c2s_goto_map>();
        Assert.Equal(new uint[] { 2, 10, 5 }, new[] { go.map_id, go.x, go.y });
        server.Push(new s2c_map_change { map_id = 2, x = 10, y = 5 });
        Run(0.5f);
        Assert.True(GUIManager.NpcPanel.IsShow());
        Assert.Equal(new uint[] { 1003, 2001 }, new[] { GUIManager.NpcPanel.npcid, GUIManager.NpcPanel.misid });
        Mon(951, 2002, 8, 5);
        server.Push(new s2c_accept_mis_res { misid = 2001 });
        Run(1f);
        Assert.Equal(951u, server.Last<c2s_cast_skill>().tar_iid);
    }

    /// <summary>The quest runner for mission 2001 from map 1, with its teleport declined: it walks to the NPC on map 2.</summary>
    static Server.GameServer WalkForMission2001()
    {
        Server.GameServer server = Enter(1, 17, 4);
        UrlTrigger.Linkfun("AutoMis_2001");
        Engine.Tick(0.1f);
        // Clicking cancel declines the teleport, so the runner walks to the portal from (17, 4) on
        // map 1.
        TestGame.Click(UIToolTipManager.Instance.dialogTip.cancelBtn);
        return server;
    }

    [Fact]
    public void A_walking_quest_runner_crosses_to_the_npc_on_another_map_and_opens_its_dialog()
    {
        // After crossing (tp 34) and arriving on (1, 4), the runner walks to NPC 1003, opens its
        // dialog and keeps AIActDoMission for 2001 current.
        Server.GameServer server = WalkForMission2001();
        Run(1f);
        Assert.Equal(34u, server.Last<c2s_ply_msg>().tp);
        server.Push(new s2c_map_change { map_id = 2, x = 1, y = 4 });
        Run(3f);
        Assert.Equal(new uint[] { 1003, 2001 }, new[] { GUIManager.NpcPanel.npcid, GUIManager.NpcPanel.misid });
        Assert.True(Vector3.Distance(PlayerPos, new Vector3(10, 0, 5)) <= LogicConstants.OPEN_NPC_DISTANCE);
        Assert.Equal(2001u, Assert.IsType<AIActDoMission>(Ai.curAct).MisId);
    }

    [Fact]
    public void A_walk_given_up_for_the_auto_fight_runs_no_arrival_on_a_later_map_change()
    {
        // Starting the auto fight replaces the walk and drops its stored arrival. So after the map
        // change the NPC panel stays closed and AIActAutoGame stays current.
        Server.GameServer server = WalkForMission2001();
        TestGame.Click(GUIManager.MainGUIPanel, "OnClickAutoGame");
        server.Push(new s2c_map_change { map_id = 2, x = 1, y = 4 });
        Run(3f);
        Assert.False(GUIManager.NpcPanel.IsShow());
        Assert.IsType<AIActAutoGame>(Ai.curAct);
    }

    [Fact]
    public void A_fly_link_to_an_npc_on_another_map_opens_its_dialog_without_the_quest_runner()
    {
        // The link opens the dialog for NPC 1003 and mission 2001 after the VIP teleport, and
        // GetCurAIDoMisId stays 0, so no mission runner was started.
        Server.GameServer server = Enter(1, 2, 0);
        TestGame.Self(m => m.vip = 1);
        UrlTrigger.Linkfun("fly_1003_2001");
        server.Push(new s2c_map_change { map_id = 2, x = 10, y = 5 });
        Run(0.5f);
        Assert.Equal(new uint[] { 1003, 2001 }, new[] { GUIManager.NpcPanel.npcid, GUIManager.NpcPanel.misid });
        Assert.Equal(0u, Ai.GetCurAIDoMisId());
    }

    [Fact]
    public void The_quest_runner_for_an_accepted_mission_fights_its_goal_monsters()
    {
        // Mission 1001 is in the accepted list before the runner starts.
        Server.GameServer server = Enter(1, 2, 0);
        TestGame.Self(m => m.camp = 1);
        server.Push(new s2c_mis_list { mis = { new msg_mis { id = 1001 } } });
        UrlTrigger.Linkfun("AutoMis_1001");
        // Five kills, each of a monster the runner finds in view once it is there; the fifth meets the goals.
        for (uint iid = 951; iid <= 955; iid++)
        {
            Run(0.5f);
            Mon(iid, 2001, 4, 0);
            Run(1f);
            Assert.Equal(iid, server.Last<c2s_cast_skill>()?.tar_iid);
            Assert.False(GUIManager.NpcPanel.IsShow());
            if (iid == 955) server.Push(new s2c_mis_state_res { miss = { new msg_mis_state { misid = 1001, state = 1 } } });
            server.Push(new s2c_mon_leave { iid = iid, killed = true });
        }
        Run(3f);
        Assert.Equal(new uint[] { 1001, 1001 }, new[] { GUIManager.NpcPanel.npcid, GUIManager.NpcPanel.misid });
        Assert.True(GUIManager.NpcPanel.IsShow());
    }

    [Fact]
    public void The_pools_are_built_under_the_root_at_start()
    {
        // The root holds 160 children. The highest names checked, headtext 99, itemtext 39,
        // delivery 9 and bossgrave 9, match pools of 100, 40, 10 and 10 numbered from zero, which
        // add up to 160.
        TestGame.Start();
        List<string> names = new List<string>();
        foreach (Transform t in Heads.mRootObj.transform)
        {
            names.Add(t.name);
        }
        Assert.Equal(160, names.Count);
        Assert.Contains("headtext 99", names);
        Assert.Contains("itemtext 39", names);
        Assert.Contains("delivery 9", names);
        Assert.Contains("bossgrave 9", names);
    }

    [Fact]
    public void A_player_in_view_gets_a_label_and_loses_it_when_gone()
    {
        // The label shows the name in white and the force icon for camp 1, and it follows the
        // character's CoreModel. s2c_ply_leave empties the slot, hides it and drops the player
        // from Recipients. AddHeadInfo with a null owner returns -1.
        Enter(1, 2, 0);
        BaseController bob = Ply(7001, "bob", 1);
        HeadTexInfo label = Label(bob);
        Assert.Equal("[ffffff]bob[-]", label.mLabelName.text);
        Assert.Equal("正", label.mForceIcon.spriteName);
        Assert.True(label.mForceIcon.enabled);
        Assert.Same(bob.CoreModel.transform, label.mOwner);
        NetworkManager.ClientHandle.Server.Push(new s2c_ply_leave { iid = 7001 });
        Assert.Null(label.mOwner);
        Assert.Equal(string.Empty, label.mLabelName.text);
        Assert.False(label.gameObject.activeSelf);
        Assert.False(PlayerManager.Instance.Recipients.ContainsKey(7001));
        // No owner: no slot.
        Assert.Equal(-1, Heads.AddHeadInfo(null, (int)ObjectType.RemoteCharacter, "x", 1u));
    }

    [Fact]
    public void Names_are_coloured_by_kind_and_alliance()
    {
        // Each label's colour comes from its kind: the player's own name is ff0000, the NPC's is
        // ff0000 too, and each monster has its own colour tag. A player who joins the team turns
        // 00ff00, and HeadInfoShowModeChange swaps the shown text while keeping that colour.
        Enter(1, 2, 0);
        Assert.Equal("[ff0000]me[-]", Label(PlayController.Instance).mLabelName.text);
        Assert.Equal("[E40E04FF]山贼[-]", Label(Mon(911, 2001, 4, 4)).mLabelName.text);
        Assert.Equal("[E0FF56FF]野狼[-]", Label(Mon(912, 2002, 5, 4)).mLabelName.text);
        NPCController npc = NpcManager.Instance.GetNpc(1001);
        Assert.Equal("[ff0000]李老汉[-]", Label(npc).mLabelName.text);
        BaseController mate = Ply(7002, "amy");
        NetworkManager.ClientHandle.Server.Push(new s2c_team_info { tid = 1, plys = { new team_teammate { cid = 7102, name = "amy" } } });
        Assert.Equal("[00ff00]amy[-]", Label(mate).mLabelName.text);
        Heads.HeadInfoShowModeChange(mate, true, "A");
        Assert.Equal("[00ff00]A[-]", Label(mate).mLabelName.text);
        // No slot (the monster left): nothing changes.
        MonsterController gone = Mon(913, 2001, 6, 4);
        int index = gone.mHeadInfoIndex;
        NetworkManager.ClientHandle.Server.Push(new s2c_mon_leave { iid = 913 });
        Heads.UpdateName(gone, "x");
        Assert.Equal(string.Empty, Heads.mHeadInfos[index].mLabelName.text);
    }

    [Fact]
    public void Teammates_enemy_players_and_friendly_monsters_come_from_the_server()
    {
        // With the player in camp 2, teammate amy (cid 7104 = 7004 + 100) is green and bob of camp
        // 1 is 00b4ff. Leaving the team makes amy an enemy, a camp-0 player gets no alliance, and
        // a friendly monster shows in ff0000.
        Server.GameServer server = Enter(1, 2, 0);
        TestGame.Self(m => m.camp = 2);
        server.Push(new s2c_team_info { tid = 1, plys = { new team_teammate { cid = 7104, name = "amy" } } });
        BaseController mate = Ply(7004, "amy", 1);
        BaseController foe = Ply(7005, "bob", 1);
        Assert.Equal(new[] { "[00ff00]amy[-]", "[00b4ff]bob[-]" }, new[] { Label(mate).mLabelName.text, Label(foe).mLabelName.text });
        server.Push(new s2c_leave_team { cid = 7104 });
        Assert.Equal(AllianceType.EnemyCharacter, mate.allianceType);
        Assert.Equal(AllianceType.None, Ply(7006, "cid").allianceType);
        Assert.Equal(new[] { "[ff0000]山贼[-]", "[E40E04FF]山贼[-]" }, new[] { Label(Mon(911, 2001, 4, 4, true)).mLabelName.text, Label(Mon(912, 2001, 5, 4)).mLabelName.text });
    }

    [Fact]
    public void Players_in_view_turn_friend_or_foe_with_the_players_own_camp()
    {
        // bob is camp 1. When the player's own camp changes from 2 to 1, bob's label turns from
        // the enemy colour to white without any message about bob.
        Enter(1, 2, 0);
        TestGame.Self(m => m.camp = 2);
        BaseController bob = Ply(7005, "bob", 1);
        Assert.Equal("[00b4ff]bob[-]", Label(bob).mLabelName.text);
        TestGame.Self(m => m.camp = 1);
        Assert.Equal("[ffffff]bob[-]", Label(bob).mLabelName.text);
    }

    [Fact]
    public void Guild_vip_wuxun_and_title_parts()
    {
        // The guild line is green when the clan matches the player's clanid 5, and red for clan 6
        // after pk state 1. The shown text is reshaped from the name passed in, and clan 0 hides
        // the line. Force 2 swaps the icon, VIP level 0 hides the VIP icon and level 3 shows it,
        // and the title icon is shown or hidden by its flag.
        Server.GameServer server = Enter(1, 2, 0);
        BaseController bc = Ply(7003, "bob");
        HeadTexInfo label = Label(bc);
        TestGame.Self(m => m.clanid = 5);
        Heads.UpdateSchool(bc, "青龙", 5);
        Assert.Equal("[00ff00]<青龙>[-]", label.mLabelSchool.text);
        Assert.True(label.mLabelSchool.enabled);
        server.Push(new s2c_pk_state_res { pk_state = 1 });
        Heads.UpdateSchool(bc, "白虎倪堂", 6);
        Assert.Equal("[ff0000]<白虎>堂[-]", label.mLabelSchool.text);
        // Clan id 0: hidden.
        Heads.UpdateSchool(bc, "白虎", 0);
        Assert.False(label.mLabelSchool.enabled);
        Heads.UpdateForce(bc, 2);
        Assert.Equal("邪", label.mForceIcon.spriteName);
        Heads.UpdateVip(bc, true, 0);
        Assert.False(label.mVipIcon.enabled);
        Heads.UpdateVip(bc, true, 3);
        Assert.True(label.mVipIcon.enabled);
        Heads.UpdateWuxun(bc, "校尉");
        Assert.True(label.mLabelWuxun.enabled);
        Assert.Equal("校尉", label.mLabelWuxun.text);
        Heads.UpdateTitles(bc, true, "title_7");
        Assert.Equal("title_7", label.mTitleIcons[0].spriteName);
        Assert.True(label.mTitleIcons[0].gameObject.activeSelf);
        Heads.UpdateTitles(bc, false, "title_7");
        Assert.False(label.mTitleIcons[0].gameObject.activeSelf);
    }

    [Fact]
    public void A_new_label_shows_its_guild_line_by_the_guild_not_the_force()
    {
        // A guild name passed to AddHeadInfo shows the guild line even with force 0. With no guild
        // name, force 1 leaves the line hidden.
        Enter(1, 2, 0);
        GameObject owner = new GameObject("o");
        HeadTexInfo label = Heads.mHeadInfos[Heads.AddHeadInfo(owner, (int)ObjectType.RemoteCharacter, "bob", 0u, false, -1, 0, "青龙")];
        Assert.True(label.mLabelSchool.enabled);
        label = Heads.mHeadInfos[Heads.AddHeadInfo(new GameObject("p"), (int)ObjectType.RemoteCharacter, "amy", 1u)];
        Assert.False(label.mLabelSchool.enabled);
    }

    [Fact]
    public void Labels_follow_their_owners_and_are_freed_with_them()
    {
        // The monster on (6, 3) gets a label placed at x 6 and a height of 2.2, and the drop on
        // (12, 6) gets an item label at x 12.
        Server.GameServer server = Enter(1, 2, 0);
        MonsterController mon = Mon(921, 2001, 6, 3);
        server.Push(new s2c_drop_items { items = { new dropItem { dpid = 31, x = 12, y = 6, itm = new msg_itm { id = 5010, cnt = 1 } } } });
        Engine.Tick(0.1f);
        HeadTexInfo label = Label(mon);
        Assert.True(label.gameObject.activeSelf);
        Assert.Equal(new[] { 6f, 2.2f, 0f }, new[] { label.transform.localPosition.x, (float)System.Math.Round(label.transform.localPosition.y, 3), label.transform.localPosition.z });
        HeadTexInfo item = Heads.m_itemInfo[Heads.m_list.Single()];
        Assert.Equal("弹劾令", item.mLabelName.text);
        Assert.Equal(12f, item.transform.localPosition.x);
        // Hiding the monster's model hides its label on the next tick. Removing the drop frees the
        // item slot within 0.3 s, so m_list empties and the label loses its owner.
        mon.CoreModel.SetActive(false);
        Engine.Tick(0.1f);
        Assert.False(label.gameObject.activeSelf);
        server.Push(new s2c_rmv_drop_items { dpids = { 31 } });
        Run(0.3f);
        Assert.Empty(Heads.m_list);
        Assert.Null(item.mOwner);
        // No player manager: nothing moves.
        mon.CoreModel.SetActive(true);
        PlayerManager manager = PlayerManager.Instance;
        // With no PlayerManager, LateUpdate leaves labels untouched, so the label stays hidden
        // even though the model is active again. The instance is put back before the assert.
        PlayerManager.Instance = null;
        Heads.SendMessage("LateUpdate");
        PlayerManager.Instance = manager;
        Assert.False(label.gameObject.activeSelf);
    }

    [Fact]
    public void Portals_drops_and_boss_graves_get_their_labels()
    {
        // The map's single portal has its label from the start. Killing monster 931 adds a boss
        // grave label with the monster's name. A new monster of the same kind on the same spot
        // removes the grave within 0.3 s. A null owner gives -1 for both grave and item labels.
        Enter(1, 2, 0);
        HeadTexInfo portal = Heads.m_deliveryheadinfo[Heads.m_deliveryList.Single()];
        Assert.Equal("落霞谷", portal.mLabelName.text);
        Mon(931, 2001, 8, 0);
        NetworkManager.ClientHandle.Server.Push(new s2c_mon_leave { iid = 931, killed = true });
        HeadTexInfo grave = Heads.m_bossgraveheadinfo[Heads.m_bossgraveyList.Single()];
        Assert.Equal("山贼", grave.mLabelName.text);
        Assert.Equal("已被击杀", grave.mLabelWuxun.text);
        Mon(932, 2001, 8, 0);
        Run(0.3f);
        Assert.Empty(Heads.m_bossgraveyList);
        // No owner.
        Assert.Equal(-1, Heads.AddHeadInfo_bossgrave(null, "x", null));
        Assert.Equal(-1, Heads.AddHeadInfo_item(null, "x", null));
    }

    [Fact]
    public void Removing_an_item_label_clears_what_its_name_kept()
    {
        Enter(1, 2, 0);
        // A title list kept under the item's name must go when that item label is removed.
        int index = Heads.AddHeadInfo_item(new GameObject("d"), "弹劾令", null);
        Heads.mTitleName["弹劾令"] = new List<int> { 1 };
        Heads.RemoveHeadInfo_item(index);
        Assert.False(Heads.mTitleName.ContainsKey("弹劾令"));
    }

    [Fact]
    public void The_pet_says_a_tip_of_the_player_level()
    {
        // The player is level 10 from Enter. After pet 3 is set, ElfSpeak shows one of two tips
        // for that level; passing false hides the bubble.
        Enter(1, 2, 0).Push(new s2c_pet_change { petid = 3 });
        BaseController pet = PlayController.Instance.components.petMgr.baobaocontroller;
        Heads.ElfSpeak(pet, true);
        Engine.Tick(0.1f);
        Assert.Contains(Heads.EffSpeak.text, new[] { "快去做任务吧", "记得领取每日福利" });
        Assert.True(Heads.EffSpeak.gameObject.activeInHierarchy);
        // Cannot speak: hidden.
        Heads.ElfSpeak(pet, false);
        Assert.False(Heads.EffSpeak.gameObject.activeInHierarchy);
    }

    [Fact]
    public void Speech_bubbles_show_for_their_time_and_stop()
    {
        // An unknown talk key shows nothing. npc_hello shows its text with the bubble sprite, and
        // it is gone by 3.2 s. HeadSpeakByParam shows the text for the key given, and
        // StopHeadSpeak ends it before its time.
        Enter(1, 2, 0);
        NPCController npc = NpcManager.Instance.GetNpc(1001);
        HeadTexInfo label = Label(npc);
        // An unknown key: nothing.
        Heads.HeadSpeakByTalkConfig(npc, "nothing");
        Assert.False(label.mLableSpeak.enabled);
        Heads.HeadSpeakByTalkConfig(npc, "npc_hello");
        Assert.Equal("欢迎来到这里", label.mLableSpeak.text);
        Assert.True(label.mSpriteSpeak.enabled);
        Run(3.2f);
        Assert.False(label.mLableSpeak.enabled);
        Heads.HeadSpeakByParam(npc, "hello", 5);
        Assert.Equal("我们出发吧", label.mLableSpeak.text);
        Heads.StopHeadSpeak(npc);
        Assert.False(label.mLableSpeak.enabled);
    }
}
