/*
 * Implements a lightweight awaitable task and the method builders that let async methods return
 * it. The builders run the state machine synchronously and register MoveNext as the awaited task's
 * continuation. So an async CTask method runs until its first incomplete await, then resumes on
 * whatever thread completes that task. The void, result and exception paths all finish through one
 * locked Complete step. That step throws on a second completion and runs the queued continuations
 * only after the lock is released.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Bramevan.Core
{
    /// <summary>
    /// Task of the async CTask methods; it is its own awaiter. It completes once, from any
    /// thread, and continuations run on the thread that completes it. An exception thrown in the
    /// method is rethrown to whoever awaits it.
    /// </summary>
    [AsyncMethodBuilder(typeof(CTaskMethodBuilder))]
    public class CTask : IAwaiter, IAwaitable<CTask>
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Volatile so IsCompleted, which reads it without the lock, sees the latest status from
        /// another thread.
        /// </summary>
        private volatile AwaiterStatus _status;
        /// <summary>
        /// Holds every continuation registered while pending, combined into one multicast delegate.
        /// </summary>
        private Action _continuation;
        private ExceptionDispatchInfo _exception;

        /// <summary>
        /// Tasks are not pooled; fromPool is accepted for the callers.
        /// </summary>
        public static CTask Create(bool fromPool = false)
        {
            return new CTask();
        }

        public bool IsCompleted => _status != AwaiterStatus.Pending;

        public CTask GetAwaiter()
        {
            return this;
        }

        public void GetResult()
        {
            // ExceptionDispatchInfo rethrows the exception with its original stack trace; a
            // succeeded task returns normally.
            _exception?.Throw();
        }

        public void SetResult()
        {
            Complete(null, null);
        }

        public void SetException(Exception exception)
        {
            Complete(ExceptionDispatchInfo.Capture(exception), null);
        }

        /// <summary>
        /// storeResult runs only once the task is known to be pending, so a refused completion
        /// leaves the first result in place.
        /// </summary>
        private protected void Complete(ExceptionDispatchInfo exception, Action storeResult)
        {
            Action continuation;
            lock (_lock)
            {
                // A second SetResult or SetException, for example a timer action firing twice,
                // ends here with InvalidOperationException.
                if (_status != AwaiterStatus.Pending)
                {
                    throw new InvalidOperationException("CTask is already completed");
                }

                // The result is written before the status, so a thread that sees IsCompleted true
                // also sees the result.
                storeResult?.Invoke();
                _exception = exception;
                _status = exception == null ? AwaiterStatus.Succeeded : AwaiterStatus.Faulted;
                continuation = _continuation;
                // Cleared so the delegates are not kept alive or run again.
                _continuation = null;
            }

            // Invoked outside the lock, so other threads calling OnCompleted are not blocked while
            // continuation code runs.
            continuation?.Invoke();
        }

        public void OnCompleted(Action continuation)
        {
            lock (_lock)
            {
                // Pending tasks queue the continuation; a completed one falls through and runs it
                // at once on the caller's thread.
                if (_status == AwaiterStatus.Pending)
                {
                    _continuation += continuation;
                    return;
                }
            }

            continuation();
        }
    }

    [AsyncMethodBuilder(typeof(CTaskMethodBuilder<>))]
    public class CTask<T> : CTask, IAwaiter<T>, IAwaitable<CTask<T>, T>
    {
        private T _result;

        public new static CTask<T> Create(bool fromPool = false)
        {
            return new CTask<T>();
        }

        public new CTask<T> GetAwaiter()
        {
            return this;
        }

        public new T GetResult()
        {
            // A faulted task throws here instead of returning the default _result.
            base.GetResult();
            return _result;
        }

        /// <summary>
        /// The second argument is passed null by its caller and is not used.
        /// </summary>
        public void SetResult(T result, object userData = null)
        {
            Complete(null, () => _result = result);
        }
    }

    public struct CTaskMethodBuilder
    {
        public CTask Task { get; private set; }

        public static CTaskMethodBuilder Create()
        {
            return new CTaskMethodBuilder { Task = new CTask() };
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            // Runs the method body at once on the calling thread up to its first await that is not
            // yet complete.
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult()
        {
            Task.SetResult();
        }

        public void SetException(Exception exception)
        {
            Task.SetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            // The state machine resumes when the awaited task completes, on that completing
            // thread.
            awaiter.OnCompleted(stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        }
    }

    public struct CTaskMethodBuilder<T>
    {
        public CTask<T> Task { get; private set; }

        public static CTaskMethodBuilder<T> Create()
        {
            return new CTaskMethodBuilder<T> { Task = new CTask<T>() };
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult(T result)
        {
            // Passes the method's return value on; the second SetResult parameter keeps its
            // default.
            Task.SetResult(result);
        }

        public void SetException(Exception exception)
        {
            Task.SetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        }
    }
}
