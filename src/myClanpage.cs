/*
 * Drives the player's own clan page. It fills labels from a clan_base_info record and the member
 * list, shows or hides action buttons by the player's rank, and turns button clicks into calls on
 * GameDataManager.clanData. Dismissing and leaving go through a confirmation dialog, and both are
 * refused while GameDataManager.levelData.in_level is set. Notice edits are trimmed and
 * length-checked before they are sent and the edit page closes. Impeaching the leader first checks
 * how long the leader has been offline, then either uses a held "cclanl" item or opens a purchase
 * dialog whose callback leads back to the impeachment.
 */
using UnityEngine;
using System.Collections.Generic;

public class myClanpage : MonoBehaviour
{
	public UILabel ClanName;

	public UILabel Clanlvl;

	public UILabel Leader;

	public UILabel Member;

	public UILabel announcement;

	public UIToggle direciton;

	public GameObject btn_Writebtn;

	public GameObject btn_dissolution;

	public GameObject btn_quit;

	public GameObject WritePage;

	public UILabel _write;

	public GameObject FireLeaderPage;

	/// <summary>
	/// Set by SetSelfClanFunBtn only for LEADER or PRESBYTER; any other rank leaves the previous
	/// value in place.
	/// </summary>
	private int job;

	public uint pcid;

	public GameObject ridiobutton;

	public GameObject honourlist;

	public GameObject btn_impeach;

	public GameObject applylist;

	public GameObject changeNameBtn;

	/// <summary>
	/// Set in _SetSelfClanInfo as the inverse of direct_join.
	/// </summary>
	private bool isneedapply = false;

	private bool _isFirstOpenLeagueNotice = true;

	private bool _isFirstOpenLeagueFire = true;

	public void SetMyClanActivity(bool flag)
	{
		gameObject.SetActive(flag);
	}

	public void setCharacterName()
	{
		// Only for the leader, the label takes the local character name; for other members Leader
		// is left unchanged.
		if (GameDataManager.clanData.selfIsClanLeader())
		{
			Leader.text = PlayerManager.characterInfo.name;
		}
	}

	public void SetImpeach()
	{
		if (GameDataManager.clanData.selfIsClanLeader())
		{
			btn_impeach.SetActive(false);
		}
		else
		{
			btn_impeach.SetActive(true);
		}
	}

	public void _SetSelfClanInfo(clan_base_info data)
	{
		// A null record leaves every label, the toggle and the impeach button as they were.
		if (data != null)
		{
			if (GameDataManager.clanData.selfIsClanLeader())
			{
				btn_impeach.SetActive(false);
			}
			else
			{
				btn_impeach.SetActive(true);
			}
			Clanlvl.text = data.lvl.ToString();
			ClanName.text = data.clname;
			// The leader sees PlayerManager's character name, and everyone else sees data.name.
			if (GameDataManager.clanData.selfIsClanLeader())
			{
				Leader.text = PlayerManager.characterInfo.name;
			}
			else
			{
				Leader.text = data.name;
			}
			if (data.board.IsNullOrEmpty())
			{
				announcement.text = "军团暂无公告";
			}
			else
			{
				announcement.text = data.board;
			}
			// A direct_join of 1 turns the toggle on and 0 turns it off; any other value leaves
			// both the toggle and isneedapply unchanged.
			if (data.direct_join == 1u)
			{
				direciton.value = true;
				isneedapply = false;
			}
			else if (data.direct_join == 0u)
			{
				direciton.value = false;
				isneedapply = true;
			}
		}
	}

	public void setHonour(List<clan_plysC> data)
	{
		string jobText = string.Empty;
		// All rows are hidden first, so rows past data.Count stay hidden when the list is shorter
		// than before.
		for (int i = 0; i < honourlist.transform.childCount; i++)
		{
			honourlist.transform.GetChild(i).gameObject.SetActive(false);
		}
		// Row j of honourlist shows data[j], so honourlist needs at least data.Count children,
		// each with picture, job and name children. An entry whose clanc matches none of the four
		// ranks keeps jobText from the previous entry and leaves that row's sprite as it was.
		for (int j = 0; j < data.Count; j++)
		{
			if (data[j].clanc == ClanData.PRESBYTER)
			{
				jobText = UIUtility.GetHtmlText("UITileClanLog", "Presbyter");
				honourlist.transform.GetChild(j).Find("picture").GetComponent<UISprite>().spriteName = "副首领";
			}
			else if (data[j].clanc == ClanData.LEADER)
			{
				jobText = UIUtility.GetHtmlText("UITileClanLog", "Leader");
				honourlist.transform.GetChild(j).Find("picture").GetComponent<UISprite>().spriteName = "首领";
			}
			else if (data[j].clanc == ClanData.HUFA)
			{
				jobText = UIUtility.GetHtmlText("UITileClanLog", "Hufa");
				honourlist.transform.GetChild(j).Find("picture").GetComponent<UISprite>().spriteName = "护法";
			}
			else if (data[j].clanc == ClanData.ZHANGLAO)
			{
				jobText = UIUtility.GetHtmlText("UITileClanLog", "Zhanglao");
				honourlist.transform.GetChild(j).Find("picture").GetComponent<UISprite>().spriteName = "长老";
			}
			honourlist.transform.GetChild(j).gameObject.SetActive(true);
			honourlist.transform.GetChild(j).Find("job").GetComponent<UILabel>().text = jobText;
			// The local player's row uses the local character name instead of the name in the
			// list.
			if (data[j].cid == PlayerManager.characterInfo.cid)
			{
				honourlist.transform.GetChild(j).Find("name").GetComponent<UILabel>().text = PlayerManager.characterInfo.name;
			}
			else
			{
				honourlist.transform.GetChild(j).Find("name").GetComponent<UILabel>().text = data[j].name;
			}
		}
	}

