/*
 * Serializable tween step that resolves its target to a RectTransform and drives each
 * TweenRectTransformInfo with a progress value, or resets each one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Core.UI.UTool.UITween
{
    [Serializable]
    public class TweenTransform : TweenBasic
    {
        public RectTransform GetRectTransform(UnityEngine.Object RectTransform)
        {
            // A GameObject is resolved through GetComponent<RectTransform>; other Object types,
            // such as a plain Transform, give null and make ProPlay and ProRest return early.
            var rectTransform = RectTransform as RectTransform;
            if (rectTransform == null)
            {
                var gameObject = RectTransform as GameObject;
                if (gameObject != null)
                {
                    rectTransform = gameObject.GetComponent<RectTransform>();
                }
            }

            return rectTransform;
        }

        public List<TweenRectTransformInfo> TweenRectTransformInfos = new List<TweenRectTransformInfo>();

        protected override void ProPlay(UITweenController UITweenController, UnityEngine.Object RectTransform,
            float allTime)
        {
            RectTransform rectTransform = GetRectTransform(RectTransform);
            if (rectTransform == null)
            {
                return;
            }

            // Capped at 1 and set to 1 on NaN (e.g. 0 × infinity); values up to 1 are used as they
            // are, so 0.25 × 2 gives 0.5.
            float t = _addTime * allTime;
            if (t > 1 || float.IsNaN(t))
            {
                t = 1;
            }

            for (int i = 0; i < TweenRectTransformInfos.Count; i++)
            {
                TweenRectTransformInfos[i].Play(rectTransform, t);
            }
        }

        protected override void ProRest(UITweenController uiTweenController, UnityEngine.Object RectTransform)
        {
            RectTransform rectTransform = GetRectTransform(RectTransform);
            if (rectTransform == null)
            {
                return;
            }

            // Rest is applied in list order.
            for (int i = 0; i < TweenRectTransformInfos.Count; i++)
            {
                TweenRectTransformInfos[i].Rest(rectTransform);
            }
        }
    }
}
