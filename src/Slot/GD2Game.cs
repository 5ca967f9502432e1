/*
 * Game-flow overrides for the three-column slot. They route effect codes to their popups, settle
 * wins and notices when a spin ends, and play reel-stop sounds. When a column stops, they also
 * look for the 10x wild symbol in that column. SlotEffectHide reverses the flags that CheckWin
 * sets in the slot: it clears an EffectCount entry and adds one to EffectActive. The reelAccel
 * object is hidden in initSlot and again when the third reel stops, and PlaySoundAcc shows it.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class GD2Game : CGame
    {
        private bool activeScatter = false;
        /// <summary>
        /// PlaySoundAcc reads this flag, and OnReelStop clears both flags when reel 0 stops.
        /// </summary>
        private bool activeScatter1 = false;

        public GameObject reelAccel;
        public override void initSlot()
        {
            base.initSlot();
            
            this.reelAccel.SetActive(false);
        }

        public override void OnEffectShow(int value)
        {
            base.OnEffectShow(value);

            // Code 4 goes to the general effect, the free-spin start and end codes go to
            // GD2Freespin, and all other codes get only the base handling.
            if (value == 4)
            {
                CEffect.Show(value);
            }
            else if (value == CGame.EFFECT_START_FREESPIN || value == CGame.EFFECT_MISS) {
                GD2Freespin.Show(value);
            }
        }

        public override void OnSpinEnd()
        {
            Slot.OnSpinEnd();

            SpinData sd = CGameManager.Instance.CurrentSpinData;

            if (Slot.GameWin > 0)
            {
                // Only a winning spin updates the UI and moves the coin balance. The balance
                // change uses the tween time, so it ends at the same moment as the coin effect.
                this.UpdateUI();

                float fDelay = getTweenTime();
                TopUI.SetCoinBalance(Slot.Balance, 0, fDelay);

                // The jackpot and each big-win level use the same calls, ShowCoin and
                // onStartEffect(1); only the order differs. A small win plays just the WinCount
                // sound.
                if (sd != null && sd.jackpot == 1)
                {
                    this.onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, fDelay);
                }
                else if (sd.isBigwin > 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, fDelay);
                    this.onStartEffect(1);
                }
                else if (sd.isBigwin == 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, fDelay);
                    this.onStartEffect(1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }
            }

            if (sd.isChangeMultiplier)
            {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }

            if (sd.isChangeMystery)
            {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }

            // The debug string is cleared after every base-game spin and after the last free spin,
            // and kept during the spins in between.
            if (sd != null && !sd.isFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if (sd != null && sd.isFreeSpin && sd.isEndFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            // A delay of 0.01 seconds or less is skipped, so the flags reset in the same frame.
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }

            // Clears the flag that CheckWin set for this effect and counts one more finished
            // effect.
            this.Slot.EffectCount[value] = 0;

            this.Slot.EffectActive++;
            this.Slot.InEffectShow = false;
        }

        public override void PlaySoundAcc(int value)
        {
            // Acts only for reel 1 and only when activeScatter1 is set. The normal spin sound is
            // muted before "Reel_Acc" plays.
            if (value == 1)
            {
                if (this.activeScatter1)
                {
                    if (SoundPlayer.Instance.IsSoundPlaying(this.Slot.reelSpinSoundName))
                    {
                        SoundPlayer.Instance.SoundMute(this.Slot.reelSpinSoundName, true);
                    }

                    SoundPlayer.Instance.SoundPlayByName("Reel_Acc");

                    this.reelAccel.SetActive(true);
                }
            }
        }

        public override void OnReelStop(int value)
        {
            SpinData sd = this.m_gm.CurrentSpinData;
            // During free spins the stop sound is always "ReelStop1". In the base game it is
            // "ReelStop1" only while "Reel_Spin_On1" is still playing, and "ReelStop2" otherwise.
            if (sd.isFreeSpin)
            {
                SoundPlayer.Instance.SoundPlayByName("ReelStop1");
            }
            else
            {
                if (SoundPlayer.Instance.IsSoundPlaying("Reel_Spin_On1"))
                {
                    SoundPlayer.Instance.SoundPlayByName("ReelStop1");
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("ReelStop2");
                }
            }

            SpinData Loadsd = this.m_gm.CurrentSpinData;
           
            if (value == 2)
            {
                this.reelAccel.SetActive(false);
            }

            if (value == 0)
            {
                this.activeScatter = false;
                this.activeScatter1 = false;
            }

            // Symbols are stored three to a row, so i % 3 is the column and i / 3 is the row. For
            // example, i = 7 is column 1, row 2. Only the stopped column is checked, and rows 0
            // and 4 are skipped.
            for (int i = 0; i < Loadsd.symn; i++)
            {
                if (i % 3 != value)
                {
                    continue;
                }

                if (i / 3 == 0 || i / 3 == 4)
                {
                    continue;
                }

                if (Is10xWild(Loadsd.syms[i]))
                {
                    SoundPlayer.Instance.SoundPlayByName("10X wild Symbol");
                    Slot.playWaitingSymbolPos(i);
                }
            }

            base.OnReelStop(value);
        }

        /// <summary>
        /// Compares the symbol with a single fixed code.
        /// </summary>
        public bool Is10xWild(int sym)
        {
            return (sym == 0x40) ? true : false;
        }
    }
}
