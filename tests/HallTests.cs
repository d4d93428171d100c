/*
 * Drives the cross-server hall and its arena matching and boss views against the scripted server.
 * OpenHall presses Left Alt+Q for one frame. StartMatching then clicks the match button, which
 * sends the arena check-in and shows the matching view. Each matching test follows one path:
 * time-out, a check-in answer, a found opponent, or cancel. Each checks the labels and the
 * check-in or check-out requests. The boss tests push a boss list built by Boss, check the cards
 * and reward board, and also fill a standalone reward board from Variant lists.
 */
using System.Linq;
using Cross;
using NetSocket.Request;
using UnityEngine;
using Xunit;

public class HallTests
{
    /// <summary>Opens the hall from the HUD (Left Alt+Q).</summary>
    static CrossServiceHall OpenHall()
    {
        // Both keys are held through one frame, then released, so a later call can press them
        // again.
        Input.Press(KeyCode.LeftAlt);
        Input.Press(KeyCode.Q);
        Engine.Tick(Engine.FrameTime);
        Input.Release(KeyCode.LeftAlt);
        Input.Release(KeyCode.Q);
        return GUIManager.crossServiceHall;
    }

    static MatchScriptCtrl StartMatching(Server.GameServer server)
    {
        CrossServiceHall hall = OpenHall();
        TestGame.Click(hall, "Parent/OnClickMatch");
        return hall.matchCtrl;
    }

    [Fact]
    public void The_match_button_checks_in_for_the_arena_and_shows_the_matching_view()
    {
        Server.GameServer server = TestGame.Start();
        // The matching view stays hidden until the match button is clicked.
        Assert.False(OpenHall().matchCtrl.gameObject.activeSelf);
        MatchScriptCtrl match = StartMatching(server);
        c2s_check_in_arena sent = server.Last<c2s_check_in_arena>();
        // The check-in names arena 7 and sets both check_in and cross.
        Assert.Equal(7u, sent.arenaid);
        Assert.True(sent.check_in && sent.cross);
        Assert.True(match.gameObject.activeSelf);
        TestGame.Click(GUIManager.crossServiceHall, "Close");
        Assert.False(GUIManager.crossServiceHall.gameObject.activeSelf);
    }

    [Fact]
    public void Matching_hides_the_hall_and_counts_the_seconds_until_300()
    {
        Server.GameServer server = TestGame.Start();
        MatchScriptCtrl match = StartMatching(server);
        // While matching, the hall body and the title display are hidden.
        Assert.False(GUIManager.crossServiceHall.Parent.activeSelf);
        Assert.False(GUIManager.Instance.titleShow.gameObject.activeSelf);
        Assert.True(match.MatchEffect.activeSelf);
        Assert.Equal("寻找对手", match.TitleSprite.spriteName);
        Engine.Tick(3.2f);
        // The timer label uses the hh:mm:ss form.
        Assert.Equal("00:00:02", match.TimeLab.text);
        // Once past 300 seconds, matching gives up. The view closes, the hall returns and a
        // check-out is sent with check_in false.
        Engine.Tick(320f);
        Assert.False(match.gameObject.activeSelf);
        Assert.True(GUIManager.crossServiceHall.Parent.activeSelf);
        Assert.False(server.Last<c2s_check_in_arena>().check_in);
    }

    [Fact]
    public void Own_card_shows_the_record_the_check_in_answer_gives()
    {
        Server.GameServer server = TestGame.Start();
        MatchScriptCtrl match = StartMatching(server);
        server.Push(new s2c_check_in_arena_res { ply = new m_ply { name = "me", fcnt = 12, win = 6, pt = 1500, cwin = 7 } });
        // The win rate is 6 of 12, giving "50.0%".
        Assert.Equal("me\n\n12\n50.0%", match.SelfInfoLab.text);
        // A score of 1500 and a score of 1200 both give the "dw_2" badge.
        Assert.Equal("dw_2", match.SelfLvl.spriteName);
        Assert.Equal("1500", match.SelfScoreLab.text);
        // A streak of 7 shows as the digits "0" and "7". The leading zero is faded to an alpha of
        // 0.01.
        Assert.Equal(new[] { "0", "7" }, new[] { match.SelfWinTimes[0].spriteName, match.SelfWinTimes[1].spriteName });
        Assert.Equal(0.01f, match.SelfWinTimes[0].alpha);
        // With fcnt 0 the rate reads "0%". A streak of 123 shows as "9" and "9".
        server.Push(new s2c_check_in_arena_res { ply = new m_ply { name = "me", fcnt = 0, pt = 1500, cwin = 123 } });
        Assert.Equal("me\n\n0\n0%", match.SelfInfoLab.text);
        Assert.Equal(new[] { "9", "9" }, new[] { match.SelfWinTimes[0].spriteName, match.SelfWinTimes[1].spriteName });
    }

