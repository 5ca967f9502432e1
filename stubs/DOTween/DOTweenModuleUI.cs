// Stands in for DOTween's UI module (DOTweenModuleUI): the DO... tweens the game calls on Image,
// RectTransform and ScrollRect.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.Make(() => target.color, x => target.color = x, endValue, duration, LerpColor, target);
        }

        // Tweens the alpha only; the colour channels stay as they are.
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.Make(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, ShortcutExtensions.LerpFloat, target);
        }

        // Adds only its own change (end value minus the colour at its start) to the colour, so
        // other colour tweens add up with it.
        public static Tweener DOBlendableColor(this Image target, Color endValue, float duration)
        {
            Color added = new Color(0f, 0f, 0f, 0f);
            ValueTweener<Color> t = DOTween.Make(() => new Color(0f, 0f, 0f, 0f), x =>
            {
                target.color = target.color + (x - added);
                added = x;
            }, endValue, duration, LerpColor, target);
            t.endFromStart = zero => endValue - target.color;
            return t;
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.anchoredPosition, x =>
            {
                target.anchoredPosition = snapping ? new Vector2(Mathf.Round(x.x), Mathf.Round(x.y)) : x;
            }, endValue, duration, (a, b, t) => a + (b - a) * t, target);
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.horizontalNormalizedPosition, x =>
            {
                target.horizontalNormalizedPosition = ShortcutExtensions.Snap(x, snapping);
            }, endValue, duration, ShortcutExtensions.LerpFloat, target);
        }

        static Color LerpColor(Color a, Color b, float t)
        {
            return a + (b - a) * t;
        }
    }
}
