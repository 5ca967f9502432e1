/*
 * Drives the presentation of one slot game as a CGame subclass. It reacts to reel stops, effect
 * start and end, spin end and bet replies from data held in the game manager's current SpinData.
 * As reels stop, it counts the symbols IsWild accepts in the middle rows and switches reel
 * backgrounds, acceleration overlays and lighting to build anticipation. onStartEffect stops
 * whichever background track is playing and sets a flag. onEndEffect reads that flag to resume the
 * track, so the two calls are meant to be paired around each effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;

namespace SytaTo.Slot
{
	public class RSGames: CGame
	{
		public FPFreespin freegame;
		/// <summary>
		/// These four flags are only cleared when reel 0 stops and are never read in this class.
		/// </summary>
		bool activeScatter = false;
		bool activeScatter1 = false;
		bool activeScatter2 = false;
		bool activeScatter3 = false;

		public GameObject[] ReelBG = null;
		public GameObject[] ReelAcc = null;
		public GameObject[] FreeAcc = null;
		public GameObject freeStart = null;

		public GameObject[] reelAccel = null;

		public GameObject[] lightingEffect = null;

		/// <summary>
		/// Count of matching symbols seen so far in the current spin. It is reset when reel 0 stops
		/// and also selects the numbered "Scatter" sound.
		/// </summary>
		int ScatterCnt = 0;
		
		public override void OnEffectShow (int value)
		{
			Debug.Log ("OnEffectShow:" + value.ToString ());
			// Effect 8 starts the free-game intro. The alert and payline show at once, and the
			// intro panel follows four seconds later on a delay that ignores time scale.
			if (value == 8) {
				SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound ();
				SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine ();

				RSFreespin.setFreeSpinTitle (2);
				DOVirtual.DelayedCall (4f, showStartFreeEffect, true);

			} else if (value == 4) {
				RSFreespin.Show (value);
			} else if (value == 1 || value == 5) {
				CEffect.Show (value);
			} else if (value == 6) {
				((RSSlot)Slot).isLevelUpPopup = true;
				SlotPopup.Show (5);
			} else if (value == 7) {
				SlotPopup.Show (6);
			}
		}

		public override void initSlot() {
			base.initSlot ();
			CEffect.setPopupDelay(3.5f);
			SpinData spin = m_gm.CurrentSpinData;
			if (spin == null) {
				DOVirtual.DelayedCall (2.5f, () => {
					SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
				}, true);
			} else  {
				// Music starts here only for a normal spin. During a free game (freegame != 0) no
				// main track is started here.
				if (spin.freegame == 0)
					DOVirtual.DelayedCall (2.5f, () => {
						SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
					}, true);
			}
		}

		public override void OnReelStop (int value)
		{
			SpinData spin = m_gm.CurrentSpinData;
			// Every stop first clears all reel backgrounds and acceleration overlays, so an
			// overlay shown by showAccel lasts only until the next reel stops.
			setReelBG (false);
			for (int i = 0; i < reelAccel.Length; i++) {
				reelAccel [i].SetActive (false);
			}

			// Reel 0 is the first stop of a spin, so the per-spin count is reset here before this
			// reel's symbols are counted.
			if (value == 0) {
				ScatterCnt = 0;
				activeScatter = false;
				activeScatter1 = false;
				activeScatter2 = false;
				activeScatter3 = false;


			}

			SoundPlayer.Instance.SoundStopByName("Reel_Acc");
			// syms is read row by row with five columns: column = i % 5 and row = i / 5. For
			// example, i = 12 lies on reel 2, row 2. Rows 0 and 4 are skipped, so only rows 1 to 3
			// count.
			for (int i = 0; i < spin.symn; i++) {
				if (i % 5 == value) {
					if (i / 5 == 0 || i / 5 == 4) {
						continue;
					}
					if (IsWild (spin.syms [i])) {
						// In a running free spin every match counts. Otherwise reels 0 to 2 always
						// count, reel 3 counts only after at least one earlier match, and reel 4
						// only after at least two.
						if (spin.isFreeSpin && !spin.initFreeSpin) {
							ScatterCnt++;
							((RSSlot)Slot).playWaitingSymbolPos2 (i, spin.syms [i]);
							SoundPlayer.Instance.SoundPlayByName ("Scatter" + ScatterCnt.ToString ());

						} else {
							if (value == 0) {
								ScatterCnt++;
								((RSSlot)Slot).playWaitingSymbolPos2 (i, spin.syms [i]);
								SoundPlayer.Instance.SoundPlayByName ("Scatter" + ScatterCnt.ToString ());

							} else if (value == 1) {
								ScatterCnt++;
								((RSSlot)Slot).playWaitingSymbolPos2 (i, spin.syms [i]);
								SoundPlayer.Instance.SoundPlayByName ("Scatter" + ScatterCnt.ToString ());
							} else if (value == 2) {
								ScatterCnt++;
								((RSSlot)Slot).playWaitingSymbolPos2 (i, spin.syms [i]);
								SoundPlayer.Instance.SoundPlayByName ("Scatter" + ScatterCnt.ToString ());
							} else if (value == 3) {
								if (ScatterCnt > 0) {
									ScatterCnt++;
									((RSSlot)Slot).playWaitingSymbolPos2 (i, spin.syms [i]);
									SoundPlayer.Instance.SoundPlayByName ("Scatter" + ScatterCnt.ToString ());
								}
							} else if (value == 4) {
								if (ScatterCnt > 1) {
									ScatterCnt++;
									((RSSlot)Slot).playWaitingSymbolPos2 (i, spin.syms [i]);
									SoundPlayer.Instance.SoundPlayByName ("Scatter" + ScatterCnt.ToString ());
								}

							}
						}

					}
				}
			}	
				
			// With two or more matches after reel 1, 2 or 3 stops, the acceleration effect is
			// shown for that reel index.
			if (value == 1 && ScatterCnt >= 2) {
				showAccel (value);
			} else if (value == 2 && ScatterCnt >= 2) {
				showAccel (value);
			} else if (value == 3 && ScatterCnt >= 2) {
				showAccel (value);
			}
			// The waiting animation is cut when there can be no trigger: fewer than 2 matches by
			// reel 3, or fewer than 3 by reel 4.
			if (value == 3 && ScatterCnt < 2) {
				((RSSlot)Slot).StopWaitingAni(value);
			} else if (value == 4 && ScatterCnt < 3) {
				((RSSlot)Slot).StopWaitingAni(value);
			}

			base.OnReelStop (value);

		}

		void showAccel(int index ) {
			SoundPlayer.Instance.SoundPlayByName ("Reel_Acc");
			setlightingEffect (-1);
			setReelBG (true);
			// All backgrounds are switched on and then the one at index + 1 is hidden, so ReelBG
			// needs at least index + 2 entries.
			ReelBG [index + 1].SetActive (false);
			reelAccel [index].SetActive (true);



		}
		public bool IsWild (int sym)
		{
			return sym == 16 * 16;
		}

		public override void onEndEffect (int Type)
		{
			Slot.InEffectPopup = false;

			var spin = CGameManager.Instance.CurrentSpinData;

			if(IsFreeGameBG)
			{
				SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
				IsFreeGameBG = false;
			}

			if(IsMainGmaeBG)
			{
				SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
				IsMainGmaeBG = false;
			}


			// If the free spins end with no pending type-4 effect, the main track is restarted
			// here.
			if(spin.isEndFreeSpin && Slot.EffectCount[4] == 0 )
			{
				SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
				IsMainGmaeBG = false;
			}
			if(spin.jackpot == 1)
			{
				((RSSlot)Slot).initJackpotAni();
				if(((RSSlot)Slot).JackpotUI.Count > 0)
				{
					((RSSlot)Slot).jackpotAni.SetActive(false);
				}
			}
		}
		public void closeJackpotPopup() {

			SpinData spin = CGameManager.Instance.CurrentSpinData;
			for (int i = 0; i < spin.pays.Length; i++)
			{
				if (spin.pays [i].line == -2)
				{
					// A pay with line -2 carries a jackpot tier in bucks, which is mapped in
					// reverse onto the display list. For example, bucks 1 gives index 2. The
					// counter is then set to 90% of prog, truncated, so 1000 shows 900.
					int index = 3 - spin.pays [i].bucks;
					((RSSlot)Slot).JackPotTextAnimation[index].setCurrent((ulong)(spin.pays [i].prog * 0.9));

				}
			}
		}
		public override void onStartEffect(int Type)
		{
			IsFreeGameBG = false;
			IsMainGmaeBG = false;

			// Each playing track is stopped and flagged so onEndEffect can restart the same one.
			if(SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
			{
				SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
				IsFreeGameBG = true;
			}

			if(SoundPlayer.Instance.IsSoundPlaying("Main_BGM"))
			{
				SoundPlayer.Instance.SoundStopByName("Main_BGM");
				IsMainGmaeBG = true;
			}
		}
		public override void OnEffectHide(int value)
		{
			if(((RSSlot)Slot).isLevelUpPopup)
			{
				float delay = 0f;
				SpinData spin = CGameManager.Instance.CurrentSpinData;
				// After a level-up popup the hide waits 1.5 s when UnLockKind is positive and 3.5
				// s otherwise. Every other popup waits 0.5 s.
				if(spin.UnLockKind > 0)
				{
					delay = 1.5f;
				}
				else
				{
					delay = 3.5f;
				}
				StartCoroutine(SlotEffectHide(value, delay));
			}
			else
			{
				StartCoroutine(SlotEffectHide(value, 0.5f));
			}
		}

		public override IEnumerator SlotEffectHide(int value, float fDelay)
		{
			// Delays of 0.01 s or less skip the wait and hide in the same frame.
			if(fDelay > 0.01f)
				yield return new WaitForSeconds(fDelay);
			

			if (value == 8)
			{
				Slot.EffectCount[value] = 0;
				Slot.EffectActive++;
				Slot.InEffectShow = false;

				// For effect 8 the increment above is overwritten with 10, InResult is cleared and
				// a "next" spin is requested, so the free game continues without player input.
				Slot.EffectActive = 10;
				Slot.InResult = false;
				OnButtonSpin("next");
			}
			else
			{
				Slot.EffectCount[value] = 0;
				Slot.EffectActive++;
				Slot.InEffectShow = false;
			}
		}
		public override void okBetCallback(JsonData obj) {
			ButtonEnable(true);
			UpdateUI(false);
			JsonData temp = obj["progs"];
			long[] ret = new long[temp.Count];
			ret = JsonMapper.ToObject<long[]>(temp.ToJson());
			// Every counter reads ret[i] at 90% of its value, so the reply's progs must have at
			// least as many entries as there are counters.
			for (int i = 0; i < ((RSSlot)Slot).JackPotTextAnimation.Count; i++)
			{
				((RSSlot)Slot).JackPotTextAnimation[i].setCurrent((ulong)(ret[i] * 0.9));
			}
			((RSSlot)Slot).setProgressive(ret);

		}

		void stopAllAni(GameObject go)
		{
			List<Animator> Anilist = new List<Animator>();

			// The true argument includes inactive children. Any object carrying an Animator, go
			// itself included, is deactivated.
			go.GetComponentsInChildren<Animator>(true, Anilist);
			for (int i = 0; i < Anilist.Count; i++)
			{	Animator ani = Anilist[i];
				ani.gameObject.SetActive(false);
			}

		}

		public void setReelBG(bool on) {
			for (int i = 0; i < ReelBG.Length; i++) {
				ReelBG [i].SetActive (on);
			}
		}

		void showStartFreeEffect( ) {
			setlightingEffect (-1);
			Slot.stopSymbolAni ();
			freeStart.SetActive (true);
			SoundPlayer.Instance.SoundPlayByName("FreeGame_Intor");
			SoundPlayer.Instance.SoundStopByName("ScatterAlert");
		}

		public void setlightingEffect(int type) {

			for (int i = 0; i < lightingEffect.Length; i++) {
				lightingEffect [i].SetActive (false);
			}
			// Passing -1 only clears every entry. Any other value must be a valid index and turns
			// on just that entry.
			if(type > -1 && !lightingEffect[type].activeSelf)
				lightingEffect [type].SetActive (true);
		}

		public override void OnSpinEnd()
		{
			Slot.OnSpinEnd();
			var spin = CGameManager.Instance.CurrentSpinData;

			if (Slot.GameWin > 0)
			{
				setlightingEffect (1);
				UpdateUI (false);
				// The same tween time is used for the balance count-up and the coin effect, so
				// both finish together.
				float gettime = getTweenTime(0.0f);
				TopUI.SetCoinBalance((double)Slot.Balance, 0, gettime, false);
				((RSSlot)Slot).setDimmed (false);
				if(spin != null && spin.jackpot == 1)
				{
					if(((RSSlot)Slot).JackpotUI.Count > 0)
					{
						((RSSlot)Slot).jackpotAni.SetActive(true);
					}
					// onStartEffect silences the background track during the coin effect so that
					// onEndEffect can resume it.
					onStartEffect(1);
					CEffect.ShowCoin (spin.isBigwin, gettime, 5);
				}
				else if(spin.isBigwin > 1) 
				{
					CEffect.ShowCoin (spin.isBigwin, gettime, -1);
					onStartEffect(1);
				}
				else if(spin.isBigwin == 1) 
				{
					CEffect.ShowCoin (spin.isBigwin, gettime, -1);
					onStartEffect(1);
				}
				else
				{
					// Small wins play a looping count sound instead of a coin effect.
					SoundPlayer.Instance.SoundPlayByName("WinCount", 0, true);
				}
			}
			if(spin.isChangeMultiplier)
			{
				SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
			}
			if(spin.isChangeMystery)
			{
				SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
			}
			// The debug string is cleared after a normal spin and at the final free spin, but kept
			// during a free-spin run.
			if(spin != null && !spin.isFreeSpin)
			{
				CGameManager.Instance.SlotDebugStr = string.Empty;
			}
			else if(spin != null && spin.isFreeSpin && spin.isEndFreeSpin)
			{
				CGameManager.Instance.SlotDebugStr = string.Empty;
			}
		}
	}

}
