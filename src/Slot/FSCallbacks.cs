/*
 * Hooks the slot's static spin events to prepare the reels and start spin audio for this game.
 * OnEnable caches the CSlot singleton into slot and subscribes, and OnDisable removes the same
 * three handlers, so the shared static events hold this object only while it is enabled. When a
 * spin begins, OnSpinBegin refreshes the pay table, hides matched lines and lifts the reel
 * dimming. OnSpinBeginSound picks random variants of the reel sounds by counting which numbered
 * names the sound player has.
 */
using UnityEngine;

namespace SytaTo.Slot {
    using Debug = UnityEngine.Debug;

    public class FSCallbacks : CSlotCallbacks {
        void OnEnable() {
            // slot must be set before any handler can run, which is why it is assigned ahead of
            // the subscriptions.
            slot = SingletonMonoBehaviour<CSlot>.Instance;
            CSlot.OnSpinBeginSound += OnSpinBeginSound;
            CSlot.OnSpinBegin += OnSpinBegin;
            CSlot.OnEffectStart += OnEffectStart;
        }

        void OnDisable() {
            CSlot.OnSpinBeginSound -= OnSpinBeginSound;
            CSlot.OnSpinBegin -= OnSpinBegin;
            CSlot.OnEffectStart -= OnEffectStart;
        }

        void OnEffectStart() {
        }

        void OnSpinBegin() {
            // Runs on each spin start; the reel dimming turned off below is switched on by
            // FSGame's win counting when a spin pays.
            slot.CheckPayTable();
            slot.MatchLineHide();
            FSGame game = (FSGame)SingletonMonoBehaviour<CGame>.Instance;
            ((FSSlot)slot).reelDimmed.SetActive(false);
        }

        void OnSpinBeginSound() {
            SpinData m_SpinData4 = CGameManager.Instance.CurrentSpinData;
            // Counts variant 1 plus each of 2 and 3 the player has; with both present the count is
            // 3, and Random.Range(0, 3) gives 0 to 2, naming variants 1 to 3.
            int soundCount = 1;
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2")) {
                soundCount++;
            }
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3")) {
                soundCount++;
            }
            var soundIdx = Random.Range(0, soundCount);
            // Starts the reel sound when there is no spin data, on a spin that is neither a free
            // spin nor a choice, or on the spin that ends free spins; other free spins skip it.
            if (m_SpinData4 == null || m_SpinData4 != null && (!m_SpinData4.isFreeSpin && !m_SpinData4.isChoice || m_SpinData4.isEndFreeSpin)) {
                if (soundCount > 1) {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (soundIdx + 1), 0.0f, true);
                    // Records on the shared slot which variant was started.
                    slot.reelSpinSoundName = "Reel_Spin_On" + (soundIdx + 1);
                } else {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0.0f, true);
                    slot.reelSpinSoundName = "Reel_Spin_On1";
                }
            }

            // Same variant pick for the start sound, which plays on every spin whatever the spin
            // data, passing false where the reel sound passes true.
            var spinSoundCnt1 = 1;
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2")) {
                spinSoundCnt1++;
            }
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3")) {
                spinSoundCnt1++;
            }
            var soundIdx1 = Random.Range(0, spinSoundCnt1);
            if (spinSoundCnt1 > 1) {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (soundIdx1 + 1), 0.0f, false);
            } else {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0.0f, false);
            }
        }
    }
}
