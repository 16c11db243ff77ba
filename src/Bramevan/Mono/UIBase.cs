/*
 * Base class for a UI panel. SetUIGameObject caches the GameObject, RectTransform and Animator.
 * Open and Show activate the object, call the subclass's ShowAnimator, and await the showcCTask it
 * provides. Destroy, called by UIManager, runs the subclass cleanup before destroying the
 * GameObject.
 */
using Bramevan.Core;
using UnityEngine;

namespace Bramevan.Mono
{
    /// <summary>
    /// UI基类：持有界面的GameObject、RectTransform和Animator，负责显示与隐藏
    /// </summary>
    public abstract class UIBase
    {
        /// <summary>
        /// 界面的GameObject
        /// </summary>
        public GameObject GObjectPoolInterface;

        public RectTransform transform;

        public Animator Animator;

        /// <summary>
        /// 是否播放打开动画
        /// </summary>
        public bool isActiveAnima = true;

        /// <summary>
        /// 打开动画时长（毫秒），期间禁用输入
        /// </summary>
        protected int _openAnimationTimeCount;

        protected TimerEntity openTimerEntity;

        /// <summary>
        /// 显示动画完成的任务，由ShowAnimator创建
        /// </summary>
        protected CTask showcCTask;

        /// <summary>
        /// Must run before Open, Show or Destroy, which use GObjectPoolInterface.
        /// </summary>
        public virtual async CTask SetUIGameObject(GameObject gObjectPoolInterface)
        {
            GObjectPoolInterface = gObjectPoolInterface;
            transform = gObjectPoolInterface.GetComponent<RectTransform>();
            Animator = gObjectPoolInterface.GetComponent<Animator>();
        }

        public virtual async CTask Open()
        {
            GObjectPoolInterface.SetActive(true);
            // ShowAnimator must assign showcCTask, because awaiting a null task throws; the await
            // ends when that task completes.
            ShowAnimator();
            await showcCTask;
        }

        public virtual async CTask Show()
        {
            GObjectPoolInterface.SetActive(true);
            ShowAnimator();
            await showcCTask;
        }

        public virtual void Hide()
        {
            // Lets Hide be called before SetUIGameObject or after the object is gone without
            // throwing.
            if (GObjectPoolInterface != null)
            {
                GObjectPoolInterface.SetActive(false);
            }
        }

        public abstract void ShowAnimator();

        protected abstract void OnDestroy();

        //由UIManager销毁
        internal void Destroy()
        {
            // OnDestroy runs first so the subclass can still reach its GameObject during cleanup.
            OnDestroy();
            Object.Destroy(GObjectPoolInterface);
        }
    }
}
