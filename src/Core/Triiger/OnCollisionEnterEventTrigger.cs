using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    /// <summary>
    /// OnCollisionEnterEventTrigger 组件，为 GameObject 提供事件支持
    /// 所有继承了 Component 的类都可以通过扩展方法触发 OnCollisionEnterEvent 事件
    /// </summary>
    public class OnCollisionEnterEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Unity sends this only when at least one of the colliding objects has a non-kinematic
        /// Rigidbody.
        /// </summary>
        private void OnCollisionEnter(Collision col)
        {
            OnCollisionEnterEvent.Trigger(col);
        }

        public readonly EasyEvent<Collision> OnCollisionEnterEvent = new EasyEvent<Collision>();
    }

    /// <summary>
    /// 事件拓展方法
    /// 避免引用 MonoBehaviour
    /// 外部调用只能看到 IUnRegister
    /// </summary>
    public static class OnCollisionEnterEventTriggerExtension
    {
        /// <summary>
        /// 注册 OnCollisionEnter 事件
        /// </summary>
        public static IUnRegister OnCollisionEnterEvent<T>(this T self, Action<Collision> onCollisionEnter)
            where T : Component
        {
            // Both overloads share a single trigger component per GameObject, added on first
            // registration.
            return self.GetOrAddComponent<OnCollisionEnterEventTrigger>().OnCollisionEnterEvent.Register(onCollisionEnter);
        }

        /// <summary>
        /// 注册 OnCollisionEnter 事件
        /// </summary>
        public static IUnRegister OnCollisionEnterEvent(this GameObject self, Action<Collision> onCollisionEnter)
        {
            return self.GetOrAddComponent<OnCollisionEnterEventTrigger>().OnCollisionEnterEvent
                .Register(onCollisionEnter);
        }
    }
}
