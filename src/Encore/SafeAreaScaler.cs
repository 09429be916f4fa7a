/*
 * Keeps a RectTransform stretched over its canvas and inset so that its content stays within
 * Screen.safeArea. influence scales the inset from none at 0 to the full safe-area margin at 1.
 * UpdateRect runs in Awake, in every edit-mode Update, and whenever the UI layout system calls
 * SetLayoutHorizontal through ILayoutSelfController. isBalanced makes opposite sides use the
 * larger of their two margins, so the content stays centered.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Time = UnityEngine.Time;

namespace ETModel.Encore
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class SafeAreaScaler : UnityEngine.EventSystems.UIBehaviour, UnityEngine.UI.ILayoutSelfController
    {
        public RectTransform rectTransform;
        [Range(0f, 1f)]
        public float influence;
        public bool isBalanced;

        protected override void Awake()
        {
            base.Awake();

            rectTransform = ((transform) as RectTransform);
            UpdateRect();
        }

        void UpdateRect()
        {
            //获取运行时的Anchor，让Anchor只能在0~1范围，这样方便运用SafeArea百分比
            rectTransform = (rectTransform ?? ((transform) as RectTransform));
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;

            //获取最顶层Canvas的RectTransform
            var canvasRect = GetTopLevelRect();
            Rect safeArea = GetSafeArea();
            // These are the fractions of the screen cut off on each side, ordered left, bottom,
            // top, right. The margin array below uses a different order: 0 left, 1 bottom, 2 top,
            // 3 right.
            var anchors = new float[] { safeArea.xMin, safeArea.yMin, 1 - (safeArea.yMin + safeArea.height), 1 - (safeArea.xMin + safeArea.width) };
            var cRect = rectTransform.rect;
            var margin = new float[4];
            if (isBalanced)
            {
                // Each pair of opposite sides takes the larger fraction: a left of 0.05 and a
                // right of 0 give both sides a margin of 0.05 × canvas width.
                margin[0] = anchors[3] > anchors[0] ? canvasRect.width * anchors[3] : canvasRect.width * anchors[0]; //左
                margin[3] = anchors[0] > anchors[3] ? canvasRect.width * anchors[0] : canvasRect.width * anchors[3]; //右;
                margin[1] = anchors[2] > anchors[1] ? canvasRect.height * anchors[2] : canvasRect.height * anchors[1];//下
                margin[2] = anchors[1] > anchors[2] ? canvasRect.height * anchors[1] : canvasRect.height * anchors[2];//上
            }
            else
            {
                margin[0] = canvasRect.width * anchors[0]; //左
                margin[3] = canvasRect.width * anchors[3]; //右;
                margin[1] = canvasRect.height * anchors[1];//下
                margin[2] = canvasRect.height * anchors[2];//上
            }

            margin[0] *= influence;
            margin[1] *= influence;
            margin[2] *= influence;
            margin[3] *= influence;

            //修改rt的size，使其能让safe area都能显示
            var sizeDelta = rectTransform.sizeDelta;
            sizeDelta.x = -(margin[0] + margin[3]);
            sizeDelta.y = -(margin[1] + margin[2]);
            rectTransform.sizeDelta = sizeDelta;

            //修改rt的position，往margin的对立方向偏移
            var newSizeDelta = new Vector2(canvasRect.width + sizeDelta.x, canvasRect.height + sizeDelta.y);
            var originSa = new Vector2(rectTransform.pivot.x * canvasRect.width, rectTransform.pivot.y * canvasRect.height);
            var newSa = new Vector2(rectTransform.pivot.x * newSizeDelta.x, rectTransform.pivot.y * newSizeDelta.y);
            rectTransform.anchoredPosition3D = new Vector3(margin[0] + newSa.x - originSa.x, margin[1] + newSa.y - originSa.y, rectTransform.anchoredPosition3D.z);
        }

        /// <summary>
        /// 获取最顶层级Canvas的像素大小信息
        /// </summary>
        /// <returns></returns>
        Rect GetTopLevelRect()
        {
            Canvas GetTopLevelCanvas()
            {
                return GetComponentInParent<Canvas>().rootCanvas;
            }

            // Uses the root canvas's sizeDelta as the canvas size, so a Canvas must exist above
            // this object.
            var size = GetTopLevelCanvas().GetComponent<RectTransform>().sizeDelta;
            return new Rect(Vector2.zero, size);
        }

        void Update()
        {
            if (Application.isPlaying) return;
            UpdateRect();
        }

        /// <summary>
        /// 获取Unity接口计算出来的safe area数值
        /// </summary>
        Rect GetSafeArea()
        {
            var safeArea = Screen.safeArea;
            // Divides pixel values by the screen size to get 0–1 fractions; for example, an x of
            // 60 on a 1200-wide screen gives 0.05.
            return new Rect(safeArea.x / Screen.width,
                safeArea.y / Screen.height,
                safeArea.width / Screen.width,
                safeArea.height / Screen.height);
        }

        public void SetLayoutHorizontal()
        {
            UpdateRect();
        }

        /// <summary>
        /// UpdateRect sets both axes, so the vertical pass has nothing left to do.
        /// </summary>
        public void SetLayoutVertical()
        {

        }
    }
}
