/*
 * Vector2 tween whose Dispose resets the base state, then recycles this object and queues it in
 * the manager's vector pool for reuse.
 */
using UnityEngine;

namespace Utility.CTween
{
    /// <summary>
    /// Vector2补间：沿AnimationCurve在Duration内从起始值变到endValue
    /// </summary>
    public class CustomVectorTween : CustomTween<Vector2>
    {
        protected override Vector2 Lerp(Vector2 start, Vector2 end, float t)
        {
            // Not clamped, so t = 1.5 from (0,0) to (2,0) gives (3,0).
            return start + (end - start) * t;
        }

        //清空状态并放回池子
        public override void Dispose()
        {
            base.Dispose();
            CustomTweenManager.VectorRecycle(this);
            CustomTweenManager.VectorTweenPool.Enqueue(this);
        }
    }
}
