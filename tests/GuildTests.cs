/*
 * Drives the guild panel through a scripted game server and checks what it shows and what requests
 * it sends. StartInGuild starts a game as player 7 in guild 3, then pushes the guild info, the
 * member list and the player's own guild values, in that order. Each test then opens the panel
 * from the HUD and clicks buttons, or calls page methods directly. Server.Requests and
 * server.Last<T>() record the client's requests, and server.Push feeds answers back. Tests also
 * advance the clock with Engine.Tick and read results from labels, sprites and the shared tooltip.
 */
using System.Collections.Generic;
using System.Linq;
using NetSocket.Request;
using UnityEngine;
using Xunit;

public class GuildTests
{
    /// <summary>
    /// Player ids used everywhere. Boss is the leader's cid and the target that the impeach request
    /// must name.
    /// </summary>
    const uint Me = 7, Boss = 9;

    /// <summary>The player "me" (cid 7) in guild 3 with the given rank; boss (cid 9) leads unless the player does.</summary>
    static Server.GameServer StartInGuild(int rank, uint bossOffSeconds = 4 * 86400)
    {
        // The server state is pushed in the order the page needs it: guild info, then members,
        // then the player's own guild values.
        Server.GameServer server = TestGame.Start(m => { m.cid = Me; m.clanid = 3; });
        server.Push(new s2c_get_clan_info_res { clanid = 3, info = new clan_base_info { lvl = 3, clname = "Wolves", name = "boss", board = "hold the pass", direct_join = 1, max_mbr = 30 } });
        List<clan_plysC> plys = new List<clan_plysC>
        {
            new clan_plysC { cid = Me, name = "old name", clanc = (uint)rank },
            new clan_plysC { cid = 11, name = "guard", clanc = ClanData.HUFA },
        };
        // When the player is the leader, no separate boss entry is added, so the player's own
        // entry is the leader.
        if (rank != ClanData.LEADER)
        {
            // The server clock is in milliseconds, so it is divided by 1000 before the offset is
            // subtracted. The default offset is 4 × 86400 = 345600 s. The impeach test passes
            // 259200 s, which is exactly three days.
            uint off = (uint)(NetSocket.Connection.cur_server_tm / 1000) - bossOffSeconds;
            plys.Insert(0, new clan_plysC { cid = Boss, name = "boss", clanc = ClanData.LEADER, lastlogoff = off });
        }
        // Pads the list to 12 members with rank 5 so the member label reads "12[-]/30". With the
        // boss present the count starts at 3, so this adds cids 23 to 31, named m3 to m11. Without
        // the boss it adds cids 22 to 31.
        while (plys.Count < 12)
        {
            plys.Add(new clan_plysC { cid = (uint)(20 + plys.Count), name = "m" + plys.Count, clanc = 5 });
        }
        server.Push(new s2c_clan_plys_res { plys = plys });
        // Both values are 120, above the price of 100 for the first shop tile. The buy tests rely
        // on this.
        server.Push(new s2c_self_clan_info_res { info = new self_clan_infoC { clana = 120, clang = 120 } });
        return server;
    }

    /// <summary>Opens the guild panel as the HUD's guild icon does.</summary>
    static myClanpage Open()
    {
        TestGame.Click(GUIManager.MainGUIPanel.IconAllBtn[9]);
        // Returns the panel's own-guild subpage, which is the object most tests assert on.
        return GUIManager.ClanPanel._myClan;
    }

    static string Tip()
    {
        // The text of the last popup tip, used to check refusal messages.
        return UIToolTipManager.Instance.popTipLabel.text;
    }

    static string Slot(int i, string part)
    {
        // Reads child i of the honour list. "picture" reads a sprite name, and any other part
        // reads a label.
        Transform slot = GUIManager.ClanPanel._myClan.honourlist.transform.GetChild(i);
        return part == "picture" ? slot.Find(part).GetComponent<UISprite>().spriteName : slot.Find(part).GetComponent<UILabel>().text;
    }

