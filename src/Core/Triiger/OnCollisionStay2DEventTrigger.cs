using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    /// <summary>
    /// OnCollisionStay2DEventTrigger 组件，为 GameObject 提供事件支持
    /// 所有继承了 Component 的类都可以通过扩展方法触发 OnCollisionStay2DEvent 事件
    /// </summary>
    public class OnCollisionStay2DEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Sent every physics step while contact lasts, so handlers run at the fixed-step rate.
        /// </summary>
        private void OnCollisionStay2D(Collision2D col)
        {
            OnCollisionStay2DEvent.Trigger(col);
        }

        public readonly EasyEvent<Collision2D> OnCollisionStay2DEvent = new EasyEvent<Collision2D>();
    }

    /// <summary>
    /// 事件拓展方法
    /// 避免引用 MonoBehaviour
    /// 外部调用只能看到 IUnRegister
    /// </summary>
    public static class OnCollisionStay2DEventTriggerExtension
    {
        /// <summary>
        /// 注册 OnCollisionStay2D 事件
        /// </summary>
        public static IUnRegister OnCollisionStay2DEvent<T>(this T self, Action<Collision2D> onCollisionStay2D)
            where T : Component
        {
            // Both overloads share a single trigger component per GameObject, added on first
            // registration.
            return self.GetOrAddComponent<OnCollisionStay2DEventTrigger>().OnCollisionStay2DEvent
                .Register(onCollisionStay2D);
        }

        /// <summary>
        /// 注册 OnCollisionStay2D 事件
        /// </summary>
        public static IUnRegister OnCollisionStay2DEvent(this GameObject self, Action<Collision2D> onCollisionStay2D)
        {
            return self.GetOrAddComponent<OnCollisionStay2DEventTrigger>().OnCollisionStay2DEvent
                .Register(onCollisionStay2D);
        }
    }
}
