using System;
using System.Collections.Generic;
using NetSocket.Request;
using UnityEngine;

public enum PopTipMsgType
{
    SYSMSG_TYPE_MIDMSG,
    SYSMSG_TYPE_MSGBOX,
    SYSMSG_TYPE_RB1,
    SYSMSG_TYPE_CENTER3,
}

/// <summary>
/// The tips over every panel: the short pop-up message, the OK/cancel dialog and the other tips.
/// </summary>
public class UIToolTipManager : MonoBehaviour
{
    public static UIToolTipManager Instance;

    public UILabel popTipLabel;
    public UILabel rollTipLabel;
    public ToolDialogTip dialogTip;
    public ToolApplyPanelTip ToolApplyPanelTip;
    public ToolTeamPanelTip ToolTeamPanelTip;
    public ToolPvpBuyCountTip ToolPvpBuyCountTip;
    public UIToolBatchUseTip ToolBatchUse;
    public ToolItemTip itemTip;
    public ToolShopSecondPad shopSecondPad;
    public ToolHelpTip helpTip;
    public ToolWriteTip writeTip;
    public ToolBagLinkInfoTip bagLinkTip;
    public ToolRightBottomTip rightBottomTip;
    public GameObject pkTip;
    public UISprite TipSprite;
    public UISprite TipSprite2;
    public UILabel TipSprite2Label;

    void Awake()
    {
        Instance = this;
        popTipLabel.gameObject.SetActive(false);
        rollTipLabel.gameObject.SetActive(false);
        dialogTip.gameObject.SetActive(false);
        ToolPvpBuyCountTip.gameObject.SetActive(false);
        ToolTeamPanelTip.gameObject.SetActive(false);
        ToolApplyPanelTip.gameObject.SetActive(false);
        ToolBatchUse.gameObject.SetActive(false);
        rightBottomTip.gameObject.SetActive(false);
        pkTip.SetActive(false);
        TipSprite.gameObject.SetActive(false);
        TipSprite2.gameObject.SetActive(false);
        SetToolTipsHide();
    }

    public void ShowPopTipMessage(string msg, PopTipMsgType type, int delay = 0, bool isRich = false)
    {
        // The "got an item" tip comes as "text,item id,count".
        string[] got = msg.Split(',');
        if (type == PopTipMsgType.SYSMSG_TYPE_MSGBOX && got.Length == 3)
        {
            msg = got[0] + SystemManager.database.GetLanguagePark("itemname", got[1]) + " x" + got[2];
        }
        popTipLabel.text = msg;
        popTipLabel.gameObject.SetActive(true);
    }

    public void ShowDialogTip(string msg, Action ok, Action cancel, bool showCancel = true, string okText = "確 定", string cancelText = "取 消")
    {
        dialogTip.Show(msg, ok, cancel, showCancel, okText, cancelText);
    }

    /// <summary>The system confirmation: the dialog with both buttons.</summary>
    public void ShowSystemTip(string msg, Action ok, Action cancel, string okText = "確 定", string cancelText = "取 消")
    {
        dialogTip.Show(msg, ok, cancel, true, okText, cancelText);
    }

    /// <summary>The message that scrolls over the top of the screen, shown count times.</summary>
    public void ShowRollTipMessage(string msg, int count)
    {
        rollTipLabel.text = msg;
        rollTipLabel.gameObject.SetActive(count > 0);
    }

    /// <summary>Hides the item, shop, help, write and chain tips.</summary>
    public void SetToolTipsHide()
    {
        itemTip.gameObject.SetActive(false);
        shopSecondPad.gameObject.SetActive(false);
        helpTip.gameObject.SetActive(false);
        writeTip.gameObject.SetActive(false);
        bagLinkTip.gameObject.SetActive(false);
    }

    /// <summary>Shows an item's tip, or hides it; an empty slot has none.</summary>
    public void ShowPad(bool show, BagItem item)
    {
        show = show && item != null;
        if (show)
        {
            itemTip.Show(item);
        }
        itemTip.gameObject.SetActive(show);
    }

    public void ShowShopSecondPad(bool show, TempShop data)
    {
        if (show)
        {
            shopSecondPad.Show(data);
        }
        shopSecondPad.gameObject.SetActive(show);
    }

    public void ShowHelpTip(string text)
    {
        helpTip.text.text = text;
        helpTip.gameObject.SetActive(true);
    }

    public void ShowWriteTip(string title, string hint, string text, Action<string> send, bool isFirstInput)
    {
        writeTip.Show(title, hint, text, send, isFirstInput);
    }

    public void ShowBagLinkInfos(int index, string title, BagLinkInfo info, bool show, int needlvl, string text)
    {
        bagLinkTip.Show(index, title, info, needlvl, text);
        bagLinkTip.gameObject.SetActive(show);
    }

    public void ShowRightBottomTip(List<SisterNoticeData> list)
    {
        rightBottomTip.Show(list);
    }

    public void ShowToolPvpBuyCountTip()
    {
        ToolPvpBuyCountTip.gameObject.SetActive(true);
    }

