using System;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// The game's configuration tables, read from data/ beside the program.
/// </summary>
public class LoadConfigManager
{
    public static XElement LoadXml(string file)
    {
        return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "data", file)).Root;
    }
}
