/*
 * Keeps the client's copy of the player's bag and worn equipment, applies server replies to it,
 * and pushes each change to the bag, forge, compose and other panels. BagItemPackIndexs holds bag
 * entries by instance id, EquipmentPackIndexs holds worn items, and ItemCount keeps a running
 * per-type total that the add, count-change and removal paths adjust by delta through
 * ChangeItemCount. Reply handlers such as SetItems, UpdateItems, WhenTryOnEquipmentRes,
 * WhenEqpForgeRes and the stone handlers change these maps and then refresh panels, while request
 * methods build c2s messages and send them. Items with an expiry time go into a list that a
 * 5-second timer polls, taking expired worn items off and sending a notice. One-shot callbacks
 * (_buy_callback, _eqpBack and the per-type buy callbacks) run on the next matching reply and are
 * then cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using NetSocket.Request;

public class BagPacks
{
    /// <summary>
    /// Bag entries keyed by item instance id, not by type id, so two stacks of one type are two
    /// entries. Entries are built with BagItem.Create and marked PositionType.Bag before they are
    /// used.
    /// </summary>
    public Dictionary<uint, BagItem> BagItemPackIndexs = new Dictionary<uint, BagItem>();//临时的最新道具
    /// <summary>
    /// Per-type totals changed only through ChangeTempWaresItemCount, which adds a signed delta.
    /// </summary>
    public Dictionary<uint, int> TempWaresItemCount = new Dictionary<uint, int>(); //临时的仓库道具数量
    /// <summary>
    /// Worn items keyed by instance id, filled from the player detail reply in SetEquipment and
    /// read by the forge, stone and removal handlers.
    /// </summary>
    public Dictionary<uint, EquipmentItem> EquipmentPackIndexs = new Dictionary<uint, EquipmentItem>();//当前身上的装备

    /// <summary>
    /// Running total per type id for bag items, moved only by signed deltas. SetItems adds its
    /// counts to whatever totals are already present, and nothing in this class clears the map or
    /// removes a key that has reached zero.
    /// </summary>
    public Dictionary<uint, int> ItemCount = new Dictionary<uint, int>();//包裹中的道具数量
    /// <summary>
    /// Bag capacity in slots. It is set from the snapshot in SetItems, raised by pkg_add_grid and
    /// used by get_empty_grids.
    /// </summary>
    public uint bagOpenCount = 0; //背包长度
    /// <summary>
    /// Runs once and is then set to null by AddBagItem or pkg_mod_item_cnt, whichever handles a bag
    /// change first after it is set.
    /// </summary>
    public Action _buy_callback = null;
    private Action _eqpBack = null;
    /// <summary>
    /// Recipe id that OnItemMergeRes checks to choose between the cloak tip and the compose tip.
    /// </summary>
    public int cur_recipe;
    /// <summary>
    /// Merge rate entries. SetMergeRatept must have run before a merge reply with ratept arrives,
    /// because OnItemMergeRes enumerates this list without a null check.
    /// </summary>
    private List<NetSocket.Request.msg_merge_rate> _itmMerge;
    /// <summary>
    /// Level gate for sister_helper_notice. The -1 start value is replaced by 0 on the first call.
    /// </summary>
    protected int _levLimit = -1;
    /// <summary>
    /// Loads the full bag snapshot. It returns at once when info is null and reads capacity first.
    /// Each of the four lists (eqp, ci, nci, itm) then overwrites any entry with the same id, adds
    /// its count to ItemCount and registers the item for expiry tracking.
    /// </summary>
    public void SetItems(NetSocket.Request.s2c_get_items_res msg)
    {
        if (msg.info == null)
            return;
        bagOpenCount = msg.info.maxi;
        if (msg.info.eqp != null)
        {
            for (int i = 0; i < msg.info.eqp.Count; i++)
            {
                NetSocket.Request.EquipInfo tempItem = msg.info.eqp[i];
				// Only entries from the eqp list are created with the equipment kind. The ci, nci
				// and itm lists all produce generic entries, even though itm carries ItemInfo.
				BagItemPackIndexs[tempItem.id] = BagItem.Create(BagItemType.Equement);
                BagItemPackIndexs[tempItem.id].Init(tempItem);
                BagItemPackIndexs[tempItem.id].posType = PositionType.Bag;
                ChangeItemCount(tempItem.tpid, (int)tempItem.cnt);
                init_tm_prompt_itms(tempItem);
            }

        }

		if (msg.info.ci != null)
        {
            for (int i = 0; i < msg.info.ci.Count; i++)
            {
                NetSocket.Request.BaseItemInfo tempItem = msg.info.ci[i];
				BagItemPackIndexs[tempItem.id] = BagItem.Create(BagItemType.Generic);
                BagItemPackIndexs[tempItem.id].Init(tempItem);
                BagItemPackIndexs[tempItem.id].posType = PositionType.Bag;
                ChangeItemCount(tempItem.tpid, (int)tempItem.cnt);
                init_tm_prompt_itms (tempItem);
            }
        }
        if (msg.info.nci != null)
        {
            for (int i = 0; i < msg.info.nci.Count; i++)
            {
                NetSocket.Request.BaseItemInfo tempItem = msg.info.nci[i];
				BagItemPackIndexs[tempItem.id] = BagItem.Create(BagItemType.Generic);
                BagItemPackIndexs[tempItem.id].Init(tempItem);
                BagItemPackIndexs[tempItem.id].posType = PositionType.Bag;
                ChangeItemCount(tempItem.tpid, (int)tempItem.cnt);
                init_tm_prompt_itms (tempItem);
            }
        }
        if (msg.info.itm != null)
        {
            for (int i = 0; i < msg.info.itm.Count; i++)
            {
                NetSocket.Request.ItemInfo tempItem = msg.info.itm[i];
				BagItemPackIndexs[tempItem.id] = BagItem.Create(BagItemType.Generic);
                BagItemPackIndexs[tempItem.id].Init(tempItem);
                BagItemPackIndexs[tempItem.id].posType = PositionType.Bag;
                ChangeItemCount(tempItem.tpid, (int)tempItem.cnt);
                init_tm_prompt_itms(tempItem);
            }
        }
        GUIManager.BagPanel.RefreshCapCount();
    }
	/// <summary>
	/// Returns true when some bag stack of this type can take cnt more and stay under the
	/// configured stack limit "mul". The test is strict: with mul 99, a stack of 97 and cnt 1 gives
	/// 99 &gt; 98, which is true. A stack of 98 gives 99 &gt; 99, which is false. The result is
	/// false when the config or mul is missing, or when no stack of the type is in the bag.
	/// </summary>
	public bool CheckSuperposition(int tpid,int cnt = 1){
		Cross.Variant item_conf = LoadConfigManager.svrItemConfig.get_item_conf((uint)tpid);
		if (item_conf != null && item_conf["conf"]["mul"] != null) {
			int mul = item_conf["conf"]["mul"];

			foreach(KeyValuePair<uint,BagItem> pair in BagItemPackIndexs){
				BagItem item = pair.Value;
				if(item.info.tpid == tpid && mul > item.info.cnt + cnt){
					return true;
				}
			}
		}
		return false;
	  }

    /// <summary>
    /// Applies an incremental bag change in a fixed order: the fhpt mode, then additions, count
    /// changes and removals, then a reorder by pkgitmidx, and finally the compose panel refresh.
    /// Because additions run first, a modcnts entry in the same message can refer to an item that
    /// this message added.
    /// </summary>
    public void UpdateItems(s2c_item_change msg)
    {
        PlayerManager.characterInfo.mode_fhpt(msg.fhpt);
        if (msg.add != null)
        {
            for (int i = 0; i < msg.add.Count; i++)
            {
                // AddBagItem does not register expiry tracking itself, so init_tm_prompt_itms is
                // called here right after it. The mission data is then told which type changed.
                AddBagItem(msg.add[i]);
                init_tm_prompt_itms(msg.add[i]);

                GameDataManager.missionData.item_change(msg.add[i].tpid, 0);
            }
        }
        if (msg.modcnts != null)
        {
            // Each modcnts id must already be in BagItemPackIndexs; the dictionary indexer throws
            // KeyNotFoundException for an unknown id.
            for (int i = 0; i < msg.modcnts.Count; i++)
            {
                // The gain popup uses the old stored count, so it must run before the assignment below
                // overwrites it. Example: stored 3, new 5 shows a gain of 2. A drop from 5 to 3
                // shows nothing.
                if (msg.modcnts[i].cnt > BagItemPackIndexs[msg.modcnts[i].id].info.cnt)
                {
                    UIToolTipManager.Instance.ShowPopTipMessage("获得了," + BagItemPackIndexs[msg.modcnts[i].id].info.tpid + "," + (msg.modcnts[i].cnt - BagItemPackIndexs[msg.modcnts[i].id].info.cnt), PopTipMsgType.SYSMSG_TYPE_MSGBOX, 5);
                }
				// The type id is kept here because a new count of zero removes the entry below,
				// and InitPartSign at the end of the loop still needs it.
				uint tempTp = BagItemPackIndexs[msg.modcnts[i].id].info.tpid;
				// The delta is computed in uint and then cast to int, so a decrease still comes
				// out negative. Example: new 3 minus old 5 wraps in uint, and the cast turns it
				// back into -2. This must run before the assignment below replaces the old count.
				ChangeItemCount(BagItemPackIndexs[msg.modcnts[i].id].info.tpid, (int)(msg.modcnts[i].cnt - BagItemPackIndexs[msg.modcnts[i].id].info.cnt));

                BagItemPackIndexs[msg.modcnts[i].id].info.cnt = msg.modcnts[i].cnt;
                // A zero count removes the entry before the panels are refreshed, so
                // UpdateBagItems and the forge calls get an id that is no longer in the map.
                if (msg.modcnts[i].cnt == 0)
                {
                    PlayerManager.bagPacks.BagItemPackIndexs.Remove(msg.modcnts[i].id);
                }
				GUIManager.BagPanel.UpdateBagItems (msg.modcnts [i].id,false);
				// Only one forge view is updated. While the attribute-soul sub-panel is active it
				// gets the material refresh, and otherwise the forge bag list is refreshed.
				if (GUIManager.ForgePanel.PanelEquipmentAttSoul.activeInHierarchy) {
					GUIManager.ForgePanel.UpdateAttSoulMaterial (msg.modcnts [i].id);
				} else {
					GUIManager.ForgePanel.UpdateBagItems (msg.modcnts [i].id);
				}
                GUIManager.ComposePanel.InitPartSign(tempTp);
            }
        }
        if (msg.rmvids != null)
        {
            for (int i = 0; i < msg.rmvids.Count; i++)
            {
                // Bag entries are checked before worn ones, and an id found in neither map is
                // ignored. A bag removal takes the whole stack count off ItemCount.
                if (BagItemPackIndexs.ContainsKey(msg.rmvids[i]))//清除临时道具
                {

					uint tempTp = BagItemPackIndexs[msg.rmvids[i]].info.tpid;
                    ChangeItemCount(BagItemPackIndexs[msg.rmvids[i]].info.tpid, -(int)BagItemPackIndexs[msg.rmvids[i]].info.cnt);
                    PlayerManager.bagPacks.BagItemPackIndexs.Remove(msg.rmvids[i]);
                    GUIManager.BagPanel.RemoveBagItem(msg.rmvids[i]);
                    GUIManager.ForgePanel.RemoveBagItem(msg.rmvids[i]);
                    GUIManager.ComposePanel.InitPartSign(tempTp);
                }
                else if (EquipmentPackIndexs.ContainsKey(msg.rmvids[i]))//清除当前身上装备
                {
                    // This branch does not change EquipmentPackIndexs or ItemCount directly,
                    // because ItemCount tracks bag items only. It reads the type id before the
                    // panel calls run.
                    uint tempTp = EquipmentPackIndexs[msg.rmvids[i]].info.tpid;
					GUIManager.WuxunPanel.RefreshWithoutItem(msg.rmvids[i]);

					GUIManager.BagPanel.RemoveEquipments(msg.rmvids[i]);

                    GUIManager.ComposePanel.InitPartSign(tempTp);
					GUIManager.BagPanel.CheckBagItemScore();
                }
            }
        }
        // The reorder runs after all additions and removals, so the index list is applied to the
        // bag as it stands once this message is handled.
        if (msg.pkgitmidx != null)
        {
            GUIManager.BagPanel.ArrangeBagItems(msg.pkgitmidx);
        }
        GUIManager.ComposePanel.UpdatePanelShow();
        GUIManager.ComposePanel.UpdatePanelSign();
    }
    /// <summary>
    /// Handles the reply to a use request, where res 1 means success. If the used item is still in
    /// the bag, this starts its cooldown group, then either sets the new remaining count or removes
    /// the stack, and then refreshes the panels. Any pkgs rewards are applied even when the id is
    /// no longer in the bag. Any other res value is only logged.
    /// </summary>
    public void WhenUseItemRes(NetSocket.Request.s2c_use_uitem_res msg)
    {
        if (msg.res == 1)
        {
            if (BagItemPackIndexs.ContainsKey(msg.id)) {
				uint tempTp = BagItemPackIndexs [msg.id].info.tpid;
				Cross.Variant conf = LoadConfigManager.svrItemConfig.get_item_conf (tempTp);
				if (conf != null && conf.ContainsKey ("conf") && conf ["conf"].ContainsKey ("cdtp")) {
					// The cooldown time is divided by 10 before it is passed on, so a cdtm of 300
					// becomes 30. No cooldown starts when the item config has no cdtp key.
					GameDataManager.itemData.touch_cd (conf ["conf"] ["cdtp"], msg.cdtm / 10);
				}
				// msg.cnt is the count left after use, not a delta. Zero takes the removal path,
				// which subtracts the whole stack from ItemCount, and its returned copy is
				// discarded here. Note that pkg_mod_item_cnt also fires a pending _buy_callback.
				if (msg.cnt > 0) {
					PlayerManager.bagPacks.pkg_mod_item_cnt (msg.id, msg.cnt);
				} else {
					PlayerManager.bagPacks.pkg_remove_items (msg.id);
				}
				if(GUIManager.ForgePanel.PanelEquipmentAttSoul.activeInHierarchy){
					GUIManager.ForgePanel.UpdateAttSoulMaterial(msg.id);
				}
				// Records the last used item id for the batch-use tooltip, before the bag panel
				// refresh.
				UIToolBatchUseTip.useItemId = (int)msg.id;
				GUIManager.BagPanel.UpdateBagItems (msg.id,false);
				GUIManager.ComposePanel.InitPartSign (tempTp);
				GUIManager.ComposePanel.UpdatePanelSign ();
			}
			
            if (msg.pkgs != null)
            {
                foreach (var pg in msg.pkgs)
                {
                    // Only the "gold" package name changes state. Any other name is only logged.
                    if (pg.name == "gold")
                    {
                        PlayerManager.characterInfo.add_gold(pg.val);
                        Debug.Log("获得" + pg.val + "金币！");

                    }
                    else
                    {
                        Debug.Log("未识别功能！！！");
                    }
                }
            }
        }
        else
        {
            Debug.Log("Use Item Res:" + SystemManager.database.GetSystemErrorMsg(msg.res));
        }
    }

    /// <summary>
    /// Handles the equip-change reply. Items in rmv move from the body back to the bag, and msg.add
    /// moves one bag item onto the body. Mission equip_change runs for four groups after each part,
    /// and on either success or failure the pending _eqpBack runs and the tooltip is hidden.
    /// </summary>
    public void WhenTryOnEquipmentRes(NetSocket.Request.s2c_change_eqp_res msg)
    {
        if (msg.res == 1)
        {
            if (msg.rmv != null)
            {
                for (int i = 0; i < msg.rmv.Count; i++)
                {
                    // Entries with id 0 are skipped.
                    if (msg.rmv[i].id > 0)
                    {
						
                        // If an id being taken off is already in the bag, the whole handler
                        // returns here. That skips the add part, the mission notices,
                        // UpdatePanelSign and SetToolTipsHide, as well as _eqpBack.
                        if (BagItemPackIndexs.ContainsKey(msg.rmv[i].id))
                        {
                            Debug.Log("逻辑异常，请排查！");
                            return;
                        }
                        else if (EquipmentPackIndexs.ContainsKey(msg.rmv[i].id))
                        {
							// The code below reads BagItemPackIndexs for an id that the check above showed was
							// not in the bag. It therefore depends on this panel call having added
							// the entry, so these calls must keep their order.
							GUIManager.BagPanel.AddBagItemForEquipmentPack(msg.rmv[i].id);
                            GUIManager.BagPanel.RemoveEquipments(msg.rmv[i].id);
							GUIManager.WuxunPanel.RefreshWithoutItem(msg.rmv[i].id);

                            GUIManager.ComposePanel.InitPartSign(BagItemPackIndexs[msg.rmv[i].id].info.tpid);
                            // ItemCount counts bag items only. Taking an item off the body adds 1
                            // here, and putting one on subtracts 1 in the add branch below.
                            ChangeItemCount(BagItemPackIndexs[msg.rmv[i].id].info.tpid, 1);

							GUIManager.BagPanel.CheckBagItemScore();
						}
						
                    }
                }

				// These four notices run once after the loop whenever rmv is non-null, even when
				// it is empty or every entry was skipped.
				GameDataManager.missionData.equip_change(APP.createGroup("tp","ware_eqp_single"));
				GameDataManager.missionData.equip_change(APP.createGroup("tp","ware"));
				GameDataManager.missionData.equip_change(APP.createGroup("tp","ware_flvl"));
				GameDataManager.missionData.equip_change(APP.createGroup("tp","flvl"));
			}
            if (msg.add != null)
            {
                // The bag entry is read here and in the try block before it is removed below.
                // The InitPartSign below reads EquipmentPackIndexs for the same id, so it depends on
                // UpdateEquipments having put the item on the body.
                ChangeItemCount(BagItemPackIndexs[msg.add.id].info.tpid, -1);
                GUIManager.BagPanel.UpdateEquipments(msg.add.id);
				// Any exception from registering the expiry entry is logged and then rethrown, so
				// the handler stops before the bag entry is removed and the panels change.
				try{init_tm_prompt_itms(BagItemPackIndexs[msg.add.id].info);}catch(Exception e){
					DebugTrace.Log (e);
					throw;
				}
                // The bag entry is removed only after the panel has put the item on the body;
                // ItemCount was already lowered by 1 above.
                BagItemPackIndexs.Remove(msg.add.id);
                GUIManager.BagPanel.RemoveBagItem(msg.add.id);
                GUIManager.ComposePanel.InitPartSign(EquipmentPackIndexs[msg.add.id].info.tpid);

				GameDataManager.missionData.equip_change(APP.createGroup("tp","ware_eqp_single"));
				GameDataManager.missionData.equip_change(APP.createGroup("tp","ware"));
				GameDataManager.missionData.equip_change(APP.createGroup("tp","ware_flvl"));
				GameDataManager.missionData.equip_change(APP.createGroup("tp","flvl"));

			}
            GUIManager.ComposePanel.UpdatePanelSign();
        }
        else
        {
            Debug.Log("装备变动失败：" + SystemManager.database.GetSystemErrorMsg(msg.res));
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetSystemErrorMsg(msg.res), PopTipMsgType.SYSMSG_TYPE_RB1, 0);
        }
        // _eqpBack fires once, on both success and failure, and is then cleared. The early return
        // for an item already in the bag skips it and leaves it set.
        if (null != _eqpBack) {
            _eqpBack ();
            _eqpBack = null;
        }
        UIToolTipManager.Instance.SetToolTipsHide();
    }
    /// <summary>
    /// Holds a single callback. A second call before the reply replaces the first, which then never
    /// runs.
    /// </summary>
    public  void SetEqpChangeBack(Action eqpback){
        _eqpBack = eqpback;
    }
	/// <summary>
	/// Handles a sell reply. On success the whole stack is removed and its full count is taken off
	/// ItemCount. Gold is added, and the success tip shown, only when earn is zero or more. The
	/// compose mark is refreshed for the sold type, or for type 0 when the id was not in the bag.
	/// An open player shop also refreshes its sale view.
	/// </summary>
	public void WhenSellItemRes(s2c_sell_item_res msg)
    {      
		if (msg.res == 1)
		{
			uint tempTp = BagItemPackIndexs.ContainsKey (msg.id) ? BagItemPackIndexs[msg.id].info.tpid : 0;
			if (BagItemPackIndexs.ContainsKey (msg.id)) {
				ChangeItemCount (BagItemPackIndexs [msg.id].info.tpid, - (int)BagItemPackIndexs [msg.id].info.cnt);
				BagItemPackIndexs.Remove (msg.id);
                GUIManager.BagPanel.RemoveBagItem (msg.id);
			}

			if (msg.earn >= 0) {
				PlayerManager.characterInfo.add_gold (msg.earn);
				UIToolTipManager.Instance.ShowPopTipMessage ("您成功进行了出售", PopTipMsgType.SYSMSG_TYPE_CENTER3, 0);
			}
			GUIManager.ComposePanel.InitPartSign (tempTp);
			GUIManager.ComposePanel.UpdatePanelSign ();
            if (GUIManager.PlayerShopPanel != null && GUIManager.PlayerShopPanel.gameObject.activeSelf) {
                GUIManager.PlayerShopPanel.OnClickShowMySaleOperate();
            }
		}
		else{
			UIToolTipManager.Instance.ShowPopTipMessage("出售失败，"+SystemManager.database.GetSystemErrorMsg(msg.res),PopTipMsgType.SYSMSG_TYPE_RB1,0);

		}
    }
    /// <summary>
    /// Fills the worn-item map from the player detail reply. msg.pinfo must be non-null. Entries
    /// with matching ids are overwritten, and entries missing from the reply are kept. ItemCount is
    /// not touched because it counts bag items only. The cast needs Create(Equement) to return an
    /// EquipmentItem, or it throws InvalidCastException.
    /// </summary>
    public void SetEquipment(s2c_player_detail_info msg)
    {
        if (msg.pinfo.equip != null)
        {
            for (int i = 0; i < msg.pinfo.equip.Count; i++)
            {
                EquipInfo tempItem = msg.pinfo.equip[i];

				EquipmentPackIndexs[tempItem.id]=(EquipmentItem)BagItem.Create(BagItemType.Equement);
                EquipmentPackIndexs[tempItem.id].Init(tempItem);
				init_tm_prompt_itms(tempItem);
            }
        }
    }

    string []wuxunEquipIds;
	string wuxunEquipIdText;
    /// <summary>
    /// On the first call it reads the comma-separated "wuxunequipid" list and caches it. Later
    /// calls only search that array. The match is an exact string compare on the decimal type id,
    /// so with a list of "101,102", type 102 matches and type 1020 does not.
    /// </summary>
    private bool isWxEqp(string id){
		if (wuxunEquipIdText == null) {
			wuxunEquipIdText = (string)LoadConfigManager.clientGeneralConfig.GetCommonConf ("wuxunequipid");
			wuxunEquipIds = wuxunEquipIdText.split (",");
		}
        if (System.Array.IndexOf(wuxunEquipIds, id) >= 0)
        {
            return true;
        }
		return false;
	}
    /// <summary>
    /// Handles forge replies, with msgData.tp choosing the operation. Most branches write the new
    /// value to the bag entry or the worn entry with that id, then refresh the forge panel, the
    /// weapon effect (when a PlayController exists), the sound and the effect text. For worn items,
    /// branches 1 and 8 also refresh the whole-body forge particle, which is based on the lowest
    /// forge level across the counted worn items. An unlisted tp shows the error text for res.
    /// </summary>
    public void WhenEqpForgeRes(NetSocket.Request.s2c_eqp_forge_res msgData)
    {
        switch (msgData.tp)
        {
            // Enhance result. Both failed and succ are applied if both are present, with failed
            // first. When an id is in both maps, the bag copy is updated. The failure effect is
            // shown even when the id is in neither map.
            case 1:
                if (msgData.failed != null)
                {
                    if (BagItemPackIndexs.ContainsKey(msgData.id))
                    {
                        BagItemPackIndexs[msgData.id].info.flvl = (uint)msgData.failed.flvl;
                        BagItemPackIndexs[msgData.id].info.bnd = msgData.failed.bnd;
                        GUIManager.ForgePanel.UpdateEquipItemLevel(msgData.id,"bag");

                    }
                    else if (EquipmentPackIndexs.ContainsKey(msgData.id))
                    {
                        EquipmentPackIndexs[msgData.id].info.flvl = (uint)msgData.failed.flvl;
                        EquipmentPackIndexs[msgData.id].info.bnd = msgData.failed.bnd;
                        if (PlayController.Instance != null)
                            PlayController.Instance.components.equipModelMgr.RefreshWpnEff(false);
						GUIManager.ForgePanel.UpdateEquipItemLevel(msgData.id,"eqp");

                    }
					GUIManager.effectManager.ShowEffect("强化失败", false);

                }
                if (msgData.succ != null)
                {
                    if (BagItemPackIndexs.ContainsKey(msgData.id))
                    {
                        BagItemPackIndexs[msgData.id].info.flvl = (uint)msgData.succ.flvl;
                        BagItemPackIndexs[msgData.id].info.bnd = msgData.succ.bnd;
						
                        GUIManager.ForgePanel.UpdateEquipItemLevel(msgData.id,"bag");

                    }
                    else if (EquipmentPackIndexs.ContainsKey(msgData.id))
                    {
						// Collects forge levels of worn items, leaving out type 44651 and every
						// type on the isWxEqp list, then sorts them so index 0 is the lowest.
						List<uint> tempFlvl = new List<uint>();
						var ee = EquipmentPackIndexs.GetEnumerator();
						while(ee.MoveNext()){
							var item = ee.Current;
							var tempEqp = item.Value;
							if(tempEqp.info.tpid!=44651 && !isWxEqp(tempEqp.info.tpid.ToString()))
							{
								tempFlvl.Add(tempEqp.info.flvl);
							}
						}
						tempFlvl.Sort();
						// The old particle is removed using the lowest level as it was before this
						// result is written. If this moved below the flvl assignment, the minimum would
						// already include the new level and the wrong effect would be targeted.
						if(tempFlvl.Count>=15){
							PlayerManager.Instance.RemoveForgeParticle(PlayController.Instance,tempFlvl[0],PlayerManager.characterInfo.camp);
						}

                        EquipmentPackIndexs[msgData.id].info.flvl = (uint)msgData.succ.flvl;
                        EquipmentPackIndexs[msgData.id].info.bnd = msgData.succ.bnd;
                        if (PlayController.Instance != null)
                        		PlayController.Instance.components.equipModelMgr.RefreshWpnEff(false);
						GUIManager.ForgePanel.UpdateEquipItemLevel(msgData.id,"eqp");
						// The levels are collected again after the write, so the new lowest level
						// chooses the particle. Example: with 15 counted items whose lowest level
						// rises from 6 to 7, RemoveForgeParticle gets 6 and SetForgeEffName gets
						// 7. If the lowest stays at 6, the old particle is removed and no new one
						// is set. With 14 counted items, neither call runs.
						List<uint> flvl = new List<uint>();
						var enu = EquipmentPackIndexs.GetEnumerator();
						while(enu.MoveNext()){
							var item = enu.Current;
							var eqp = item.Value;
							if(eqp.info.tpid!=44651 && !isWxEqp(eqp.info.tpid.ToString()))
							{
								flvl.Add(eqp.info.flvl);
							}
						}
						flvl.Sort();
						if(flvl.Count>=15 && flvl[0] > 6)
						{
							PlayerManager.Instance.SetForgeEffName(PlayController.Instance,(int)flvl[0],(int)PlayerManager.characterInfo.camp,PlayerManager.characterInfo.nobshow);
						}
					}
					GUIManager.effectManager.ShowEffect("强化成功", true);
				}
                // The sound, bag refresh and two mission notices run for every tp 1 reply, whether
                // it was a success or a failure.
                GameManager.audioManager.PlayAndCacheSoundWithName("jm_qh_1"); //播放铁匠的音效
				GUIManager.BagPanel.UpdateBagItems (msgData.id,true);
				GameDataManager.missionData.equip_change(APP.createGroup("tp","flvl"));
				GameDataManager.missionData.equip_change(APP.createGroup("tp","ware_flvl"));

                break;
            case 2:
                if (msgData.succ != null) {
                } else if (msgData.failed != null) {
                    string msg = SystemManager.database.GetLanguagePark ("smithy", "smithy_fail");
                }
                break;
            // Types 3, 4, 7 and 13 change nothing on the client.
            case 3:
                break;
                       
		case 4:
			break;
		case 7:
			break;
		// Enhancement transfer. Both branches write the new item first and then the old item. Each
		// is updated in the bag, or on the body with the same remove-then-set particle cycle as tp
		// 1, so when both are worn the particle ends up following the second write. new_eqp and
		// old_eqp must be non-null in either branch.
		case 8:
			if (!msgData.succ_8) {
				if (BagItemPackIndexs.ContainsKey (msgData.new_eqp.id)) {
					BagItemPackIndexs [msgData.new_eqp.id].info.flvl = msgData.new_eqp.flvl;
					GUIManager.ForgePanel.UpdateTransEquipItemLevel (msgData.new_eqp.id, "bag");
				} else if (EquipmentPackIndexs.ContainsKey (msgData.new_eqp.id)) {
					List<uint> tempflvl = new List<uint>();
					var enu = EquipmentPackIndexs.GetEnumerator();
					while(enu.MoveNext()){
						var item = enu.Current;
						var eqp = item.Value;
						if(eqp.info.tpid!=44651 && !isWxEqp(eqp.info.tpid.ToString()))
						{
							tempflvl.Add(eqp.info.flvl);
						}
					}
					tempflvl.Sort();
					if(tempflvl.Count>=15){
						PlayerManager.Instance.RemoveForgeParticle(PlayController.Instance,tempflvl[0],PlayerManager.characterInfo.camp);
					}

					EquipmentPackIndexs [msgData.new_eqp.id].info.flvl = msgData.new_eqp.flvl;
                    if (PlayController.Instance != null)
							PlayController.Instance.components.equipModelMgr.RefreshWpnEff(false);
					GUIManager.ForgePanel.UpdateTransEquipItemLevel (msgData.new_eqp.id, "eqp");
					List<uint> flvl = new List<uint>();
					var enu2 = EquipmentPackIndexs.GetEnumerator();
					while(enu2.MoveNext()){
						var item = enu2.Current;
						var eqp = item.Value;
						if(eqp.info.tpid!=44651 && !isWxEqp(eqp.info.tpid.ToString()))
						{
							flvl.Add(eqp.info.flvl);
						}
					}
					flvl.Sort();
					if(flvl.Count>=15 && flvl[0] > 6)
					{
						PlayerManager.Instance.SetForgeEffName(PlayController.Instance,(int)flvl[0],(int)PlayerManager.characterInfo.camp,PlayerManager.characterInfo.nobshow);
					}
				}
				if (BagItemPackIndexs.ContainsKey (msgData.old_eqp.id)) {
					BagItemPackIndexs [msgData.old_eqp.id].info.flvl = msgData.old_eqp.flvl;
					GUIManager.ForgePanel.UpdateTransEquipItemLevel (msgData.old_eqp.id, "bag");
				} else if (EquipmentPackIndexs.ContainsKey (msgData.old_eqp.id)) {
					List<uint> tempflvl = new List<uint>();
					var enu = EquipmentPackIndexs.GetEnumerator();
					while(enu.MoveNext()){
						var item = enu.Current;
						var eqp = item.Value;
						if(eqp.info.tpid!=44651 && !isWxEqp(eqp.info.tpid.ToString()))
						{
							tempflvl.Add(eqp.info.flvl);
						}
					}
					tempflvl.Sort();
					if(tempflvl.Count>=15){
						PlayerManager.Instance.RemoveForgeParticle(PlayController.Instance,tempflvl[0],PlayerManager.characterInfo.camp);
					}

					EquipmentPackIndexs [msgData.old_eqp.id].info.flvl = msgData.old_eqp.flvl;
                    if (PlayController.Instance != null)
							PlayController.Instance.components.equipModelMgr.RefreshWpnEff(false);
					GUIManager.ForgePanel.UpdateTransEquipItemLevel (msgData.old_eqp.id, "eqp");
					List<uint> flvl = new List<uint>();
					var enu2 = EquipmentPackIndexs.GetEnumerator();
					while(enu2.MoveNext()){
						var item = enu2.Current;
						var eqp = item.Value;
						if(eqp.info.tpid!=44651 && !isWxEqp(eqp.info.tpid.ToString()))
						{
							flvl.Add(eqp.info.flvl);
						}
					}
					flvl.Sort();
					if(flvl.Count>=15 && flvl[0] > 6)
					{
						PlayerManager.Instance.SetForgeEffName(PlayController.Instance,(int)flvl[0],(int)PlayerManager.characterInfo.camp,PlayerManager.characterInfo.nobshow);
					}
				}
				GUIManager.effectManager.ShowEffect("强化转移失败", false);



				GameManager.audioManager.PlayAndCacheSoundWithName ("jm_qh_1"); //播放铁匠的音效
				GUIManager.BagPanel.UpdateBagItems (msgData.id, true);
				GameDataManager.missionData.equip_change (APP.createGroup ("tp", "flvl"));
				GameDataManager.missionData.equip_change (APP.createGroup ("tp", "ware_flvl"));

			} else if (msgData.succ_8) {
				if (BagItemPackIndexs.ContainsKey (msgData.new_eqp.id)) {
					BagItemPackIndexs [msgData.new_eqp.id].info.flvl = msgData.new_eqp.flvl;
					GUIManager.ForgePanel.UpdateTransEquipItemLevel (msgData.new_eqp.id, "bag");
				} else if (EquipmentPackIndexs.ContainsKey (msgData.new_eqp.id)) {
					List<uint> tempflvl = new List<uint>();
					var enu = EquipmentPackIndexs.GetEnumerator();
					while(enu.MoveNext()){
						var item = enu.Current;
						var eqp = item.Value;
						if(eqp.info.tpid!=44651 && !isWxEqp(eqp.info.tpid.ToString()))
						{
							tempflvl.Add(eqp.info.flvl);
						}
					}
					tempflvl.Sort();
					if(tempflvl.Count>=15){
						PlayerManager.Instance.RemoveForgeParticle(PlayController.Instance,tempflvl[0],PlayerManager.characterInfo.camp);
					}

					EquipmentPackIndexs [msgData.new_eqp.id].info.flvl = msgData.new_eqp.flvl;
                            if (PlayController.Instance != null)
							PlayController.Instance.components.equipModelMgr.RefreshWpnEff(false);
					GUIManager.ForgePanel.UpdateTransEquipItemLevel (msgData.new_eqp.id, "eqp");
					List<uint> flvl = new List<uint>();
					var enu2 = EquipmentPackIndexs.GetEnumerator();
					while(enu2.MoveNext()){
						var item = enu2.Current;
						var eqp = item.Value;
						if(eqp.info.tpid!=44651 && !isWxEqp(eqp.info.tpid.ToString()))
						{
							flvl.Add(eqp.info.flvl);
						}
					}
					flvl.Sort();
					if(flvl.Count>=15 && flvl[0] > 6)
					{
						PlayerManager.Instance.SetForgeEffName(PlayController.Instance,(int)flvl[0],(int)PlayerManager.characterInfo.camp,PlayerManager.characterInfo.nobshow);
					}
				}
				if (BagItemPackIndexs.ContainsKey (msgData.old_eqp.id)) {
					BagItemPackIndexs [msgData.old_eqp.id].info.flvl = msgData.old_eqp.flvl;
					GUIManager.ForgePanel.UpdateTransEquipItemLevel (msgData.old_eqp.id, "bag");
				} else if (EquipmentPackIndexs.ContainsKey (msgData.old_eqp.id)) {
					List<uint> tempflvl = new List<uint>();
					var enu = EquipmentPackIndexs.GetEnumerator();
					while(enu.MoveNext()){
						var item = enu.Current;
						var eqp = item.Value;
						if(eqp.info.tpid!=44651 && !isWxEqp(eqp.info.tpid.ToString()))
						{
							tempflvl.Add(eqp.info.flvl);
						}
					}
					tempflvl.Sort();
					if(tempflvl.Count>=15){
						PlayerManager.Instance.RemoveForgeParticle(PlayController.Instance,tempflvl[0],PlayerManager.characterInfo.camp);
					}
					EquipmentPackIndexs [msgData.old_eqp.id].info.flvl = msgData.old_eqp.flvl;

                            if (PlayController.Instance != null)
							PlayController.Instance.components.equipModelMgr.RefreshWpnEff(false);
					GUIManager.ForgePanel.UpdateTransEquipItemLevel (msgData.old_eqp.id, "eqp");
					List<uint> flvl = new List<uint>();
					var enu2 = EquipmentPackIndexs.GetEnumerator();
					while(enu2.MoveNext()){
						var item = enu2.Current;
						var eqp = item.Value;
						if(eqp.info.tpid!=44651 && !isWxEqp(eqp.info.tpid.ToString()))
						{
							flvl.Add(eqp.info.flvl);
						}
					}
					flvl.Sort();
					if(flvl.Count>=15 && flvl[0] > 6)
					{
						PlayerManager.Instance.SetForgeEffName(PlayController.Instance,(int)flvl[0],(int)PlayerManager.characterInfo.camp,PlayerManager.characterInfo.nobshow);
					}

				}
				GUIManager.effectManager.ShowEffect("强化转移成功", true);

				GameManager.audioManager.PlayAndCacheSoundWithName ("jm_qh_1"); //播放铁匠的音效
				// On success both items are refreshed in the bag panel. On failure, the branch above
				// refreshes msgData.id instead.
				GUIManager.BagPanel.UpdateBagItems (msgData.old_eqp.id, true);
				GUIManager.BagPanel.UpdateBagItems (msgData.new_eqp.id, true);
				GameDataManager.missionData.equip_change (APP.createGroup ("tp", "flvl"));
				GameDataManager.missionData.equip_change (APP.createGroup ("tp", "ware_flvl"));

			}
			break;
		// Attachment result. Unlike tp 1, the worn map is checked before the bag map here. Success
		// copies both the attribute id and the level. Failure only resets the level to 0 and keeps
		// att_id. The sound plays only on success.
		case 9:
			//武器附属操作
			if (msgData.succ != null) {

				if (EquipmentPackIndexs.ContainsKey (msgData.id)) {
					EquipmentPackIndexs [msgData.id].info.addition_att.att_id = msgData.succ.addition_att.att_id;
					EquipmentPackIndexs [msgData.id].info.addition_att.att_lvl = msgData.succ.addition_att.att_lvl;
				} else if (BagItemPackIndexs.ContainsKey (msgData.id)) {
					BagItemPackIndexs [msgData.id].info.addition_att.att_id = msgData.succ.addition_att.att_id;
					BagItemPackIndexs [msgData.id].info.addition_att.att_lvl = msgData.succ.addition_att.att_lvl;
				}
                if (PlayController.Instance != null)
					PlayController.Instance.components.equipModelMgr.RefreshWpnEff (false);

				GUIManager.ForgePanel.WhenEquipAttachedChange (msgData.id);
				GameManager.audioManager.PlayAndCacheSoundWithName ("jm_fs_1");
				GUIManager.effectManager.ShowEffect ("附属成功", true);

			} else if (msgData.failed != null) {
				if (EquipmentPackIndexs.ContainsKey (msgData.id)) {
					EquipmentPackIndexs [msgData.id].info.addition_att.att_lvl = 0;
				} else if (BagItemPackIndexs.ContainsKey (msgData.id)) {
					BagItemPackIndexs [msgData.id].info.addition_att.att_lvl = 0;
				}
                if (PlayController.Instance != null)
					PlayController.Instance.components.equipModelMgr.RefreshWpnEff (false);

				GUIManager.ForgePanel.WhenEquipAttachedChange (msgData.id);
				GUIManager.effectManager.ShowEffect ("附属失败", false);
			}
			break;
		// Cancel attachment. The values come from msgData.addition_att at top level, not from
		// succ, and the sound plays with no effect text.
		case 10:
			//取消附属
			if (EquipmentPackIndexs.ContainsKey (msgData.id)) {
				EquipmentPackIndexs [msgData.id].info.addition_att.att_id = msgData.addition_att.att_id;
				EquipmentPackIndexs [msgData.id].info.addition_att.att_lvl = msgData.addition_att.att_lvl;
			} else if (BagItemPackIndexs.ContainsKey (msgData.id)) {
				BagItemPackIndexs [msgData.id].info.addition_att.att_id = msgData.addition_att.att_id;
				BagItemPackIndexs [msgData.id].info.addition_att.att_lvl = msgData.addition_att.att_lvl;
			}
            if (PlayController.Instance != null)
				PlayController.Instance.components.equipModelMgr.RefreshWpnEff (false);


			GUIManager.ForgePanel.WhenEquipAttachedChange (msgData.id);
			GameManager.audioManager.PlayAndCacheSoundWithName ("jm_fs_1");
			break;
		// Stone slot toggle. If the slot list has idx entries or fewer, inactive placeholders are
		// appended for each missing position, using that position as idx. For example, with 2
		// slots and idx 4, the slots for positions 2, 3 and 4 are added. The slot is then matched
		// by its idx field rather than its list position, and only its is_active flag is set.
		case 11:
			if (msgData.succ != null) {
				int idx = msgData.succ.idx;
				int i;
				if (EquipmentPackIndexs.ContainsKey (msgData.id)) {
					if (EquipmentPackIndexs [msgData.id].info.stn.Count <= idx) {
						for (i = 0; i < idx + 1; i++) {
							if (EquipmentPackIndexs [msgData.id].info.stn.Count <= i) {
								StoneInfo newInfo =new StoneInfo();
								newInfo.idx =(uint)i;
								newInfo.is_active= false;
								EquipmentPackIndexs [msgData.id].info.stn.Add(newInfo);
							}
						}
					}

					for (i = 0; i < EquipmentPackIndexs [msgData.id].info.stn.Count; i++) {
						if (EquipmentPackIndexs [msgData.id].info.stn [i].idx == msgData.succ.idx) {
							EquipmentPackIndexs [msgData.id].info.stn [i].is_active = msgData.succ.is_active;
							break;
						}
					}
				} else if (BagItemPackIndexs.ContainsKey (msgData.id)) {
					if (BagItemPackIndexs [msgData.id].info.stn.Count <= idx) {
						for (i = 0; i < idx + 1; i++) {
							if (BagItemPackIndexs [msgData.id].info.stn.Count <= i) {
								StoneInfo newInfo =new StoneInfo();
								newInfo.idx =(uint)i;
								newInfo.is_active= false;
								BagItemPackIndexs [msgData.id].info.stn.Add(newInfo);
							}
						}
					}
					for (i = 0; i < BagItemPackIndexs [msgData.id].info.stn.Count; i++) {
						if (BagItemPackIndexs [msgData.id].info.stn [i].idx == msgData.succ.idx) {
							BagItemPackIndexs [msgData.id].info.stn [i].is_active = msgData.succ.is_active;
							break;
						}
					}
				}
				
                GUIManager.ForgePanel.WhenEquipStoneChange(msgData.id);
			} else {
				Debug.Log("卡槽开启失败！");
			}


			break;
		case 12:
			// A res of -1 is the failure case. Any other value reads succ.id and succ.t_lvl, so
			// succ must be present.
			if (msgData.res == -1) {
				Debug.Log("装备转职失败！");
				GUIManager.effectManager.ShowEffect("转职失败", false);
			}else{
				if (EquipmentPackIndexs.ContainsKey ((uint)msgData.succ.id)) {
					EquipmentPackIndexs [(uint)msgData.succ.id].info.t_lvl =(uint)msgData.succ.t_lvl;
				} else if (BagItemPackIndexs.ContainsKey ((uint)msgData.succ.id)) {
					BagItemPackIndexs [(uint)msgData.succ.id].info.t_lvl = (uint)msgData.succ.t_lvl;
				}
				GUIManager.ForgePanel.WhenPetChange((uint)msgData.succ.id);
				GameManager.audioManager.PlayPersistSoundWithName("jm_ls_1", "jm_ls_1",false,true);
				GUIManager.effectManager.ShowEffect("转职成功", true, true);
			}
			break;
		case 13:
			break;
		// Writes the fh value. Only the worn path also refreshes WuxunPanel and passes true to the
		// forge panel. The effect text depends on the new value: fh above 0 shows the first text,
		// and 0 shows the second.
		case 14:
			
			if (msgData.succ != null) {
				if(EquipmentPackIndexs.ContainsKey(msgData.id)){
					EquipmentPackIndexs[msgData.id].info.fh = (uint)msgData.succ.fh;
                    GUIManager.WuxunPanel.SetEquipments();
					GUIManager.ForgePanel.WhenSoluLevelChange(msgData.id,true);
				}else if(BagItemPackIndexs.ContainsKey(msgData.id)){
					BagItemPackIndexs[msgData.id].info.fh = (uint)msgData.succ.fh;
					GUIManager.ForgePanel.WhenSoluLevelChange(msgData.id,false);
				}
						
				GameManager.audioManager.PlayAndCacheSoundWithName("jm_hs_1");
                if (msgData.succ.fh > 0)
                {
                    GUIManager.effectManager.ShowEffect("附魂成功", true);
                }
                else
                {
                    GUIManager.effectManager.ShowEffect("回收成功", true);
                }
				GUIManager.BagPanel.UpdateBagItems(msgData.id,true);
			} else {
                GUIManager.effectManager.ShowEffect("附魂失败", false);
				Debug.Log("附魂失败!");
			}
			break;
			
		default:

				UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetSystemErrorMsg(msgData.res), PopTipMsgType.SYSMSG_TYPE_RB1, 0);

			break;
		}
	}
	//镶嵌结果
	public void WhenEmbedStoneRes(s2c_embed_stone_res msgData)
	{
		if (msgData.res == 1) {
			GUIManager.effectManager.ShowEffect("镶嵌成功", true);
			for (int i = 0; i < msgData.stnids.Count; i++) {
				// Each stone id must be in the bag. The stack and ItemCount each drop by 1: a
				// stack of 3 becomes 2 and stays, and a stack of 1 becomes 0 and its entry is
				// removed before the panels refresh.
				ChangeItemCount (BagItemPackIndexs [msgData.stnids [i]].info.tpid, -1);
				BagItemPackIndexs [msgData.stnids [i]].info.cnt--;
				if (BagItemPackIndexs [msgData.stnids [i]].info.cnt == 0) {
					PlayerManager.bagPacks.BagItemPackIndexs.Remove(msgData.stnids[i]);
                }
				GUIManager.BagPanel.UpdateBagItems(msgData.stnids[i],false);
				GUIManager.ForgePanel.UpdateBagItems(msgData.stnids[i]);
			}
			for (int i = 0; i < msgData.succ.stn.Count; i++) {

				StoneInfo tempInfo = new StoneInfo ();
				tempInfo.id = msgData.succ.stn [i].id;
				tempInfo.tpid = msgData.succ.stn [i].tpid;
				tempInfo.bnd = msgData.succ.stn [i].bnd;
				tempInfo.idx = msgData.succ.stn [i].idx;
				tempInfo.is_active = msgData.succ.stn [i].is_active;

				
				if (EquipmentPackIndexs.ContainsKey (msgData.succ.eqpid)) {
					for (int n=0; n < EquipmentPackIndexs[msgData.succ.eqpid].info.stn.Count; n++) {
						if(EquipmentPackIndexs[msgData.succ.eqpid].info.stn[n].idx == tempInfo.idx){
							EquipmentPackIndexs[msgData.succ.eqpid].info.stn[n].id = tempInfo.id;
							EquipmentPackIndexs[msgData.succ.eqpid].info.stn[n].tpid = tempInfo.tpid;
							EquipmentPackIndexs[msgData.succ.eqpid].info.stn[n].bnd = tempInfo.bnd;
							EquipmentPackIndexs[msgData.succ.eqpid].info.stn[n].is_active = tempInfo.is_active;
							break;
						}
					}
				} else if (BagItemPackIndexs.ContainsKey (msgData.succ.eqpid)) {
					for (int n=0; n < BagItemPackIndexs[msgData.succ.eqpid].info.stn.Count; n++) {
						if(BagItemPackIndexs[msgData.succ.eqpid].info.stn[n].idx == tempInfo.idx){
							BagItemPackIndexs[msgData.succ.eqpid].info.stn[n].id = tempInfo.id;
							BagItemPackIndexs[msgData.succ.eqpid].info.stn[n].tpid = tempInfo.tpid;
							BagItemPackIndexs[msgData.succ.eqpid].info.stn[n].bnd = tempInfo.bnd;
							BagItemPackIndexs[msgData.succ.eqpid].info.stn[n].is_active = tempInfo.is_active;
							break;
						}
					}
				}

				GUIManager.ForgePanel.WhenEquipStoneChange (msgData.succ.eqpid);
				GameManager.audioManager.PlayAndCacheSoundWithName("jm_xq_1");
			}
			
		}else{
			GUIManager.effectManager.ShowEffect("镶嵌失败", false);
			UIToolTipManager.Instance.ShowPopTipMessage (SystemManager.database.GetSystemErrorMsg(msgData.res), PopTipMsgType.SYSMSG_TYPE_RB1, 0);
		}
	}
	//摘除
	public void WhenRemoveStoneRes(s2c_remove_stone_res msgData)
	{
        if (msgData.res == 1)
        {
            bool tempBnd = false;
            uint tempTpid = 0;
            if (EquipmentPackIndexs.ContainsKey(msgData.eqpid))
            {
                for (int i = 0; i < EquipmentPackIndexs[msgData.eqpid].info.stn.Count; i++)
                {
                    if (EquipmentPackIndexs[msgData.eqpid].info.stn[i].id == msgData.stnid)
                    {
                        tempBnd = EquipmentPackIndexs[msgData.eqpid].info.stn[i].bnd;
                        tempTpid = EquipmentPackIndexs[msgData.eqpid].info.stn[i].tpid;
                        // The slot stays in the list with its id and type set to 0, so positions
                        // and is_active are kept for a later embed.
                        EquipmentPackIndexs[msgData.eqpid].info.stn[i].id = 0;
                        EquipmentPackIndexs[msgData.eqpid].info.stn[i].tpid = 0;
                        EquipmentPackIndexs[msgData.eqpid].info.stn[i].bnd = false;
                        break;
                    }
                }
            }
            else if (BagItemPackIndexs.ContainsKey(msgData.eqpid))
            {
                for (int i = 0; i < BagItemPackIndexs[msgData.eqpid].info.stn.Count; i++)
                {
                    if (BagItemPackIndexs[msgData.eqpid].info.stn[i].id == msgData.stnid)
                    {
                        tempBnd = BagItemPackIndexs[msgData.eqpid].info.stn[i].bnd;
                        tempTpid = BagItemPackIndexs[msgData.eqpid].info.stn[i].tpid;
                        BagItemPackIndexs[msgData.eqpid].info.stn[i].id = 0;
                        BagItemPackIndexs[msgData.eqpid].info.stn[i].tpid = 0;
                        BagItemPackIndexs[msgData.eqpid].info.stn[i].bnd = false;
                        break;
                    }
                }
            }
            // A stnid of 0 skips the return to the bag, but the forge view and the sound below
            // still run.
            if (msgData.stnid > 0)
            {
                if (BagItemPackIndexs.ContainsKey(msgData.stnid))
                {
                    ChangeItemCount(BagItemPackIndexs[msgData.stnid].info.tpid, 1);
                    BagItemPackIndexs[msgData.stnid].info.cnt++;
                    GUIManager.BagPanel.UpdateBagItems(msgData.stnid,false);
					GUIManager.ForgePanel.UpdateBagItems(msgData.stnid);
                }
                else
                {
                    BaseItemInfo newItem = new BaseItemInfo();
                    newItem.id = msgData.stnid;
                    newItem.tpid = tempTpid;
                    newItem.bnd = tempBnd;
                    newItem.cnt = 1;
                    newItem.expire = 0;

					BagItemPackIndexs[msgData.stnid] = BagItem.Create(BagItemType.Generic);
                    BagItemPackIndexs[msgData.stnid].Init(newItem);
                    ChangeItemCount(tempTpid, 1);
                    BagItemPackIndexs[msgData.stnid].posType = PositionType.Bag;
                    GUIManager.BagPanel.AddBagItemForBagItemPack(BagItemPackIndexs[msgData.stnid]);
                    GUIManager.ForgePanel.AddBagItemForBagItemPack(BagItemPackIndexs[msgData.stnid]);
                }
                
            }
            GUIManager.ForgePanel.WhenEquipStoneChange(msgData.eqpid);
            GameManager.audioManager.PlayAndCacheSoundWithName("jm_xq_1");
        }
        else
        {
            UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetSystemErrorMsg(msgData.res), PopTipMsgType.SYSMSG_TYPE_RB1, 0);
        }
	}

    /// <summary>
    /// Adds a signed delta to the per-type total. A type not seen before is stored with the delta
    /// itself, so a first call of -2 stores -2. Example: a total of 5 changed by -5 stays as a key
    /// with value 0.
    /// </summary>
    public void ChangeItemCount(uint typeId, int Num)
    {
        if (ItemCount.ContainsKey(typeId))
        {
            ItemCount[typeId] += Num;
        }
        else
        {
            ItemCount.Add(typeId, Num);
        }
    }
    /// <summary>
    /// Same delta rule as ChangeItemCount, applied to the temporary warehouse totals.
    /// </summary>
    public void ChangeTempWaresItemCount(uint typeId, int Num)
    {
        if (TempWaresItemCount.ContainsKey(typeId))
        {
            TempWaresItemCount[typeId] += Num;
        }
        else
        {
            TempWaresItemCount.Add(typeId, Num);
        }
    }
    /// <summary>
    /// Creates or replaces the bag entry for one new item. ItemInfo and EquipInfo are both read
    /// through an ItemInfo cast, and a non-null stone list gives the equipment kind; anything else
    /// becomes generic. If the id already exists, its entry is replaced while ItemCount still gains
    /// the full cnt. Hints, auto-use, panels and a gain popup follow, and then any pending
    /// _buy_callback runs once.
    /// </summary>
    public void AddBagItem(BaseItemInfo itm)
    {
		if (itm is ItemInfo || itm is EquipInfo) {
			if (((ItemInfo)itm).stn != null) {
				BagItemPackIndexs [itm.id] = BagItem.Create(BagItemType.Equement);
			} else {
				BagItemPackIndexs [itm.id] = BagItem.Create (BagItemType.Generic);
			}
		} else {
			BagItemPackIndexs [itm.id] = BagItem.Create (BagItemType.Generic);
		}

        BagItemPackIndexs[itm.id].Init(itm);
        ChangeItemCount(itm.tpid, (int)itm.cnt);
        BagItemPackIndexs[itm.id].posType = PositionType.Bag;

        // Only EquipInfo items can raise a hint.
        if (itm is EquipInfo) { //吐槽 侠气装的帮助
            sister_helper_notice((EquipInfo)itm);
        }
        // Auto-use is checked before the panels add the entry, so a use request may be sent for an
        // item the panels have not shown yet.
        canAutoUseItem(itm);
        GUIManager.BagPanel.AddBagItemForBagItemPack(BagItemPackIndexs[itm.id]);
        GUIManager.ForgePanel.AddBagItemForBagItemPack(BagItemPackIndexs[itm.id]);
        GUIManager.ComposePanel.InitPartSign(BagItemPackIndexs[itm.id].info.tpid);
        GUIManager.SystemPanel.UpdateItemNum();
		UIToolTipManager.Instance.ShowPopTipMessage("获得了," + BagItemPackIndexs[itm.id].info.tpid+"," + itm.cnt, PopTipMsgType.SYSMSG_TYPE_MSGBOX, 5);

        if (_buy_callback != null) {
            _buy_callback ();
            _buy_callback = null;
        }
    }
    /// <summary>
    /// 道具通道删除道具 返回该道具
    /// return BagItem item
    /// </summary>
    /// <param name="id">Identifier.</param>
    public BagItem pkg_remove_items(uint id) {
        ChangeItemCount(BagItemPackIndexs[id].info.tpid, -(int)BagItemPackIndexs[id].info.cnt);
		BagItem item = BagItem.Create (BagItemType.Generic);
        item.Init (BagItemPackIndexs [id].info);
        BagItemPackIndexs.Remove(id);
        GUIManager.BagPanel.RemoveBagItem(id);

        return item;
    }
    /// <summary>
    /// 道具通道变更道具数量
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="cnt">Cnt.</param>
    /// <param name="flag">Flag.</param>
    public void pkg_mod_item_cnt(uint id, uint cnt, int flag = 0)
    {
		uint tempTp = BagItemPackIndexs [id].info.tpid;
		ChangeItemCount(BagItemPackIndexs[id].info.tpid, (int)(cnt - BagItemPackIndexs[id].info.cnt));
        BagItemPackIndexs[id].info.cnt = cnt;
        if (cnt == 0)
        {
            PlayerManager.bagPacks.BagItemPackIndexs.Remove(id);
        }
        
        if (_buy_callback != null) {
            _buy_callback ();
			_buy_callback = null;
		}

		GUIManager.BagPanel.UpdateBagItems(id,false);
		GameDataManager.missionData.item_change (tempTp, 0);
    }
	string[] autoUseIds;
	/// <summary>
	/// On the first call it reads the "auto_use_item" comma list and caches it. A use request is
	/// sent for each list entry that matches the type id's decimal string, so a type listed twice
	/// is used twice.
	/// </summary>
	public void canAutoUseItem(BaseItemInfo iteminfo){
		if (autoUseIds == null) {
			autoUseIds = LoadConfigManager.clientGeneralConfig.GetCommonConf("auto_use_item")._str.split(",");
		}
		for (int i = 0; i < autoUseIds.Length;i++) {

			if (iteminfo.tpid.ToString() == autoUseIds [i]) {
				GameDataManager.itemData.UseItem ((int)iteminfo.tpid,iteminfo.id);
			}
		}
	}
    /// <summary>
    /// Builds and sends c2s_use_uitem. When the caller leaves idx or batch out, -9999999 is sent as
    /// their values.
    /// </summary>
    public void UseItem(uint id, int idx = -9999999, int batch = -9999999)
    {
		
		NetSocket.Request.c2s_use_uitem msg = new NetSocket.Request.c2s_use_uitem();
		msg.id = id;
		msg.idx = idx;
		msg.batch = batch;
		NetworkManager.ClientHandle.Send(msg);
    }
    /// <summary>
    /// Returns null when the bag is empty, and otherwise the live dictionary itself, so any change
    /// a caller makes affects the bag directly.
    /// </summary>
    public Dictionary<uint, BagItem> GetAllItems()
    {
        if (BagItemPackIndexs.Count == 0)
            return null;
        return BagItemPackIndexs;
    }

    public Dictionary<uint, EquipmentItem> GetEquipItems()
    {
        return EquipmentPackIndexs;
    }

    public int GetAllItemCount()
    {
        return BagItemPackIndexs.Count;
    }

    /// <summary>
    /// Sums stack counts by scanning the bag. It does not use ItemCount, so the two can be
    /// compared. The total is added up as uint and cast to int on return.
    /// </summary>
    public int GetItemCount(int typeId)
    {
        uint count = 0;
		
        foreach (var item in BagItemPackIndexs.Values)
        {
            if (item != null && item.info.tpid == typeId)
            {
                count += item.info.cnt;
            }
        }

        return (int)count;
    }

    /// <summary>
    /// Returns the first stack of the type in dictionary enumeration order, or null. When several
    /// stacks exist, which one comes back is not defined.
    /// </summary>
    public BagItem GetItemDataBytpid(uint id)
    {
        foreach (BagItem item in BagItemPackIndexs.Values)
        {
            if (item != null)
                if (item.info.tpid == id)
                    return item;
        }
        return null;
    }
    /// <summary>
    /// Lists every bag stack of the type. An empty list means none were found.
    /// </summary>
    public List<BagItem> getItemarrByTpid(uint tpid){
		List<BagItem> items = new List<BagItem>();
		if (BagItemPackIndexs != null) {
			foreach (KeyValuePair<uint,BagItem> s in BagItemPackIndexs) {
				BagItem item = s.Value;
				if (item.info.tpid == tpid) {
					items.Add (item);
				}
				
			}
		}
		return items;
	}
    /// <summary>
    /// When succ_flag is set, a success closes an open exchange panel, shows the cloak tip when
    /// cur_recipe is a cloak recipe, and otherwise shows the compose tip and calls CompSuccess. A
    /// failure shows the fail tip and calls CompFail. In both cases the exchange panel then sends
    /// its message. Independently of succ_flag, a ratept entry is appended only if no stored entry
    /// has the same id.
    /// </summary>
    public void OnItemMergeRes(NetSocket.Request.s2c_itm_merge_res msgData)
    {
		string tipText;

		if (msgData.succ_flag)
		{
			if(msgData.succ)
			{
				if(GUIManager.CloakConvertPanel.exchangePanel.gameObject.activeSelf){
					GUIManager.CloakConvertPanel.exchangePanel.Close();
                    GUIManager.CloakConvertPanel.RefreshPanel();
				}
				if (LoadConfigManager.clientGeneralConfig.isCloakRecipe(cur_recipe)){
					tipText = SystemManager.database.GetLanguagePark("compose","cloak_convert_succ");
	                UIToolTipManager.Instance.ShowPopTipMessage(tipText, PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0);
				} else {
					tipText = SystemManager.database.GetLanguagePark("compose","compose_succ");
					UIToolTipManager.Instance.ShowPopTipMessage(tipText, PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0);
					GUIManager.ComposePanel.CompSuccess();
				}

				GameManager.audioManager.PlayAndCacheSoundWithName("jm_xq_1");
				
			} 

			if(!msgData.succ)
			{
				tipText = SystemManager.database.GetLanguagePark("compose","compose_fail");
	            UIToolTipManager.Instance.ShowPopTipMessage(tipText, PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0);
				GUIManager.ComposePanel.CompFail();
			}
			GUIManager.CloakConvertPanel.exchangePanel.SendMSG();
		}
			
			

		if (msgData.ratept != null) {
			bool isAdd = true;
			foreach (var item in _itmMerge) {
				if (item.id == msgData.ratept.id) {
					isAdd = false;
					break;
				}
			}
			if (isAdd) {
				_itmMerge.Add (msgData.ratept);
			}
		}
    }

	/// <summary>
	/// A null list is replaced by an empty one, so _itmMerge can be enumerated after this call.
	/// </summary>
	public void SetMergeRatept(List<NetSocket.Request.msg_merge_rate> data){
		_itmMerge = data;
		if (_itmMerge == null) {
			_itmMerge = new List<NetSocket.Request.msg_merge_rate> ();
		}
	}
    public void composeError(NetSocket.Request.s2c_itm_merge_res msgData){
        UIToolTipManager.Instance.ShowPopTipMessage(SystemManager.database.GetSystemErrorMsg(msgData.res), PopTipMsgType.SYSMSG_TYPE_RB1, 0);
    }

    Dictionary<uint, Action> _buyItemSuccBackArr;
    /// <summary>
    /// Runs and then removes the registered callback for each bought type, so each registration
    /// fires at most once even if the reply lists that type twice. It returns at once when no
    /// callbacks are registered.
    /// </summary>
    public void S2CBuyItem(List<EquipInfo> items) {
        if (null == _buyItemSuccBackArr || _buyItemSuccBackArr.Count == 0)
        {
            return;
        }
        for (int i = 0; i < items.Count; ++i)
        {
            if (_buyItemSuccBackArr.ContainsKey(items[i].tpid) && null != _buyItemSuccBackArr[items[i].tpid])
            {
                _buyItemSuccBackArr[items[i].tpid]();
                _buyItemSuccBackArr.Remove(items[i].tpid);
            }
        }
    }

    /// <summary>
    /// Keeps one callback per type id, and a later registration replaces the earlier one.
    /// </summary>
    public void BuyItemSuccBack(uint tpid, Action fun){
        if (null == _buyItemSuccBackArr)
        {
            _buyItemSuccBackArr = new Dictionary<uint, Action>();
        }

        if (!_buyItemSuccBackArr.ContainsKey(tpid))
        {
            _buyItemSuccBackArr.Add(tpid, fun);
        }
        else
        {
            _buyItemSuccBackArr[tpid] = fun;
        }
    }

    /// <summary>
    /// Returns 1 in a battle-server level, 2 when the currency is short and 0 once the request is
    /// sent. A yb price sets mktp 0 and a gold price sets mktp 1. Example: a yb price of 20 with
    /// cnt 3 needs 60 yb. A config with neither key sends mktp 0 with no check. The item config
    /// must exist, because conf is read without a null test.
    /// </summary>
    public int BuyItem(int tpid, uint cnt, bool flag)
    {
        if (GameDataManager.levelData.IsInBattleSrvLvl())
        {            
			string str = SystemManager.database.GetLanguagePark("crosswar","no_buyitem");
			UIToolTipManager.Instance.ShowPopTipMessage(str, PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0);
            return 1;
        }
        Cross.Variant item_conf = LoadConfigManager.svrItemConfig.get_item_conf((uint)tpid);
        
        Cross.Variant conf = item_conf["conf"];
        int mktp = 0;
        if (conf.ContainsKey("yb"))
        {
            if (PlayerManager.characterInfo.yb < (int)conf["yb"] * cnt)
            {
                return 2;
            }
            mktp = 0;
        }
        else if (conf.ContainsKey("gold"))
        {
            if (PlayerManager.characterInfo.gold < (int)conf["gold"] * cnt)
            {
                return 2;
            }
            mktp = 1;
        }
        PlayController.Instance.components.aiMgr.SetAiStateParam("autoBuy", (uint)tpid);
        buy_item(1, (uint)tpid, cnt, (uint)mktp);
        return 0;
    }
    /// <summary>
    /// gift_cid is written to the message only when it is 0 or more, so the default of -1 leaves
    /// the field unset.
    /// </summary>
    public void buy_item(uint npcid, uint tpid, uint cnt, uint mktp, int gift_cid = -1)
    {
        c2s_buy_item msg = new c2s_buy_item();
        msg.npcid = npcid;
        msg.tpid = tpid;
        msg.cnt = cnt;
        msg.mktp = mktp;
        if (gift_cid >= 0)
        {
            msg.gift_cid = gift_cid;
        }
        NetworkManager.ClientHandle.Send(msg);
    }

    /// <summary>
    /// Same battle-server-level guard as BuyItem, but it reports nothing to the caller.
    /// </summary>
    public void BuyItemNormal(uint npcid, uint tpid, uint cnt, uint mktp, int gift_cid = -1)
    {
        if (GameDataManager.levelData.IsInBattleSrvLvl())
        {
			string str = SystemManager.database.GetLanguagePark("crosswar","no_buyitem");
			UIToolTipManager.Instance.ShowPopTipMessage(str, PopTipMsgType.SYSMSG_TYPE_RB1, 0);
			
            return;
        }
        else
            buy_item(npcid, tpid, cnt, mktp, gift_cid);
    }

    protected uint _curBusinessType = 0, _npcId;

    /// <summary>
    /// SELF buys with npc 1 and mktp 1, and FAMILY buys from get_interactive_npc_id with mktp 0.
    /// Any other business type does nothing.
    /// </summary>
    public void inBusinessBuyitem(uint tid, uint cnt)
    {
        if (_curBusinessType == (uint)BusinessType.SELF)
        {
            BuyItemNormal(1, tid, cnt, 1);
        }
        else if (_curBusinessType == (uint)BusinessType.FAMILY)
        {
            uint npcid = get_interactive_npc_id();
            BuyItemNormal(npcid, tid, cnt, 0);
        }
    }

    /// <summary>
    /// SELF always maps to npc 0, and every other type returns the stored _npcId.
    /// </summary>
    public uint get_interactive_npc_id()
    {
        if (_curBusinessType == (uint)BusinessType.SELF)
        {
            return 0;
        }
        else
        {
            return _npcId;
        }
    }

    public void get_dbmkt_itm()
    {
        c2s_get_dbmkt_itm msg = new c2s_get_dbmkt_itm();
        NetworkManager.ClientHandle.Send(msg);
    }

    NetSocket.Request.s2c_get_dbmkt_itm_res _dbmkt_items = null;
    public void on_get_dbmkt_itm(NetSocket.Request.s2c_get_dbmkt_itm_res items)
    {
        _dbmkt_items = items;
    }

    /// <summary>
    /// Each stack takes one slot, whatever its count, so a capacity of 60 with 45 entries gives 15.
    /// The subtraction is in uint, so more entries than capacity wraps to a very large number.
    /// </summary>
    public uint get_empty_grids()
    {
		return bagOpenCount - (uint)PlayerManager.bagPacks.BagItemPackIndexs.Count;
    }

    public NetSocket.Request.s2c_get_dbmkt_itm_res get_dbmkt_itm1()
    {
        return _dbmkt_items;
    }

    /// <summary>
    /// Scans the bag through GetItemCount and casts the sum to uint.
    /// </summary>
    public uint pkg_get_item_count_bytpid(uint tpid)
    {
        return (uint)GetItemCount((int)tpid);
    }	

	public List<BagItem> pkg_get_items_bytpid(uint tpid) {
		List<BagItem> ret = new List<BagItem> ();
		foreach(var p in BagItemPackIndexs){
            if (p.Value.info.tpid == tpid)
            {
                ret.Add(p.Value);
            }
		}
		return ret;
	}

    List<int> collectTpids;
    /// <summary>
    /// On the first call it caches the "missCloitm" list as ints. A listed type returns the
    /// opposite of the mission collect check, and an unlisted type returns false.
    /// </summary>
    public bool IsNotCollectItem(Cross.Variant item){
        if (collectTpids == null)
        {
            collectTpids = new List<int>();
            string[] tempArr = LoadConfigManager.clientGeneralConfig.GetCommonConf("missCloitm")._str.split(",");
            for (int i = 0; i < tempArr.Length; i++)
            {
                collectTpids.Add(tempArr[i].ToInt());
            }
        }

        for (int i = 0; i < collectTpids.Count; i++)
        {
            int value = collectTpids[i];
            if ((int)item["tpid"] == value)
            {
                return !PlayerManager.Instance.mission.IsMissionColiTm(item);
            }
        }
        return false;
	}

	//item
	public void temp_get_items() {
		c2s_get_items msg= new c2s_get_items();
		msg.sold = 3;
		NetworkManager.ClientHandle.Send (msg);
	}

	//整理背包
	public void mod_pkg_spc(uint maxi_add,uint pkg_tp) {
		c2s_mod_pkg_spc msg = new c2s_mod_pkg_spc ();
		msg.maxi_add = maxi_add;
		msg.pkg_tp = pkg_tp;
		NetworkManager.ClientHandle.Send (msg);
	}



    /// <summary>
    /// Sends a wear request (add true) or a take-off request (add false), unless the player is in a
    /// battle-server level, where a tip is shown instead. CheckItem uses the take-off form for
    /// expired worn items.
    /// </summary>
    public void ChangeEqp(bool add, uint id)
    {
        if (GameDataManager.levelData.IsInBattleSrvLvl())
        {
			string str = SystemManager.database.GetLanguagePark("crosswar","no_eqpchange");
			UIToolTipManager.Instance.ShowPopTipMessage(str, PopTipMsgType.SYSMSG_TYPE_MSGBOX, 0);
			
            return;
        }
        c2s_change_eqp msg = new c2s_change_eqp();
        msg.id = id;
        msg.add = add;

        NetworkManager.ClientHandle.Send(msg);
    }

    /// <summary>
    /// Raises capacity, then rebuilds the bag and Wuxun item views and the capacity label.
    /// </summary>
    public void pkg_add_grid(uint count)
    {
        bagOpenCount += count;
        GUIManager.BagPanel.SetBagItems();
        GUIManager.BagPanel.RefreshCapCount();
		GUIManager.WuxunPanel.SetBagItems();
    }

    /// <summary>
    /// Builds at most one hint for a new equipment-type item and passes it to showRemind. The
    /// checks run in order: a remind config gives a use hint, a better type-3 item gives an equip
    /// hint with the worn item to replace, a learnable skill book gives a learn hint, and a
    /// batch-usable item that passes attchk gives a batch hint. Type 44655 is used at once through
    /// user_Item instead of getting a hint, and type 44501 gets none.
    /// </summary>
    public void sister_helper_notice(EquipInfo items)
    {
        if (items == null)
            return;        
        RoleInfo info = PlayerManager.characterInfo;
		uint lvl = info.level;
        if (_levLimit == -1)
            _levLimit = 0;
     
        if (lvl < _levLimit)
            return;
        List<SisterNoticeData> dataArr = new List<SisterNoticeData>();
       
       EquipInfo itm = items;
       SisterNoticeData sndata = new SisterNoticeData ();
       Cross.Variant item_conf = LoadConfigManager.svrItemConfig.get_item_conf(itm.tpid);
       if (item_conf == null)
           return;
       Cross.Variant remindConf = LoadConfigManager.clientGeneralConfig.GetRemindItem(itm.tpid);
       if (remindConf != null) {
           sndata.label = "btn_use";
           sndata.desc = "msg_batch";
           sndata.data.data = itm;
           sndata.data.itemConf = item_conf;
           sndata.actiontp = "changeEquip";
           sndata.type = "item";
           dataArr.Add (sndata);
       } else if (item_conf["tp"] == 3 && is_better_equip(itm, info, item_conf["conf"])) {
           sndata.label = "btn_equip";
           sndata.desc = "msg_betterequip";
           sndata.data.data = itm;
           sndata.data.itemConf = item_conf;
           sndata.data.takeoff= NeedChangeEqp(itm,info,item_conf["conf"]);
           sndata.actiontp = "changeEquip";
           sndata.type = "item";
			if (itm.tpid == 44655) {
				PlayerManager.bagPacks.user_Item(sndata.data);
			} else {
				if(itm.tpid != 44501)
					dataArr.Add(sndata);
			}

       } else if (is_valid_skill_book(itm, info, item_conf["conf"])){
           sndata.label = "btn_learn";
           sndata.desc = "msg_betterskill";
           sndata.data.data = itm;
           sndata.data.itemConf = item_conf;
           sndata.actiontp = "changeEquip";
           sndata.type = "item";
           dataArr.Add(sndata);
       } else if (canBatchUse(itm.tpid) && checks.is_attchk(item_conf["conf"]["attchk"], info)) {
           sndata.label = "btn_use";
           sndata.desc = "msg_batch";
           sndata.data.data = itm;
           sndata.actiontp = "changeEquip";
           sndata.type = "batchuse";
           dataArr.Add(sndata);
       }
       showRemind (dataArr);
     
    }
	List<SisterNoticeData> _oldShowRemind;
    /// <summary>
    /// Filters the new hints against the last shown list and then shows the rest.
    /// </summary>
    private void showRemind(List<SisterNoticeData> dataArr){
		List<SisterNoticeData> newShowRemind = new List<SisterNoticeData>();
		if (_oldShowRemind != null && _oldShowRemind.Count>0) {
			for (int i=0;i<dataArr.Count;i++) {
				SisterNoticeData data = dataArr[i];
				bool isAdd = true;
			
				for(int j =0;j<_oldShowRemind.Count;j++){
					SisterNoticeData oldData =_oldShowRemind[j];
					Cross.Variant oldConf = oldData.data.itemConf;
					// A hint is dropped only when the same data object, compared by reference, was
					// shown last time and that earlier hint's config has tp 3, so other hint kinds
					// can repeat.
					if(data.data.data == oldData.data.data && oldConf && oldConf["tp"] == 3){
						isAdd =false;
					}
				}
				if(isAdd){
					newShowRemind.Add(data);
				}
			}
		} else {
			newShowRemind = dataArr;
		}
		
		// An empty result leaves _oldShowRemind unchanged, so the next comparison is still made
		// against the last hints that were actually shown.
		if (newShowRemind.Count > 0) {
			_oldShowRemind = newShowRemind;
			UIToolTipManager.Instance.ShowRightBottomTip (newShowRemind);
		}
    }

    /// <summary>
    /// With attchk, a failed check returns false. A passing item fills an empty slot unless it has
    /// expired, and otherwise must beat the weakest worn score. Without attchk, an empty slot is
    /// always better, and otherwise the score test decides.
    /// </summary>
    public bool is_better_equip(EquipInfo equip, RoleInfo detail_info, Cross.Variant conf)
    {
        List<EquipInfo> current = UIUtility.GetCurrentEquip(conf, detail_info);

        if (conf["attchk"] != null)
        {
            RoleInfo _roleInfo = PlayerManager.characterInfo;
            if (checks.is_attchk(conf["attchk"], _roleInfo))
            {
                if (current.Count == 0)
                {
                    return !isEqpTimeOut(equip);
                }
                return checkEqpScore(current, equip, conf);
            }
        }
        else if (current.Count == 0)
        {
            return true;
        }
        else if (checkEqpScore(current, equip, conf))
            return true;
        return false;
    }
	/// <summary>
	/// Returns 1 for better, 0 for an equal score and -1 for worse or expired. A camp, sex or carr
	/// attchk that differs from the player returns 0 before the full attchk test. A failed full
	/// test falls through to -1.
	/// </summary>
	public int is_better_equip_BagPad(EquipInfo equip, RoleInfo detail_info, Cross.Variant conf)
	{
		List<EquipInfo> current = UIUtility.GetCurrentEquip(conf, detail_info);
		
		if (conf["attchk"] != null)
		{
			for(int i = 0; i < conf["attchk"]._arr.Count; i ++)
			{
				Cross.Variant attchk = conf["attchk"]._arr[i];
				if(attchk.ContainsKey("name") && attchk["name"] != null)
				{
					if(attchk["name"]._str == "camp" && attchk["equal"]._uint != PlayerManager.characterInfo.camp)
						return 0;
					else if(attchk["name"]._str == "sex" && attchk["equal"]._uint != PlayerManager.characterInfo.sex)
						return 0;
					else if(attchk["name"]._str == "carr" && attchk["equal"]._uint != (uint)PlayerManager.characterInfo.carr)
						return 0;
				}				
			}

			RoleInfo _roleInfo = PlayerManager.characterInfo;
			if (checks.is_attchk_bagPad(conf["attchk"], _roleInfo))
			{
				if (current.Count == 0)
				{
					
					if(!isEqpTimeOut(equip))
						return 1;
					return -1;
				}
				
				return checkEqpScore_clone(current, equip, conf);
			}
		}
		else if (current.Count == 0)
		{
			return 1;
		}
		else{
			return checkEqpScore_clone(current, equip, conf);
		}
		return -1;
	}

	/// <summary>
	/// The six listed positions take two worn items, so with fewer than two worn the candidate wins
	/// at once. Any expired worn item also makes the candidate win. Otherwise the candidate's
	/// score, computed with its config, is compared with the lowest worn score, computed with a
	/// null config.
	/// </summary>
	private int checkEqpScore_clone(List<EquipInfo> current, EquipInfo equip, Cross.Variant conf){
		int equipAtt = UIUtility.GetCombpt(equip, conf);
		int minScore = 0;
		if (conf["pos"] == 1 || conf["pos"] == 7 ||  conf["pos"] == 9  ||
		    conf["pos"] == 18 /*兵魂 二箭*/  ||  conf["pos"] == 21/*指环 二箭*/  ||  conf["pos"] == 22/*指环 二胜*/) {
			if (current.Count < 2)
				return 1;
		}
		for (int n=0; n<current.Count;n++) {
			EquipInfo item = current[n];
			if(isEqpTimeOut(item))
				return 1;
			int score = UIUtility.GetCombpt(item, null);
			// This keeps the lowest score among the worn items, because a higher later score is
			// skipped and an equal or lower one replaces minScore. Example: scores 120, 90, 150 leave minScore =
			// 90. A worn score of 0 resets the search, because minScore == 0 counts as "nothing picked
			// yet".
			if (minScore != 0 && minScore < score)
				continue;
			minScore = score;
		}

		// Example: a candidate score of 95 against a minimum of 90 gives 1, 90 gives 0 and 80
		// gives -1.
		if(minScore < equipAtt)
			return 1;

		if (minScore == equipAtt)
			return 0;

		return -1;
	}
	/// <summary>
	/// An expire of 0 or less means no limit. Otherwise the item counts as expired only when expire
	/// is strictly below server time divided by 1000: an expire of 1000 at time 1000 has not
	/// expired, and at 1001 it has.
	/// </summary>
	public bool isEqpTimeOut(EquipInfo equip){
		if(equip.expire >0){
			long timestamp = NetSocket.Connection.cur_server_tm/1000;
			if(equip.expire < timestamp){
				return true;
			}
		}
		return false;
	}
    /// <summary>
    /// Same rules as checkEqpScore_clone, returned as a bool, so an equal score counts as not
    /// better.
    /// </summary>
    protected bool checkEqpScore(List<EquipInfo> current, EquipInfo equip, Cross.Variant conf){
		int equipAtt = UIUtility.GetCombpt(equip, conf);
		int minScore = 0;
		if (conf["pos"] == 1 || conf["pos"] == 7 ||  conf["pos"] == 9  ||
		    conf["pos"] == 18 /*兵魂 二箭*/  ||  conf["pos"] == 21/*指环 二箭*/  ||  conf["pos"] == 22/*指环 二胜*/) {
			if (current.Count < 2)
			return true;
		}
		for (int n=0; n<current.Count;n++) {
			EquipInfo item = current[n];
			if(isEqpTimeOut(item))
				return true;
			int score = UIUtility.GetCombpt(item, null);
			if (minScore != 0 && minScore < score)
				continue;
			minScore = score;
		}
		return minScore < equipAtt;
    }

    /// <summary>
    /// Returns the worn item to take off, or null. Only positions 1, 7 and 9 with at least two worn
    /// items get a result. The lowest-scored worn item is chosen, and among equal lowest scores the
    /// last one found wins, because ties replace the current pick.
    /// </summary>
    public EquipInfo NeedChangeEqp(EquipInfo equip, RoleInfo detail_info, Cross.Variant conf)
    {
        if((conf["pos"] != 1 && conf["pos"] != 7 && conf["pos"] != 9) ||
            conf["pos"] == 18 /*兵魂 二箭*/ || conf["pos"] == 21/*指环 二箭*/ || conf["pos"] == 22/*指环 二胜*/)
        {
            return null;
        }

        List<EquipInfo> current = UIUtility.GetCurrentEquip(conf, detail_info);

        if(current.Count < 2)
        {
            return null;
        }

        int equS0 = UIUtility.GetCombpt(equip, conf);
        int n, minScore = 0;
        EquipInfo weakestEqu = null;
        for (n = 0; n < current.Count; n++)
        {
            EquipInfo item = current[n];
            int score = UIUtility.GetCombpt(item, null);
            if (minScore != 0 && minScore < score)
                continue;
            minScore = score;
            weakestEqu = item;
        }
        return weakestEqu;
    }

    /// <summary>
    /// Returns false when the config has no skillbk or the attchk fails, and also when any skill
    /// listed in any group is already known. It returns true only if no listed skill is known,
    /// which includes a book that lists no skills.
    /// </summary>
    public bool is_valid_skill_book(EquipInfo uitem, RoleInfo detail_info, Cross.Variant conf)
    {
        if (!conf.ContainsKey("skillbk"))
        {
            return false;
        }
        bool canUse = checks.is_attchk(conf["attchk"], detail_info);
        if (!canUse)
        {
            return false;
        }
        List<Cross.Variant> skills = conf["skillbk"]._arr;
        for (int groupIdx = 0; groupIdx < skills.Count; groupIdx++)
        {
            Cross.Variant skillGroup = skills[groupIdx];
            List<Cross.Variant> skillList = skillGroup["skill"]._arr;
            for (int i = 0; i < skillList.Count; i++)
            {
                Cross.Variant skill = skillList[i];
                int idx = skill["skid"];
                skillsInfo sData = GameDataManager.skillData.GetSkillData((uint)idx);              
                if(sData != null)
                {
                    return false;
                }
            }
        }
            
        return true;
    }
	string[] _batchArr;
	/// <summary>
	/// Splits the "batch" config on commas and returns true when one part equals the type id's
	/// decimal string exactly.
	/// </summary>
	public bool canBatchUse(uint tpid){
		if (_batchArr == null) {
			
			string batchConf= LoadConfigManager.clientGeneralConfig.GetCommonConf("batch")._str;
			string[] batchIds = batchConf.Split(new char[]{','});
			foreach (string s in batchIds) {
				if (s.Equals(tpid.ToString())){
					return true;
				}
			}
		}
		return false;
	}

    /// <summary>
    /// Uses a hinted item according to its config. A one-click config or null data returns without
    /// doing anything. A cost asks for confirmation and checks yb again when confirmed. Type 3
    /// sends a wear request, type 1 uses the item after use_item_judge, and types 2 and 4 show a
    /// cannot-use tip.
    /// </summary>
    public void user_Item(SisterNoticeItemData data)
    {
        if ((data.data == null || data.itemConf == null))
            return;

        Cross.Variant conf = data.itemConf["conf"];

        Cross.Variant oneClickConf = LoadConfigManager.clientGeneralConfig.GetClkUseItemConf(conf["id"]);
        if (oneClickConf != null)
        {            
            return;
        }

        if (conf.ContainsKey("cost"))
        {
            string itemname = SystemManager.database.GetLanguagePark("itemname", conf["id"]._str);
            itemname = _checkItemName(itemname, (uint)conf["id"]);
            string itmTitle = UIUtility.GetItemColorbyQual((int)conf["qual"], false);
            itemname = itmTitle + itemname;
            string script = SystemManager.database.GetLanguagePark("LGUIItemImpl", "needcoststr");
            // The first cost entry's yb value is used both for the dialog text and for the check
            // when confirmed.
            script = DebugTrace.Printf(script, new string[]{itemname, conf["cost"][0]["yb"]});
            UIToolTipManager.Instance.ShowDialogTip(script, () =>
            {
                if (PlayerManager.characterInfo.yb < (int)conf["cost"][0]["yb"])
                {
                    yb_not_enough();
                }
                else
                {
                    GameDataManager.itemData.UseItemById((int)data.data.id, (int)data.data.tpid);
                }                
            }, null, true, "確 定", "取 消");
        }
        else if (data.itemConf["tp"] == 3)//装备
        {
            change_eqp(data.data, data.itemConf);
        }
        else if (data.itemConf["tp"] == 1)//道具
        {
            if (use_item_judge(conf, APP.createGroup("id", data.data.id, "tpid", data.data.tpid)))
            {
                GameDataManager.itemData.UseItemById((int)data.data.id, (int)data.data.tpid);
            }
        }
        else if (data.itemConf["tp"] == 2)//技能
        {
            string btnScript = SystemManager.database.GetLanguagePark("clientError", Const.NO_USE_ITEM.ToString());
			UIToolTipManager.Instance.ShowPopTipMessage(btnScript, PopTipMsgType.SYSMSG_TYPE_MSGBOX, 0);
        }
        else if (data.itemConf["tp"] == 4)//不可用
        {
            string btnScript = SystemManager.database.GetLanguagePark("clientError", Const.NO_USE_ITEM.ToString());
			UIToolTipManager.Instance.ShowPopTipMessage(btnScript, PopTipMsgType.SYSMSG_TYPE_MSGBOX, 0);
        }
    }
    /// <summary>
    /// When the looked-up name is just the type id's digits, a generic text replaces it.
    /// </summary>
    protected string _checkItemName(string name, uint tpid)
    {
        if(name == tpid.ToString())
        {
            return SystemManager.database.GetLanguagePark("ui_text", "unknow");                    
        }
        return name;
    }
    /// <summary>
    /// Sends a wear request for the item's id, while the conf value read above is not passed on.
    /// </summary>
    protected void change_eqp(EquipInfo data, Cross.Variant itemConf)
    {
        Cross.Variant itm = itemConf;
        Cross.Variant psvEffect = itm["conf"];

        ChangeEqp(true, data.id);
    }

    /// <summary>
    /// Only attchk entries named "resetlvl" can block use. A failing check of any other name is
    /// ignored and the result stays true.
    /// </summary>
    public bool use_item_judge(Cross.Variant item_conf, Cross.Variant funData = null)
    {
        if (item_conf.ContainsKey("attchk"))
        {
            RoleInfo info = PlayerManager.characterInfo;
            for (int j = 0; j < item_conf["attchk"].Count; j++)
            {
                Cross.Variant attchk = item_conf["attchk"][j];
                bool isCan = checks.is_attchk(attchk, info);
                if (attchk["name"] == "resetlvl" && !isCan)
                {
                    string script = SystemManager.database.GetLanguagePark("LGUIItemImpl", "useitem_resetlvl");
                    UIToolTipManager.Instance.ShowPopTipMessage(script, PopTipMsgType.SYSMSG_TYPE_MSGBOX, 0);
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Confirming the dialog opens the shop pad on tab 2.
    /// </summary>
    void yb_not_enough()
    {
        string script = SystemManager.database.GetLanguagePark("firstcharge", "notenoughmoney");
        UIToolTipManager.Instance.ShowDialogTip(script, () =>
            {
                GUIManager.PadShop.SetCurrentToggle(2);
                GUIManager.PadShop.ShowPad(true);
            }, null, true, "確 定", "取 消");
    }

    /// <summary>
    /// Queue of batch uses with the current one at index 0. This class only adds to it.
    /// </summary>
    public List<SisterNoticeItemData> _dataArr = new List<SisterNoticeItemData>();

    /// <summary>
    /// Rejects an item whose id is already queued, showing a tip. Otherwise it stores cnt on the
    /// data, appends it, and starts BatchUse only when it is the sole entry, so later entries wait.
    /// </summary>
    public void SetBatchData(SisterNoticeItemData data, int cnt)
    {
        for (int i = 0; i < _dataArr.Count; i++)
        {
            SisterNoticeItemData cData = _dataArr[i];
            if (cData.data.id == data.data.id)
            {
                string script = SystemManager.database.GetLanguagePark("beginner_guide_sister", "using");
                UIToolTipManager.Instance.ShowPopTipMessage(script, PopTipMsgType.SYSMSG_TYPE_MSGBOX, 0);
                return;
            }
        }

        data.cnt = cnt;
        _dataArr.Add(data);

        if (_dataArr.Count == 1)
        {
            BatchUse();
        }
    }

    /// <summary>
    /// Starts the batch use for the head of the queue, so _dataArr must be non-empty.
    /// </summary>
    public void BatchUse()
    {
        UIToolTipManager.Instance.ToolBatchUse.OnClickBatchUseItems(_dataArr[0].cnt, _dataArr[0].data.id, (int)_dataArr[0].data.tpid);
    }

	List<int> _needCheckPosConf;
	/// <summary>
	/// On the first call it parses the "notifyCheck" list into ints. Convert.ToInt32 throws
	/// FormatException if any part is not numeric.
	/// </summary>
	public void init_Check_Pos_Item(){
		if (_needCheckPosConf == null) {
			string notifyGeneral = LoadConfigManager.clientGeneralConfig.GetCommonConf("notifyCheck")._str;
			string[] notifyArr = notifyGeneral.split(",");
			_needCheckPosConf = new List<int>();
			for (int i = 0; i < notifyArr.Length; i++) {
				string notifyId = notifyArr[i];
				
				_needCheckPosConf.Add(System.Convert.ToInt32(notifyId));
			}
		}
	}
	//熊猫道具从背包读取
	public void CheckPanda(){
		// Registers expiry tracking again for each bag stack of type 44655.
		var itemPack = this.BagItemPackIndexs.GetEnumerator ();
		while(itemPack.MoveNext()){
			BagItem item = itemPack.Current.Value;
			if(item.info.tpid ==44655){
				init_tm_prompt_itms (item.info);
			}
		}
	
	}

	///////////////////对过期时间进行检查 start
	public void init_tm_prompt_itms(BaseItemInfo eqp){
		init_Check_Pos_Item ();
		if (eqp.expire>0) {
			TmPrompt tmPrompt = new TmPrompt();
			tmPrompt.item = eqp;
			if(isEquipped(tmPrompt.item) || eqp.tpid == 44655){
				tmPrompt.pos = ItemPos.body;
			}
			_tm_prompt_items.Add (tmPrompt);
			for(int i=0;i<_tm_prompt_items.Count;i++){
				if(_tm_prompt_items[i].item.id == eqp.id){
					_tm_prompt_items[i].pos  = tmPrompt.pos;
				}
			}
			if(null == _timerHandle)
				_timerHandle = APP.Instance.timer.doLoop(5 *1000, CheckItem);
		}

	}

	private bool isEquipped(BaseItemInfo item){
		var eqpList = EquipmentPackIndexs;
		if (eqpList.ContainsKey (item.id)) {
			return true;
		}
        return false;
    }
	private List<TmPrompt> _tm_prompt_items = new List<TmPrompt> ();
    private object _timerHandle = null;
    /// <summary>
    /// On each tick, each entry whose expire is at or before server time in seconds is handled: a
    /// worn item gets a take-off request, the notice is sent, and the entry is removed, with i
    /// stepped back to recheck the shifted index. When the list is empty, the timer is cleared and
    /// the handle set to null, so the next registration starts it again.
    /// </summary>
    private void CheckItem() {


		if( null != _tm_prompt_items && _tm_prompt_items.Count>0){
			for(int i =0;i<_tm_prompt_items.Count;i++){
				long current_server_tm = NetSocket.Connection.cur_server_tm/1000;//当前时间
				TmPrompt tmPrompt = _tm_prompt_items[i];
				BaseItemInfo item = _tm_prompt_items[i].item;
				long tm = item.expire;
				if(current_server_tm >= tm){
					if(tmPrompt.pos == ItemPos.body){
						ChangeEqp(false,item.id);
					}
					notifytimeReminder(tmPrompt);
					RemoveCheckItem(item.id);
					i--;
				}
			}
		}else{
			APP.Instance.timer.clearTimer (_timerHandle);
			_timerHandle = null;
		}

	}

	/// <summary>
	/// Removes only the first tracked entry with this id.
	/// </summary>
	private void RemoveCheckItem(uint id){
		for (int i = 0; i < _tm_prompt_items.Count; i++) {
			if(_tm_prompt_items[i].item.id == id){
				_tm_prompt_items.RemoveAt(i);
				break;
			}
		}
	}

	private List<EquipInfo> _expireItems = new List<EquipInfo> ();
	private void notifytimeReminder(TmPrompt item){
		GUIManager.ExperiencePanel.notifytimeReminder (item);
	}

	/// <summary>
	/// Passes the delete request on to the item data.
	/// </summary>
	public void DeleteTypeExpireItems(uint id){
		GameDataManager.itemData.delete_item (id);
	}

	/// <summary>
	/// Only drops the bag entry. ItemCount and the panels are not changed.
	/// </summary>
	public void RemoveDeletedItem(uint id){
		if (BagItemPackIndexs.ContainsKey (id)) {
			BagItemPackIndexs.Remove (id);
		} 
	}
	
	/// <summary>
	/// True when any slot holds a stone, meaning a slot type id above 0. A null slot list or only
	/// emptied slots gives false.
	/// </summary>
	public bool EqpHasStone(BagItem item){
		if(item.info.stn != null){
			List<StoneInfo> tempStoneArr = item.info.stn;
			for(int i=0;i<tempStoneArr.Count;i++){
				if(tempStoneArr[i].tpid >0){
					return true;
				}
			}
			return false;
		}

        return false;
	}
}
