/*
 * Hooks this slot's spin-start events to board cleanup and spin sounds. OnEnable caches the CSlot
 * singleton and subscribes to the static CSlot spin events, and OnDisable removes the same
 * handlers, so the two must stay balanced to avoid duplicate or dangling calls. When a spin
 * begins, paylines are checked and hidden and wild wins are cleared. The sound handler picks
 * random variants of the reel loop sound and the start sound.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;


namespace SytaTo.Slot
{
    using System;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    /// <summary>
    /// 이벤트로 넘겨는 이벤트 호출 부분 sample
    /// </summary>
    public class LFCallbacks : CSlotCallbacks
    {
        private void OnEnable()
        {
            this.slot = SingletonMonoBehaviour<CSlot>.Instance;
            CSlot.OnSpinBeginSound += OnSpinBeginSound;
            CSlot.OnSpinBegin += OnSpinBegin;
        }

        private void OnDisable()
        {
            CSlot.OnSpinBeginSound -= OnSpinBeginSound;
            CSlot.OnSpinBegin -= OnSpinBegin;
        }

        private void OnEffectStart()
        {
        }



        private void OnSpinBegin()
        {
            this.slot.CheckPayTable();
            this.slot.MatchLineHide();
            (this.slot as LFSlot).RemoveWildWin();

        }

        /// <summary>
        /// Each sound family counts variant 1 as always present and adds one for each extra name
        /// the player knows. Random.Range with int bounds excludes max, so max 3 yields suffixes 1
        /// to 3.
        /// </summary>
        private void OnSpinBeginSound()
        {
            SpinData data = CGameManager.Instance.CurrentSpinData;

            int max = 1;

            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2")) {
                max++;
            }
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3")) {
                max++;
            }

            int randNum = UnityEngine.Random.Range(0, max);

            // The looping reel sound is started, and its name stored in reelSpinSoundName, only
            // when there is no spin data, outside free spins and choice, or on the spin that ends
            // a free spin.
            if (data == null) {
                if (max > 1) {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (randNum + 1), 0.0f, true);
                    slot.reelSpinSoundName = "Reel_Spin_On" + (randNum + 1);

                } else {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0.0f, true);
                    slot.reelSpinSoundName = "Reel_Spin_On1";
                }
            } else {
                if ((!data.isFreeSpin && !data.isChoice) || data.isEndFreeSpin) {
                    if (max > 1) {
                        SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (randNum + 1), 0.0f, true);
                        slot.reelSpinSoundName = "Reel_Spin_On" + (randNum + 1);

                    } else {
                        SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0.0f, true);
                        slot.reelSpinSoundName = "Reel_Spin_On1";
                    }
                }

            }

            // The one-shot start sound is picked the same way and plays on every spin.
            max = 1;

            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2")) {
                max++;
            }
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3")) {
                max++;
            }

            randNum = UnityEngine.Random.Range(0, max);

            if (max > 1) {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (randNum + 1), 0.0f, false);
            } else {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0.0f, false);
            }
        }
    }
}