    public void ShowTeamPanelTip()
    {
        ToolTeamPanelTip.Show(true);
    }

    public void ShowApplyPanelTip()
    {
        ToolApplyPanelTip.SetApplyData();
        ToolApplyPanelTip.gameObject.SetActive(true);
    }

    /// <summary>The ride tip with its countdown text.</summary>
    public void SetTipSprite2(bool show, string text)
    {
        TipSprite2Label.text = text;
        TipSprite2.gameObject.SetActive(show);
    }

    public bool GetTipSprite2State()
    {
        return TipSprite2.gameObject.activeSelf;
    }

    /// <summary>Opens the PK mode choice.</summary>
    public static void ShowPK()
    {
        Instance.pkTip.SetActive(true);
    }
}

/// <summary>
/// The dialog with its text and OK and cancel buttons; a button closes it and runs its action.
/// </summary>
public class ToolDialogTip : MonoBehaviour
{
    public UILabel text;
    public GameObject okBtn;
    public UILabel okLabel;
    public GameObject cancelBtn;
    public UILabel cancelLabel;

    Action _ok;
    Action _cancel;

    void Awake()
    {
        UIEventListener.Get(okBtn).onClick = go => _close(_ok);
        UIEventListener.Get(cancelBtn).onClick = go => _close(_cancel);
    }

    public void Show(string msg, Action ok, Action cancel, bool showCancel, string okText, string cancelText)
    {
        _ok = ok;
        _cancel = cancel;
        text.text = msg;
        okLabel.text = okText;
        cancelLabel.text = cancelText;
        cancelBtn.SetActive(showCancel);
        gameObject.SetActive(true);
    }

    void _close(Action action)
    {
        gameObject.SetActive(false);
        if (action != null)
        {
            action();
        }
    }
}

/// <summary>
/// The list of requests to join the player's team, one applyItem row each.
/// </summary>
public class ToolApplyPanelTip : MonoBehaviour
{
    public applyItem itemTemplate;
    public GameObject itemParent;

    void Awake()
    {
        itemTemplate.gameObject.SetActive(false);
    }

    /// <summary>Shows the join requests that the team data holds.</summary>
    public void SetApplyData()
    {
        foreach (Transform row in itemParent.transform)
        {
            Destroy(row.gameObject);
        }
        foreach (team_join_reqs req in GameDataManager.teamData.join_reqs)
        {
            GameObject row = Instantiate(itemTemplate.gameObject, itemParent.transform);
            row.SetActive(true);
            row.GetComponent<applyItem>().SetData(req);
        }
    }
}

/// <summary>
/// The team search tip.
/// </summary>
public class ToolTeamPanelTip : MonoBehaviour
{
    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
}

/// <summary>
/// The offer to buy arena attempts: the price, the purchases made and left; buying asks for one more.
/// </summary>
public class ToolPvpBuyCountTip : MonoBehaviour
{
    public UILabel costLabel;
    public UILabel countLabel;
    public GameObject buyBtn;

    uint _max;

    void Awake()
    {
        UIEventListener.Get(buyBtn).onClick = go =>
        {
            gameObject.SetActive(false);
            GameDataManager.activityData.SendChargeTimes(1);
        };
    }

    public void SetMsg(uint cost, uint max, int bought)
    {
        _max = max;
        costLabel.text = cost.ToString();
        countLabel.text = bought + "/" + max;
    }

    /// <summary>The server's count of purchases made.</summary>
    public void refreshMaxChallengeTimes(s2c_olarena_ladder data)
    {
        countLabel.text = data.buycnt + "/" + _max;
    }
}

/// <summary>
/// Uses a number of one item at once.
/// </summary>
public class UIToolBatchUseTip : MonoBehaviour
{
    /// <summary>The item last used.</summary>
    public static int useItemId;

    public GuiBagItem item;
    public UILabel countLabel;
    public GameObject useBtn;

    uint _id;
    int _cnt;

    void Awake()
    {
        UIEventListener.Get(useBtn).onClick = go =>
        {
            gameObject.SetActive(false);
            PlayerManager.bagPacks.UseItem(_id, -9999999, _cnt);
            // The next queued batch use, if any, is offered.
            List<SisterNoticeItemData> queue = PlayerManager.bagPacks._dataArr;
            queue.RemoveRange(0, Math.Min(1, queue.Count));
            if (queue.Count > 0)
            {
                PlayerManager.bagPacks.BatchUse();
            }
        };
    }

    public void OnClickBatchUseItems(int cnt, uint id, int tpid)
    {
        _id = id;
        _cnt = cnt;
        item.SetValue(tpid);
        countLabel.text = cnt.ToString();
        gameObject.SetActive(true);
    }
}

/// <summary>
/// An item's tip: its slot and name.
/// </summary>
public class ToolItemTip : MonoBehaviour
{
    public GuiBagItem item;
    public UILabel nameLabel;

