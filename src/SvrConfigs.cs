using System.Collections.Generic;
using System.Linq;
using Cross;

/// <summary>
/// The server's general config (data/svr_general.xml): activities, arena, ranks, maps, rooms and resets.
/// </summary>
public class SvrGeneralConfig
{
    readonly Variant _conf;

    public SvrGeneralConfig(Variant conf)
    {
        _conf = conf;
    }

    /// <summary>The activities of a type (e.g. "awdact", "rankact", "ybract").</summary>
    public Variant GetActConfByType(string type)
    {
        Variant group = LoadConfigManager.Find(_conf["act"], "tp", type);
        return group == null ? new Variant() : group["act"];
    }

    /// <summary>An activity of a type, or null.</summary>
    public Variant GetActConfByTypeId(string type, int id)
    {
        return LoadConfigManager.Find(GetActConfByType(type), "id", id.ToString());
    }

    /// <summary>The arena rank reward rows {rnk_b, rnk_e, itm[{id, cnt}]}.</summary>
    public Variant GetCurRank_awd()
    {
        return _conf["rank_awd"] ?? new Variant();
    }

    /// <summary>The reward row of a 0-based arena rank, or null.</summary>
    public Variant GetCurRank_awd(uint rank)
    {
        return GetCurRank_awd()._arr.FirstOrDefault(r => r["rnk_b"]._uint <= rank + 1 && rank + 1 <= r["rnk_e"]._uint);
    }

    /// <summary>The goods of the guild shop: {item_id, clang, daycanbuy, clanlvl}.</summary>
    public List<Variant> GetClanShop()
    {
        return _conf["clan_shop"] == null ? new List<Variant>() : _conf["clan_shop"]._arr;
    }

    /// <summary>The guild skills: {id, lvl[{lv, clang, clan_lvl, att[{name: value}]}]}, a level a row from 1.</summary>
    public List<Variant> GetClanSkills()
    {
        return _conf["clan_skill"] == null ? new List<Variant>() : _conf["clan_skill"]._arr;
    }

    /// <summary>A general setting by name, or null.</summary>
    public Variant get_game_general_object(string name)
    {
        Variant found = LoadConfigManager.Find(_conf["general"], "name", name);
        return found == null ? null : found["value"];
    }

    /// <summary>The ranks of honour, keyed by their level from 1.</summary>
    public Variant GetNobilityData()
    {
        return _conf["nobility"]["lvl"];
    }

    /// <summary>The rank skills of a class in order.</summary>
    public Variant GetNobilitySkillListByCarr(uint carr)
    {
        Variant list = new Variant();
        foreach (Variant skill in LoadConfigManager.FindAll(_conf["nobskill"], "carr", carr.ToString()))
        {
            list.pushBack(skill);
        }
        return list;
    }

    /// <summary>The skills of a class shown on one page: the page of count skills holding the rank.</summary>
    public Variant GetNobilitySkillListByPanel(long noblv, uint carr, uint count)
    {
        List<Variant> all = GetNobilitySkillListByCarr(carr)._arr;
        Variant page = new Variant();
        foreach (Variant skill in all.Skip((int)((noblv - 1) / count * count)).Take((int)count))
        {
            page.pushBack(skill);
        }
        return page;
    }

    /// <summary>The level at which off-line experience opens.</summary>
    public int GetOffLineOpenLevel()
    {
        return get_game_general_object("offline_open_lvl")._int;
    }

    /// <summary>A map's entry conditions (lvl, camp, resetlvl ...); empty when it has none.</summary>
    public Variant get_entermaplvl(uint mapId)
    {
        Variant found = LoadConfigManager.Find(_conf["entermap"], "map_id", mapId.ToString());
        if (found == null)
        {
            found = new Variant();
            found.setToDct();
        }
        return found;
    }

    /// <summary>The team dungeon rooms keyed by room: {cnt, bpt}.</summary>
    public Variant GetRoomInfo()
    {
        return _conf["rooms"]["room"];
    }

    /// <summary>The shared entry counts of a dungeon group: {buycnt, vipbuycnt, dailyrep}, or null.</summary>
    public Variant GetLevelShare(uint groupTp)
    {
        return LoadConfigManager.Find(_conf["lvlshare"], "tp", groupTp.ToString());
    }

