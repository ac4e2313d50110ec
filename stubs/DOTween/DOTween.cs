// Replacement for DOTween (tweening library): the static entry points, and the manager that
// advances every playing tween once a frame, after the scripts' Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTween
    {
        public static Sequence Sequence()
        {
            return TweenManager.Spawn(new Sequence(), null, 0f);
        }

        // Kills the tweens whose target or id is targetOrId; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in TweenManager.Matching(targetOrId))
            {
                if (complete) t.DoComplete(false);
                t.DoKill();
                count++;
            }
            return count;
        }

        // Sends the tweens whose target or id is targetOrId to their end; returns how many.
        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween t in TweenManager.Matching(targetOrId))
            {
                if (t.loops < 0 || t.isComplete) continue;
                t.DoComplete(withCallbacks);
                count++;
            }
            return count;
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;
        internal static System.Random random = new System.Random(1);

        internal static T Spawn<T>(T t, object target, float duration) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                global::Host.AfterUpdate += Update;
                global::Host.Resetting += Reset;
            }
            t.target = target;
            t.duration = Math.Max(0f, duration);
            t.active = true;
            tweens.Add(t);
            return t;
        }

        internal static List<Tween> Matching(object targetOrId)
        {
            List<Tween> found = new List<Tween>();
            if (targetOrId == null) return found;
            foreach (Tween t in tweens)
            {
                if (!t.active || t.isSequenced) continue;
                if (ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId)) found.Add(t);
            }
            return found;
        }

        static void Update()
        {
            if (tweens.Count == 0) return;
            Tween[] current = tweens.ToArray();
            foreach (Tween t in current)
            {
                if (!t.active || t.isSequenced) continue;
                if (t.TargetDestroyed)
                {
                    t.DoKill();
                    continue;
                }
                if (!t.isPlaying) continue;
                try
                {
                    t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    // As in the library's safe mode, a tween on a missing target is killed with a warning.
                    if (t is Tweener && t.target == null) Debug.LogWarning("DOTween: the tween's target is missing; the tween is killed.");
                    else Debug.LogException(e);
                    t.DoKill();
                }
                if (t.active && t.isComplete && t.autoKill) t.DoKill();
            }
            tweens.RemoveAll(t => !t.active || t.isSequenced);
        }

        static void Reset()
        {
            foreach (Tween t in tweens) t.active = false;
            tweens.Clear();
            random = new System.Random(1);
            global::Host.AfterUpdate -= Update;
            global::Host.Resetting -= Reset;
            hooked = false;
        }
    }
}
