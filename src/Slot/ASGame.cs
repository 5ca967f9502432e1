/*
 * Slot game controller that overrides the CGame hooks to drive effects, sound and jackpot display
 * from CurrentSpinData. OnEffectShow routes numeric effect codes to the free-spin display, CEffect
 * or SlotPopup, and OnEffectHide then clears each effect after a delay. onStartEffect stops
 * whichever background music is playing and records it in IsFreeGameBG or IsMainGmaeBG, so that
 * onEndEffect restarts exactly that track. OnReelStop looks for symbol 32 on each stopped reel and
 * may light a reelAccel highlight. Jackpot amounts from okBetCallback, or from pays with line -2,
 * are shown at 90% of their value.
 */
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot {
	public class ASGame : CGame {

		public FPFreespin freegame;
		private bool activeScatter = false;
		private bool activeScatter1 = false;
		private bool activeScatter2 = false;
		private bool activeScatter3 = false;

		/// <summary>
		/// Two acceleration highlights: index 0 belongs to reel 0 and index 1 to reel 1. Both are
		/// hidden at init and at the start of every reel stop.
		/// </summary>
		public GameObject[] reelAccel;

		public override void OnEffectShow(int value)
		{
			Debug.Log("OnEffectShow:" + value);
			if(value == 8 || value == 4 || value == 9) //4 is retrigger 8 is freegame incoming
			{
				IGFreespin.Show(value);
			}
			else if(value == 1 || value == 5)
			{
				CEffect.Show (value);
			}	
			else if(value == 6) //level up
			{
				(Slot as ASSlot).isLevelUpPopup = true;
				SlotPopup.Show(5);
			}
			else if(value == 7)
			{
				SlotPopup.Show(6);
			}
		}

		public override void initSlot()
		{
			base.initSlot ();

			SpinData spinData = m_gm.CurrentSpinData;

			// Main music starts after 2.5 s when there is no spin data or no free game is running;
			// during a free game nothing is started here.
			if (spinData == null)
			{
				DOVirtual.DelayedCall(2.5f, () =>
				{
					SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0, true);
				});
			}
			else
			{
				if (spinData.freegame == 0) {
					DOVirtual.DelayedCall(2.5f, () => {
						SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0, true);
					});
				}
			}
			reelAccel[0].SetActive(false);
			reelAccel[1].SetActive(false);
		}

		/// <summary>
		/// The value is the index of the reel that just stopped.
		/// </summary>
		public override void OnReelStop (int value) {
			SpinData spinData = m_gm.CurrentSpinData;
			reelAccel[0].SetActive(false);
			reelAccel[1].SetActive(false);
			// Reel 0 stopping begins a new spin's checks, so the flags are cleared here.
			if (value == 0) {
				activeScatter = false;
				activeScatter1 = false;
				activeScatter2 = false;
				activeScatter3 = false;
			}

			SoundPlayer.Instance.SoundStopByName("Reel_Acc");
				
			// Symbol index i lies on reel i % 3, at position i / 3 within that reel; for example,
			// i = 7 is reel 1, position 2.
			for (int i = 0; i < spinData.symn; i++) {
				if ((i % 3) == value) // matching symbol in reel
				{
					// For GameKind AS, positions 1 to 3 are checked and positions 0 and 4 are
					// skipped (i = 14 gives position 4 and is skipped); other kinds check only
					// position 2.
					if (CGameManager.Instance.GameKind == (int)GameKind.AS)
					{
						if ((i / 3) == 0 || (i / 3) == 4) 
						{
							continue;
						}
					}
					else
					{
						if ((i / 3) != 2)
						{
							continue;
						}
					}

					if (IsWild (spinData.syms [i])) {
						if (value == 0) {
							activeScatter = true;
							SoundPlayer.Instance.SoundPlayByName ("Wild0", 0, false);
							// Acceleration shows only when the next reel was given the predicted
							// rotate distance; the two values are compared by equality.
							if(this.Slot.Reels[value+1].MinimumRotateDistance == Slot.MinimumRotateDistancePredict)
							{
								SoundPlayer.Instance.SoundPlayByName("Reel_Acc");
								reelAccel[0].SetActive(true);
							}
							(Slot as ASSlot).playWaitingSymbolPos2 (i , spinData.syms[i]);
						}

						if (value == 1) {
							if(this.Slot.Reels[value+1].MinimumRotateDistance == Slot.MinimumRotateDistancePredict)
							{
								SoundPlayer.Instance.SoundPlayByName("Reel_Acc");
								reelAccel[1].SetActive(true);
							}
							activeScatter1 = true;
							SoundPlayer.Instance.SoundPlayByName ("Wild0", 0, false);
							(Slot as ASSlot).playWaitingSymbolPos2 (i , spinData.syms[i]);

						}

						// The last reel plays the sound and the waiting animation, but there is no
						// next reel to accelerate.
						if (value == 2) {
							SoundPlayer.Instance.SoundPlayByName ("Wild0", 0, false);
							(Slot as ASSlot).playWaitingSymbolPos2 (i, spinData.syms[i]);
						}
					}
				}
			}

			// The base handling runs only after the symbol-32 sounds and animations have started.
			base.OnReelStop (value);
		}
		
		public bool IsWild(int sym) { return sym == 32; }

		/// <summary>
		/// Type is ignored. Music stopped by onStartEffect is resumed, and main music also restarts
		/// when the free spins have ended and EffectCount[4] is zero.
		/// </summary>
		public override void onEndEffect(int Type) {
			Slot.InEffectPopup = false;

			SpinData spinData = CGameManager.Instance.CurrentSpinData;
			if (IsFreeGameBG) {
				SoundPlayer.Instance.SoundPlayByName ("FreeGame_BGM", 0, true);
				IsFreeGameBG = false;
			}

			if (IsMainGmaeBG) {
				SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0, true);
				IsMainGmaeBG = false;
			}

			if (spinData.isEndFreeSpin && Slot.EffectCount [4] == 0) {
				SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0, true);
				IsMainGmaeBG = false;
			}

			if (spinData.jackpot == 1) {
				(Slot as ASSlot).initJackpotAni ();
				if((this.Slot as ASSlot).JackpotUI.Count > 0)
				{
					(Slot as ASSlot).jackpotAni.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Each pay with line -2 updates one jackpot text at index 3 - bucks, showing 90% of prog;
		/// for example, bucks 1 and prog 1000 set index 2 to 900.
		/// </summary>
		public void closeJackpotPopup()
		{
			SpinData spinData = CGameManager.Instance.CurrentSpinData;

			for (int i = 0; i < spinData.pays.Length; i++) {
				if (spinData.pays [i].line == -2) {
					int reverse = 3 - spinData.pays [i].bucks;
					(this.Slot as ASSlot).JackPotTextAnimation [reverse].setCurrent ((ulong)(spinData.pays [i].prog * 0.9));
				}
			}
		}

		/// <summary>
		/// Type is ignored. Both flags are reset first, so onEndEffect resumes only the tracks that
		/// were found playing at this moment.
		/// </summary>
		public override void onStartEffect(int Type) {

			IsFreeGameBG = false;
			IsMainGmaeBG = false;

			if (SoundPlayer.Instance.IsSoundPlaying ("FreeGame_BGM")) {
				SoundPlayer.Instance.SoundStopByName ("FreeGame_BGM");
				IsFreeGameBG = true;
			}

			if (SoundPlayer.Instance.IsSoundPlaying ("Main_BGM")) {
				SoundPlayer.Instance.SoundStopByName ("Main_BGM");
				IsMainGmaeBG = true;
			}

		}

		public override void OnEffectHide (int value)
		{
			if ((Slot as ASSlot).isLevelUpPopup) 
			{
				// With the level-up popup, the delay is 1.5 s if UnLockKind is positive and 3.5 s
				// otherwise; all other effects wait 0.5 s.
				float delay = 0f;

				SpinData spinData = CGameManager.Instance.CurrentSpinData;

				if (spinData.UnLockKind > 0) {
					delay = 1.5f;
				} else {
					delay = 3.5f;
				}

				StartCoroutine (SlotEffectHide (value, delay));
			}
			else
			{
				StartCoroutine (SlotEffectHide (value, 0.5f));
			}
		}

		public override IEnumerator SlotEffectHide(int value, float fDelay = 0)
		{
			// Delays of 0.01 s or less skip the wait, so the effect is cleared in the same frame.
			if (fDelay > 0.01f)
			{
				yield return new WaitForSeconds(fDelay);
			}
				
			if(value == 8)					//in case of freegame incomming, scroll down reel
			{
				// Effect 8 ends with EffectActive at 10 and InResult cleared, then requests the
				// next spin through OnButtonSpin("next").
				Slot.EffectCount[value] = 0;
				Slot.EffectActive += 1;
				Slot.InEffectShow = false;
				Slot.EffectActive = 10;
				Slot.InResult = false;
				OnButtonSpin("next");
				yield break;
			}
			else 
			{
				Slot.EffectCount[value] = 0;
				Slot.EffectActive += 1;
				Slot.InEffectShow = false;
			}
		}

		/// <summary>
		/// progs must hold at least as many entries as JackPotTextAnimation. Each text shows 90% of
		/// its entry, cut off by the ulong cast (12345 becomes 11110), and setProgressive receives
		/// the full array.
		/// </summary>
		public override void okBetCallback (LitJson.JsonData obj) {
			ButtonEnable(true);
			UpdateUI(false);

			LitJson.JsonData progs = obj["progs"];

			long[] jackpots = new long[progs.Count];
			jackpots = LitJson.JsonMapper.ToObject<long[]>(progs.ToJson());
			for (int i = 0; i < (Slot as ASSlot).JackPotTextAnimation.Count; i++) {
				(Slot as ASSlot).JackPotTextAnimation [i].setCurrent ((ulong)(jackpots [i] * 0.9));
			}

			(Slot as ASSlot).setProgressive (jackpots);
		}

		void stopAllAni(GameObject go) //GameObject call from ani
		{
			List<Animator> aniList = new List<Animator>();
			// Passing true includes inactive children, so Animators that are already hidden are
			// also found.
			go.GetComponentsInChildren(true, aniList);
			for (int i = 0; i < aniList.Count; i++)
			{
				Animator ani = aniList[i];
				ani.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The jackpot case is checked before the big-win levels, and both big-win levels show
		/// coins with -1. Any other win loops the WinCount sound. The debug string is kept while a
		/// free spin is still running.
		/// </summary>
		public override void OnSpinEnd()
		{
			Slot.OnSpinEnd ();
			SpinData spinData = CGameManager.Instance.CurrentSpinData;

			if (Slot.GameWin > 0) {
				UpdateUI (false);

				// The same duration times both the balance tween and the coin effect.
				float tweenTime = getTweenTime (0.0f);

				TopUI.SetCoinBalance (Slot.Balance , 0, tweenTime);
				if (spinData != null && spinData.jackpot == 1) {
					if((Slot as ASSlot).JackpotUI.Count > 0)
					{
						(Slot as ASSlot).jackpotAni.SetActive(true);
					}
					onStartEffect(Effect.WIN_BIG);
					CEffect.ShowCoin (spinData.isBigwin, tweenTime, 5);
				} else if (spinData.isBigwin > 1) {
					CEffect.ShowCoin (spinData.isBigwin, tweenTime, -1);
					onStartEffect(Effect.WIN_BIG);
				} else if(spinData.isBigwin ==1){
					CEffect.ShowCoin (spinData.isBigwin, tweenTime, -1);
					onStartEffect(Effect.WIN_BIG);
				}else
				{
					SoundPlayer.Instance.SoundPlayByName ("WinCount", 0, true);
				}
			}

			if (spinData.isChangeMultiplier) {
				SlotPopup.Show (SlotPopup.TYPE_MultiplierNotice);
			}

			if (spinData.isChangeMystery) {
				SlotPopup.Show (SlotPopup.TYPE_MysteryNotice);
			}

			if (spinData != null && !spinData.isFreeSpin) {
				CGameManager.Instance.SlotDebugStr = string.Empty;
			} else if (spinData != null && spinData.isFreeSpin && spinData.isEndFreeSpin) {
				CGameManager.Instance.SlotDebugStr = string.Empty;
			}
		}
	}
}
