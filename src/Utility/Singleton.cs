/*
 * Lazily created singleton for classes with a parameterless constructor. Instance creates T on
 * first read under double-checked locking, and its setter can replace the instance. Dispose runs
 * the ProDispose hook, then clears the instance so the next read creates a new one.
 */
using System;

namespace Utility
{
    public class Singleton<T> : IDisposable where T : new()
    {
        /// <summary>
        /// Static fields exist per closed generic type, so each T has its own lock and instance.
        /// </summary>
        private static object m_lock = new object();
        protected static T m_instance;

        /// <summary>
        /// 获取单例对象（非MonoBehaviour的单例模式的单例对象获取，默认单例对象为空的时候自动实例化，可通过后面的set设置，忽略初始化问题）
        /// </summary>
        public static T Instance
        {
            get
            {
                if (m_instance == null)
                {
                    lock (m_lock)
                    {
                        if (m_instance == null)
                        {
                            m_instance = Activator.CreateInstance<T>();
                        }
                    }
                }

                return m_instance;
            }
            set => m_instance = value;
        }

        /// <summary>
        /// 销毁的时候
        /// </summary>
        public virtual void Dispose()
        {
            ProDispose();

            Instance = default;
        }

        protected virtual void ProDispose()
        {

        }
    }
}
