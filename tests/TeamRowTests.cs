/*
 * Checks each team-list row type on its own. A row is loaded with TestGame.Load, filled through
 * SetData from a join request or a team_info, then its labels are read and its buttons clicked
 * against the scripted server. Player and Team build those inputs, varying class, camp, sameteam,
 * goal, member count and leader class, and the expected class labels and head sprite names come
 * from those values. Where a click needs setup the row does on load, the test ticks a frame first.
 */
using System.Linq;
using NetSocket.Request;
using UnityEngine;
using Xunit;

public class TeamRowTests
{
    /// <summary>
    /// Join-request player named "p" plus the cid, at level 40 with sex 1. carr, camp and sameteam
    /// vary per test.
    /// </summary>
    static team_join_reqs Player(uint cid, uint carr = 2, uint camp = 3, uint sameteam = 0)
    {
        return new team_join_reqs { cid = cid, name = "p" + cid, level = 40, carr = carr, sex = 1, camp = camp, sameteam = sameteam };
    }

    /// <summary>
    /// Team 9 led by "lead" at level 45, with difficulty 1 and camp 0. Goal, member count and
    /// leader class vary per test.
    /// </summary>
    static team_info Team(uint ltpid, uint curcnt = 3, uint lcarr = 4)
    {
        return new team_info { tid = 9, ltpid = ltpid, ldiff = 1, lname = "lead", llevel = 45, lcarr = lcarr, lsex = 0, camp = 0, curcnt = curcnt };
    }

    [Fact]
    public void Request_row_shows_the_player()
    {
        TestGame.Start();
        applyItem row = TestGame.Load<applyItem>();
        // carr 2, sex 1 and camp 3 give the class label jian and the head sprite head_2_1_3.
        row.SetData(Player(5));
        Assert.Equal("p5", row.teamName.text);
        Assert.Equal("jian", row.lableCarr.text);
        Assert.Equal("40级", row.lableLevel.text);
        Assert.Equal("head_2_1_3", row.headIcon.spriteName);
        // carr 4 with camp 0 gives yi and the plain head_1 sprite.
        row.SetData(Player(6, 4, 0));
        Assert.Equal("yi", row.lableCarr.text);
        Assert.Equal("head_1", row.headIcon.spriteName);
        // SetData(null) keeps the last shown player.
        row.SetData(null);
        Assert.Equal("p6", row.teamName.text);
    }

    [Fact]
    public void Answering_a_request_sends_it_and_accepting_refreshes_the_list()
    {
        Server.GameServer server = TestGame.Start();
        server.Push(new s2c_team_join_reqs { reqs = { Player(5), Player(6) } });
        ToolApplyPanelTip tip = UIToolTipManager.Instance.ToolApplyPanelTip;
        // ShowApplyPanelTip builds one row per pending request on the next frame.
        UIToolTipManager.Instance.ShowApplyPanelTip();
        Engine.Tick(Engine.FrameTime);
        applyItem[] rows = tip.itemParent.GetComponentsInChildren<applyItem>();
        Assert.Equal(2, rows.Length);

        // Refusing the second row sends accept false.
        TestGame.Click(rows[1].noBtn);
        Assert.False(server.Last<c2s_confirm_join_team_req>().accept);
        // Accepting the first row sends cid 5 with accept true. After a frame the rebuilt list has
        // no rows.
        TestGame.Click(rows[0].yesBtn);
        c2s_confirm_join_team_req sent = server.Last<c2s_confirm_join_team_req>();
        Assert.Equal(5u, sent.cid);
        Assert.True(sent.accept);
        Engine.Tick(Engine.FrameTime);
        Assert.Empty(tip.itemParent.GetComponentsInChildren<applyItem>());
    }

    [Fact]
    public void Invite_row_shows_the_player_and_the_button_for_sameteam()
    {
        TestGame.Start();
        inviteItem row = TestGame.Load<inviteItem>();
        // sameteam 1 hides addBtn and shows the gray button instead.
        row.SetData(Player(5, 4, 0, 1));
        Assert.Equal("gong", row.lableCarr.text);
        Assert.False(row.addBtn.activeSelf);
        Assert.True(row.GreyBtn.activeSelf);
        // sameteam 2 shows addBtn. With carr 9 the class label keeps gong.
        row.SetData(Player(5, 9, 0, 2));
        Assert.Equal("gong", row.lableCarr.text);
        Assert.True(row.addBtn.activeSelf);
        Assert.False(row.GreyBtn.activeSelf);
    }

    [Fact]
    public void Invite_button_tips_and_sends_the_invitation()
    {
        Server.GameServer server = TestGame.Start();
        inviteItem row = TestGame.Load<inviteItem>();
        Engine.Tick(Engine.FrameTime);
        // Before any SetData the button sends no invitation.
        TestGame.Click(row.addBtn);
        Assert.Empty(server.Requests.OfType<c2s_invite_join_team>());
        row.SetData(Player(5));
        // Once the row has a player, the click tips that the invitation was sent and invites cid
        // 5.
        TestGame.Click(row.addBtn);
        Assert.Equal("已发送邀请", UIToolTipManager.Instance.popTipLabel.text);
        Assert.Equal(5u, server.Last<c2s_invite_join_team>().cid);
    }

