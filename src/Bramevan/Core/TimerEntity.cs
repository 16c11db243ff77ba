using System;

namespace Bramevan.Core
{
    public class TimerEntity
    {
        public long ID;
        public TimerType TimerType;
        /// <summary>
        /// Milliseconds between firings.
        /// </summary>
        public long Interval;
        /// <summary>
        /// TimeHelper.ClientNow() at which it fires next.
        /// </summary>
        public long Time;
        /// <summary>
        /// Firings left for a Count timer.
        /// </summary>
        public int Count;
        public Action Action;
    }
}
