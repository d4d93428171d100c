/*
 * Sends the input text to clan chat with a join link appended, then locks the send button for
 * 60000 cur_server_tm units and counts down on its label once a second.
 */
using UnityEngine;

public class temptxt : MonoBehaviour
{
	public UILabel input;

	public GameObject btn;

	// The label on btn.
	public UILabel btnLabel;

	private long _limitSendClanMsgEndTm;

	void Start()
	{
		UIEventListener.Get(btn).onClick = go => _sendClanMsg(input.text);
	}

	private void _sendClanMsg(string str)
	{
		// A send is blocked while _limitSendClanMsgEndTm is nonzero. It is reset to 0 when
		// _setSendClanBtn, run each second, finds the deadline passed.
		if (!(str == string.Empty) && str != null && _limitSendClanMsgEndTm == 0)
		{
			uint clanid = PlayerManager.characterInfo._clanid;
			string joinLink;
			clan_base_info clanBaseInfo = GameDataManager.clanData.GetClanBaseInfo();
			uint direct_join = clanBaseInfo.direct_join;
			// With clanid 42 and direct_join 1, the appended link is {clkpar=joinClanLink_42_1}.
			joinLink = "{clkpar=joinClanLink_" + clanid + "_" + direct_join + "}";
			GameDataManager.chatData.chat_msg(7, str + joinLink, 0, false, 0, null);
			// The label is refreshed at once, then every second until _setSendClanBtn clears the
			// deadline.
			_limitSendClanMsgEndTm = NetSocket.Connection.cur_server_tm + 60000;
			_setSendClanBtn();
			InvokeRepeating("_setSendClanBtn", 1f, 1f);
		}
	}

	private void _setSendClanBtn()
	{
		long cur_server_tm = NetSocket.Connection.cur_server_tm;
		string btnText;
		if (cur_server_tm < _limitSendClanMsgEndTm)
		{
			btnText = SystemManager.database.GetLanguagePark("LGUIClanImpl", "sendMsgTm");
			// The remaining time is divided by 1000 and truncated, so 59,500 left shows 59.
			btnText = DebugTrace.Printf(btnText, ((int)((_limitSendClanMsgEndTm - cur_server_tm) / 1000)).ToString());
		}
		else
		{
			btnText = SystemManager.database.GetLanguagePark("LGUIClanImpl", "sendMsgTxt");
			_limitSendClanMsgEndTm = 0L;
			CancelInvoke("_setSendClanBtn");
		}
		btnLabel.text = btnText;
	}

	public void close()
	{
		gameObject.SetActive(false);
	}
}
