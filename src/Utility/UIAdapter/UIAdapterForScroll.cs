/*
 * Pulls in a RectTransform's left and/or right edge by the safe-area inset, but only when the
 * canvas is wider in ratio than the CanvasScaler's reference resolution. Start records the
 * original offsetMin and offsetMax and applies once. Update reapplies the insets each frame while
 * isUpdate is on, always starting from the recorded offsets.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace Utility.UIAdapter
{
    public class UIAdapterForScroll : MonoBehaviour
    {
        /// <summary>
        /// 开启更新
        /// </summary>
        public bool isUpdate;
        /// <summary>
        /// 倍率防止可能超出
        /// </summary>
        public float magnification = 1;
        private CanvasScaler _canvasScaler;

        private RectTransform myRectTransform;

        private Vector2 offsetMin;

        private Vector2 offsetMax;

        public bool leftUseSafeArea ;

        public bool rightUseSafeArea;

        private void Awake()
        {
            _canvasScaler = FindObjectOfType<CanvasScaler>();
            myRectTransform = GetComponent<RectTransform>();

        }
        void Start()
        {
            offsetMin = myRectTransform.offsetMin;
            offsetMax = myRectTransform.offsetMax;

            Execution();
        }

        void Update()
        {
            if (!isUpdate)
            {
                return;
            }
            Execution();
        }

        private void Execution()
        {
            var canvasRct = _canvasScaler.GetComponent<RectTransform>();
            // Example: reference 1920x1080 (about 1.78) and canvas 2400x1080 (about 2.22) apply
            // the insets; a narrower canvas keeps its current offsets.
            var canvasAspect = canvasRct.sizeDelta.x / canvasRct.sizeDelta.y;
            var referenceAspect = _canvasScaler.referenceResolution.x / _canvasScaler.referenceResolution.y;

            if (canvasAspect > referenceAspect)
            {
                if (leftUseSafeArea)
                {
                    var safeArea = Screen.safeArea;
                    var pixelToCanvas = _canvasScaler.referenceResolution.y * _canvasScaler.matchWidthOrHeight / Screen.height -_canvasScaler.referenceResolution.x * (_canvasScaler.matchWidthOrHeight - 1f) / Screen.width;

                    // Moves the left edge right by the left inset in canvas units. magnification 1
                    // applies the full inset, and 2 applies half.
                    myRectTransform.offsetMin = new Vector2(offsetMin.x +safeArea.xMin * pixelToCanvas / magnification, offsetMin.y);
                }

                if (rightUseSafeArea)
                {
                    var safeArea = Screen.safeArea;
                    var pixelToCanvas = _canvasScaler.referenceResolution.y * _canvasScaler.matchWidthOrHeight / Screen.height - _canvasScaler.referenceResolution.x * (_canvasScaler.matchWidthOrHeight - 1f) / Screen.width;

                    // The right edge moves left by the right inset, the screen width past xMax.
                    myRectTransform.offsetMax = new Vector2(offsetMax.x - (Screen.width - safeArea.xMax) * pixelToCanvas / magnification, offsetMax.y);
                }
            }

        }

    }
}
