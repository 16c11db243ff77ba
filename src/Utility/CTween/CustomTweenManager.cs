/*
 * Static driver for pooled custom tweens. Each To overload takes a tween from the matching pool or
 * creates one, initializes it and adds it to a running list. Update, which Init registers with
 * StaticUpdater's render update, advances every running tween. The Recycle methods take a tween
 * off its running list. Init must run before any tween advances.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;

namespace Utility.CTween
{
    public static class CustomTweenManager
    {
        /// <summary>
        /// Read through AnimationCurveManager's singleton on each access, so it stays null until
        /// that manager's Init has loaded the library.
        /// </summary>
        public static AnimationCurveLibrary AnimationCurveLibrary => Singleton<UITool.AnimationCurveManager>.Instance.AnimationCurveLibrary;

        private static int FPS = 30;

        public static List<CustomVectorTween> RuningVectorTweens = new List<CustomVectorTween>();

        public static Queue<CustomVectorTween> VectorTweenPool = new Queue<CustomVectorTween>();

        public static List<CustomFloatTween> RuningFloatTweens = new List<CustomFloatTween>();

        public static Queue<CustomFloatTween> FloatTweenPool = new Queue<CustomFloatTween>();

        public static void Init()
        {
            StaticUpdater.Instance.AddRenderUpdateCallBack(Update);
        }

        /// <summary>
        /// Pooled and new tweens both go through CustomInit with the getter, setter, end value,
        /// duration and target.
        /// </summary>
        public static CustomVectorTween To(CustomGetter<Vector2> getter, CustomSetter<Vector2> setter, Vector2 endValue, float duration, GameObject target)
        {
            CustomVectorTween tween;

            if (VectorTweenPool.Count > 0)
            {
                tween = VectorTweenPool.Dequeue();
            }
            else
            {
                tween = new CustomVectorTween();
            }

            tween.CustomInit(getter, setter, endValue, duration, target);

            RuningVectorTweens.Add(tween);

            return tween;
        }

        public static CustomFloatTween To(CustomGetter<float> getter, CustomSetter<float> setter, float endValue, float duration, GameObject target)
        {
            CustomFloatTween tween;

            if (FloatTweenPool.Count > 0)
            {
                tween = FloatTweenPool.Dequeue();
            }
            else
            {
                tween = new CustomFloatTween();
            }

            tween.CustomInit(getter, setter, endValue, duration, target);

            RuningFloatTweens.Add(tween);

            return tween;
        }

        /// <summary>
        /// Every vector tween is updated before any float tween in each frame.
        /// </summary>
        public static void Update()
        {
            // Walked backward, so a tween that removes itself during Update skips no other one.
            for (int i = RuningVectorTweens.Count - 1; i >= 0; i--)
            {
                RuningVectorTweens[i].Update();
            }

            for (int i = RuningFloatTweens.Count - 1; i >= 0; i--)
            {
                RuningFloatTweens[i].Update();
            }
        }

        /// <summary>
        /// Removes by reference; a tween not in the list is ignored.
        /// </summary>
        public static void VectorRecycle(CustomVectorTween customVectorTween)
        {
            RuningVectorTweens.Remove(customVectorTween);
        }

        public static void FloatRecycle(CustomFloatTween customFloatTween)
        {
            RuningFloatTweens.Remove(customFloatTween);
        }

    }
}
