using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace ScheduledXAudio2
{
    /// <summary>
    /// Counts beats at <see cref="BeatsPerMinute"/> and dispatches each scheduled
    /// <see cref="Message"/> from a background thread once <see cref="Time"/> reaches its time.
    /// </summary>
    public class Clock
    {
        private static Clock instance;
        public static Clock Instance { get { if (instance == null) instance = new Clock(); return instance; } }

        private readonly object sync = new object();
        /// <summary>
        /// Pending messages in time order; equal times keep the order they were scheduled in.
        /// </summary>
        private readonly List<Message> pending = new List<Message>();
        private readonly Stopwatch watch = new Stopwatch();
        private float beatsPerMinute = 120;
        /// <summary>
        /// Beats counted before the last tempo change.
        /// </summary>
        private double beatsBefore;
        /// <summary>
        /// Advanced by each Start and Stop, so a dispatch thread of an earlier run ends.
        /// </summary>
        private int run;

        /// <summary>
        /// A change keeps the current <see cref="Time"/>; only later beats come at the new rate.
        /// </summary>
        public float BeatsPerMinute
        {
            get { return beatsPerMinute; }
            set
            {
                lock (sync)
                {
                    beatsBefore = Time;
                    if (watch.IsRunning) watch.Restart();
                    beatsPerMinute = value;
                    Monitor.PulseAll(sync);
                }
            }
        }

        /// <summary>
        /// Beats since <see cref="Start"/>.
        /// </summary>
        public float Time
        {
            get { lock (sync) { return (float)(beatsBefore + watch.Elapsed.TotalMinutes * beatsPerMinute); } }
        }

        public bool IsRunning { get { return watch.IsRunning; } }

        public void Start()
        {
            lock (sync)
            {
                if (watch.IsRunning) return;
                beatsBefore = 0;
                watch.Restart();
                int thisRun = ++run;
                new Thread(() => Dispatching(thisRun)) { IsBackground = true, Name = "Clock" }.Start();
            }
        }

        /// <summary>
        /// Stops the count and drops every pending message.
        /// </summary>
        public void Stop()
        {
            lock (sync)
            {
                run++;
                watch.Reset();
                beatsBefore = 0;
                pending.Clear();
                Monitor.PulseAll(sync);
            }
        }

        public void Schedule(Message message)
        {
            lock (sync)
            {
                int at = pending.FindIndex(m => m.Time > message.Time);
                pending.Insert(at < 0 ? pending.Count : at, message);
                Monitor.PulseAll(sync);
            }
        }

        private void Dispatching(int thisRun)
        {
            while (true)
            {
                Message due = null;
                lock (sync)
                {
                    if (run != thisRun) return;
                    if (pending.Count > 0 && pending[0].Time <= Time)
                    {
                        due = pending[0];
                        pending.RemoveAt(0);
                    }
                    else
                    {
                        // Sleeps until the first message is due, or until a schedule, a tempo
                        // change or a stop wakes it.
                        double beats = pending.Count > 0 ? pending[0].Time - Time : 1;
                        Monitor.Wait(sync, TimeSpan.FromMinutes(Math.Max(beats, 0) / beatsPerMinute) + TimeSpan.FromMilliseconds(1));
                    }
                }
                if (due != null) due.Dispatch();
            }
        }
    }
}