    [Fact]
    public void A_found_match_shows_the_opponent_counts_down_and_enters_the_arena()
    {
        Server.GameServer server = TestGame.Start();
        MatchScriptCtrl match = StartMatching(server);
        server.Push(new s2c_check_in_lvl_res { llid = 44, m_ply = new m_ply { name = "foe", fcnt = 8, win = 3, pt = 1200, cwin = 15 } });
        Assert.Equal("匹配成功", match.TitleSprite.spriteName);
        // Once a match is found, cancel is disabled.
        Assert.False(match.CancelBtn.isEnabled);
        // The opponent's rate is 3 of 8, giving "37.5%". A streak of 15 puts "5" in the second
        // digit.
        Assert.Equal("foe\n\n8\n37.5%", match.OtherInfoLab.text);
        Assert.Equal("dw_2", match.OtherLvl.spriteName);
        Assert.Equal("5", match.OtherWinTimes[1].spriteName);
        // The countdown starts at 10, and after 3.2 s it reads 7.
        Assert.Equal("10", match.TimeLab.text);
        Engine.Tick(3.2f);
        Assert.Equal("7", match.TimeLab.text);
        // By 9.7 s in total, the enter request has gone for arena 7 and llid 44, and the hall is
        // closed.
        Engine.Tick(6.5f);
        c2s_enter_arena_lvl sent = server.Last<c2s_enter_arena_lvl>();
        Assert.Equal(new uint[] { 7, 44 }, new[] { sent.arenaid, sent.llid });
        Assert.False(GUIManager.crossServiceHall.gameObject.activeSelf);

        // A later answer still refreshes the opponent card.
        server.Push(new s2c_check_in_lvl_res { m_ply = new m_ply { name = "new", fcnt = 0 } });
        Assert.Equal("new\n\n0\n0%", match.OtherInfoLab.text);
    }

    [Fact]
    public void Cancel_hides_the_view_and_checks_out_once()
    {
        Server.GameServer server = TestGame.Start();
        MatchScriptCtrl match = StartMatching(server);
        TestGame.Click(match.CancelBtn.gameObject);
        Assert.False(match.gameObject.activeSelf);
        Assert.True(GUIManager.Instance.titleShow.gameObject.activeSelf);
        // Cancel resets _metchState to -1 and brings the title display back.
        Assert.Equal(-1, GUIManager.crossServiceHall._metchState);
        c2s_check_in_arena sent = server.Last<c2s_check_in_arena>();
        Assert.Equal(7u, sent.arenaid);
        Assert.True(sent.cross);
        // A second cancel (the view is hidden, its button out of reach) sends nothing.
        match.CancelMatch();
        // Exactly one check-out request exists after both cancels.
        Assert.Single(server.Requests.OfType<c2s_check_in_arena>(), r => !r.check_in);
    }

    static msg_cross_boss Boss(uint mid, uint tpid)
    {
        // Rewards use tpid for drops, tpid + 1 for last hit and tpid + 2 for the rank band, so
        // assertions can tell the three lists apart.
        return new msg_cross_boss { lvl = 60, mid = mid, img = 8, hurt = "me", drop = { new msg_itm { id = tpid, cnt = 3 } }, lasthit = { new msg_itm { id = tpid + 1 } },
            rank = { new msg_boss_rank { minidx = 1, maxidx = 3, awd = { new msg_itm { id = tpid + 2, cnt = 2 } } } } };
    }

