/*
 * Drives the bag logic end to end through a test game server: each test starts the game, pushes
 * server replies that fill or change the bag and the worn equipment, and then checks the bag
 * indexes, per-type counts, tips, effect names and the requests the client sent back. StartWithBag
 * builds the shared starting state that most tests begin from, and the static properties read
 * global state (the bag in PlayerManager, the tip label, the effect label, the server clock), so
 * every test relies on TestGame.Start giving it a fresh game before anything is pushed. Assertions
 * follow each Push directly, so the tests rely on a reply being handled before Push returns.
 * Client requests are read back with server.Last or server.Requests.
 */
using System.Collections.Generic;
using System.Linq;
using NetSocket.Request;
using UnityEngine;
using Xunit;

public class BagTests
{
    /// <summary>
    /// Read through PlayerManager on every access, so a test always sees the bag of the game it
    /// just started rather than one kept from an earlier test.
    /// </summary>
    static BagPacks Bag { get { return PlayerManager.bagPacks; } }

    /// <summary>
    /// Only the latest tip text is visible, so each check must come right after the step that shows
    /// it; a later message overwrites an earlier one.
    /// </summary>
    static string Tip { get { return UIToolTipManager.Instance.popTipLabel.text; } }

    /// <summary>
    /// Like Tip, this holds only the latest effect name, so a forge or merge step must be checked
    /// before the next one runs.
    /// </summary>
    static string Effect { get { return GUIManager.effectManager.effectName.text; } }

    /// <summary>
    /// Server clock divided by 1000 and truncated to uint. The expiry tests set expire to Now + 3
    /// and then tick 6, so the item must count as expired after that single tick.
    /// </summary>
    static uint Now { get { return (uint)(NetSocket.Connection.cur_server_tm / 1000); } }

    /// <summary>
    /// Count defaults to 1; tests also pass the result where a plain item is expected, for example
    /// Eqp(12, 5003) stands for the stack of item 12 in the batch-use tests.
    /// </summary>
    static EquipInfo Eqp(uint id, uint tpid, uint cnt = 1)
    {
        return new EquipInfo { id = id, tpid = tpid, cnt = cnt };
    }

    /// <summary>Starts the game with a bag of 40 slots: equipment 11 (3002), 12 (3 of 5003), 13 (2 of 7001); 21 (3002) worn.</summary>
    static Server.GameServer StartWithBag()
    {
        Server.GameServer server = TestGame.Start();
        // Capacity and the three entries come in one msg_pkg_info, split over the eqp, ci and itm
        // lists; the first test shows eqp entries become EquipmentItem and the other two become
        // BagItem.
        msg_pkg_info info = new msg_pkg_info { maxi = 40 };
        info.eqp.Add(Eqp(11, 3002));
        info.ci.Add(new BaseItemInfo { id = 12, tpid = 5003, cnt = 3 });
        info.itm.Add(new ItemInfo { id = 13, tpid = 7001, cnt = 2 });
        server.Push(new s2c_get_items_res { info = info });
        // Worn equipment comes only from the player detail reply, not from the item list, so 21
        // goes to EquipmentPackIndexs and never into the bag.
        s2c_player_detail_info detail = new s2c_player_detail_info { pinfo = new msg_player_detail() };
        detail.pinfo.equip.Add(Eqp(21, 3002));
        server.Push(detail);
        return server;
    }

    [Fact]
    public void The_bag_list_fills_the_bag_by_id_and_shows_the_count()
    {
        StartWithBag();
        Assert.Equal(40u, Bag.bagOpenCount);
        Assert.IsType<EquipmentItem>(Bag.BagItemPackIndexs[11]);
        Assert.IsType<BagItem>(Bag.BagItemPackIndexs[12]);
        Assert.IsType<BagItem>(Bag.BagItemPackIndexs[13]);
        Assert.Equal(3, Bag.ItemCount[5003]);
        // The label counts entries, not units: ids 11, 12 and 13 give 3, although the stacks hold
        // 1 + 3 + 2 = 6 items.
        Assert.Equal("3/40", GUIManager.BagPanel.capCount.text);

        // A get_items reply without info leaves the three entries in place rather than clearing
        // the bag.
        NetworkManager.ClientHandle.Server.Push(new s2c_get_items_res());
        Assert.Equal(3, Bag.BagItemPackIndexs.Count);
    }

    [Fact]
    public void The_worn_equipment_fills_the_body_entries()
    {
        Server.GameServer server = StartWithBag();
        Assert.Equal(new uint[] { 21 }, Bag.EquipmentPackIndexs.Keys.ToArray());
        Assert.Equal(3002u, Bag.EquipmentPackIndexs[21].info.tpid);
        // A detail reply with a null equipment list keeps the worn entry instead of emptying the
        // body entries.
        server.Push(new s2c_player_detail_info { pinfo = new msg_player_detail { equip = null } });
        Assert.Single(Bag.EquipmentPackIndexs);
    }

