/*
 * Checks shared helpers: Variant conversions between int, string, uint and bool, and its null,
 * empty or zero readings of missing keys. It also covers DebugTrace.Printf substitution, language
 * table lookups, timer loops and one-shots driven by Engine.Tick, and the dialog tip's button
 * callbacks.
 */
using System.Collections.Generic;
using Cross;
using UnityEngine;
using Xunit;

public class CoreTests
{
    [Fact]
    public void Variant_converts_between_kinds_and_reads_missing_keys_as_null()
    {
        Variant group = APP.createGroup("lvl", 5, "name", "abc", "cnt", "12", "on", true);
        Assert.Equal(5, group["lvl"]._int);
        Assert.Equal("5", group["lvl"]._str);
        Assert.Equal(12u, group["cnt"]._uint);
        Assert.Equal(12, (int)group["cnt"]);
        Assert.True(group["on"]._bool);
        Assert.Equal("abc", (string)group["name"]);
        // The indexer gives null for an absent key, while the string and int casts turn that into
        // "" and 0, so code that casts needs no null check.
        Assert.Null(group["missing"]);
        Assert.Equal("", (string)group["missing"]);
        Assert.Equal(0, (int)group["missing"]);
        Assert.True(group.ContainsKey("lvl"));
        Assert.False(group.ContainsKey("missing"));

        Variant list = new Variant();
        list.pushBack(3);
        list.pushBack("x");
        Assert.True(list.isArr);
        Assert.Equal(2, list._arr.Count);
        Assert.Equal("x", list[1]._str);
    }

    [Fact]
    public void Printf_fills_each_placeholder_in_order()
    {
        Assert.Equal("a1b2c", DebugTrace.Printf("a%sb%sc", "1", "2"));
        // A placeholder left without an argument stays in the output as a literal %s.
        Assert.Equal("only 1 and %s", DebugTrace.Printf("only %s and %s", "1"));
    }

    [Fact]
    public void A_missing_language_key_or_table_reads_as_empty()
    {
        TestGame.Start();
        Assert.Equal("发送招募", SystemManager.database.GetLanguagePark("LGUIClanImpl", "sendMsgTxt"));
        Assert.Equal("", SystemManager.database.GetLanguagePark("LGUIClanImpl", "nothing"));
        Assert.Equal("", SystemManager.database.GetLanguagePark("nothing", "sendMsgTxt"));
    }

    [Fact]
    public void Timer_runs_loops_on_the_frame_loop_until_cleared()
    {
        TestGame.Start();
        List<string> runs = new List<string>();
        TimerHandler loop = APP.Instance.timer.doLoop(1000, () => runs.Add("loop"));
        APP.Instance.timer.doOnce(1500, () => runs.Add("once"));
        // Over 3.01 seconds the 1000 ms loop fires at 1, 2 and 3 s, and the 1500 ms one-shot fires
        // between the first two, giving loop, once, loop, loop. The extra 0.01 s makes sure the 3
        // s firing is reached.
        Engine.Tick(3.01f);
        Assert.Equal(new[] { "loop", "once", "loop", "loop" }, runs);
        // Once the loop is cleared, three more seconds add nothing, and the one-shot that already
        // ran does not come back.
        APP.Instance.timer.clearTimer(loop);
        Engine.Tick(3f);
        Assert.Equal(4, runs.Count);
    }

    [Fact]
    public void Dialog_runs_the_action_of_the_button_clicked()
    {
        TestGame.Start();
        string done = null;
        UIToolTipManager.Instance.ShowDialogTip("sure?", () => done = "ok", () => done = "cancel");
        ToolDialogTip dialog = UIToolTipManager.Instance.dialogTip;
        Assert.Equal("sure?", dialog.text.text);
        // Each button runs its own action and hides the dialog.
        TestGame.Click(dialog.cancelBtn);
        Assert.Equal("cancel", done);
        Assert.False(dialog.gameObject.activeSelf);
        // A null cancel action is accepted, and ok still runs its action.
        UIToolTipManager.Instance.ShowDialogTip("sure?", () => done = "ok", null);
        TestGame.Click(dialog.okBtn);
        Assert.Equal("ok", done);
    }
}
