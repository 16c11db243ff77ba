using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    /// <summary>
    /// OnCollisionExitEventTrigger 组件，为 GameObject 提供事件支持
    /// 所有继承了 Component 的类都可以通过扩展方法触发 OnCollisionExitEvent 事件
    /// </summary>
    public class OnCollisionExitEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Unity sends this only when at least one of the two objects has a non-kinematic
        /// Rigidbody.
        /// </summary>
        private void OnCollisionExit(Collision col)
        {
            OnCollisionExitEvent.Trigger(col);
        }

        public readonly EasyEvent<Collision> OnCollisionExitEvent = new EasyEvent<Collision>();
    }

    /// <summary>
    /// 事件拓展方法
    /// 避免引用 MonoBehaviour
    /// 外部调用只能看到 IUnRegister
    /// </summary>
    public static class OnCollisionExitEventTriggerExtension
    {
        /// <summary>
        /// 注册 OnCollisionExit 事件
        /// </summary>
        public static IUnRegister OnCollisionExitEvent<T>(this T self, Action<Collision> onCollisionExit)
            where T : Component
        {
            // Both overloads share a single trigger component per GameObject, added on first
            // registration.
            return self.GetOrAddComponent<OnCollisionExitEventTrigger>().OnCollisionExitEvent
                .Register(onCollisionExit);
        }

        /// <summary>
        /// 注册 OnCollisionExit 事件
        /// </summary>
        public static IUnRegister OnCollisionExitEvent(this GameObject self, Action<Collision> onCollisionExit)
        {
            return self.GetOrAddComponent<OnCollisionExitEventTrigger>().OnCollisionExitEvent.Register(onCollisionExit);
        }
    }
}
