/*
 * Slot-specific game logic that turns effect codes into popups and coin effects. It also plays
 * scatter and bonus waiting cues as each reel stops and pauses and resumes background music around
 * effects. onStartEffect must run before onEndEffect, because it records which music it stopped so
 * onEndEffect can restart it. Free spin codes go to BEFreespin, whose Hide calls back into
 * OnEffectHide; that starts the SlotEffectHide coroutine, which clears the slot's effect counters
 * after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using DG.Tweening;
using LitJson;

namespace SytaTo.Slot
{
	public class BEGame : CGame
	{
		int[] coinMul = new int[] { 9, 15, 30, 60, 90, 150, 300, 600, 900, 3000 };
		/// <summary>
		/// 프리 게임.
		/// 인스펙터 뷰에서 등록된 프리스핀을 자동으로 참조하기 위함.
		/// </summary>
		public FPFreespin freegame;

		/// <summary>
		/// Scatter chain flags, reset when reel 0 stops: activeScatter marks a scatter on reel 0,
		/// activeScatter1 a scatter on reel 2 after that, activeScatter2 a scatter on reel 4 after
		/// both.
		/// </summary>
		bool activeScatter;
		bool activeScatter1;
		bool activeScatter2;
		bool activeScatter3;

		public override void OnEffectShow(int value)
		{
			Debug.Log ("OnEffectShow:" + value);
			// In BEFreespin, 9 is the free spin intro shown after the scatter payline, 10 is the
			// added-games notice, and 5 falls into its result branch (total win or fail).
			if (value == 9 || value == 5 || value == 10)
			{// 프리 스핀 팝업을 보여줌.
				BEFreespin.Show (value);
			}
			else if (value == 2 || value == 6)
			{// 빅 윈, 메가 윈.
				CEffect.Show(value);
			}
			else if (value == 7)
			{//MULTIPLIER 오픈
				(Slot as BESlot).isLevelUpPopup = true;
				SlotPopup.Show (5); // popup
			}
			else if (value == 8)//MYSTERY  오픈
			{
				SlotPopup.Show (6); // popup
			}
			else if (value == 1)
			{//JACKPOT
				// Jackpot code 1 shows no popup here; it only calls FreeCount on the slot.
				BESlot lastSlot = (BESlot)SingletonMonoBehaviour<CSlot>.Instance;
				lastSlot.FreeCount();
			}
		}

		public override void initSlot ()
		{
			base.initSlot ();

			SpinData lastData = m_gm.CurrentSpinData;
			BESlot lastSlot = (BESlot)SingletonMonoBehaviour<CSlot>.Instance;	// 시작지점

			// Main music starts after 2.5 seconds only when there is no spin data or the current
			// spin is not in a free game; otherwise nothing is scheduled here.
			if (lastData == null)
			{
				DOVirtual.DelayedCall (2.5f, () =>{
					SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0.0f, true);
				});
			}
			else if (lastData.freegame == 0)
			{
				DOVirtual.DelayedCall (2.5f, () =>{
					SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0.0f, true);
				});
			}
		}

		public override void OnReelStop(int value)
		{
			SpinData lastData = m_gm.CurrentSpinData;
			
			bool bWaiting = false;
			bool bWaitingAlready = false;
			// value is the index of the reel that just stopped, so reel 0 marks a new spin and the
			// scatter chain starts over.
			if (value == 0)
			{
				activeScatter = false;
				activeScatter1 = false;
				activeScatter2 = false;
				activeScatter3 = false;
			}

			SoundPlayer.Instance.SoundStopByName("Reel_Acc");
			// Symbols are laid out row by row in 5 columns, so i % 5 selects this reel; with 15
			// symbols, reel 2 covers i = 2, 7 and 12.
			for (int i = 0; i < lastData.symn; i++)
			{
				if (i % 5 == value)
				{// 한 릴에 대해서 한바퀴
					// 스캐터 조건에 해당하는 심볼에 대해서 waiting 연출.
					if (IsScatter(lastData.syms[i]))
					{
						if (value == 0)	
						{
							activeScatter = true;
							// bWaiting limits each reel stop to one scatter sound, even when that
							// reel holds several scatters; every matching position still gets its
							// waiting animation.
							if (bWaiting == false)
							{
								bWaiting = true;
								SoundPlayer.Instance.SoundPlayByName("Scatter_symbol0", 0.0f, false);
							}
						    Slot.playWaitingSymbolPos(i);
						}
						if (activeScatter && value == 2)
						{
							activeScatter1 = true;
							if (bWaiting == false)
							{
								bWaiting = true;
								SoundPlayer.Instance.SoundPlayByName("Scatter_symbol2", 0.0f, false);
							}
						    Slot.playWaitingSymbolPos(i);
						}
						if (activeScatter1 && value == 4)
						{
							activeScatter2 = true;
							if (bWaiting == false)
							{
								bWaiting = true;
								SoundPlayer.Instance.SoundPlayByName("Scatter_symbol4", 0.0f, false);
							}
						    Slot.playWaitingSymbolPos(i);
						}
					}
					// Code 2048 is the symbol BEReel overlays with a cash amount; unlike scatters
					// it needs no chain, so it gets a waiting cue on any reel.
					if (lastData.syms[i] == 2048)
					{
						if (bWaitingAlready == false)
						{
							bWaitingAlready = true;
							SoundPlayer.Instance.SoundPlayByName("Bonus_Waiting", 0.0f, false);
						}
                        Slot.playWaitingSymbolPos(i);
					}
				}
			}
			// Records the real time of the latest reel stop.
			spinTime = Time.realtimeSinceStartup;
			base.OnReelStop (value);
		}

		public float spinTime;
		public float spinEndTime2;
		public bool isBetChange;

		public bool IsScatter(int sym)
		{
			// Only code 32768 counts as a scatter.
			if (sym == 32768)	
				return true;
			return false;
		}

		/// <summary>
		/// Restarts whichever music onStartEffect stopped and clears its flag, so the same track is
		/// not restarted twice.
		/// </summary>
		public override void onEndEffect (int Type)
		{
				SpinData lastData = CGameManager.Instance.CurrentSpinData;
				Slot.InEffectPopup = false;
				if (IsFreeGameBG)
				{
					SoundPlayer.Instance.SoundPlayByName ("FreeGame_BGM", 0.0f, true);
					IsFreeGameBG = false;
				}
				if (IsMainGmaeBG)
				{
					SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0.0f, true);
					IsMainGmaeBG = false;
				}
				// When the last free spin has ended and no result popup (effect slot 5) is
				// pending, main music resumes even if it was not playing before the effect.
				if (lastData.isEndFreeSpin && Slot.EffectCount[5] == 0)
				{
					SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0.0f, true);
					IsMainGmaeBG = false;
				}
		}

		public void closeJackpotPopup()
		{
			SpinData lastData = CGameManager.Instance.CurrentSpinData;
			// progressive
			for (int i = 0; i < lastData.pays.Length; i++)
			{
				// Pays with line -2 are progressive payouts; bucks maps to JackpotUI in reverse,
				// so bucks 3 updates index 0 and bucks 0 updates index 3.
				if (lastData.pays[i].line == -2)
				{
					int currIdx = 3 - lastData.pays[i].bucks;
					(Slot as BESlot).JackpotUI[currIdx].text = lastData.pays[i].prog.ToString ("#,###");
				}
			}
		}

		public override void onStartEffect (int Type)
		{
			IsFreeGameBG = false;
			IsMainGmaeBG = false;
			if (SoundPlayer.Instance.IsSoundPlaying ("FreeGame_BGM"))
			{
				SoundPlayer.Instance.SoundStopByName ("FreeGame_BGM");
				IsFreeGameBG = true;
			}
			if (SoundPlayer.Instance.IsSoundPlaying ("Main_BGM"))
			{
				SoundPlayer.Instance.SoundStopByName ("Main_BGM");
				IsMainGmaeBG = true;
			}
		}

		public override void OnEffectHide(int value)
		{
			// A level-up popup waits 1.5 seconds when UnLockKind is above 0, else 3.5 seconds. The
			// free spin result (5) clears at once, and every other effect waits 0.5 seconds.
			if ((Slot as BESlot).isLevelUpPopup)
			{
				float fTime = 0.0f;
				SpinData lastData = CGameManager.Instance.CurrentSpinData;
				if (lastData.UnLockKind > 0)
					fTime = 1.5f;
				else
					fTime = 3.5f;
				StartCoroutine (SlotEffectHide (value, fTime));
			}
			else if (value == 5) {
				StartCoroutine (SlotEffectHide (value, 0f));
			}
			else
			{
				StartCoroutine (SlotEffectHide (value, 0.5f));
			}
		}

		/// <summary>
		/// 연출을 숨김.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="fDelay">F delay.</param>
		public override IEnumerator SlotEffectHide (int value, float fDelay)
		{
			// Delays of 0.01 or less skip the wait, so the counters are cleared without waiting a
			// frame.
			if (fDelay > 0.01f)
				yield return new WaitForSeconds(fDelay);
			// 프리스핀 포함 연출 숨김
			if (value == 1)
			{// jackpot
				Slot.EffectCount[value] = 0;
				Slot.InEffectShow = false;
				// If a win count is still running when the jackpot closes, effect slot 0 is set
				// back to 1.
				if (Slot.InWinCount)
					Slot.EffectCount[0] = 1;
			}
			else if (value == 9)
			{// Bonus Game
				Slot.EffectCount[value] = 0;
				Slot.EffectActive++;
				Slot.InEffectShow = false;
				Slot.EffectActive = 11; // 결과 안보여주기위해. 최종적으로 결과보여주는 경우는 무료게임인 경우에만 해당하기 때문에
				Slot.InResult = false;
                // After clearing the bonus state, the coroutine immediately requests the next
                // spin.
                OnButtonSpin("next");
			}
			else
			{
				Slot.EffectCount[value] = 0;
				Slot.EffectActive++;
				Slot.InEffectShow = false;
			}
		}

		/// <summary>
		/// 보너스 게임이 끝낫음.
		/// 무료 게임 끝난 후. 해당 함수 소환됨.
		/// </summary>
		public void BonusGameEnd()
		{
			// Does the same clearing for slot 9 as the general branch of SlotEffectHide, without
			// requesting a spin.
			Slot.EffectCount[9] = 0;
			Slot.EffectActive++;
			Slot.InEffectShow = false;
		}

		public override void okBetCallback (LitJson.JsonData obj)
		{
			// Returns early for a GameKind below 1, leaving the buttons and UI untouched.
			if (CGameManager.Instance.GameKind < 1)
				return;
			ButtonEnable(true);
			UpdateUI(false);
			// The progs array from the bet response becomes the progressive jackpot values on the
			// slot.
			JsonData progressive = obj["progs"];
			long[] prog = new long[progressive.Count];
			prog = JsonMapper.ToObject<long[]>(progressive.ToJson());
			(Slot as BESlot).setProgressive(prog);
			isBetChange = true;
		}

		void stopAllAni (GameObject go)
		{
			System.Collections.Generic.List<Animator> aniGroup = new System.Collections.Generic.List<Animator> ();
			// Passing true includes inactive children, so every Animator-holding object under go
			// is deactivated.
			go.GetComponentsInChildren<Animator> (true, aniGroup);
			for (int i = 0; i < aniGroup.Count; i++) 
			{
				Animator ani = aniGroup[i];
				ani.gameObject.SetActive (false);
			}
		}

		public override float getCoinAnimationTime()
		{
			float delayTime = 0.0f;
			SpinData lastData = CGameManager.Instance.CurrentSpinData;
			// Returns 0 with no spin data; otherwise the tier sets the delay: isBigwin above 1
			// gives 5 seconds, exactly 1 gives 3 seconds, and 0 gives 1.5 seconds.
			if (lastData == null )
				return 0f;

			if (lastData.isBigwin > 1) // 슈퍼. 이펙트 후 잭팟 or 메가윈 or 빅윈
				delayTime = 5.0f;
			else if (lastData.isBigwin == 1) // 빅. 이펙트 후 빅윈 카운트
				delayTime = 3.0f;
			else
				delayTime = 1.5f;
			return delayTime;
		}

		/// <summary>
		/// 캔버스 UI에 코인 골드가 돌아가는 번호를 갱신
		/// </summary>
		public override void OnSpinEnd ()
		{
			Slot.OnSpinEnd ();
			SpinData lastData = CGameManager.Instance.CurrentSpinData;
			// Coin counting runs only for a positive win outside the free-spin wild state. The
			// jackpot test comes first, so a jackpot overrides the big-win tiers and shows its
			// coin effect with no delay.
			if (Slot.GameWin > 0 && (Slot as BESlot).isFreeSpinWild() == false)
			{
				UpdateUI(false);
				float coinAnimationTime = getTweenTime(0f);
				TopUI.SetCoinBalance(Slot.Balance, 0, coinAnimationTime, false, "Default");
				if (lastData != null && lastData.jackpot == 1)
				{// jackpot인 경우
					onStartEffect(1);
					CEffect.ShowCoin(2, 0f, -1);
					SoundPlayer.Instance.SoundPlayByName("Jackpot BGM", 0.0f, true);
					SoundPlayer.Instance.SoundPlayByName("BigWinCount", 0.0f, true);
				}
				else if (lastData.isBigwin > 1)
				{// 슈퍼
					CEffect.ShowCoin(1, coinAnimationTime, -1);
					onStartEffect(1);
				}
				else if (lastData.isBigwin == 1)
				{// 빅
					CEffect.ShowCoin(0, coinAnimationTime, -1);
					onStartEffect(1);
				}
				else
					SoundPlayer.Instance.SoundPlayByName("WinCount", 0.0f, true);
			}
			if (lastData.isChangeMultiplier == true)
			{
				SlotPopup.Show (SlotPopup.TYPE_MultiplierNotice );
			}
			if (lastData.isChangeMystery == true)
				SlotPopup.Show (SlotPopup.TYPE_MysteryNotice );
			// The debug string is kept through a free spin sequence and cleared on ordinary spins
			// or on the last free spin.
			if (lastData != null && lastData.isFreeSpin == false)
				CGameManager.Instance.SlotDebugStr = string.Empty;
			else if (lastData != null && lastData.isFreeSpin && lastData.isEndFreeSpin)
				CGameManager.Instance.SlotDebugStr = string.Empty;
		}

		/// <summary>
		/// 캔버스 UI에 코인 골드가 돌아가는 번호를 갱신
		/// </summary>
		public void updateCoin ()
		{
			// Same as the win branch of OnSpinEnd, but coin effects show at once and each tier
			// plays its own music: isBigwin 2 plays Mega Win, 3 or more plays Great Win, and 1
			// plays Big Win.
			SpinData lastData = CGameManager.Instance.CurrentSpinData;
			UpdateUI(false);
			float coinAnimationTime = getTweenTime(0f);
			TopUI.SetCoinBalance(Slot.Balance, 0, coinAnimationTime, false, "Default");
			if (lastData != null && lastData.jackpot == 1)
			{// jackpot인 경우
				onStartEffect(1);
				CEffect.ShowCoin(2, 0f, -1);
				SoundPlayer.Instance.SoundPlayByName("Jackpot BGM", 0.0f, true);
				SoundPlayer.Instance.SoundPlayByName("BigWinCount", 0.0f, true);
			}
			else if (lastData.isBigwin > 1)
			{// 슈퍼
				onStartEffect(1);
				CEffect.ShowCoin(1, 0f, -1); // 이펙트을 바로 보임.
				if (lastData.isBigwin == 2)
					SoundPlayer.Instance.SoundPlayByName("Mega Win BGM", 0.0f, true);
				else
					SoundPlayer.Instance.SoundPlayByName("Great Win BGM", 0.0f, true);
				SoundPlayer.Instance.SoundPlayByName("BigWinCount", 0.0f, true);
			}
			else if (lastData.isBigwin == 1)
			{// 빅
				onStartEffect(1);
				CEffect.ShowCoin(0, 0f, -1);
				SoundPlayer.Instance.SoundPlayByName("Big Win BGM", 0.0f, true);
				SoundPlayer.Instance.SoundPlayByName("BigWinCount", 0.0f, true);
			}
			else
				SoundPlayer.Instance.SoundPlayByName("WinCount", 0.0f, true);
		}
	}
}
