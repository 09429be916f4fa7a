// Stand-in for UnityEngine's Canvas, CanvasGroup, RenderMode and UnityEngine.UI's ScrollRect, ILayoutSelfController (engine replaced; see README).
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Canvas and CanvasGroup only keep their values; renderMode, sortingOrder, alpha and
    /// blocksRaycasts change nothing, unlike Unity, where they affect drawing and raycasts.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }

        // The outermost Canvas among this object and its parents.
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c) root = c;
                }
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutSelfController : ILayoutController { }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        public RectTransform content { get => m_Content; set => m_Content = value; }
    }
}