	public void SetSelfClanFunBtn(int JobIndex)
	{
		// Hidden up front so that only the LEADER branch shows it.
		changeNameBtn.SetActive(false);
		if (JobIndex == ClanData.LEADER)
		{
			job = ClanData.LEADER;
			btn_Writebtn.SetActive(true);
			btn_dissolution.SetActive(true);
			btn_quit.SetActive(false);
			ridiobutton.SetActive(true);
			changeNameBtn.SetActive(true);
		}
		else if (JobIndex == ClanData.PRESBYTER)
		{
			job = ClanData.PRESBYTER;
			btn_Writebtn.SetActive(true);
			btn_dissolution.SetActive(false);
			btn_quit.SetActive(true);
			ridiobutton.SetActive(true);
		}
		else
		{
			// Every other rank can only quit: writing, dissolving and the direct-join toggle are
			// hidden, and job is not changed.
			btn_Writebtn.SetActive(false);
			btn_dissolution.SetActive(false);
			btn_quit.SetActive(true);
			ridiobutton.SetActive(false);
		}
	}

	public void _onDismissClan()
	{
		// Dismissing is refused inside a level. Otherwise a dialog runs _dismissClan on confirm
		// and SetToolTipsHide on cancel, so nothing is sent until the player confirms.
		if (GameDataManager.levelData.in_level)
		{
			string text = SystemManager.database.GetLanguagePark("LGUIClanImpl", "not_dimiss");
			UIToolTipManager.Instance.ShowPopTipMessage(text, PopTipMsgType.SYSMSG_TYPE_MSGBOX, 0, false);
		}
		else
		{
			string confirmText = SystemManager.database.GetLanguagePark("LGUIClanImpl", "dismissClan");
			UIToolTipManager.Instance.ShowDialogTip(confirmText, _dismissClan, UIToolTipManager.Instance.SetToolTipsHide, true, "確 定", "取 消");
			GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
		}
	}

	private void _dismissClan()
	{
		GameDataManager.clanData.dismis_clan();
	}

	public void quitClan()
	{
		// Plays the sound whether _onLeaveClan shows the refusal tip or the dialog.
		_onLeaveClan();
		GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
	}

	protected void _onLeaveClan()
	{
		// Uses the same guard as _onDismissClan: inside a level only a tip is shown, and the leave
		// request goes out from _leaveClan on confirm.
		if (GameDataManager.levelData.in_level)
		{
			string text = SystemManager.database.GetLanguagePark("LGUIClanImpl", "not_leave");
			UIToolTipManager.Instance.ShowPopTipMessage(text, PopTipMsgType.SYSMSG_TYPE_MSGBOX, 0, false);
		}
		else
		{
			string confirmText = SystemManager.database.GetLanguagePark("LGUIClanImpl", "leave_clan");
			UIToolTipManager.Instance.ShowDialogTip(confirmText, _leaveClan, UIToolTipManager.Instance.SetToolTipsHide, true, "確 定", "取 消");
		}
	}

	private void _leaveClan()
	{
		GameDataManager.clanData.leave_clan();
	}

	public void _onDirectJoin()
	{
		// Sends the toggle state as 1 for on and 0 for off, the same encoding that
		// _SetSelfClanInfo reads back from direct_join.
		if (direciton.value)
		{
			GameDataManager.clanData.ChangeClanDirectJoin(1);
		}
		else
		{
			GameDataManager.clanData.ChangeClanDirectJoin(0);
		}
		GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
	}

	public void SetMemberNum(uint max, uint number)
	{
		// [-] is the NGUI tag that ends a colour run; number 12 and max 30 give 12[-]/30.
		Member.text = number + "[-]/" + max;
	}

	public void OpenLeagueNotice()
	{
		WritePage.SetActive(true);
		GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
	}

	public void SaveNotice()
	{
		// Sends the input's current text; the page closes only if _changeClanNotice accepts it.
		_changeClanNotice(_write.text);
	}

	public void CanelSave()
	{
		// Clears the input and closes the page without sending anything.
		_write.text = string.Empty;
		WritePage.SetActive(false);
	}

