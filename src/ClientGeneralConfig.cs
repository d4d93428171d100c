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

    /// <summary>The value of a common setting, or null.</summary>
    public Variant GetCommonConf(string id)
    {
        Variant row = LoadConfigManager.Find(_conf["common"], "id", id);
        return row == null ? null : row["value"];
    }

    /// <summary>The single-player dungeon rows of a type (1 experience, 2 gem).</summary>
    public Variant GetSinglelvlInfos(int tp)
    {
        Variant group = LoadConfigManager.Find(_conf["singlelvl"], "tp", tp.ToString());
        return group == null ? null : group["lvl"];
    }

    /// <summary>The levels at which a dungeon is run automatically (maxlvl).</summary>
    public Variant GetAutoToLevel(uint ltpid)
    {
        return LoadConfigManager.Find(_conf["autotolevel"], "ltpid", ltpid.ToString());
    }

    /// <summary>The cross-server rank of a point total: the highest row whose minpt it reaches.</summary>
    public Variant GetCrossWarAchieve(uint pt)
    {
        Variant found = null;
        foreach (Variant row in _conf["crosswar"]._arr)
        {
            if (row["minpt"]._uint <= pt)
            {
                found = row;
            }
        }
        return found;
    }

    /// <summary>Rate attributes are kept in thousandths: shows them in hundredths; other values stay.</summary>
    public double ChangeThousandToHundred(string att, int value)
    {
        return att.Contains("rate") ? value / 10.0 : value;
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

    /// <summary>A dungeon's data, with its difficulties (diff_lvl) and their checks (attchk), or null.</summary>
    public Variant get_level_data(uint tpid)
    {
        return LoadConfigManager.Find(_conf["level"], "tpid", tpid.ToString());
    }
}