    public void Show(BagItem bagItem)
    {
        item.SetValue(bagItem);
        nameLabel.text = SystemManager.database.GetLanguagePark("itemname", bagItem.info.tpid.ToString());
    }
}

/// <summary>
/// What the shop's buy tip is handed: the item, where and how many to buy, and what follows the purchase.
/// </summary>
public class TempShop
{
    public string buyType;
    public uint tpid;
    public uint npcid;
    public uint mktp;
    public object buydata;
    public int gift_cid;
    public uint cnt;
    public bool usegold;
    public Action buyCallback;
}

/// <summary>
/// The buy tip: shows the item and count; buying sends the purchase, and its callback runs once the item arrives.
/// </summary>
public class ToolShopSecondPad : MonoBehaviour
{
    public GuiBagItem item;
    public UILabel nameLabel;
    public UILabel countLabel;
    public GameObject buyBtn;

    TempShop _data;

    void Awake()
    {
        UIEventListener.Get(buyBtn).onClick = go => _buy();
    }

    public void Show(TempShop data)
    {
        _data = data;
        item.SetValue((int)data.tpid);
        nameLabel.text = SystemManager.database.GetLanguagePark("itemname", data.tpid.ToString());
        countLabel.text = data.cnt.ToString();
    }

    void _buy()
    {
        gameObject.SetActive(false);
        if (_data.buyCallback != null)
        {
            PlayerManager.bagPacks.BuyItemSuccBack(_data.tpid, _data.buyCallback);
        }
        PlayerManager.bagPacks.BuyItemNormal(_data.npcid, _data.tpid, _data.cnt, _data.mktp, _data.gift_cid);
    }
}

/// <summary>
/// A text tip with a close button.
/// </summary>
public class ToolHelpTip : MonoBehaviour
{
    public UILabel text;
    public GameObject closeBtn;

    void Awake()
    {
        UIEventListener.Get(closeBtn).onClick = go => gameObject.SetActive(false);
    }
}

/// <summary>
/// The tip to write a text: its title, hint and text; sending hands the text to the caller.
/// </summary>
public class ToolWriteTip : MonoBehaviour
{
    public UILabel title;
    public UILabel hint;
    public UILabel input;
    public GameObject sendBtn;

    Action<string> _send;

    void Awake()
    {
        UIEventListener.Get(sendBtn).onClick = go =>
        {
            gameObject.SetActive(false);
            _send(input.text);
        };
    }

    /// <summary>The given text is put in the input the first time, and on later openings when it is empty.</summary>
    public void Show(string titleText, string hintText, string text, Action<string> send, bool isFirstInput)
    {
        _send = send;
        title.text = titleText;
        hint.text = hintText;
        if (isFirstInput || input.text == string.Empty)
        {
            input.text = text;
        }
        gameObject.SetActive(true);
    }
}

/// <summary>
/// The chain tip: the current and next tier of a strengthen, inlay or soul chain, or why it is locked.
/// </summary>
public class ToolBagLinkInfoTip : MonoBehaviour
{
    public UILabel title;
    public UILabel curLevel;
    public UILabel curAtt;
    public UILabel nextLevel;
    public UILabel nextAtt;
    public UILabel lockText;

    public int index;
    public int needlvl;

    public void Show(int index, string titleText, BagLinkInfo info, int needlvl, string text)
    {
        this.index = index;
        this.needlvl = needlvl;
        title.text = titleText;
        lockText.text = text;
        curLevel.text = info == null ? string.Empty : info.curlevel;
        curAtt.text = info == null ? string.Empty : info.curAtt;
        nextLevel.text = info == null ? string.Empty : info.nextlevel;
        nextAtt.text = info == null ? string.Empty : info.nextAtt;
    }
}

/// <summary>
/// The better-item hint at the bottom right: one hint at a time, with its item and button; the button acts on it.
/// </summary>
public class ToolRightBottomTip : MonoBehaviour
{
    public GuiBagItem item;
    public UILabel desc;
    public UILabel btnLabel;
    public GameObject btn;

    readonly List<SisterNoticeData> _list = new List<SisterNoticeData>();

    void Awake()
    {
        UIEventListener.Get(btn).onClick = go => _act();
    }

    public void Show(List<SisterNoticeData> list)
    {
        _list.AddRange(list);
        _showFirst();
    }

    void _showFirst()
    {
        gameObject.SetActive(_list.Count > 0);
        if (_list.Count == 0)
        {
            return;
        }
        SisterNoticeData data = _list[0];
        item.SetValue((int)data.data.data.tpid);
        desc.text = SystemManager.database.GetLanguagePark("beginner_guide_sister", data.desc);
        btnLabel.text = SystemManager.database.GetLanguagePark("beginner_guide_sister", data.label);
    }

    void _act()
    {
        SisterNoticeData data = _list[0];
        _list.RemoveAt(0);
        if (data.type == "batchuse")
        {
            PlayerManager.bagPacks.SetBatchData(data.data, (int)data.data.data.cnt);
        }
        else
        {
            PlayerManager.bagPacks.user_Item(data.data);
        }
        _showFirst();
    }
}
