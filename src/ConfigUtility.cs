using System;
using System.Collections.Generic;
using System.Globalization;
using Cross;

/// <summary>A time window in milliseconds.</summary>
public class start_end_tm
{
    public long start_tm;
    public long end_tm;
}

/// <summary>An activity's time window in milliseconds, and its text.</summary>
public class act_tm_str
{
    public long act_startm;
    public long act_endtm;
    public string act_tm;
}

/// <summary>
/// The time checks of the configs. A daily check {dtb{h, min}, dte{h, min}} opens every day (or on the
/// week days listed in wday, 0 Sunday), from optm days after the server opened when set; an absolute
/// check {tb, te} gives its times as "yyyy-MM-dd HH:mm:ss" or seconds.
/// </summary>
public static class ConfigUtility
{
    /// <summary>The next start in seconds of the daily checks, or 0 while one is open (-1 when none opens in a week).</summary>
    public static long next_start_tm(long nowMs, List<Variant> tmchk, long firstActTm, long combActTm)
    {
        DateTime now = APP.Instance.timer.ConvertIntDateTime(nowMs / 1000);
        long next = -1;
        foreach (Variant t in tmchk)
        {
            for (int d = 0; d < 8; d++)
            {
                DateTime day = now.Date.AddDays(d);
                if (t.ContainsKey("wday") && !Array.Exists(t["wday"]._str.split(","), w => w == ((int)day.DayOfWeek).ToString()))
                {
                    continue;
                }
                long start = seconds(day, t["dtb"]);
                long end = seconds(day, t["dte"]);
                if (t.ContainsKey("optm") && firstActTm > 0 && start < firstActTm + t["optm"]._int * 86400L)
                {
                    continue;
                }
                if (start * 1000 <= nowMs && nowMs < end * 1000)
                {
                    return 0;
                }
                if (start * 1000 > nowMs)
                {
                    next = next < 0 ? start : Math.Min(next, start);
                    break;
                }
            }
        }
        return next;
    }

    /// <summary>The window of an absolute check {tb, te} in milliseconds.</summary>
    public static start_end_tm get_tmchk_time(long nowMs, Variant tmchk, int startOffset, int endOffset)
    {
        return new start_end_tm
        {
            start_tm = (time_of(tmchk["tb"]) + startOffset) * 1000,
            end_tm = (time_of(tmchk["te"]) + endOffset) * 1000
        };
    }

    static long seconds(DateTime day, Variant hm)
    {
        return APP.Instance.timer.createByYMDHMS(day.Year, day.Month, day.Day, hm["h"]._int, hm["min"]._int, 0);
    }

    static long time_of(Variant v)
    {
        if (v.isInteger)
        {
            return (long)v;
        }
        DateTime dt = DateTime.ParseExact(v._str, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
        return new DateTimeOffset(dt).ToUnixTimeSeconds();
    }
}
