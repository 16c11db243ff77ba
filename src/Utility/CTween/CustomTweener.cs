/*
 * Base state for custom tweens: easing curve, callbacks, duration, and the loop, pause and kill
 * flags. Subclasses override Update, which the manager calls each frame. Kill can run the
 * completion callback and then calls Dispose to reset fields.
 */
using System;
using UnityEngine;

namespace Utility.CTween
{
    public class CustomTweener
    {
        /// <summary>
        /// Read from the library when the tween is constructed, so AnimationCurveManager.Init must
        /// finish before any tween is created.
        /// </summary>
        public AnimationCurve AnimationCurve = CustomTweenManager.AnimationCurveLibrary.Line;
        public Action OnCompleteAction;

        public Action OnUpdateAction;

        public Action<object> OnUpdateAndValueAction;

        public Action OnDestroyAction;

        public float Duration;

        /// <summary>
        /// 自动释放
        /// </summary>
        public bool AutoDispose = true;

        /// <summary>
        /// 循环
        /// </summary>
        public bool IsLoop;

        /// <summary>
        /// 结束
        /// </summary>
        protected bool _isKilled;

        protected bool _isPause;

        protected bool _isComplete;

        protected bool _isPlaying;

        protected float _tempTimer;

        protected float _curTime;

        public bool IsPlaying => _isPlaying;

        public void Pause()
        {
            _isPlaying = false;

            _isPause = true;
        }

        public void Play()
        {
            _isPlaying = true;
        
            _isPause = false;
        }

        /// <summary>
        /// Sets only the pause flag; IsPlaying becomes true only through Play.
        /// </summary>
        public void Start()
        {
            _isPause = true;
        }

        public virtual void Update()
        {
            


        }

        /// <summary>
        /// _isKilled makes a second call return at once. Dispose leaves that flag set.
        /// </summary>
        public async void Kill(bool isComplete = false)
        {
            if (_isKilled)
                return;

            if (isComplete == true)
            {
                OnCompleteAction?.Invoke();
            }

            _isKilled = true;

            Dispose();
        }

        /// <summary>
        /// Resets timing, flags and callbacks and sets AutoDispose back to true. AnimationCurve,
        /// OnDestroyAction, _isPlaying and _isKilled are left unchanged.
        /// </summary>
        public virtual void Dispose()
        {
           
            _tempTimer = default;

            _curTime = default;

            Duration = default;

            _isPause = default;

            _isComplete = default;

            IsLoop = default;

            AutoDispose = true;

            OnCompleteAction = null;

            OnUpdateAction = null;

            OnUpdateAndValueAction = null;


        }
    }
}
