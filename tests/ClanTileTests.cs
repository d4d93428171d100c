/*
 * Drives the guild skill and guild task tiles inside a started test game. Each test loads a tile,
 * feeds it a Variant group shaped like server data through InitData, and asserts the labels,
 * sprites and button states it draws. Skill tests first give the player guild id 3 and push that
 * guild's info with a chosen level, because the tile weighs a skill's unlock level against it.
 * Clicks go through TestGame.Click, and outgoing requests are read back from the fake server with
 * Last.
 */
using System.Linq;
using Cross;
using NetSocket.Request;
using UnityEngine;
using Xunit;

public class ClanTileTests
{
    /// <summary>
    /// Builds one skill level entry whose "att" is an array holding a single attribute group, so
    /// the tile always receives a list. The tests read clang back as the cost text and clan_lvl as
    /// the guild level needed. Both default to 0 for a current level, which carries neither.
    /// </summary>
    static Variant Level(int lv, string att, int value, int clang = 0, int clanLvl = 0)
    {
        Variant atts = new Variant();
        atts.pushBack(APP.createGroup(att, value));
        return APP.createGroup("lv", lv, "att", atts, "clang", clang, "clan_lvl", clanLvl);
    }

    /// <summary>
    /// The player's clanid and the pushed reply both use 3. The reply is pushed before the tile is
    /// loaded, so the guild level is already known when InitData runs.
    /// </summary>
    static template_clan_skill StartWithGuildLevel(Server.GameServer server, uint lvl)
    {
        TestGame.Self(m => m.clanid = 3);
        server.Push(new s2c_get_clan_info_res { clanid = 3, info = new clan_base_info { lvl = lvl } });
        return TestGame.Load<template_clan_skill>();
    }

    [Fact]
    public void Skill_tile_shows_level_cost_and_next_effect_or_maxed()
    {
        template_clan_skill tile = StartWithGuildLevel(TestGame.Start(), 5);
        // With both cur and nxt given, the tile shows the current level over max, the next level's
        // clang (400) as the cost, and the next level's value (150) as the effect. Guild level 5
        // is at least nxt's clan_lvl 3, so the button stays enabled.
        tile.InitData(APP.createGroup("skid", 5, "max", 10, "cur", Level(2, "hp_in_add", 100), "nxt", Level(3, "hp_in_add", 150, 400, 3)));
        Assert.Equal("生命", tile.attrName.text);
        Assert.Equal("400", tile.cost.text);
        Assert.Equal("2 / 10级", tile.attrValue.text);
        Assert.Equal("生命+[00ff00]150[-]", tile.state.text);
        Assert.True(tile.btn_up.enabled);

        // Only cur at level 10 of max 10 takes the maxed branch. It shows the current effect in
        // its own colour markup, the maxed text, a disabled button and a gray background.
        tile.InitData(APP.createGroup("skid", 6, "max", 10, "cur", Level(10, "atk_rate_in_add", 50)));
        Assert.Equal("10 / 10级", tile.attrValue.text);
        Assert.Equal("[C7BA9C]攻击率[-][00ff00]+[0164a9]50[-]", tile.state.text);
        Assert.Equal("已满级", tile.maxUp.text);
        Assert.False(tile.btn_up.enabled);
        Assert.Equal(Color.gray, tile.btn_back.color);
    }

    [Fact]
    public void Skill_tile_waits_for_the_guild_level()
    {
        template_clan_skill tile = StartWithGuildLevel(TestGame.Start(), 2);
        // Without cur the level reads 0. Guild level 2 is below nxt's clan_lvl 4, so the state
        // shows the red unlock requirement and the button is disabled.
        tile.InitData(APP.createGroup("skid", 6, "max", 10, "nxt", Level(1, "atk_rate_in_add", 25, 100, 4)));
        Assert.Equal("0 / 10级", tile.attrValue.text);
        Assert.Equal("[ff3838]4级军团解锁[-]", tile.state.text);
        Assert.False(tile.btn_up.enabled);
    }

