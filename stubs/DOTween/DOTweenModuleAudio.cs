// Stands in for DOTween's audio module (DOTweenModuleAudio): DOFade on an AudioSource tweens its
// volume.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return DOTween.Make(() => target.volume, x => target.volume = x, endValue, duration, ShortcutExtensions.LerpFloat, target);
        }
    }
}
