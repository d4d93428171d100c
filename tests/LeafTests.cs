/*
 * Drives two small UI components through the test game harness. setgrey must grey its a and c
 * sprites as soon as it loads, and temptxt must hide itself when closed. temptxt also turns its
 * input into one chat request and then blocks further posts behind a countdown on its button
 * label. The post test pushes the clan info reply and ticks one frame before loading, so the sent
 * text can carry clan id 12 and the direct-join flag 1.
 */
using System.Linq;
using NetSocket.Request;
using UnityEngine;
using Xunit;

public class LeafTests
{
    [Fact]
    public void Setgrey_greys_both_sprites_on_awake()
    {
        TestGame.Start();
        setgrey grey = TestGame.Load<setgrey>();
        Assert.Equal(Color.gray, grey.a.color);
        Assert.Equal(Color.gray, grey.c.color);
    }

    [Fact]
    public void Close_hides_the_recruitment_entry()
    {
        TestGame.Start();
        temptxt entry = TestGame.Load<temptxt>();
        TestGame.Click(entry, "close");
        Assert.False(entry.gameObject.activeSelf);
    }

    [Fact]
    public void Post_sends_the_join_link_to_recruitment_chat_then_waits_60_seconds()
    {
        Server.GameServer server = TestGame.Start(m => m.clanid = 12);
        server.Push(new s2c_get_clan_info_res { clanid = 12, info = new clan_base_info { direct_join = 1 } });
        temptxt entry = TestGame.Load<temptxt>();
        Engine.Tick(Engine.FrameTime);

        // An empty input must send nothing at all.
        entry.input.text = "";
        TestGame.Click(entry.btn);
        Assert.Empty(server.Requests.OfType<c2s_chat_msg>());

        entry.input.text = "join us";
        TestGame.Click(entry.btn);
        c2s_chat_msg sent = server.Last<c2s_chat_msg>();
        Assert.Equal(7, sent.tp);
        Assert.Equal("join us{clkpar=joinClanLink_12_1}", sent.msg);
        Assert.Equal("60秒后可再次发送", entry.btnLabel.text);

        // After 10 of the 60 seconds the label reads 50, and a click during the countdown adds no
        // request.
        Engine.Tick(10f);
        Assert.Equal("50秒后可再次发送", entry.btnLabel.text);
        TestGame.Click(entry.btn);
        Assert.Single(server.Requests.OfType<c2s_chat_msg>());

        // 51 more seconds makes 61 in all, past the wait, so the label resets and the next click
        // sends a second message.
        Engine.Tick(51f);
        Assert.Equal("发送招募", entry.btnLabel.text);
        TestGame.Click(entry.btn);
        Assert.Equal(2, server.Requests.OfType<c2s_chat_msg>().Count());
    }
}
