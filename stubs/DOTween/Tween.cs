// Replacement for DOTween (tweening library): the tween base. A tween keeps its place in time
// (delay, loops, ease) and renders itself at any position; TweenManager advances it each frame.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public object id;
        public object target;
        public TweenCallback onPlay, onUpdate, onStepComplete, onComplete, onKill;
        internal TweenCallback onStart;
        public bool active { get; internal set; }
        public float easeOvershootOrAmplitude = 1.70158f;

        internal float duration, delay, elapsedDelay, fullPosition;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool isRelative, isIndependentUpdate, isSequenced;
        internal bool autoKill = true, isPlaying = true, delayComplete = true;
        internal bool started, playedOnce, isComplete;

        // Captures start values the first time the tween starts.
        internal abstract void Startup();
        // Shows the tween at a position within one loop.
        internal abstract void Render(int loop, float position, bool innerCallbacks);
        // Called before a new loop begins (a sequence rewinds its children).
        internal virtual void BeginLoop(int loop) { }
        internal virtual void OnKilled() { }

        internal int LoopCount { get { return loops < 0 && duration <= 0f ? 1 : loops; } }
        internal float FullDuration { get { return LoopCount < 0 ? float.PositiveInfinity : duration * LoopCount; } }

        internal float EaseRatio(float ratio)
        {
            return easeCurve != null ? EaseManager.Evaluate(easeCurve, ratio) : EaseManager.Evaluate(easeType, ratio, easeOvershootOrAmplitude);
        }

        internal bool TargetDestroyed
        {
            get
            {
                UnityEngine.Object o = target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // One frame of play time (the manager calls this on playing, top-level tweens).
        internal void Advance(float dt)
        {
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
                delayComplete = true;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                Fire(onPlay);
                if (!active) return;
            }
            Goto(fullPosition + dt, true, true);
        }

        int LoopOf(float position, int count)
        {
            if (duration <= 0f) return Math.Max(count, 1) - 1;
            int loop = (int)(position / duration);
            if (count >= 0 && loop >= count) loop = count - 1;
            return loop;
        }

        // Moves the tween to a position on its whole timeline (all loops, delay excluded).
        // callbacks: this tween's own OnStart/OnUpdate/OnStepComplete/OnComplete;
        // innerCallbacks: callbacks inside a sequence and of its children.
        internal void Goto(float to, bool callbacks, bool innerCallbacks)
        {
            if (!active || TargetDestroyed) return;
            if (!started)
            {
                started = true;
                Startup();
                if (callbacks) Fire(onStart);
                if (!active) return;
            }
            int count = LoopCount;
            float total = FullDuration;
            if (to > total) to = total;
            if (to < 0f) to = 0f;
            float from = fullPosition;
            int toLoop = LoopOf(to, count);
            fullPosition = to;
            if (to >= from)
            {
                for (int l = LoopOf(from, count); l < toLoop; l++)
                {
                    Render(l, duration, innerCallbacks);
                    if (callbacks) Fire(onStepComplete);
                    if (!active) return;
                    BeginLoop(l + 1);
                }
            }
            else isComplete = false;
            Render(toLoop, duration <= 0f ? 0f : to - toLoop * duration, innerCallbacks);
            if (callbacks) Fire(onUpdate);
            if (!active) return;
            if (count >= 0 && fullPosition >= total && !isComplete)
            {
                isComplete = true;
                isPlaying = false;
                if (callbacks)
                {
                    Fire(onStepComplete);
                    Fire(onComplete);
                }
            }
        }

        internal void DoComplete(bool innerCallbacks)
        {
            if (!active || loops < 0 || isComplete) return;
            delayComplete = true;
            elapsedDelay = delay;
            Goto(FullDuration, true, innerCallbacks);
            if (active && autoKill && !isSequenced) DoKill();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            OnKilled();
            Fire(onKill);
        }
    }

    public abstract class Tweener : Tween
    {
        internal override void Render(int loop, float position, bool innerCallbacks)
        {
            if (TargetDestroyed) return;
            float ratio = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) ratio = 1f - ratio;
            Apply(loopType == LoopType.Incremental ? loop : 0, EaseRatio(ratio));
        }

        // Sets the target's value for a whole number of completed increments plus an eased ratio.
        internal abstract void Apply(int increments, float eased);

        // Changes the end value and rewinds the tween without pausing it.
        public virtual Tweener ChangeEndValue(object newEndValue, bool snapStartValue = false)
        {
            return this;
        }
    }
}
