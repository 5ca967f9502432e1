// Stands in for DOTween's Tween, Tweener and TweenCallback. A tween waits for its delay, then runs
// its loops of `duration` seconds; the frames move it (DOTween.Update), or the Sequence that holds
// it does. Reaching the end sets the end value and runs OnComplete; a tween whose target is a
// destroyed UnityEngine.Object is killed instead (as DOTween's safe mode does).
using System;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal Sequence owner;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal bool ignoreTimeScale;
        internal bool playing = true;
        internal bool started;
        internal TweenCallback onStart, onUpdate, onComplete, onKill, onStepComplete;

        bool active = true;
        bool isComplete;
        float delayElapsed;
        float elapsed;
        int completedLoops;

        // Delay and loops included (infinite loops count once).
        internal float FullDuration
        {
            get { return delay + duration * (loops < 0 ? 1 : loops); }
        }

        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                Complete();
                if (!active)
                {
                    return;
                }
            }
            active = false;
            DOTween.Remove(this);
            Fire(onKill);
        }

        public void Complete()
        {
            if (!active || isComplete || loops < 0)
            {
                return;
            }
            delayElapsed = delay;
            GoTo(duration * loops);
        }

        public bool IsActive()
        {
            return active;
        }

        public bool IsPlaying()
        {
            return active && playing && !isComplete;
        }

        public bool IsComplete()
        {
            return active && isComplete;
        }

        // Captures the start values when the tween starts (after its delay).
        internal virtual void Startup()
        {
        }

        // Sets the tweened value at progress 0..1 of one loop.
        internal abstract void Apply(float progress);

        // Called once a frame, with the frame's time, for tweens that no Sequence holds.
        internal void Advance(float deltaTime)
        {
            if (!active || !playing || isComplete)
            {
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += deltaTime;
                if (delayElapsed < delay)
                {
                    return;
                }
                deltaTime = delayElapsed - delay;
                delayElapsed = delay;
            }
            GoTo(elapsed + deltaTime);
        }

        // Puts the tween at `position` seconds after its delay, running the callbacks it passes.
        internal void GoTo(float position)
        {
            if (!active)
            {
                return;
            }
            if (target is UnityEngine.Object unityObject && unityObject == null)
            {
                Kill();
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                Fire(onStart);
                if (!active)
                {
                    return;
                }
            }

            float full = loops < 0 ? float.MaxValue : duration * loops;
            position = Math.Max(0f, Math.Min(position, full));
            bool atEnd = position >= full;
            if (isComplete && atEnd)
            {
                return;
            }
            elapsed = position;
            int loop = atEnd ? loops - 1 : duration > 0f ? (int)(position / duration) : 0;
            float loopTime = atEnd ? duration : position - loop * duration;

            if (loop < completedLoops)
            {
                completedLoops = loop;
            }
            while (completedLoops < loop)
            {
                // Loops passed over within one step end on their last value first.
                Apply(loopType == LoopType.Yoyo && completedLoops % 2 == 1 ? 0f : 1f);
                completedLoops++;
                Fire(onStepComplete);
                if (!active)
                {
                    return;
                }
            }

            float progress = EaseManager.Evaluate(easeType, loopTime, duration);
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                progress = 1f - progress;
            }
            Apply(progress);
            if (!active)
            {
                return;
            }
            Fire(onUpdate);
            if (!active)
            {
                return;
            }

            if (!atEnd)
            {
                isComplete = false;
            }
            else if (!isComplete)
            {
                isComplete = true;
                completedLoops = loops;
                Fire(onStepComplete);
                Fire(onComplete);
                if (owner == null)
                {
                    Kill();
                }
            }
        }

        // Runs a callback; an exception in it is logged and the tween goes on, as in DOTween's
        // safe mode.
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tweener of one value between its start (read when it starts) and its end.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        T startValue;
        T endValue;

        // When set, gives the end value from the start value (relative and shortest-way tweens).
        internal Func<T, T> endFromStart;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            startValue = getter();
            if (endFromStart != null)
            {
                endValue = endFromStart(startValue);
            }
        }

        internal override void Apply(float progress)
        {
            if (progress >= 1f)
            {
                setter(endValue);
            }
            else if (progress <= 0f)
            {
                setter(startValue);
            }
            else
            {
                setter(lerp(startValue, endValue, progress));
            }
        }
    }
}
