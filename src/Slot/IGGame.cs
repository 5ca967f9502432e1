/*
 * Drives a five-column slot game's effects, sounds and the flying-symbol sequence that leads into
 * a pick game, on top of the shared CGame flow. Each reel stop may send copies of symbol 2048
 * flying toward a jackpot box. The last copy to land starts the box animation. After a short
 * delay, a coroutine waits for win checking and popups to finish, then opens the pick intro. When
 * the pick effect hides, the jackpot pay is credited and counted up. onStartEffect and onEndEffect
 * stop and later restore whichever background track was playing.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace SytaTo.Slot
{
	public class IGGame : CGame
	{
		/// <summary>
		/// Shown through its static Show and onPickIntroEnd methods; the field itself is not read
		/// here.
		/// </summary>
		public IGFreespin freegame;
        /// <summary>
        /// Chain flags for the scatter tease: each is set only when the reel before it also showed
        /// a scatter, and all are cleared when reel 0 stops.
        /// </summary>
        private bool activeScatter;
        private bool activeScatter1;
        private bool activeScatter2;
        private bool activeScatter3;

        public GameObject[] BokReels;
        public GameObject symbolBok;
        public GameObject bokDoor;
        public GameObject jackpotBoxAni;
		public Vector3 ENDPOINT = new Vector3(0, -0.1f);
		public bool isPickEnd;
		public bool isJackpotBoxAni;
		/// <summary>
		/// Running count of flying symbols scheduled. Each gets a captured copy as its index, so
		/// the one whose index equals the total minus one closes the sequence.
		/// </summary>
		public int bokMoveCnt;
		public bool firstPick;

		public override void OnEffectShow(int value)
		{
			Debug.Log("OnEffectShow:"+value);

			// Values 9 and 10 also reset EffectCount[0] before the free-spin view opens; value 5
			// leaves it as is.
			if (value == 9 || value == 5 || value == 10)
			{
				if(value != 5){
					Slot.EffectCount[0] = 0;
				}
				IGFreespin.Show ( value);
			}
			else if (value == 1 || value == 6)
			{
				CEffect.Show(value);
			}
			else if (value == 7)
			{
				((IGSlot)this.Slot).isLevelUpPopup = true;
				SlotPopup.Show(5);
			}else if (value == 8)
			{
				SlotPopup.Show(6);
			}else if (value == 4)
			{
				CEffect.Show(value);
			}
		}

		public override void initSlot ()
		{
			base.initSlot ();

			SpinData spinData = m_gm.CurrentSpinData;
			if(spinData == null)
			{
				// Background music starts after 2.5 seconds, unless the restored spin is inside a
				// free game, which keeps its own track.
				DOVirtual.DelayedCall(2.5f, delegate
				{
					SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
				});
			}
			else
			{
				if(spinData.freegame == 0)
				{
					DOVirtual.DelayedCall(2.5f, delegate
					{
						SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
					});
				}
			}

            // Both objects start hidden: symbolBok is only a template for Instantiate, and bokDoor
            // is shown later by the pick intro paths.
            symbolBok.SetActive(false);
            bokDoor.SetActive(false);
		}

        public override void OnReelStop(int value)
        {
			SpinData spinData = m_gm.CurrentSpinData;

            // Reel 0 stops first in a spin, so resetting the chain here starts each spin's scatter
            // tease fresh.
            if (value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
                activeScatter2 = false;
                activeScatter3 = false;
            }

			SoundPlayer.Instance.SoundStopByName("Reel_Acc");

			// Runs before the scatter checks, so the flying symbols for this reel start as soon as
			// it lands.
			bokMove (value);

            // Cell i lies in column i % 5. The tease sound and waiting animation play on reel n
            // only if every reel before it had a scatter, for example reels 0, 1 and 2, but not
            // reel 2 after an empty reel 1.
            for (int i = 0; i < spinData.symn; ++i)
            {
                if (i % 5 == value && IsScatter(spinData.syms[i]))
                {
                    if (value == 0)
                    {
                        activeScatter = true;

						 SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                        ((IGSlot)this.Slot).playWaitingSymbolPos2(i, spinData.syms[i]);
                    }
                    if (activeScatter && value == 1)
                    {
                        activeScatter1 = true;

						 SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                        ((IGSlot)this.Slot).playWaitingSymbolPos2(i, spinData.syms[i]);
                    }
                    if (activeScatter1 && value == 2)
                    {
                        activeScatter2 = true;

						SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                        ((IGSlot)this.Slot).playWaitingSymbolPos2(i, spinData.syms[i]);
                    }
                    if (activeScatter2 && value == 3)
                    {
                        activeScatter3 = true;
                        SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                        ((IGSlot)this.Slot).playWaitingSymbolPos2(i, spinData.syms[i]);
                    }
                    if (activeScatter3 && value == 4)
                    {
                        SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                        ((IGSlot)this.Slot).playWaitingSymbolPos2(i, spinData.syms[i]);
                    }
                }
            }

			base.OnReelStop(value);
        }

		public bool IsScatter(int sym)
		{
			return sym == 4096 || sym == 2048;
		}

		public override void onEndEffect(int Type)
		{
			Slot.InEffectPopup = false;

			// A pending pick game (EffectCount[3] == 1) opens the door intro in place of restoring
			// music. stopAllAni first hides any door animation left active.
			if (Slot.EffectCount[3] == 1)
			{
				stopAllAni(bokDoor);

				bokDoor.SetActive (true);

				SoundPlayer.Instance.SoundPlayByName("PickIntro2", 0f, false);

				ObjectUtil.Find (bokDoor, "BokDoorAni", true).SetActive(true);
			}else
			{
				SpinData spinData = CGameManager.Instance.CurrentSpinData;

				// These flags were set by onStartEffect, so only the track that was stopped gets
				// restarted.
				if (IsFreeGameBG)
				{
					SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);

					IsFreeGameBG = false;
				}

				if (IsMainGmaeBG)
				{
					SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);

					IsMainGmaeBG = false;
				}

                if (spinData.isEndFreeSpin && Slot.EffectCount[5] == 0)
				{
                    SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0f, true);

                    IsMainGmaeBG = false;
                }

				// isPickEnd is set when the pick effect hides. Here the jackpot display is reset,
				// auto play is released, and the music matching the current mode is started.
				if (isPickEnd)
				{
					((IGSlot)Slot).initJackpotAni ();
					Slot.InEffectShow = false;
					Slot.InAutoSleep = false;
					isPickEnd = false;

					if (spinData.isFreeSpin && !spinData.initFreeSpin)
					{
						SoundPlayer.Instance.SoundPlayByName ("FreeGame_BGM", 0f, true);
					}else
					{
						SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0f, true);
					}
				}
			}
		}

        public void closeJackpotPopup()
        {
			SpinData spinData = CGameManager.Instance.CurrentSpinData;
			for (int i = 0; i < spinData.pays.Length; i++)
			{
				// Pays with line -2 carry progressive jackpot results. Bucks 0..3 map to JackpotUI
				// indexes 3..0, so bucks 1 updates entry 2.
				if (spinData.pays[i].line == -2)
				{
					int targetIndex = 3 - spinData.pays[i].bucks;
					((IGSlot)Slot).JackpotUI[targetIndex].text = spinData.pays[i].prog.ToString("#,###");
				}
			}
        }

		public override void onStartEffect(int Type)
		{
			IsFreeGameBG = false;

			IsMainGmaeBG = false;

			// Records which track was playing before stopping it, so onEndEffect can resume the
			// same one.
			if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
			{
				SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");

				IsFreeGameBG = true;
			}

			if (SoundPlayer.Instance.IsSoundPlaying("Main_BGM"))
			{
				SoundPlayer.Instance.SoundStopByName("Main_BGM");

				IsMainGmaeBG = true;
			}
		}

        public void initAddSymbols()
        {
			for (int i = 0; i < BokReels.Length; ++i)
			{
                CObjectPool.Unspawn(BokReels[i]);
                BokReels[i] = null;
			}
        }

        public void bokMove(int reel)
        {
            int i = 0, j = 0;
            
			SpinData spinData = m_gm.CurrentSpinData;

            // Assigned but not used in the calculation below.
            var bet = this.Slot.TotalBet;
            var moveCnt = 6;
            var endIndex = 0;
            int getBokCnt = 0;
            
			// Counts every 2048 cell across all reels, not just this one. Six copies fly per
			// symbol, so two symbols give endIndex 12.
			for (i = 0; i < spinData.syms.Length; ++i)
            {
                if (spinData.syms[i] == 2048)
                {
                    getBokCnt++;
                }
            }

            endIndex = moveCnt * getBokCnt;

			for (i = 0; i < spinData.syms.Length; ++i)
			{
				if (spinData.syms[i] == 2048 && reel == i % 5)
				{
                    // The jackpot box animation turns on with the first copy of a spin and off in
                    // EndMove when the last one lands.
                    if (bokMoveCnt == 0)
                    {
                        jackpotBoxAni.SetActive(true);
                    }
                    
					SoundPlayer.Instance.SoundPlayByName("WildTake", 0f, false);
                    // Cells fill 5 per row, so i / 5 is the grid row, which is flipped for
                    // SymbolPos. For example, i = 7 gives row 1 and i = 12 gives row 0.
                    int row = 2 - (i / 5);

					for (j = 0; j < moveCnt; ++j)
					{
                        // Copies the counter before bokMoveCnt++ so each delayed call keeps its
                        // own index. The six calls start 0.1 seconds apart, at 0 to 0.5 seconds.
                        int tempIndex = bokMoveCnt;
						float f = j * 0.1f;
						DOVirtual.DelayedCall(f, delegate
						{
                            newBokSymbol(row, reel, tempIndex, endIndex);
						});

						bokMoveCnt++;
					}
				}
			}
        }

        public void newBokSymbol(int row, int reel, int index, int endCnt)
        {
            // Each copy is parented to its reel's BokReels object and starts at that reel's symbol
            // height for the row, with sorting order 150 drawing it above the reels.
            GameObject go = BokReels[reel].gameObject;
			GameObject scatter = GameObject.Instantiate (symbolBok);
            scatter.transform.localScale = new Vector3(0.8f, 0.8f);
			float y = Slot.Reels[reel].SymbolPos[row].y;
			Vector3 pos = new Vector3 (0, y, 1);
            scatter.transform.parent = go.transform;
			scatter.transform.localPosition = pos;
			scatter.GetComponent<SpriteRenderer> ().sortingOrder = 150;

			float startX = -0.1f;

			// End x in the parent's local space depends on the reel; reel 2 keeps -0.1.
			if (reel == 0)
				startX = 3.79f;
			else if(reel == 1)
				startX = 1.89f;
			else if (reel == 3)
				startX = -1.89f;
			else if (reel == 4)
				startX = -3.79f;


			// The integer Range excludes its upper bound: the angle is 0..9 radians, the x scale
			// is 3..7, and the y scale is always 1.
			int angle = UnityEngine.Random.Range (0, 10);
            Vector3 startPos = Vector3.zero;

            startPos.x = UnityEngine.Random.Range(3, 8) * 0.8f * Mathf.Sin(angle);
            startPos.y = UnityEngine.Random.Range(1, 2) * 0.8f * Mathf.Cos(angle);

			scatter.SetActive (true);

			// The path runs from the current position through a midpoint between the random offset
			// and the end point, to (startX, ENDPOINT.y), over one second with a Catmull-Rom
			// curve.
			Vector3[] moveToPath =
			{
                new Vector3(startX + ((startPos.x - startX) / 2), (ENDPOINT.y + startPos.y) / 2, 1),
				new Vector3(startX, ENDPOINT.y, 1)
			};

            // Only the copy holding the final index passes end = true.
            if(endCnt - 1 == index)
            {
                scatter.transform.DOLocalPath(moveToPath, 1, DG.Tweening.PathType.CatmullRom, DG.Tweening.PathMode.Full3D)
                                .SetEase(Ease.OutSine).OnComplete(() =>
                                {
                                    EndMove(scatter, true);
                                });
            }else
            {
				scatter.transform.DOLocalPath(moveToPath, 1, DG.Tweening.PathType.CatmullRom, DG.Tweening.PathMode.Full3D)
								.SetEase(Ease.OutSine).OnComplete(() =>
								{
									EndMove(scatter);
								});
            }
        }

        private void EndMove(GameObject go, bool end = false)
        {
        	GameObject.Destroy(go);

            // On the last landing, the box animation is swapped for the fortune-box animation at
            // the current gauge. After 0.2 seconds, CheckInResult waits to start the pick.
            if (end)
            {
                jackpotBoxAni.SetActive(false);

                ((IGSlot)Slot).fourtuneBoxAni(((IGSlot)Slot).Gauge);

                DOVirtual.DelayedCall(0.2f, EndJackpotEnd);
            }
        }

        public override void OnEffectHide(int value)
        {
            // After a level-up popup, the hide waits 1.5 seconds if something was unlocked,
            // otherwise 3.5 seconds. Other effects wait 0.5 seconds.
            if(((IGSlot)Slot).isLevelUpPopup)
            {
            	float delay = 0f;
            	SpinData spinData = CGameManager.Instance.CurrentSpinData;
            	if (spinData.UnLockKind > 0)
            	{
            		delay = 1.5f;
            	}else
            	{
            		delay = 3.5f;
            	}
            	StartCoroutine(SlotEffectHide(value, delay));
            }else
            {
            	StartCoroutine(SlotEffectHide(value, 0.5f));
            }
        }

		public override IEnumerator SlotEffectHide(int value, float fDelay)
		{
			if (fDelay > 0.01f)
				yield return new WaitForSeconds(fDelay);

			if (value == 2)
			{

			}
			else if (value == 3)  // 픽 게임끝 코인애니
			{
				// Holds auto play and popups while the jackpot coin count-up runs. EffectCount[3]
				// is cleared so onEndEffect will not reopen the door.
				Slot.InAutoSleep = true;
				Slot.InEffectPopup = true;
				Slot.InWinCount = true;

				Slot.EffectCount[0] = 1;
				Slot.EffectActive = 0;
				Slot.EffectCount[3] = 0;

				((IGSlot)Slot).InPick = false;

				((IGSlot)Slot).initfourtuneBoxAni();

				SpinData spinData = m_gm.CurrentSpinData;
				float tweenTime = getTweenTime1(((IGSlot)Slot).jackpotPay);
				float winTotal = ((IGSlot)Slot).jackpotPay;

				
				// The jackpot is added to balance and game win in both modes, and also to the
				// free-spin total during free spins.
				if(spinData.isFreeSpin)
				{
					Slot.FreeSpinTotalWins   += ((IGSlot)Slot).jackpotPay;
					Slot.Balance += ((IGSlot)Slot).jackpotPay;
					Slot.GameWin += ((IGSlot)Slot).jackpotPay;
					Debug.Log("Slot.Balance" + Slot.Balance);
					Debug.Log("Slot.GameWin" + Slot.GameWin);
					Debug.Log("(Slot as IGSlot).jackpotPay" + ((IGSlot)Slot).jackpotPay);
				}else
				{
					Slot.Balance += ((IGSlot)Slot).jackpotPay;
					Slot.GameWin += ((IGSlot)Slot).jackpotPay;
				}


				
				var amnt = (float)CSlot.Instance.TotalBet;
                // A Grand jackpot always shows the coin effect. Other pays show it at 10 times the
                // total bet or more, and the music is stopped for it.
                if (spinData.jackpot == 1)  //Grand
				{	
					onStartEffect(1);

                    CEffect.ShowCoin(spinData.isBigwin, tweenTime, 5);
				} else if (winTotal >= (amnt * 30f))
				{
                    CEffect.ShowCoin(spinData.isBigwin, tweenTime, -1);

					onStartEffect(1);
				}else if (winTotal >= (amnt * 10f))
				{
					CEffect.ShowCoin(spinData.isBigwin, tweenTime, -1);

					onStartEffect(1);
				}

                // Read by onEndEffect to finish the pick and restore music.
                isPickEnd = true;

				TopUI.Balance.ChangeTo(Slot.Balance, tweenTime);

				if(spinData.isFreeSpin)
				{
					Win.ChangeTo(Slot.FreeSpinTotalWins, tweenTime);
				}else
				{
					Win.ChangeTo(Slot.GameWin, tweenTime);
				}
			}
			else if (value == 9)
			{
				Slot.EffectCount[value] = 0;
				Slot.EffectActive += 1;
				Slot.InEffectShow = false;
				Slot.EffectActive = 11;
				Slot.InResult = false;
				// This branch spins on immediately with "next" instead of waiting.
				OnButtonSpin("next");
			}
			else if (value == 5)
			{
				SoundPlayer.Instance.SoundPlayByName ("Main_BGM", 0f, true);

				Slot.EffectCount[value] = 0;
				Slot.EffectActive += 1;
				Slot.InEffectShow = false;
            }
			else
			{
				Slot.EffectCount[value] = 0;
				Slot.EffectActive += 1;
				Slot.InEffectShow = false;
			}
		}

		public float getTweenTime1(float amnt = 0f)
		{
			SpinData spinData = CGameManager.Instance.CurrentSpinData;
            // One twenty-fifth of the bet is the unit, so count is the win in those units.
            float basicBet = (float)this.Slot.TotalBet / 25f;
            int step = 0;

			if (spinData == null)
				return 0;


			float retTime = 0f;
			if (amnt == 0)
				amnt = this.Slot.GameWin;

            int count = (int)(amnt / basicBet);
			var winAmount = (float)CSlot.Instance.TotalBet;
			// Below 10 times the bet, the step is still 1, so every non-jackpot win adds at least
			// 10 seconds.
			if(spinData.jackpot == 1)
			{
				step = 4;
			}else if (amnt >= (winAmount * 50f))
			{
				step = 3;
			}else if (amnt >= (winAmount * 30f))
			{
				step = 2;
			}else if (amnt >= (winAmount * 10f))
			{
				step = 1;
			}else
			{
				step = 1;
			}

			// Example: bet 100, win 1000 gives count 250 and step 1, so log10(250) × 0.86 + 10 ≈
			// 12.06 seconds. A jackpot uses step 4, giving 25 seconds plus the log term.
			retTime = Mathf.Log10(count) * 0.43f * 2 + step * 5 + (step > 0 ? 5 : 0);
			// A count of 0 gives Log10(0) = negative infinity, which this floor turns into 0.3.
			if (retTime < 0.3f)
				retTime = 0.3f;

			return retTime;
		}

		private void EndJackpotEnd()
		{
            StartCoroutine(CheckInResult());
		}

		public void onPickIntroEnd()
		{
			IGFreespin.onPickIntroEnd ();
		}

        public void onBokAnimationIntro()
        {
            stopAllAni(bokDoor);

			// A pending EffectCount[1] shows the second door animation. Otherwise the first intro
			// is played once the win count-up ends.
			if (Slot.EffectCount[1] == 1)
			{
				bokDoor.SetActive (true);
                ObjectUtil.Find(bokDoor, "BokDoorAni02", true).SetActive(true);
			}else
			{
				StartCoroutine (CheckWinCount ());
			}
        }

		public IEnumerator CheckInResult()
		{
			// Polls each frame until the slot has finished checking the win and no effect popup is
			// open.
			while (!((IGSlot)Slot).isCheckWin || Slot.InEffectPopup)
			{
				yield return null;
			}

			startPick ();
		}

		// 픽 게임 시작
		public void startPick()
		{
			((IGSlot)Slot).isBokMoveResult = true;

			// The door opens only when a pick game is pending.
			if (Slot.EffectCount[3] == 1)
			{
				stopAllAni (bokDoor);

				SoundPlayer.Instance.SoundPlayByName("PickIntro", 0f, false);

				bokDoor.SetActive (true);

				ObjectUtil.Find(bokDoor, "BokDoorAni01", true).SetActive(true);
			}
		}

		public IEnumerator CheckWinCount()
		{
			// Waits for the win count-up to finish so the intro does not overlap it.
			while (Slot.InWinCount)
			{
				yield return null;
			}

            PlayPickIntro2();
		}

        public void PlayPickIntro2()
        {
            bokDoor.SetActive(true);

			SoundPlayer.Instance.SoundStopByName ("Main_BGM");
			SoundPlayer.Instance.SoundStopByName ("FreeGame_BGM");

            SoundPlayer.Instance.SoundPlayByName("PickIntro2", 0f, false);

            ObjectUtil.Find(bokDoor, "BokDoorAni", true).SetActive(true);
        }

		public void onBokAnimationEnd()
		{
			// Enters the pick state before the pick view is shown with effect 3.
			firstPick = false;
			((IGSlot)Slot).InPick = true;
			IGFreespin.Show(3);
		}
		

		public override void okBetCallback(JsonData obj)
		{
            // Ignored while GameKind is below 1.
            if (CGameManager.Instance.GameKind < 1)
                return;

			this.ButtonEnable(true);
			this.UpdateUI(false);
			JsonData jd = obj["progs"];
			long[] progs = new long[jd.Count];

			progs = JsonMapper.ToObject<long[]>(jd.ToJson());
			// Progressive values map in reverse order, animation i taking progs[Count - 1 - i],
			// and each text starts counting from 90 percent of its value.
			for (var i = 0; i < ((IGSlot)Slot).JackPotTextAnimation.Count; i++)
				((IGSlot)Slot).JackPotTextAnimation[i].setCurrent((ulong)((progs[((IGSlot)Slot).JackPotTextAnimation.Count - (i + 1)] *0.9)));

			((IGSlot)Slot).setProgressive(progs);
		}

		void stopAllAni(GameObject go)
		{
			List<Animator> a = new List<Animator>();
			// The true argument includes inactive children, and GetComponentsInChildren also
			// covers go itself. So callers that need bokDoor visible reactivate it afterward.
			go.GetComponentsInChildren<Animator>(true, a);
			for(int i=0; i<a.Count; i++){
				Animator b = a[i];
				b.gameObject.SetActive (false);
			}
		}

        public override float getCoinAnimationTime()
        {
            float retTime = 0f;
			SpinData spinData = CGameManager.Instance.CurrentSpinData;
			if (spinData == null)
				return 0;

            // Coin animation lasts 5 seconds above big-win level 1, 3 seconds at level 1, and 1.5
            // seconds otherwise.
            if (spinData.isBigwin > 1)
			{
				retTime = 5f;
			}else if (spinData.isBigwin == 1)
			{
				retTime = 3f;
			}else
			{
				retTime = 1.5f;
			}

			return retTime;
        }

		public override void OnSpinEnd ()
		{
			// The base slot's spin-end handling runs before the win display is updated.
			Slot.OnSpinEnd ();


			SpinData spinData = CGameManager.Instance.CurrentSpinData;

			if (Slot.GameWin > 0UL)
			{
				UpdateUI(false);

				float tweenTime = getTweenTime(0);
				
				Debug.Log("SpinStop Balance"+ Slot.Balance);
				TopUI.SetCoinBalance(Slot.Balance, 0, tweenTime);

				// Both big-win levels show the coin effect and stop the music; ordinary wins loop
				// the WinCount sound instead.
				if (spinData.isBigwin > 1)
				{
					CEffect.ShowCoin(spinData.isBigwin, tweenTime, -1);
					onStartEffect(1);
				}else if (spinData.isBigwin == 1)
				{
					CEffect.ShowCoin(spinData.isBigwin, tweenTime, -1);
					onStartEffect(1);
				}else
				{
					SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
				}
			}


            if (spinData.isChangeMultiplier)
            {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }

            if (spinData.isChangeMystery)
            {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }

            // The debug string is cleared after every base-game spin and at the end of a free-spin
            // run, but kept during free spins.
            if (spinData != null && !spinData.isFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }else if (spinData != null && spinData.isFreeSpin && spinData.isEndFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }
	}
}