    [Fact]
    public void The_server_boss_list_fills_the_cards_and_one_card_is_selected()
    {
        Server.GameServer server = TestGame.Start();
        CrossServiceHall hall = OpenHall();
        CrossBossCtrl[] bosses = hall.crossBoss;
        // Boss cards stay hidden until the list arrives.
        Assert.DoesNotContain(bosses, b => b.thisObj.activeSelf);
        server.Push(new s2c_cross_boss_res { bosses = { Boss(5, 1001), Boss(6, 2001) } });
        Assert.Equal("60", bosses[0].BossLevelLab.text);
        Assert.Equal("me\n  --", bosses[0].BossAnswerLab.text);
        Assert.Equal("1001", bosses[0].ItemAwd.icon.spriteName);
        Assert.Equal("3", bosses[0].ItemAwd.num.text);
        // The model is loaded under a name built from img 8.
        Assert.NotNull(bosses[0].modelBag.transform.Find("model_8"));
        bosses[0].isShowBossModel(false);
        Assert.False(bosses[0].modelBag.gameObject.activeSelf);
        Assert.Equal("2001", bosses[1].ItemAwd.icon.spriteName);
        // Only two bosses arrive, so the third card stays hidden.
        Assert.False(bosses[2].thisObj.activeSelf);

        TestGame.Click(bosses[1], "thisObj/OnClickBg");
        // Selection is exclusive, so picking card 0 clears card 1.
        TestGame.Click(bosses[0], "thisObj/OnClickBg");
        Assert.True(bosses[0].isSelect && bosses[0].UIFrame.activeSelf);
        Assert.False(bosses[1].isSelect || bosses[1].UIFrame.activeSelf);
    }

    [Fact]
    public void Selecting_a_boss_card_shows_its_drops_last_hit_and_rank_rewards_on_the_board()
    {
        Server.GameServer server = TestGame.Start();
        CrossServiceHall hall = OpenHall();
        BossAwdCtr board = hall.bossAwd;
        server.Push(new s2c_cross_boss_res { bosses = { Boss(5, 1001), Boss(6, 2001) } });
        TestGame.Click(hall.crossBoss[1], "thisObj/OnClickBg");
        // The board follows the selected card, here boss 6 with tpid 2001.
        Assert.Equal(new[] { "2001", "3" }, new[] { board.BossDrop[0].icon.spriteName, board.BossDrop[0].num.text });
        Assert.False(board.BossDrop[1].gameObject.activeSelf);
        Assert.Equal("2002", board.LastHitAwd[0].icon.spriteName);
        Assert.Equal("第1-3名", board.rankItems[0].title.text);
        Assert.Equal(new[] { "2003", "2" }, new[] { board.rankItems[0].items[0].icon.spriteName, board.rankItems[0].items[0].num.text });
        Assert.False(board.rankItems[0].items[1].gameObject.activeSelf);
        // One rank band arrives, so the second band is hidden.
        Assert.False(board.rankItems[1].obj.activeSelf);
    }

    [Fact]
    public void Boss_rewards_fill_the_slots_and_hide_the_rest()
    {
        TestGame.Start();
        // The board is loaded on its own, without the hall, and filled from Variant lists.
        BossAwdCtr awd = TestGame.Load<BossAwdCtr>();
        Variant drops = new Variant();
        drops.pushBack(APP.createGroup("tpid", 1001, "cnt", 2));
        awd.InitBossDrop(drops);
        Assert.Equal("1001", awd.BossDrop[0].icon.spriteName);
        Assert.Equal("2", awd.BossDrop[0].num.text);
        Assert.False(awd.BossDrop[1].gameObject.activeSelf);
        awd.InitLastHit(drops);
        Assert.Equal("1001", awd.LastHitAwd[0].icon.spriteName);
        Assert.False(awd.LastHitAwd[1].gameObject.activeSelf);

        // A null list leaves the bands as they were.
        awd.InitRankItems(null);
        Assert.Equal("", awd.rankItems[0].title.text);
        Assert.True(awd.rankItems[0].obj.activeSelf);
        // A scalar Variant instead of a list is passed. The assertions that follow depend only on
        // the next list.
        awd.InitRankItems(APP.createGroup("x", 0)["x"]);
        Variant bands = new Variant();
        bands.pushBack(APP.createGroup("minidx", 1, "maxidx", 3, "awd", drops));
        awd.InitRankItems(bands);
        // The band title comes from minidx and maxidx, and its items come from the band's awd
        // list.
        Assert.Equal("第1-3名", awd.rankItems[0].title.text);
        Assert.Equal(new[] { "1001", "2" }, new[] { awd.rankItems[0].items[0].icon.spriteName, awd.rankItems[0].items[0].num.text });
        Assert.False(awd.rankItems[0].items[1].gameObject.activeSelf);
        Assert.False(awd.rankItems[1].obj.activeSelf);
    }
}
