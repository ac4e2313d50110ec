// Replacement for DOTween (tweening library): shortcut tweens on audio sources.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            return TweenManager.Spawn(new FloatTweener(() => target.volume, x => target.volume = x, endValue), target, duration);
        }
    }
}
