/*
 * Maps slot effect numbers to popups, free-game screens and wild displays, and handles what
 * follows the end of a spin. OnSpinEnd lets CSlot finish first. A coroutine then waits for
 * SlotEffectHide to clear effect 1 before it updates the UI, animates the balance and picks a win
 * presentation. While reels stop, OnReelStop counts consecutive matching reels from reel 0 and
 * sets flags that PlaySoundAcc reads to show an acceleration effect and sound. SlotEffectHide
 * clears effect counters and, after effect 7, requests the next spin with "choice".
 */
using UnityEngine;
using System.Collections;

namespace SytaTo.Slot
{
    public class QAGame : CGame
    {
        public QAFreespin freegame;

        /// <summary>
        /// OnReelStop sets these when 2, 3 or 4 consecutive reels have matched, and PlaySoundAcc
        /// reads them for values 1, 2 and 3. All three are cleared when reel 0 stops.
        /// </summary>
        private bool activeScatter;
        private bool activeScatter1;
        private bool activeScatter2;


        /// <summary>
        /// The next reel index that must match in QAReel.ReelBounceDN for the bonus sound; it
        /// advances by one for each consecutive matching reel.
        /// </summary>
        public int ScatterCntReel;
        /// <summary>
        /// The next reel index that must match in OnReelStop. Counting starts from whatever value
        /// it holds when reel 0 stops, so it must be 0 at the start of a spin.
        /// </summary>
        public int ScatterCnt;

        public override void OnEffectShow(int value)
        {
            // Numbers not listed here are ignored.
            if (value == 2 || value == 4)
            {
                CEffect.Show(value);
            }
            else if (value == 7 || value == 3 || value == 8)
            {
                QAFreespin.Show(value);
            }
            else if (value == 5)
            {
                SlotPopup.Show(5); // MainRandomWild
            }
            else if (value == 6)
            {
                SlotPopup.Show(6); // PickBonus
            }
            else if (value == 1)
            {
                // The cast throws unless the CSlot singleton is a QASlot.
                QASlot q = (QASlot)SingletonMonoBehaviour<CSlot>.Instance;
                q.ShowWild();
            }
        }

        public override void OnSpinEnd()
        {
            // CSlot's own end-of-spin handling runs first, and the rest is deferred to the
            // coroutine.
            Slot.OnSpinEnd();

            StartCoroutine(DelayCallOnSpinEnd());
        }

        IEnumerator DelayCallOnSpinEnd()
        {
            // Polls once per frame until SlotEffectHide(1, ...) sets EffectCount[1] back to 0.
            while (Slot.EffectCount[0x1] == 1)
            {
                yield return null;
            }

            UpdateUI(false);

            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if (Slot.GameWin > 0)
            {
                // The same duration is passed to both the balance count-up and the coin effect.
                float fAddTime = getTweenTime(0);

                TopUI.SetCoinBalance(Slot.Balance, 0, fAddTime, false, "Default");
                // A jackpot takes priority over the big-win levels and passes an extra 5 to
                // ShowCoin. Level 1 and the levels above it show coins and start effect 1. A plain
                // win loops the WinCount sound.
                if (sd != null && sd.jackpot == 1)
                {
                    onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, fAddTime, 5);
                }
                else if (sd.isBigwin > 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, fAddTime);
                    onStartEffect(1);
                }
                else if (sd.isBigwin == 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, fAddTime);
                    onStartEffect(1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }

            }


            if (sd.isChangeMystery)
            {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }

            // The debug string is cleared after an ordinary spin and after the last free spin, so
            // it is kept through a free-spin or choice sequence.
            if (sd != null && (sd == null || !sd.isFreeSpin) && !sd.isChoice)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if (sd != null && sd.isFreeSpin && sd.isEndFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }

        #region Override Methods
        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            // Delays of 0.01 seconds or less skip the wait and hide in the same frame.
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }

            // Effect 1 does not advance EffectActive; every other value does.
            if (value == 1)
            {
                Slot.EffectCount[value] = 0;
                Slot.InEffectShow = false;
            }
            else
            {
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
            }

            if (value == 7) //freegame
            {
                // After the free-game popup, the effect stage is set to 9, the result phase is
                // ended and the next spin is requested with "choice".
                Slot.EffectActive = 9;
                Slot.InResult = false;
                OnButtonSpin("choice");
            }
        }
        #endregion





        public override void PlaySoundAcc(int value)
        {
            // Values below 1 leave the current effects and sounds untouched.
            if (value < 1)
                return;

            // Every acceleration object is turned off and any playing Reel_Acc is stopped first,
            // so at most one shows at a time. Values above 3 do only this clearing.
            QASlot q = (QASlot)Slot;
            for (int i = 0; i < q.ReelACC.Count; i++)
            {
                q.ReelACC[i].SetActive(false);
            }

            if (SoundPlayer.Instance.IsSoundPlaying("Reel_Acc"))
            {
                SoundPlayer.Instance.SoundStopByName("Reel_Acc");
            }

            // Value 1 pairs with activeScatter and ReelACC[0], value 2 with activeScatter1 and
            // ReelACC[1], and value 3 with activeScatter2 and ReelACC[2]. The reel spin sound is
            // muted while Reel_Acc plays.
            if (value == 1)
            {
                if (activeScatter)
                {
                    if (SoundPlayer.Instance.IsSoundPlaying(Slot.reelSpinSoundName))
                    {
                        SoundPlayer.Instance.SoundMute(Slot.reelSpinSoundName, true);
                    }
                    q.ReelACC[0].SetActive(true);
                    SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0, false);
                }
            }
            else if (value == 2)
            {
                if (activeScatter1)
                {
                    if (SoundPlayer.Instance.IsSoundPlaying(Slot.reelSpinSoundName))
                    {
                        SoundPlayer.Instance.SoundMute(Slot.reelSpinSoundName, true);
                    }
                    q.ReelACC[1].SetActive(true);
                    SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0, false);
                }
            }
            else if (value == 3)
            {
                if (activeScatter2)
                {
                    if (SoundPlayer.Instance.IsSoundPlaying(Slot.reelSpinSoundName))
                    {
                        SoundPlayer.Instance.SoundMute(Slot.reelSpinSoundName, true);
                    }
                    q.ReelACC[2].SetActive(true);
                    SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0, false);
                }
            }
        }

        public override void OnReelStop(int value)
        {
            SpinData sd = m_gm.CurrentSpinData;
            // Flags from the previous spin are cleared when the first reel stops.
            if (value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
                activeScatter2 = false;
            }

            for (int i = 0; i < sd.symn; i++)
            {
                // Indices whose remainder by 5 equals value belong to this reel; for example, reel
                // 2 of 15 symbols checks 2, 7 and 12.
                if (i % 5 == value)
                {
                    if (sd.syms[i] == 4096 || sd.syms[i] == 2048)
                    {
                        // Code 4096 always starts its waiting animation, while 2048 does so only
                        // when it extends the consecutive count.
                        if(sd.syms[i] ==4096)
                            Slot.playWaitingSymbolPos(i);

                        // A reel counts only when it is next in line, so matches must run
                        // consecutively from reel 0, and a reel with two matches counts once. For
                        // example, matches on reels 0, 1 and 3 leave ScatterCnt at 2.
                        if (value == ScatterCnt)
                        {
                            ScatterCnt = value + 1;

                            if (sd.syms[i] == 2048)
                                Slot.playWaitingSymbolPos(i);


                            // A count of 2 after reel 1 sets activeScatter for PlaySoundAcc(1);
                            // counts of 3 and 4 set the next two flags.
                            if (ScatterCnt == 2)
                            {
                                activeScatter = true;
                            }
                            else if (ScatterCnt == 3)
                            {
                                activeScatter1 = true;
                            }
                            else if (ScatterCnt == 4)
                            {
                                activeScatter2 = true;
                            }
                        }
                    }
                }
            }

            // Base handling runs after the flags have been updated.
            base.OnReelStop(value);
        }
    }
}