	private void _changeClanNotice(string str)
	{
		// An empty or blank notice is ignored and the edit page stays open. The length is checked
		// after trimming, and on success the edit is sent as info type 2.
		if (str != null && !(str.Trim() == string.Empty))
		{
			string notice = str.Trim();
			if (UIUtility.mbcs_length(notice) > Const.MAX_BOARD_CHARS)
			{
				string errorText = SystemManager.database.GetLanguagePark("clientError", Const.MESG_TOO_LONG.ToString());
				UIToolTipManager.Instance.ShowPopTipMessage(errorText, PopTipMsgType.SYSMSG_TYPE_MSGBOX, 0, false);
			}
			else
			{
				GameDataManager.clanData.change_clan_info(2u, notice);
				WritePage.SetActive(false);
			}
		}
	}

	public void closeFireLeaderPage()
	{
		FireLeaderPage.SetActive(false);
	}

	public void OpenLeagueFire()
	{
		FireLeaderPage.SetActive(true);
		GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
	}

	public void _fireClanLeader()
	{
		// Fetched before the checks so the bag count below can be compared against the market
		// entry's item id.
		Cross.Variant marketSellItemByProp = UIUtility.GetMarketSellItemByProp("cclanl");
		long offlineSeconds = 0L;
		GUIManager.ClanPanel.getleaderpcid();
		clan_plysC leader = _get_member_by_cid(pcid);
		// If the leader is not found or lastlogoff is 0, offlineSeconds stays 0 and the request is refused.
		if (leader != null && leader.lastlogoff > 0)
		{
			// lastlogoff is compared with cur_server_tm scaled by 0.001. With cur_server_tm
			// 1,000,000,000 and lastlogoff 700,000, offlineSeconds is 300,000.
			offlineSeconds = (long)(NetSocket.Connection.cur_server_tm * 0.001) - leader.lastlogoff;
		}
		// At or under 259200 the request is refused, and the 300,000 above passes. After that, if
		// a market entry exists and none of its item is in the bag, the purchase flow opens;
		// otherwise, including when there is no market entry, _fireLeaderImpl runs.
		if (offlineSeconds <= 259200)
		{
			string text = SystemManager.database.GetLanguagePark("clientError", Const.NO_FIRE_CLAN_LEADER.ToString());
			UIToolTipManager.Instance.ShowPopTipMessage(text, PopTipMsgType.SYSMSG_TYPE_MSGBOX, 0, false);
		}
		else if (marketSellItemByProp != null && 1 > PlayerManager.bagPacks.GetItemCount((int)marketSellItemByProp["conf"]["id"]))
		{
			_buyFireLeaderItem();
		}
		else
		{
			_fireLeaderImpl();
		}
	}

	public void _fireLeaderImpl()
	{
		// Looks the impeachment item up by its features. If none is held, the purchase dialog
		// opens instead, and its buyCallback points back to this method.
		BagItem item_by_Features = GameDataManager.itemData.get_item_by_Features("cclanl", 0u, string.Empty, 0u);
		if (item_by_Features == null)
		{
			_buyFireLeaderItem();
		}
		else
		{
			// The request carries pcid and the tpid of the held item.
			GUIManager.ClanPanel.getleaderpcid();
			GameDataManager.clanData.fire_clan_leader(pcid, item_by_Features.info.tpid);
		}
	}

	public void _buyFireLeaderItem()
	{
		Cross.Variant marketSellItemByProp = UIUtility.GetMarketSellItemByProp("cclanl");
		// With no market entry nothing happens, and the impeachment stops here.
		if (marketSellItemByProp != null)
		{
			int itemId = marketSellItemByProp["conf"]["id"]._int;
			TempShop temp_info = new TempShop();
			temp_info.buyType = "shop";
			temp_info.tpid = (uint)itemId;
			temp_info.npcid = 0u;
			temp_info.mktp = 1u;
			temp_info.buydata = null;
			temp_info.gift_cid = -1;
			// One item is bought. buyCallback is _fireLeaderImpl, which looks for the item again.
			temp_info.cnt = 1u;
			temp_info.buyCallback = _fireLeaderImpl;
			UIToolTipManager.Instance.ShowShopSecondPad(true, temp_info);
		}
	}

	private clan_plysC _get_member_by_cid(uint cid)
	{
		// Scans the clan member list in order and returns the first member whose cid matches, or
		// null when the list is null or has no match.
		List<clan_plysC> list = selfClanMbListArr();
		if (list != null)
		{
			using (List<clan_plysC>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					clan_plysC current = enumerator.Current;
					if (current.cid == cid)
					{
						return current;
					}
				}
			}
		}
		return null;
	}

	private List<clan_plysC> selfClanMbListArr()
	{
		return GameDataManager.clanData.GetClanPlys();
	}

	public void GoToChatRoom()
	{
		// The chat room is shown before the clan panel is hidden.
		GUIManager.chattingroomPanel.ShowPad(true);
		GUIManager.ClanPanel.ShowPad(false);
	}

	public void OnClikChangeName()
	{
		GUIManager.ChangeNamePanel.ShowPad(true, 1);
	}
}
