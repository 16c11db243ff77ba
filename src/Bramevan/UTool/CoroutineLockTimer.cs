/*
 * Groups a pending CTask of CoroutineLock with an integer duration and a key name.
 */
using Bramevan.Core;

namespace Bramevan.UTool
{
    public struct CoroutineLockTimer
    {
        public CTask<CoroutineLock> tcs;
        public int duration;

        public string keyName;
    }
}