    [Fact]
    public void Item_changes_add_count_remove_and_reorder()
    {
        Server.GameServer server = StartWithBag();
        // One change message carries adds, count changes, removals and a new order, all applied
        // from a single push.
        s2c_item_change change = new s2c_item_change();
        change.add.Add(new BaseItemInfo { id = 31, tpid = 5001, cnt = 2 });
        change.modcnts.Add(new msg_item_cnt { id = 12, cnt = 5 });
        // A new count of 0 takes item 13 out of the bag instead of keeping an empty stack.
        change.modcnts.Add(new msg_item_cnt { id = 13, cnt = 0 });
        // Removal reaches both kinds of entry: 21 is worn and 11 is in the bag, while 99 is
        // unknown and is skipped without error.
        change.rmvids.AddRange(new uint[] { 21, 11, 99 });
        change.pkgitmidx = new List<uint> { 31, 12 };
        server.Push(change);

        // Adding item 31 makes the client send a use request for it on its own, which the test
        // expects for type 5001.
        Assert.Equal(31u, server.Last<c2s_use_uitem>().id);
        Assert.Equal(5u, Bag.BagItemPackIndexs[12].info.cnt);
        // The count is replaced, not added: stack 12 goes from 3 to the sent 5, and ItemCount
        // follows with 5.
        Assert.Equal(5, Bag.ItemCount[5003]);
        Assert.Equal(new uint[] { 12, 31 }, Bag.BagItemPackIndexs.Keys.OrderBy(k => k));
        // With 11 removed from the bag and 21 from the body, no entry of type 3002 is left, so its
        // count is 0.
        Assert.Equal(0, Bag.ItemCount[3002]);
        Assert.Empty(Bag.EquipmentPackIndexs);
        // The dictionary keys only hold membership (12, 31 once sorted); the panel order comes
        // from pkgitmidx, so 31 is shown before 12.
        Assert.Equal(new uint[] { 31, 12 }, GUIManager.BagPanel.bagItems.Take(2).Select(s => s.bagItem.info.id));

        // Item 13 of type 7001 was removed above, so the new stack of 4 is the whole count and the
        // gain tip shows x4.
        server.Push(new s2c_item_change { add = { new BaseItemInfo { id = 32, tpid = 7001, cnt = 4 } } });
        Assert.Equal("获得了军团宝箱 x4", Tip);
        Assert.Equal(4, Bag.ItemCount[7001]);
    }

    [Fact]
    public void A_change_without_an_order_keeps_the_order_and_an_item_without_attachment_takes_one()
    {
        Server.GameServer server = StartWithBag();
        // The order set here has to survive the next change, which carries no pkgitmidx.
        server.Push(new s2c_item_change { pkgitmidx = new List<uint> { 13, 11, 12 } });
        server.Push(new s2c_item_change { modcnts = { new msg_item_cnt { id = 12, cnt = 2 } } });
        Assert.Equal(new uint[] { 13, 11, 12 }, GUIManager.BagPanel.bagItems.Take(3).Select(s => s.bagItem.info.id));
        // Equipment 14 arrives with no addition_att, and the forge reply of type 9 must create one
        // for it.
        server.Push(new s2c_item_change { add = { new EquipInfo { id = 14, tpid = 3001, cnt = 1 } } });
        server.Push(new s2c_eqp_forge_res { tp = 9, id = 14, succ = new msg_forge_succ { addition_att = new msg_addition_att { att_id = 4, att_lvl = 2 } } });
        Assert.Equal(2u, Bag.BagItemPackIndexs[14].info.addition_att.att_lvl);
        Assert.Equal("附属成功", Effect);
    }

    [Fact]
    public void Using_an_item_sends_the_request_and_the_reply_sets_the_count_and_gold()
    {
        Server.GameServer server = StartWithBag();
        // UseItem with only an id sends -9999999 for both idx and batch.
        Bag.UseItem(12);
        c2s_use_uitem sent = server.Last<c2s_use_uitem>();
        Assert.Equal(new[] { 12, -9999999, -9999999 }, new[] { (int)sent.id, sent.idx, sent.batch });

        // The reply's cnt is the new count, not an amount used: 3 becomes 1. The gold value from
        // pkgs shows up on the character as 50.
        server.Push(new s2c_use_uitem_res { res = 1, id = 12, cnt = 1, pkgs = { new msg_pkg_val { name = "gold", val = 50 } } });
        Assert.Equal(1u, Bag.BagItemPackIndexs[12].info.cnt);
        Assert.Equal(50, PlayerManager.characterInfo.gold);
        // A success with cnt 0 drops the entry and brings ItemCount for 5003 to 0.
        server.Push(new s2c_use_uitem_res { res = 1, id = 12, cnt = 0 });
        Assert.False(Bag.BagItemPackIndexs.ContainsKey(12));
        Assert.Equal(0, Bag.ItemCount[5003]);

        // On a failed reply the cnt of 0 is not applied, so item 13 keeps its count of 2.
        server.Push(new s2c_use_uitem_res { res = -1, id = 13, cnt = 0, pkgs = { new msg_pkg_val { name = "gold", val = 50 } } });
        Assert.Equal(2u, Bag.BagItemPackIndexs[13].info.cnt);
        Assert.Equal(50, PlayerManager.characterInfo.gold);
    }

