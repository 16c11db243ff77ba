using UnityEngine;

namespace Utility
{
    /// <summary>
    /// The shared tween curves, shipped as the asset "GameAnimationCurveLibrary.asset".
    /// </summary>
    public class AnimationCurveLibrary : ScriptableObject
    {
        public AnimationCurve Line = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        /// <summary>
        /// Ease-in exponential: keys on 2^(10t - 10), each with its slope, starting flat at 0.
        /// </summary>
        public AnimationCurve InExpo = new AnimationCurve(
            new Keyframe(0f, 0f, 0f, 0f),
            new Keyframe(0.4f, 0.015625f, 0.1083f, 0.1083f),
            new Keyframe(0.7f, 0.125f, 0.8664f, 0.8664f),
            new Keyframe(1f, 1f, 6.9315f, 6.9315f));
    }
}
