using UnityEngine;

namespace Utility.CTween
{
    /// <summary>
    /// Vector2补间：沿AnimationCurve在Duration内从起始值变到endValue
    /// </summary>
    public class CustomVectorTween : CustomTweener
    {
        private CustomSetter<Vector2> _setter;

        private Vector2 _startValue;

        private Vector2 _endValue;

        /// <summary>
        /// 目标被销毁后补间被杀掉
        /// </summary>
        private GameObject _target;

        public void CustomInit(CustomGetter<Vector2> getter, CustomSetter<Vector2> setter, Vector2 endValue, float duration, GameObject target)
        {
            _setter = setter;
            _startValue = getter();
            _endValue = endValue;
            Duration = duration;
            _target = target;
            _isKilled = false;
        }

        public override void Update()
        {
            if (_isKilled || _isPause || _isComplete)
            {
                return;
            }

            if (_target == null)
            {
                Kill();
                return;
            }

            _curTime += Time.deltaTime;
            var value = _startValue + (_endValue - _startValue) * AnimationCurve.Evaluate(System.Math.Min(_curTime / Duration, 1f));
            _setter(value);
            OnUpdateAction?.Invoke();
            OnUpdateAndValueAction?.Invoke(value);
            if (_curTime < Duration)
            {
                return;
            }

            if (IsLoop)
            {
                _curTime = 0;
                return;
            }

            _isComplete = true;
            if (AutoDispose)
            {
                Kill(true);
            }
            else
            {
                OnCompleteAction?.Invoke();
            }
        }

        //清空状态并放回池子
        public override void Dispose()
        {
            base.Dispose();
            _setter = null;
            _target = null;
            AnimationCurve = CustomTweenManager.AnimationCurveLibrary.Line;
            CustomTweenManager.VectorRecycle(this);
            CustomTweenManager.VectorTweenPool.Enqueue(this);
        }
    }
}
