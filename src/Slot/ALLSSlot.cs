/*
 * Slot model for this game: three fixed reel strips, progressive jackpot counters, and the bonus
 * detection used by ALLSGame and ALLSFreespin. CheckWin adds each result's pay to Balance and
 * GameWin and records the bonus pay in BonusValue through isBonusCheck; OnSpinEnd then lights the
 * matching jackpot win marker. Progressive values arrive with the bet response and with each spin
 * result. setProgressive shows them, with the counter list reading the server array from the end.
 * SkipResult ends the win count together with both popup types.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using SytaTo;
using System;
using LitJson;

namespace SytaTo.Slot
{
    public class ALLSSlot : CSlot
    {
		public Text jeckpotText;
		public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<UnityEngine.GameObject> JackpotWinUI = new List<UnityEngine.GameObject>();
        /// <summary>
        /// Filled by InitSlot with one counter per JackpotUI entry, so both lists share indices.
        /// </summary>
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
        public const int ALLS_BLANK = 32768;
        /// <summary>
        /// -1 when there is no bonus pay, 0 when a jackpot was hit, otherwise the bucks of the line
        /// -2 pay. ALLSGame maps 4, 5 and 6 to popup types.
        /// </summary>
        public int BonusValue = -1;
        
        public override void InitSlot()
		{
            for(int i = 0; i < JackpotUI.Count; i++)
            {
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }

            for(int i = 0; i < JackpotWinUI.Count; i++)
            {
                // Win markers start hidden; OnSpinEnd shows them.
                JackpotWinUI[i].SetActive(false);
            }
        }

        public override void setReelStrip()
        {
			// Strips of 18, 20 and 18 entries, with blanks between symbols except where reel 1 has
			// three 32s in a row. ALLSReel picks its start positions from these arrays.
			ConstReel = new List<int[]>();
			ConstReel.Add(new int[]     { ALLS_BLANK, 8, ALLS_BLANK, 32, ALLS_BLANK, 32, ALLS_BLANK, 1, ALLS_BLANK, 4,
												ALLS_BLANK, 1, ALLS_BLANK, 8, ALLS_BLANK, 2, ALLS_BLANK, 16 });

			ConstReel.Add(new int[]     { ALLS_BLANK, 2, ALLS_BLANK, 32, 32, 32, ALLS_BLANK, 4, ALLS_BLANK, 2,
												ALLS_BLANK, 1, ALLS_BLANK, 8, ALLS_BLANK, 4, ALLS_BLANK, 16, ALLS_BLANK, 1 });

			ConstReel.Add(new int[]     { ALLS_BLANK, 1, ALLS_BLANK, 32, ALLS_BLANK, 32, ALLS_BLANK, 2, ALLS_BLANK, 4,
												ALLS_BLANK, 16, ALLS_BLANK, 1, ALLS_BLANK, 2, ALLS_BLANK, 8 });
        }

		public override void StartMissFreeSpin(SpinData sd)
		{
			
			// Resumes only the free spin kind of free game.
			if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
				StartFreeSpin();
		}

		public override void StartFreeSpin()
		{
			SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 1, true);
			SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
			SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);

		}

		public void playScatterSymbolAni(int reel)
		{
			// Skips the first and last rows. Symbols with a "Waiting" child have their sprite
			// hidden and that child shown.
			for (int i = 1; i < RowCount - 1; i++)
			{
				if (ObjectUtil.Find(Reels[reel].Symbols[i], "Waiting"))
				{
					Reels[reel].Symbols[i].GetComponent<SpriteRenderer>().enabled = false;
					ObjectUtil.Find(Reels[reel].Symbols[i], "Waiting").SetActive(true);
				}

			}
		}

        void OnSpinBegin1()
        {
            MatchLineHide();
        }

		void OnSpinBeginSound1()
		{

			SpinData sd = CGameManager.Instance.CurrentSpinData;

			// Counts the variants that exist. With Reel_Spin_On2 and Reel_Spin_On3 both present,
			// SoundCount is 3 and one of On1 to On3 is picked at random.
			int SoundCount = 1;
			if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2"))
				SoundCount++;
			if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3"))
				SoundCount++;

			int soundIndex = UnityEngine.Random.Range(0, SoundCount);

			// The looping spin sound and reelSpinSoundName are set only outside free spins and
			// choice rounds, or on the last free spin, so the free spin music is not covered.
			if (sd == null || (sd != null && !sd.isFreeSpin && !sd.isChoice) || (sd != null && sd.isEndFreeSpin))
			{
				if (SoundCount > 1)
				{
					SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (soundIndex + 1), 0, true);
					reelSpinSoundName = "Reel_Spin_On" + (soundIndex + 1);
				}
				else
				{
					SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0, true);
					reelSpinSoundName = "Reel_Spin_On1";
				}

			}

			// The start sound is chosen the same way, but it plays once and is not stored.
			int SoundCount2 = 1;
			if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
				SoundCount2++;
			if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
				SoundCount2++;

			soundIndex = UnityEngine.Random.Range(0, SoundCount2);
			if (SoundCount2 > 1)
			{
				SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (soundIndex + 1));
			}
			else
			{
				SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1");
			}
		}

        public bool isBonusCheck()
        {
            SpinData var = m_gm.CurrentSpinData;

            PayData[] pays = var.pays;
            bool is_bonus = false;


            // Only the first line -2 pay is used.
            for (int i = 0; i < pays.Length; i++)
            {
                if (pays[i].line == -2)
                {
                    is_bonus = true;
                    BonusValue = pays[i].bucks;
                    break;
                }
            }

			// A jackpot sets BonusValue to 0 but leaves the return value unchanged, so ALLSGame
			// still opens the popup, as type 4.
			if(var.jackpot >0)
				BonusValue = 0;

            return is_bonus;
        }
        
		public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0;
			// BonusValue is reset so an earlier bonus does not carry over when this result has
			// none.
			BonusValue = -1;

			ReelEffectActive(false);

            SpinData var = m_gm.CurrentSpinData;
            Balance += var.totalPay;
            GameWin += var.totalPay;

            if (var.isFreeSpin)
            {
                FreeSpinTotalWins += var.totalPay;
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = var.freeindx + "/" + var.freespin;
            }            

            // Effect slot 0 is flagged only for pays above 0.001.
            if (var.totalPay > 0.001f)
            {                
                EffectCount[0] = 1;
            }

            isBonusCheck();

            InResult = true;
            EffectActive = 0;
        }
        bool IsScatter( int sym)
        {
            return false;
        }

		public override void ScatterCheck()
        {
            SpinData var = CGameManager.Instance.CurrentSpinData;

			// Indices 6 and 7 are row 2 of reels 0 and 1; the third reel is passed as 0.
			int sym1 = var.syms[6];
			int sym2 = var.syms[7];
			int sym3 = 0;

			int payIndex = (SingletonMonoBehaviour<CGame>.Instance as ALLSGame).GetPayout(new int[] { sym1, sym2, sym3 });

			// A payout index of 10 or more makes reel 2 spin longer, with the predicted distance,
			// and sets its indicate flag.
			if(payIndex>=10)
			{
				Reels[2].MinimumRotateDistance = MinimumRotateDistancePredict;
				Reels[2].bSlotIndicateFirst = true;
			}

		}

        public override void ApplyResult(JsonData data)
        {
            // Results with a GameKind below 1 are ignored before the base class applies them.
            if (CGameManager.Instance.GameKind < 1)
                return;

            base.ApplyResult(data);

			SpinData var = m_gm.CurrentSpinData;
			setProgressive(var.progs);
        }

		public void setProgressive(long[] progs)
		{
			for (int i = 0; i < JackPotTextAnimation.Count; i++)
			{
				// Reversed indexing: with 3 counters, counter 0 shows progs[2]. Each value counts
				// over the 3000 passed to ChangeTo.
				JackPotTextAnimation[i].ChangeTo((ulong)progs[JackPotTextAnimation.Count - (i + 1)], 3000);
			}
		}

		public override void okBetCallback(JsonData obj)
        {
            if (CGameManager.Instance.GameKind < 1)
                return;

            base.okBetCallback(obj);

			var progs = obj["progs"];

			// The sized array is replaced at once by the parsed "progs" values.
			long[] before = new long[progs.Count];
			before = JsonMapper.ToObject<long[]>(progs.ToJson());

			for (int i = 0; i < JackPotTextAnimation.Count; i++)
			{
				// Starting at 90% means each counter visibly counts up to its value in
				// setProgressive.
				JackPotTextAnimation[i].setCurrent((ulong)(before[JackPotTextAnimation.Count - (i+1)]*0.9));
			}

			setProgressive(before);
		}

        public override void OnSpinEnd()
        {
            base.OnSpinEnd();
            var var = CGameManager.Instance.CurrentSpinData;

			if (var.pays  != null)
			{
				for(var i = 0;i< var.pays.Length;i++)
				{
					// For a bonus pay with bucks above 3, marker bucks - 4 is shown and its
					// counter hidden. Example: bucks 5 uses index 1. Both lists need an entry at
					// that index.
					if (var.pays[i].line == -2 && var.pays[i].bucks>3)
					{
						JackpotWinUI[var.pays[i].bucks - 4].SetActive(true);
						JackpotUI[var.pays[i].bucks - 4].gameObject.SetActive(false);
					}
				}
				
			}

		}
		

		public override void SkipResult()
		{
			// Does nothing unless a win count is running.
			if (InWinCount)
			{
				CGame.Win.SkipCount();
				CTopScene.Instance.CoinAniSkip();
                
                ALLSFreespin.Skip();
                CEffect.Skip();

                // If no effect has started yet, the effect is marked finished so the slot can move
                // on.
                if (EffectActive == 0)
				{
					InEffectShow = false;
					EffectActive++;
				}
			}
		}
	}
}
