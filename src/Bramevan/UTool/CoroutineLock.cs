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

            CoroutineLockComponent.Instance.NextFrameRun(this);
        }
    }
}