    [Fact]
    public void Guild_icon_opens_the_page_filled_from_the_guild()
    {
        StartInGuild(ClanData.PRESBYTER);
        myClanpage page = Open();
        Assert.True(GUIManager.ClanPanel.IsShow());
        Assert.True(page.gameObject.activeSelf);
        // The member label counts the 12 padded members against max_mbr 30.
        Assert.Equal(new[] { "3", "Wolves", "boss", "hold the pass", "12[-]/30" },
            new[] { page.Clanlvl.text, page.ClanName.text, page.Leader.text, page.announcement.text, page.Member.text });
        // direct_join 1 turns the join toggle on.
        Assert.True(page.direciton.value);
        // A PRESBYTER is shown the impeach button because someone else leads.
        Assert.True(page.btn_impeach.activeSelf);

        page.Clanlvl.text = "kept";
        // A null info must leave every label as it was.
        page._SetSelfClanInfo(null);
        Assert.Equal("kept", page.Clanlvl.text);
    }

    [Fact]
    public void Rank_sets_the_buttons()
    {
        StartInGuild(ClanData.LEADER);
        myClanpage page = Open();
        // Button order is write, dissolve, join toggle, rename, quit. The leader gets all but
        // quit.
        Assert.Equal(new[] { true, true, true, true, false },
            new[] { page.btn_Writebtn, page.btn_dissolution, page.ridiobutton, page.changeNameBtn, page.btn_quit }.Select(g => g.activeSelf));
        Assert.False(page.btn_impeach.activeSelf);
        // The leader label shows the player's name "me", not the "old name" entry in the member
        // list.
        Assert.Equal("me", page.Leader.text);

        page.SetSelfClanFunBtn(ClanData.PRESBYTER);
        Assert.Equal(new[] { true, false, true, false, true },
            new[] { page.btn_Writebtn, page.btn_dissolution, page.ridiobutton, page.changeNameBtn, page.btn_quit }.Select(g => g.activeSelf));

        // Rank 5, the padding rank, keeps only the quit button.
        page.SetSelfClanFunBtn(5);
        Assert.Equal(new[] { false, false, false, false, true },
            new[] { page.btn_Writebtn, page.btn_dissolution, page.ridiobutton, page.changeNameBtn, page.btn_quit }.Select(g => g.activeSelf));
    }

    [Fact]
    public void Honour_list_shows_the_ranked_members()
    {
        StartInGuild(ClanData.PRESBYTER);
        myClanpage page = Open();
        // Slots run leader, PRESBYTER, HUFA. The player's slot shows "me" instead of the list's
        // "old name".
        Assert.Equal(new[] { "首领", "[ff3838]首领[-]", "boss" }, new[] { Slot(0, "picture"), Slot(0, "job"), Slot(0, "name") });
        Assert.Equal(new[] { "副首领", "[ff8c00]副首领[-]", "me" }, new[] { Slot(1, "picture"), Slot(1, "job"), Slot(1, "name") });
        Assert.Equal(new[] { "护法", "护法", "guard" }, new[] { Slot(2, "picture"), Slot(2, "job"), Slot(2, "name") });
        Transform list = page.honourlist.transform;
        // Only three members hold ranks, so the fourth slot is hidden. The rank 5 padding never
        // appears here.
        Assert.False(list.GetChild(3).gameObject.activeSelf);

        // An empty list hides every slot.
        page.setHonour(new List<clan_plysC>());
        Assert.DoesNotContain(Enumerable.Range(0, list.childCount), i => list.GetChild(i).gameObject.activeSelf);
    }

    [Fact]
    public void Disband_asks_then_sends_and_is_refused_in_a_level()
    {
        Server.GameServer server = StartInGuild(ClanData.LEADER);
        myClanpage page = Open();
        ToolDialogTip dialog = UIToolTipManager.Instance.dialogTip;
        TestGame.Click(page.btn_dissolution);
        Assert.Equal("确定要解散军团吗？", dialog.text.text);
        // Nothing is sent until the dialog is confirmed.
        Assert.Empty(server.Requests.OfType<c2s_dismis_clan>());
        TestGame.Click(dialog.okBtn);
        Assert.Single(server.Requests.OfType<c2s_dismis_clan>());

        // Entering level 702 blocks disbanding. The tip replaces the dialog.
        server.Push(new s2c_enter_lvl_res { ltpid = 702 });
        TestGame.Click(page.btn_dissolution);
        Assert.Equal("副本中不能解散军团", Tip());
        Assert.False(dialog.gameObject.activeSelf);
    }

