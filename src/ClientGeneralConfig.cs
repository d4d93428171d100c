using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cross;

/// <summary>
/// The client's general config (data/client_general.xml).
/// </summary>
public class ClientGeneralConfig
{
    readonly Variant _conf;

    public ClientGeneralConfig(Variant conf)
    {
        _conf = conf;
    }

    Variant row(string table, string key, object value)
    {
        return LoadConfigManager.Find(_conf[table], key, value.ToString());
    }

    /// <summary>The value of a common setting, or null.</summary>
    public Variant GetCommonConf(string id)
    {
        Variant found = row("common", "id", id);
        return found == null ? null : found["value"];
    }

    /// <summary>The single-player dungeon rows of a type (1 experience, 2 gem).</summary>
    public Variant GetSinglelvlInfos(int tp)
    {
        Variant group = row("singlelvl", "tp", tp);
        return group == null ? null : group["lvl"];
    }

    /// <summary>The levels at which a dungeon is run automatically (maxlvl).</summary>
    public Variant GetAutoToLevel(uint ltpid)
    {
        return row("autotolevel", "ltpid", ltpid);
    }

    /// <summary>The cross-server rank of a point total: the highest row whose minpt it reaches.</summary>
    public Variant GetCrossWarAchieve(uint pt)
    {
        Variant found = null;
        foreach (Variant r in _conf["crosswar"]._arr)
        {
            if (r["minpt"]._uint <= pt)
            {
                found = r;
            }
        }
        return found;
    }

    /// <summary>Rate attributes are kept in thousandths: shows them in hundredths; other values stay.</summary>
    public double ChangeThousandToHundred(string att, int value)
    {
        return att.Contains("rate") ? value / 10.0 : value;
    }

    /// <summary>When the AI takes up missions by itself: minlvl, maxlvl, misid, standTime (milliseconds standing).</summary>
    public Variant GetAutoMis()
    {
        return _conf["automis"] == null ? null : _conf["automis"][0];
    }

    /// <summary>The points the AI walks through in a dungeon difficulty.</summary>
    public Variant get_lvl_node(int ltpid, int diff)
    {
        Variant found = LoadConfigManager.FindAll(_conf["lvlnode"], "ltpid", ltpid.ToString()).FirstOrDefault(r => r["diff"]._int == diff);
        return found == null ? new Variant() : found["node"];
    }

    /// <summary>Whether a portal is bound to missions.</summary>
    public bool IsMisUseCross(int crossId)
    {
        return row("miscross", "cross", crossId) != null;
    }

    /// <summary>Whether a mission may use a portal bound to missions.</summary>
    public bool CanUseCross(uint misid, int crossId)
    {
        return LoadConfigManager.FindAll(_conf["miscross"], "cross", crossId.ToString()).Any(r => r["misid"]._uint == misid);
    }

    /// <summary>The item with a feature (e.g. "trans" teleports), or 0.</summary>
    public uint get_itemId_byFeatures(string feature)
    {
        Variant found = row("feature", "name", feature);
        return found == null ? 0u : found["id"]._uint;
    }

    /// <summary>A map's entry limit: type 0 needs one of the weapons in need, type 1 the VIP level need; or null.</summary>
    public Variant GetMapLimit(uint mapId)
    {
        return row("maplimit", "map_id", mapId);
    }

    /// <summary>A set of random positions (pos rows {mapid, x, y, act}).</summary>
    public Variant getRandPosConfById(int id)
    {
        return row("randpos", "id", id);
    }

    public Variant GetCampWarConf()
    {
        return _conf["campwar"];
    }

    /// <summary>The guild-war places: rows {idx, clanc}.</summary>
    public Variant GetClanWarConf()
    {
        return _conf["clanwar"];
    }

    /// <summary>The item shown for an education equipment on a line.</summary>
    public uint GetEduTpid(uint id, uint line)
    {
        Variant found = LoadConfigManager.FindAll(_conf["edu"], "id", id.ToString()).FirstOrDefault(r => r["line"]._uint == line);
        return found == null ? 0u : found["tpid"]._uint;
    }

    /// <summary>Whether a compose recipe converts cloaks.</summary>
    public bool isCloakRecipe(int recipe)
    {
        return row("cloakrecipe", "id", recipe) != null;
    }

    /// <summary>The reminder of an item to use when it is picked up, or null.</summary>
    public Variant GetRemindItem(uint tpid)
    {
        return row("remind", "tpid", tpid);
    }

    /// <summary>The one-click use entry of an item, or null.</summary>
    public Variant GetClkUseItemConf(Variant id)
    {
        return row("clkuse", "id", id._str);
    }

