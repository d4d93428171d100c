/*
 * Keeps two independent timer queues, TimerHeap and FrameTimerHeap, both instances of TimerQueue.
 * A single TimerDriver object ticks both of them in its Update every frame. Adding a timer creates
 * the driver if none exists, and if the previous driver has been destroyed, both queues are
 * emptied first. Each tick fires every entry whose due time has passed, in the order the entries
 * were added, and moves repeating ones forward by one interval.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mogo.Util
{
    /// <summary>Timers in milliseconds of game time, run once (interval 0) or repeated, on the engine's frame loop.</summary>
    public class TimerQueue
    {
        class Entry
        {
            public uint id;
            /// <summary>
            /// The due time is absolute, in milliseconds of Time.time.
            /// </summary>
            public int due;
            public int interval;
            public Action handler;
        }

        readonly List<Entry> _entries = new List<Entry>();
        uint _nextId;

        static int Now
        {
            // Time.time follows Time.timeScale, so timers slow down or stop with the game clock.
            get { return (int)(Time.time * 1000); }
        }

        public uint AddTimer(uint start, int interval, Action handler)
        {
            TimerDriver.Ensure();
            // Ids start at 1 because _nextId is incremented first. Ensure runs before the entry is
            // added, so a clear done by a new driver never removes the timer being added.
            Entry e = new Entry { id = ++_nextId, due = Now + (int)start, interval = interval, handler = handler };
            _entries.Add(e);
            return e.id;
        }

        public void DelTimer(uint id)
        {
            // Unknown ids are ignored.
            _entries.RemoveAll(e => e.id == id);
        }

        public void Clear()
        {
            _entries.Clear();
        }

        public void Tick()
        {
            int now = Now;
            // Iterating a snapshot lets handlers add or delete timers, and the Contains check
            // skips entries deleted by an earlier handler in the same tick.
            foreach (Entry e in _entries.ToArray())
            {
                if (e.due > now || !_entries.Contains(e))
                {
                    continue;
                }
                if (e.interval > 0)
                {
                    // A timer fires at most once per tick. With interval 100 and a 350 ms frame
                    // gap, it fires once and its due time moves by 100, so it catches up over the
                    // following frames.
                    e.due += e.interval;
                }
                else
                {
                    // A zero or negative interval makes a one-shot timer. It is removed before its
                    // handler runs, so DelTimer on its own id inside the handler has no effect.
                    _entries.Remove(e);
                }
                e.handler();
            }
        }
    }

    /// <summary>Runs both timer heaps every frame; a new scene gets a new driver and drops the old timers.</summary>
    public class TimerDriver : MonoBehaviour
    {
        static TimerDriver _driver;

        public static void Ensure()
        {
            // Unity's == makes a destroyed driver compare equal to null, which leads to a fresh
            // driver.
            if (_driver != null)
            {
                return;
            }
            // Timers left from the destroyed driver are dropped before the new driver starts
            // ticking.
            TimerHeap.Queue.Clear();
            FrameTimerHeap.Queue.Clear();
            _driver = new GameObject("TimerDriver").AddComponent<TimerDriver>();
        }

        void Update()
        {
            TimerHeap.Queue.Tick();
            FrameTimerHeap.Queue.Tick();
        }
    }

    /// <summary>Timers run on the game's clock.</summary>
    public static class TimerHeap
    {
        public static readonly TimerQueue Queue = new TimerQueue();

        public static uint AddTimer(uint start, int interval, Action handler)
        {
            return Queue.AddTimer(start, interval, handler);
        }

        public static void DelTimer(uint id)
        {
            Queue.DelTimer(id);
        }
    }

    /// <summary>Timers checked once per rendered frame.</summary>
    public static class FrameTimerHeap
    {
        /// <summary>
        /// A separate queue on the same millisecond clock as TimerHeap.
        /// </summary>
        public static readonly TimerQueue Queue = new TimerQueue();

        public static uint AddTimer(uint start, int interval, Action handler)
        {
            return Queue.AddTimer(start, interval, handler);
        }

        public static void DelTimer(uint id)
        {
            Queue.DelTimer(id);
        }
    }
}
