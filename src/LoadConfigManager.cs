using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Cross;

/// <summary>
/// The game's configuration tables, read from data/ beside the program.
/// </summary>
public class LoadConfigManager
{
    public static ClientGeneralConfig clientGeneralConfig;
    public static SvrLevelConfig svrLevelConfig;

    public static void Load()
    {
        clientGeneralConfig = new ClientGeneralConfig(ToVariant(LoadXml("client_general.xml")));
        svrLevelConfig = new SvrLevelConfig(ToVariant(LoadXml("svr_level.xml")));
    }

    public static XElement LoadXml(string file)
    {
        return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "data", file)).Root;
    }

    /// <summary>An element as a dictionary: its attributes, and its child elements as arrays by name.</summary>
    public static Variant ToVariant(XElement element)
    {
        Variant v = new Variant();
        v.setToDct();
        foreach (XAttribute a in element.Attributes())
        {
            v[a.Name.LocalName] = a.Value;
        }
        foreach (XElement child in element.Elements())
        {
            if (v[child.Name.LocalName] == null)
            {
                v[child.Name.LocalName] = new Variant();
            }
            v[child.Name.LocalName].pushBack(ToVariant(child));
        }
        return v;
    }

    /// <summary>The first row whose key has the value, or null.</summary>
    public static Variant Find(Variant rows, string key, string value)
    {
        return rows == null ? null : rows._arr.FirstOrDefault(r => r[key]._str == value);
    }
}
