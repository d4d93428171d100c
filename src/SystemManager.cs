using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// The game's system services; the database of texts read from data/.
/// </summary>
public class SystemManager
{
    public static DataBase database;
}

/// <summary>
/// The language table (data/language.xml): the text of a key in a table.
/// </summary>
public class DataBase
{
    readonly Dictionary<string, Dictionary<string, string>> _language = new Dictionary<string, Dictionary<string, string>>();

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
}
