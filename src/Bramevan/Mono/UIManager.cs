/*
 * Singleton holding shared UI state: the panel size, the focused panel and an input-enabled flag.
 * It also tears panels down through UIBase's internal Destroy.
 */
using UnityEngine;
using Utility;

namespace Bramevan.Mono
{
    /// <summary>
    /// UI管理器
    /// </summary>
    public class UIManager : Singleton<UIManager>
    {
        /// <summary>
        /// 界面尺寸
        /// </summary>
        public Vector2 sizeDelta;

        /// <summary>
        /// 当前获得焦点的界面
        /// </summary>
        public UIPanel currOpenPanel;

        /// <summary>
        /// UI输入是否可用
        /// </summary>
        public bool isEventSystemEnable = true;

        public void SetEventSystemEnable(bool isEnable)
        {
            isEventSystemEnable = isEnable;
        }

        //执行界面的OnDestroy并销毁其GameObject
        public void DestroyUIPanel(UIBase panel)
        {
            // Runs the panel's OnDestroy and then destroys its GameObject.
            panel.Destroy();
        }
    }
}
