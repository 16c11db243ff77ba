using System;

namespace Bramevan.Core
{
    /// <summary>
    /// Object whose methods marked [CustomMethod] are run by EventSystem.
    /// </summary>
    public class Entity : IDisposable
    {
        public long Id { get; private set; }

        public bool IsDisposed { get; private set; }

        public bool IsUpdate()
        {
            return !IsDisposed;
        }

        /// <summary>
        /// Entities are not pooled; isFromPool is accepted for the callers.
        /// </summary>
        public T AddChildWithId<T, A, B, C>(long id, A a, B b, C c, bool isFromPool = false) where T : Entity, new()
        {
            T child = new T();
            child.Id = id;
            EventSystem.Instance.RegisterSystem(child);
            EventSystem.Instance.Awake(child, a, b, c);
            return child;
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            EventSystem.Instance.Destroy(this);
            EventSystem.Instance.Remove(this);
        }
    }
}
