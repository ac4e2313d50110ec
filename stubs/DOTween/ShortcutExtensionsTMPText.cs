// Replacement for DOTween (tweening library): shortcut tweens on TextMeshPro texts.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return TweenManager.Spawn(new FloatTweener(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue), target, duration);
        }

        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
        {
            return TweenManager.Spawn(new ColorTweener(() => target.color, x => target.color = x, endValue), target, duration);
        }
    }
}
