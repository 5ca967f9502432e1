// Stands in for DOTween's DOVirtual.DelayedCall: a sequence of one interval that runs the callback
// when the interval ends. As in DOTween, it ignores the time scale unless told otherwise.
namespace DG.Tweening
{
    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence().AppendInterval(delay);
            s.onStepComplete = callback;
            s.ignoreTimeScale = ignoreTimeScale;
            return s;
        }
    }
}
