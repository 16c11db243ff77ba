/*
 * Abstract panel base on top of UIBase that adds listener registration, focus tracking, close
 * notification and delayed destruction. Open runs the ProOpen hook and then the base open, and
 * re-registers listeners. Show brings the panel to the front of its siblings and takes focus, and
 * Hide removes listeners and drops focus. Close hides the panel, clears UIManager's current panel
 * if it is this one, and wakes everything waiting in UIClosed. A hidden panel can be queued with
 * AddDelayDestroy so UIManager destroys it after DelayDestroyTime, and RemoveDestroyTimerEntity
 * cancels that.
 */
using System;
using Bramevan.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevan.Mono
{
    /// <summary>
    /// UI面板基类，提供ECS支持和UI生命周期管理，继承自UIBase
    /// 主要功能：
    /// 1. UI面板的生命周期管理（打开、关闭、显示、隐藏）
    /// 2. 焦点管理和输入事件分发
    /// 3. 异步加载和销毁延迟管理
    /// 4. 动画控制和事件系统集成
    /// </summary>
    public abstract class UIPanel : UIBase
    {
        /// <summary>
        /// 是否已关闭标志
        /// 当UI被完全销毁后设为true，防止重复关闭操作
        /// </summary>
        public bool IsClose;

        /// <summary>
        /// UI面板名称
        /// 在UI管理器中唯一标识该UI面板的名称
        /// </summary>
        public string uiName;

        /// <summary>
        /// 销毁定时器实体
        /// 用于延迟销毁UI时的定时器管理
        /// </summary>
        public TimerEntity DestroyTimerEntity;

        /// <summary>
        /// UI面板的基础层级图形组件
        /// 用于层级排序的底部图形引用，弹窗黑色透显图为父节点的第一个Image
        /// </summary>
        protected Graphic _graphic;

        /// <summary>
        /// 是否显示自定义背景面板
        /// 控制背景面板的显示状态
        /// </summary>
        public bool IsShowCustomBGPanel;

        /// <summary>
        /// 焦点状态标志
        /// 标识当前UI是否为打开最深层级的UI，影响输入事件的分发
        /// </summary>
        public bool isFocus;

        /// <summary>
        /// 是否为全屏UI
        /// 全屏UI会隐藏底层的其他UI界面
        /// </summary>
        public bool isFullUI;

        /// <summary>
        /// 是否为面包屑导航栏面板
        /// 标识该UI是否为导航栏界面
        /// </summary>
        public bool IsBreadcrumbBarPanel;

        /// <summary>
        /// 面板名称
        /// 面板的显示名称或标识
        /// </summary>
        public string PanelName;

        /// <summary>
        /// 延迟销毁时间（毫秒）
        /// 控制UI隐藏后距离真正销毁的时间间隔
        /// </summary>
        public int DelayDestroyTime = 5000;

        /// <summary>
        /// 是否显示应用栏
        /// 控制UI打开时是否显示顶部的应用栏
        /// </summary>
        public bool IsShowAppBar = true;

        /// <summary>
        /// 关闭状态任务
        /// 用于等待UI关闭完成的异步任务
        /// </summary>
        private CTask _closedTask;

        /// <summary>
        /// 关闭回调行为
        /// UI关闭时执行的回调函数集合
        /// </summary>
        private Action _closedCallback;

        /// <summary>
        /// 事件添加抽象方法
        /// 子类必须实现此方法来添加必要的事件监听器
        /// </summary>
        protected abstract void AddEvent();
        
        /// <summary>
        /// 事件删除抽象方法
        /// 子类必须实现此方法来移除事件监听器
        /// </summary>
        protected abstract void DelEvent();

        /// <summary>
        /// 获取UI层级的最深基础图形组件
        /// 用于确定UI的层级关系和排序
        /// </summary>
        /// <returns>最深层的Graphic组件，如果没有则返回null</returns>
        public Graphic minDepth
        {
            // Returns null when no pool object is attached. Otherwise it searches once and reuses
            // the cached _graphic afterwards. A null result is not kept, so the search repeats on
            // each call until a graphic turns up.
            get
            {
                if (GObjectPoolInterface == null) return null;
                if (_graphic == null)
                {
                    _graphic = GetGraphic(GObjectPoolInterface.transform);
                }
                if (_graphic != null)
                {
                    return _graphic;
                }
                return null;
            }
        }

        /// <summary>
        /// 递归获取指定Transform下的Graphic层级结构
        /// 遍历子对象寻找最低的Graphic组件用于层级计算
        /// </summary>
        /// <param name="transform">要遍历的Transform组件</param>
        /// <returns>找到的最低一层Graphic组件，没有则返回null</returns>
        Graphic GetGraphic(Transform transform)
        {
            // Only the first active child at each level is followed. If it has a Graphic, that is
            // returned; if not, the search descends into its children; if it has neither, the
            // search stops and skips later siblings. Example: under root, inactive A and active B
            // without a Graphic, where B holds active C with an Image, the result is C's Image.
            // Each component checked is written into _graphic along the way.
            var count = transform.childCount;
            for (var i = 0; i < count; i++)
            {
                var child = transform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    _graphic = child.GetComponent<Graphic>();
                    if (_graphic != null)
                    {
                        return _graphic;
                    }

                    if (child.childCount > 0)
                    {
                        return GetGraphic(child);
                    }

                    break;
                }
            }

            return null;
        }

        /// <summary>
        /// 异步设置UI关联的GameObject
        /// 管理UI的RectTransform组件和尺寸设置
        /// </summary>
        /// <param name="gObjectPoolInterface">UI对应的GameObject实例</param>
        /// <returns>异步操作任务</returns>
        public override async CTask SetUIGameObject(GameObject gObjectPoolInterface)
        {
            await base.SetUIGameObject(gObjectPoolInterface);
            if (isFocus)
            {
                // For focus panels, zero offsets make the RectTransform exactly fill its anchor
                // rectangle.
                GObjectPoolInterface.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                GObjectPoolInterface.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            }

            // Every panel then takes UIManager's shared sizeDelta, whether or not it has focus.
            transform.sizeDelta = UIManager.Instance.sizeDelta;
        }

        /// <summary>
        /// 异步打开UI面板
        /// 执行完整的UI打开流程：事件初始化、资源加载、界面显示、动画播放
        /// </summary>
        /// <returns>异步操作任务</returns>
        public override async CTask Open()
        {
            // ProOpen finishes before the base open starts, so subclass preparation is complete
            // first.
            await ProOpen();
            await base.Open();
            // Removing listeners before adding them means a panel opened again without a Hide
            // keeps one set, provided DelEvent undoes AddEvent. Clearing IsClose re-arms Close,
            // which returns early while the flag is set.
            DelEvent();
            IsClose = false;
            AddEvent();
        }

        /// <summary>
        /// UI处理前的初始化虚拟方法
        /// 子类可以重写此方法以执行自定义的初始化逻辑
        /// </summary>
        /// <returns>异步操作任务</returns>
        protected virtual async CTask ProOpen()
        {
        }

        /// <summary>
        /// UI销毁时的清理方法
        /// 负责移除事件监听和清理相关资源
        /// </summary>
        protected override void OnDestroy()
        {
            DelEvent(); // 删除事件监听
        }

        /// <summary>
        /// 播放UI显示动画
        /// 根据动画组件的配置执行相应的显示动画
        /// </summary>
        public override void ShowAnimator()
        {
            // A new task is created on each call and any pending open timer is removed, so a timer
            // from an earlier show cannot re-enable input or complete the new task part-way
            // through.
            showcCTask = CTask.Create(true);
            TimerComponent.Instance.Remove(openTimerEntity);
            // 检查是否有动画组件且启用了动画效果
            if (Animator != null && isActiveAnima)
            {
                // 如果有设置动画时长，执行动画
                if (_openAnimationTimeCount > 0)
                {
                    UIManager.Instance.SetEventSystemEnable(false); // 禁用事件系统用鼠标点击
                    Animator.Play("open");
                    // Advancing the Animator by 0.01 s applies the open state immediately instead
                    // of at the next Animator update.
                    Animator.Update(0.01f);
                    // Input stays off for _openAnimationTimeCount. After that it is restored and
                    // showcCTask completes, so awaiters resume only after the animation time.
                    openTimerEntity = TimerComponent.Instance.AddTimer(_openAnimationTimeCount, () =>
                    {
                        UIManager.Instance.SetEventSystemEnable(true); // 完成后启用事件系统
                        showcCTask.SetResult();
                    }, 1, null);
                }
                else
                {
                    // With no duration set, or no active Animator, the task completes at once so
                    // awaiters do not hang.
                    showcCTask.SetResult();
                }
            }
            else
            {
                showcCTask.SetResult();
            }
        }

        /// <summary>
        /// 异步显示UI面板
        /// 重新激活UI显示，更新焦点状态和事件监听
        /// </summary>
        /// <returns>异步操作任务</returns>
        public override async CTask Show()
        {
            await base.Show();
            DelEvent(); // 移除旧的事件监听
            IsClose = false;
            AddEvent(); // 添加新的事件监听
            // The last sibling is drawn above the other UI under the same parent, because Unity UI
            // renders later siblings on top.
            GObjectPoolInterface.transform.SetAsLastSibling();

            // Focus is taken only after listeners are back and the panel is in front.
            await GetFocus();
        }

        /// <summary>
        /// 背景回调函数
        /// 子类可以重写此方法以执行背景相关的操作
        /// </summary>
        public virtual void BackgroundCallBack()
        {
        }

        /// <summary>
        /// 是否需要隐藏背景面板
        /// 控制全屏UI是否应该隐藏底层的背景UI
        /// </summary>
        /// <returns>true表示隐藏背景面板，false表示显示背景面板</returns>
        public virtual bool IsHindBackground()
        {
            return true;
        }

        /// <summary>
        /// 获得UI焦点的虚拟方法（获得UI焦点，当前为最深层的悬浮ui）
        /// 当UI成为当前焦点时会被调用，子类可以在此方法中添加特定的焦点获得逻辑
        /// 例如更新UI状态、刷新数据、播放焦点动画等
        /// </summary>
        /// <returns>异步操作任务</returns>
        public virtual async CTask GetFocus()
        {
            // Only panels flagged isFocus become UIManager's current panel; others leave it
            // unchanged.
            if (isFocus)
            {
                UIManager.Instance.currOpenPanel = this;
            }
        }

        /// <summary>
        /// 失去UI焦点的虚拟方法（失去焦点的UI）
        /// 当UI失去当前焦点时会被调用，子类可以在此方法中添加特定的失去焦点逻辑
        /// 例如保存当前状态、暂停某些功能、播放失去焦点动画等
        /// </summary>
        /// <returns>异步操作任务</returns>
        public virtual async CTask LoseFocus()
        {
        }

        /// <summary>
        /// 关闭UI面板
        /// 最终销毁UI，更新当前打开面板的状态
        /// </summary>
         public virtual async void Close()
        {
            // A second Close is ignored until Open or Show clears IsClose.
            if (IsClose) return;
            // Callbacks queued through UIClosed run before the panel hides and are dropped
            // afterwards, so each runs at most once.
            _closedCallback?.Invoke();
            _closedCallback = null;
            Hide();
            IsClose = true;
            // Index 0 puts the closed panel beneath its siblings, the reverse of Show.
            GObjectPoolInterface?.transform.SetSiblingIndex(0);
            if (this == UIManager.Instance.currOpenPanel)
            {
                UIManager.Instance.currOpenPanel = null;
            }
            // Waiters are released last, after the flag and the current panel are updated. Close
            // then resets the task, so a later UIClosed waits for the next close.
            _closedTask?.SetResult();
            _closedTask = null;
        }
        
        /// <summary>
        /// 隐藏UI面板
        /// </summary>
        public override async void Hide()
        {
            // Listeners go before LoseFocus runs. Hide leaves IsClose unset, so a hidden panel can
            // still be closed.
            base.Hide();
            DelEvent();
            await LoseFocus();
        }

        /// <summary>
        /// 等待UI关闭的异步方法
        /// 可以在UI关闭后执行指定的回调函数
        /// </summary>
        /// <param name="action">关闭后要执行的回调函数</param>
        /// <returns>异步操作任务</returns>
        public async CTask UIClosed(Action action = null)
        {
            // Every caller awaits the same pending task, and callbacks accumulate.
            _closedTask ??= CTask.Create(false);
            // Adding a null action changes nothing, so UIClosed() simply waits.
            _closedCallback += action;
            await _closedTask;
        }
        
        /// <summary>
        /// 添加延迟销毁，等到一定时间后销毁
        /// </summary>
        public void AddDelayDestroy()
        {
            RemoveDestroyTimerEntity();//隐藏界面再打开立刻关闭，仅销毁定时器不隐藏面板
            
            // With the default of 5000 ms, UIManager destroys the panel five seconds after this
            // call unless the timer is removed first. The field is cleared inside the callback
            // before the destroy.
            DestroyTimerEntity=TimerComponent.Instance.AddTimer(DelayDestroyTime, ()=>
            {
                DestroyTimerEntity = null;
                UIManager.Instance.DestroyUIPanel(this);
            }, 1,null);
        }
        
        /// <summary>
        /// 移除延迟销毁
        /// </summary>
        public void RemoveDestroyTimerEntity()
        {
            if (DestroyTimerEntity != null)
            {
                TimerComponent.Instance.Remove(DestroyTimerEntity.ID);
            }
        }
    }
}
