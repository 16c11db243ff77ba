/*
 * Chainable extension methods for CustomTweener and its subclasses. Each one sets one option on
 * the tween and returns the same instance typed as T, so calls chain without casts.
 */
using System;
using UnityEngine;

namespace Utility.CTween
{
    public static class CustomTweenEX
    {
        public enum CustomAnimationCurve
        {
            Line = 0,
            InExpo = 1,
        }
        #region 曲线
        /// <summary>
        /// Takes the curve from the shared AnimationCurveLibrary. An unlisted enum value leaves the
        /// current curve unchanged.
        /// </summary>
        public static T SetEase<T>(this T t, CustomAnimationCurve ease)
          where T : CustomTweener
        {
            switch (ease)
            {
                case CustomAnimationCurve.Line:

                    t.AnimationCurve = CustomTweenManager.AnimationCurveLibrary.Line;

                    break;

                case CustomAnimationCurve.InExpo:

                    t.AnimationCurve = CustomTweenManager.AnimationCurveLibrary.InExpo;

                    break;
            }

            return t;
        }
        #endregion

        #region 方法

        /// <summary>
        /// Replaces any earlier completion action. Kill(true) invokes it.
        /// </summary>
        public static T OnComplete<T>(this T t, Action action)
            where T : CustomTweener
        {
            t.OnCompleteAction = action;

            return t;
        }

        /// <summary>
        /// 动画循环
        /// </summary>
        public static T SetLoop<T>(this T t, bool isLoop)
            where T : CustomTweener
        {
            t.IsLoop = isLoop;

            return t;
        }

        /// <summary>
        /// 注意自动执行
        /// </summary>
        /// <param name="action"></param>
        public static T RegValueChangeAction<T>(this T t, Action action)
            where T : CustomTweener
        {
            // The action runs once right here and is not stored on the tween.
            action.Invoke();

            return t;
        }
        /// <summary>
        /// 每帧回掉
        /// </summary>
        /// <param name="action"></param>
        public static T OnUpdate<T>(this T t, Action action)
            where T : CustomTweener
        {
            // Added with +=, so repeated calls stack, unlike OnComplete, which replaces.
            t.OnUpdateAction += action;

            return t;
        }

        public static T OnUpdate<T>(this T t,Action<object> action) where T : CustomTweener
        {
            t.OnUpdateAndValueAction += action;

            return t;
        }
        #endregion
    }
}
