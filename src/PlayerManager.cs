using System.Collections.Generic;
using Cross;
using NetSocket.Request;
using UnityEngine;

/// <summary>
/// The player: the character's own data, bag, quests and scene helpers.
/// </summary>
public class PlayerManager
{
    public static RoleInfo characterInfo;
    public static PlayerManager Instance;
    public static BagPacks bagPacks;
    public static AttChecks chks = new AttChecks();

    public MissionManager mission = new MissionManager();
    /// <summary>The characters that get a head label, by instance id.</summary>
    public Dictionary<uint, BaseController> Recipients = new Dictionary<uint, BaseController>();
    /// <summary>The forge-set effect worn on the player's weapon; empty when none.</summary>
    public string forgeEffName = string.Empty;
    public uint forgeEffLvl;
    /// <summary>The selection marker under the selected character, and its kind (1 another player).</summary>
    public GameObject selectRoot;
    public int selectRootTp;

    /// <summary>The camera that renders the scene.</summary>
    public Camera cameraCurrent
    {
        get { return Camera.main; }
    }

    public string getPlayerName()
    {
        return characterInfo.name;
    }

    /// <summary>Puts on the forge-set effect of the lowest forge level of the worn set.</summary>
    public void SetForgeEffName(PlayController pc, int flvl, int camp, uint nobshow)
    {
        if (pc == null)
        {
            return;
        }
        forgeEffLvl = (uint)flvl;
        forgeEffName = "forge_" + camp + "_" + flvl + (nobshow > 0 ? "_nob" : string.Empty);
    }

    /// <summary>Takes off the forge-set effect put on for that level.</summary>
    public void RemoveForgeParticle(PlayController pc, uint flvl, uint camp)
    {
        if (pc != null && forgeEffLvl == flvl && forgeEffName.StartsWith("forge_" + camp + "_"))
        {
            forgeEffName = string.Empty;
            forgeEffLvl = 0;
        }
    }

    /// <summary>Keeps the player's own values and shows them on the HUD, which opens once the player is known.</summary>
    public void OnSelfInfo(s2c_self_info msg)
    {
        RoleInfo r = characterInfo;
        r.cid = msg.cid; r.name = msg.name; r._clanid = msg.clanid; r.vip = msg.vip; r.yb = msg.yb; r.gold = msg.gold;
        r.noblv = msg.noblv; r.nobpt = msg.nobpt; r.nobshow = msg.nobshow; r.resetlvl = msg.resetlvl;
        r.pet_breeder_lvl = msg.pet_breeder_lvl; r.marryid = msg.marryid; r.clanawd = msg.clanawd;
        r.eqp_flvl_total_lvl = msg.eqp_flvl_total_lvl; r.eqp_stone_total_lvl = msg.eqp_stone_total_lvl; r.eqp_fh_total_lvl = msg.eqp_fh_total_lvl;
        r.level = msg.level; r.camp = msg.camp; r.sex = msg.sex; r.carr = msg.carr; r.carrlvl = msg.carrlvl;
        r.hp = msg.hp; r.max_hp = msg.max_hp; r.mp = msg.mp; r.max_mp = msg.max_mp; r.shield = msg.shield; r.max_shield = msg.max_shield;
        r.agry = msg.agry; r.combpt = msg.combpt; r.exp = msg.exp; r.max_exp_ = msg.max_exp_;
        RemotePlayerManager.Instance.UpdateAlliance();
        if (!GUIManager.MainGUIPanel.IsShow())
        {
            GUIManager.MainGUIPanel.ShowPad(true);
            // The tower's data is asked at login, so the dungeon panel's tower tab has it.
            NetworkManager.ClientHandle.Send(new c2s_get_lvlmis());
            return;
        }
        GUIManager.MainGUIPanel.SetCharacterInfo();
        GUIManager.MainGUIPanel.ShowShieldSlider();
        GUIManager.MainGUIPanel.ShowSign();
        GUIManager.WuxunPanel.refreshPanel();
    }

