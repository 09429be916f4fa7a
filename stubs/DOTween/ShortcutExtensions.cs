// Stand-in for DOTween's shortcut extensions on Transform and the UI module's on RectTransform, CanvasGroup and Slider (DG.Tweening).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// DOTween's DOMove, DOMoveX and DOAnchorPos also take an optional snapping flag that
        /// rounds values to integers; these stubs have no such parameter and never round.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3>(target, () => target.position, x => target.position = x, endValue, duration, TweenManager.Lerp);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            new TweenerCore<float>(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; },
                endValue, duration, TweenManager.Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            new TweenerCore<Vector3>(target, () => target.localScale, x => target.localScale = x,
                new Vector3(endValue, endValue, endValue), duration, TweenManager.Lerp);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            new TweenerCore<Quaternion>(target, () => target.rotation, x => target.rotation = x, endValue, duration, TweenManager.Slerp);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            new TweenerCore<Vector2>(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, TweenManager.Lerp);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new TweenerCore<float>(target, () => target.alpha, x => target.alpha = x, endValue, duration, TweenManager.Lerp);

        public static Tweener DOValue(this Slider target, float endValue, float duration) =>
            new TweenerCore<float>(target, () => target.value, x => target.value = x, endValue, duration, TweenManager.Lerp);
    }
}
