// Replacement for DOTween (tweening library): shortcut tweens on transforms, materials and any
// component (kill and complete by target).
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Vector3To(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, bool snapping)
        {
            return TweenManager.Spawn(new Vector3Tweener(getter, setter, endValue) { snapping = snapping }, target, duration);
        }

        static Tweener FloatTo(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Spawn(new FloatTweener(getter, setter, endValue) { snapping = snapping }, target, duration);
        }

        // Transform: position

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3To(target, () => target.position, x => target.position = x, endValue, duration, snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTo(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTo(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3To(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTo(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTo(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTo(target, () => target.localPosition.z, z => { Vector3 p = target.localPosition; p.z = z; target.localPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            return TweenManager.Spawn(new BlendableMoveTweener(target, byValue, snapping), target, duration);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Tweener jump = TweenManager.Spawn(new JumpTweener(target, endValue, jumpPower, numJumps, snapping), target, duration).SetEase(Ease.Linear);
            return DOTween.Sequence().Append(jump).SetTarget(target);
        }

        // Transform: rotation

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return TweenManager.Spawn(new RotationTweener(() => target.rotation, x => target.rotation = x, endValue, mode), target, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return TweenManager.Spawn(new RotationTweener(() => target.localRotation, x => target.localRotation = x, endValue, mode), target, duration);
        }

        // Transform: scale

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3To(target, () => target.localScale, x => target.localScale = x, endValue, duration, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return FloatTo(target, () => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return FloatTo(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
        }

        // Transform: shakes and punches

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return DOShakePosition(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            // The snapping argument goes unused here, so shaken positions are never rounded,
            // unlike DOTween, which rounds them to whole values when snapping is true.
            return TweenManager.Spawn(new ShakeTweener(target, TransformPart.LocalPosition, duration, strength, vibrato, randomness, fadeOut), target, duration);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return DOShakeRotation(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return TweenManager.Spawn(new ShakeTweener(target, TransformPart.LocalRotation, duration, strength, vibrato, randomness, fadeOut), target, duration);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3 v = new Vector3(strength, strength, strength);
            return TweenManager.Spawn(new ShakeTweener(target, TransformPart.LocalScale, duration, v, vibrato, randomness, fadeOut), target, duration);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return TweenManager.Spawn(new PunchTweener(target, TransformPart.LocalRotation, punch, duration, vibrato, elasticity), target, duration);
        }

        // Material

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            // The property is not checked first: DOTween returns null when the material lacks the
            // named property, while this stub builds the tween anyway and reads and writes the
            // color through GetColor and SetColor.
            return TweenManager.Spawn(new ColorTweener(() => target.GetColor(property), x => target.SetColor(property, x), endValue), target, duration);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return FloatTo(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        // Any component: kill or complete the tweens that target it

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOTween.Complete(target, withCallbacks);
        }
    }
}
