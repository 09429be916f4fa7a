// Stand-in for UnityEngine's RectTransform and RectTransformUtility (engine replaced; plain layout: the
// anchored position is the local position, the rect comes from sizeDelta, anchors and the parent's rect).
namespace UnityEngine
{
    /// <summary>
    /// Setting anchors, pivot or size delta only stores the value: nothing is laid out or rebuilt,
    /// and rect is worked out again on every read.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 m_SizeDelta = new Vector2(100, 100), m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition { get => new Vector2(m_LocalPosition.x, m_LocalPosition.y); set { m_LocalPosition.x = value.x; m_LocalPosition.y = value.y; } }
        public Vector3 anchoredPosition3D { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        Vector2 ParentSize => m_Parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
        Vector2 Size => m_SizeDelta + Vector2.Scale(m_AnchorMax - m_AnchorMin, ParentSize);
        public Rect rect { get { var s = Size; return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y); } }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set { var d = value - offsetMin; m_SizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set { var d = value - offsetMax; m_SizeDelta += d; anchoredPosition += Vector2.Scale(d, m_Pivot); }
        }

        internal void CopyRect(RectTransform d) { d.m_SizeDelta = m_SizeDelta; d.m_AnchorMin = m_AnchorMin; d.m_AnchorMax = m_AnchorMax; d.m_Pivot = m_Pivot; }
    }

    // Plain mapping: a screen point is a world point on the rectangle's plane; the camera is not used.
    public static class RectTransformUtility
    {
        /// <summary>
        /// Always returns true, unlike Unity, which returns false when the screen ray misses the
        /// rectangle's plane.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect != null ? rect.position.z : 0);
            return true;
        }
        /// <summary>
        /// Always returns true, for the same reason as ScreenPointToWorldPointInRectangle.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var w);
            localPoint = rect != null ? (Vector2)rect.InverseTransformPoint(w) : (Vector2)w;
            return true;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);
    }
}