    [Fact]
    public void Equipping_swaps_the_worn_item_into_the_bag_and_calls_back_once()
    {
        Server.GameServer server = StartWithBag();
        int calls = 0;
        // The callback is registered after the request is sent, and it still runs when the reply
        // arrives, so it only has to be set before the reply.
        Bag.ChangeEqp(true, 11);
        Bag.SetEqpChangeBack(() => calls++);
        c2s_change_eqp sent = server.Last<c2s_change_eqp>();
        Assert.Equal(11u, sent.id);
        Assert.True(sent.add);

        // On success the removed item 21 goes into the bag and the added item 11 leaves the bag
        // for the body; only 21 of type 3002 is in the bag, so the count is 1.
        server.Push(new s2c_change_eqp_res { res = 1, rmv = { Eqp(21, 3002) }, add = Eqp(11, 3002) });
        Assert.Equal(new uint[] { 11 }, Bag.EquipmentPackIndexs.Keys.ToArray());
        Assert.True(Bag.BagItemPackIndexs.ContainsKey(21));
        Assert.False(Bag.BagItemPackIndexs.ContainsKey(11));
        Assert.Equal(1, Bag.ItemCount[3002]);
        // The failed reply shows the failure tip but does not run the callback again, which keeps
        // the total at one call.
        server.Push(new s2c_change_eqp_res { res = -1 });
        Assert.Equal(1, calls);
        Assert.Equal("操作失败", Tip);

        // Once the level reply marks a battle server, ChangeEqp shows a tip and sends nothing, so
        // only the first request exists.
        server.Push(new s2c_enter_lvl_res { battle_srv = true });
        Bag.ChangeEqp(false, 11);
        Assert.Equal("跨服战场中不能更换装备", Tip);
        Assert.Single(server.Requests.OfType<c2s_change_eqp>());
    }

    [Fact]
    public void The_arrows_compare_with_the_worn_equipment_from_the_start_and_after_a_change()
    {
        Server.GameServer server = TestGame.Start();
        // Both items are type 3004 and differ only in flvl: the bag copy has 0 and the worn one
        // has 5.
        server.Push(new s2c_get_items_res { info = new msg_pkg_info { maxi = 40, eqp = { Eqp(11, 3004) } } });
        EquipInfo worn = Eqp(21, 3004);
        worn.flvl = 5;
        server.Push(new s2c_player_detail_info { pinfo = new msg_player_detail { equip = { worn } } });
        GUIManager.BagPanel.ShowPad(true);
        GuiBagItem[] slots = GUIManager.BagPanel.bagItems;
        // The bag item at flvl 0 is weaker than the worn one at 5, so it gets the down arrow.
        Assert.Equal("向下箭头", slots[0].upSprite.spriteName);
        // After the swap 21 at flvl 5 is in the bag and 11 at flvl 0 is worn, so the comparison
        // turns the other way and the arrow flips up and is shown.
        server.Push(new s2c_change_eqp_res { res = 1, rmv = { worn }, add = Eqp(11, 3004) });
        Assert.Equal(21u, slots[1].bagItem.info.id);
        Assert.Equal("向上箭头", slots[1].upSprite.spriteName);
        Assert.True(slots[1].upSprite.gameObject.activeSelf);
    }

    [Fact]
    public void An_item_arriving_in_the_open_bag_gets_its_arrow()
    {
        Server.GameServer server = StartWithBag();
        GUIManager.BagPanel.ShowPad(true);
        // The bag is already open when the item arrives, so its slot must get its arrow right
        // away; the three starting entries fill slots 0 to 2 and it lands in slot 3.
        server.Push(new s2c_item_change { add = { Eqp(51, 3004) } });
        GuiBagItem slot = GUIManager.BagPanel.bagItems[3];
        Assert.Equal(51u, slot.bagItem.info.id);
        Assert.Equal("向上箭头", slot.upSprite.spriteName);
        Assert.True(slot.upSprite.gameObject.activeSelf);
    }

    [Fact]
    public void A_bag_items_tip_shows_its_name()
    {
        StartWithBag();
        GUIManager.BagPanel.ShowPad(true);
        // Slot 2 holds item 13, so its tip shows that item's name.
        TestGame.Click(GUIManager.BagPanel.bagItems[2].gameObject);
        ToolItemTip tip = UIToolTipManager.Instance.itemTip;
        Assert.Equal("军团宝箱", tip.nameLabel.text);
        // The tip's slot shows no lock and no arrow.
        Assert.False(tip.item.lockSprite.gameObject.activeSelf);
        Assert.False(tip.item.upSprite.gameObject.activeSelf);
    }

    [Fact]
    public void An_equipments_tip_shows_its_name()
    {
        StartWithBag();
        GUIManager.BagPanel.ShowPad(true);
        // Slot 0 holds equipment 11, so an equipment's tip shows the name as well.
        TestGame.Click(GUIManager.BagPanel.bagItems[0].gameObject);
        Assert.Equal("玄铁护腕", UIToolTipManager.Instance.itemTip.nameLabel.text);
    }

    [Fact]
    public void A_gain_in_a_stack_names_the_item_and_the_count()
    {
        // The tip reports the gain, not the new total: the count goes from 2 to 5, so it shows x3.
        StartWithBag().Push(new s2c_item_change { modcnts = { new msg_item_cnt { id = 13, cnt = 5 } } });
        Assert.Equal("获得了军团宝箱 x3", Tip);
    }

    [Fact]
    public void A_sale_removes_the_item_adds_the_gold_or_tells_the_error()
    {
        Server.GameServer server = StartWithBag();
        // A successful sale removes the entry, zeroes the count for its type, adds the earnings to
        // gold and shows the sale tip.
        server.Push(new s2c_sell_item_res { res = 1, id = 13, earn = 30 });
        Assert.False(Bag.BagItemPackIndexs.ContainsKey(13));
        Assert.Equal(0, Bag.ItemCount[7001]);
        Assert.Equal(30, PlayerManager.characterInfo.gold);
        Assert.Equal("您成功进行了出售", Tip);

        // A failed sale keeps item 12 and shows the sale failure text.
        server.Push(new s2c_sell_item_res { res = -1, id = 12, earn = 30 });
        Assert.Equal("出售失败，操作失败", Tip);
        Assert.True(Bag.BagItemPackIndexs.ContainsKey(12));
    }