    /// <summary>The team dungeon groups: rows {id, level[{room, bg}]}.</summary>
    public Variant GetMultilevel()
    {
        return _conf["multilevel"] ?? new Variant();
    }

    /// <summary>The rewards shown for a dungeon difficulty (awd[{tExp}]), or null.</summary>
    public Variant GetScriptItem(int tpid, int lv)
    {
        return LoadConfigManager.FindAll(_conf["scriptitem"], "tpid", tpid.ToString()).FirstOrDefault(r => r["lv"]._int == lv);
    }

    /// <summary>Turns html font colours into the UI's colour tags.</summary>
    public string TransToSuperText(string text)
    {
        text = Regex.Replace(text, "<font color=['\"]?#([0-9a-fA-F]{6})['\"]?>", "[$1]");
        return text.Replace("</font>", "[-]").Replace("<br/>", "\n");
    }

    /// <summary>The scene config of a tower floor, or null.</summary>
    public Variant GetTowerLvlMis(int tpid)
    {
        return row("towerlvlmis", "tpid", tpid);
    }

    /// <summary>The tower chapters in order: {id, awdID_b, awdID_g}.</summary>
    public List<Variant> GetChapterConf()
    {
        return _conf["chapter"] == null ? null : _conf["chapter"]._arr;
    }

    /// <summary>The daily repeat missions of a type (1 role, 2 other).</summary>
    public Variant GetDalyrepTypeRmis(int tp)
    {
        return row("dalyrep", "tp", tp);
    }

    /// <summary>The stars of a daily mission: fixed by its reward row when set there, else as given.</summary>
    public int GetDailyQual(int misid, int randid, int qual)
    {
        Variant found = row("dailyqual", "id", randid);
        return found == null ? qual : found["qual"]._int;
    }

    /// <summary>Whether a reward item is shown in the mission panel.</summary>
    public bool isShowInMisPanel(uint tpid)
    {
        return row("hidemisitm", "tpid", tpid) == null;
    }

    /// <summary>The colour tag of a rank of a camp ("" out of range).</summary>
    public string getNobilityColor(int camp, int idx)
    {
        Variant found = row("nobcolor", "camp", camp);
        string[] colors = found == null ? new string[0] : found["color"]._str.split(",");
        return idx >= 0 && idx < colors.Length ? colors[idx] : string.Empty;
    }

    /// <summary>The item shown for a chain of a panel.</summary>
    public Variant getMdlg_Chainof_show_item(string tp, int idx)
    {
        Variant found = LoadConfigManager.FindAll(_conf["chainshow"], "tp", tp).FirstOrDefault(r => r["idx"]._int == idx);
        return found == null ? null : found["tpid"];
    }
}

/// <summary>
/// The server's dungeon config (data/svr_level.xml).
/// </summary>
public class SvrLevelConfig
{
    readonly Variant _conf;

    public SvrLevelConfig(Variant conf)
    {
        _conf = conf;
    }

    /// <summary>A dungeon's data, with its difficulties (diff_lvl, keyed by lv) and their checks (attchk), or null.</summary>
    public Variant get_level_data(uint tpid)
    {
        return LoadConfigManager.Find(_conf["level"], "tpid", tpid.ToString());
    }

    /// <summary>The team dungeons (those with a room).</summary>
    public List<Variant> GetMultiLevel()
    {
        return _conf["level"]._arr.Where(r => r.ContainsKey("room")).ToList();
    }

    /// <summary>The tower floors.</summary>
    public Variant Getlvlmis()
    {
        return _conf["lvlmis"] ?? new Variant();
    }

    public int get_levelmis_datalen()
    {
        return Getlvlmis().Count;
    }

    /// <summary>The floors of a chapter, or null.</summary>
    public List<Variant> get_levelmis_byChapter(uint chapter)
    {
        List<Variant> floors = LoadConfigManager.FindAll(_conf["lvlmis"], "chapter", chapter.ToString());
        return floors.Count == 0 ? null : floors;
    }

    /// <summary>The number of a floor in its chapter, from 1.</summary>
    public uint GetLevelMisFloor(Variant floor)
    {
        return (uint)(get_levelmis_byChapter(floor["chapter"]._uint).IndexOf(floor) + 1);
    }

    /// <summary>The cross-server arena: {id}.</summary>
    public Variant get_arena()
    {
        return _conf["arena"][0];
    }

    /// <summary>A guild territory: {id, warlvl{tmchk[{dtb, dte}]}}, or null.</summary>
    public Variant get_clan_territory(uint id)
    {
        return LoadConfigManager.Find(_conf["clanter"], "id", id.ToString());
    }
}
