// Stands in for DOTween's DOTween class (To, Sequence, Kill, Clear) and its tween manager: the
// live tweens advance once a frame, after LateUpdate, by Time.deltaTime (Time.unscaledDeltaTime
// for tweens set to ignore the time scale). New tweens play at once, as with DOTween's defaults.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + ((double)b - a) * t));
        }

        public static Tweener To(DOGetter<ulong> getter, DOSetter<ulong> setter, ulong endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => (ulong)Math.Round(a + ((double)b - a) * t));
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        // Kills the tweens (not those inside sequences) whose target is `targetOrId`.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.target != null && ReferenceEquals(t.target, targetOrId) && t.IsActive())
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        // Kills every tween, without completing it.
        public static void Clear(bool destroy = false)
        {
            foreach (Tween t in tweens.ToArray())
            {
                t.Kill();
            }
            tweens.Clear();
        }

        internal static ValueTweener<T> Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, object target = null)
        {
            ValueTweener<T> t = new ValueTweener<T>(getter, setter, endValue, duration, lerp);
            t.target = target;
            Add(t);
            return t;
        }

        static void Add(Tween t)
        {
            if (!hooked)
            {
                hooked = true;
                StandIn.Engine.AfterLateUpdate += Update;
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        // Tweens made during this pass start moving on the next frame.
        static void Update()
        {
            float deltaTime = Time.deltaTime;
            float unscaledDeltaTime = Time.unscaledDeltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.owner != null)
                {
                    continue;
                }
                try
                {
                    t.Advance(t.ignoreTimeScale ? unscaledDeltaTime : deltaTime);
                }
                catch (Exception e)
                {
                    // A setter that fails (its object gone) kills its tween, as DOTween's safe mode does.
                    Debug.LogException(e);
                    t.Kill();
                }
            }
        }
    }
}