    [Fact]
    public void Leave_asks_then_sends_and_is_refused_in_a_level()
    {
        Server.GameServer server = StartInGuild(ClanData.PRESBYTER);
        myClanpage page = Open();
        ToolDialogTip dialog = UIToolTipManager.Instance.dialogTip;
        TestGame.Click(page.btn_quit);
        Assert.Equal("确定要退出军团吗？", dialog.text.text);
        TestGame.Click(dialog.okBtn);
        Assert.Single(server.Requests.OfType<c2s_leave_clan>());

        server.Push(new s2c_enter_lvl_res { ltpid = 702 });
        TestGame.Click(page.btn_quit);
        Assert.Equal("副本中不能退出军团", Tip());
        Assert.False(dialog.gameObject.activeSelf);
    }

    [Fact]
    public void Join_setting_follows_the_toggle()
    {
        Server.GameServer server = StartInGuild(ClanData.LEADER);
        myClanpage page = Open();
        // Opening the page must not send the join setting.
        Assert.Empty(server.Requests.OfType<c2s_clan_direct_join>());
        TestGame.Click(page.direciton.gameObject);
        Assert.False(page.direciton.value);
        // Each click flips the toggle and sends the new value: 0, then 1.
        Assert.Equal(0, server.Last<c2s_clan_direct_join>().direct_join);
        TestGame.Click(page.direciton.gameObject);
        Assert.Equal(1, server.Last<c2s_clan_direct_join>().direct_join);
    }

    [Fact]
    public void Notice_is_saved_trimmed_or_refused_when_too_long()
    {
        Server.GameServer server = StartInGuild(ClanData.LEADER);
        myClanpage page = Open();
        Assert.False(page.WritePage.activeSelf);
        TestGame.Click(page.btn_Writebtn);
        Assert.True(page.WritePage.activeSelf);
        // 61 characters is refused with a tip. The editor stays open and nothing is sent.
        page._write.text = new string('长', 61);
        TestGame.Click(page, "WritePage/SaveNotice");
        Assert.Equal("内容过长", Tip());
        Assert.True(page.WritePage.activeSelf);
        Assert.Empty(server.Requests.OfType<c2s_change_clan_info>());

        page._write.text = "  meet at nine  ";
        TestGame.Click(page, "WritePage/SaveNotice");
        c2s_change_clan_info sent = server.Last<c2s_change_clan_info>();
        // The notice goes out as tp 2 with surrounding spaces trimmed, and the editor closes.
        Assert.Equal((2u, "meet at nine"), (sent.tp, sent.text));
        Assert.False(page.WritePage.activeSelf);

        TestGame.Click(page.btn_Writebtn);
        // Cancel clears the text and closes the editor.
        TestGame.Click(page, "WritePage/CanelSave");
        Assert.Equal("", page._write.text);
        Assert.False(page.WritePage.activeSelf);
    }

    [Fact]
    public void Impeach_uses_the_item_or_offers_to_buy_it_once_the_leader_is_away_three_days()
    {
        Server.GameServer server = StartInGuild(ClanData.PRESBYTER, 259200);
        myClanpage page = Open();
        Assert.False(page.FireLeaderPage.activeSelf);
        TestGame.Click(page.btn_impeach);
        Assert.True(page.FireLeaderPage.activeSelf);
        // At exactly three days away the impeach is refused, and the shop pad is not offered.
        TestGame.Click(page, "FireLeaderPage/_fireClanLeader");
        Assert.Equal("无法弹劾军团长", Tip());
        ToolShopSecondPad shop = UIToolTipManager.Instance.shopSecondPad;
        Assert.False(shop.gameObject.activeSelf);

        // Ten seconds on, the leader has been away more than three days.
        Engine.Tick(10f);
        // The player holds no impeach item, so the shop pad is offered instead of sending the
        // impeach request.
        TestGame.Click(page, "FireLeaderPage/_fireClanLeader");
        Assert.True(shop.gameObject.activeSelf);
        Assert.Empty(server.Requests.OfType<c2s_fire_clan_leader>());
        TestGame.Click(shop.buyBtn);
        c2s_buy_item buy = server.Last<c2s_buy_item>();
        // The shop pad buys with mktp 1, unlike the guild shop's mktp 4.
        Assert.Equal((5010u, 1u, 1u), (buy.tpid, buy.cnt, buy.mktp));

        // Once the bought item arrives in the bag, the impeach request goes out on its own and
        // names the leader's cid and the item tpid.
        server.Push(new s2c_item_change { add = { new BaseItemInfo { id = 100, tpid = 5010, cnt = 1 } } });
        server.Push(new s2c_buy_item_res { res = 1, itms = { new EquipInfo { id = 100, tpid = 5010, cnt = 1 } } });
        c2s_fire_clan_leader fire = server.Last<c2s_fire_clan_leader>();
        Assert.Equal((Boss, 5010u), (fire.cid, fire.tpid));
        // With the item now in the bag, a second click impeaches directly and buys nothing.
        TestGame.Click(page, "FireLeaderPage/_fireClanLeader");
        Assert.Equal(2, server.Requests.OfType<c2s_fire_clan_leader>().Count());
        Assert.Single(server.Requests.OfType<c2s_buy_item>());
        TestGame.Click(page, "FireLeaderPage/closeFireLeaderPage");
        Assert.False(page.FireLeaderPage.activeSelf);
    }

