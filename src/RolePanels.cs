using UnityEngine;

/// <summary>The skills panel; its red dot shows while a skill can be learned or raised.</summary>
public class SkillPanel : PadBase
{
    public GameObject redPoint;

    public override bool CheckRedPoint()
    {
        return redPoint.activeSelf;
    }
}

/// <summary>The fashion panel; its red dot shows while a new piece can be worn.</summary>
public class PadCloak : PadBase
{
    public GameObject redPoint;

    public override bool CheckRedPoint()
    {
        return redPoint.activeSelf;
    }
}

/// <summary>The beast tamer panel; its red dot shows while a beast can be raised.</summary>
public class padXunshou : PadBase
{
    public GameObject redPoint;

    public override bool CheckRedPoint()
    {
        return redPoint.activeSelf;
    }
}

public class padSheild : PadBase
{
}

public class TranferPad : PadBase
{
}

public class pad_GetStronger : PadBase
{
}

/// <summary>
/// The ready check before a team enters a dungeon.
/// </summary>
public class TeamConfirm : PadBase
{
    public GameObject okBtn;

    protected override void Awake()
    {
        UIEventListener.Get(okBtn).onClick = go => GUIManager.Teampanel.SetAskTeamCondition();
    }
}

/// <summary>
/// The time-limited pet and cloak: a run-out one is announced at the bottom of the HUD and shown on request.
/// </summary>
public class ExperiencePanel : PadBase
{
    const uint PET_TPID = 44655;

    public GuiBagItem item;

    TmPrompt _pet;
    TmPrompt _cloak;

    public void notifytimeReminder(TmPrompt prompt)
    {
        if (prompt.item.tpid == PET_TPID)
        {
            _pet = prompt;
            GUIManager.MainGUIPanel.ShowBottomTip(2, true);
        }
        else
        {
            _cloak = prompt;
            GUIManager.MainGUIPanel.ShowBottomTip(5, true);
        }
    }

    public void notifyPetTimeOutCallback()
    {
        _show(_pet);
    }

    public void notifyCloakTimeOutCallback()
    {
        _show(_cloak);
    }

    void _show(TmPrompt prompt)
    {
        if (prompt != null)
        {
            item.SetValue((int)prompt.item.tpid);
            ShowPad(true);
        }
    }
}

/// <summary>
/// The end of a dungeon: the experience it gave.
/// </summary>
public class CopyEndPanel : PadBase
{
    public uint expLevelExp;

    public void clearLeveExp()
    {
        expLevelExp = 0;
    }
}

/// <summary>
/// The tutorial: runs a guide by its id.
/// </summary>
public class TutorialPad : PadBase
{
    public int curGuideId;

    public void DoGuildById(int id)
    {
        curGuideId = id;
        ShowPad(true);
    }
}
