// Replacement for DOTween (tweening library): Penner's easing equations, and curve easing.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class EaseManager
    {
        const float Overshoot = 1.70158f;
        const float HalfPi = (float)(Math.PI / 2);
        const float TwoPi = (float)(Math.PI * 2);

        // t in [0,1]; returns the eased ratio. overshoot: how far Back eases go past the end,
        // and the amplitude of Elastic ones.
        public static float Evaluate(Ease ease, float t, float overshoot = Overshoot)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: { if (t < 0.5f) return 4f * t * t * t; float u = 2f * t - 2f; return 0.5f * u * u * u + 1f; }
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
                case Ease.InOutQuart: { if (t < 0.5f) return 8f * t * t * t * t; float u = t - 1f; return 1f - 8f * u * u * u * u; }
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: { float u = t - 1f; return u * u * u * u * u + 1f; }
                case Ease.InOutQuint: { if (t < 0.5f) return 16f * t * t * t * t * t; float u = 2f * t - 2f; return 0.5f * u * u * u * u * u + 1f; }
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc: { float u = t - 1f; return (float)Math.Sqrt(Math.Max(0f, 1f - u * u)); }
                case Ease.InOutCirc:
                    if (t < 0.5f) return 0.5f * (1f - (float)Math.Sqrt(Math.Max(0f, 1f - 4f * t * t)));
                    { float u = 2f * t - 2f; return 0.5f * ((float)Math.Sqrt(Math.Max(0f, 1f - u * u)) + 1f); }
                // The elastic period is fixed here at 0.3, or 0.45 for InOutElastic below, as in
                // DOTween when no period is set; DOTween also takes a period set on the tween's
                // ease, which this stub never reads.
                case Ease.InElastic: return t <= 0f || t >= 1f ? t : -Elastic(t - 1f, 10f, 0.3f, overshoot);
                case Ease.OutElastic: return t <= 0f || t >= 1f ? t : Elastic(t, -10f, 0.3f, overshoot) + 1f;
                case Ease.InOutElastic:
                    if (t <= 0f || t >= 1f) return t;
                    return t < 0.5f ? -0.5f * Elastic(2f * t - 1f, 10f, 0.45f, overshoot) : 0.5f * Elastic(2f * t - 1f, -10f, 0.45f, overshoot) + 1f;
                case Ease.InBack: return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((overshoot + 1f) * u + overshoot) + 1f; }
                case Ease.InOutBack:
                    {
                        float s = overshoot * 1.525f;
                        if (t < 0.5f) { float a = 2f * t; return 0.5f * (a * a * ((s + 1f) * a - s)); }
                        float b = 2f * t - 2f;
                        return 0.5f * (b * b * ((s + 1f) * b + s) + 2f);
                    }
                case Ease.InBounce: return 1f - Bounce(1f - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * Bounce(2f * t - 1f) + 0.5f;
                default: return Evaluate(Ease.OutQuad, t, overshoot);
            }
        }

        // Penner's elastic term a * 2^(k*u) * sin((u - s) * 2pi / p); an amplitude under 1 counts as 1.
        static float Elastic(float u, float k, float period, float amplitude)
        {
            float a = Math.Max(1f, amplitude);
            float s = a <= 1f ? period / 4f : period / TwoPi * (float)Math.Asin(1f / a);
            return a * (float)Math.Pow(2, k * u) * (float)Math.Sin((u - s) * TwoPi / period);
        }

        static float Bounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        // A curve eases over the span of its keys.
        public static float Evaluate(AnimationCurve curve, float t)
        {
            Keyframe[] keys = curve.keys;
            if (keys == null || keys.Length == 0) return t;
            // The curve is spread from its first key's time to its last. DOTween scales t by the
            // last key's time alone, so the two differ only when the first key is not at zero.
            float start = keys[0].time, end = keys[keys.Length - 1].time;
            return curve.Evaluate(start + (end - start) * t);
        }
    }
}
