// Stands in for DOTween's Sequence: a timeline of tweens, intervals and callbacks. A tween put in
// a sequence leaves the frames' list and is moved by the sequence; it starts (reads its start
// value) when the sequence reaches it. Infinite loops inside a sequence play once, as in DOTween.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float lastInsertAt;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            lastInsertAt = duration;
            return Add(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Add(lastInsertAt, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            return Add(atPosition, t);
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsertAt = duration;
            duration += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            foreach (Item item in items)
            {
                item.at += interval;
            }
            lastInsertAt += interval;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { at = duration, callback = callback });
            return this;
        }

        Sequence Add(float at, Tween t)
        {
            t.owner = this;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            DOTween.Remove(t);
            items.Add(new Item { at = at, tween = t });
            duration = System.Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal override void Apply(float progress)
        {
            float time = progress * duration;
            for (int i = 0; i < items.Count && IsActive(); i++)
            {
                Item item = items[i];
                if (item.tween != null)
                {
                    // At the sequence's end every tween is at its own end.
                    float local = progress >= 1f ? float.MaxValue : time - item.at - item.tween.delay;
                    if (local >= 0f || item.tween.started)
                    {
                        item.tween.GoTo(local);
                    }
                }
                else if (time >= item.at || progress >= 1f)
                {
                    if (!item.fired)
                    {
                        item.fired = true;
                        Fire(item.callback);
                    }
                }
                else
                {
                    item.fired = false;
                }
            }
        }
    }
}