    /// <summary>Keeps the states on the player and shows them on the HUD.</summary>
    public void OnSelfStates(s2c_self_states msg)
    {
        characterInfo._selfStates = msg.states;
        characterInfo._blessStates = msg.bless;
        GUIManager.MainGUIPanel.refreshStateTileInfo();
    }

    /// <summary>The player's pet comes beside the player, or goes.</summary>
    public void OnPetChange(s2c_pet_change msg)
    {
        PlayController player = PlayController.Instance;
        PetMgr pets = player.components.petMgr;
        if (pets.baobaocontroller != null)
        {
            Object.Destroy(pets.baobaocontroller.gameObject);
            pets.baobaocontroller = null;
        }
        if (msg.petid != 0)
        {
            pets.baobaocontroller = new GameObject("pet " + msg.petid).AddComponent<BaseController>();
            pets.baobaocontroller.transform.SetParent(player.transform);
            pets.baobaocontroller.Spawn(player.CacheTrans.position.x + 1, player.CacheTrans.position.z);
        }
    }

    public void OnMpChange(s2c_mp_change msg)
    {
        characterInfo.mp = msg.mp;
        GUIManager.MainGUIPanel.UpdateMp();
    }

    public void OnExpChange(s2c_exp_change msg)
    {
        characterInfo.exp = msg.exp;
        GUIManager.MainGUIPanel.UpdateExp();
    }

    public void RemoveSelectRoot(int tp)
    {
        if (selectRoot != null && selectRootTp == tp)
        {
            Object.Destroy(selectRoot);
            selectRoot = null;
        }
    }
}

/// <summary>
/// The player character's values as the server sends them.
/// </summary>
public class RoleInfo
{
    public uint cid;
    public string name = string.Empty;
    /// <summary>The guild id; 0 when the player has no guild.</summary>
    public uint _clanid;
    public uint level;
    /// <summary>The transfer (career) level.</summary>
    public int carrlvl;
    public uint resetlvl;
    public int carr;
    public uint sex;
    public uint camp;
    public uint vip;
    public uint worldlvl;
    public uint map_id;
    public int pk_state;
    public uint noblv;
    public uint nobpt;
    public uint nobshow;
    public uint pet_breeder_lvl;
    public uint marryid;
    public int clanawd;
    public int cur_mission_id;
    public int hp;
    public int max_hp;
    public int mp;
    public int max_mp;
    public int shield;
    public int max_shield;
    public int agry;
    public uint exp;
    public uint max_exp_;
    public int combpt;
    public int yb;
    public int gold;
    public uint fhpt;
    public uint eqp_flvl_total_lvl;
    public uint eqp_stone_total_lvl;
    public uint eqp_fh_total_lvl;
    public List<EquipInfo> eqp;
    public List<RoleState> _selfStates = new List<RoleState>();
    public List<RoleState> _blessStates = new List<RoleState>();

    public bool isVip
    {
        get { return vip > 0; }
    }

    public void add_gold(int val)
    {
        gold += val;
    }

    public void mode_fhpt(uint val)
    {
        fhpt = val;
    }

    /// <summary>Takes the worn equipment from the bag's equipment pack.</summary>
    public void UpdateEqp()
    {
        eqp = new List<EquipInfo>();
        foreach (EquipmentItem item in PlayerManager.bagPacks.EquipmentPackIndexs.Values)
        {
            eqp.Add(item.info);
        }
    }

    public List<EquipInfo> GetEquipArr()
    {
        return eqp;
    }

    /// <summary>The values the config checks (attchk) read, by check name.</summary>
    public Variant getChecksData()
    {
        return APP.createGroup("level", level, "carrlvl", carrlvl, "resetlvl", resetlvl, "carr", carr, "sex", sex,
            "camp", camp, "vip", vip, "noblv", noblv, "worldlvl", worldlvl, "pet_breeder_lvl", pet_breeder_lvl);
    }
}

/// <summary>
/// A state (buff) on the player: its id, stack count and end time in seconds.
/// </summary>
public class RoleState
{
    public uint id;
    public uint cnt;
    public long end_tm;
}
