/*
 * Drives the team panel through its UI and a scripted game server, and checks what each click and
 * server push does to the panel's labels, buttons and outgoing requests. Each test starts a fresh
 * game with TestGame.Start, sets the player with TestGame.Self, then opens the panel from the HUD,
 * so the helpers must run in that order. Some list rows only appear after an Engine.Tick, so those
 * tests tick before reading them. Close and reopen reuse the same panel object, which lets tests
 * check what a close clears and what survives it.
 */
using System.Linq;
using NetSocket.Request;
using UnityEngine;
using Xunit;

public class TeamPanelTests
{
    /// <summary>
    /// Builds a teammate from the cid, with name "p" plus the cid and level 40. Only online varies,
    /// so a test can mark a member as offline.
    /// </summary>
    static team_teammate Mate(uint cid, bool online = true)
    {
        return new team_teammate { cid = cid, name = "p" + cid, level = 40, online = online };
    }

    /// <summary>The player (cid 1) opens the team panel with the HUD's team button.</summary>
    static TeamScript Open(uint level = 40, int carrlvl = 0)
    {
        // The player's own cid must be 1: PushTeam leader values and the cid 1 leave push are
        // matched against it.
        TestGame.Self(m => { m.cid = 1; m.level = level; m.carrlvl = carrlvl; });
        // Opening through the HUD, rather than through ShowPad, is what sends the public-team
        // request with cnt 10 that the first open test checks.
        GUIManager.MainGUIPanel.OnClickTeam();
        return GUIManager.Teampanel;
    }

    /// <summary>The server sends the player's team 5: its leader, dungeon goal and members.</summary>
    static void PushTeam(Server.GameServer server, uint leader, uint ltpid, params uint[] cids)
    {
        // tid is always 5, which the recruit link and the own-team filter in the public list
        // depend on. Every member comes from Mate with the default, so all are online.
        server.Push(new s2c_team_info { tid = 5, leader = leader, ltpid = ltpid, plys = cids.Select(c => Mate(c)).ToList() });
    }

    static string Tip()
    {
        // Pop-up tip label where refusals and goal notices land. Tests blank it by hand when they
        // must see that no new tip came.
        return UIToolTipManager.Instance.popTipLabel.text;
    }

    static bool[] Shown(params GameObject[] objects)
    {
        // Returns activeSelf for each object in argument order, so an expected bool array lines up
        // with the argument list.
        return objects.Select(o => o.activeSelf).ToArray();
    }

    [Fact]
    public void An_invitation_asks_whether_to_join_the_inviters_team()
    {
        Server.GameServer server = TestGame.Start();
        // The invitation is for team 7, not the player's own team, so the answer below must carry
        // the invite's tid.
        server.Push(new s2c_team_invite { tid = 7, cid = 3, name = "bob" });
        // The dialog only appears after the HUD team tip is clicked.
        GUIManager.MainGUIPanel.OnClickTipTeam();
        Assert.Equal("bob邀请你加入队伍", UIToolTipManager.Instance.dialogTip.text.text);
        // OK on the dialog sends the confirmation with accept true.
        TestGame.Click(UIToolTipManager.Instance.dialogTip.okBtn);
        c2s_confirm_invite answer = server.Last<c2s_confirm_invite>();
        Assert.True(answer.tid == 7 && answer.accept);
    }

    [Fact]
    public void Opening_from_the_hud_fills_the_panel()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        Assert.True(panel.IsShow());
        Assert.Equal("uibg2", panel.MainBg.mainTexture.name);
        Assert.True(panel.teampage.activeSelf);
        Assert.Equal("无", panel.copyName.text);
        // At level 40 the level label shows the 30-level minimum in green. The title shows the
        // no-dungeon text because nothing is chosen yet.
        Assert.Equal("[00ff00](30级)[-]", panel.lableName1.text);
        Assert.True(panel.TeamTeamObj.activeSelf);
        // Opening asks the server for the first 10 public teams.
        Assert.Equal(10, server.Last<c2s_get_pubed_team>().cnt);
        // The create button shows because the player has no team yet.
        Assert.True(panel.CreatTeamBtn.activeSelf);

