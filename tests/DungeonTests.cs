/*
 * Exercises the dungeon panel Pad_CopyMap against a fake game server. Tests push s2c replies, set
 * the player's level, open the panel from the HUD, then click tabs, cards and buttons and read
 * back labels and the c2s requests sent. The panel has a tower tab (NineContent with its sweep
 * list and reward popup) and single and team tabs of dungeon cards. Picking a card opens a lower
 * bar of difficulty cards with entry, sweep and item buying. Replies are mostly pushed before
 * opening, because the panel draws from what it holds when shown. The helpers Pad, Open, Tower and
 * Gem build these common starting states.
 */
using System.Collections.Generic;
using System.Linq;
using Cross;
using NetSocket.Request;
using UnityEngine;
using Xunit;

public class DungeonTests
{
    /// <summary>The dungeon panel, the player at a level.</summary>
    static Pad_CopyMap Pad(uint level)
    {
        TestGame.Self(m => m.level = level);
        return GUIManager.pad_CopyMap;
    }

    /// <summary>The dungeon panel opened from the HUD's dungeon button, after its first frame.</summary>
    static Pad_CopyMap Open(uint level)
    {
        Pad_CopyMap pad = Pad(level);
        // FirstIcons[3] is the dungeon button. Ticking one frame lets the panel finish its
        // first-frame setup before the tests assert on it.
        TestGame.Click(GUIManager.MainGUIPanel.FirstIcons[3]);
        Engine.Tick(Engine.FrameTime);
        return pad;
    }

    /// <summary>The tower tab (the one the panel starts on) open on chapter 1, floor 3 of 5 (604) selected.</summary>
    static Pad_CopyMap Tower(Server.GameServer server, uint reset = 2, uint buy = 1)
    {
        // reset and buy become the free-reset and buyable counts the tower page prints, for
        // example "2" and "1" with the defaults.
        server.Push(new s2c_get_lvlmis_res { chapter = 1, idx = 1, reset_cnt = reset, can_buy_reset_cnt = buy });
        return Open(60);
    }

    /// <summary>The single tab with dungeon card "04" (702: three difficulties, the first passed with 3 stars).</summary>
    static Pad_CopyMap Gem(Server.GameServer server, int free = 2, int buy = 1)
    {
        // Both difficulties of 702 get free and bought entries. The info reply marks difficulty 1
        // finished with a best time of 50. Person switches to the single tab before card "04" is
        // clicked, and 0.2 s of ticks lets the lower bar appear.
        server.Push(new s2c_lvl_cnt_res { lvls = { new msg_lvl_cnt { ltpid = 702, diff = 1, free_cnt = free, buy_cnt = buy }, new msg_lvl_cnt { ltpid = 702, diff = 2, free_cnt = free, buy_cnt = buy } } });
        server.Push(new s2c_lvl_info_res { ltpid = 702, info = new msg_lvls_info { fin_diff = 1, diff_besttm = { new msg_diff_besttm { diff_lvl = 1, besttm = 50 } } } });
        server.Push(new s2c_get_lvlmis_res { chapter = 1 });
        Pad_CopyMap pad = Open(60);
        TestGame.Click(pad.Person.gameObject);
        TestGame.Click(pad, "CardsGo/04");
        Engine.Tick(0.2f);
        return pad;
    }

    static string Tip()
    {
        // Returns the text of the shared pop tip, which the tests use to read the last message
        // shown.
        return UIToolTipManager.Instance.popTipLabel.text;
    }

    [Fact]
    public void Opening_shows_the_background_and_the_group_tab_and_hides_tabs_above_the_level()
    {
        Server.GameServer server = TestGame.Start();
        server.Push(new s2c_get_lvlmis_res { chapter = 1, idx = 1 });
        Pad_CopyMap pad = Pad(60);
        // The caller that picks the group before opening is outside the fragment.
        pad.Group = 2;
        TestGame.Click(GUIManager.MainGUIPanel.FirstIcons[3]);
        Assert.True(pad.IsShow());
        Assert.Equal("uibg2", pad.MainBG.mainTexture.name);
        Assert.True(pad.Person.value);
        Assert.True(pad.CopyMapPage.activeSelf);
        Assert.False(pad.NinePage.activeSelf);
        pad.ShowPad(false);

        // Group, SmallGroup and Istrans together make ShowPad jump straight to the lower bar of
        // that dungeon instead of the card list.
        pad.Group = 2;
        pad.SmallGroup = 3;
        pad.Istrans = true;
        pad.ShowPad(true);
        Engine.Tick(0.1f);
        Assert.True(pad.DownCotent.activeSelf);
        Assert.Equal("普通", pad.CurrentCardList[0].UpText.text);
        pad.ShowPad(false);
        // At level 22 only the tower tab and its page are shown. The single and team toggles stay
        // hidden.
        TestGame.Self(m => m.level = 22);
        pad.ShowPad(true);
        Assert.True(pad.Nine.gameObject.activeSelf);
        Assert.False(pad.Person.gameObject.activeSelf);
        Assert.False(pad.teamToggle.gameObject.activeSelf);
        Assert.True(pad.NinePage.activeSelf);
    }

