/*
 * Hooks slot-specific behaviour onto CSlot's static spin events. OnEnable caches the slot and
 * subscribes the handlers, and OnDisable removes the same handlers. At spin start it refreshes the
 * pay table, clears win highlights, lights the reels, sets reel alpha and starts slot effect 0 if
 * that effect is idle. The sound handler picks a random variant of the reel loop sound and of the
 * reel start sound from the variants that are registered.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class GSCallbacks : CSlotCallbacks
    {
        void OnEnable()
        {
            // The cast throws if the CSlot singleton is not a GSSlot.
            slot = (GSSlot)SingletonMonoBehaviour<CSlot>.Instance;
           
            // These are removed again in OnDisable, so re-enabling the component does not add
            // duplicate handlers.
            CSlot.OnSpinBeginSound += OnSpinBeginSound;
            CSlot.OnSpinBegin += OnSpinBegin;
            CSlot.OnEffectStart += OnEffectStart;
        }

        void OnDisable()
        {
            CSlot.OnSpinBeginSound -= OnSpinBeginSound;
            CSlot.OnSpinBegin -= OnSpinBegin;
            CSlot.OnEffectStart -= OnEffectStart;
        }

        void OnEffectStart()
        {

        }

        void OnSpinBegin()
        {
			slot.CheckPayTable();
			slot.MatchLineHide();
			GSGame gsg = (GSGame)SingletonMonoBehaviour<CGame>.Instance;
            gsg.ReelLight.SetActive(true);
            ((GSSlot)slot).setReelAlpha();

            if (!gsg.SlotEffectAni[0].activeSelf)
            {
                gsg.showSlotEffect(0);
            }
        }

        void OnSpinBeginSound()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
           
            // The variant count starts at 1 and grows by one for each of variants 2 and 3 that is
            // registered. Random.Range with ints excludes its upper bound, so a runs from 0 to
            // soundCnt-1. For example, if only variant 2 is present, soundCnt is 2 and the loop
            // plays variant 1 or 2.
            int soundCnt = 1;
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2"))
            {
                soundCnt++;
            }
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3"))
            {
                soundCnt++;
            }

            int a = UnityEngine.Random.Range(0, soundCnt);

            // The loop plays on normal spins, when there is no spin data, or on the last free
            // spin. It is skipped during free spins and choice spins. Its name is stored so the
            // sound can be stopped later.
            if (sd == null || (sd != null && !sd.isFreeSpin && !sd.isChoice) || sd.isEndFreeSpin) {
                if (soundCnt > 1) {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (a + 1), 0.0f, true);
                    slot.reelSpinSoundName = "Reel_Spin_On" + (a + 1);
                } else {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0.0f, true);
                    slot.reelSpinSoundName = "Reel_Spin_On1";
                }
            }

            // A separate pick for the one-shot start sound, which plays on every kind of spin.
            soundCnt = 1;
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
            {
                soundCnt++;
            }
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
            {
                soundCnt++;
            }

            a = UnityEngine.Random.Range(0, soundCnt);

            if (soundCnt > 1) {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (a + 1), 0.0f, false);
            } else {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0.0f, false);
            }
        }
    }
}
