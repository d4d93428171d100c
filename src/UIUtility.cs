using System;
using System.Collections.Generic;
using System.Linq;
using Cross;
using NetSocket.Request;

/// <summary>
/// Shared UI helpers: texts, times, rewards and equipment scores.
/// </summary>
public static class UIUtility
{
    /// <summary>Set when the player starts the auto game.</summary>
    public static bool beginAutoGame;

    /// <summary>A language text in the UI's rich text.</summary>
    public static string GetHtmlText(string table, string key)
    {
        return LoadConfigManager.clientGeneralConfig.TransToSuperText(SystemManager.database.GetLanguagePark(table, key));
    }

    /// <summary>A language text with its written line breaks made real.</summary>
    public static string transformTxt(string table, string key)
    {
        return SystemManager.database.GetLanguagePark(table, key).Replace("\\n", "\n");
    }

    /// <summary>Each character of the text in the format (e.g. "[h{0}]" for art digits).</summary>
    public static string transToArtword(string text, string format)
    {
        return string.Concat(text.Select(c => string.Format(format, c)));
    }

    /// <summary>Seconds as "hh:mm:ss", or "mm:ss" without the hours (or, unless showZeroHour, when they are 0).</summary>
    public static string get_time(uint seconds, bool showHour = false, bool showZeroHour = true)
    {
        return TimerManager.get_time_hms(seconds, showHour && (showZeroHour || seconds >= 3600));
    }

    public static string strGetFormatTime(DateTime dt)
    {
        return dt.ToString("yyyy-MM-dd HH:mm");
    }

    /// <summary>The length of a text where each non-ASCII character counts two.</summary>
    public static int mbcs_length(string text)
    {
        return text.Sum(c => c > 0x7f ? 2 : 1);
    }

    /// <summary>The colour tag of an item quality; with close, the tag that ends it follows.</summary>
    public static string GetItemColorbyQual(int qual, bool close)
    {
        string[] colors = LoadConfigManager.clientGeneralConfig.GetCommonConf("qual_color")._str.split(",");
        string color = qual >= 0 && qual < colors.Length ? colors[qual] : colors[0];
        return close ? color + "[-]" : color;
    }

    /// <summary>
    /// The items of an award map: itm rows {id or tpid, cnt} as {tpid, cnt}, and every other number as
    /// {tp (its key, e.g. exp, gld), cnt}.
    /// </summary>
    public static Variant GetAwardItems(Variant award)
    {
        Variant items = new Variant();
        if (award == null)
        {
            return items;
        }
        foreach (KeyValuePair<string, Variant> kv in award._udct)
        {
            if (kv.Key == "itm")
            {
                foreach (Variant itm in kv.Value._arr)
                {
                    Variant tpid = itm.ContainsKey("tpid") ? itm["tpid"] : itm["id"];
                    items.pushBack(APP.createGroup("tpid", tpid._uint, "cnt", itm.ContainsKey("cnt") ? itm["cnt"]._int : 1));
                }
            }
            else if (kv.Value != null && kv.Value.isInteger)
            {
                items.pushBack(APP.createGroup("tp", kv.Key, "cnt", kv.Value._int));
            }
        }
        return items;
    }

    /// <summary>Whether one of the time checks is closed to the player's level (lvl above it).</summary>
    public static bool IsLvlClosed(List<Variant> tmchk)
    {
        return tmchk.Any(t => t != null && t.ContainsKey("lvl") && t["lvl"]._uint > PlayerManager.characterInfo.level);
    }

    /// <summary>Whether an NPC serves the player's camp (an NPC without a camp serves all).</summary>
    public static bool IsNpcSameCamp(uint npcid)
    {
        Variant npc = LoadConfigManager.svrNpcConfig.get_npc_data(npcid);
        return npc == null || npc["camp"] == null || npc["camp"]._uint == PlayerManager.characterInfo.camp;
    }

    /// <summary>Takes the player to a place beside an NPC on the map data["map"].</summary>
    public static void TrantoNPC(uint npcid, uint x, uint y, bool ask, Variant data)
    {
        AImgr.goto_map(data["map"]._uint, x, y, ask, data);
    }

    /// <summary>
    /// Walks the player to an NPC of this map for a mission; one of another map is reached as TrantoNPC does, and on
    /// arrival the quest runner's call (automis) goes on with the mission. False when the NPC is not on this map.
    /// </summary>
    public static bool GotoNpc(uint npcid, uint misid, bool automis = false)
    {
        NPCController npc = NpcManager.Instance.GetNpc(npcid);
        Map_npcInfo info = MapManager.Instance.get_NPC((int)npcid);
        if (npc != null)
        {
            PlayController.Instance.components.aiMgr.goto_npc(npc, misid);
        }
        else if (info != null)
        {
            Variant data = APP.createGroup("map", info.mapid, "npc", npcid, "misid", misid);
            if (automis)
            {
                data["automis"] = 1;
            }
            TrantoNPC(npcid, (uint)info.x, (uint)info.y, true, data);
        }
        return npc != null;
    }

    /// <summary>The items worn in the equipment's slot.</summary>
    public static List<EquipInfo> GetCurrentEquip(Variant conf, RoleInfo info)
    {
        if (info.eqp == null)
        {
            return new List<EquipInfo>();
        }
        return info.eqp.Where(e =>
        {
            Variant worn = LoadConfigManager.svrItemConfig.get_item_conf(e.tpid);
            return worn != null && (int)worn["conf"]["pos"] == (int)conf["pos"];
        }).ToList();
    }

    /// <summary>The score of an equipment: its config's score plus its forge level's share.</summary>
    public static int GetCombpt(EquipInfo equip, Variant conf)
    {
        if (conf == null)
        {
            Variant item = LoadConfigManager.svrItemConfig.get_item_conf(equip.tpid);
            conf = item == null ? new Variant() : item["conf"];
        }
        return (int)conf["combpt"] + (int)equip.flvl * (int)conf["flvl_combpt"];
    }

    /// <summary>The combat power of attributes: each value times its weight (common conf att_combpt "name:weight,...").</summary>
    public static int GetAttToCombpt(Dictionary<string, int> atts)
    {
        double total = 0;
        foreach (string pair in LoadConfigManager.clientGeneralConfig.GetCommonConf("att_combpt")._str.split(","))
        {
            string[] nw = pair.split(":");
            int value;
            if (atts.TryGetValue(nw[0], out value))
            {
                total += value * double.Parse(nw[1], System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        return (int)total;
    }

    /// <summary>The name of a rank of honour in a camp.</summary>
    public static string GetWuXunNameByLvl(int noblv, uint camp)
    {
        return SystemManager.database.GetLanguagePark("wuxun_name", camp + "_" + noblv);
    }

    /// <summary>The market item with a feature (e.g. "cclanl"), as get_item_conf gives it; or null.</summary>
    public static Variant GetMarketSellItemByProp(string feature)
    {
        return LoadConfigManager.svrItemConfig.get_item_by_feature(feature);
    }
}

/// <summary>
/// Client constants; the error codes are keys of the clientError language table.
/// </summary>
/// <summary>
/// Fixed texts of the game.
/// </summary>
public static class ConstStrings
{
    public const string FORGING_SUCCESS_1 = "强化成功";
}

public static class Const
{
    public const int MAX_BOARD_CHARS = 120;
    public const int MESG_TOO_LONG = 1001;
    public const int NO_FIRE_CLAN_LEADER = 1002;
    public const int NO_USE_ITEM = 1003;
}
