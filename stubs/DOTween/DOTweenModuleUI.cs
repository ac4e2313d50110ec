// Replacement for DOTween (tweening library): shortcut tweens on UI graphics, images, canvas
// groups and rect transforms.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return TweenManager.Spawn(new FloatTweener(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue), target, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return TweenManager.Spawn(new ColorTweener(() => target.color, x => target.color = x, endValue), target, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            return TweenManager.Spawn(new FloatTweener(() => target.fillAmount, x => target.fillAmount = x, endValue), target, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenManager.Spawn(new FloatTweener(() => target.alpha, x => target.alpha = x, endValue), target, duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenManager.Spawn(new Vector2Tweener(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue) { snapping = snapping }, target, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Spawn(new FloatTweener(() => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue) { snapping = snapping }, target, duration);
        }
    }
}
