/*
 * Fills one clan shop tile from a Cross.Variant row and buys its item with clan contribution.
 * InitData takes the item id from "tpid", or else from "item_id". It names the item from item
 * config, coloured by quality, and colours the price by the player's clang. It also shows the
 * remaining count and locks the tile below the required clan level. OnClickbtn rereads the same
 * row and sends a single-item purchase when clang covers the price.
 */
using UnityEngine;

public class template_clan_shop : MonoBehaviour
{
	public UILabel attrName;

	public UILabel cost;

	public UILabel state;

	public BoxCollider btn_up;

	public UISprite btn_back;

	public GameObject itemParent;

	private GuiBagItem awardItem;

	private Cross.Variant _shopData;

	private void Awake()
	{
		// One GuiBagItem is created under itemParent once and reused by every InitData call.
		awardItem = GuiBagItemTools.instance.CreateGuiBagItems(itemParent.transform, 1, 85f)[0];
	}

	public void InitData(Cross.Variant data)
	{
		if (data != null)
		{
			_shopData = data;
			uint tpid = 0u;
			// If neither key is present, tpid stays 0 and is still passed to the config lookup.
			if (data.ContainsKey("tpid"))
			{
				tpid = (uint)data["tpid"];
			}
			else if (data.ContainsKey("item_id"))
			{
				tpid = (uint)data["item_id"];
			}
			Cross.Variant item_conf = LoadConfigManager.svrItemConfig.get_item_conf(tpid);
			// Without item config, nothing on the tile changes beyond _shopData.
			if (item_conf != null && item_conf["conf"] != null)
			{
				Cross.Variant conf = item_conf["conf"];
				string itemColorbyQual = UIUtility.GetItemColorbyQual((int)conf["qual"], false);
				attrName.text = itemColorbyQual + SystemManager.database.GetLanguagePark("itemname", (string)conf["id"]);
				btn_up.enabled = true;
				self_clan_infoC selfInfo = GameDataManager.clanData.GetSelfInfo();
				// Without self info the tile stays half-filled and the collider is disabled.
				if (selfInfo == null)
				{
					btn_up.enabled = false;
					return;
				}
				if (selfInfo != null)
				{
					// The price turns green when contribution covers it and red otherwise, as OnClickbtn
					// checks clang.
					if (selfInfo.clang >= data["clang"]._int)
					{
						cost.text = "[00ff00]" + (string)data["clang"];
					}
					else
					{
						cost.text = "[ff0000]" + (string)data["clang"];
					}
				}
				int leftCount;
				// When left_cnt is present it wins over daycanbuy, and a left_cnt of 0 is drawn in
				// a different colour.
				if (data.ContainsKey("left_cnt"))
				{
					state.text = (((int)data["left_cnt"] == 0) ? ("[693719]剩余数量：[F02B2B]" + (string)data["left_cnt"]) : ("[693719]剩余数量：[693719]" + (string)data["left_cnt"]));
					leftCount = (int)data["left_cnt"];
				}
				else
				{
					state.text = "[693719]剩余数量：[693719]" + (string)data["daycanbuy"];
					leftCount = (int)data["daycanbuy"];
				}
				clan_base_info clanBaseInfo = GameDataManager.clanData.GetClanBaseInfo();
				// For example, clan level 3 with clanlvl 5 locks the tile and replaces the count
				// text with the unlock text.
				bool isLocked = clanBaseInfo.lvl < data["clanlvl"]._int;
				if (isLocked)
				{
					state.text = "[C7BA9C]" + data["clanlvl"]._int + "[693719]级军团解锁[-]";
				}
				// The collider is enabled only when the tile is unlocked and at least one item is
				// left, so a row with left_cnt 0 stays disabled even with enough clang.
				btn_up.enabled = (!isLocked && leftCount > 0);
				btn_up.gameObject.SetActive(false);
				btn_up.gameObject.SetActive(true);
				if (awardItem != null)
				{
					awardItem.SetValue((int)tpid);
				}
			}
		}
	}

	public void OnClickbtn()
	{
		uint item_tpid = 0u;
		if (_shopData.ContainsKey("tpid"))
		{
			item_tpid = (uint)_shopData["tpid"];
		}
		else if (_shopData.ContainsKey("item_id"))
		{
			item_tpid = (uint)_shopData["item_id"];
		}
		// Buys one item only when clang covers the price, such as 500 against a price of 300;
		// otherwise a tip is shown and nothing is sent.
		if (GameDataManager.clanData.GetSelfInfo().clang >= (uint)_shopData["clang"])
		{
			PlayerManager.bagPacks.BuyItemNormal(0u, item_tpid, 1u, 4u, -1);
			GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
		}
		else
		{
			string text = SystemManager.database.GetLanguagePark("LGUIClanImpl", "notEnoughClang");
			UIToolTipManager.Instance.ShowPopTipMessage(text, PopTipMsgType.SYSMSG_TYPE_MIDMSG, 0, false);
		}
	}
}
