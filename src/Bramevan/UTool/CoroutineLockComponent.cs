/*
 * Serialises async work per string key. The first Wait for a key returns a lock at once, and later
 * callers queue a task that Notify completes with a fresh lock, one at a time. Locks created with
 * a positive time get a deadline in timers, which TimeoutCheck scans each Update. Expired,
 * undisposed locks are flagged and passed to the nextFrameRun queue, whose entries Update drains
 * through Notify to wake the next waiter. Destroy empties every collection and resets both
 * counters.
 */
using System.Collections.Generic;
using Bramevan.Core;

namespace Bramevan.UTool
{
    // ReSharper disable once InconsistentNaming
    public class CoroutineLockComponent : Entity
    {
        /// <summary>
        /// Pre-incremented in CreateCoroutineLock, so the first lock's id is 1.
        /// </summary>
        public long idGenerator;

        /// <summary>
        /// Earliest pending deadline: TimeoutCheck skips its scan while the clock is below it, and
        /// AddTimer only ever lowers it.
        /// </summary>
        public long minTime;

        public static CoroutineLockComponent Instance { get; set; }

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake()
        {
            Instance = this;
        }

        [CustomMethod(CustomMethodType.Destroy)]
        public void Destroy()
        {
            dictionary.Clear();
            nextFrameRun.Clear();
            timers.Clear();
            timeOutIds.Clear();
            timerOutTimer.Clear();
            idGenerator = 0;
            minTime = 0;
        }

        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            TimeoutCheck(this);

            // The count is read once, so locks enqueued during this loop wait for a later Update,
            // while locks queued by TimeoutCheck above are handled now.
            int count = nextFrameRun.Count;
            for (int i = 0; i < count; ++i)
            {
                CoroutineLock coroutineLock = nextFrameRun.Dequeue();
                // Count 0 is passed through Notify into CreateCoroutineLock for the next waiter's
                // lock.
                Notify(coroutineLock.key, coroutineLock.keyName, 0);
            }
        }

        public void TimeoutCheck(CoroutineLockComponent self)
        {
            if (self.timers.Count == 0)
            {
                return;
            }

            long timeNow = TimeHelper.ClientNow();
            if (timeNow < self.minTime)
            {
                return;
            }

            // Deadlines are visited in enumeration order, and the scan stops at the first one
            // still in the future, which becomes the new minTime.
            foreach (KeyValuePair<long, List<CoroutineLock>> kv in self.timers)
            {
                long k = kv.Key;
                if (k > timeNow)
                {
                    self.minTime = k;
                    break;
                }

                // Keys are collected first because timers cannot be modified while it is being
                // enumerated.
                self.timeOutIds.Enqueue(k);
            }

            // Reused scratch queue, cleared so nothing from an earlier call is replayed.
            self.timerOutTimer.Clear();
            while (self.timeOutIds.Count > 0)
            {
                long time = self.timeOutIds.Dequeue();
                foreach (CoroutineLock coroutineLock in self.timers[time])
                {
                    // A lock disposed before its timeout has already handed the key on.
                    if (coroutineLock.IsDisposed)
                    {
                        continue;
                    }

                    self.timerOutTimer.Enqueue(coroutineLock);

                    // 超时的要及时删除
                }

                // The whole deadline bucket is dropped, including disposed locks skipped above.
                self.timers.Remove(time);
            }

            // 这里不能直接执行回调，因为协程队列事先取到，这时候去取消，会导致wait了已经被取消的CoroutineLock
            // 需要下一帧再处理
            while (self.timerOutTimer.Count > 0)
            {
                CoroutineLock coroutineLock = self.timerOutTimer.Dequeue();
                self.NextFrameRun(coroutineLock);
                // Flags the lock as timed out once it is queued, so the next waiter is woken
                // without waiting for the holder to release it.
                coroutineLock.isTimeout = true;
            }
        }

        public async CTask<CoroutineLock> Wait(string keyName, int time = 10000)
        {
            // Keys are the string hash, so equal names always map to the same queue.
            long key = keyName.GetHashCode();
            // No queue means nobody holds the key: the empty queue marks it as held, and the
            // caller gets a lock immediately with count 1.
            if (!dictionary.TryGetValue(key, out Queue<CoroutineLockTimer> queue))
            {
                dictionary.Add(key, new Queue<CoroutineLockTimer>());
                return CreateCoroutineLock(key, keyName, time, 1);
            }

            // Key already held: the caller suspends on this task until Notify dequeues it, with
            // its timeout starting only then.
            CTask<CoroutineLock> tcs = CTask<CoroutineLock>.Create(false);
            queue.Enqueue(new CoroutineLockTimer() { tcs = tcs, duration = time });
            return await tcs;
        }

        public CoroutineLock CreateCoroutineLock(long key, string keyName, int time, int count)
        {
            CoroutineLock result = AddChildWithId<CoroutineLock, long, string, int>(++idGenerator, key, keyName, count, isFromPool: true);
            // A time of 0 or less creates a lock with no timeout; e.g. time 10000 at clock T
            // registers a deadline of T+10000.
            if (time > 0)
            {
                AddTimer(TimeHelper.ClientNow() + time, result);
            }

            return result;
        }

        public void AddTimer(long tillTime, CoroutineLock coroutineLock)
        {
            timers.Add(tillTime, coroutineLock);
            if (tillTime < minTime)
            {
                minTime = tillTime;
            }
        }

        public void NextFrameRun(CoroutineLock coroutineLock)
        {
            nextFrameRun.Enqueue(coroutineLock);
        }

        public void Notify(long key, string keyName, int count)
        {
            if (!dictionary.TryGetValue(key, out Queue<CoroutineLockTimer> queue))
            {
                return;
            }

            // An empty queue means no one is waiting, so removing the entry frees the key for the
            // next Wait.
            if (queue.Count == 0)
            {
                dictionary.Remove(key);
                return;
            }

            CoroutineLockTimer timer = queue.Dequeue();
            // Waiters are served first-in, first-out, each receiving a newly created lock with its
            // own requested duration.
            timer.tcs.SetResult(CreateCoroutineLock(key, keyName, timer.duration, count), null);
        }

        /// <summary>
        /// key: CoroutineLockKey
        /// </summary>
        public Dictionary<long, Queue<CoroutineLockTimer>> dictionary = new Dictionary<long, Queue<CoroutineLockTimer>>();

        /// <summary>
        /// Locks whose key must be passed on during the next Update.
        /// </summary>
        public Queue<CoroutineLock> nextFrameRun = new Queue<CoroutineLock>();

        /// <summary>
        /// Deadline in client milliseconds mapped to the locks expiring then; several locks may
        /// share one deadline.
        /// </summary>
        public MultiMap<long, CoroutineLock> timers = new MultiMap<long, CoroutineLock>();

        /// <summary>
        /// Scratch queue of expired deadlines gathered during a scan.
        /// </summary>
        public Queue<long> timeOutIds = new Queue<long>();

        /// <summary>
        /// Scratch queue of expired locks before they move to nextFrameRun.
        /// </summary>
        public Queue<CoroutineLock> timerOutTimer = new Queue<CoroutineLock>();
    }
}