    [Fact]
    public void Skill_tiles_7_to_13_show_their_next_effect()
    {
        template_clan_skill tile = StartWithGuildLevel(TestGame.Start(), 5);
        string[] atts = { "miss_rate_in_add", "matk_rate_in_add", "mmiss_rate_in_add", "mdef_in_add", "matk_in_add", "def_in_add", "atk_in_add" };
        // One tile is reused for skids 7 to 13, so each state text is captured right after its
        // InitData. Rate attributes turn value 50 into 5 with a percent sign. Flat attributes show
        // 50 unchanged.
        string[] shown = atts.Select((a, i) => { tile.InitData(APP.createGroup("skid", 7 + i, "max", 10, "nxt", Level(1, a, 50, 100, 1))); return tile.state.text; }).ToArray();
        Assert.Equal(new[] { "闪避+[00ff00]5[-]%", "法攻+[00ff00]5[-]%", "法闪+[00ff00]5[-]%", "法防+[00ff00]50[-]",
            "法攻+[00ff00]50[-]", "防御+[00ff00]50[-]", "攻击+[00ff00]50[-]" }, shown);
    }

    [Fact]
    public void Upgrade_sends_the_skill_up_request()
    {
        Server.GameServer server = TestGame.Start();
        template_clan_skill tile = StartWithGuildLevel(server, 5);
        tile.InitData(APP.createGroup("skid", 5, "max", 10, "nxt", Level(1, "hp_in_add", 100, 100, 1)));
        // The click sends c2s_skill_up with the tile's skid (5) and leaves skillData.isCanSendMsg
        // false.
        TestGame.Click(tile.btn_up.gameObject);
        Assert.Equal(5u, server.Last<c2s_skill_up>().skid);
        Assert.False(GameDataManager.skillData.isCanSendMsg);
    }

    static Variant Task(bool accept, bool complete, bool commit)
    {
        // Quality 3 sits under playRmisInfo.appgoal.qual and the description under misinfo.str.
        // The three flags give the task's state.
        return APP.createGroup("playRmisInfo", APP.createGroup("appgoal", APP.createGroup("qual", 3)),
            "misinfo", APP.createGroup("str", "kill 5"), "accept", accept, "complete", complete, "commit", commit);
    }

    [Fact]
    public void Task_tile_shows_stars_description_and_state()
    {
        TestGame.Start();
        template_clan_task tile = TestGame.Load<template_clan_task>();
        // qual 3 fills the first three star sprites, so index 2 is full and index 3 is empty.
        // Accepted and complete but not committed shows the claimable sprite. InitData and
        // UpdateDesc each colour the same description with a different prefix.
        tile.InitData(Task(true, true, false));
        UISprite[] stars = tile.stars.GetComponentsInChildren<UISprite>();
        Assert.Equal("星星1", stars[2].spriteName);
        Assert.Equal("星星1空", stars[3].spriteName);
        Assert.Equal("可领取", tile.state.spriteName);
        Assert.Equal("[5bff2f]kill 5", tile._desc.text);
        tile.UpdateDesc(Task(true, true, false));
        Assert.Equal("[00ff00]kill 5", tile._desc.text);
        tile.InitData(Task(false, false, false));
        Assert.False(tile.state.gameObject.activeSelf);
        // A null task leaves the previous description as it was.
        tile.InitData(null);
        Assert.Equal("[00ff00]kill 5", tile._desc.text);
    }

    [Fact]
    public void Picking_a_task_hands_it_to_the_guild_task_page()
    {
        TestGame.Start();
        template_clan_task tile = TestGame.Load<template_clan_task>();
        // Before any click the guild task page holds no curTask. Clicking the tile hands over its
        // data, and the page then shows the task's description.
        tile.InitData(Task(true, false, false));
        Assert.Null(GUIManager.ClanPanel._clanTask.curTask);
        TestGame.Click(tile.gameObject);
        Assert.Equal("kill 5", GUIManager.ClanPanel._clanTask.taskDesc.text);
    }
}