    /// <summary>How many tower resets can be bought a day.</summary>
    public int Get_buyLvlmis_reset_maxcnt()
    {
        return _conf["lvlmis_reset"] == null ? 0 : _conf["lvlmis_reset"].Count;
    }

    /// <summary>The cost of the next tower reset when n are already bought (tiers count from 1): {cost_yb}, or null.</summary>
    public Variant Get_buyLvlmis_reset_cnt(int n)
    {
        return LoadConfigManager.Find(_conf["lvlmis_reset"], "cnt", (n + 1).ToString());
    }
}

/// <summary>
/// The server's item config (data/svr_item.xml).
/// </summary>
public class SvrItemsConfig
{
    readonly Variant _conf;

    public SvrItemsConfig(Variant conf)
    {
        _conf = conf;
    }

    /// <summary>An item: {tp, conf{id, qual, pos, ...}}, or null.</summary>
    public Variant get_item_conf(uint tpid)
    {
        Variant item = LoadConfigManager.Find(_conf["item"], "id", tpid.ToString());
        return item == null ? null : APP.createGroup("tp", item["tp"], "conf", item);
    }

    /// <summary>The item with a feature, as get_item_conf gives it; or null.</summary>
    public Variant get_item_by_feature(string feature)
    {
        Variant item = LoadConfigManager.Find(_conf["item"], "feature", feature);
        return item == null ? null : get_item_conf(item["id"]._uint);
    }

    /// <summary>The items that fly the player to a place.</summary>
    public List<Variant> get_fly_item_tpid()
    {
        return _conf["item"]._arr.Where(i => (bool)i["fly"]).Select(i => i["id"]).ToList();
    }

    /// <summary>The enhancement attributes of an equipment's group: [{att[{name, base, add}]}].</summary>
    public List<Variant> get_add_attArray(Variant conf)
    {
        return LoadConfigManager.FindAll(_conf["add_att"], "grp", conf["add_att_grp"]._str);
    }

    /// <summary>The level of an enhancement group.</summary>
    public int get_add_att_lvl_by_id(int grp)
    {
        Variant found = LoadConfigManager.Find(_conf["add_att"], "grp", grp.ToString());
        return found == null ? 0 : found["lvl"]._int;
    }

    /// <summary>The soul attributes of an equipment slot at a soul level: [{name, value}].</summary>
    public List<Variant> GetfhSoulAttInfo(int pos, int fh)
    {
        Variant found = LoadConfigManager.FindAll(_conf["fh_att"], "pos", pos.ToString()).FirstOrDefault(r => r["fh"]._int == fh);
        return found == null ? new List<Variant>() : found["att"]._arr;
    }

    public Variant get_eqp_flvl_total_lvl_conf(int total)
    {
        return reached(_conf["flvl_total"], total);
    }

    public Variant get_next_eqp_flvl_total_lvl_conf(int id)
    {
        return LoadConfigManager.Find(_conf["flvl_total"], "id", id.ToString());
    }

    public Variant get_eqp_stone_total_lvl_conf(int total)
    {
        return reached(_conf["stone_total"], total);
    }

    public Variant get_next_eqp_stone_total_lvl_conf(int id)
    {
        return LoadConfigManager.Find(_conf["stone_total"], "id", id.ToString());
    }

    public Variant get_eqp_fh_total_lvl_conf(int total)
    {
        return reached(_conf["fh_total"], total);
    }

    public Variant get_next_eqp_fh_total_lvl_conf(int id)
    {
        return LoadConfigManager.Find(_conf["fh_total"], "id", id.ToString());
    }

    /// <summary>The highest tier whose min the total reaches, or null.</summary>
    static Variant reached(Variant tiers, int total)
    {
        return tiers == null ? null : tiers._arr.LastOrDefault(t => t["min"]._int <= total);
    }
}

/// <summary>
/// The server's mission config (data/svr_mission.xml). A mission may hold camp-specific parts keyed by camp.
/// </summary>
public class SvrMissionConfig
{
    readonly Variant _conf;

    public SvrMissionConfig(Variant conf)
    {
        _conf = conf;
    }

    /// <summary>A mission as a camp sees it: its camp part merged over the shared one; or null.</summary>
    public Variant get_mission_conf(uint misid, uint camp)
    {
        Variant mis = LoadConfigManager.Find(_conf["mis"], "id", misid.ToString());
        if (mis == null || mis["camp"] == null || mis["camp"][camp] == null)
        {
            return mis;
        }
        Variant conf = mis.clone().mergeFrom(mis["camp"][camp]);
        conf["id"] = mis["id"];
        return conf;
    }

