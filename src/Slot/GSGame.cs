/*
 * Game controller for this slot, built on CGame. It routes effect codes to their popups and starts
 * a spin after a 0.15-second delay. As each reel stops it shows acceleration visuals, driven by
 * GSSlot's scatter and acceleration arrays. When a spin ends it plays win effects and schedules
 * the jackpot popup. The IsFreeGameBG and IsMainGmaeBG flags tie onStartEffect to onEndEffect: the
 * first stops whichever background track is playing and the second restarts it. Bet replies
 * refresh the jackpot displays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using LitJson;
using DG.Tweening;

namespace SytaTo.Slot
{
	public class GSGame : CGame
	{
		public FPFreespin freegame;
		private bool activeScatter = false;
		private bool activeScatter1 = false;
		private bool activeScatter2 = false;
		private bool activeScatter3 = false;
		/// <summary>
		/// One object per reel, indexed by the reel number passed to OnReelStop.
		/// </summary>
		public GameObject[] reelAccel;
		public GameObject[] SlotEffectAni;
		/// <summary>
		/// Indexed in step with GSSlot.isAccelBG, so it must be at least that long.
		/// </summary>
		public GameObject[] AccelBG;

		/// <summary>
		/// Indexes into SlotEffectAni for showSlotEffect.
		/// </summary>
		public const int DefaultSlotEff = 0;
		public const int WinSlotEff = 1;
		public const int JackpotSlotEff = 2;

		public GameObject ReelLight;

		private Tween JackpotPopupDelay;

		/// <summary>
		/// While this is non-null, OnButtonSpin returns at once.
		/// </summary>
		public Tween spinDelay;

		public override void OnEffectShow (int value)
		{
			Debug.Log("OnEffectShow:" + value);

			// Codes 8, 4 and 9 go to IGFreespin; 1 and 5 go to CEffect; 6 flags a level-up and
			// shows popup 5; 7 shows popup 6. Any other code is ignored.
			if (value == 8
				|| value == 4
				|| value == 9) {
				IGFreespin.Show(value);
			}
			else if (value == 1
					|| value == 5) {
				CEffect.Show (value);
			}
			else if (value == 6)
			{
				((GSSlot)CSlot.Instance).isLevelUpPopup = true;
				SlotPopup.Show(5);
			} 
			else if (value == 7)
			{
				SlotPopup.Show(6);
			}
		}

		public override void OnButtonSpin ()
		{
			if(spinDelay!=null) return;
			// With too little balance the base spin runs at once, skipping the delay and the reel
			// preparation.
			if (Slot.Balance < Slot.TotalBet) {
				OnButtonSpin("spin");
			}
			else {
				// During the 0.15-second wait, the symbol animations are stopped and the reels are
				// switched by setChangeReel.
				spinDelay = DOVirtual.DelayedCall(0.15f, () =>
				{
					OnButtonSpin("spin");
				}, true);		
				Slot.InAutoSleep = false;
				((GSSlot)Slot).stopAllSymbolAni();
				((GSSlot)Slot).setChangeReel();
			}
		}

		public override void initSlot ()
		{
			base.initSlot ();
			SpinData obj = m_gm.CurrentSpinData;
			// Main music starts after 2.5 seconds unless the saved spin is inside a free game.
			if (obj == null) {
				DOVirtual.DelayedCall (2.5f, () => {
					SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0.0f, true);
				}, true);
			} else if (obj.freegame == 0) {
				DOVirtual.DelayedCall (2.5f, () => {
					SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0.0f, true);
				}, true);
			}
		}

		public override void OnReelStop (int value)
		{
			SpinData obj = m_gm.CurrentSpinData;
			for (int i = 0; i < reelAccel.Length; i++) {
				reelAccel[i].SetActive(false);
			}

			if (value == 0) {
				activeScatter = false;
				activeScatter1 = false;
				activeScatter2 = false;
				activeScatter3 = false;

			}
			SoundPlayer.Instance.SoundStopByName ("Reel_Acc");  

			// Every stop clears all the backgrounds first, so only the current reel's flags
			// survive to showAccelBG.
			for (int i = 0; i < ((GSSlot)Slot).isAccelBG.Length; i++) {
				AccelBG[i].SetActive(false);
				((GSSlot)Slot).isAccelBG[i] = false;
			}

			setWaitingSymbo (value);

			// Reel 4 never starts acceleration visuals, even when flagged.
			if (((GSSlot)Slot).isReelAccel[value] && value!=4) {

				// showSlotEffect(-1) leaves only effect 3 on.
				if(SlotEffectAni[0].activeSelf)
					showSlotEffect(-1);

				reelAccel [value].SetActive (true);

				SoundPlayer.Instance.SoundPlayByName ("Reel_Acc", 0.0f, false);
				setReelAceelBG (value);
				showAccelBG ();
			}
			base.OnReelStop (value);
		}

		void setWaitingSymbo(int reel) {
			// Reels 0 to 2 wait on a gold or silver scatter; later reels wait only when flagged
			// for acceleration.
			if (reel < 3) {
				if (((GSSlot)Slot).activeGoldScatter[reel] || ((GSSlot)Slot).activeSilverScatter[reel]) {
					((GSSlot)Slot).playWaitingSymbolPos2 (reel);
					playWaitingSound (reel);
				}
			}  
			else {
				if (((GSSlot)Slot).isReelAccel [reel]) {
					((GSSlot)Slot).playWaitingSymbolPos2 (reel);
					playWaitingSound (reel);
				}
			}
		}

		void playWaitingSound (int reel)
		{
			// Counts the unbroken run of matching scatters that ends at this reel, restarting at
			// each gap. For gold flags [true, false, true] at reel 2, cnt goes 1, 0, 1 and
			// "GoldSeven1" plays; [true, true, true] gives "GoldSeven3".
			int cnt = 0;
			if (((GSSlot)Slot).activeGoldScatter [reel]) {
				for (int i = 0; i <= reel; i++) {
					if (((GSSlot)Slot).activeGoldScatter [i]) {
						cnt++;
					} else {
						cnt = 0;
					}
				}
				SoundPlayer.Instance.SoundPlayByName ("GoldSeven" + cnt.ToString(), 0.0f, false);
			} else {
				for (int i = 0; i <= reel; i++) {
					if (((GSSlot)Slot).activeSilverScatter [i]) {
						cnt++;
					} else {
						cnt = 0;
					}
				}
				SoundPlayer.Instance.SoundPlayByName ("SilverSeven" + cnt.ToString(), 0.0f, false);
			}
		}

		void setReelAceelBG (int reel)
		{
			((GSSlot)Slot).isAccelBG [reel + 1] = true;
			if (((GSSlot)Slot).activeGoldScatter [reel]) {
				for (int i = 0; i <= reel; i++) {
					if (((GSSlot)Slot).activeGoldScatter [i]) {
						((GSSlot)Slot).isAccelBG [i] = true;
					}
				}
			} else if (((GSSlot)Slot).activeSilverScatter [reel]) {
				for (int i = 0; i <= reel; i++) {
					if (((GSSlot)Slot).activeSilverScatter [i]) {
						((GSSlot)Slot).isAccelBG [i] = true;
					}
				}
			}
		}

		/// <summary>
		/// Turns every background on, then turns off the flagged ones, so AccelBG[i] ends active
		/// exactly when isAccelBG[i] is false.
		/// </summary>
		public void showAccelBG()
		{
			for(int i=0; i<((GSSlot)Slot).isAccelBG.Length; i++) {
				AccelBG[i].SetActive(true);
			}
			for(int i=0; i<((GSSlot)Slot).isAccelBG.Length; i++) {
				if(((GSSlot)Slot).isAccelBG[i]) {
					AccelBG[i].SetActive(false);
				}
			}
		}

		public bool IsWild (int sym)
		{
			// True only for symbol code 32.
			return sym == 32;
		}

		/// <summary>
		/// Restores the music that onStartEffect stopped. Main music also plays when free spins
		/// have ended and effect 4 is no longer pending. Needs CurrentSpinData to be non-null.
		/// </summary>
		public override void onEndEffect (int Type)
		{
			Slot.InEffectPopup = false;
			SpinData obj = CGameManager.Instance.CurrentSpinData;
			if (IsFreeGameBG) {
				SoundPlayer.Instance.SoundPlayByName ("FreeGame_BGM", 0.0f, true);
				IsFreeGameBG = false;
			}
			if (IsMainGmaeBG) {
				SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0.0f, true);
				IsMainGmaeBG = false;
			}
			if (obj.isEndFreeSpin && Slot.EffectCount [4] == 0) {
				SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0.0f, true);
				IsMainGmaeBG = false;
			}

			((GSSlot)Slot).initJackpotCount();
			// With no argument this turns off every jackpot particle and "Disable" object.
			showJackpotAni();
		}

		public void closeJackpotPopup() {
			SpinData obj = CGameManager.Instance.CurrentSpinData;

			for (int i = 0; i < obj.pays.Length; i++)
			{
				if (obj.pays[i].line == -2)
				{
					// Jackpot pays use line -2; bucks maps to a display slot as 9 - bucks, as in
					// GSSlot.initJackpotCount, and the shown value is 90 percent of prog.
					int label = 9 - obj.pays[i].bucks;
					((GSSlot)Slot).JackPotTextAnimation[label].setCurrent((ulong)(obj.pays[i].prog * 0.9));
				} 
			}
		}

		public override void onStartEffect (int Type)
		{
			IsFreeGameBG = false;
			IsMainGmaeBG = false;

			// Remembers which track was stopped, so that onEndEffect can restart it.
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
			// A level-up popup waits 1.5 seconds if something unlocked and 3.5 seconds otherwise;
			// any other effect waits 0.5 seconds.
			if(((GSSlot)Slot).isLevelUpPopup) {
				float hideTime = 0;
				SpinData obj = CGameManager.Instance.CurrentSpinData;
				if(obj.UnLockKind>0) {
					hideTime = 1.5f;
				} else {
					hideTime = 3.5f;
				}
				StartCoroutine (SlotEffectHide (value, hideTime));
			} else {
				StartCoroutine (SlotEffectHide (value, 0.5f));
			}
		}

		public override IEnumerator SlotEffectHide (int value, float fDelay)
		{
			// Delays of 0.01 seconds or less resume without yielding.
			if(fDelay>0.01f) yield return new WaitForSeconds (fDelay);
			// Effect 8 clears the result state and starts the next spin automatically with "next".
			if (value == 8) {
				Slot.EffectCount [value] = 0;
				Slot.EffectActive++;
				Slot.InEffectShow = false;
				Slot.EffectActive = 10;
				Slot.InResult = false;
				OnButtonSpin ("next");
			}
			else {
				Slot.EffectCount [value] = 0;
				Slot.EffectActive++;
				Slot.InEffectShow = false;
			}
		}

		public override void okBetCallback (JsonData obj)
		{
			ButtonEnable (true);
			UpdateUI (false);
			// Each jackpot display shows 90 percent of its progressive value; for example, 1000 is
			// shown as 900. progs must have at least as many entries as JackPotTextAnimation.
			JsonData progs = obj ["progs"];
			long[] progress = new long[progs.Count];
			progress = JsonMapper.ToObject<long[]> (progs.ToJson ());
			for (int i = 0; i < ((GSSlot)Slot).JackPotTextAnimation.Count; i++) {
				((GSSlot)Slot).JackPotTextAnimation [i].setCurrent ((ulong)(progress [i] * 0.9));
			}
			
			((GSSlot)Slot).setProgressive (progress);
		}

		private void stopAllAni(GameObject go) {
			List<Animator> com_list = new List<Animator>();
			// The true argument includes inactive children and go itself, so every object carrying
			// an Animator is deactivated.
			go.GetComponentsInChildren(true, com_list);
			for (int i = 0; i < com_list.Count; i++) {
				Animator g = com_list[i] as Animator;
				g.gameObject.SetActive(false);
			}
		}

		public override void OnSpinEnd ()
		{
			Slot.OnSpinEnd ();

			SpinData obj = CGameManager.Instance.CurrentSpinData;

			Slot.stopSymbolAni ();
			ReelLight.SetActive(false);

			for(int i=0; i<((GSSlot)Slot).isAccelBG.Length; i++) {
				AccelBG[i].SetActive(false);
			}

			if (Slot.GameWin > 0) {
				UpdateUI (false);
				float time = getTweenTime (0f);

				TopUI.SetCoinBalance ((double)Slot.Balance, 0.0, time, false, "Default");
				showSlotEffect (1);
				// On a jackpot, SetText starts the count now, and the popup opens 2 seconds later
				// through a stored tween that skipDelayJackpotPopup can kill.
				if (obj != null && ((GSSlot)Slot).isJackpot) {
					showSlotEffect (2);
					showJackpotAni (1);
					GSFreespin.SetText (time, ((GSSlot)Slot).isGoldJackpot);
					JackpotPopupDelay = DOVirtual.DelayedCall (2.0f, () => {
						showJackpotPopup (time);
					}, true);		
				}
				else if (obj.isBigwin > 1) {
					CEffect.ShowCoin (obj.isBigwin, time, -1);
					onStartEffect (1);
				} else if (obj.isBigwin == 1) {
					CEffect.ShowCoin (obj.isBigwin, time, -1);
					onStartEffect (1);
				} else {
					SoundPlayer.Instance.SoundPlayByName("WinCount", 0.0f, true);
				}
			}

			if (obj.isChangeMultiplier) {
				SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
			}

			if (obj.isChangeMystery) {
				SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
			}

			// The debug string is cleared after ordinary spins and after the last free spin.
			if (obj != null && !obj.isFreeSpin) {
				CGameManager.Instance.SlotDebugStr = string.Empty;
			} else
			if (obj != null && obj.isFreeSpin && obj.isEndFreeSpin) {
				CGameManager.Instance.SlotDebugStr = string.Empty;
			}

		}

		private void showJackpotPopup(float time) {

			onStartEffect (1);
			GSFreespin.Show (3, time, ((GSSlot)Slot).isGoldJackpot);
		}

		public void skipDelayJackpotPopup() {
			float time = getTweenTime(0f);
			// Kill(false) drops the pending showJackpotPopup, and the final false shows the popup
			// with no coin delay.
			JackpotPopupDelay.Kill (false);
			GSFreespin.Show (3, time, ((GSSlot)Slot).isGoldJackpot, false);
		}

		private void showJackpotAni(int type = -1)
		{
			if (type > 0) {
				SpinData obj = m_gm.CurrentSpinData;
				// Uses the first pay on line -2, with bucks minus 4 as the index; for example,
				// bucks 5 selects jackpotAni[1].
				int jackpot = -1;
				for (int i = 0; i < obj.pays.Length; i++) {
					if (obj.pays [i].line == -2) {
						jackpot = obj.pays [i].bucks - 4;
						break;
					}
				}
				for (int i = 0; i < ((GSSlot)Slot).jackpotAni.Length; i++) {
					ObjectUtil.Find (((GSSlot)Slot).jackpotAni [i], "Disable").SetActive (false);
				}
				ObjectUtil.Find (((GSSlot)Slot).jackpotAni [jackpot], "Particle_Move").SetActive (true);
				ObjectUtil.Find (((GSSlot)Slot).jackpotAni [jackpot], "Disable").SetActive (false);
				
			} else {
				for (int i = 0; i < ((GSSlot)Slot).jackpotAni.Length; i++) {
					ObjectUtil.Find (((GSSlot)Slot).jackpotAni [i], "Particle_Move").SetActive (false);
					ObjectUtil.Find (((GSSlot)Slot).jackpotAni [i], "Disable").SetActive (false);
				}
			}
		}

		public void showSlotEffect(int index) {
			int i = 0;
			// Turns every effect off, then turns on the requested one. Effect 3 is also turned on
			// except for index 2, and -1 leaves only effect 3.
			for(i=0; i<SlotEffectAni.Length; i++) {
				SlotEffectAni[i].SetActive(false);
			}
			if(index>-1) {
				SlotEffectAni[index].SetActive(true);

				if(index!=2)
					SlotEffectAni[3].SetActive(true);
			} else {
				SlotEffectAni[3].SetActive(true);
			}
		}
	}
}