    [Fact]
    public void Cards_below_their_level_or_server_age_are_locked_with_a_tip()
    {
        Server.GameServer server = TestGame.Start();
        server.Push(new s2c_get_lvlmis_res { chapter = 1 });
        // At level 38 the first card is open and the second is locked behind its level-40 tip. The
        // fifth card's tip joins a level with a server age, and the sixth card is locked with an
        // empty tip.
        Pad_CopyMap pad = Open(38);
        Assert.False(pad.Cards[0].notOpen.activeSelf);
        Assert.True(pad.Cards[1].notOpen.activeSelf);
        Assert.Equal("40级开启", pad.Cards[1].notOpenTip.GetComponent<UILabel>().text);
        Assert.Equal("40级且开服3天开启", pad.Cards[4].notOpenTip.GetComponent<UILabel>().text);
        Assert.True(pad.Cards[5].notOpen.activeSelf);
        Assert.Equal("", pad.Cards[5].notOpenTip.GetComponent<UILabel>().text);
    }

    [Fact]
    public void Close_goes_back_to_the_cards_then_closes_and_resets_the_group()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Gem(server);
        Assert.True(pad.DownCotent.activeSelf);
        // The first close only leaves the lower bar for the card scroll. The second close shuts
        // the panel, sets Group back to 1 and clears the single tab's toggle.
        TestGame.Click(pad, "ClosePad");
        Assert.False(pad.DownCotent.activeSelf);
        Assert.True(pad.CopyScrollObj.activeSelf);
        Assert.True(pad.IsShow());
        TestGame.Click(pad, "ClosePad");
        Assert.False(pad.IsShow());
        Assert.Equal(1, pad.Group);
        Assert.False(pad.Person.value);