    /// <summary>The missions of a line, keyed by id.</summary>
    public Variant get_mis_by_line(int line)
    {
        Variant missions = new Variant();
        missions.setToDct();
        foreach (Variant mis in LoadConfigManager.FindAll(_conf["mis"], "misline", line.ToString()))
        {
            missions[mis["id"]._str] = mis;
        }
        return missions;
    }

    /// <summary>A daily mission's reward row, or null.</summary>
    public Variant get_mis_appawd(uint id)
    {
        return LoadConfigManager.Find(_conf["appawd"], "id", id.ToString());
    }

    public string getMisName(uint misid)
    {
        return SystemManager.database.GetLanguagePark("misName", misid.ToString());
    }
}

/// <summary>The place of an NPC on its map.</summary>
public class NpcsInfo
{
    public int npc_x;
    public int npc_y;
}

/// <summary>
/// The server's map config (data/svr_map.xml): the maps and the NPCs on them.
/// </summary>
public class SvrMapConfig
{
    readonly Variant _conf;

    public SvrMapConfig(Variant conf)
    {
        _conf = conf;
    }

    Variant map_of(uint npcid)
    {
        return _conf["map"]._arr.FirstOrDefault(m => LoadConfigManager.Find(m["npc"], "id", npcid.ToString()) != null);
    }

    public NpcsInfo get_npc_info(uint npcid)
    {
        Variant map = map_of(npcid);
        if (map == null)
        {
            return null;
        }
        Variant npc = LoadConfigManager.Find(map["npc"], "id", npcid.ToString());
        return new NpcsInfo { npc_x = npc["x"]._int, npc_y = npc["y"]._int };
    }

    /// <summary>The map an NPC stands on, or 0.</summary>
    public uint get_npc_map_id(uint npcid)
    {
        Variant map = map_of(npcid);
        return map == null ? 0u : map["id"]._uint;
    }
}

/// <summary>
/// The activity calendar (data/client_activity_view.xml).
/// </summary>
public class ClientActivityViewConf
{
    readonly Variant _conf;

    public ClientActivityViewConf(Variant conf)
    {
        _conf = conf;
    }

    /// <summary>The activities of a day of the week (0 Sunday): those listing the day in days, a new list.</summary>
    public List<Variant> get_day_data(int dayOfWeek)
    {
        return _conf["act"]._arr.Where(a => a.ContainsKey("days") && a["days"]._str.split(",").Contains(dayOfWeek.ToString())).ToList();
    }

    /// <summary>The activities opened by the world level: those whose worldlvl it reaches.</summary>
    public List<Variant> get_worldlvl_data(int worldlvl)
    {
        return _conf["act"]._arr.Where(a => a.ContainsKey("worldlvl") && a["worldlvl"]._int <= worldlvl).ToList();
    }

    /// <summary>Whether the first activity goes before the second (a lower pos first).</summary>
    public bool compare_pos(Variant a, Variant b)
    {
        return (int)a["pos"] < (int)b["pos"];
    }
}

/// <summary>
/// The server's NPC config (data/svr_npc.xml).
/// </summary>
public class SvrNpcConfig
{
    readonly Variant _conf;

    public SvrNpcConfig(Variant conf)
    {
        _conf = conf;
    }

    /// <summary>An NPC: {id, camp, lentry[] (the dungeons it opens)}, or null.</summary>
    public Variant get_npc_data(uint id)
    {
        Variant npc = LoadConfigManager.Find(_conf["npc"], "id", id.ToString());
        if (npc != null && npc.ContainsKey("lentry") && !npc["lentry"].isArr)
        {
            Variant lentry = new Variant();
            foreach (string ltpid in npc["lentry"]._str.split(","))
            {
                lentry.pushBack(ltpid);
            }
            npc["lentry"] = lentry;
        }
        return npc;
    }
}

/// <summary>
/// The server's monster config (data/svr_monster.xml).
/// </summary>
public class SvrMonsterConfig
{
    readonly Variant _conf;

    public SvrMonsterConfig(Variant conf)
    {
        _conf = conf;
    }

    /// <summary>A monster: {id, mid (its model), lvl}, or null.</summary>
    public Variant get_monster_data(uint id)
    {
        return LoadConfigManager.Find(_conf["monster"], "id", id.ToString());
    }
}