    [Fact]
    public void Chat_and_rename_open_their_panels()
    {
        StartInGuild(ClanData.LEADER);
        myClanpage page = Open();
        TestGame.Click(page.changeNameBtn);
        Assert.True(GUIManager.ChangeNamePanel.IsShow());
        // Rename opens on its second tab.
        Assert.True(GUIManager.ChangeNamePanel.tabs[1].value);
        TestGame.Click(page, "GoToChatRoom");
        Assert.True(GUIManager.chattingroomPanel.IsShow());
        // Going to chat closes the guild panel.
        Assert.False(GUIManager.ClanPanel.IsShow());
    }

    [Fact]
    public void Shop_tiles_show_price_stock_or_the_guild_level_needed()
    {
        StartInGuild(ClanData.PRESBYTER);
        Open();
        ClanPanel panel = GUIManager.ClanPanel;
        TestGame.Click(panel, "OpenShop");
        template_clan_shop tile = panel.shopTiles[0];
        // Tile 0 is affordable: its price of 100 is below the player's 120, and 3 remain in stock.
        Assert.Equal(new[] { "[00b4ff]弹劾令", "[00ff00]100", "[693719]剩余数量：[693719]3" }, new[] { tile.attrName.text, tile.cost.text, tile.state.text });
        Assert.True(tile.btn_up.enabled);
        Assert.Single(tile.itemParent.GetComponentsInChildren<GuiBagItem>());

        template_clan_shop locked = panel.shopTiles[1];
        // Tile 1 needs guild level 4 and the guild is level 3, so it shows the level and cannot be
        // bought.
        Assert.Equal("[C7BA9C]4[693719]级军团解锁[-]", locked.state.text);
        Assert.False(locked.btn_up.enabled);
        // Only two shop items exist, so the third tile is hidden.
        Assert.False(panel.shopTiles[2].gameObject.activeSelf);
    }

    [Fact]
    public void Buy_sends_the_guild_shop_purchase_or_tips_when_too_poor()
    {
        Server.GameServer server = StartInGuild(ClanData.PRESBYTER);
        Open();
        TestGame.Click(GUIManager.ClanPanel, "OpenShop");
        template_clan_shop tile = GUIManager.ClanPanel.shopTiles[0];
        TestGame.Click(tile.btn_up.gameObject);
        c2s_buy_item buy = server.Last<c2s_buy_item>();
        // A guild shop purchase goes with npcid 0 and mktp 4.
        Assert.Equal((0u, 5010u, 1u, 4u), (buy.npcid, buy.tpid, buy.cnt, buy.mktp));

        // Dropping the player's values to 80, below the price of 100, turns the next click into a
        // tip. No second request is sent.
        server.Push(new s2c_self_clan_info_res { info = new self_clan_infoC { clana = 80, clang = 80 } });
        TestGame.Click(tile.btn_up.gameObject);
        Assert.Equal("军团贡献不足", Tip());
        Assert.Single(server.Requests.OfType<c2s_buy_item>());
    }