        // Art destroyed meanwhile comes back null and the old background stays.
        Texture shown = panel.MainBg.mainTexture;
        TestGame.Click(panel, "close");
        // The loader callback destroys the texture it hands out, so the reopen gets a null
        // texture. Assert.Same then proves the panel kept the previous background object instead
        // of taking the null.
        LuaHelper.LoadTexture("uibg2", t => Object.DestroyImmediate(t));
        Open();
        Assert.Same(shown, panel.MainBg.mainTexture);
        TestGame.Click(panel, "close");
    }

    [Fact]
    public void Close_hides_the_panel_unloads_its_art_and_drops_the_dungeon()
    {
        TestGame.Start();
        TeamScript panel = Open();
        // A dungeon is chosen first so the close can be shown to clear it.
        TestGame.Click(panel, "OnClickExpfb");
        Texture2D bg = (Texture2D)panel.MainBg.mainTexture;
        Texture2D role = null;
        // Keeps the role texture handed out now, to compare it with what the loader returns after
        // the close.
        LuaHelper.LoadTexture("role_1", t => role = t);
        panel.AddRoleBG("role_1");
        TestGame.Click(panel, "close");
        Assert.False(panel.IsShow());
        // Redrawing the title after the close reads the cleared goal, so it must show the
        // no-dungeon text.
        panel.setTitleMsg();
        Assert.Equal("无", panel.copyName.text);
        // A different object after the close shows that closing unloaded role_1.
        LuaHelper.LoadTexture("role_1", t => Assert.NotSame(role, t));
        LuaHelper.UnloadObject("role_1");
        Open();
        // The background was unloaded on close too, so the reopen loads a fresh texture object.
        Assert.NotSame(bg, panel.MainBg.mainTexture);
    }

    [Fact]
    public void The_arrow_hides_and_shows_down()
    {
        TestGame.Start();
        TeamScript panel = Open();
        // Each click on eventLisn flips down: the first hides it and the second shows it again.
        TestGame.Click(panel.eventLisn);
        Assert.False(panel.down.activeSelf);
        TestGame.Click(panel.eventLisn);
        Assert.True(panel.down.activeSelf);
    }

    [Fact]
    public void Dungeon_tabs_pick_the_first_fitting_dungeon()
    {
        TestGame.Start();
        // At level 20 the experience tab refuses with a tip naming level 30 and leaves the dungeon
        // unchosen.
        TeamScript panel = Open(20);
        TestGame.Click(panel, "OnClickExpfb");
        Assert.Equal("等级达到30级才能组队", Tip());
        Assert.Equal("无", panel.copyName.text);

        TestGame.Self(m => m.level = 60);
        // At level 60 with carrlvl 0 the first experience dungeon fits, with 3 in copyNum. The
        // first tab's select mark and the help tips show.
        TestGame.Click(panel, "OnClickExpfb");
        Assert.Equal(new[] { "经验副本一", "3" }, new[] { panel.copyName.text, panel.copyNum.text });
        Assert.Equal(new[] { true, false, true }, Shown(panel.select1, panel.select2, panel.helpTips));
        // OnClickHelpTips hides the tips it opened.
        TestGame.Click(panel, "OnClickHelpTips");
        Assert.False(panel.helpTips.activeSelf);

        TestGame.Self(m => m.carrlvl = 12);
        // carrlvl 12 makes the second gem dungeon the first fitting one, with 2 in copyNum, and
        // the select marks move to the second tab.
        TestGame.Click(panel, "OnClickBaoShifb");
        Assert.Equal(new[] { "宝石副本二", "2" }, new[] { panel.copyName.text, panel.copyNum.text });
        Assert.Equal(new[] { false, true }, Shown(panel.select1, panel.select2));

        // toggle1 clears the choice: both select marks hide and down shows again.
        TestGame.Click(panel.toggle1.gameObject);
        Assert.Equal("无", panel.copyName.text);
        Assert.Equal(new[] { false, false, true }, Shown(panel.select1, panel.select2, panel.down));
    }

    [Fact]
    public void Title_and_button_set_follow_the_role_and_the_goal()
    {
        Server.GameServer server = TestGame.Start();
        // The player is leader (cid 1) of a team whose goal is 101. The title shows that goal, and
        // because the shown tab matches the goal, the gray enter button and the change-goal button
        // stay hidden.
        TeamScript panel = Open(40, 4);
        PushTeam(server, 1, 101, 1, 2, 3);
        Assert.Equal("经验副本一", panel.copyName.text);
        Assert.Equal(new[] { true, true, true, true, true, false, false },
            Shown(panel.ExitNoBtn, panel.recruitBtn, panel.receiveApply, panel.applyBtn, panel.enterCopyBtn, panel.enterCopyBtnGray, panel.ChangeGoalBtn));

        // Viewing a tab other than the goal's shows change-goal and hides the leave-goal and enter
        // buttons, while apply stays.
        TestGame.Click(panel, "OnClickBaoShifb");
        Assert.Equal("宝石副本一", panel.copyName.text);
        Assert.Equal(new[] { true, true, false, false }, Shown(panel.ChangeGoalBtn, panel.applyBtn, panel.ExitNoBtn, panel.enterCopyBtn));

        // After the leader becomes cid 2 the player is a plain member, so no leader button shows
        // even on the goal's tab.
        server.Push(new s2c_team_leader_change { cid = 2 });
        TestGame.Click(panel, "OnClickExpfb");
        Assert.Equal(new[] { false, false, false, false }, Shown(panel.ExitNoBtn, panel.recruitBtn, panel.applyBtn, panel.ChangeGoalBtn));

        // This push makes the player leader again, with no goal (ltpid 0), so the title reads
        // none. On a tab the leader then gets add-goal instead of change-goal.
        PushTeam(server, 1, 0, 1, 2);
        Assert.Equal("无", panel.copyName.text);
        TestGame.Click(panel, "OnClickBaoShifb");
        Assert.Equal(new[] { true, true, false }, Shown(panel.AddGoalBtn, panel.applyBtn, panel.ChangeGoalBtn));
    }

    [Fact]
    public void Level_labels_are_green_from_the_minimum_and_red_below()
    {
        TestGame.Start();
        // At level 30 and carrlvl 3 both labels are green, so meeting the minimum exactly counts
        // as met.
        TeamScript panel = Open(30, 3);
        Assert.Equal("[00ff00](30级)[-]", panel.lableName1.text);
        Assert.Equal("[00ff00](三转)[-]", panel.lableName2.text);
        TestGame.Click(panel, "close");
        // At level 29 and carrlvl 0 both labels switch to the red colour tag, and the second
        // label's text changes with the player values.
        Open(29, 0);
        Assert.Equal("[FF0000](30级)[-]", panel.lableName1.text);
        Assert.Equal("[FF0000](十二转)[-]", panel.lableName2.text);
    }

    [Fact]
    public void Public_teams_of_the_dungeon_are_listed_without_the_own_team()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        // Picking the experience tab asks again from begin 0 for 10 teams, with ltpid 0 in the
        // request.
        TestGame.Click(panel, "OnClickExpfb");
        c2s_get_pubed_team asked = server.Last<c2s_get_pubed_team>();
        Assert.Equal(new[] { 0, 10, 0 }, new[] { asked.begin, asked.cnt, asked.ltpid });
        // Of the two teams, only the one whose ltpid matches the chosen dungeon (101) gets a row.
        // The row shows the leader's name followed by the team suffix.
        server.Push(new s2c_get_pubed_team_res { teaminfo = {
            new team_info { tid = 9, ltpid = 101, lname = "lead", curcnt = 2 },
            new team_info { tid = 8, ltpid = 102, lname = "other", curcnt = 2 } } });
        // The rows are built on the next frame, so the test ticks before reading them.
        Engine.Tick(Engine.FrameTime);
        teamTeamItem[] rows = panel.teamTeamLis.GetComponentsInChildren<teamTeamItem>();
        Assert.Single(rows);
        Assert.Equal("lead 的队伍", rows[0].teamName.text);
        Assert.False(panel.noLabel.activeSelf);

        // A null team list leaves the existing row in place instead of clearing it.
        server.Push(new s2c_get_pubed_team_res { teaminfo = null });
        Assert.Single(panel.teamTeamLis.GetComponentsInChildren<teamTeamItem>());

        // The player now belongs to team 5. A reply listing only team 5 gives no rows and shows
        // noLabel, so the own team is dropped by tid even though its ltpid matches.
        PushTeam(server, 1, 0, 1, 9);
        TestGame.Click(panel, "OnClickBaoShifb");
        panel.OnClickExpfbChangeMsg();
        server.Push(new s2c_get_pubed_team_res { teaminfo = { new team_info { tid = 5, ltpid = 101, lname = "me" } } });
        Assert.Empty(panel.teamTeamLis.GetComponentsInChildren<teamTeamItem>());
        Assert.True(panel.noLabel.activeSelf);

        // On the public-team page the refresh button asks again.
        panel.ShowPad(true, 3);
        // Counting before and after proves that refrsh adds exactly one request, which Last could
        // not show.
        int asks = server.Requests.OfType<c2s_get_pubed_team>().Count();
        TestGame.Click(panel, "refrsh");
        Assert.Equal(asks + 1, server.Requests.OfType<c2s_get_pubed_team>().Count());
    }

    [Fact]
    public void Members_fill_the_slots_with_their_state()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        // Member slots stay inactive while the player has no team.
        Assert.False(panel._teamMemberArr[0].gameObject.activeSelf);
        // Only cid 2 is entered as a nearby remote player, so only p2 of the other online members
        // counts as near.
        server.Push(new s2c_ply_enter { info = new RemotePlayerInfo { cid = 2, iid = 900, name = "p2" } });
        server.Push(new s2c_team_info { tid = 5, leader = 1, plys = { Mate(1), Mate(2), Mate(3), Mate(4, false) } });
        teamprefab[] slots = panel._teamMemberArr;
        Assert.Equal(new[] { "p1", "p2", "p3", "p4" }, slots.Take(4).Select(s => s.nameLab.text));
        // The player leads, so the own slot's button is enabled. The member test disables it once
        // leadership moves away.
        Assert.True(slots[0].button.isEnabled);
        // farMark shows for p3 alone: p1 is the player, p2 is near, and offline p4 gets no mark.
        Assert.Equal(new[] { false, false, true, false }, slots.Take(4).Select(s => s.farMark.activeSelf));
        // The offline member's head is tinted gray.
        Assert.Equal(Color.gray, slots[3].head.color);
        // The fifth slot has no member, so its memberInfo stays hidden.
        Assert.False(slots[4].memberInfo.activeSelf);
        // The same far state is kept in GameDataManager.teamData: p2 is not far and p3 is far.
        Assert.Equal(new[] { false, true }, GameDataManager.teamData.teammates.Skip(1).Take(2).Select(m => m.isFaraway));
        // With a team, create hides and quit, recruit and the in-team marker show.
        Assert.Equal(new[] { false, true, true, true }, Shown(panel.CreatTeamBtn, panel.QuitTeamBtn, panel.recruitBtn, panel.youdui));
    }

    [Fact]
    public void Member_changes_refresh_the_shown_panel()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        PushTeam(server, 1, 0, 1, 2);
        // A new mate fills the next free slot, the third.
        server.Push(new s2c_add_teammate { ply = Mate(3) });
        Assert.Equal("p3", panel._teamMemberArr[2].nameLab.text);
        // Removing p2 moves p3 up to slot 1 and empties slot 2.
        server.Push(new s2c_leave_team { cid = 2 });
        Assert.Equal("p3", panel._teamMemberArr[1].nameLab.text);
        Assert.False(panel._teamMemberArr[2].memberInfo.activeSelf);
        // Handing leadership to p3 disables the player's slot button and hides recruit.
        server.Push(new s2c_team_leader_change { cid = 3 });
        Assert.False(panel._teamMemberArr[0].button.isEnabled);
        Assert.False(panel.recruitBtn.activeSelf);

        TestGame.Click(panel, "close");
        // While the panel is closed, the add updates team data to 3 players but leaves the slots
        // untouched.
        server.Push(new s2c_add_teammate { ply = Mate(4) });
        Assert.Equal(3, GameDataManager.teamData.TeamPlayNum());
        Assert.False(panel._teamMemberArr[2].memberInfo.activeSelf);

        // Reopening redraws the slots from team data, so p4 appears.
        Open();
        Assert.Equal("p4", panel._teamMemberArr[2].nameLab.text);
        // The leave push for the player's own cid switches to the no-team state: create shows and
        // slot 0 hides.
        server.Push(new s2c_leave_team { cid = 1 });
        Assert.Equal(new[] { false, true, true, false }, Shown(panel.youdui, panel.wudui, panel.CreatTeamBtn, panel._teamMemberArr[0].gameObject));
    }

    [Fact]
    public void Create_sends_the_dungeon_then_the_direct_join_setting()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        // With no dungeon chosen, create sends ltpid 0.
        TestGame.Click(panel.CreatTeamBtn);
        Assert.Equal(0u, server.Last<c2s_create_team>().ltpid);
        TestGame.Click(panel, "OnClickExpfb");
        TestGame.Click(panel.CreatTeamBtn);
        c2s_create_team sent = server.Last<c2s_create_team>();
        // After the experience tab is picked, create sends goal 101, cost type 0 and difficulty 1.
        Assert.Equal(new uint[] { 101, 0, 1 }, new[] { sent.ltpid, sent.cost_tp, sent.ldiff });
        Assert.False(server.Last<c2s_set_dir_join>().dir_join);
        // Direct join is then set off, and the request indices prove it is sent after the create.
        Assert.True(server.Requests.IndexOf(sent) < server.Requests.IndexOf(server.Last<c2s_set_dir_join>()));
    }

    [Fact]
    public void Leave_asks_first_then_leaves()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        PushTeam(server, 1, 0, 1, 2);
        // The quit button only opens a confirm dialog; the leave request goes out only after OK.
        TestGame.Click(panel.QuitTeamBtn);
        ToolDialogTip dialog = UIToolTipManager.Instance.dialogTip;
        Assert.Equal("确定要退出队伍吗？", dialog.text.text);
        Assert.Empty(server.Requests.OfType<c2s_leave_team>());
        TestGame.Click(dialog.okBtn);
        Assert.Single(server.Requests.OfType<c2s_leave_team>());
    }

    [Fact]
    public void The_leader_sets_and_clears_the_team_goal()
    {
        Server.GameServer server = TestGame.Start();
        // With carrlvl 12 the gem tab picks the second gem dungeon. add-goal asks to confirm that
        // dungeon before sending anything.
        TeamScript panel = Open(40, 12);
        PushTeam(server, 1, 0, 1, 2);
        TestGame.Click(panel, "OnClickBaoShifb");
        TestGame.Click(panel.AddGoalBtn);
        ToolDialogTip dialog = UIToolTipManager.Instance.dialogTip;
        Assert.Equal("确定将队伍目标改为宝石副本二？", dialog.text.text);
        TestGame.Click(dialog.okBtn);
        c2s_change_team_type set = server.Last<c2s_change_team_type>();
        // OK sends goal 203, cost type 4 and difficulty 1.
        Assert.Equal(new uint[] { 203, 4, 1 }, new[] { set.ltpid, set.cost_tp, set.ldiff });

        PushTeam(server, 1, 203, 1, 2);
        // With 203 set, ExitNoBtn clears the goal to 0 with cost type 0, then publishes with tp 3
        // and the old goal 203.
        TestGame.Click(panel.ExitNoBtn);
        c2s_change_team_type cleared = server.Last<c2s_change_team_type>();
        Assert.Equal(new uint[] { 0, 0, 1 }, new[] { cleared.ltpid, cleared.cost_tp, cleared.ldiff });
        c2s_publish_team pub = server.Last<c2s_publish_team>();
        Assert.Equal(new[] { 3, 203, 1 }, new[] { pub.tp, (int)pub.ltpid, (int)pub.ldiff });

        // With another goal set, the change button asks the same.
        PushTeam(server, 1, 101, 1, 2);
        // With goal 101 set and the gem tab shown, the change button asks to confirm the same tab
        // dungeon as add-goal did.
        TestGame.Click(panel, "OnClickBaoShifb");
        TestGame.Click(panel.ChangeGoalBtn);
        Assert.Equal("确定将队伍目标改为宝石副本二？", dialog.text.text);
    }

    [Fact]
    public void A_goal_push_tips_once_and_opens_its_tab()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open(40, 4);
        // The player is a member here (leader 2). A goal push tips the change and opens the goal's
        // tab.
        PushTeam(server, 2, 101, 1, 2);
        Assert.Equal("队伍目标已改为经验副本一", Tip());
        Assert.Equal("经验副本一", panel.copyName.text);
        Assert.True(panel.select1.activeSelf);
        // Blanking the tip label lets the repeat push of the same goal be seen to tip nothing.
        UIToolTipManager.Instance.popTipLabel.text = "";
        PushTeam(server, 2, 101, 1, 2);
        Assert.Equal("", Tip());

        // Goal 202 switches to the gem tab and shows the first gem dungeon.
        PushTeam(server, 2, 202, 1, 2);
        Assert.Equal("宝石副本一", panel.copyName.text);
        Assert.Equal(new[] { false, true }, Shown(panel.select1, panel.select2));
        // Goal 0 tips that the goal was cancelled and clears the title.
        PushTeam(server, 2, 0, 1, 2);
        Assert.Equal("队伍目标已取消", Tip());
        Assert.Equal("无", panel.copyName.text);
    }

    [Fact]
    public void Enter_asks_the_team_and_the_confirm_asks_to_enter()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        PushTeam(server, 1, 101, 1, 2, 3);
        // Enter sends a condition check with tp 1, goal 101, cost type 0 and difficulty 1.
        TestGame.Click(panel.enterCopyBtn);
        c2s_team_condition asked = server.Last<c2s_team_condition>();
        Assert.Equal(new[] { 1, 101, 0, 1 }, new[] { asked.tp, (int)asked.ltpid, (int)asked.cost_tp, (int)asked.ldiff });
        // A successful tp 1 reply hides the panel and shows TeamConfirm.
        server.Push(new s2c_create_team_res { tp = 1, res = true });
        Assert.False(panel.IsShow());
        Assert.True(GUIManager.TeamConfirm.IsShow());
        // Confirming sends the same check again, but with tp 2.
        TestGame.Click(GUIManager.TeamConfirm.okBtn);
        asked = server.Last<c2s_team_condition>();
        Assert.Equal(new[] { 2, 101, 0, 1 }, new[] { asked.tp, (int)asked.ltpid, (int)asked.cost_tp, (int)asked.ldiff });
    }

    [Fact]
    public void The_enter_result_creates_the_level_or_counts_down()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        PushTeam(server, 1, 101, 1, 2, 3);
        // A successful tp 2 reply makes the leader send c2s_create_lvl with npcid 0, goal 101 and
        // difficulty 1, plus a type 7 chat announcing the entry.
        server.Push(new s2c_create_team_res { tp = 2, res = true });
        c2s_create_lvl lvl = server.Last<c2s_create_lvl>();
        Assert.Equal(new[] { 0, 101, 1, 0 }, new[] { (int)lvl.npcid, (int)lvl.ltpid, (int)lvl.diff_lvl, (int)lvl.cost_tp });
        c2s_chat_msg chat = server.Last<c2s_chat_msg>();
        Assert.Equal(7, chat.tp);
        Assert.Equal("me带队进入了经验副本", chat.msg);

        // For goal 101 with cid 3 gone, the same success only tips too few members, and no second
        // level is created.
        server.Push(new s2c_leave_team { cid = 3 });
        server.Push(new s2c_create_team_res { tp = 2, res = true });
        Assert.Equal("队伍人数不足", Tip());
        Assert.Single(server.Requests.OfType<c2s_create_lvl>());

        // TeamConfirm is shown so the failure can be seen to hide it.
        GUIManager.TeamConfirm.ShowPad(true);
        // A failed tp 2 reply tips that a member does not qualify. It then starts a red 10S
        // countdown, reshows the panel and grays the enter button.
        server.Push(new s2c_create_team_res { tp = 2, res = false });
        Assert.Equal("有队员未满足进入条件", Tip());
        Assert.Equal("[ff0000]10S[-]", panel.timer.text);
        Assert.True(panel.IsShow());
        Assert.False(GUIManager.TeamConfirm.IsShow());
        Assert.Equal(new[] { true, false }, Shown(panel.enterCopyBtnGray, panel.enterCopyBtn));
        // 3.05 seconds after the start the label reads 7S.
        Engine.Tick(3.05f);
        Assert.Equal("[ff0000]7S[-]", panel.timer.text);
        // A second failure restarts the countdown at the same pace.
        server.Push(new s2c_create_team_res { tp = 2, res = false });
        // 3.05 seconds after the second failure it reads 7S again, so the failure reset the
        // countdown to 10.
        Engine.Tick(3.05f);
        Assert.Equal("[ff0000]7S[-]", panel.timer.text);
        // 7.1 more seconds make 10.15 since the restart, past the end: the timer hides and the
        // live enter button returns.
        Engine.Tick(7.1f);
        Assert.Equal(new[] { false, true, false }, Shown(panel.timer.gameObject, panel.enterCopyBtn, panel.enterCopyBtnGray));
    }

    [Fact]
    public void Entering_sends_a_cost_type_only_when_set_and_only_for_the_leader()
    {
        Server.GameServer server = TestGame.Start();
        // With carrlvl 12 and goal 203 the created level carries cost type 4, and the chat names
        // the gem dungeon.
        Open(40, 12);
        PushTeam(server, 1, 203, 1, 2);
        server.Push(new s2c_create_team_res { tp = 2, res = true });
        c2s_create_lvl lvl = server.Last<c2s_create_lvl>();
        Assert.Equal(new[] { 203, 4 }, new[] { (int)lvl.ltpid, lvl.cost_tp });
        Assert.Equal("me带队进入了宝石副本", server.Last<c2s_chat_msg>().msg);
        // Once cid 2 leads, the same success only tips that the entry confirmation ended, and no
        // level is sent.
        server.Push(new s2c_team_leader_change { cid = 2 });
        server.Push(new s2c_create_team_res { tp = 2, res = true });
        Assert.Equal("进入确认已结束", Tip());
        Assert.Single(server.Requests.OfType<c2s_create_lvl>());
    }

    [Fact]
    public void Recruit_posts_the_team_link_with_the_text()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        PushTeam(server, 1, 101, 1, 2);
        // The recruit dialog fills its text with the goal's 30-50 level range and the dungeon
        // name.
        TestGame.Click(panel.recruitBtn);
        ToolWriteTip write = UIToolTipManager.Instance.writeTip;
        Assert.Equal(new[] { "招募队员", "输入招募宣言", "等级30-50级经验副本一，速来！" }, new[] { write.title.text, write.hint.text, write.input.text });
        // An empty text sends no chat message.
        write.input.text = "";
        TestGame.Click(write.sendBtn);
        Assert.Empty(server.Requests.OfType<c2s_chat_msg>());
        TestGame.Click(panel.recruitBtn);
        write.input.text = "hi";
        TestGame.Click(write.sendBtn);
        // The type 7 post starts with a link built from tid 5, 0, goal 101 and difficulty 1. The
        // member count 2/5 follows, and the typed text comes last.
        c2s_chat_msg chat = server.Last<c2s_chat_msg>();
        Assert.Equal(7, chat.tp);
        Assert.Equal("[url=ApplyTeam_5_0_101_1][u][00ff00]<申请入队(2/5)>[-][/u][/url]hi", chat.msg);
    }

    [Fact]
    public void The_recruit_text_of_a_class_level_dungeon_names_its_class_levels()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open(60, 12);
        TestGame.Click(panel, "OnClickBaoShifb");
        PushTeam(server, 1, 203, 1, 2);
        TestGame.Click(panel.recruitBtn);
        // For goal 203 the default text gives a class-level range where goal 101 gave a level
        // range.
        Assert.Equal("需要十二转至二十转宝石副本二，速来！", UIToolTipManager.Instance.writeTip.input.text);
    }

    [Fact]
    public void Settings_flip_auto_accept_and_ask_for_direct_join()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        // Each setAutoReceive click flips CheckBoxApplyStatus in team data.
        TestGame.Click(panel, "setAutoReceive");
        Assert.True(GameDataManager.teamData.CheckBoxApplyStatus);
        TestGame.Click(panel, "setAutoReceive");
        Assert.False(GameDataManager.teamData.CheckBoxApplyStatus);
        // receiveApply asks for the opposite of the current direct-join state. It asks for true
        // first, then false once the server confirms true.
        TestGame.Click(panel.receiveApply);
        Assert.True(server.Last<c2s_set_dir_join>().dir_join);
        server.Push(new s2c_set_dir_join_res { dir_join = true });
        TestGame.Click(panel.receiveApply);
        Assert.False(server.Last<c2s_set_dir_join>().dir_join);
    }

    [Fact]
    public void With_auto_accept_on_a_join_request_is_accepted_at_once()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        PushTeam(server, 1, 0, 1);
        // Auto accept is switched on before the request arrives.
        TestGame.Click(panel, "setAutoReceive");
        server.Push(new s2c_team_join_reqs { reqs = { new team_join_reqs { cid = 5, name = "p5" } } });
        c2s_confirm_join_team_req sent = server.Last<c2s_confirm_join_team_req>();
        // The request is answered with accept at once, so the red dot never lights.
        Assert.True(sent.cid == 5 && sent.accept);
        Assert.False(panel.applyRed.activeSelf);
    }

    [Fact]
    public void Join_requests_light_the_apply_button_and_open_the_lists()
    {
        Server.GameServer server = TestGame.Start();
        TeamScript panel = Open();
        PushTeam(server, 1, 0, 1);
        server.Push(new s2c_team_join_reqs { reqs = { new team_join_reqs { cid = 5, name = "p5" }, new team_join_reqs { cid = 6, name = "p6" } } });
        TweenScale tween = panel.applyBtn.GetComponent<TweenScale>();
        // Two pending requests light applyRed and start the apply button's TweenScale.
        Assert.True(panel.applyRed.activeSelf);
        Assert.True(tween.enabled);
        // p5 joins the team, so the apply list must leave out that player's request.
        server.Push(new s2c_add_teammate { ply = Mate(5) });
        TestGame.Click(panel.applyBtn);
        // The apply rows are built on the next frame.
        Engine.Tick(Engine.FrameTime);
        ToolApplyPanelTip tip = UIToolTipManager.Instance.ToolApplyPanelTip;
        Assert.True(tip.gameObject.activeSelf);
        Assert.Equal(new[] { "p6" }, tip.itemParent.GetComponentsInChildren<applyItem>().Select(r => r.teamName.text));
        // OnClickFindTeam opens the team tip panel.
        TestGame.Click(panel, "OnClickFindTeam");
        Assert.True(UIToolTipManager.Instance.ToolTeamPanelTip.gameObject.activeSelf);

        // The scale is moved by hand so the reset to one below can be seen.
        tween.transform.localScale = new Vector3(1.2f, 1.2f, 1);
        // An empty request list hides the dot, stops the tween and puts the scale back to one.
        server.Push(new s2c_team_join_reqs());
        Assert.False(panel.applyRed.activeSelf);
        Assert.False(tween.enabled);
        Assert.Equal(Vector3.one, tween.transform.localScale);
    }

    [Fact]
    public void The_dungeon_map_opens_the_panel_on_its_tab()
    {
        // The player is level 40 with carrlvl 4, and the map gets chapter 1 data.
        TestGame.Start(m => { m.level = 40; m.carrlvl = 4; }).Push(new s2c_get_lvlmis_res { chapter = 1 });
        Pad_CopyMap pad = GUIManager.pad_CopyMap;
        // FirstIcons[3] opens the dungeon map, which shows after a frame.
        TestGame.Click(GUIManager.MainGUIPanel.FirstIcons[3]);
        Engine.Tick(Engine.FrameTime);
        // The map's team toggle and then its team button close the map and open the panel on the
        // first experience dungeon, with list2Tween shown.
        TestGame.Click(pad.teamToggle.gameObject);
        TestGame.Click(pad.teamBtn.gameObject);
        Assert.False(pad.IsShow());
        TeamScript panel = GUIManager.Teampanel;
        Assert.True(panel.IsShow());
        Assert.Equal("经验副本一", panel.copyName.text);
        Assert.Equal(new[] { true, false, true }, Shown(panel.select1, panel.select2, panel.list2Tween));

        TestGame.Click(panel, "close");
        // SetSelectCopyMap before ShowPad decides which tab the panel opens on; 1 opens the gem
        // tab.
        panel.SetSelectCopyMap(1, true);
        panel.ShowPad(true, 1);
        Assert.Equal("宝石副本一", panel.copyName.text);
        Assert.Equal(new[] { false, true }, Shown(panel.select1, panel.select2));

        TestGame.Click(panel, "close");
        // With 2 the panel opens on the second tab too, and list2Tween stays shown.
        panel.SetSelectCopyMap(2, true);
        panel.ShowPad(true, 1);
        Assert.Equal(new[] { false, true, true }, Shown(panel.select1, panel.select2, panel.list2Tween));
    }
}
