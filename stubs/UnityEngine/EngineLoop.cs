// Stand-in for the Unity engine: the frame loop (EngineLoop, the stand-in's own driver), coroutines and async operations.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static bool inTick;

        /// <summary>One frame: posted actions, Start (once) and Update, coroutines, LateUpdate, due destroys; then held input is released.</summary>
        public static void Tick(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            inTick = true;
            try
            {
                for (var n = Posted.Count; n > 0 && Posted.TryDequeue(out var action); n--)
                {
                    action();
                }
                behaviours.RemoveAll(b => b.destroyed);
                var live = behaviours.ToArray();
                foreach (var b in live)
                {
                    if (Runs(b) && !b.started)
                    {
                        b.started = true;
                        b.Send("Start", null);
                    }
                }
                foreach (var b in live)
                {
                    if (Runs(b) && b.started)
                    {
                        b.Send("Update", null);
                    }
                }
                foreach (var co in coroutines.ToArray())
                {
                    co.Step();
                }
                coroutines.RemoveAll(co => co.done);
                foreach (var b in live)
                {
                    if (Runs(b) && b.started)
                    {
                        b.Send("LateUpdate", null);
                    }
                }
                var due = destroyQueue.FindAll(d => d.time <= Time.time);
                destroyQueue.RemoveAll(d => d.time <= Time.time);
                foreach (var d in due)
                {
                    Object.DestroyImmediate(d.obj);
                }
            }
            finally
            {
                inTick = false;
                Input.held.Clear();
            }
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        /// <summary>Thread-safe; the action runs at the start of the next Tick.</summary>
        public static void Post(Action action)
        {
            Posted.Enqueue(action);
        }

        /// <summary>Ticks frames (deltaTime = real elapsed seconds) until done() or the timeout; returns done().</summary>
        public static bool RunUntil(Func<bool> done, int timeoutMs = 5000)
        {
            var watch = Stopwatch.StartNew();
            var last = 0.0;
            while (!done() && watch.ElapsedMilliseconds < timeoutMs)
            {
                Thread.Sleep(5);
                var now = watch.Elapsed.TotalSeconds;
                Tick((float)(now - last));
                last = now;
            }
            return done();
        }

        /// <summary>Destroys every live object (no messages) and clears posted actions, coroutines, Time and Input.</summary>
        public static void Reset()
        {
            foreach (var go in scene)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            scene.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Posted.Clear();
            Time.deltaTime = 0;
            Time.time = 0;
            Time.frameCount = 0;
            Input.held.Clear();
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Yields: null (next frame), WaitForSeconds, AsyncOperation, Coroutine, or a nested IEnumerator run in place.</summary>
    public class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private float _until;
        private int _frame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal void Step()
        {
            if (_owner.destroyed || !_owner.gameObject.activeInHierarchy)
            {
                done = true;
            }
            if (done || _frame == Time.frameCount || _wait is WaitForSeconds && Time.time < _until
                || _wait is Coroutine co && !co.done || _wait is AsyncOperation op && !op.isDone)
            {
                return;
            }
            _frame = Time.frameCount;
            _wait = null;
            while (_stack.Count > 0)
            {
                var top = _stack.Peek();
                bool next;
                try
                {
                    next = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!next)
                {
                    _stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = top.Current;
                if (_wait is WaitForSeconds w)
                {
                    _until = Time.time + w.seconds;
                }
                return;
            }
            done = true;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private readonly object _lock = new object();
        private Action<AsyncOperation> _completed;
        internal volatile bool done;

        public bool isDone
        {
            get { return done; }
        }

        /// <summary>
        /// This stub gives only 0 or 1, while Unity's progress also reports values in between as an
        /// operation runs.
        /// </summary>
        public float progress
        {
            get { return done ? 1f : 0f; }
        }

        /// <summary>A handler added after completion is invoked at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                lock (_lock)
                {
                    if (!done)
                    {
                        _completed += value;
                        return;
                    }
                }
                value(this);
            }
            remove
            {
                lock (_lock)
                {
                    _completed -= value;
                }
            }
        }

        /// <summary>Thread-safe: marks done and raises completed on the frame loop.</summary>
        protected internal void Finish()
        {
            EngineLoop.Post(Complete);
        }

        internal void Complete()
        {
            Action<AsyncOperation> handlers;
            lock (_lock)
            {
                done = true;
                handlers = _completed;
                _completed = null;
            }
            handlers?.Invoke(this);
        }
    }

    public class AsyncInstantiateOperation : AsyncOperation
    {
        private Object _original;

        public Object[] Result { get; private set; }

        internal AsyncInstantiateOperation(Object original)
        {
            _original = original;
            EngineLoop.Post(() =>
            {
                WaitForCompletion();
                Complete();
            });
        }

        /// <summary>Makes the clone now if it is not made yet; completed still comes on the frame loop.</summary>
        public void WaitForCompletion()
        {
            if (Result == null)
            {
                Result = new[] { Object.Instantiate(_original) };
                done = true;
            }
        }
    }
}