    [Fact]
    public void Buy_waits_for_the_players_guild_values()
    {
        // Without the player's own guild values, the buy button stays disabled and a click sends
        // nothing.
        Server.GameServer server = TestGame.Start(m => { m.cid = Me; m.clanid = 3; });
        server.Push(new s2c_get_clan_info_res { clanid = 3, info = new clan_base_info { lvl = 3, max_mbr = 30 } });
        Open();
        TestGame.Click(GUIManager.ClanPanel, "OpenShop");
        template_clan_shop tile = GUIManager.ClanPanel.shopTiles[0];
        Assert.False(tile.btn_up.enabled);
        TestGame.Click(tile.btn_up.gameObject);
        Assert.Null(server.Last<c2s_buy_item>());
    }

    [Fact]
    public void Skill_tiles_show_the_config_skills_at_the_learned_levels_and_refresh_on_the_upgrade_answer()
    {
        Server.GameServer server = StartInGuild(ClanData.PRESBYTER);
        // Skill levels pushed before the panel opens still show when it opens.
        server.Push(new s2c_skills_res { skills = { new skillsInfo { skid = 5, lvl = 1 } } });
        Open();
        ClanPanel panel = GUIManager.ClanPanel;
        TestGame.Click(panel, "OpenSkill");
        template_clan_skill tile = panel.skillTiles[0];
        // Skill 5 is at level 1 of 2, costs 200 and gives the bonus shown.
        Assert.Equal(new[] { "生命", "1 / 2级", "200", "生命+[00ff00]150[-]" }, new[] { tile.attrName.text, tile.attrValue.text, tile.cost.text, tile.state.text });
        // The second skill is unlearned and locked until guild level 4.
        Assert.Equal(new[] { "0 / 1级", "[ff3838]4级军团解锁[-]" }, new[] { panel.skillTiles[1].attrValue.text, panel.skillTiles[1].state.text });
        Assert.False(panel.skillTiles[2].gameObject.activeSelf);

        TestGame.Click(tile.btn_up.gameObject);
        Assert.Equal(5u, server.Last<c2s_skill_up>().skid);
        server.Push(new s2c_skills_res { skills = { new skillsInfo { skid = 5, lvl = 2 } } });
        // The upgrade answer alone refreshes the tile. At 2 of 2 it shows as maxed.
        Assert.Equal(new[] { "2 / 2级", "已满级" }, new[] { tile.attrValue.text, tile.maxUp.text });
    }

    [Fact]
    public void A_skill_locked_before_the_guild_levels_up_can_be_upgraded_after_the_refill()
    {
        Server.GameServer server = StartInGuild(ClanData.PRESBYTER);
        Open();
        ClanPanel panel = GUIManager.ClanPanel;
        TestGame.Click(panel, "OpenSkill");
        // A locked skill sends no upgrade.
        TestGame.Click(panel.skillTiles[1].btn_up.gameObject);
        Assert.Null(server.Last<c2s_skill_up>());
        // The guild reaches level 4. Reopening the skill tab rebuilds the tiles, so the same
        // button now sends.
        server.Push(new s2c_get_clan_info_res { clanid = 3, info = new clan_base_info { lvl = 4, clname = "Wolves", name = "boss", max_mbr = 30 } });
        TestGame.Click(panel, "OpenSkill");
        TestGame.Click(panel.skillTiles[1].btn_up.gameObject);
        Assert.NotNull(server.Last<c2s_skill_up>());
    }

    [Fact]
    public void Guild_tasks_that_arrive_with_the_panel_closed_show_when_it_opens()
    {
        Server.GameServer server = StartInGuild(ClanData.PRESBYTER);
        // Tasks pushed while the panel is closed are kept and shown when it opens.
        server.Push(new s2c_get_clan_task_res { tasks = { new msg_clan_task { str = "kill 5", qual = 3 } } });
        Open();
        template_clan_task tile = GUIManager.ClanPanel._clanTask.taskTiles[0];
        Assert.Equal("[00ff00]kill 5", tile._desc.text);
        // With qual 3, the third star sprite is filled and the fourth is empty.
        Assert.Equal(new[] { "星星1", "星星1空" }, tile.stars.GetComponentsInChildren<UISprite>(true).Skip(2).Take(2).Select(st => st.spriteName));
    }