    [Fact]
    public void Sale_reply_for_an_item_no_longer_in_the_bag_still_adds_the_gold()
    {
        Server.GameServer server = StartWithBag();
        // Gold from a successful sale is added even when the id is not in the bag, and the three
        // entries are left as they were.
        server.Push(new s2c_sell_item_res { res = 1, id = 77, earn = 30 });
        Assert.Equal(30, PlayerManager.characterInfo.gold);
        Assert.Equal(3, Bag.BagItemPackIndexs.Count);
    }

    [Fact]
    public void Forge_results_write_the_item_and_show_their_effect()
    {
        Server.GameServer server = StartWithBag();
        // Forge type 1 writes flvl and bnd from succ onto the bag item and shows the success
        // effect.
        server.Push(new s2c_eqp_forge_res { tp = 1, id = 11, succ = new msg_forge_succ { flvl = 5, bnd = true } });
        Assert.Equal(5u, Bag.BagItemPackIndexs[11].info.flvl);
        Assert.True(Bag.BagItemPackIndexs[11].info.bnd);
        Assert.Equal("强化成功", Effect);
        // The same forge type also finds worn items: the failure branch writes its flvl of 2 onto
        // worn 21 and shows the failure effect.
        server.Push(new s2c_eqp_forge_res { tp = 1, id = 21, failed = new msg_forge_failed { flvl = 2 } });
        Assert.Equal(2u, Bag.EquipmentPackIndexs[21].info.flvl);
        Assert.Equal("强化失败", Effect);
        // Type 8 moves the level: new_eqp gives 21 flvl 5, and old_eqp has no flvl set, so item 11
        // drops from 5 to 0.
        server.Push(new s2c_eqp_forge_res { tp = 8, id = 11, succ_8 = true, new_eqp = new msg_forge_eqp { id = 21, flvl = 5 }, old_eqp = new msg_forge_eqp { id = 11 } });
        Assert.Equal(new uint[] { 0, 5 }, new[] { Bag.BagItemPackIndexs[11].info.flvl, Bag.EquipmentPackIndexs[21].info.flvl });
        Assert.Equal("强化转移成功", Effect);
        // Type 9 attaches addition_att to the worn item as well as to bag items.
        server.Push(new s2c_eqp_forge_res { tp = 9, id = 21, succ = new msg_forge_succ { addition_att = new msg_addition_att { att_id = 4, att_lvl = 2 } } });
        Assert.Equal(2u, Bag.EquipmentPackIndexs[21].info.addition_att.att_lvl);
        Assert.Equal("附属成功", Effect);
        // Type 12 carries the target id inside succ with res 1, not in the top-level id, and
        // writes t_lvl 3 onto bag item 11.
        server.Push(new s2c_eqp_forge_res { tp = 12, res = 1, succ = new msg_forge_succ { id = 11, t_lvl = 3 } });
        Assert.Equal(3u, Bag.BagItemPackIndexs[11].info.t_lvl);
        Assert.Equal("转职成功", Effect);
        // Type 14 writes fh; fh 2 shows one effect and fh 0 shows another, so the same type covers
        // both cases.
        server.Push(new s2c_eqp_forge_res { tp = 14, id = 21, succ = new msg_forge_succ { fh = 2 } });
        Assert.Equal(2u, Bag.EquipmentPackIndexs[21].info.fh);
        Assert.Equal("附魂成功", Effect);
        server.Push(new s2c_eqp_forge_res { tp = 14, id = 21, succ = new msg_forge_succ { fh = 0 } });
        Assert.Equal("回收成功", Effect);

        // A forge reply for an unknown id changes nothing, so flvl 9 must appear on no bag or worn
        // item.
        server.Push(new s2c_eqp_forge_res { tp = 1, id = 55, succ = new msg_forge_succ { flvl = 9 } });
        Assert.DoesNotContain(9u, Bag.BagItemPackIndexs.Values.Select(i => i.info.flvl).Concat(Bag.EquipmentPackIndexs.Values.Select(i => i.info.flvl)));
    }

    [Fact]
    public void Embedding_uses_a_stone_and_fills_the_slot_removal_gives_it_back()
    {
        Server.GameServer server = StartWithBag();
        // The worn item first needs an active empty slot at index 0 for the embed reply to fill.
        Bag.EquipmentPackIndexs[21].info.stn.Add(new StoneInfo { idx = 0, is_active = true });
        // stnids names the stack that pays for the stone: stack 12 goes from 3 to 2 and slot 0
        // gets type 5003.
        server.Push(new s2c_embed_stone_res { res = 1, stnids = { 12 }, succ = new msg_embed_succ { eqpid = 21, stn = { new StoneInfo { id = 12, tpid = 5003, idx = 0, is_active = true } } } });
        Assert.Equal("镶嵌成功", Effect);
        Assert.Equal(2u, Bag.BagItemPackIndexs[12].info.cnt);
        Assert.Equal(5003u, Bag.EquipmentPackIndexs[21].info.stn[0].tpid);
        Assert.True(Bag.EqpHasStone(Bag.EquipmentPackIndexs[21]));

        // Removing the stone clears the slot's tpid to 0 and returns the stone to stack 12, back
        // to 3.
        server.Push(new s2c_remove_stone_res { res = 1, eqpid = 21, stnid = 12 });
        Assert.Equal(0u, Bag.EquipmentPackIndexs[21].info.stn[0].tpid);
        Assert.Equal(3u, Bag.BagItemPackIndexs[12].info.cnt);

        // A failed embed shows both the failure effect and the failure tip.
        server.Push(new s2c_embed_stone_res { res = -1 });
        Assert.Equal("镶嵌失败", Effect);
        Assert.Equal("操作失败", Tip);
    }

