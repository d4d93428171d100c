using Cross;
using UnityEngine;

/// <summary>
/// Enters dungeons and activity levels: asks the server to create the level.
/// </summary>
public class ScriptEnter : PadBase
{
    /// <summary>Enters an activity level through its npc, at the normal difficulty.</summary>
    public void EnterScript(uint ltpid, uint npcid)
    {
        GameDataManager.levelData.enter_script(ltpid, npcid, 1, false);
    }

    /// <summary>Enters a dungeon at a difficulty; buy enters on a bought entry.</summary>
    public void ToEnterScript(uint ltpid, int npcid, int diff, bool buy)
    {
        GameDataManager.levelData.enter_script(ltpid, (uint)npcid, diff, buy);
    }
}

/// <summary>
/// The NPC's function panel: the NPC, the mission it offers, and entry to the first dungeon it opens.
/// </summary>
public class NpcPanel : PadBase
{
    public UILabel npcName;
    public UILabel misName;
    public GameObject enterBtn;

    public uint npcid;
    public uint misid;
    Variant _npc;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(enterBtn).onClick = go =>
        {
            ShowPad(false);
            GUIManager.ScriptEnter.EnterScript(_npc["lentry"][0]._uint, npcid);
        };
    }

    public void OpenNPCFun(uint npcid)
    {
        this.npcid = npcid;
        misid = 0;
        _npc = LoadConfigManager.svrNpcConfig.get_npc_data(npcid);
        npcName.text = SystemManager.database.GetLanguagePark("npcName", npcid.ToString());
        misName.gameObject.SetActive(false);
        enterBtn.SetActive(_npc != null && _npc["lentry"] != null && _npc["lentry"].Count > 0);
        ShowPad(true);
    }

    public void OpenNpcFunOrMis(uint npcid, uint misid)
    {
        OpenNPCFun(npcid);
        this.misid = misid;
        misName.text = LoadConfigManager.svrMissionConfig.getMisName(misid);
        misName.gameObject.SetActive(true);
    }
}
