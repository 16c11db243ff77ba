using Bramevan.Core;

namespace Bramevan.UTool
{
    /// <summary>
    /// Held lock of one key; disposing it hands the key to the next waiter.
    /// </summary>
    public class CoroutineLock : Entity
    {
        public long key;
        public string keyName;
        public bool isTimeout;

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake(long key, string keyName, int count)
        {
            this.key = key;
            this.keyName = keyName;
        }

        [CustomMethod(CustomMethodType.Destroy)]
        public void Destroy()
        {
            // A timed-out lock was already handed on by TimeoutCheck.
            if (isTimeout)
            {
                return;
            }

            // Its timeout is dropped, so it cannot hand the key on a second time later.
            foreach (var kv in CoroutineLockComponent.Instance.timers)
            {
                kv.Value.Remove(this);
            }

            CoroutineLockComponent.Instance.NextFrameRun(this);
        }
    }
}
