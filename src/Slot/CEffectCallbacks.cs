/*
 * Plays win-tier sounds, one sound for each public method that is invoked. The effect sounds play
 * on every call. The popup sounds are guarded by CEffect's isBigWinLoopSound, isMegaWinLoopSound
 * and isGreatWinLoopSound flags, so each plays once until the next ShowCoin clears them.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class CEffectCallbacks : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void BigWinSound()
        {
            SoundPlayer.Instance.SoundPlayByName("Big Win EFFECT");
        }

        public void MegaWinSound()
        {
            SoundPlayer.Instance.SoundPlayByName("Mega Win EFFECT");
        }

        public void GreatWinSound()
        {
            SoundPlayer.Instance.SoundPlayByName("Great Win EFFECT");
        }

        public void BigWinLoopSound()
        {
            // Depends on CEffect.instance, which CEffect assigns in its Start. The flag is set
            // before the sound plays, so any repeat call in the same show is ignored.
            if(CEffect.instance.isBigWinLoopSound == false)
            {
                CEffect.instance.isBigWinLoopSound = true;
                SoundPlayer.Instance.SoundPlayByName("Big Win Popup");
            }
        }

        public void MegaWinLoopSound()
        {
            if (CEffect.instance.isMegaWinLoopSound == false)
            {
                CEffect.instance.isMegaWinLoopSound = true;
                SoundPlayer.Instance.SoundPlayByName("Mega Win Popup");
            }
        }

        public void GreatWinLoopSound()
        {
            if (CEffect.instance.isGreatWinLoopSound == false)
            {
                CEffect.instance.isGreatWinLoopSound = true;
                SoundPlayer.Instance.SoundPlayByName("Great Win Popup");
            }
        }
    }
}
