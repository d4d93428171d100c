using System;
using System.Collections.Generic;
using Cross;
using UnityEngine;

/// <summary>
/// The application's shared helpers: the timer, and building a group of named values.
/// </summary>
public class APP : MonoBehaviour
{
    public static APP Instance;

    public GameTimer timer = new GameTimer();

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        timer.Update();
    }

    /// <summary>Builds a dictionary from name, value pairs.</summary>
    public static Variant createGroup(params object[] keyValues)
    {
        Variant group = new Variant();
        group.setToDct();
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
        {
            group[keyValues[i].ToString()] = ToVariant(keyValues[i + 1]);
        }
        return group;
    }

    static Variant ToVariant(object value)
    {
        if (value == null || value is Variant)
        {
            return (Variant)value;
        }
        if (value is int)
        {
            return (int)value;
        }
        if (value is uint)
        {
            return (uint)value;
        }
        if (value is bool)
        {
            return (bool)value;
        }
        if (value is float)
        {
            return (float)value;
        }
        return value.ToString();
    }
}

/// <summary>A handle of a timer task, kept to clear it.</summary>
public class TimerHandler
{
    public int interval;
    public int next;
    public bool loop;
    public bool realTime;
    public Action action;
}

/// <summary>
/// The game's clock in milliseconds, with tasks run once or in a loop on the frame loop, and date helpers in seconds.
/// </summary>
public class GameTimer
{
    readonly List<TimerHandler> _tasks = new List<TimerHandler>();

    public int getTimer()
    {
        return (int)(Time.time * 1000);
    }

    int now(bool realTime)
    {
        return realTime ? (int)(Time.realtimeSinceStartup * 1000) : getTimer();
    }

    public TimerHandler doLoop(int ms, Action action)
    {
        return _add(ms, action, true);
    }

    /// <summary>Runs the action once after ms; with realTime, on the real clock rather than game time.</summary>
    public TimerHandler doOnce(int ms, Action action, bool realTime = false)
    {
        return _add(ms, action, false, realTime);
    }

    TimerHandler _add(int ms, Action action, bool loop, bool realTime = false)
    {
        TimerHandler handler = new TimerHandler { interval = ms, next = now(realTime) + ms, loop = loop, realTime = realTime, action = action };
        _tasks.Add(handler);
        return handler;
    }

    public void clearTimer(object handler)
    {
        _tasks.Remove(handler as TimerHandler);
    }

    public void Update()
    {
        foreach (TimerHandler task in _tasks.ToArray())
        {
            if (task.next > now(task.realTime) || !_tasks.Contains(task))
            {
                continue;
            }
            if (task.loop)
            {
                task.next += Math.Max(task.interval, 1);
            }
            else
            {
                _tasks.Remove(task);
            }
            task.action();
        }
    }

    /// <summary>The local date and time of a time in seconds.</summary>
    public DateTime ConvertIntDateTime(long seconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
    }

    /// <summary>The time in seconds of a local date and time.</summary>
    public int createByYMDHMS(int year, int month, int day, int hour, int minute, int second, int ms = 0)
    {
        DateTime dt = new DateTime(year, month, day, hour, minute, second, ms, DateTimeKind.Local);
        return (int)new DateTimeOffset(dt).ToUnixTimeSeconds();
    }
}
