/*
 * Runs a slot machine on top of CSlot: reel strips, the stop order of the reels, the win display
 * and a sequence of effects after each spin, plus a progressive jackpot counter. Update drives it
 * all from flags: while InSpin it stops the reels one by one, then CheckWin fills EffectCount,
 * whose slots 0..8 Update works through via EffectShowCallback until it fires EffectEndCallback.
 * ScatterCheck marks reels that should spin longer, and ReelSnap uses that mark to stop early only
 * the reels before it. Jackpot values come from server JSON in okBetCallback and ApplyResult and
 * are animated through JackPotTextAnimation.
 */
using System;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class SCSlot : CSlot
    {
		/// <summary>
		/// Popup type that StartMissFreeSpin passes to SCFreespin.Show to reopen a pending
		/// free-game choice.
		/// </summary>
		public const int FreeSpinReInit = 10;
        public ImageFont JackPotText;
        public BEImgNumber JackPotTextAnimation;
        public System.Collections.Generic.List<GameObject> ReelACC = new System.Collections.Generic.List<GameObject>();

        /// <summary>
        /// Creates the jackpot counter with the "#,###" pattern and binds it to JackPotText.
        /// setProgressive and initJackpotAni use it, so this must run before them.
        /// </summary>
        public override void InitSlot()
        {
            JackPotTextAnimation = new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0UL, 10000000000000UL, 0UL);
            JackPotTextAnimation.AddUIText(JackPotText);
        }

        /// <summary>
        /// Resumes a free game left pending in the spin data.
        /// </summary>
        public override void StartMissFreeSpin(SpinData sd)
        {
            // A free game already in progress gets its choice back from freekind and its reel
            // strips rebuilt before it starts.
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                ChoiceNum = sd.freekind;
                setReelStrip();
				
				StartFreeSpin();
            }
			else if( sd.freegame == SpinData.PLAYER_FREEGAME_CHOICE )
			{
				SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
				SCFreespin.Show(FreeSpinReInit);
				// Setting InEffectShow and InResult holds Update's effect sequence, which runs
				// only while InEffectShow is false, for as long as the choice popup is shown.
				InEffectShow = true;
				InResult = true;
			}
        }

        public override void StartFreeSpin()
        {
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            // Checking first keeps a free game that is already playing from restarting its music.
            if (!SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
            }
            SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
        }

        /// <summary>
        /// Refills ConstReel with five strips, one per reel. The base-game set and the free-spin
        /// set differ in a few entries, and the fifth strip is the same in both.
        /// </summary>
        public override void setReelStrip()
        {
            SpinData spinData = CGameManager.Instance.CurrentSpinData;

            if (ConstReel == null)
            {
                ConstReel = new System.Collections.Generic.List<int[]>();
            }
            else
            {
                ConstReel.Clear();
            }

            // Null spin data falls through to the free-spin set; only non-null data that is not a
            // free spin uses the base strips.
            if (spinData != null && !spinData.isFreeSpin)
            {
                ConstReel.Add(
                    new int[]
                    {32, 1, 1024, 4, 2, 64, 2048, 16, 8, 64, 256, 32, 1, 8192, 16, 128, 8, 2048, 2, 16, 128, 32, 256, 4,
                  256, 256, 256, 2, 64, 8192});
                ConstReel.Add(
                    new int[]
                    {32, 2, 1024, 8, 32, 2, 2048, 16, 32, 4, 16, 256, 64, 8192, 1, 4, 32, 2048, 8, 128, 16, 256, 256, 256,
                  32, 256, 2, 16, 8192});
                ConstReel.Add(
                    new int[]
                    {32, 8, 1024, 4, 2, 64, 4096, 16, 1, 64, 256, 32, 8, 8192, 16, 128, 4, 2048, 2, 16, 128, 32, 256, 4,
                  256, 256, 256, 2, 64, 8192});
                ConstReel.Add(
                    new int[]
                    {32, 2, 1024, 4, 32, 8, 2048, 16, 32, 2, 4, 256, 64, 8192, 1, 4, 32, 2048, 1, 128, 16, 256, 256, 256,
                  32, 256, 8, 16, 8192});
                ConstReel.Add(
                    new int[]
                    {256, 1, 1024, 16, 1, 64, 2048, 8, 16, 32, 16, 128, 2, 8192, 16, 8, 1, 2048, 4, 64, 2, 32, 256, 1,
                  256, 256});
            }
            else
            {
                ConstReel.Add(
                    new int[]
                    {32, 1, 1024, 4, 2, 64, 2048, 16, 8, 64, 256, 32, 1, 8192, 16, 128, 8, 2048, 2, 16, 128, 32, 256, 4,
                  256, 256, 256, 2, 64, 128});
                ConstReel.Add(
                    new int[]
                    {32, 2, 1024, 8, 32, 2, 4096, 16, 32, 4, 16, 256, 64, 8192, 1, 4, 32, 2048, 8, 128, 16, 256, 256, 256,
                  32, 256, 2, 16, 64});
                ConstReel.Add(
                    new int[]
                    {32, 8, 1024, 4, 2, 64, 4096, 16, 1, 64, 256, 32, 8, 8192, 16, 128, 4, 2048, 2, 16, 128, 32, 256, 4,
                  256, 256, 256, 2, 64, 1});
                ConstReel.Add(
                    new int[]
                    {32, 2, 1024, 4, 32, 8, 4096, 16, 32, 2, 4, 256, 64, 8192, 1, 4, 32, 2048, 1, 128, 16, 256, 256, 256,
                  32, 256, 8, 16, 64});
                ConstReel.Add(
                    new int[]
                    {256, 1, 1024, 16, 1, 64, 2048, 8, 16, 32, 16, 128, 2, 8192, 16, 8, 1, 2048, 4, 64, 2, 32, 256, 1,
                  256, 256});
            }
        }

        /// <summary>
        /// Stops the spinning reels early on request, but not past a reel that ScatterCheck marked
        /// for a longer spin.
        /// </summary>
        public override void ReelSnap()
        {
            // This does nothing until the spin result has arrived, or while a level-up effect is
            // playing.
            if (!SingletonMonoBehaviour<CSlot>.Instance.InResult || InLevelUpEffect)
                return;

            // Moves SpinAge past the wait for the first reel and starts the stop sequence at reel
            // 0 if it has not begun.
            if (InResult)
            {
                SpinAge = 0.51f;
                if (ActiveReel < 0)
                    ActiveReel = 0;
            }

            // idx is the first marked reel, or Reels.Count if none is marked. For example, with
            // five reels and reel 3 marked, only reels ActiveReel..2 are stopped here.
            int idx = Reels.Count;
            for (int i = 0; i < Reels.Count; ++i)
            {
                if (Reels[i].bSlotIndicateFirst)
                {
                    idx = i;
                    break;
                }
            }
            for (int i = ActiveReel; i < idx; ++i)
            {
                if (!Reels[i].Completed())
                {
                    // A reel still at the default distance is set to zero so it stops at once; a
                    // reel with a longer predicted distance keeps it.
                    if (MinimumRotateDistance == Reels[i].MinimumRotateDistance)
                        Reels[i].MinimumRotateDistance = 0;
                    Reels[i].Stop();

                }
            }
        }

        /// <summary>
        /// Highlights every pay at once: lines get drawn and their symbols animated, and scatter
        /// pays (line -2) only animate their symbols.
        /// </summary>
        public override void ShowAllPayLine()
        {
            stopSymbolAni();

            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[i];
                // pos becomes a bit string for playSymbolAni, e.g. 5 becomes "101".
                string payPos = Convert.ToString(pay.pos, 2);
                // Pays with any other negative line value are skipped.
                if (pay.line > -1)
                {
                    lines.ShowLine(pay.line, false);
                    playSymbolAni(payPos);
                }
                else if (pay.line == -2) //scatter
                {
                    playSymbolAni(payPos);
                }
            }

        }

        /// <summary>
        /// Shows a single pay, chosen by WinOffset during the win cycle in Update.
        /// </summary>
        public override void ShowEachPayLine()
        {

            // The first call since CheckWin moves the effect sequence past slot 0.
            if (EffectActive == 0)
            {
                InEffectShow = false;
                EffectActive++;
            }

            if (m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null && m_gm.CurrentSpinData.pays.Length == 0)
            {
                return;
            }

            // WinOffset 1 maps to pays[0], because Update keeps offset 0 for the all-pays view.
            PayData pay = m_gm.CurrentSpinData.pays[WinOffset - 1];
            string payPos = Convert.ToString(pay.pos, 2);
            if (pay.line > -1)
            {
                stopSymbolAni();
                lines.ShowLine(pay.line);
                playSymbolAni(payPos);
            }
            else if (pay.line == -2) //scatter
            {
                stopSymbolAni();
                MatchLineHide();
                playSymbolAni(payPos);
            }



        }

        /// <summary>
        /// Runs each frame: the expanding-wild effect, the win display cycle, the effect sequence
        /// and then the reel stop order, each of which can end the frame early.
        /// </summary>
        public override void Update()
        {
            // Nothing advances while a popup is open, during a scene change, or when GameKind is
            // below 1.
            if (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() ||
                CSceneManager.Instance.ReplaceScene)
                return;

            if (CGameManager.Instance.GameKind < 1)
                return;

            // The expanding-wild effect (slot 1) runs before the win display and blocks everything
            // below while it is showing.
            if (!InSpin && !InEffectShow && InResult && EffectCount[1] == 1)
            {
                InEffectShow = true;
                EffectShowCallback.Invoke(1);
                return;
            }

            if (InEffectShow)
            {
                if (EffectCount[1] == 1)
                {
                    return;
                }
            }

            // Win display: each period first shows all pays, then each pay alone, then starts
            // over.
            if (!InSpin && EffectCount[0] == 1)
            {
                if (m_gm == null && m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null)
                    return;

                // WinShowAge is zero only at the start of a period, so each view is drawn once per
                // period.
                if (WinShowAge == 0)
                {
                    if (WinOffset == 0) // all pay show
                    {
                        // The win count flag and the big-win popup flag are set only on the first
                        // pass after CheckWin.
                        if (EffectActive == 0)
                        {
                            InWinCount = true;

                            if (m_gm.CurrentSpinData.isBigwin > 0)
                            {
                                InEffectPopup = true;
                            }
                            else
                            {
                                InEffectPopup = false;
                            }
                        }


                        if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[7] == 1)
                        {
                            ShowAllPayLine();
                        }
                        else
                        {
                            ShowAllPayLine();
                        }
                    }
                    else
                    {
                        // each pay show
                        ShowEachPayLine();
                    }

                }

                // For example, with two pays WinOffset runs 0 (all pays), 1, 2 and then back to 0.
                WinShowAge += Time.deltaTime;
                if (WinShowAge > WinShowPeriod) // each pay end
                {
                    WinShowAge = 0;
                    WinOffset++;

                    if (m_gm != null && m_gm.CurrentSpinData != null)
                    {
                        if (WinOffset > m_gm.CurrentSpinData.pays.Length)
                            WinOffset = 0;
                    }
                }
            }

            // Effect sequence: works through EffectCount slots 0..8, one at a time, once the win
            // count and any popup are over.
            if (!InSpin && InResult && !InEffectShow && !InWinCount)
            {
                if (!InEffectPopup)
                {
                    // After slot 8, OnEffectEnd and EffectEndCallback fire and InResult is
                    // cleared, ending the round.
                    if (EffectActive >= 9)
                    {
                        if (EffectEndCallback != null)
                        {
                            // FspinGap grows by deltaTime, so in practice the end fires on the
                            // first frame that has a positive delta.
                            FspinGap += Time.deltaTime;

                            if (FspinGap > 0)
                            {
                                InResult = false;

                                FspinGap = 0;

                                OnEffectEnd();
                                EffectEndCallback.Invoke();
                            }

                        }
                    }
                    else if (EffectCount[EffectActive] == 0)
                    {
                        // Empty slots are skipped without showing anything.
                        EffectActive++;
                    }
                    else if (EffectShowCallback != null)
                    {
                        InEffectShow = true;
                        // Slot 0 (wins) is handled by the win display above, so the callback is
                        // not called for it.
                        if (EffectActive != 0)
                        {
                            EffectShowCallback.Invoke(EffectActive);
                        }
                    }
                    else
                    {
                        // With no callback to show an effect, the slot is cleared and skipped.
                        EffectCount[EffectActive] = 0;
                        EffectActive++;
                    }
                }

                return;
            }

            if (!InSpin)
                return;

            // ActiveReel -1 means no reel has stopped yet; reel 0 stops only after
            // FirstReelStopTime and once the result has arrived.
            if (ActiveReel == -1)
            {
                SpinAge += Time.deltaTime;
                if (SpinAge > FirstReelStopTime && InResult)
                {
                    ActiveReel = 0;
                    Reels[ActiveReel].Stop();
                }
            }
            else if (Reels[ActiveReel].PreCompleted())
            {
                // 해당 릴이 대략 멈추면 다음 릴 시작
                if (ActiveReel == Reels.Count - 1)
                {
                    // The last reel must stop fully, not just nearly, before the spin can end.
                    if (!Reels[ActiveReel].Completed())
                        return;
                }

                // Each reel that is nearly stopped is reported, and then the next reel is told to
                // stop.
                if (ReelStopCallback != null)
                {
                    ReelStopCallback.Invoke(ActiveReel);
                }

                ActiveReel++;
                if (ActiveReel < Reels.Count)
                    Reels[ActiveReel].Stop();
                else
                {
                    // After the last reel, the spin ends and the win is scored before
                    // SpinEndCallback runs.
                    InSpin = false;
                    CheckWin();
                    if (SpinEndCallback != null)
                        SpinEndCallback.Invoke();
                }
            }
        }

        /// <summary>
        /// Scores the finished spin and sets the EffectCount slots that Update will work through.
        /// </summary>
        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0;
            SpinData sd = m_gm.CurrentSpinData;
            // Balance, GameWin and, during free spins, FreeSpinTotalWins all take the same
            // totalPay.
            Balance += sd.totalPay;
            GameWin += (ulong)sd.totalPay;
            
            if (sd.isFreeSpin)
            {
                FreeSpinTotalWins += (ulong)sd.totalPay;
            }

            // Slot 0 (win display) is set only when the pay is positive.
            if ((float)sd.totalPay > 0.001f)
            {
                EffectCount[0] = 1;
            }

            // Any positive entry in extras sets slot 1, the expanding wild.
            if (sd.extras.Length > 0)
            {
                bool bExpandWild = false;
                for (int i = 0; i < sd.extras.Length; i++)
                {
                    if (sd.extras[i] > 0)
                    {
                        bExpandWild = true;
                        break;
                    }
                }

                if (bExpandWild) 
                    EffectCount[1] = 1;
            }

            if (sd.initFreeSpin)
            {
                EffectCount[7] = 1;
            }

            // Slot 8 is set for a retrigger only when the previous spin still had free spins.
            if (sd.isReinitFreeSpin && m_gm.LastSpinData != null && m_gm.LastSpinData.freespin > 0)
            {
                EffectCount[8] = 1;


            }

            if (sd.isFreeSpin)
            {
                // On a retrigger the counter is not updated here.
                if (EffectCount[8] != 1)
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
            }

            // Slot 3 marks the end of the free game.
            if (sd.isEndFreeSpin)
            {
                EffectCount[3] = 1;
            }

            // With InResult set and EffectActive at 0, Update starts the effect sequence.
            InResult = true;
            EffectActive = 0;
        }

        public override void OnEffectEnd()
        {
            base.OnEffectEnd();

            JackPotAniHide();
        }

        public void JackPotAniHide()
        {

        }

        /// <summary>
        /// Counts scatter symbols reel by reel. From the first reel after two have been seen, each
        /// reel gets the longer predicted rotation, and the first such reel is marked for ReelSnap.
        /// </summary>
        public override void ScatterCheck()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            SCGame game = (SCGame)SingletonMonoBehaviour<CGame>.Instance;
            game.ScatterCntReel = 0;
            game.ScatterCnt = 0;
            game.JackpotCntReel = 0;
            int heartCnt = 0;
            int firstCount = 0;
            bool bSlot = false;
            for (int reelIdx = 0; reelIdx < Reels.Count; reelIdx++)
            {
                // The test runs before the current reel is counted. For example, scatters on reels
                // 0 and 1 extend reels 2..4 and mark reel 2.
                if (Math.Max(heartCnt, firstCount) >= 2)
                {
                    Reels[reelIdx].MinimumRotateDistance = MinimumRotateDistancePredict;
                    if (!bSlot)
                    {
                        Reels[reelIdx].bSlotIndicateFirst = true;
                        bSlot = true;
                    }
                }


                for (int rowIdx = 0; rowIdx < RowCount; rowIdx++)
                {
                    // syms is stored row by row: with 5 reels, row 1 of reel 2 is index 5 * 1 + 2
                    // = 7.
                    int symCode = sd.syms[Reels.Count * rowIdx + reelIdx];

                    if (symCode == GetSatterCode())
                    {
                        heartCnt++;
                    }

                }
            }
        }

        /// <summary>
        /// Skips result handling when GameKind is below 1; otherwise it applies the base result and
        /// then updates the jackpot from progs.
        /// </summary>
        public override void ApplyResult(JsonData data)
        {

            if (CGameManager.Instance.GameKind < 1)
                return;

            base.ApplyResult(data);
            SpinData sd = m_gm.CurrentSpinData;
            setProgressive(sd.progs);
        }

        /// <summary>
        /// After the base bet handling, the jackpot display starts at 90% of the first "progs"
        /// value and counts up to it. For example, 100000 starts at 90000.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {

            if (CGameManager.Instance.GameKind < 1)
                return;
            
            base.okBetCallback(obj);

            // The "progs" array needs at least one entry, because element 0 is read.
            JsonData progs = obj["progs"];
            long[] jackpot = new long[progs.Count];
            jackpot = JsonMapper.ToObject<long[]>(progs.ToJson());
            JackPotTextAnimation.setCurrent((ulong)(jackpot[0]*0.9));
            setProgressive(jackpot);
        }

        /// <summary>
        /// Only the first progressive value is shown.
        /// </summary>
        public void setProgressive(long[] progs)
        {
            JackPotTextAnimation.ChangeTo((ulong)progs[0], 3000f);
        }

		/// <summary>
		/// Plays the expand sound, expands the wild on each reel whose extras entry equals 2048
		/// after 0.4 seconds, and closes the effect after 0.477 seconds. The true argument makes
		/// the delays ignore time scale.
		/// </summary>
		public void ShowWild()
		{
			SpinData sd = m_gm.CurrentSpinData;

			SoundPlayer.Instance.SoundPlayByName("ExpandWild", 0.4f, false);
			for (int i = 0; i < Reels.Count; ++i)
			{
				// extras needs at least as many entries as there are reels.
				if (sd.extras[i] == 2048)
				{
					SCReel reel = (SCReel)Reels[i];
					DOVirtual.DelayedCall(0.4f, reel.ShowWild, true);
				}
			}

            DOVirtual.DelayedCall(0.477f, ShowWildEnd, true);
        }

         /// <summary>
         /// Counts the jackpot display up from 90% of the first pay that has a positive prog.
         /// </summary>
         public void initJackpotAni()
        {
            SpinData join = m_gm.CurrentSpinData;
            for (int i = 0; i < join.pays.Length; i++)
            {
                if (join.pays[i].prog > 0)
                {
                    JackPotTextAnimation.setCurrent((ulong)(join.pays[i].prog*0.9));
                    JackPotTextAnimation.ChangeTo(join.pays[i].prog, 3000f);
                    break;
                }
            }
        }

        /// <summary>
        /// Reports effect 1 as hidden only if CheckWin flagged the expanding wild for this spin.
        /// </summary>
        public void ShowWildEnd()
        {
            if (EffectCount[1] == 1)
            {
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(1);
            }
        }

    }
}
