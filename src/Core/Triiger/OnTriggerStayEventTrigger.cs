using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    /// <summary>
    /// OnTriggerStayEventTrigger 组件，为 GameObject 提供事件支持
    /// 所有继承了 Component 的类都可以通过扩展方法触发 OnTriggerStayEvent 事件
    /// </summary>
    public class OnTriggerStayEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Called every physics step while the overlap lasts, so handlers run at the fixed-step
        /// rate.
        /// </summary>
        private void OnTriggerStay(Collider collider)
        {
            OnTriggerStayEvent.Trigger(collider);
        }

        public readonly EasyEvent<Collider> OnTriggerStayEvent = new EasyEvent<Collider>();
    }

    /// <summary>
    /// 事件拓展方法
    /// 避免引用 MonoBehaviour
    /// 外部调用只能看到 IUnRegister
    /// </summary>
    public static class OnTriggerStayEventTriggerExtension
    {
        /// <summary>
        /// 注册 OnTriggerStay 事件
        /// </summary>
        public static IUnRegister OnTriggerStayEvent<T>(this T self, Action<Collider> onTriggerStay)
            where T : Component
        {
            // Both overloads share a single trigger component per GameObject, added on first
            // registration.
            return self.GetOrAddComponent<OnTriggerStayEventTrigger>().OnTriggerStayEvent.Register(onTriggerStay);
        }

        /// <summary>
        /// 注册 OnTriggerStay 事件
        /// </summary>
        public static IUnRegister OnTriggerStayEvent(this GameObject self, Action<Collider> onTriggerStay)
        {
            return self.GetOrAddComponent<OnTriggerStayEventTrigger>().OnTriggerStayEvent.Register(onTriggerStay);
        }
    }
}
