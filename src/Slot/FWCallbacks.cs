/*
 * Hooks the slot's static spin-begin events to reset the per-spin FWSlot state and to play
 * reel-spin start sounds. OnEnable caches the slot singleton and subscribes, and OnDisable
 * unsubscribes, so the handlers run only while this component is enabled. OnSpinBegin and
 * OnSpinBeginSound both read beSlot, so they depend on the cached instance.
 */
using System;
using UnityEngine;

namespace SytaTo.Slot
{
    public class FWCallbacks : CSlotCallbacks
    {
        /// <summary>
        /// The same singleton as slot, cast with "as", so it is null when the instance is not an
        /// FWSlot.
        /// </summary>
        FWSlot beSlot;

        /// <summary>
        /// The fields must be cached before subscribing, because both handlers use them as soon as
        /// an event fires.
        /// </summary>
        void OnEnable()
        {

            this.slot = SingletonMonoBehaviour<CSlot>.Instance;
            this.beSlot = SingletonMonoBehaviour<CSlot>.Instance as FWSlot;

            CSlot.OnSpinBeginSound += this.OnSpinBeginSound;
            CSlot.OnSpinBegin += this.OnSpinBegin;
        }

        void OnDisable()
        {
            CSlot.OnSpinBeginSound -= this.OnSpinBeginSound;
            CSlot.OnSpinBegin -= this.OnSpinBegin;
        }

        /// <summary>
        /// Clears the previous spin's end flag, scatter delay, multiplier wilds and match lines
        /// before the new spin runs.
        /// </summary>
        void OnSpinBegin()
        {
            this.slot.CheckPayTable();

            this.beSlot.isSpinEnd = false;
            this.beSlot.lastScatterDelayTime = 0f;

            this.beSlot.reMoveMulWild();

            SingletonMonoBehaviour<CSlot>.Instance.MatchLineHide();
        }

        void OnSpinBeginSound()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            // Keeps the index in 0..7 before it is reduced to a sound number.
            if (this.beSlot.startOnSoundIndex > 7)
            {
                this.beSlot.startOnSoundIndex = 0;
            }

            // Gives 1..4, e.g. an index of 6 gives 6 % 4 + 1 = 3 and plays "Reel_Spin_On3".
            int randomIndex = (this.beSlot.startOnSoundIndex % 4) + 1;


            // The spin-on sound plays with no spin data, or in the base game when neither a free
            // spin nor a choice is pending, or on the spin that ends free spins.
            if (sd == null || (sd != null && ((!sd.isFreeSpin && !sd.isChoice) || sd.isEndFreeSpin)))
            {
                SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + randomIndex, 0f, false);
            }

            // Counts how many ReelSpinStart clips the player has, from 1 up to 3.
            int soundCount = 1;
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
            {
                soundCount++;
            }

            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
            {
                soundCount++;
            }

            // The integer Range excludes its upper bound, so this picks 0..soundCount-1 and maps
            // it to ReelSpinStart1..soundCount.
            int sound = UnityEngine.Random.Range(0, soundCount);

            if (soundCount > 1)
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (sound + 1), 0, false);
            }
            else
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0, false);
            }
        }
    }
}