    [Fact]
    public void Task_tiles_show_the_days_guild_tasks_and_picking_one_shows_it()
    {
        Server.GameServer server = StartInGuild(ClanData.PRESBYTER);
        Open();
        ClanTaskPage page = GUIManager.ClanPanel._clanTask;
        // Asking for tasks sends the request. Until the answer arrives, picking a tile shows an
        // empty description.
        page.GetClanTask();
        Assert.NotNull(server.Last<c2s_get_clan_task>());
        template_clan_task[] tiles = page.taskTiles;
        TestGame.Click(tiles[0].gameObject);
        Assert.Equal("", page.taskDesc.text);

        server.Push(new s2c_get_clan_task_res { fincnt = 1, tasks = { new msg_clan_task { str = "kill 5", qual = 3, accept = true, complete = true }, new msg_clan_task { str = "talk", qual = 2 } } });
        // An accepted and completed task gets the other colour and the claimable state. Its fourth
        // star is empty, as with qual 3 above.
        Assert.Equal(new[] { "[5bff2f]kill 5", "可领取", "星星1空" }, new[] { tiles[0]._desc.text, tiles[0].state.spriteName, tiles[0].stars.GetComponentsInChildren<UISprite>()[3].spriteName });
        Assert.Equal("[00ff00]talk", tiles[1]._desc.text);
        // An unaccepted task hides its state sprite.
        Assert.False(tiles[1].state.gameObject.activeSelf);
        Assert.False(tiles[2].gameObject.activeSelf);
        // The first task is selected when the answer arrives, and clicking another tile switches
        // the description.
        Assert.Equal("kill 5", page.taskDesc.text);
        TestGame.Click(tiles[1].gameObject);
        Assert.Equal("talk", page.taskDesc.text);
    }

    [Fact]
    public void Guild_info_reads_board_and_join_setting_by_their_values()
    {
        StartInGuild(ClanData.LEADER);
        myClanpage page = Open();
        // An empty board and a null board both show the placeholder. Only direct_join 1 turns the
        // toggle on, so 0 and 2 leave it off.
        page._SetSelfClanInfo(new clan_base_info { lvl = 2, board = "", direct_join = 0 });
        Assert.Equal("军团暂无公告", page.announcement.text);
        Assert.False(page.direciton.value);
        page._SetSelfClanInfo(new clan_base_info { lvl = 2, board = null, direct_join = 2 });
        Assert.Equal("军团暂无公告", page.announcement.text);
        Assert.False(page.direciton.value);
    }

    [Fact]
    public void Shop_tile_with_no_stock_left_shows_a_red_zero_and_cannot_buy()
    {
        StartInGuild(ClanData.PRESBYTER);
        Open();
        template_clan_shop tile = GUIManager.ClanPanel.shopTiles[0];
        // Zero stock shows a red 0 and disables buying, even though the price fits.
        tile.InitData(APP.createGroup("tpid", 5010, "clang", 100, "left_cnt", 0, "clanlvl", 1));
        Assert.Equal("[693719]剩余数量：[F02B2B]0", tile.state.text);
        Assert.False(tile.btn_up.enabled);
        // A price of 130 is above the player's 120 and shows red. The button stays enabled because
        // stock remains.
        tile.InitData(APP.createGroup("tpid", 5010, "clang", 130, "left_cnt", 2, "clanlvl", 1));
        Assert.Equal("[ff0000]130", tile.cost.text);
        Assert.True(tile.btn_up.enabled);
    }

    [Fact]
    public void Guild_info_of_another_guild_is_asked_once_and_answered_to_its_caller()
    {
        Server.GameServer server = StartInGuild(ClanData.LEADER);
        List<string> got = new List<string>();
        // Another guild's info is requested from the server, and the callback waits for the
        // answer.
        GameDataManager.clanData.get_claninfo_by_clanid(8, (id, info) => got.Add(id + info.clname));
        Assert.Equal(8u, server.Last<c2s_get_clan_info>().clanid);
        Assert.Empty(got);
        server.Push(new s2c_get_clan_info_res { clanid = 8, info = new clan_base_info { clname = "Bears" } });
        // The second ask is answered from the cache. Both callbacks get the info, and only one
        // request goes out.
        GameDataManager.clanData.get_claninfo_by_clanid(8, (id, info) => got.Add(id + info.clname));
        Assert.Equal(new[] { "8Bears", "8Bears" }, got);
        Assert.Single(server.Requests.OfType<c2s_get_clan_info>());
        // Caching the other guild must not replace the player's own guild info.
        Assert.Equal("Wolves", GameDataManager.clanData.GetClanBaseInfo().clname);
    }
}