    [Fact]
    public void Buying_sends_the_request_when_affordable_and_the_reply_calls_back_once()
    {
        Server.GameServer server = StartWithBag();
        // With yb at 30, buying 3 of type 5004 passes the check and 4 does not.
        TestGame.Self(m => m.yb = 30);
        // A return of 0 means the request was sent; npcid 1 and mktp 0 are the values for an
        // ordinary buy.
        Assert.Equal(0, Bag.BuyItem(5004, 3, false));
        c2s_buy_item sent = server.Last<c2s_buy_item>();
        Assert.Equal(new uint[] { 5004, 3, 1, 0 }, new[] { sent.tpid, sent.cnt, sent.npcid, sent.mktp });
        // Return 2 is the refusal when the cost is too high, and no second request is sent.
        Assert.Equal(2, Bag.BuyItem(5004, 4, false));
        Assert.Single(server.Requests.OfType<c2s_buy_item>());

        int calls = 0;
        // The callback is keyed by type 5004 and runs once, though two buy replies for that type
        // arrive.
        Bag.BuyItemSuccBack(5004, () => calls++);
        // The business buy path sends the same request with mktp set to 1.
        Bag.inBusinessBuyitem(5004, 1);
        Assert.Equal(new uint[] { 1, 1 }, new[] { server.Last<c2s_buy_item>().npcid, server.Last<c2s_buy_item>().mktp });
        server.Push(new s2c_buy_item_res { itms = { Eqp(41, 5004) } });
        server.Push(new s2c_buy_item_res { itms = { Eqp(42, 5004) } });
        Assert.Equal(1, calls);

        server.Push(new s2c_enter_lvl_res { battle_srv = true });
        // On a battle server BuyItem returns 1 with a tip and sends nothing.
        Assert.Equal(1, Bag.BuyItem(5004, 1, false));
        Assert.Equal("跨服战场中不能购买物品", Tip);
    }

    [Fact]
    public void The_market_list_is_asked_for_and_kept()
    {
        Server.GameServer server = TestGame.Start();
        // The first call only sends the request; the reply object is stored and handed back as it
        // is.
        Bag.get_dbmkt_itm();
        Assert.NotNull(server.Last<c2s_get_dbmkt_itm>());
        s2c_get_dbmkt_itm_res res = new s2c_get_dbmkt_itm_res();
        server.Push(res);
        // Assert.Same shows the getter returns the very reply object, not a copy.
        Assert.Same(res, Bag.get_dbmkt_itm1());
    }

    [Fact]
    public void New_items_show_the_better_item_hint()
    {
        Server.GameServer server = StartWithBag();
        ToolRightBottomTip hint = UIToolTipManager.Instance.rightBottomTip;
        // An equipment of type 3004 arriving in the bag shows the better-equipment hint with an
        // equip button and the item's icon.
        server.Push(new s2c_item_change { add = { Eqp(51, 3004) } });
        Assert.True(hint.gameObject.activeSelf);
        Assert.Equal("获得了更好的装备", hint.desc.text);
        Assert.Equal("装备", hint.btnLabel.text);
        Assert.Equal("3004", hint.item.icon.spriteName);

        // Four more notices queue behind the first; type 8888 must never show up among the hints.
        Bag.sister_helper_notice(Eqp(52, 5001));
        Bag.sister_helper_notice(Eqp(53, 6001));
        Bag.sister_helper_notice(Eqp(54, 5003));
        Bag.sister_helper_notice(Eqp(55, 8888));
        string[] shown = new string[4];
        for (int i = 0; i < 4; i++)
        {
            shown[i] = hint.btnLabel.text + "/" + hint.item.icon.spriteName;
            // Each click on the hint's button consumes the shown hint and brings up the next one
            // in arrival order.
            TestGame.Click(hint.btn);
        }
        // Labels follow the item kind: equip for 3004, use for 5001 and 5003, learn for 6001.
        // After four clicks the queue is empty and the hint hides.
        Assert.Equal(new[] { "装备/3004", "使用/5001", "学习/6001", "使用/5003" }, shown);
        Assert.False(hint.gameObject.activeSelf);
    }

