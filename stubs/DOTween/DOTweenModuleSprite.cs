// Replacement for DOTween (tweening library): shortcut tweens on sprite renderers.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return TweenManager.Spawn(new FloatTweener(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue), target, duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return TweenManager.Spawn(new ColorTweener(() => target.color, x => target.color = x, endValue), target, duration);
        }
    }
}
