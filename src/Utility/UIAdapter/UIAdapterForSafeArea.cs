/*
 * Shifts a RectTransform sideways so it clears the safe-area inset on its chosen side. Awake
 * records the original anchoredPosition and finds a CanvasScaler. Start applies the shift once,
 * and Update reapplies it each frame while isUpdate is set. Each shift starts from the recorded
 * position, so repeated runs don't add up.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace Utility.UIAdapter
{
    public class UIAdapterForSafeArea : MonoBehaviour
    {
        public enum AnchorPointType
        {
            Left,
            Right
        }

        /// <summary>
        /// A positive value replaces the measured inset with this fixed canvas offset; zero or less
        /// uses the inset.
        /// </summary>
        [Header("固定偏移")]
        public float offsetX;

        public AnchorPointType anchorPointType;

        public bool isUpdate;

        private CanvasScaler _canvasScaler;

        private RectTransform myRectTransform;

        private Vector2 anchoredPosition;

        private void Awake()
        {
            _canvasScaler = FindObjectOfType<CanvasScaler>();
            myRectTransform = GetComponent<RectTransform>();
            anchoredPosition = myRectTransform.anchoredPosition;
        }

        void Start()
        {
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
            var safeArea =  Screen.safeArea;
             // Converts screen pixels to canvas units by blending height and width scaling by
             // matchWidthOrHeight. Example: match 1, reference height 1080 and screen height 1170
             // give about 0.923.
             var pixelToCanvas = _canvasScaler.referenceResolution.y * _canvasScaler.matchWidthOrHeight / Screen.height - _canvasScaler.referenceResolution.x * (_canvasScaler.matchWidthOrHeight - 1f) / Screen.width;

            if(anchorPointType==AnchorPointType.Left)
            {
                // With no inset on this side nothing is written, not even offsetX, and the element
                // keeps its current position.
                if (safeArea.xMin > 0)
                {
                    if(offsetX > 0)
                    {
                        myRectTransform.anchoredPosition = new Vector2(anchoredPosition.x + offsetX, anchoredPosition.y);
                    }
                    else
                    {
                        // Example: xMin 132 pixels at pixelToCanvas 0.5 moves the element 66 units
                        // right.
                        myRectTransform.anchoredPosition = new Vector2(anchoredPosition.x + safeArea.xMin * pixelToCanvas, anchoredPosition.y);
                    }
                  
                }
            }
            else  if (anchorPointType == AnchorPointType.Right)
            {
                // The Right side reads the right inset, the screen width past xMax, and moves the
                // element inward the other way.
                if (Screen.width - safeArea.xMax > 0)
                {
                    if (offsetX > 0)
                    {
                        myRectTransform.anchoredPosition = new Vector2(anchoredPosition.x - offsetX, anchoredPosition.y);
                    }
                    else
                    {
                        myRectTransform.anchoredPosition = new Vector2(anchoredPosition.x - (Screen.width - safeArea.xMax) * pixelToCanvas, anchoredPosition.y);
                    }

                }
            }

          

        }

    }
}
