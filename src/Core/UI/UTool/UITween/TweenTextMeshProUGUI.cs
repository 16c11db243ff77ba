/*
 * Tween step that resolves its target to a RectTransform and, on play, passes each
 * TweenRectTransformInfo a progress value capped at 1; on reset it calls Rest on each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Core.UI.UTool.UITween
{
    public class TweenTextMeshProUGUI : TweenBasic
    {
        public RectTransform GetRectTransform(UnityEngine.Object RectTransform)
        {
            // Accepts either a RectTransform or a GameObject carrying one; any other Object, such
            // as a plain Transform, yields null and makes ProPlay and ProRest return early.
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

        public class TweenTextMeshProUGUIInfo
        {
            public TweenRectTransformType TweenRectTransformType;
            public TweenLerpType TweenLerpType;
            public Vector3 Start;
            public Vector3 End;
            public AnimationCurve startX = new();
            public AnimationCurve startY = new();
            public AnimationCurve startZ = new();
        }

        public enum TweenTextMeshProUGUIType
        {
            Al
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

            // Progress is the inherited _addTime times allTime, capped at 1 and forced to 1 when
            // NaN; e.g. 0.5 × 3 = 1.5 becomes 1, while 0.4 × 2 = 0.8 passes through.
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

            // Resets each info in list order; an unresolved target makes this a no-op.
            for (int i = 0; i < TweenRectTransformInfos.Count; i++)
            {
                TweenRectTransformInfos[i].Rest(rectTransform);
            }
        }
    }
}
