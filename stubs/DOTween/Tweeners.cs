// Replacement for DOTween (tweening library): the tweeners behind the shortcuts: plain values
// between a start and an end, rotations, shakes, punches, jumps and blendable moves.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    internal abstract class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        T startValue, endValue, changeValue;
        bool fromSet;
        internal bool snapping;

        protected ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
        }

        protected abstract T Add(T a, T b);
        protected abstract T Sub(T a, T b);
        protected abstract T Scale(T a, float k);
        protected virtual T Snap(T v) { return v; }

        internal override void Startup()
        {
            if (fromSet) return;
            startValue = getter();
            if (isRelative) endValue = Add(startValue, endValue);
            changeValue = Sub(endValue, startValue);
        }

        internal override void Apply(int increments, float eased)
        {
            T v = Add(startValue, Scale(changeValue, increments + eased));
            setter(snapping ? Snap(v) : v);
        }

        /// <summary>
        /// Unlike DOTween, which logs an error and leaves a tween inside a sequence unchanged, this
        /// stub never checks isSequenced, so it changes and rewinds sequenced tweens too.
        /// </summary>
        public override Tweener ChangeEndValue(object newEndValue, bool snapStartValue = false)
        {
            if (!(newEndValue is T))
            {
                Debug.LogWarning("DOTween: ChangeEndValue got a value of the wrong type");
                return this;
            }
            endValue = (T)newEndValue;
            if (started)
            {
                if (snapStartValue) startValue = getter();
                changeValue = Sub(endValue, startValue);
            }
            fullPosition = 0f;
            isComplete = false;
            return this;
        }
    }

    internal sealed class FloatTweener : ValueTweener<float>
    {
        public FloatTweener(DOGetter<float> getter, DOSetter<float> setter, float endValue) : base(getter, setter, endValue) { }
        protected override float Add(float a, float b) { return a + b; }
        protected override float Sub(float a, float b) { return a - b; }
        protected override float Scale(float a, float k) { return a * k; }
        protected override float Snap(float v) { return (float)Math.Round(v); }
    }

    internal sealed class Vector2Tweener : ValueTweener<Vector2>
    {
        public Vector2Tweener(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue) : base(getter, setter, endValue) { }
        protected override Vector2 Add(Vector2 a, Vector2 b) { return a + b; }
        protected override Vector2 Sub(Vector2 a, Vector2 b) { return a - b; }
        protected override Vector2 Scale(Vector2 a, float k) { return a * k; }
        protected override Vector2 Snap(Vector2 v) { return new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)); }
    }

    internal sealed class Vector3Tweener : ValueTweener<Vector3>
    {
        public Vector3Tweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue) : base(getter, setter, endValue) { }
        protected override Vector3 Add(Vector3 a, Vector3 b) { return a + b; }
        protected override Vector3 Sub(Vector3 a, Vector3 b) { return a - b; }
        protected override Vector3 Scale(Vector3 a, float k) { return a * k; }
        protected override Vector3 Snap(Vector3 v) { return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)); }
    }

    internal sealed class ColorTweener : ValueTweener<Color>
    {
        public ColorTweener(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue) : base(getter, setter, endValue) { }
        protected override Color Add(Color a, Color b) { return a + b; }
        protected override Color Sub(Color a, Color b) { return a - b; }
        protected override Color Scale(Color a, float k) { return a * k; }
    }

    // Rotation through Euler angles: Fast takes the shortest way per axis, FastBeyond360 the
    // literal difference; the axis modes add the angles to the start rotation.
    internal sealed class RotationTweener : Tweener
    {
        readonly DOGetter<Quaternion> getter;
        readonly DOSetter<Quaternion> setter;
        readonly Vector3 endValue;
        readonly RotateMode mode;
        Quaternion startRotation;
        Vector3 startEuler, change;

        public RotationTweener(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, RotateMode mode)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.mode = mode;
        }

        internal override void Startup()
        {
            startRotation = getter();
            startEuler = startRotation.eulerAngles;
            if (isRelative || mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd) change = endValue;
            else if (mode == RotateMode.FastBeyond360) change = endValue - startEuler;
            else change = new Vector3(Mathf.DeltaAngle(startEuler.x, endValue.x), Mathf.DeltaAngle(startEuler.y, endValue.y), Mathf.DeltaAngle(startEuler.z, endValue.z));
        }

        internal override void Apply(int increments, float eased)
        {
            Vector3 angles = change * (increments + eased);
            if (mode == RotateMode.LocalAxisAdd) setter(startRotation * Quaternion.Euler(angles));
            else if (mode == RotateMode.WorldAxisAdd) setter(Quaternion.Euler(angles) * startRotation);
            else setter(Quaternion.Euler(startEuler + angles));
        }
    }

    internal enum TransformPart { LocalPosition, LocalRotation, LocalScale }

    // A tween that adds an offset curve to a transform part and ends where it started.
    internal abstract class OffsetTweener : Tweener
    {
        readonly Transform transform;
        readonly TransformPart part;
        Vector3 start;

        protected OffsetTweener(Transform transform, TransformPart part)
        {
            this.transform = transform;
            this.part = part;
        }

        protected abstract Vector3 Offset(float ratio);

        internal override void Startup()
        {
            if (part == TransformPart.LocalPosition) start = transform.localPosition;
            else if (part == TransformPart.LocalRotation) start = transform.localEulerAngles;
            else start = transform.localScale;
        }

        internal override void Apply(int increments, float eased)
        {
            Vector3 v = start + Offset(eased);
            if (part == TransformPart.LocalPosition) transform.localPosition = v;
            else if (part == TransformPart.LocalRotation) transform.localRotation = Quaternion.Euler(v);
            else transform.localScale = v;
        }
    }

    // Random back-and-forth offsets, vibrato per second, fading out if asked, back to zero at the end.
    internal sealed class ShakeTweener : OffsetTweener
    {
        readonly Vector3[] points;

        public ShakeTweener(Transform transform, TransformPart part, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
            : base(transform, part)
        {
            int segments = Math.Max(2, (int)(vibrato * duration));
            points = new Vector3[segments + 1];
            System.Random random = TweenManager.random;
            Vector3 direction = RandomDirection(random);
            for (int i = 1; i < segments; i++)
            {
                float turn = (float)(random.NextDouble() * 2.0 - 1.0) * Math.Min(Math.Abs(randomness), 180f) / 180f;
                direction = (-direction + RandomDirection(random) * turn).normalized;
                if (direction == Vector3.zero) direction = RandomDirection(random);
                float fade = fadeOut ? 1f - (float)(i - 1) / (segments - 1) : 1f;
                points[i] = Vector3.Scale(direction, strength) * fade;
            }
        }

        static Vector3 RandomDirection(System.Random random)
        {
            Vector3 v = new Vector3((float)(random.NextDouble() * 2.0 - 1.0), (float)(random.NextDouble() * 2.0 - 1.0), (float)(random.NextDouble() * 2.0 - 1.0));
            return v == Vector3.zero ? Vector3.up : v.normalized;
        }

        protected override Vector3 Offset(float ratio)
        {
            int segments = points.Length - 1;
            float p = Mathf.Clamp01(ratio) * segments;
            int i = Math.Min((int)p, segments - 1);
            return Vector3.Lerp(points[i], points[i + 1], p - i);
        }
    }

    // A push toward the punch vector that springs back and forth to rest.
    internal sealed class PunchTweener : OffsetTweener
    {
        readonly Vector3 punch;
        readonly int halfSwings;
        readonly float elasticity;

        public PunchTweener(Transform transform, TransformPart part, Vector3 punch, float duration, int vibrato, float elasticity)
            : base(transform, part)
        {
            this.punch = punch;
            halfSwings = Math.Max(1, (int)Math.Round(vibrato * duration));
            this.elasticity = Mathf.Clamp01(elasticity);
        }

        protected override Vector3 Offset(float ratio)
        {
            float swing = (float)Math.Sin(Math.PI * halfSwings * ratio);
            if (swing < 0f) swing *= elasticity;
            return punch * (swing * (1f - ratio));
        }
    }

    // Moves to the end in a straight line while hopping numJumps times above it.
    internal sealed class JumpTweener : Tweener
    {
        readonly Transform transform;
        readonly Vector3 endValue;
        readonly float jumpPower;
        readonly int numJumps;
        readonly bool snapping;
        Vector3 start;

        public JumpTweener(Transform transform, Vector3 endValue, float jumpPower, int numJumps, bool snapping)
        {
            this.transform = transform;
            this.endValue = endValue;
            this.jumpPower = jumpPower;
            this.numJumps = Math.Max(1, numJumps);
            this.snapping = snapping;
        }

        internal override void Startup() { start = transform.localPosition; }

        internal override void Apply(int increments, float eased)
        {
            Vector3 v = start + (endValue - start) * eased;
            float hop = eased * numJumps;
            hop -= (float)Math.Floor(hop);
            if (eased >= 1f) hop = 0f;
            v.y += jumpPower * 4f * hop * (1f - hop);
            if (snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            transform.localPosition = v;
        }
    }

    // Adds its own change to the local position, so several can move one transform at once.
    internal sealed class BlendableMoveTweener : Tweener
    {
        readonly Transform transform;
        readonly Vector3 byValue;
        readonly bool snapping;
        Vector3 applied;

        public BlendableMoveTweener(Transform transform, Vector3 byValue, bool snapping)
        {
            this.transform = transform;
            this.byValue = byValue;
            this.snapping = snapping;
        }

        internal override void Startup() { applied = Vector3.zero; }

        internal override void Apply(int increments, float eased)
        {
            Vector3 offset = byValue * (increments + eased);
            Vector3 v = transform.localPosition + offset - applied;
            if (snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            transform.localPosition = v;
            applied = offset;
        }
    }
}
