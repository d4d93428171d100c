using System.Linq;
using Cross;
using NetSocket.Request;
using UnityEngine;
using Xunit;

public class HallTests
{
    static MatchScriptCtrl StartMatching(Server.GameServer server)
    {
        CrossServiceHall hall = GUIManager.crossServiceHall;
        hall.ShowPad(true);
        hall.OnClickMatch();
        return hall.matchCtrl;
    }

    [Fact]
    public void The_match_button_checks_in_for_the_arena_and_shows_the_matching_view()
    {
        Server.GameServer server = TestGame.Start();
        MatchScriptCtrl match = StartMatching(server);
        c2s_check_in_arena sent = server.Last<c2s_check_in_arena>();
        Assert.Equal(7u, sent.arenaid);
        Assert.True(sent.check_in && sent.cross);
        Assert.True(match.gameObject.activeSelf);
    }

    [Fact]
    public void L16_matching_hides_the_hall_and_counts_the_seconds_until_300()
    {
        Server.GameServer server = TestGame.Start();
        MatchScriptCtrl match = StartMatching(server);
        Assert.False(GUIManager.crossServiceHall.Parent.activeSelf);
        Assert.False(GUIManager.Instance.titleShow.gameObject.activeSelf);
        Assert.True(match.MatchEffect.activeSelf);
        Assert.Equal("寻找对手", match.TitleSprite.spriteName);
        Engine.Tick(3.2f);
        Assert.Equal("00:00:02", match.TimeLab.text);
        Engine.Tick(320f);
        Assert.False(match.gameObject.activeSelf);
        Assert.True(GUIManager.crossServiceHall.Parent.activeSelf);
        Assert.False(server.Last<c2s_check_in_arena>().check_in);
    }

    [Fact]
    public void L17_own_card_shows_name_rank_points_and_win_streak()
    {
        TestGame.Start();
        MatchScriptCtrl match = GUIManager.crossServiceHall.matchCtrl;
        match.SetSelfInfo(APP.createGroup("name", "me", "plycnt", "12", "winrate", "50%", "dw", "dw_2", "pt", 1500, "cwin", 7));
        Assert.Equal("me\n\n12\n50%", match.SelfInfoLab.text);
        Assert.Equal("dw_2", match.SelfLvl.spriteName);
        Assert.Equal("1500", match.SelfScoreLab.text);
        Assert.Equal(new[] { "0", "7" }, new[] { match.SelfWinTimes[0].spriteName, match.SelfWinTimes[1].spriteName });
        Assert.Equal(0.01f, match.SelfWinTimes[0].alpha);
        match.SetSelfInfo(APP.createGroup("name", "me", "plycnt", "12", "winrate", "50%", "dw", "dw_2", "pt", 1500, "cwin", 123));
        Assert.Equal(new[] { "9", "9" }, new[] { match.SelfWinTimes[0].spriteName, match.SelfWinTimes[1].spriteName });
    }

    [Fact]
    public void L18_a_found_match_shows_the_opponent_counts_down_and_enters_the_arena()
    {
        Server.GameServer server = TestGame.Start();
        MatchScriptCtrl match = StartMatching(server);
        server.Push(new s2c_check_in_lvl_res { llid = 44, m_ply = new m_ply { name = "foe", fcnt = 8, win = 3, pt = 1200, cwin = 15 } });
        Assert.Equal("匹配成功", match.TitleSprite.spriteName);
        Assert.False(match.CancelBtn.isEnabled);
        Assert.Equal("foe\n\n8\n37.5%", match.OtherInfoLab.text);
        Assert.Equal("dw_2", match.OtherLvl.spriteName);
        Assert.Equal("5", match.OtherWinTimes[1].spriteName);
        Assert.Equal("10", match.TimeLab.text);
        Engine.Tick(3.2f);
        Assert.Equal("7", match.TimeLab.text);
        Engine.Tick(6.5f);
        c2s_enter_arena_lvl sent = server.Last<c2s_enter_arena_lvl>();
        Assert.Equal(new uint[] { 7, 44 }, new[] { sent.arenaid, sent.llid });
        Assert.False(GUIManager.crossServiceHall.gameObject.activeSelf);

        match.setEnemyInfo(new s2c_check_in_lvl_res { m_ply = new m_ply { name = "new", fcnt = 0 } });
        Assert.Equal("new\n\n0\n0%", match.OtherInfoLab.text);
    }

    [Fact]
    public void L19_cancel_hides_the_view_and_checks_out_once()
    {
        Server.GameServer server = TestGame.Start();
        MatchScriptCtrl match = StartMatching(server);
        match.CancelMatch();
        Assert.False(match.gameObject.activeSelf);
        Assert.True(GUIManager.Instance.titleShow.gameObject.activeSelf);
        Assert.Equal(-1, GUIManager.crossServiceHall._metchState);
        c2s_check_in_arena sent = server.Last<c2s_check_in_arena>();
        Assert.Equal(7u, sent.arenaid);
        Assert.True(sent.cross);
        match.CancelMatch();
        Assert.Single(server.Requests.OfType<c2s_check_in_arena>(), r => !r.check_in);
    }

    [Fact]
    public void L20_L21_boss_card_shows_the_boss_and_one_card_is_selected()
    {
        TestGame.Start();
        CrossBossCtrl[] bosses = GUIManager.crossServiceHall.crossBoss;
        Variant awd = new Variant();
        awd.pushBack(new Variant());
        awd[0].pushBack(APP.createGroup("tpid", 1001, "cnt", 3));
        bosses[0].SetBossInfo(APP.createGroup("lvl", 60, "mid", 5, "hurt", "me", "awds", awd, "img", 8));
        Assert.Equal("60", bosses[0].BossLevelLab.text);
        Assert.Equal("me\n  --", bosses[0].BossAnswerLab.text);
        Assert.Equal("1001", bosses[0].ItemAwd.icon.spriteName);
        Assert.Equal("3", bosses[0].ItemAwd.num.text);
        Assert.NotNull(bosses[0].modelBag.transform.Find("model_8"));
        bosses[0].isShowBossModel(false);
        Assert.False(bosses[0].modelBag.gameObject.activeSelf);

        bosses[1].OnClickBg();
        bosses[0].OnClickBg();
        Assert.True(bosses[0].isSelect && bosses[0].UIFrame.activeSelf);
        Assert.False(bosses[1].isSelect || bosses[1].UIFrame.activeSelf);
    }

    [Fact]
    public void L22_boss_rewards_fill_the_slots_and_hide_the_rest()
    {
        TestGame.Start();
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

        awd.rankItems = new[] { new awdItemData { obj = new GameObject("band"), title = new GameObject("t").AddComponent<UILabel>(), items = awd.BossDrop } };
        awd.InitRankItems(null);
        Assert.Equal("", awd.rankItems[0].title.text);
        awd.InitRankItems(APP.createGroup("x", 0)["x"]);
        Variant bands = new Variant();
        bands.pushBack(APP.createGroup("minidx", 1, "maxidx", 3, "awd", drops));
        awd.InitRankItems(bands);
        Assert.Equal("第1-3名", awd.rankItems[0].title.text);
        Assert.True(awd.BossDrop[0].gameObject.activeSelf);
    }
}
