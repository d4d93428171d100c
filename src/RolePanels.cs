using UnityEngine;

public class SkillPanel : PadBase
{
}

public class PadCloak : PadBase
{
}

public class padXunshou : PadBase
{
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