    [Fact]
    public void Nearby_player_shows_the_class_name_and_invites()
    {
        Server.GameServer server = TestGame.Start();
        nearplayerrefab row = TestGame.Load<nearplayerrefab>();
        // An unfilled nearby row sends nothing when clicked.
        TestGame.Click(row.Btn);
        Assert.Empty(server.Requests.OfType<c2s_invite_join_team>());
        // carr 3 shows its class name and the level shows as a bare number. sameteam 1 hides Btn.
        row.SetData(Player(5, 3, 0, 1));
        Assert.Equal("枪客", row.playerCarr.text);
        Assert.Equal("40", row.playerLevel.text);
        Assert.False(row.Btn.activeSelf);
        // With carr 7 the previous class name stays, and sameteam 2 lets Btn invite cid 5.
        row.SetData(Player(5, 7, 0, 2));
        Assert.Equal("枪客", row.playerCarr.text);
        TestGame.Click(row.Btn);
        Assert.Equal(5u, server.Last<c2s_invite_join_team>().cid);
    }

    [Fact]
    public void Nearby_team_shows_the_team_and_joins_with_its_dungeon()
    {
        Server.GameServer server = TestGame.Start();
        nearteamprefab row = TestGame.Load<nearteamprefab>();
        row.SetData(Team(101));
        Assert.Equal("lead", row.teamName.text);
        Assert.Equal("45", row.teamCaplevel.text);
        // A count below 5 opens with the red colour tag before the cap of 5.
        Assert.Equal("[f90808]3[-]/5", row.teamNumber.text);
        row.SetData(Team(101, 5));
        // A full team of 5 shows without that opening colour tag.
        Assert.Equal("5[-]/5", row.teamNumber.text);
        // joinTeam sends the team's tid, goal and difficulty.
        TestGame.Click(row, "joinTeam");
        c2s_join_team_req sent = server.Last<c2s_join_team_req>();
        Assert.Equal(new uint[] { 9, 101, 1 }, new[] { sent.tid, sent.ltpid, sent.ldiff });
    }

    [Fact]
    public void Team_row_shows_leader_count_and_goal()
    {
        TestGame.Start();
        teamItem row = TestGame.Load<teamItem>();
        // Goal 0 reads none. Leader class 4 with sex 0 gives gong and head_0.
        row.SetData(Team(0));
        Assert.Equal("[C7BA9C]lead[-][ff0000]的队伍[-]", row.teamName.text);
        Assert.Equal("队伍人数：[f90808]3[-]/5", row.teamNum.text);
        Assert.Equal("目标：[e9c793]无[-]", row.teamMuBiao.text);
        Assert.Equal("gong", row.lableCarr.text);
        Assert.Equal("45级", row.lableLevel.text);
        Assert.Equal("head_0", row.headIcon.spriteName);
        // Goal 101 is named, and leader class 9 leaves the class label empty.
        row.SetData(Team(101, 3, 9));
        Assert.Equal("目标：[e9c793]经验副本一[-]", row.teamMuBiao.text);
        Assert.Equal("", row.lableCarr.text);
        // SetData(null) keeps that empty label.
        row.SetData(null);
        Assert.Equal("", row.lableCarr.text);
    }

    [Fact]
    public void Joining_checks_the_goal_dungeon_level_and_entries()
    {
        Server.GameServer server = TestGame.Start();
        // Entry counts: 2 free entries for goal 101 at difficulty 1, and no record for any other
        // goal.
        server.Push(new s2c_lvl_cnt_res { lvls = { new msg_lvl_cnt { ltpid = 101, diff = 1, free_cnt = 2 } } });
        teamItem row = TestGame.Load<teamItem>();
        row.SetData(Team(101));
        Engine.Tick(Engine.FrameTime);

        // Level 20 is under goal 101's minimum of 30, so the click tips and sends nothing.
        TestGame.Self(m => m.level = 20);
        TestGame.Click(row.addBtn);
        Assert.Equal("目标副本等级要求最小30", UIToolTipManager.Instance.popTipLabel.text);
        Assert.Empty(server.Requests.OfType<c2s_join_team_req>());

        TestGame.Self(m => m.level = 40);
        // At level 40 the join goes out for tid 9 but with ltpid 0.
        TestGame.Click(row.addBtn);
        Assert.Equal(9u, server.Last<c2s_join_team_req>().tid);
        Assert.Equal(0u, server.Last<c2s_join_team_req>().ltpid);

        TestGame.Self(m => m.level = 60);
        // At level 60 a confirm dialog comes first, and only OK sends the second join request.
        TestGame.Click(row.addBtn);
        Assert.Single(server.Requests.OfType<c2s_join_team_req>());
        TestGame.Click(UIToolTipManager.Instance.dialogTip.okBtn);
        Assert.Equal(2, server.Requests.OfType<c2s_join_team_req>().Count());

        // Goal 102 has no free-entry record, and the click tips that its entries are used up.
        row.SetData(Team(102));
        TestGame.Click(row.addBtn);
        Assert.Equal("您的目标副本次数已用完过，请明天再来参加哦~！", UIToolTipManager.Instance.popTipLabel.text);
    }

    [Fact]
    public void Public_team_row_shows_the_team_and_checks_the_carr_level()
    {
        Server.GameServer server = TestGame.Start();
        teamTeamItem row = TestGame.Load<teamTeamItem>();
        row.SetData(Team(203));
        Assert.Equal("lead 的队伍", row.teamName.text);
        // For this row type, leader class 4 shows yi.
        Assert.Equal("yi", row.lableCarr.text);
        Engine.Tick(Engine.FrameTime);
        // carrlvl 5 is under goal 203's class-level minimum despite level 90, so the click tips
        // and sends nothing.
        TestGame.Self(m => { m.level = 90; m.carrlvl = 5; });
        TestGame.Click(row.addBtn);
        Assert.Equal("目标副本等级要求最小十二转", UIToolTipManager.Instance.popTipLabel.text);
        Assert.Empty(server.Requests.OfType<c2s_join_team_req>());
    }
}
