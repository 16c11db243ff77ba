/*
 * Keeps a dictionary of timers keyed by an increasing id and fires the due ones from Update, which
 * GameStart drives each frame through the event system. AddTimer schedules against the absolute
 * ClientNow time. Update snapshots the due timers first, then removes or reschedules each before
 * running its action, so actions may add or remove timers. WaitAsync wraps a one-shot timer in a
 * CTask whose continuation runs inside that Update.
 */
using System;
using System.Collections.Generic;

namespace Bramevan.Core
{
    /// <summary>
    /// Fires its timers from its per-frame update, on TimeHelper.ClientNow().
    /// </summary>
    public class TimerComponent : Entity
    {
        public static TimerComponent Instance { get; private set; }

        private readonly Dictionary<long, TimerEntity> _timers = new Dictionary<long, TimerEntity>();
        private readonly List<TimerEntity> _due = new List<TimerEntity>();
        /// <summary>
        /// Pre-incremented, so the first id is 1; ids are not reused.
        /// </summary>
        private long _idGenerator;

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake()
        {
            Instance = this;
        }

        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            long now = TimeHelper.ClientNow();
            _due.Clear();
            // Due timers are gathered first because actions may change _timers, and changing a
            // dictionary during its enumeration throws.
            foreach (TimerEntity timer in _timers.Values)
            {
                if (timer.Time <= now)
                {
                    _due.Add(timer);
                }
            }

            foreach (TimerEntity timer in _due)
            {
                // An earlier callback of this frame may have removed it.
                if (!_timers.ContainsKey(timer.ID))
                {
                    continue;
                }

                // Example: AddTimer(100, a, 3) fires near +100, +200 and +300 ms, then the third
                // decrement reaches 0 and removes it. A count of 0 or below never reaches 0 after
                // decrementing, so such a timer repeats until removed.
                if (timer.TimerType == TimerType.Wait || --timer.Count == 0)
                {
                    _timers.Remove(timer.ID);
                }
                else
                {
                    // Rescheduled from now rather than the old Time, so a late frame delays later
                    // firings instead of firing several times at once.
                    timer.Time = now + timer.Interval;
                }

                // Runs after the removal or rescheduling, so an action that removes or re-adds its
                // own timer is not undone.
                timer.Action();
            }
        }

        /// <summary>
        /// Fires action after time ms, count times (once for 1). The fourth argument is passed
        /// null by its callers and is not used.
        /// </summary>
        public TimerEntity AddTimer(long time, Action action, int count, object userData = null)
        {
            TimerEntity timer = new TimerEntity()
            {
                ID = ++_idGenerator,
                TimerType = count == 1 ? TimerType.Wait : TimerType.Count,
                Interval = time,
                Time = TimeHelper.ClientNow() + time,
                Count = count,
                Action = action,
            };
            _timers.Add(timer.ID, timer);
            return timer;
        }

        public CTask WaitAsync(long time)
        {
            CTask task = CTask.Create();
            // A count of 1 makes a Wait timer, so SetResult runs exactly once and the awaiting
            // code resumes inside Update.
            AddTimer(time, task.SetResult, 1);
            return task;
        }

        public void Remove(TimerEntity timer)
        {
            if (timer != null)
            {
                Remove(timer.ID);
            }
        }

        public void Remove(long id)
        {
            _timers.Remove(id);
        }
    }
}
