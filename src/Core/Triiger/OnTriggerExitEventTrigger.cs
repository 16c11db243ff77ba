using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    /// <summary>
    /// OnTriggerExitEventTrigger 组件，为 GameObject 提供事件支持
    /// 所有继承了 Component 的类都可以通过扩展方法触发 OnTriggerExitEvent 事件
    /// </summary>
    public class OnTriggerExitEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Needs a collider marked isTrigger, and a Rigidbody on one of the two objects.
        /// </summary>
        private void OnTriggerExit(Collider collider)
        {
            OnTriggerExitEvent.Trigger(collider);
        }

        public readonly EasyEvent<Collider> OnTriggerExitEvent = new EasyEvent<Collider>();
    }

    /// <summary>
    /// 事件拓展方法
    /// 避免引用 MonoBehaviour
    /// 外部调用只能看到 IUnRegister
    /// </summary>
    public static class OnTriggerExitEventTriggerExtension
    {
        /// <summary>
        /// 注册 OnTriggerExit 事件
        /// </summary>
        public static IUnRegister OnTriggerExitEvent<T>(this T self, Action<Collider> onTriggerExit)
            where T : Component
        {
            // Both overloads share a single trigger component per GameObject, added on first
            // registration.
            return self.GetOrAddComponent<OnTriggerExitEventTrigger>().OnTriggerExitEvent.Register(onTriggerExit);
        }

        /// <summary>
        /// 注册 OnTriggerExit 事件
        /// </summary>
        public static IUnRegister OnTriggerExitEvent(this GameObject self, Action<Collider> onTriggerExit)
        {
            return self.GetOrAddComponent<OnTriggerExitEventTrigger>().OnTriggerExitEvent.Register(onTriggerExit);
        }
    }
}
