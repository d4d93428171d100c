/// <summary>
/// Time texts.
/// </summary>
public static class TimerManager
{
    /// <summary>Seconds as "hh:mm:ss", or "mm:ss" without the hours.</summary>
    public static string get_time_hms(uint seconds, bool showHour)
    {
        string ms = (seconds / 60 % 60).ToString("00") + ":" + (seconds % 60).ToString("00");
        return showHour ? (seconds / 3600).ToString("00") + ":" + ms : ms;
    }
}
