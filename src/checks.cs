using Cross;

/// <summary>
/// The condition checks of the configs. A check entry is {name, min, max} or {name, equal}; it
/// passes when the role's value of that name lies in [min, max] (or equals equal). A list passes
/// when every entry passes; no check passes.
/// </summary>
public static class checks
{
    /// <summary>Whether the role passes the checks; values, when given, are read instead of the role's.</summary>
    public static bool is_attchk(Variant attchk, RoleInfo info, Variant values = null, bool showTip = false)
    {
        Variant failed = first_failed(attchk, values ?? info.getChecksData(), false);
        if (failed != null && showTip)
        {
            string tip = SystemManager.database.GetLanguagePark("attchk", failed["name"]._str);
            UIToolTipManager.Instance.ShowPopTipMessage(DebugTrace.Printf(tip, failed["min"]._str), PopTipMsgType.SYSMSG_TYPE_MIDMSG);
        }
        return failed == null;
    }

    /// <summary>The check for an item in the bag: camp, sex and carr are left to the bag's own test.</summary>
    public static bool is_attchk_bagPad(Variant attchk, RoleInfo info)
    {
        return first_failed(attchk, info.getChecksData(), true) == null;
    }

    /// <summary>Turns a check entry {name, min, max} into an object keyed by the check's name.</summary>
    public static Variant ChkToObj(Variant chk)
    {
        Variant keyed = new Variant();
        keyed.setToDct();
        keyed[chk["name"]._str] = chk;
        return keyed;
    }

    /// <summary>
    /// The open-time check of a config entry: optm is the number of days the server must have been
    /// open; each tmchk {tp, tb, te} bounds the seconds since tp's start (0 none, 1 first recharge, 2 registration).
    /// </summary>
    public static bool check_tm(int now, Variant conf, long firstRechargeTm, long regTm)
    {
        if (conf.ContainsKey("optm") && SystemManager.database.GetServerDays() < conf["optm"]._int)
        {
            return false;
        }
        if (conf.ContainsKey("tmchk"))
        {
            foreach (Variant t in conf["tmchk"]._arr)
            {
                long start = t["tp"]._int == 1 ? firstRechargeTm : t["tp"]._int == 2 ? regTm : 0;
                if (t["tp"]._int > 0 && start == 0)
                {
                    return false;
                }
                long tm = now - start;
                if ((t.ContainsKey("tb") && tm < (long)t["tb"]) || (t.ContainsKey("te") && tm > (long)t["te"]))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>The first entry that the values fail, or null.</summary>
    internal static Variant first_failed(Variant attchk, Variant values, bool skipLooks)
    {
        if (attchk == null)
        {
            return null;
        }
        if (!attchk.isArr)
        {
            return pass(attchk, values, skipLooks) ? null : attchk;
        }
        foreach (Variant chk in attchk._arr)
        {
            if (!pass(chk, values, skipLooks))
            {
                return chk;
            }
        }
        return null;
    }

    static bool pass(Variant chk, Variant values, bool skipLooks)
    {
        string name = chk["name"]._str;
        if (skipLooks && (name == "camp" || name == "sex" || name == "carr"))
        {
            return true;
        }
        long v = (long)values[name];
        if (chk.ContainsKey("equal"))
        {
            return v == (long)chk["equal"];
        }
        return !(chk.ContainsKey("min") && v < (long)chk["min"]) && !(chk.ContainsKey("max") && v > (long)chk["max"]);
    }
}

/// <summary>
/// The checks as the player manager offers them.
/// </summary>
public class AttChecks
{
    public bool attchk(RoleInfo info, Variant attchk)
    {
        return config_util_attchk(attchk, info.getChecksData());
    }

    /// <summary>Whether the values (a role's getChecksData) pass the checks.</summary>
    public bool config_util_attchk(Variant attchk, Variant data)
    {
        return checks.first_failed(attchk, data, false) == null;
    }
}
