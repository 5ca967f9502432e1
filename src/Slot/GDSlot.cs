/*
 * Slot model for this game. It builds three fixed reel strips, keeps one progressive jackpot
 * counter, books wins and free-spin effects in CheckWin, and predicts scatter runs. ScatterCheck
 * makes reel 2 spin longer, with its slowdown flag set, when reels 0 and 1 already hold two jets.
 * okBetCallback and ApplyResult both refresh the jackpot from the server's progressive values.
 * initJackpotAni replays the count-up from a winning pay.
 */
using UnityEngine;
using System.Collections.Generic;
using SytaTo.OBTARO.Constant;

namespace SytaTo.Slot{
	public class GDSlot : CSlot {
		public const int GD_BLANK = (int)SpinData.SYMBOL.NORMAL;//32768

		public ImageFont jeckpotText;
		public BEImgNumber JackPotTextAnimation;

		float payWinAge = 0;

    public GDSlot()
      : base() {

    }

    public override void InitSlot() {

			JackPotTextAnimation = new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0);
			JackPotTextAnimation.AddUIText(jeckpotText);
		}

		public override void setReelStrip() {
			ConstReel = new List<int[]>();

      // Each strip alternates a symbol code with GD_BLANK, giving 24 entries.
      ConstReel.Add(new int[] {
        8,GD_BLANK,32,GD_BLANK,8,GD_BLANK,16,GD_BLANK,64,GD_BLANK,4,GD_BLANK,2,GD_BLANK,16,GD_BLANK,1,GD_BLANK,8,GD_BLANK,512,GD_BLANK
			});
      ConstReel.Add(new int[] {
				4,GD_BLANK,8,GD_BLANK,128,GD_BLANK,8,GD_BLANK,32,GD_BLANK,2,GD_BLANK,16,GD_BLANK,512,GD_BLANK,16,GD_BLANK,1,GD_BLANK,16,GD_BLANK
			});
			ConstReel.Add(new int[] {
				256,GD_BLANK,4,GD_BLANK,512,GD_BLANK,1,GD_BLANK,4,GD_BLANK,8,GD_BLANK,16,GD_BLANK,2,GD_BLANK,4,GD_BLANK,32,GD_BLANK,4,GD_BLANK
			});
		}

		public override void StartMissFreeSpin(SpinData sd) {
			if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN) {
				StartFreeSpin();
			}
		}

		public override void StartFreeSpin() {

			SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 1.0f, true);
			SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
			
			SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
		}

		public void playScatterSymbolAni (int reel) {
			// Only rows 1 to RowCount - 2 get the waiting animation. Where a Waiting child exists,
			// it replaces the symbol's sprite.
			for (int i = 1; i < RowCount - 1; ++i) {
				if (ObjectUtil.Find(Reels[reel].Symbols[i], "Waiting", true)) {
					Reels[reel].Symbols[i].GetComponent<SpriteRenderer>().enabled = false;
					ObjectUtil.Find(Reels[reel].Symbols[i], "Waiting", true).SetActive(true);
				}
			}
		}

		public override void okBetCallback(LitJson.JsonData obj) {
			if (CGameManager.Instance.GameKind < 1) {
				return;
			} else {
				base.okBetCallback(obj);

				//set jackpot
				LitJson.JsonData progs = obj["progs"];
				long[] arrProgs = new long[progs.Count];
				arrProgs = LitJson.JsonMapper.ToObject<long[]>(progs.ToJson());

				// The counter starts at 90% of the progressive and counts up to the full value
				// through setProgressive.
				JackPotTextAnimation.setCurrent((ulong)(arrProgs[0] * 0.9));
				setProgressive(arrProgs);
			}
		}

		public void setProgressive(long[] progs) {
			JackPotTextAnimation.ChangeTo((ulong)progs[0], 3000f);
		}
		
		public override void ApplyResult(LitJson.JsonData data) {
			if (CGameManager.Instance.GameKind < 1) {
				return;
			} else {
				base.ApplyResult(data);

				SpinData sd = m_gm.CurrentSpinData;

				setProgressive(sd.progs);
			}
		}

		public override void CheckWin() {
			WinOffset = 0;
			WinShowAge = 0;
			payWinAge = 0;

			ReelEffectActive(false);

			SpinData sd = m_gm.CurrentSpinData;

			Balance += sd.totalPay;

			GameWin += sd.totalPay;

			if (sd.isFreeSpin) {
				FreeSpinTotalWins += sd.totalPay;
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
			}

			// Any positive pay queues the plain win effect.
			if (sd.totalPay > 0.001f) {
				EffectCount[0] = 1;
			}

			// A free game with freeindx 0 marks the trigger spin and queues the free-game intro.
			if (sd.freegame == 1 && sd.freeindx == 0) {
				EffectCount[SpinData.WIN_FREE_GAME] = 1;
			}

			if (sd.isEndFreeSpin) {
				EffectCount[SpinData.ENDOF_FREE_GAME] = 1;
			}

			// Flags a result in progress and restarts effect processing from the first effect.
			InResult = true;
			EffectActive = 0;
		}


		bool IsScatter(int sym) {
			return sym == (int)SpinData.SYMBOL.JET;
		}

		public void initJackpotAni () {
			SpinData sd = m_gm.CurrentSpinData;

			// Only the first pay with a progressive amount replays the jackpot count-up.
			for (int i = 0; i < sd.pays.Length; i++) {
				if (sd.pays[i].prog > 0) {
					long prog = (long)sd.pays[i].prog;

					JackPotTextAnimation.setCurrent((ulong)(prog * 0.9));
					JackPotTextAnimation.ChangeTo((ulong)prog, 3000f);
					break;
				}
			}
		}

		public override void ScatterCheck() {
			SpinData sd = CGameManager.Instance.CurrentSpinData;

			int scatterCount = 0;
			bool firstScatter = false;//퍼스트 스캐터 리일 e_slot_indicate 보이게 함.

			for (int i = 0; i < Reels.Count; i++) {
				// This check runs before reel 2's own symbols are counted, so only jets on reels 0
				// and 1 decide it. For example, one jet on each gives a count of 2, and reel 2
				// gets MinimumRotateDistancePredict.
				if (scatterCount >= 2 && i == 2) {
					Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;

					if (!firstScatter) {
						Reels[i].bSlotIndicateFirst = true;
						firstScatter = true;
					}
				}

				// syms is row-major with index Reels.Count * j + i, and rows 0 and 4 are skipped.
				for (int j = 0; j < RowCount; j++) {
					if (j == 0 || j == 4) {
						continue;
					}

					int nSym = sd.syms[Reels.Count * j + (0 + i)];
					if (IsScatter(nSym)) {
						scatterCount++;
					}
				}
			}
		}
	}
}
