using UnityEngine;

/// <summary>
/// The friends panel; its red dot follows unread mail.
/// </summary>
public class FriendPanel : PadBase
{
    public GameObject mailRed;

    public void SetMailRed(bool isRed)
    {
        mailRed.SetActive(isRed);
    }

    public bool IsNeedShowRed()
    {
        return mailRed.activeSelf;
    }
}

/// <summary>
/// The chat room.
/// </summary>
public class chattingroomPanel : PadBase
{
}

/// <summary>
/// The mail box, with its unread dot.
/// </summary>
public class MailPanel : PadBase
{
    public GameObject mailRed;

    public void SetMailRed(bool isRed)
    {
        mailRed.SetActive(isRed);
    }
}

/// <summary>
/// The system panel: the unread-mail dot and the bag's fill.
/// </summary>
public class SystemPanel : PadBase
{
    public GameObject mailRed;
    public UILabel itemNum;

    public void SetMailRed(bool isRed)
    {
        mailRed.SetActive(isRed);
    }

    public void UpdateItemNum()
    {
        itemNum.text = PlayerManager.bagPacks.BagItemPackIndexs.Count + "/" + PlayerManager.bagPacks.bagOpenCount;
    }
}

/// <summary>
/// The marriage panel, with the divorce page.
/// </summary>
public class MarryPanel : TabPad
{
    public DivorcePage _toDivorce;
}

/// <summary>
/// The choice of how to divorce.
/// </summary>
public class DivorcePage : MonoBehaviour
{
    public void OpenDivorceSelect()
    {
        GUIManager.MarryPanel.ShowPad(true);
        gameObject.SetActive(true);
    }
}

/// <summary>
/// Renaming: index 0 the player, 1 the guild.
/// </summary>
public class ChangeNamePanel : TabPad
{
}

/// <summary>
/// The rankings, opened on a list by its tab's name.
/// </summary>
public class PadRank : TabPad
{
    public void SetCurToggle(string name)
    {
        SelectTab(System.Array.FindIndex(tabs, t => t.name == name));
    }
}
