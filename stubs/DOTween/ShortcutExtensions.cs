// Stands in for DOTween's ShortcutExtensions: the DO... tweens on Transform that the game calls,
// and DOKill on any component. Each tween's target is the component it was made on.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration, LerpVector3, target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = Snap(x, snapping);
                target.localPosition = p;
            }, endValue, duration, LerpFloat, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = Snap(y, snapping);
                target.localPosition = p;
            }, endValue, duration, LerpFloat, target);
        }

        // Moves the world position by `byValue`, adding only its own change, so other tweens on the
        // same position add up with it.
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            Vector3 moved = Vector3.zero;
            return DOTween.Make(() => Vector3.zero, x =>
            {
                x = Snap(x, snapping);
                target.position = target.position + (x - moved);
                moved = x;
            }, byValue, duration, LerpVector3, target);
        }

        // Follows the waypoints from the current local position in straight segments, each taking
        // time in proportion to its length (the path type's curve is not drawn).
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            // The getter runs once, when the tween starts: it notes where the path begins.
            Vector3 start = Vector3.zero;
            return DOTween.Make(() =>
            {
                start = target.localPosition;
                return 0f;
            }, f => target.localPosition = PointOnPath(start, path, f), 1f, duration, LerpFloat, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(() => target.localScale, x => target.localScale = x, endValue, duration, LerpVector3, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Tweens the Euler angles: Fast turns each axis the short way, FastBeyond360 goes to the
        // given angles however many turns that takes, the AxisAdd modes turn by the given angles.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            ValueTweener<Vector3> t = DOTween.Make(() => target.eulerAngles, x => target.eulerAngles = x, endValue, duration, LerpVector3, target);
            if (mode == RotateMode.Fast)
            {
                t.endFromStart = s => new Vector3(s.x + Mathf.DeltaAngle(s.x, endValue.x), s.y + Mathf.DeltaAngle(s.y, endValue.y), s.z + Mathf.DeltaAngle(s.z, endValue.z));
            }
            else if (mode != RotateMode.FastBeyond360)
            {
                t.endFromStart = s => s + endValue;
            }
            return t;
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        internal static float LerpFloat(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        internal static float Snap(float x, bool snapping)
        {
            return snapping ? Mathf.Round(x) : x;
        }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        // The point at fraction f (0..1) of the length of start -> path[0] -> path[1] -> ...
        static Vector3 PointOnPath(Vector3 start, Vector3[] path, float f)
        {
            float total = 0f;
            Vector3 from = start;
            foreach (Vector3 p in path)
            {
                total += Vector3.Distance(from, p);
                from = p;
            }
            float left = f * total;
            from = start;
            foreach (Vector3 p in path)
            {
                float length = Vector3.Distance(from, p);
                if (length > 0f && left <= length)
                {
                    return from + (p - from) * (left / length);
                }
                left -= length;
                from = p;
            }
            return from;
        }
    }
}
