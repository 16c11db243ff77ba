/*
 * Generic tween driven once per frame by Update. CustomInit captures the start value and target.
 * Each Update advances the time, maps it through the tween's AnimationCurve and writes the
 * interpolated value through the setter. Subclasses give the interpolation and return themselves
 * to their own pool on Dispose.
 */
using UnityEngine;

namespace Utility.CTween
{
    /// <summary>
    /// 补间：沿AnimationCurve在Duration内从起始值变到endValue；子类给出插值并放回自己的池子
    /// </summary>
    public abstract class CustomTween<T> : CustomTweener
    {
        private CustomSetter<T> _setter;

        private T _startValue;

        private T _endValue;

        /// <summary>
        /// 目标被销毁后补间被杀掉
        /// </summary>
        private GameObject _target;

        public void CustomInit(CustomGetter<T> getter, CustomSetter<T> setter, T endValue, float duration, GameObject target)
        {
            _setter = setter;
            // The start value is read once here, so later changes to the property do not move the
            // tween's start.
            _startValue = getter();
            _endValue = endValue;
            Duration = duration;
            _target = target;
            // Reset so a tween taken back from the pool can run again.
            _isKilled = false;
        }

        public override void Update()
        {
            if (_isKilled || _isPause || _isComplete)
            {
                return;
            }

            // Unity's == null is also true once the target GameObject is destroyed, so the tween
            // stops instead of writing to a dead object.
            if (_target == null)
            {
                Kill();
                return;
            }

            _curTime += Time.deltaTime;
            // Example: Duration 2, _curTime 1.5 gives t 0.75; on the Line curve a float tween from
            // 0 to 10 then yields 7.5. Past Duration, Min clamps t to 1.
            var value = Lerp(_startValue, _endValue, AnimationCurve.Evaluate(System.Math.Min(_curTime / Duration, 1f)));
            _setter(value);
            OnUpdateAction?.Invoke();
            OnUpdateAndValueAction?.Invoke(value);
            if (_curTime < Duration)
            {
                return;
            }

            if (IsLoop)
            {
                // Restarting at 0 drops the overshoot of the last frame.
                _curTime = 0;
                return;
            }

            _isComplete = true;
            if (AutoDispose)
            {
                // With AutoDispose the completion goes through Kill(true), and OnCompleteAction is
                // not invoked at this point.
                Kill(true);
            }
            else
            {
                OnCompleteAction?.Invoke();
            }
        }

        protected abstract T Lerp(T start, T end, float t);

        //清空状态，子类放回池子
        public override void Dispose()
        {
            base.Dispose();
            _setter = null;
            _target = null;
            // A reused tween starts from the linear curve unless it is given another.
            AnimationCurve = CustomTweenManager.AnimationCurveLibrary.Line;
        }
    }
}
