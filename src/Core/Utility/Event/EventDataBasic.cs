/*
 * Pools event data objects per type: Create reuses a queued instance or builds a new one, and
 * Dispose runs ProDispose and then returns the object to the queue.
 */
using System;
using System.Collections.Generic;
using Bramevan.Core;

namespace Core.Utility.Event 
{
    public class EventDataBasic<T> : IEventData, IDisposable where T : class, new()
    {
        /// <summary>
        /// Static in a generic class, so each T has its own queue; a dequeued object keeps whatever
        /// fields ProDispose left.
        /// </summary>
        private static readonly Queue<T> queue = new Queue<T>();
        public bool isHuiShou;

        public void Recycle()
        {
            this.Dispose();
        }
        public static T Create()
        {
            if (queue.Count <= 0)
                return new T();
            else
                return queue.Dequeue();
        }
        public static void Recycle(T data)
        {
            if (data == null || queue.Contains(data))
            {
                return;
            }

            // Adds only while the queue holds 10 or fewer, so it never exceeds 11 entries; any
            // extras are dropped.
            if (queue.Count > 10)
            {
                return;
            }

            queue.Enqueue(data);
        }

        protected EventDataBasic() { }

        // 继承IDispose用于资源回收
        public void Dispose()
        {
            this.ProDispose();
            // A failed cast yields null, which Recycle ignores.
            EventDataBasic<T>.Recycle(this as T);
        }
        // 有需要其他扩展的资源释放方法，可进行重写
        protected virtual void ProDispose() { }

    }
}
