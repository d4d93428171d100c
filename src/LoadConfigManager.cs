using System;
using System.Collections.Generic;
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
    public static SvrGeneralConfig svrGeneralConfig;
    public static SvrItemsConfig svrItemConfig;
    public static SvrMissionConfig svrMissionConfig;
    public static SvrMapConfig svrMapConfig;
    public static ClientActivityViewConf clientActivityViewConf;
    public static SvrNpcConfig svrNpcConfig;
    public static SvrMonsterConfig svrMonsterConfig;

    public static void Load()
    {
        clientGeneralConfig = new ClientGeneralConfig(ToVariant(LoadXml("client_general.xml")));
        svrLevelConfig = new SvrLevelConfig(ToVariant(LoadXml("svr_level.xml")));
        svrGeneralConfig = new SvrGeneralConfig(ToVariant(LoadXml("svr_general.xml")));
        svrItemConfig = new SvrItemsConfig(ToVariant(LoadXml("svr_item.xml")));
        svrMissionConfig = new SvrMissionConfig(ToVariant(LoadXml("svr_mission.xml")));
        svrMapConfig = new SvrMapConfig(ToVariant(LoadXml("svr_map.xml")));
        clientActivityViewConf = new ClientActivityViewConf(ToVariant(LoadXml("client_activity_view.xml")));
        svrNpcConfig = new SvrNpcConfig(ToVariant(LoadXml("svr_npc.xml")));
        svrMonsterConfig = new SvrMonsterConfig(ToVariant(LoadXml("svr_monster.xml")));
    }

    public static XElement LoadXml(string file)
    {
        return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "data", file)).Root;
    }

    /// <summary>
    /// An element as a dictionary: its attributes, and its child elements as arrays by name. The attribute
    /// _dct="a,b:k" changes that for the children it names: "a" is kept as a single dictionary (x["a"]["h"]),
    /// and the "b" children form a dictionary keyed by their attribute k (x["b"][1], still enumerable in order).
    /// </summary>
    public static Variant ToVariant(XElement element)
    {
        Variant v = new Variant();
        v.setToDct();
        Dictionary<string, string> dct = new Dictionary<string, string>();
        foreach (XAttribute a in element.Attributes())
        {
            if (a.Name.LocalName != "_dct")
            {
                v[a.Name.LocalName] = a.Value;
                continue;
            }
            foreach (string part in a.Value.Split(','))
            {
                string[] nk = part.Split(':');
                dct[nk[0]] = nk.Length > 1 ? nk[1] : null;
            }
        }
        foreach (XElement child in element.Elements())
        {
            string name = child.Name.LocalName;
            string key;
            if (!dct.TryGetValue(name, out key))
            {
                if (v[name] == null)
                {
                    v[name] = new Variant();
                }
                v[name].pushBack(ToVariant(child));
            }
            else if (key == null)
            {
                v[name] = ToVariant(child);
            }
            else
            {
                if (v[name] == null)
                {
                    v[name] = new Variant();
                    v[name].setToDct();
                }
                v[name][(string)child.Attribute(key)] = ToVariant(child);
            }
        }
        return v;
    }

    /// <summary>The first row whose key has the value, or null.</summary>
    public static Variant Find(Variant rows, string key, string value)
    {
        return rows == null ? null : rows._arr.FirstOrDefault(r => (string)r[key] == value);
    }

    /// <summary>Every row whose key has the value.</summary>
    public static List<Variant> FindAll(Variant rows, string key, string value)
    {
        return rows == null ? new List<Variant>() : rows._arr.Where(r => (string)r[key] == value).ToList();
    }
}
