using System;
using UnityEngine;

public enum PopTipMsgType
{
    SYSMSG_TYPE_MIDMSG,
    SYSMSG_TYPE_MSGBOX,
    SYSMSG_TYPE_RB1,
    SYSMSG_TYPE_CENTER3,
}

/// <summary>
/// The tips over every panel: the short pop-up message and the OK/cancel dialog.
/// </summary>
public class UIToolTipManager : MonoBehaviour
{
    public static UIToolTipManager Instance;

    public UILabel popTipLabel;
    public ToolDialogTip dialogTip;
    public ToolApplyPanelTip ToolApplyPanelTip;

    void Awake()
    {
        Instance = this;
        popTipLabel.gameObject.SetActive(false);
        dialogTip.gameObject.SetActive(false);
    }

    public void ShowPopTipMessage(string msg, PopTipMsgType type, int delay = 0, bool isRich = false)
    {
        popTipLabel.text = msg;
        popTipLabel.gameObject.SetActive(true);
    }

    public void ShowDialogTip(string msg, Action ok, Action cancel, bool showCancel = true, string okText = "確 定", string cancelText = "取 消")
    {
        dialogTip.Show(msg, ok, cancel, showCancel, okText, cancelText);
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
