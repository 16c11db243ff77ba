using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    /// <summary>
    /// OnCollisionExit2DEventTrigger 组件，为 GameObject 提供事件支持
    /// 所有继承了 Component 的类都可以通过扩展方法触发 OnCollisionExit2DEvent 事件
    /// </summary>
    public class OnCollisionExit2DEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Unity sends this only when the contact involved a Rigidbody2D. It also fires when a
        /// collider is removed mid-contact.
        /// </summary>
        private void OnCollisionExit2D(Collision2D col)
        {
            OnCollisionExit2DEvent.Trigger(col);
        }

        public readonly EasyEvent<Collision2D> OnCollisionExit2DEvent = new EasyEvent<Collision2D>();
    }

    /// <summary>
    /// 事件拓展方法
    /// 避免引用 MonoBehaviour
    /// 外部调用只能看到 IUnRegister
    /// </summary>
    public static class OnCollisionExit2DEventTriggerExtension
    {
        /// <summary>
        /// 注册 OnCollisionExit2D 事件
        /// </summary>
        public static IUnRegister OnCollisionExit2DEvent<T>(this T self, Action<Collision2D> onCollisionExit2D)
            where T : Component
        {
            // Both overloads share a single trigger component per GameObject, added on first
            // registration.
            return self.GetOrAddComponent<OnCollisionExit2DEventTrigger>().OnCollisionExit2DEvent
                .Register(onCollisionExit2D);
        }

        /// <summary>
        /// 注册 OnCollisionExit2D 事件
        /// </summary>
        public static IUnRegister OnCollisionExit2DEvent(this GameObject self, Action<Collision2D> onCollisionExit2D)
        {
            return self.GetOrAddComponent<OnCollisionExit2DEventTrigger>().OnCollisionExit2DEvent
                .Register(onCollisionExit2D);
        }
    }
}
