/*
 * Extension methods that return a component of type T from a GameObject, or from a component's
 * GameObject, adding one first when none exists.
 */
using UnityEngine;

namespace Core.Triiger
{
    /// <summary>
    /// 组件扩展方法
    /// </summary>
    public static class ComponentExtension
    {
        //获取组件，没有则添加
        public static T GetOrAddComponent<T>(this GameObject self) where T : Component
        {
            var component = self.GetComponent<T>();
            // Unity's overloaded == null is true when GetComponent finds no T.
            if (component == null)
            {
                component = self.AddComponent<T>();
            }

            return component;
        }

        public static T GetOrAddComponent<T>(this Component self) where T : Component
        {
            return self.gameObject.GetOrAddComponent<T>();
        }
    }
}
