/*
 * Subscribes to the slot's static spin-begin events while the component is enabled. On each spin
 * start it refreshes the pay table, hides match lines, dims the reels and resets the lighting
 * effect. It also picks a random reel-spin loop and start sound from whichever numbered variants
 * exist.
 */
namespace SytaTo.Slot {
    using System;
    using UnityEngine;
    using DG.Tweening;
   
    public class RSCallbacks : CSlotCallbacks {

        protected void OnEnable() {
            slot = CSlot.Instance;

            CSlot.OnSpinBeginSound += OnSpinBeginSound;
            CSlot.OnSpinBegin += OnSpinBegin;
        }

        /// <summary>
        /// Removes the same handlers added in OnEnable, so a disabled object is no longer called by
        /// the static events.
        /// </summary>
        protected void OnDisable() {
            CSlot.OnSpinBeginSound -= OnSpinBeginSound;
            CSlot.OnSpinBegin -= OnSpinBegin;
        }

        protected void OnEffectStart() {
            
        }

        protected void OnSpinBegin() {
            slot.CheckPayTable();
            slot.MatchLineHide();

            RSGames games = (RSGames)CGame.Instance;
            (slot as RSSlot).setDimmed(true);   //dimGame
            games.setlightingEffect(0);
        }

        protected void OnSpinBeginSound() {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            // Variant 1 is always counted and variants 2 and 3 each add one when present, so
            // Random.Range(0, cnt) gives 0..cnt-1; with cnt 3 the name suffix is 1, 2 or 3.
            int cnt = 1;
            if(SoundPlayer.Instance.CheckByName("Reel_Spin_On2")) {
                cnt++;
            }

            if(SoundPlayer.Instance.CheckByName("Reel_Spin_On3")) {
                cnt++;
            }

            int i = UnityEngine.Random.Range(0, cnt);

            // The looping sound starts only outside free spins and choice rounds, or on the last
            // free spin, and its name is stored on the slot.
            if(sd == null || (sd != null && (!sd.isFreeSpin && !sd.isChoice || sd.isEndFreeSpin))) {
                if(cnt > 1) {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (i + 1), 0, true);
                    slot.reelSpinSoundName = "Reel_Spin_On" + (i + 1);
                } else {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0, true);
                    slot.reelSpinSoundName = "Reel_Spin_On1";
                }
            }

            int cnt1 = 1;
            if(SoundPlayer.Instance.CheckByName("ReelSpinStart2")) {
                cnt1++;
            }

            if(SoundPlayer.Instance.CheckByName("ReelSpinStart3")) {
                cnt1++;
            }

            i = UnityEngine.Random.Range(0, cnt1);
            if(cnt1 > 1) {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (i + 1), 0, false);
            } else {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0, false);
            }
            
        }
    }    
}
