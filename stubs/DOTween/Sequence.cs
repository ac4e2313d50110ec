// Replacement for DOTween (tweening library): a sequence places tweens and callbacks on one
// timeline and plays them as a single tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at, length, local = -1f;
            public Tween tween;
            public TweenCallback callback;
            public bool passed;
        }

        readonly List<Item> items = new List<Item>();
        float timeline, lastStart;

        internal Sequence() { easeType = Ease.Linear; }

        void AddItem(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at) i--;
            items.Insert(i, item);
        }

        internal void InsertTween(float at, Tween t)
        {
            if (t == null || !t.active || t.isSequenced || t == this)
            {
                Debug.LogWarning("DOTween: a tween that is null, killed or already nested can't be added to a Sequence");
                return;
            }
            t.isSequenced = true;
            t.isPlaying = false;
            // An infinitely looping tween is changed to one loop here without a warning. DOTween
            // logs a warning when it does the same.
            if (t.loops < 0) t.loops = 1;
            float length = t.delay + t.duration * t.loops;
            AddItem(new Item { at = at, length = length, tween = t });
            lastStart = at;
            duration = Math.Max(duration, at + length);
        }

        internal void AppendTween(Tween t) { InsertTween(duration, t); }
        internal void JoinTween(Tween t) { InsertTween(lastStart, t); }

        internal void AddInterval(float interval) { duration += interval; }

        internal override void Startup() { }

        internal override void Render(int loop, float position, bool innerCallbacks)
        {
            float ratio = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) ratio = 1f - ratio;
            float to = EaseRatio(ratio) * duration;
            MoveTimeline(Math.Max(0f, Math.Min(duration, to)), innerCallbacks);
        }

        internal override void BeginLoop(int loop)
        {
            if (loopType == LoopType.Yoyo) return;
            MoveTimeline(0f, false);
            foreach (Item item in items) item.passed = false;
        }

        internal override void OnKilled()
        {
            foreach (Item item in items)
                if (item.tween != null) item.tween.DoKill();
        }

        void MoveTimeline(float to, bool callbacks)
        {
            float from = timeline;
            timeline = to;
            if (to >= from)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    Item item = items[i];
                    if (item.at > to) break;
                    if (item.callback != null)
                    {
                        if (item.passed) continue;
                        item.passed = true;
                        if (callbacks) Fire(item.callback);
                        continue;
                    }
                    float local = Math.Min(to - item.at, item.length);
                    if (local == item.local) continue;
                    item.local = local;
                    GotoChild(item.tween, local, callbacks);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    Item item = items[i];
                    if (item.callback != null)
                    {
                        if (!item.passed || item.at <= to) continue;
                        item.passed = false;
                        if (callbacks) Fire(item.callback);
                        continue;
                    }
                    if (item.local < 0f) continue;
                    float local = Math.Max(0f, Math.Min(to - item.at, item.length));
                    if (local == item.local) continue;
                    item.local = local;
                    GotoChild(item.tween, local, callbacks);
                }
            }
        }

        static void GotoChild(Tween t, float local, bool callbacks)
        {
            if (!t.active) return;
            float inner = local - t.delay;
            if (inner < 0f)
            {
                if (t.started) t.Goto(0f, false, false);
                return;
            }
            t.Goto(inner, callbacks, callbacks);
        }
    }
}
