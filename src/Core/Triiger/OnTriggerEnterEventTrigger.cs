/*
 * Turns Unity's 3D OnTriggerEnter callback into an EasyEvent that handlers join through a
 * GameObject extension method.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    /// <summary>
    /// OnTriggerEnterEventTrigger 组件，为 GameObject 提供事件支持
    /// </summary>
    public class OnTriggerEnterEventTrigger : MonoBehaviour
    {
        private void OnTriggerEnter(Collider collider)
        {
            OnTriggerEnterEvent.Trigger(collider);
        }

        public readonly EasyEvent<Collider> OnTriggerEnterEvent = new EasyEvent<Collider>();
    }

    /// <summary>
    /// 事件拓展方法
    /// 避免引用 MonoBehaviour
    /// 外部调用只能看到 IUnRegister
    /// </summary>
    public static class OnTriggerEnterEventTriggerExtension
    {
        /// <summary>
        /// 注册 OnTriggerEnter 事件
        /// </summary>
        public static IUnRegister OnTriggerEnterEvent(this GameObject self, Action<Collider> onTriggerEnter)
        {
            OnTriggerEnterEventTrigger component = self.GetOrAddComponent<OnTriggerEnterEventTrigger>();
            // Close runs on the component's event each time this extension is called, before the
            // new handler is registered; only the GameObject overload exists here, unlike the
            // other trigger extensions.
            component.OnTriggerEnterEvent.Close();
            return component.OnTriggerEnterEvent.Register(onTriggerEnter);
        }
    }
}
