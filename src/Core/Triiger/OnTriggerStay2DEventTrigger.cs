using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    /// <summary>
    /// OnTriggerStay2DEventTrigger 组件，为 GameObject 提供事件支持
    /// 所有继承了 Component 的类都可以通过扩展方法触发 OnTriggerStay2DEvent 事件
    /// </summary>
    public class OnTriggerStay2DEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Called every physics step while the overlap lasts, so handlers run at the fixed-step
        /// rate.
        /// </summary>
        private void OnTriggerStay2D(Collider2D collider)
        {
            OnTriggerStay2DEvent.Trigger(collider);
        }

        public readonly EasyEvent<Collider2D> OnTriggerStay2DEvent = new EasyEvent<Collider2D>();
    }

    /// <summary>
    /// 事件拓展方法
    /// 避免引用 MonoBehaviour
    /// 外部调用只能看到 IUnRegister
    /// </summary>
    public static class OnTriggerStay2DEventTriggerExtension
    {
        /// <summary>
        /// 注册 OnTriggerStay2D 事件
        /// </summary>
        public static IUnRegister OnTriggerStay2DEvent<T>(this T self, Action<Collider2D> onTriggerStay2D)
            where T : Component
        {
            // Both overloads share a single trigger component per GameObject, added on first
            // registration.
            return self.GetOrAddComponent<OnTriggerStay2DEventTrigger>().OnTriggerStay2DEvent
                .Register(onTriggerStay2D);
        }

        /// <summary>
        /// 注册 OnTriggerStay2D 事件
        /// </summary>
        public static IUnRegister OnTriggerStay2DEvent(this GameObject self, Action<Collider2D> onTriggerStay2D)
        {
            return self.GetOrAddComponent<OnTriggerStay2DEventTrigger>().OnTriggerStay2DEvent
                .Register(onTriggerStay2D);
        }
    }
}