    [Fact]
    public void Acting_on_a_hint_equips_uses_or_asks_first()
    {
        Server.GameServer server = StartWithBag();
        // Equipment goes through ChangeEqp with add set, and an ordinary item through a use
        // request.
        Bag.user_Item(new SisterNoticeItemData { data = Eqp(11, 3002), itemConf = LoadConfigManager.svrItemConfig.get_item_conf(3002) });
        Assert.True(server.Last<c2s_change_eqp>().add);
        Bag.user_Item(new SisterNoticeItemData { data = Eqp(13, 7001), itemConf = LoadConfigManager.svrItemConfig.get_item_conf(7001) });
        Assert.Equal(13u, server.Last<c2s_use_uitem>().id);

        // With yb at 25 the 5006 item asks first in a dialog naming a cost of 20 yb, and the use
        // request goes out only after OK is clicked.
        TestGame.Self(m => m.yb = 25);
        Bag.user_Item(new SisterNoticeItemData { data = Eqp(61, 5006), itemConf = LoadConfigManager.svrItemConfig.get_item_conf(5006) });
        ToolDialogTip dialog = UIToolTipManager.Instance.dialogTip;
        Assert.Equal("使用[00b4ff]经验丹需要花费20元宝，是否继续？", dialog.text.text);
        TestGame.Click(dialog.okBtn);
        Assert.Equal(61u, server.Last<c2s_use_uitem>().id);

        UIToolBatchUseTip batch = UIToolTipManager.Instance.ToolBatchUse;
        // A batch of 3 opens the batch tip with that count, and the use button sends it as the
        // request's batch value.
        Bag.SetBatchData(new SisterNoticeItemData { data = Eqp(12, 5003) }, 3);
        Assert.True(batch.gameObject.activeSelf);
        Assert.Equal("3", batch.countLabel.text);
        Assert.Equal("5003", batch.item.icon.spriteName);
        TestGame.Click(batch.useBtn);
        Assert.Equal(3, server.Last<c2s_use_uitem>().batch);

        // An item of type 5007 gets the cannot-be-used tip.
        Bag.user_Item(new SisterNoticeItemData { data = Eqp(62, 5007), itemConf = LoadConfigManager.svrItemConfig.get_item_conf(5007) });
        Assert.Equal("该物品无法使用", Tip);
    }

    [Fact]
    public void Batch_uses_queue_and_the_same_item_is_refused_while_its_use_is_open()
    {
        Server.GameServer server = StartWithBag();
        UIToolBatchUseTip batch = UIToolTipManager.Instance.ToolBatchUse;
        // The second call for the same id 12 is refused while the first batch is still open.
        Bag.SetBatchData(new SisterNoticeItemData { data = Eqp(12, 5003) }, 3);
        Bag.SetBatchData(new SisterNoticeItemData { data = Eqp(12, 5003) }, 3);
        Assert.Equal("该道具正在使用中", Tip);
        // A different item queues behind the open batch, so the tip keeps showing 5003 until its
        // button is clicked.
        Bag.SetBatchData(new SisterNoticeItemData { data = Eqp(13, 7001) }, 2);
        Assert.Equal("5003", batch.item.icon.spriteName);
        TestGame.Click(batch.useBtn);
        Assert.True(batch.gameObject.activeSelf);
        Assert.Equal("7001", batch.item.icon.spriteName);
        TestGame.Click(batch.useBtn);
        Assert.False(batch.gameObject.activeSelf);
        // Only one request per queued batch is sent, in queue order; the refused duplicate adds
        // none.
        Assert.Equal(new uint[] { 12, 13 }, server.Requests.OfType<c2s_use_uitem>().Select(r => r.id));
    }

    [Fact]
    public void The_rank_arrow_compares_with_the_worn_item()
    {
        // The player's camp is 1 here, and changing it later changes the result.
        Server.GameServer server = TestGame.Start(m => m.camp = 1);
        RoleInfo role = PlayerManager.characterInfo;
        Cross.Variant conf = LoadConfigManager.svrItemConfig.get_item_conf(3003)["conf"];
        EquipInfo item = Eqp(71, 3003);
        // With nothing worn the item counts as better and returns 1, unless it has expired, which
        // gives -1.
        Assert.Equal(1, Bag.is_better_equip_BagPad(item, role, conf));
        // An expired item, nothing worn.
        item.expire = 1;
        Assert.Equal(-1, Bag.is_better_equip_BagPad(item, role, conf));
        item.expire = 0;

        EquipInfo worn = Eqp(72, 3004);
        server.Push(new s2c_player_detail_info { pinfo = new msg_player_detail { equip = { worn } } });
        // Worn 3004 and the item both at flvl 0 compare equal and give 0; raising the item to flvl
        // 1 gives 1.
        Assert.Equal(0, Bag.is_better_equip_BagPad(item, role, conf));
        item.flvl = 1;
        Assert.Equal(1, Bag.is_better_equip_BagPad(item, role, conf));
        worn = Eqp(72, 3004);
        worn.flvl = 2;
        server.Push(new s2c_player_detail_info { pinfo = new msg_player_detail { equip = { worn } } });
        // The worn item at flvl 2 now beats the item at flvl 1, so the result is -1.
        Assert.Equal(-1, Bag.is_better_equip_BagPad(item, role, conf));
        TestGame.Self(m => m.camp = 2);
        // After the camp changes to 2 the result is 0, even though the levels are unchanged.
        Assert.Equal(0, Bag.is_better_equip_BagPad(item, role, conf));
    }

    [Fact]
    public void Merge_results_tell_success_failure_or_the_cloak_conversion()
    {
        Server.GameServer server = TestGame.Start();
        // The merge rate is cleared first, so the results below do not depend on one set earlier.
        Bag.SetMergeRatept(null);
        // succ_flag together with succ shows the success tip and effect; succ_flag with succ false
        // shows the failure pair.
        server.Push(new s2c_itm_merge_res { succ_flag = true, succ = true, ratept = new msg_merge_rate { id = 1 } });
        Assert.Equal("合成成功", Tip);
        Assert.Equal("合成成功", Effect);
        server.Push(new s2c_itm_merge_res { succ_flag = true, succ = false });
        Assert.Equal("合成失败", Tip);
        Assert.Equal("合成失败", Effect);
        // A reply with res -1 falls back to the generic failure tip.
        server.Push(new s2c_itm_merge_res { res = -1 });
        Assert.Equal("操作失败", Tip);

        // With cur_recipe set to 61 the same success reply shows the conversion tip instead.
        Bag.cur_recipe = 61;
        server.Push(new s2c_itm_merge_res { succ_flag = true, succ = true });
        Assert.Equal("披风转换成功", Tip);
    }