        Open(60);
        // Closing the dungeon panel also hides the cloak convert panel if it is open.
        GUIManager.CloakConvertPanel.ShowPad(true);
        TestGame.Click(pad, "ClosePad");
        Assert.False(GUIManager.CloakConvertPanel.IsShow());
    }

    [Fact]
    public void Team_tab_hides_cards_4_and_5_and_counts_members()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Tower(server);
        // The team tab hides the fifth card in CardsGo and the challenge button. It shows a member
        // count of 0 in red and turns off the toggle's own sprite, which comes back once another
        // tab is chosen.
        TestGame.Click(pad.teamToggle.gameObject);
        Assert.True(pad.CopyMapPage.activeSelf);
        Assert.False(pad.CardsGo.transform.GetChild(4).gameObject.activeSelf);
        Assert.False(pad.ChallengeBtn.gameObject.activeSelf);
        Assert.Equal("[FF0000]队伍人数：0[-]", pad.teamLab.text);
        Assert.False(pad.teamToggle.GetComponent<UISprite>().enabled);

        TestGame.Click(pad.Nine.gameObject);
        Assert.True(pad.teamToggle.GetComponent<UISprite>().enabled);
        Assert.True(pad.NinePage.activeSelf);
    }

    [Fact]
    public void Tower_page_shows_counts_chapter_and_four_floors_around_the_current_one()
    {
        Server.GameServer server = TestGame.Start();
        // Opened before the tower data has come, the tower page shows, still empty.
        Pad_CopyMap pad = Open(60);
        Assert.True(pad.NinePage.activeSelf);
        pad.ShowPad(false);
        pad = Tower(server);
        NineContent nine = pad._NineContent;
        // With the Tower defaults the counts read 2 and 1 and the chapter label reads 1. Floors 1
        // to 4 are listed, their lock marks read true, true, false, false, the third floor's
        // select mark is on, and RedPoint[0] is lit.
        Assert.Equal("免费重置：2次", nine.resetCnt.text);
        Assert.Equal("可购买：1次", nine.restBuyCnt.text);
        Assert.Equal("1", nine.chapterLab.text);
        Assert.Equal(new[] { "第1层", "第2层", "第3层", "第4层" }, nine.floorNames.Take(4).Select(l => l.text));
        Assert.Equal(new[] { true, true, false, false }, nine.floorLocks.Take(4).Select(l => l.activeSelf));
        Assert.True(nine.floorSelects[2].activeSelf);
        Assert.True(pad.RedPoint[0].activeSelf);

        pad.ShowPad(false);
        server.Push(new s2c_get_lvlmis_res { chapter = 1, idx = 1, reset_cnt = 0, can_buy_reset_cnt = 1 });
        pad.OpenUI(0);
        Assert.Equal("免费重置：2次", nine.resetCnt.text);
    }

    [Fact]
    public void The_tower_data_is_asked_at_login_so_the_tower_tab_opens_on_it()
    {
        Server.GameServer server = TestGame.Start();
        // Start alone already sends c2s_get_lvlmis, so tower data arrives without the panel asking
        // for it.
        Assert.NotNull(server.Last<c2s_get_lvlmis>());
        Pad_CopyMap pad = Tower(server);
        Assert.Equal("1", pad._NineContent.chapterLab.text);
    }

    [Fact]
    public void The_last_floors_of_a_chapter_give_a_shorter_page()
    {
        Server.GameServer server = TestGame.Start();
        // With idx 3 the page shows only three floor entries, the third being floor 5. The page
        // stops at the chapter's last floor instead of filling four slots.
        server.Push(new s2c_get_lvlmis_res { chapter = 1, idx = 3, is_enter = true });
        Pad_CopyMap pad = Open(60);
        Assert.Equal(new[] { true, true, true, false }, pad._NineContent.floors.Take(4).Select(f => f.activeSelf));
        Assert.Equal("第5层", pad._NineContent.floorNames[2].text);
    }

    [Fact]
    public void A_floor_shows_its_drops_its_number_and_the_first_player_to_pass_it()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Tower(server);
        NineContent nine = pad._NineContent;
        // Clicking a floor shows "3/5", that floor's first drop (7101 × 5), and a record request
        // with tp 0.
        TestGame.Click(nine.floors[3]);
        Assert.Equal("3/5", nine.curFloor.text);
        Assert.Equal(7101, nine.dropItems[0].tpid);
        Assert.Equal("5", nine.dropItems[0].num.text);
        Assert.Equal(0, server.Last<c2s_get_lvl_record>().tp);

        // A name wrapped in an HTML font colour becomes NGUI [ff0000]…[-] markup followed by two
        // spaces and more text, so only the prefix is checked exactly.
        server.Push(new s2c_lvl_record_res { records = { new msg_lvl_record { ltpid = 605, name = "<font color='#ff0000'>甲</font>", tm = 3600 } } });
        Assert.StartsWith("[ff0000]甲[-]  ", nine.firstPass.text);
        Assert.True(nine.firstPass.text.Length > "[ff0000]甲[-]  ".Length);
        // A reply whose only record is for 601 gives the no-record text.
        server.Push(new s2c_lvl_record_res { records = { new msg_lvl_record { ltpid = 601, name = "乙", tm = 1 } } });
        Assert.Equal("暂无", nine.firstPass.text);

        // A null reply leaves the floor shown as it was.
        pad.RefreshTowerDropItemPage(null);
        Assert.Equal("3/5", nine.curFloor.text);
    }

    [Fact]
    public void The_first_floor_of_chapter_2_shows_its_drops()
    {
        Server.GameServer server = TestGame.Start();
        // For chapter 2 at idx 0 the first drop's count reads 3.
        server.Push(new s2c_get_lvlmis_res { chapter = 2, idx = 0 });
        Pad_CopyMap pad = Open(60);
        Assert.Equal("2", pad._NineContent.chapterLab.text);
        Assert.Equal("3", pad._NineContent.dropItems[0].num.text);
    }

    [Fact]
    public void Entering_the_selected_floor_asks_for_it_and_a_passed_floor_tells_so()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Tower(server);
        // With floor 604 selected, the request carries difficulty 1 and npcid 0.
        TestGame.Click(pad, "EnterLVL");
        c2s_create_lvl sent = server.Last<c2s_create_lvl>();
        Assert.Equal(new uint[] { 604, 1, 0 }, new[] { sent.ltpid, sent.diff_lvl, sent.npcid });

        // Choosing the first, already passed floor and entering shows the passed tip. No new
        // request goes out, so the last ltpid stays 604.
        TestGame.Click(pad._NineContent.floors[0]);
        TestGame.Click(pad, "EnterLVL");
        Assert.Equal("该层已通过", Tip());
        Assert.Equal(604u, server.Last<c2s_create_lvl>().ltpid);
    }

    [Fact]
    public void Sweep_list_has_a_row_per_chapter_and_the_counts_and_closes_back_to_the_model()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Tower(server);
        SweepPanel sweep = pad.nineSweepPanel;
        // Opening the sweep list hides the tower model. The list has two rows, one per chapter,
        // counted with inactive rows included.
        TestGame.Click(pad, "openSweepUI");
        Assert.True(sweep.gameObject.activeSelf);
        Assert.False(pad._NineContent.ModelTrans.gameObject.activeSelf);
        Assert.Equal(2, sweep.ChilidList.GetComponentsInChildren<SweepPrefab>(true).Length);
        Assert.Equal("免费重置：2次", sweep.Freecnt.text);
        Assert.Equal("可购买：1次", sweep.BuyCnd.text);
        Assert.Equal("通关后可扫荡", sweep.ChilidList.GetComponentsInChildren<SweepPrefab>(true)[0].desc.text);
        // Without the include-inactive flag only active rows are returned, so index 1 is the
        // second active row. That row can sweep 2 floors.
        SweepPrefab row = sweep.ChilidList.GetComponentsInChildren<SweepPrefab>()[1];
        Assert.Equal("可扫荡2层", row.desc.text);
        // An odd row hides its background and keeps its chapter picture; its button sweeps the chapter.
        Assert.Equal(new[] { false, true }, new[] { row.transform.GetChild(0).gameObject.activeSelf, row.DayIndex.gameObject.activeSelf });
        TestGame.Click(row.sweepBtn);
        // The row's button sends subtp 3 for its chapter.
        Assert.Equal(new uint[] { 3, 1 }, new[] { server.Last<c2s_ply_msg>().subtp, server.Last<c2s_ply_msg>().chapter });

        TestGame.Click(sweep, "Close");
        Assert.False(sweep.gameObject.activeSelf);
        Assert.True(pad._NineContent.ModelTrans.gameObject.activeSelf);
    }

    [Fact]
    public void Sweeping_a_chapter_uses_a_free_reset_or_buys_one_after_asking()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Tower(server);
        // With 2 free resets the sweep is sent at once as tp 30, subtp 3, chapter 1. After 5.1 s a
        // follow-up with subtp 4 and ltpid 999 is sent.
        pad.buycntAndSweep(1);
        Assert.Equal(new uint[] { 30, 3, 1 }, new[] { server.Last<c2s_ply_msg>().tp, server.Last<c2s_ply_msg>().subtp, server.Last<c2s_ply_msg>().chapter });
        Engine.Tick(5.1f);
        Assert.Equal(new uint[] { 4, 999 }, new[] { server.Last<c2s_ply_msg>().subtp, server.Last<c2s_ply_msg>().ltpid });

        server.Push(new s2c_get_lvlmis_res { chapter = 1, idx = 1, reset_cnt = 0, can_buy_reset_cnt = 2 });
        pad.OpenUI(0);
        // With no free reset, 100 yb and 2 purchases left, the dialog prices the reset at 20.
        // Confirming sends subtp 1, then 3, then after the delay 4.
        TestGame.Self(m => m.yb = 100);
        int before = server.Requests.OfType<c2s_ply_msg>().Count();
        pad.buycntAndSweep(1);
        ToolDialogTip dialog = UIToolTipManager.Instance.dialogTip;
        Assert.Equal("花费20元宝购买一次重置？", dialog.text.text);
        TestGame.Click(dialog.okBtn);
        Engine.Tick(5.1f);
        Assert.Equal(new uint[] { 1, 3, 4 }, server.Requests.OfType<c2s_ply_msg>().Skip(before).Select(m => m.subtp));
        // The second purchase of the day takes the second tier.
        server.Push(new s2c_get_lvlmis_res { chapter = 1, idx = 1, reset_cnt = 0, can_buy_reset_cnt = 1 });
        pad.OpenUI(0);
        pad.buycntAndSweep(1);
        Assert.Equal("花费50元宝购买一次重置？", dialog.text.text);

        // With only 5 yb the dialog asks to recharge instead of offering the purchase.
        TestGame.Self(m => m.yb = 5);
        pad.buycntAndSweep(1);
        Assert.Equal("元宝不足，前往充值？", dialog.text.text);
    }

    [Fact]
    public void Tower_pushes_update_the_counts_and_show_sweep_rewards_while_the_list_is_open()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Tower(server);
        // A tp 30 subtp 1 push rewrites both counts on the page.
        server.Push(new s2c_ply_msg { tp = 30, subtp = 1, reset_cnt = 3, can_buy_reset_cnt = 0 });
        Assert.Equal("免费重置：3次", pad._NineContent.resetCnt.text);
        Assert.Equal("可购买：0次", pad._NineContent.restBuyCnt.text);

        TestGame.Click(pad, "openSweepUI");
        // A sweep result with null items leaves the reward popup hidden.
        server.Push(new s2c_ply_msg { tp = 30, subtp = 3, chapter = 1, idx = 4, itms = null });
        Assert.False(pad.SweepAwd.gameObject.activeSelf);
        // With items the popup shows them, and idx 4 is reported as floor 5, one past the index.
        server.Push(new s2c_ply_msg { tp = 30, subtp = 3, chapter = 1, idx = 4, itms = { new msg_itm { id = 7101, cnt = 2 } } });
        Assert.True(pad.SweepAwd.gameObject.activeSelf);
        Assert.Equal("已扫荡至第5层", pad.SweepAwd.Desc.text);
        // A tp 38 result reuses the popup but clears its description.
        server.Push(new s2c_ply_msg { tp = 38, subtp = 3, chapter = 1, itms = { new msg_itm { id = 7102, cnt = 1 } } });
        Assert.Equal("", pad.SweepAwd.Desc.text);
    }

    [Fact]
    public void Locked_cards_show_name_and_entries_left()
    {
        Server.GameServer server = TestGame.Start();
        server.Push(new s2c_get_lvlmis_res { chapter = 1 });
        Pad_CopyMap pad = Open(38);
        // On the single tab at level 38, the locked second card still shows its name, a
        // remaining-entries count of 0 in red, and its own background texture.
        TestGame.Click(pad.Person.gameObject);
        Assert.Equal("宝石副本", pad.Cards[1].NameLabel.text);
        Assert.Equal("[C7BA9C]宝石[-]  [ff0000]剩余次数：0", pad.Cards[1].DesLabel.text);
        Assert.Equal("copymap_zb", pad.Cards[1].Bgtex.mainTexture.name);
    }

    [Fact]
    public void Picking_a_dungeon_shows_entries_cost_and_a_card_per_difficulty()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Gem(server, 0, 1);
        // With no free entry and one purchase left, the bar shows the entry item cost, the
        // purchases left in red, and the add-item button. It then lists three difficulties.
        Assert.Equal("消耗：[f90808]副本令[-][-]\n[ff0000]可购买1次", pad.DownDes.text);
        Assert.True(pad.AddItemBtn.activeSelf);
        Assert.Equal(new[] { "普通", "精英", "噩梦" }, pad.CurrentCardList.Select(c => c.UpText.text));

        // 701, never played: above the first difficulty's levels, the second wants a time on the first, so the third is open.
        TestGame.Click(pad, "BackToFirstContent");
        TestGame.Click(pad, "CardsGo/03");
        Assert.Equal(new[] { true, true, false }, pad.CurrentCardList.Select(c => c.Finished.activeSelf));

        // At level 30, picking card "04" shows its level-35 tip instead of opening it.
        TestGame.Self(m => m.level = 30);
        TestGame.Click(pad, "BackToFirstContent");
        TestGame.Click(pad, "CardsGo/04");
        Assert.Equal("35级才能进入", Tip());
    }

    [Fact]
    public void A_card_click_sets_the_bar_and_the_difficulty_entered()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Gem(server);
        // The sweep button shows because difficulty 1 of 702 is finished.
        Assert.True(pad.DownSweepBtn.activeSelf);
        // The third difficulty is not finished, so picking it disables both the challenge and
        // sweep buttons.
        pad.CurrentCardList[2].ClickMessage();
        Assert.False(pad.ChallengeBtn.enabled);
        Assert.False(pad.DownSweepBtn.GetComponent<UIButton>().enabled);
        // Picking the first card re-enables challenge and opens the reward panel, and challenging
        // then requests difficulty 1.
        TestGame.Click(pad.CurrentCardList[0], "ClickItemMessage");
        Assert.True(pad.ChallengeBtn.enabled);
        Assert.True(pad.AwardItemPanel.activeSelf);
        TestGame.Click(pad.ChallengeBtn.gameObject);
        Assert.Equal(1u, server.Last<c2s_create_lvl>().diff_lvl);
    }

    [Fact]
    public void Entering_a_dungeon_free_bought_or_as_a_team()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Gem(server);
        // Without a card click the bar already has the second difficulty selected, so 702 and
        // difficulty 2 are sent.
        TestGame.Click(pad.ChallengeBtn.gameObject);
        c2s_create_lvl sent = server.Last<c2s_create_lvl>();
        Assert.Equal(new uint[] { 702, 2 }, new[] { sent.ltpid, sent.diff_lvl });

        // With no free entries but one purchase left, a click still sends one more create request.
        server.Push(new s2c_lvl_cnt_res { lvls = { new msg_lvl_cnt { ltpid = 702, diff = 1, free_cnt = 0, buy_cnt = 1 }, new msg_lvl_cnt { ltpid = 702, diff = 2, free_cnt = 0, buy_cnt = 1 } } });
        int before = server.Requests.OfType<c2s_create_lvl>().Count();
        TestGame.Click(pad.ChallengeBtn.gameObject);
        Assert.Equal(before + 1, server.Requests.OfType<c2s_create_lvl>().Count());

        uint me = PlayerManager.characterInfo.cid;
        // A three-member team led by the player sends 101 at difficulty 1 when entered from the
        // team tab.
        server.Push(new s2c_team_info { tid = 1, leader = me, plys = { new team_teammate { cid = me }, new team_teammate { cid = 2 }, new team_teammate { cid = 3 } } });
        TestGame.Click(pad.teamToggle.gameObject);
        // The team tab hides the challenge button: the team entry has no button the user reaches.
        pad.EnterCopyMap();
        sent = server.Last<c2s_create_lvl>();
        Assert.Equal(new uint[] { 101, 1 }, new[] { sent.ltpid, sent.diff_lvl });

        // Once the player has left the team, entering shows the form-a-team tip, closes this panel
        // and opens the team panel.
        server.Push(new s2c_leave_team { cid = me });
        pad.EnterCopyMap();
        Assert.Equal("请先组建队伍", Tip());
        Assert.False(pad.IsShow());
        Assert.True(GUIManager.Teampanel.IsShow());
    }

    [Fact]
    public void Sweeping_a_three_star_difficulty_sends_the_count_picked()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Gem(server);
        // Difficulty 2 is not three-starred, so sweep shows the three-star tip and the sweep
        // window stays closed.
        pad.CurrentCardList[1].ClickMessage();
        TestGame.Click(pad.DownSweepBtn);
        Assert.Equal("三星通关才能扫荡", Tip());
        Assert.False(pad.SweepContent.activeSelf);

        pad.CurrentCardList[0].ClickMessage();
        TestGame.Click(pad.DownSweepBtn);
        Assert.True(pad.SweepContent.activeSelf);
        Assert.Equal("宝石副本", pad.SweepName.text);
        Assert.Equal("免费次数：4", pad.SweepFreeTimes.text);
        // The count starts at 1, and three adds make it 4. One minus brings it to 3, which is the
        // count sent.
        TestGame.Click(pad, "AddSweepNum");
        TestGame.Click(pad, "AddSweepNum");
        TestGame.Click(pad, "AddSweepNum");
        Assert.Equal("4", pad.SweepCountLabel.text);
        TestGame.Click(pad, "MinusSweepNum");
        pad.CheckRedPoint(1);
        TestGame.Click(pad, "StartSweep");
        c2s_sweep_lvl sent = server.Last<c2s_sweep_lvl>();
        Assert.Equal(new uint[] { 702, 1, 3 }, new[] { sent.ltpid, sent.diff_lvl, sent.cnt });

        // After counts with one free entry and two purchases, the same sweep sends nothing at
        // first and waits for the dialog. Confirming sends 3.
        server.Push(new s2c_lvl_cnt_res { lvls = { new msg_lvl_cnt { ltpid = 702, diff = 1, free_cnt = 1, buy_cnt = 2 }, new msg_lvl_cnt { ltpid = 702, diff = 2 } } });
        int before = server.Requests.OfType<c2s_sweep_lvl>().Count();
        TestGame.Click(pad, "StartSweep");
        Assert.Equal(before, server.Requests.OfType<c2s_sweep_lvl>().Count());
        TestGame.Click(UIToolTipManager.Instance.dialogTip.okBtn);
        Assert.Equal(3u, server.Last<c2s_sweep_lvl>().cnt);
        TestGame.Click(pad, "SweepClose");
        Assert.False(pad.SweepContent.activeSelf);
    }

    [Fact]
    public void Buying_the_entry_item_opens_the_shop_tip_for_it()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Gem(server);
        // The add-item button opens the shop tip for entry item 7201, and buying requests that
        // item.
        TestGame.Click(pad.AddItemBtn);
        ToolShopSecondPad shop = UIToolTipManager.Instance.shopSecondPad;
        Assert.True(shop.gameObject.activeSelf);
        Assert.Equal(7201, shop.item.tpid);
        Assert.Equal("副本令", shop.nameLabel.text);
        TestGame.Click(shop.buyBtn);
        Assert.Equal(7201u, server.Last<c2s_buy_item>().tpid);
        // The counts are pushed before the purchase reply, and the bar redraws after that reply,
        // so it shows 5 entries a day.
        server.Push(new s2c_lvl_cnt_res { lvls = { new msg_lvl_cnt { ltpid = 702, diff = 2, free_cnt = 5 } } });
        server.Push(new s2c_buy_item_res { itms = { new EquipInfo { tpid = 7201 } } });
        Assert.Equal("消耗：[f90808]副本令[-][-]\n剩余挑战次数：5次/天", pad.DownDes.text);
    }

    [Fact]
    public void Reward_preview_lists_the_items_and_closes()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Gem(server);
        // The first reward list holds three items, and the fourth slot is hidden.
        pad.ShowAwardItemWindow(0);
        Assert.Equal(new[] { 7101, 7102, 7103 }, pad.awardItems.Take(3).Select(i => i.tpid));
        Assert.False(pad.awardItems[3].gameObject.activeSelf);
        TestGame.Click(pad, "CloseAwardItemPanel");
        Assert.False(pad.AwardItemPanel.activeSelf);

        TestGame.Click(pad, "BackToFirstContent");
        TestGame.Click(pad, "CardsGo/01");
        // For card "01" the preview panel does not open.
        pad.ShowAwardItemWindow(0);
        Assert.False(pad.AwardItemPanel.activeSelf);
    }

    [Fact]
    public void Red_dot_lights_for_an_open_dungeon_with_entries()
    {
        Server.GameServer server = TestGame.Start();
        server.Push(new s2c_lvl_cnt_res { lvls = { new msg_lvl_cnt { ltpid = 301, diff = 1, free_cnt = 1 } } });
        Pad_CopyMap pad = Pad(60);
        // CheckRedPoint(0) returns false here even though it lights RedPoint[1] for 301's free
        // entry. At level 10 the same check turns that dot off.
        Assert.False(pad.CheckRedPoint(0));
        Assert.True(pad.RedPoint[1].activeSelf);
        TestGame.Self(m => m.level = 10);
        pad.CheckRedPoint(0);
        Assert.False(pad.RedPoint[1].activeSelf);
        // In this state SetJHQYRedPoint(true) leaves RedPoint[3] dark.
        pad.SetJHQYRedPoint(true);
        Assert.False(pad.RedPoint[3].activeSelf);
    }

    [Fact]
    public void Adventure_not_open_tip_and_the_member_that_blocks_a_team_entry()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Tower(server);
        // The adventure tab's closed tip names level 20.
        TestGame.Click(pad, "NoOpenTips");
        Assert.Equal("20级开启奇遇", Tip());
        // A create reply with res 101 and a cid makes the panel query that player. The answer's
        // name goes into the used-up tip, and a null answer gives the query-failed tip.
        server.Push(new s2c_create_lvl_res { res = 101, cid = 9 });
        Assert.Equal(9u, server.Last<c2s_query_ply_info>().cid);
        server.Push(new s2c_query_ply_info_res { name = "乙" });
        Assert.Equal("乙的进入次数已用完", Tip());
        pad.OnGetPlyData(null);
        Assert.Equal("查询玩家信息失败", Tip());
        // Clicking the adventure entry closes this panel and opens PadPlayCraps.
        TestGame.Click(pad.Adventure.gameObject);
        Assert.False(pad.IsShow());
        Assert.True(GUIManager.PadPlayCraps.IsShow());
    }

    [Fact]
    public void Card_shows_stars_texts_and_its_state()
    {
        TestGame.Start();
        TemCardCtr card = TestGame.Load<TemCardCtr>();
        // Score 2 of 3 fills two stars and empties the third. The two award labels show exp and
        // gold, and state "pass" shows the finished mark.
        card.InitCard(APP.createGroup("score", 2, "exp", 100, "gold", 200, "state", "pass", "idx", 1), 0, 3, 0);
        Assert.Equal(new[] { "星星2", "星星2", "星星2空" }, card.Stars.Take(3).Select(s => s.spriteName));
        Assert.Equal(new[] { "精英", "100", "200" }, new[] { card.UpText.text, card._award1.text, card._award2.text });
        Assert.True(card.Finished.activeSelf);
        // The difficulty name follows the group's idx (1 gives 精英, 2 gives 噩梦). The call with idx
        // 0 and an item leaves the previous name showing.
        card.InitCard(APP.createGroup("state", "lock", "idx", 2), 1, 3, 0);
        Assert.True(card.Tips.activeSelf);
        Assert.Equal("噩梦", card.UpText.text);
        card.InitCard(APP.createGroup("state", "open", "idx", 0, "itm_id", 99999, "itm_cnt", 1), 2, 3, 0);
        Assert.Equal("噩梦", card.UpText.text);
    }

    [Fact]
    public void A_level_card_names_its_place_and_the_levels_it_needs()
    {
        TestGame.Start().Push(new s2c_get_lvlmis_res { chapter = 1 });
        Pad_CopyMap pad = Open(60);
        TestGame.Click(pad.Person.gameObject);
        TestGame.Click(pad, "CardsGo/01");
        Engine.Tick(0.2f);
        // A level card shows its place name after a prefix and its level range.
        Assert.Equal(new[] { "关卡:一", "20-100级" }, new[] { pad.CurrentCardList[0].UpText.text, pad.CurrentCardList[0].LevelText.text });
    }

    [Fact]
    public void Sweep_rewards_show_and_closing_claims_the_next()
    {
        Server.GameServer server = TestGame.Start();
        TowerReceiveAwd awd = TestGame.Load<TowerReceiveAwd>();
        // The slot's icon sprite is named by the item id and its label by the count.
        awd.SetItem(new List<msg_itm> { new msg_itm { id = 7101, cnt = 4 } });
        awd.Setdesc("已扫荡至第3层", true);
        GuiBagItem slot = awd.ItemList.GetComponentsInChildren<GuiBagItem>(true)[0];
        Assert.Equal(new[] { "7101", "4" }, new[] { slot.icon.spriteName, slot.num.text });
        Assert.Equal("已扫荡至第3层", awd.Desc.text);
        // Because Setdesc was given true, Close sends the claim request tp 30, subtp 4, ltpid 999
        // and hides the popup.
        TestGame.Click(awd, "Close");
        Assert.Equal(new uint[] { 30, 4, 999 }, new[] { server.Last<c2s_ply_msg>().tp, server.Last<c2s_ply_msg>().subtp, server.Last<c2s_ply_msg>().ltpid });
        Assert.False(awd.gameObject.activeSelf);

        int before = server.Requests.OfType<c2s_ply_msg>().Count();
        awd = TestGame.Load<TowerReceiveAwd>();
        // With false, Close sends no request.
        awd.Setdesc("x", false);
        TestGame.Click(awd, "Close");
        Assert.Equal(before, server.Requests.OfType<c2s_ply_msg>().Count());
    }

    [Fact]
    public void A_passed_chapter_row_sweeps_it_and_a_fresh_current_one_cannot()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Tower(server);
        SweepPrefab row = TestGame.Load<SweepPrefab>();
        // With sex 1 the row shows awdID_g. A passed, non-current chapter offers maxfloor (5)
        // floors, not floor, and its button sends the chapter from cahpter.
        TestGame.Self(m => m.sex = 1);
        row.SetData(APP.createGroup("awdID_b", 7001, "awdID_g", 7002, "cahpter", 1, "pass", true, "cur", false, "maxfloor", 5, "floor", 6));
        Assert.Equal(7002, row.guibagitem.tpid);
        Assert.Equal("可扫荡5层", row.desc.text);
        Assert.True(row.sweepBtn.activeSelf);
        TestGame.Click(row, "sweepBtn");
        Assert.Equal(1u, server.Last<c2s_ply_msg>().chapter);
        // A chapter that is current and not passed hides the sweep button.
        row.SetData(APP.createGroup("awdID_b", 7001, "awdID_g", 7002, "cahpter", 2, "pass", false, "cur", true, "maxfloor", 5, "floor", 1));
        Assert.False(row.sweepBtn.activeSelf);
    }

    [Fact]
    public void Leaving_a_dungeon_shows_the_experience_it_gave_on_the_hud()
    {
        Server.GameServer server = TestGame.Start();
        Pad_MainGUI hud = GUIManager.MainGUIPanel;
        // The experience from leaving the entered level shows in a green box on the HUD until it
        // is closed.
        server.Push(new s2c_enter_lvl_res { ltpid = 702 });
        server.Push(new s2c_leave_lvl_res { exp = 500 });
        Assert.True(hud.fbExpInfo.activeSelf);
        Assert.Equal("[00ff00]副本经验：500[-]", hud.fbExpLable.text);
        hud.OnClickCloseExpInfo();
        Assert.False(hud.fbExpInfo.activeSelf);
        // A level that gave nothing shows no box.
        server.Push(new s2c_leave_lvl_res());
        Assert.False(hud.fbExpInfo.activeSelf);
    }

    [Fact]
    public void The_adventure_red_point_follows_the_servers_answer()
    {
        Server.GameServer server = TestGame.Start();
        Pad_CopyMap pad = Tower(server);
        Assert.Equal(1, server.Last<c2s_richman>().tp);
        server.Push(new s2c_richman_res { todo = true });
        Assert.True(pad.RedPoint[3].activeSelf);
        server.Push(new s2c_richman_res());
        Assert.False(pad.RedPoint[3].activeSelf);
    }

    [Fact]
    public void The_tower_reset_update_gives_a_vip_the_vip_buy_count()
    {
        Server.GameServer server = TestGame.Start(m => m.vip = 1);
        Pad_CopyMap pad = Tower(server);
        // For a VIP player the same update prefixes the buy count with VIP.
        server.Push(new s2c_ply_msg { tp = 30, subtp = 1, reset_cnt = 3, can_buy_reset_cnt = 2 });
        Assert.Equal("VIP可购买：2次", pad._NineContent.restBuyCnt.text);
    }
}

