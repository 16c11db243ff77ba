using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    /// <summary>
    /// OnCollisionEnter2DEventTrigger 组件，为 GameObject 提供事件支持
    /// 所有继承了 Component 的类都可以通过扩展方法触发 OnCollisionEnter2DEvent 事件
    /// </summary>
    public class OnCollisionEnter2DEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Unity sends this only when at least one of the colliding objects has a Rigidbody2D.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D col)
        {
            OnCollisionEnter2DEvent.Trigger(col);
        }

        public readonly EasyEvent<Collision2D> OnCollisionEnter2DEvent = new EasyEvent<Collision2D>();
    }

    /// <summary>
    /// 事件拓展方法
    /// 避免引用 MonoBehaviour
    /// 外部调用只能看到 IUnRegister
    /// </summary>
    public static class OnCollisionEnter2DEventTriggerExtension
    {
        /// <summary>
        /// 注册 OnCollisionEnter2D 事件
        /// </summary>
        public static IUnRegister OnCollisionEnter2DEvent<T>(this T self, Action<Collision2D> onCollisionEnter2D)
            where T : Component
        {
            // Both overloads share a single trigger component per GameObject, added on first
            // registration.
            return self.GetOrAddComponent<OnCollisionEnter2DEventTrigger>().OnCollisionEnter2DEvent
                .Register(onCollisionEnter2D);
        }

        /// <summary>
        /// 注册 OnCollisionEnter2D 事件
        /// </summary>
        public static IUnRegister OnCollisionEnter2DEvent(this GameObject self, Action<Collision2D> onCollisionEnter2D)
        {
            return self.GetOrAddComponent<OnCollisionEnter2DEventTrigger>().OnCollisionEnter2DEvent
                .Register(onCollisionEnter2D);
        }
    }
}
