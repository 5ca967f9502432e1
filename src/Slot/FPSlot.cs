using UnityEngine;
using System.Collections.Generic;

namespace SytaTo.Slot
{
	/// <summary>
	/// Slot of FP: nine one-row reels on a 3x3 grid. Jackpot symbols (0x80) stick while the
	/// server's respin count runs; a line -2 pay carries the jackpot kind in its bucks (5-9 open
	/// the jackpot popups). Effect slots run 0..10 (9 free-spin intro, 10 more spins, 5 free-spin
	/// end, 3 respin), so the queue goes past CSlot's nine.
	/// </summary>
	public class FPSlot : CSlot
	{
		public const int FP_JACKPOT = 0x80;
		public const int EffectMax = 11;

		public List<ImageFont> JackpotUI = new List<ImageFont>();
		public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
		public List<GameObject> freeReelBG = new List<GameObject>();

		public int bucks;
		public int respinIndex;
		public int reelAccelIndex = -1;
		public bool isLevelUpPopup;
		public List<int> newjackpotSymbolIndex = new List<int>();

		public override void Awake()
		{
			base.Awake();
			EffectCount = new int[EffectMax];
			for (int i = 0; i < JackpotUI.Count; i++)
			{
				JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,##0", 0, 10000000000000, 0));
				JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
			}
		}

		/// <summary>
		/// The code has no strips for FP: each reel turns through the symbols it names (1-64,
		/// the jackpot 0x80 and the scatter 0x100), each reel from another start.
		/// </summary>
		public override void setReelStrip()
		{
			int[] codes = { 1, 2, 4, 8, 16, 32, 64, FP_JACKPOT, 1, 2, 4, 8, 0x100 };
			ConstReel = new List<int[]>();
			for (int r = 0; r < Reels.Count; r++)
			{
				int[] strip = new int[codes.Length];
				for (int i = 0; i < codes.Length; i++)
					strip[i] = codes[(i + r) % codes.Length];
				ConstReel.Add(strip);
			}
		}

		/// <summary>
		/// A respin (respinIndex above zero) is not charged: the bet CSlot.Spin takes is given back.
		/// </summary>
		public override SlotReturnCode Spin(string prototype)
		{
			if (respinIndex <= 0)
				return base.Spin(prototype);
			Balance += TotalBet;
			SlotReturnCode code = base.Spin(prototype);
			if (code != SlotReturnCode.FALSE)
				Balance -= TotalBet;
			return code;
		}

		/// <summary>
		/// Slots 9 and 10 are run here; everything else, and the end of the queue, by CSlot.
		/// </summary>
		public override void Update()
		{
			if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup
				&& EffectActive >= 9 && EffectActive < EffectMax)
			{
				if (EffectCount[EffectActive] == 0)
				{
					EffectActive++;
				}
				else if (EffectShowCallback != null)
				{
					InEffectShow = true;
					EffectShowCallback.Invoke(EffectActive);
				}
				return;
			}
			base.Update();
		}

		public override void CheckWin()
		{
			WinOffset = 0;
			WinShowAge = 0f;
			ReelEffectActive(false);

			SpinData sd = m_gm.CurrentSpinData;
			bucks = 0;
			for (int i = 0; i < sd.pays.Length; i++)
			{
				if (sd.pays[i].line == -2)
					bucks = sd.pays[i].bucks;
			}

			// Jackpot symbols that landed on a reel that was not held yet.
			newjackpotSymbolIndex.Clear();
			for (int i = 0; i < Reels.Count && i < sd.syms.Length; i++)
			{
				FPReel reel = Reels[i] as FPReel;
				if (sd.syms[i] == FP_JACKPOT && (reel == null || !reel.stick))
					newjackpotSymbolIndex.Add(i);
			}
			respinIndex = sd.respin;
			for (int i = 0; i < Reels.Count && i < sd.syms.Length; i++)
			{
				FPReel reel = Reels[i] as FPReel;
				if (reel != null)
					reel.stick = respinIndex > 0 && sd.syms[i] == FP_JACKPOT;
			}

			Balance += sd.totalPay;
			GameWin += sd.totalPay;
			if (sd.isFreeSpin)
			{
				FreeSpinTotalWins += sd.totalPay;
				CBottomUI.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
			}

			if (sd.totalPay > 0)
				EffectCount[0] = 1;
			if (respinIndex > 0 && newjackpotSymbolIndex.Count > 0)
				EffectCount[3] = 1;
			if (sd.isEndFreeSpin)
				EffectCount[5] = 1;
			if (sd.initFreeSpin)
				EffectCount[9] = 1;
			if (sd.isReinitFreeSpin)
				EffectCount[10] = 1;

			InResult = true;
			isLevelUpPopup = false;
			EffectActive = 0;
		}

		/// <summary>
		/// A skip during the win count also ends the jackpot popup's count (as GoldSlot.SkipResult).
		/// </summary>
		public override void SkipResult()
		{
			if (InWinCount)
				FPFreespin.Skip();
			base.SkipResult();
		}

		public bool isJackpotPopup()
		{
			return bucks >= 5 && bucks <= 9;
		}

		/// <summary>
		/// After the jackpot popup the won counter starts again from the bet's base (90% of it,
		/// as the counters are set from the server).
		/// </summary>
		public void initJackpotCount()
		{
			int index = bucks - 5;
			if (index >= 0 && index < JackPotTextAnimation.Count)
				JackPotTextAnimation[index].setCurrent((ulong)(JackPotTextAnimation[index].Current() * 0.9));
			bucks = 0;
		}

		public void setProgressive(long[] progs)
		{
			for (int i = 0; i < progs.Length && i < JackPotTextAnimation.Count - 1; i++)
				JackPotTextAnimation[i].ChangeTo((ulong)progs[i]);
		}

		public void ChangeJackpotSym(int reel, int code)
		{
			Reels[reel].SetSymbol(0, code, true);
		}

		/// <summary>
		/// The waiting animation on a one-row reel's symbol.
		/// </summary>
		public void playWaitingSymbolPos2(int reel)
		{
			GameObject waiting = ObjectUtil.Find(Reels[reel].Symbols[0], "Waiting", true);
			if (waiting)
			{
				Reels[reel].Symbols[0].GetComponent<SpriteRenderer>().enabled = false;
				waiting.SetActive(true);
			}
		}
	}
}
