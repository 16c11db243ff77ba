/*
 * Per-element-type singleton that hands out BetterList instances from a CombatPool and takes them
 * back, stamping each list with the id of the thread that took it.
 */
using Bramevan.Core;
using Bramevan.UTool;
using System.Threading;
using Utility;

namespace CombatLibrary.CombatLibrary.CombatCore
{
    public class CombatListPool<T> : Singleton<CombatListPool<T>>
    {
        private readonly CombatPool<BetterList<T>> s_ListPool = new CombatPool<BetterList<T>>();
        
        public CombatListPool()
        {
        }

        private void ClearList(IEventData iEventData)
        {
            s_ListPool.Clear();
        }

        public BetterList<T> Get()
        {
            var list = s_ListPool.Get();
            list.isNotPool = false;
            // A nonzero id means the list is still marked as taken. The error is logged, but the
            // list is still handed out and re-stamped with the current thread.
            if (list.tranId != 0)
            {
                LogTool.Error("线程冲突");
            }
            list.tranId = Thread.CurrentThread.ManagedThreadId;
            return list;
        }

        public void Recycle(BetterList<T> toRelease)
        {
            // Resetting the id and clearing the contents before pooling means the next Get
            // receives an empty, unstamped list.
            toRelease.tranId = 0;
            toRelease.Clear();
            s_ListPool.Recycle(toRelease);
        }
    }
}
