using Cross;
using UnityEngine;

/// <summary>
/// The cross-server hall: the arena's matching view and the boss cards.
/// </summary>
public class CrossServiceHall : PadBase
{
    /// <summary>The hall's own content, hidden while the matching view shows.</summary>
    public GameObject Parent;
    public MatchScriptCtrl matchCtrl;
    public CrossBossCtrl[] crossBoss;

    /// <summary>The arena config being matched for.</summary>
    public Variant _curArenaConf;
    /// <summary>The matching state: 0 while checked in.</summary>
    public int _metchState = -1;

    public void Close()
    {
        ShowPad(false);
    }
}

/// <summary>
/// The guild panel and its pages.
/// </summary>
public class ClanPanel : PadBase
{
    public ClanTaskPage _clanTask;
}

/// <summary>
/// The guild task page: shows the task picked in its list.
/// </summary>
public class ClanTaskPage : MonoBehaviour
{
    public UILabel taskDesc;

    public Variant curTask;

    public void OnClick(Variant task)
    {
        curTask = task;
        taskDesc.text = (string)task["misinfo"]["str"];
    }
}

/// <summary>
/// The title bar over the panels.
/// </summary>
public class TitleShow : MonoBehaviour
{
    public void ShowTitle(bool show)
    {
        gameObject.SetActive(show);
    }
}
