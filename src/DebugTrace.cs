using System.Text;
using UnityEngine;

/// <summary>
/// Text formatting and logging.
/// </summary>
public static class DebugTrace
{
    /// <summary>Fills each "%s" of the format with the next argument, in order.</summary>
    public static string Printf(string format, params string[] args)
    {
        if (format == null)
        {
            return string.Empty;
        }
        StringBuilder sb = new StringBuilder();
        int next = 0;
        for (int i = 0; i < format.Length; i++)
        {
            if (format[i] == '%' && i + 1 < format.Length && format[i + 1] == 's' && next < args.Length)
            {
                sb.Append(args[next++]);
                i++;
            }
            else
            {
                sb.Append(format[i]);
            }
        }
        return sb.ToString();
    }

    public static void Log(object message)
    {
        Debug.Log(message);
    }
}
