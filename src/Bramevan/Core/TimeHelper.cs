using System;

namespace Bramevan.Core
{
    public static class TimeHelper
    {
        /// <summary>
        /// Milliseconds since the Unix epoch.
        /// </summary>
        public static long ClientNow()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
