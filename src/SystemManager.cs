using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The game's system services; the database of texts and system tables read from data/.
/// </summary>
public class SystemManager
{
    public static DataBase database;

    static GameObject _loading;

    /// <summary>The loading screen; the game starts with its loading done, so it is hidden.</summary>
    public static Transform Loading
    {
        get
        {
            if (_loading == null)
            {
                _loading = new GameObject("Loading");
                _loading.SetActive(false);
            }
            return _loading.transform;
        }
    }
}

/// <summary>The level at which a button of a panel page opens.</summary>
public class OpenSystemPageData
{
    public int OpenLevel;
}

/// <summary>A system of the main screen and when it opens (level, mission, server days), with its announcement.</summary>
public class OpenSystemData
{
    public string OpenName;
    public int OpenLevel;
    public int OpenTaskID;
    public int ServerDay;
    public int AdLevel;
    public string AdContent;
    public string LockCondition;
    public string Introduce;
}

/// <summary>A line of speech over a character, shown for speakTime seconds.</summary>
public class TalkWordsConfig
{
    public string speakWords;
    public float speakTime;
}

/// <summary>A tip the pet says.</summary>
public class PandaTalkTip
{
    public string str;
}

public class Monster
{
    public int monLvl;
}

public class MapInfoConfig
{
    public string name;
}

/// <summary>
/// The language table (data/language.xml): the text of a key in a table; and the system tables (data/system.xml).
/// </summary>
public class DataBase
{
    readonly Dictionary<string, Dictionary<string, string>> _language = new Dictionary<string, Dictionary<string, string>>();
    readonly XElement _system;

    public OpenSystemData[] OpenSystemDatas;

    public DataBase()
    {
        foreach (XElement table in LoadConfigManager.LoadXml("language.xml").Elements("table"))
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            foreach (XElement text in table.Elements("s"))
            {
                texts[(string)text.Attribute("k")] = text.Value;
            }
            _language[(string)table.Attribute("name")] = texts;
        }
        _system = LoadConfigManager.LoadXml("system.xml");
        OpenSystemDatas = _system.Elements("opensystem").Select(e => new OpenSystemData
        {
            OpenName = (string)e.Attribute("name"),
            OpenLevel = (int?)e.Attribute("level") ?? 0,
            OpenTaskID = (int?)e.Attribute("task") ?? 0,
            ServerDay = (int?)e.Attribute("day") ?? 0,
            AdLevel = (int?)e.Attribute("adlevel") ?? 0,
            AdContent = (string)e.Attribute("ad") ?? string.Empty,
            LockCondition = (string)e.Attribute("lock") ?? string.Empty,
            Introduce = (string)e.Attribute("intro") ?? string.Empty
        }).ToArray();
    }

    /// <summary>The text of the key in the table; empty when either is missing.</summary>
    public string GetLanguagePark(string table, string key)
    {
        Dictionary<string, string> texts;
        string text;
        if (_language.TryGetValue(table, out texts) && key != null && texts.TryGetValue(key, out text))
        {
            return text;
        }
        return string.Empty;
    }

    /// <summary>The text of a server error code.</summary>
    public string GetSystemErrorMsg(int res)
    {
        return GetLanguagePark("ServerErrorCode", res.ToString());
    }

    XElement row(string name, string key, object value)
    {
        return _system.Elements(name).FirstOrDefault(e => (string)e.Attribute(key) == value.ToString());
    }

    /// <summary>When a button of a panel page opens, or null.</summary>
    public OpenSystemPageData getOpenSystemPageDataById(int page, int id)
    {
        XElement e = _system.Elements("openpage").FirstOrDefault(p => (int)p.Attribute("page") == page && (int)p.Attribute("id") == id);
        return e == null ? null : new OpenSystemPageData { OpenLevel = (int)e.Attribute("level") };
    }

    /// <summary>The days since the server opened (0 on its first day; 0 while the opening time is unknown).</summary>
    public int GetServerDays()
    {
        long open = GameDataManager.activityData == null ? -1 : GameDataManager.activityData.firstracttmt;
        return open <= 0 ? 0 : (int)((NetSocket.Connection.cur_server_tm / 1000 - open) / 86400);
    }

    /// <summary>The text with each shielded word replaced by stars.</summary>
    public string ShieldString(string text)
    {
        foreach (XElement w in _system.Elements("shield"))
        {
            string word = (string)w.Attribute("w");
            text = text.Replace(word, new string('*', word.Length));
        }
        return text;
    }

    /// <summary>The tips the pet says at a level, or null.</summary>
    public List<PandaTalkTip> PandaTalkTips(int level)
    {
        List<PandaTalkTip> tips = _system.Elements("pandatip")
            .Where(e => (int)e.Attribute("min") <= level && level <= (int)e.Attribute("max"))
            .Select(e => new PandaTalkTip { str = e.Value }).ToList();
        return tips.Count == 0 ? null : tips;
    }

    /// <summary>The speech of a key, or null.</summary>
    public TalkWordsConfig GetTalkWords(string key)
    {
        XElement e = row("talk", "k", key);
        return e == null ? null : new TalkWordsConfig { speakWords = e.Value, speakTime = (float)e.Attribute("tm") };
    }

    /// <summary>A monster's level, or null.</summary>
    public Monster GetMonster(int id)
    {
        XElement e = row("monster", "id", id);
        return e == null ? null : new Monster { monLvl = (int)e.Attribute("lvl") };
    }

    /// <summary>A map's name, or null.</summary>
    public MapInfoConfig GetMapInfo(int id)
    {
        XElement e = row("map", "id", id);
        return e == null ? null : new MapInfoConfig { name = (string)e.Attribute("name") };
    }

    /// <summary>The colour tag of names of a kind (0 friendly monster, 1 ... 6 by alliance).</summary>
    public string GetNameColor(int kind)
    {
        XElement e = row("namecolor", "id", kind);
        return e == null ? string.Empty : (string)e.Attribute("color");
    }
}
