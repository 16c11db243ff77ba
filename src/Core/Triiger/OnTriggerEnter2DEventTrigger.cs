using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    /// <summary>
    /// OnTriggerEnter2DEventTrigger 组件，为 GameObject 提供事件支持
    /// 所有继承了 Component 的类都可以通过扩展方法触发 OnTriggerEnter2DEvent 事件
    /// </summary>
    public class OnTriggerEnter2DEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Needs a collider marked isTrigger, and a Rigidbody2D on one of the two objects.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collider)
        {
            OnTriggerEnter2DEvent.Trigger(collider);
        }

        public readonly EasyEvent<Collider2D> OnTriggerEnter2DEvent = new EasyEvent<Collider2D>();
    }

    /// <summary>
    /// 事件拓展方法
    /// 避免引用 MonoBehaviour
    /// 外部调用只能看到 IUnRegister
    /// </summary>
    public static class OnTriggerEnter2DEventTriggerExtension
    {
        /// <summary>
        /// 注册 OnTriggerEnter2D 事件
        /// </summary>
        public static IUnRegister OnTriggerEnter2DEvent<T>(this T self, Action<Collider2D> onTriggerEnter2D)
            where T : Component
        {
            // Both overloads share a single trigger component per GameObject, added on first
            // registration.
            return self.GetOrAddComponent<OnTriggerEnter2DEventTrigger>().OnTriggerEnter2DEvent
                .Register(onTriggerEnter2D);
        }

        /// <summary>
        /// 注册 OnTriggerEnter2D 事件
        /// </summary>
        public static IUnRegister OnTriggerEnter2DEvent(this GameObject self, Action<Collider2D> onTriggerEnter2D)
        {
            return self.GetOrAddComponent<OnTriggerEnter2DEventTrigger>().OnTriggerEnter2DEvent
                .Register(onTriggerEnter2D);
        }
    }
}
