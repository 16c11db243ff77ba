/*
 * Float tween whose interpolation is a plain linear blend and whose Dispose returns it to the
 * float tween pool.
 */
using UnityEngine;

namespace Utility.CTween
{
    /// <summary>
    /// float补间：沿AnimationCurve在Duration内从起始值变到endValue
    /// </summary>
    public class CustomFloatTween : CustomTween<float>
    {
        protected override float Lerp(float start, float end, float t)
        {
            // Example: start 2, end 10 and t 0.25 give 4; a curve value above 1 extrapolates past
            // end.
            return start + (end - start) * t;
        }

        //清空状态并放回池子
        public override void Dispose()
        {
            base.Dispose();
            CustomTweenManager.FloatRecycle(this);
            // Runs after base.Dispose, so the tween is queued for reuse with its setter, target
            // and curve already reset.
            CustomTweenManager.FloatTweenPool.Enqueue(this);
        }
    }
}