    [Fact]
    public void Bag_space_grows_and_its_requests_are_sent()
    {
        Server.GameServer server = StartWithBag();
        // pkg_add_grid raises capacity at once: 40 + 5 = 45, and the label becomes 3/45.
        Bag.pkg_add_grid(5);
        Assert.Equal(45u, Bag.bagOpenCount);
        Assert.Equal("3/45", GUIManager.BagPanel.capCount.text);
        // Empty grids are capacity minus entries: 45 - 3 = 42.
        Assert.Equal(42u, Bag.get_empty_grids());
        // mod_pkg_spc only sends the request with maxi_add 10 and pkg_tp 1.
        Bag.mod_pkg_spc(10, 1);
        Assert.Equal(new uint[] { 10, 1 }, new[] { server.Last<c2s_mod_pkg_spc>().maxi_add, server.Last<c2s_mod_pkg_spc>().pkg_tp });
        Bag.temp_get_items();
        // temp_get_items sends a get-items request with sold set to 3.
        Assert.Equal(3, server.Last<c2s_get_items>().sold);
    }

    [Fact]
    public void Counts_by_kind_and_room_in_a_stack()
    {
        Server.GameServer server = StartWithBag();
        // Two separate stacks of type 5005 hold 97 and 1, and both counting methods add them to 98
        // across 2 entries.
        server.Push(new s2c_item_change { add = { new BaseItemInfo { id = 81, tpid = 5005, cnt = 97 }, new BaseItemInfo { id = 82, tpid = 5005, cnt = 1 } } });
        Assert.Equal(98, Bag.GetItemCount(5005));
        Assert.Equal(98u, Bag.pkg_get_item_count_bytpid(5005));
        Assert.Equal(2, Bag.pkg_get_items_bytpid(5005).Count);
        // There is room for 1 more in a stack of this type but not for 98.
        Assert.True(Bag.CheckSuperposition(5005, 1));
        Assert.False(Bag.CheckSuperposition(5005, 98));
        // An unknown type counts 0 and has no room.
        Assert.Equal(0, Bag.GetItemCount(4444));
        Assert.False(Bag.CheckSuperposition(4444));
    }

    [Fact]
    public void An_expired_worn_item_is_taken_off_and_announced_once()
    {
        Server.GameServer server = TestGame.Start();
        s2c_player_detail_info detail = new s2c_player_detail_info { pinfo = new msg_player_detail() };
        EquipInfo worn = Eqp(91, 3002);
        // Only 91 expires, three units after Now; 92 has no expiry and must stay worn.
        worn.expire = Now + 3;
        detail.pinfo.equip.Add(worn);
        detail.pinfo.equip.Add(Eqp(92, 3002));
        server.Push(detail);
        GameObject reminder = GUIManager.MainGUIPanel.BottomTips[5];
        // After a tick of 6, 91 has passed its expiry, so an unequip request is sent for it and
        // the reminder turns on.
        Engine.Tick(6f);
        c2s_change_eqp sent = server.Last<c2s_change_eqp>();
        Assert.Equal(91u, sent.id);
        Assert.False(sent.add);
        Assert.True(reminder.activeSelf);
        // The reminder callback shows the expired item's icon, here type 3002.
        GUIManager.ExperiencePanel.notifyCloakTimeOutCallback();
        Assert.Equal("3002", GUIManager.ExperiencePanel.item.icon.spriteName);
        // A second tick sends no new request, so the expiry is handled only once.
        Engine.Tick(6f);
        Assert.Single(server.Requests.OfType<c2s_change_eqp>());
    }

    [Fact]
    public void An_expiring_bag_item_is_announced_without_an_unequip_request()
    {
        Server.GameServer server = TestGame.Start();
        msg_pkg_info info = new msg_pkg_info { maxi = 40 };
        // Item 93 is a bag entry with an expiry, not worn equipment.
        info.ci.Add(new BaseItemInfo { id = 93, tpid = 7001, cnt = 1, expire = Now + 3 });
        server.Push(new s2c_get_items_res { info = info });
        GameObject reminder = GUIManager.MainGUIPanel.BottomTips[5];
        Engine.Tick(6f);
        Assert.True(reminder.activeSelf);
        GUIManager.ExperiencePanel.notifyCloakTimeOutCallback();
        Assert.Equal("7001", GUIManager.ExperiencePanel.item.icon.spriteName);
        // Last returns null, so no unequip request was sent for a bag item; it is only announced.
        Assert.Null(server.Last<c2s_change_eqp>());
    }

