using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    /// <summary>
    /// OnCollisionStayEventTrigger 组件，为 GameObject 提供事件支持
    /// 所有继承了 Component 的类都可以通过扩展方法触发 OnCollisionStayEvent 事件
    /// </summary>
    public class OnCollisionStayEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Sent every physics step while contact lasts, so handlers run at the fixed-step rate.
        /// </summary>
        private void OnCollisionStay(Collision col)
        {
            OnCollisionStayEvent.Trigger(col);
        }

        public readonly EasyEvent<Collision> OnCollisionStayEvent = new EasyEvent<Collision>();
    }

    /// <summary>
    /// 事件拓展方法
    /// 避免引用 MonoBehaviour
    /// 外部调用只能看到 IUnRegister
    /// </summary>
    public static class OnCollisionStayEventTriggerExtension
    {
        /// <summary>
        /// 注册 OnCollisionStay 事件
        /// </summary>
        public static IUnRegister OnCollisionStayEvent<T>(this T self, Action<Collision> onCollisionStay)
            where T : Component
        {
            // Both overloads share a single trigger component per GameObject, added on first
            // registration.
            return self.GetOrAddComponent<OnCollisionStayEventTrigger>().OnCollisionStayEvent
                .Register(onCollisionStay);
        }

        /// <summary>
        /// 注册 OnCollisionStay 事件
        /// </summary>
        public static IUnRegister OnCollisionStayEvent(this GameObject self, Action<Collision> onCollisionStay)
        {
            return self.GetOrAddComponent<OnCollisionStayEventTrigger>().OnCollisionStayEvent
                .Register(onCollisionStay);
        }
    }
}
