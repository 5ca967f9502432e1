// Stands in for DOTween's EaseManager (DG.Tweening.Core.Easing): turns a tween's elapsed time
// into its progress (0 to 1). Every Ease value (and an AnimationCurve, given as INTERNAL_Custom)
// is moved linearly: the stand-in keeps the timing and the end values, not the shape of the motion.
namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        public static float Evaluate(Ease easeType, float time, float duration)
        {
            if (duration <= 0f || time >= duration)
            {
                return 1f;
            }
            if (time <= 0f)
            {
                return 0f;
            }
            return time / duration;
        }
    }
}