    /// <summary>
    /// Starts the game at the given level and builds the three chain tiles; their needlvl values
    /// 20, 40 and 30 are not in level order.
    /// </summary>
    static BagLinkTips Chains(uint level)
    {
        TestGame.Start(m => m.level = level);
        BagLinkTips tips = TestGame.Load<BagLinkTips>();
        Cross.Variant tiles = new Cross.Variant();
        tiles.pushBack(APP.createGroup("id", 0, "name", "streng", "needlvl", 20, "tipswidth", 200, "icon", "streng_icon"));
        tiles.pushBack(APP.createGroup("id", 1, "name", "inlay", "needlvl", 40, "tipswidth", 200, "icon", "inlay_icon"));
        tiles.pushBack(APP.createGroup("id", 2, "name", "soul", "needlvl", 30, "tipswidth", 200, "icon", "soul_icon"));
        // Each tile's needlvl is compared with the player level when the tiles are built.
        tips.CreateChainTile(tiles, PlayerManager.characterInfo, true);
        return tips;
    }

    [Fact]
    public void Chain_icons_show_open_chains_and_grey_locked_ones()
    {
        // At level 30, strengthen (20) and soul (30) are open and inlay (40) is locked and shown
        // grey. So soul, needing exactly 30, counts as open.
        BagLinkTips tips = Chains(30);
        Assert.Equal(new[] { "streng_icon", "inlay_grey", "soul_icon" }, new[] { tips.StrengthenBg.spriteName, tips.InlayBg.spriteName, tips.SoulBg.spriteName });
        Assert.Equal("inlay_grey", tips.GetIcon("inlay"));
        // Building again from an empty list keeps the icons already set.
        tips.CreateChainTile(new Cross.Variant(), PlayerManager.characterInfo, true);
        Assert.Equal("streng_icon", tips.GetIcon("streng"));
    }

    [Fact]
    public void A_click_on_a_chain_shows_its_current_and_next_tier_or_why_it_is_locked()
    {
        BagLinkTips tips = Chains(30);
        // A strengthen total of 12 gives the current tier 12 and the next tier 30, each with its
        // attributes.
        TestGame.Self(m => m.eqp_flvl_total_lvl = 12);
        ToolBagLinkInfoTip tip = UIToolTipManager.Instance.bagLinkTip;
        TestGame.Click(tips.StrengthenTip);
        Assert.True(tip.gameObject.activeSelf);
        Assert.Equal("强化连锁", tip.title.text);
        Assert.Equal(new[] { "12", "生命+100\n", "30", "生命+300\n攻击+50\n" }, new[] { tip.curLevel.text, tip.curAtt.text, tip.nextLevel.text, tip.nextAtt.text });

        // A soul total of 20 is the top tier, so the next level is empty and the next text reports
        // the maximum.
        TestGame.Self(m => m.eqp_fh_total_lvl = 20);
        TestGame.Click(tips, "OnClickChainSoul");
        Assert.Equal("附魂连锁", tip.title.text);
        Assert.Equal(new[] { "20", "防御+60\n", "", "恭喜，附魂连锁已达最高级" }, new[] { tip.curLevel.text, tip.curAtt.text, tip.nextLevel.text, tip.nextAtt.text });
        // Switching back to strengthen replaces the title and level, so no soul values remain.
        TestGame.Click(tips, "OnClickChainStrengthen");
        Assert.Equal(new[] { "强化连锁", "12" }, new[] { tip.title.text, tip.curLevel.text });

        // A locked chain shows only its unlock text, with an empty current level and needlvl 40.
        TestGame.Click(tips.InlayTip);
        Assert.Equal("40级开启镶嵌连锁", tip.lockText.text);
        Assert.Equal("", tip.curLevel.text);
        Assert.Equal(40, tip.needlvl);
        // Clicking away and back keeps the lock text, so the inlay tip is rebuilt each time it is
        // chosen.
        TestGame.Click(tips, "OnClickChainStrengthen");
        TestGame.Click(tips, "OnClickChainInlay");
        Assert.Equal(new[] { "镶嵌连锁", "40级开启镶嵌连锁" }, new[] { tip.title.text, tip.lockText.text });
    }

    [Fact]
    public void Emoticon_codes_become_spaces_and_sprites_on_the_horn_label()
    {
        TestGame.Start();
        RichText horn = GUIManager.MainGUIPanel.hornLabel;
        // The code @e001 is replaced in the text by spaces and line breaks, and it adds one child
        // sprite with the name 001 from the label's atlas.
        horn.SetText("hi @e001!");
        UISprite[] sprites = horn.GetComponentsInChildren<UISprite>();
        UISprite face = Assert.Single(sprites);
        Assert.Equal("(clone)emotion_sprite", face.gameObject.name);
        Assert.Equal("001", face.spriteName);
        Assert.Same(horn.atlas, face.atlas);
        Assert.NotNull(horn.atlas);
        // The atlas holds no size for it: the 100-wide sprite at 0.9 is 90 by 90, 29 spaces of font 16 (3.2 each),
        // which do not fit after "hi " in the 100-wide label and start the next line, 5 more breaks above for its height.
        Assert.Equal(90f, face.width * face.transform.localScale.x, 3);
        Assert.Equal("hi " + new string('\n', 6) + new string(' ', 29) + "!", horn.text);
        // The same text again gets the same breaks.
        horn.SetText("hi @e001!");
        Assert.Equal("hi " + new string('\n', 6) + new string(' ', 29) + "!", horn.text);

        // abc@e0 is not a complete code, so after a frame the text is unchanged and no sprite is
        // made.
        horn.SetText("abc@e0");
        Engine.Tick(Engine.FrameTime);
        Assert.Equal("abc@e0", horn.text);
        Assert.Empty(horn.GetComponentsInChildren<UISprite>());
    }
}
