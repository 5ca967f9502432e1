/*
 * Runs a slot machine with free spins, a respin that holds reel 1 in place, and progressive
 * jackpot counters. Spin charges the bet, sends a spin, choice or next request with ApplyResult as
 * the reply handler, and starts the reels. Update then stops the reels one at a time once InResult
 * is set, calls CheckWin, and steps through the EffectType entries that CheckWin flagged in
 * EffectCount. respinCnt is counted in ApplyResult and links consecutive respin results. Symbol
 * effects are child objects named Win, Waiting, Respin, Accel and Jackpot, which the play and stop
 * methods toggle while hiding the symbol sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using SytaTo.Util;
using SytaTo.Uni;

namespace SytaTo.Slot
{
	public class WRSlot : CSlot
	{
		/// <summary>
		/// Jackpot digit displays; InitSlot pairs entry i with JackPotTextAnimation[i], so both
		/// lists share one index.
		/// </summary>
		public List<ImageFont> JackpotUI = new List<ImageFont>();
		public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
		/// <summary>
		/// Pay taken from the pay entry with line -2 in calcPay; it is kept apart from totalPay.
		/// </summary>
		public ulong jackpotPay = 0;
		public List<int[]> FreeReel;
		public bool isFreeSpin;

		/// <summary>
		/// Marks a blank stop on the base reel strips. Each base strip alternates it with a symbol
		/// value.
		/// </summary>
		public const int WR_BLANK = 0x8000;

		public bool isReelAccel = true;
		public bool isReelAccel1 = true;
		public bool skipAddSymbolSound = false;

		/// <summary>
		/// Set by ScatterCheck when a reel is slowed for anticipation.
		/// </summary>
		private bool activeScatter = false;
		private bool activeScatter1 = false;

		public bool istReelMinimumRotateDistance = false;

		public bool isLevelUpPopup = false;

		#region Respin
		/// <summary>
		/// Number of consecutive results that ApplyResult saw with respin &gt; 0. CheckWin flags
		/// the popup at 1, and Spin("next") sends this count as "next" and keeps reel 1 still while
		/// it is above zero.
		/// </summary>
		public int FirstReelStopCnt;
		public GameObject jackpotAni;

		public int respinCnt = 0;
		public bool isRespin;
		public GameObject respinPopup;

		#endregion

		/// <summary>
		/// Three overlay objects. Win display turns all of them on, a normal spin turns all of them
		/// off, and a respin leaves index 1 on.
		/// </summary>
		public GameObject[] Dimmed;

		public bool skipAdd;

		/// <summary>
		/// Builds one counter per jackpot display, formatted with thousands separators, so later
		/// code can index both lists together.
		/// </summary>
		public override void InitSlot()
		{
			for (int i = 0; i < JackpotUI.Count; ++i)
			{
				JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
				JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
			}
		}

		/// <summary>
		/// Update's sequencer plays these in declaration order, from Line up to Max, as
		/// EffectActive increases. Max only sizes EffectCount and marks the end of the run.
		/// </summary>
		public enum EffectType
		{
			None = -1,
			Line,
			BigWin,
			FreeSpinEnd,
			FreeSpinBigwin,
			LevelUp,
			UnLock,
			FreeSpinInit,
			MoreFree,
			ReSpinPopup,
			ReSpin,

			Max,
		}

		/// <summary>
		/// Allocates EffectCount with one slot per EffectType. Must run before Spin, CheckWin or
		/// Update touch EffectCount. It also hides the respin popup.
		/// </summary>
		public override void setReelStrip()
		{   //  여기서  Reel을 셋팅해준다.

			EffectCount = new int[(int)EffectType.Max];

			ConstReel = new List<int[]>();
			FreeReel = new List<int[]>();

			isFreeSpin = false;

			respinPopup.SetActive(false);
			#region BaseReel
			ConstReel.Add(new int[]
			{
				WR_BLANK, 1,
				WR_BLANK, 128,
				WR_BLANK, 2,
				WR_BLANK, 8,
				WR_BLANK, 4,
				WR_BLANK, 2,
				WR_BLANK, 32,
				WR_BLANK, 4,
				WR_BLANK, 1,
				WR_BLANK, 32,
				WR_BLANK, 16
			});

			ConstReel.Add(new int[]
			{
				WR_BLANK, 1,
				WR_BLANK, 64,
				WR_BLANK, 2,
				WR_BLANK, 8,
				WR_BLANK, 4,
				WR_BLANK, 2,
				WR_BLANK, 32,
				WR_BLANK, 4,
				WR_BLANK, 1,
				WR_BLANK, 32,
				WR_BLANK, 16
			});

			ConstReel.Add(new int[]
			{
				WR_BLANK, 8,
				WR_BLANK, 4,
				WR_BLANK, 2,
				WR_BLANK, 256,
				WR_BLANK, 4,
				WR_BLANK, 1,
				WR_BLANK, 2,
				WR_BLANK, 8,
				WR_BLANK, 1,
				WR_BLANK, 32,
				WR_BLANK, 16
			});
			#endregion

			// Free spin strips use no blank stops and may have different lengths from each other.
			FreeReel.Add(new int[]
			{
				512,1024,1024,1024,     64, 256,    128,   4096, 64, 64,    64,    512, 256, 64, 128, 128,    128,    4096, 256, 128,    128, 1024,   128, 64, 64, 64,    128,    256, 64, 128,    256, 64,   512,    512,    512,    128,    256,    1024,    128, 64,    64,    256, 256, 256, 128, 64, 512, 64
			});

			FreeReel.Add(new int[]
			{
				512,      128, 256,    128,     64, 128,    4096,   64, 64, 64,    128,    2048, 128, 128, 512, 512,    512,    1024, 256, 2048,    64, 1024,    64, 256, 64, 64,    64,    512,    64, 2048,   64,  128,    128,   1024,    1024,   1024,    512,    256,    256,    128, 64,    256, 256, 256, 64, 256, 64, 128, 128, 128
			});

			FreeReel.Add(new int[]
			{
				256,      2048, 128,   256,     1024,  64, 64,    256,    4096, 128, 128, 128, 64,    256,    1024,   1024, 1024, 64,    128,    2048, 64,    256,  512,  64, 256, 256, 64,    4096, 64,   1024, 2048,  512,    512,    512,    64,    128,    64,     64,     128,   256,  128, 128, 64,    512,  64, 256, 128, 128, 512, 64, 128
			});

			FreeReel.Add(new int[]
			{
				512,      128, 256,     2048,   128,   64,  128,    4096,   64, 64,    64,    512,  128,  128,   512,  512,    512,    1024, 2048,    256,  64,    1024,     256,  64, 64, 64,  128,    64,     64, 128, 128,  1024,    1024,   1024,    4096,   512,    256,    64,    256, 128, 64,   256, 256, 256, 128, 64, 256, 64, 128, 128, 128, 2048
			});

			FreeReel.Add(new int[]
			{
				256,        512,  4096,    64,    128,   512,  128,  128,    64,    64, 64, 128, 64, 256,    1024,   64,   256,  256, 256, 128,   64,    64,   64,   128,  512,  128, 128, 128, 256,   512,  512, 512, 256,  64, 128,  1024, 1024, 1024, 64,  128, 256,  64, 1024, 128,  256, 64, 128, 64, 64
			});
		}

		/// <summary>
		/// Does three jobs in one frame loop, in priority order. It cycles the win line display,
		/// then runs the post-result effect sequence, then stops spinning reels in order. It does
		/// nothing while a top popup is open or a scene replacement is pending.
		/// </summary>
		public override void Update()
		{
			if ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene)
			{
				return;
			}

			// Win display runs only after reels stop and when CheckWin flagged the Line effect.
			if (!InSpin && EffectCount[0] == 1)
			{
				if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
				{
					return;
				}
				// A new display period starts when WinShowAge is 0. WinOffset 0 shows every pay
				// line together, and WinOffset n shows pays[n-1] alone.
				if (WinShowAge == 0)
				{
					if (WinOffset == 0)
					{
						//PayLine이 모두 켜지기 이전에 한번만 실행하는 부분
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

						// A lone pay during free spin init ends the line effect at once instead of
						// showing it.
						if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int)EffectType.FreeSpinInit] == 1)
						{
							LineEffectEnd();
						}
						else
						{
							ShowAllPayLine();
						}
					}
					else
					{
						ShowEachPayLine();
					}
				}

				WinShowAge += Time.deltaTime;

				// With 2 pays, WinOffset goes 0, 1, 2, then 3 exceeds the length and wraps to 0.
				// The all-lines view then repeats after each single-line view.
				if (WinShowAge > WinShowPeriod)
				{
					WinShowAge = 0;
					WinOffset++;

					if (WinOffset > m_gm.CurrentSpinData.pays.Length)
					{
						WinOffset = 0;
					}
				}
			}

			// Effect sequencer: it only advances while no effect, win count or popup is in
			// progress. Each callback path sets InEffectShow so the sequencer waits for the effect
			// to clear it.
			if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup)
			{
				if (EffectActive >= (int)EffectType.Max)
				{
					if (EffectEndCallback != null)
					{
						FspinGap += Time.deltaTime;

						// FspinGap rises by a positive deltaTime, so this passes on the first
						// frame that reaches it.
						if (FspinGap > 0)
						{
							InResult = false;
							FspinGap = 0;
							OnEffectEnd();

							EffectEndCallback.Invoke();
						}
					}

				}
				else
				{
					effecetStart();

					// An effect not flagged for this result is skipped. Line is marked as showing
					// without invoking the callback, because ShowEachPayLine or LineEffectEnd
					// advances it.
					if (EffectCount[EffectActive] == 0)
					{
						EffectActive++;
					}
					else if (EffectShowCallback != null)
					{
						InEffectShow = true;

						if (EffectActive != (int)EffectType.Line)
						{
							EffectShowCallback.Invoke(EffectActive);
						}
					}
					else
					{
						// With no show callback, a flagged effect is consumed and skipped.
						EffectCount[EffectActive] = 0;
						EffectActive++;
					}
				}
				return;
			}

			if (!InSpin)
			{
				return;
			}

			// ActiveReel -1 means no reel has been told to stop. The first stop waits both for
			// FirstReelStopTime and for InResult.
			if (ActiveReel == -1)
			{
				SpinAge += Time.deltaTime;

				if (SpinAge > FirstReelStopTime && InResult == true)
				{
					ActiveReel = 0;

					Reels[ActiveReel].Stop();
				}
			}
			else if (Reels[ActiveReel].Completed())
			{
				if (ReelStopCallback != null)
				{
					ReelStopCallback.Invoke(ActiveReel);
				}

				ActiveReel++;
				// After the last reel stops, CheckWin applies the pay before SpinEndCallback runs.
				if (ActiveReel >= Reels.Count)
				{
					InSpin = false;
					CheckWin();

					if (SpinEndCallback != null)
					{
						SpinEndCallback.Invoke();
					}
				}
				else
				{
					Reels[ActiveReel].Stop();
				}
			}
			
		}

		/// <summary>
		/// Takes the pay on line -2 out of totalPay into jackpotPay. For example, totalPay 1500
		/// with a line -2 pay of 1000 leaves totalPay 500 and jackpotPay 1000. If several such
		/// entries exist, the last one sets jackpotPay.
		/// </summary>
		void calcPay(SpinData sd)
		{
			if (sd.pays == null) return;

			for (int i = 0; i < sd.pays.Length; ++i)
			{
				if (sd.pays[i].line == -2)
				{
					sd.totalPay -= sd.pays[i].pay;
					jackpotPay = sd.pays[i].pay;
				}
			}
		}

		/// <summary>
		/// Starts a spin and reports the outcome as a SlotReturnCode. A call during a spin is
		/// refused, and a call while a result is showing skips that result instead of spinning. The
		/// bet is charged only when the previous result was not a respin and was a normal spin, the
		/// end of free spins, or had no spin data.
		/// </summary>
		public override SlotReturnCode Spin(string prototype)
		{
			if (InSpin)
			{
				return SlotReturnCode.InSpin;
			}

			if (InResult)
			{
				SkipResult();
				return SlotReturnCode.InResult;
			}

			SpinData sd = m_gm.CurrentSpinData;
			if (sd == null && Balance < TotalBet)
			{
				return SlotReturnCode.NoGold;
			}

			isRespin = false;

			// Respin results keep FreeSpinTotalWins and charge nothing; isRespin carries this to
			// ScatterCheck and CheckWin.
			if (sd != null)
			{
				if (sd.respin == 0)
				{
					FreeSpinTotalWins = 0;
					if (sd.isEndFreeSpin)
					{
						if (Balance < TotalBet)
						{
							return SlotReturnCode.NoGold;
						}
						Balance -= TotalBet;
					}
					else
					{
						if (!sd.isChoice)
						{
							if (!sd.isFreeSpin)
							{
								if (Balance < TotalBet)
								{
									return SlotReturnCode.NoGold;
								}
								Balance -= TotalBet;
							}
						}
					}
				}
				else
				{
					isRespin = true;
				}
			}
			else
			{
				if (Balance < TotalBet)
				{
					return SlotReturnCode.NoGold;
				}
				Balance -= TotalBet;
				FreeSpinTotalWins = 0;
			}

			GameWin = 0;

			ReelEffectActive(true);

			spinStratTime = Time.realtimeSinceStartup;


			// The request table is filled before the reels start; the reply goes to ApplyResult
			// and failures to ErrorCallBack.
			Hashtable table = new Hashtable();

			table.Add("proto", prototype);
			table.Add("kind", CGameManager.Instance.GameKind.ToString());
			table.Add("userid", GameUser.Instance.Id);
			table.Add("chan", CGameManager.Instance.BetchansIndex);
			table.Add("lob", Bet + 1);
			table.Add("bet", RealBet.ToString());
			table.Add("line", Line.ToString());
			OnSpinBegin1();
			int tmpAutoSpin = 0;
			if(CGame.Instance.IsAutoSpin())
			{
				tmpAutoSpin = 1;
			}
			table.Add("autospin", tmpAutoSpin);
			
			if (prototype == "spin")
			{
				if (CGameManager.Instance.SlotDebugStr != string.Empty)
				{
					table.Add("debug", CGameManager.Instance.SlotDebugStr);
				}

				table.Add("next", 0);

				CSlotProtocol.Spin(table).Call(ApplyResult, ErrorCallBack);
			}
			else if (prototype == "choice")
			{
				if (CGameManager.Instance.SlotDebugStr != string.Empty)
				{
					table.Add("debug", CGameManager.Instance.SlotDebugStr);
				}

				table.Add("choice", ChoiceNum);

				CSlotProtocol.Choice(table).Call(ApplyResult, ErrorCallBack);
			}
			else if (prototype == "next")
			{
				if (CGameManager.Instance.MissSpindata.IsMiss)
				{
					table.Add("next", CGameManager.Instance.MissSpindata.Next);                    
				}
				else if (respinCnt > 0)
				{
					table.Add("next", respinCnt);

					initRespin();
				}
				else
				{
					table.Add("next", sd.freeindx + 1);
				}

				if (CGameManager.Instance.SlotDebugStr != string.Empty)
				{
					table.Add("debug", CGameManager.Instance.SlotDebugStr);
				}

				CSlotProtocol.Next(table).Call(ApplyResult, ErrorCallBack);
			}

			// During a respin, reel 1 is neither reset nor spun, so its symbol stays in place.
			for (int i = 0; i < Reels.Count; ++i)
			{
				if (respinCnt > 0)
				{
					if (i != 1)
					{
						Reels[i].SymbolScaleReset();
						Reels[i].Spin();
						if (DefaultFrame && DefaultFrame.activeSelf && DefaultReelBG.Count > 0 && DefaultReelBG[i] != null)
						{
							DefaultReelBG[i].SetBool("IsMove", true);
						}
					}
				}
				else
				{
					Reels[i].SymbolScaleReset();
					Reels[i].Spin();
					if (DefaultFrame && DefaultFrame.activeSelf && DefaultReelBG.Count > 0 && DefaultReelBG[i] != null)
					{
						DefaultReelBG[i].SetBool("IsMove", true);
					}

				}
			}

			// ActiveReel -1 with SpinAge 0 restarts the stop timer that Update uses.
			SpinAge = 0;
			ActiveReel = -1;
			InSpin = true;
			InResult = false;
			if (sd != null)
			{
				if (!sd.isFreeSpin)
				{
					if (!CGame.Instance.IsAutoSpin())
					{
						CBottomUI.Instance.AnimationHide();
					}
				}
			}
			OnSpinBeginSound1();
			// Cleared here so flags from the last result cannot replay; CheckWin sets the new
			// ones.
			Array.Clear(EffectCount, 0, EffectCount.Length);


			return SlotReturnCode.Success;
		}


		/// <summary>
		/// Clears symbol effects and the dim overlays before the spin. On a respin, Dimmed[1] is
		/// left on beside the held reel.
		/// </summary>
		void OnSpinBegin1()
		{
			CheckPayTable();
			MatchLineHide();

			CSlot.Instance.MatchLineHide();

			SpinData sd = CGameManager.Instance.CurrentSpinData;
			if (sd != null)
			{
				if (sd.respin == 0)
				{
					(CSlot.Instance as WRSlot).Dimmed[0].SetActive(false);
					(CSlot.Instance as WRSlot).Dimmed[1].SetActive(false);
					(CSlot.Instance as WRSlot).Dimmed[2].SetActive(false);
				}
				else {
					(CSlot.Instance as WRSlot).Dimmed[0].SetActive(false);
					(CSlot.Instance as WRSlot).Dimmed[2].SetActive(false);
				}

			}
		}
		/// <summary>
		/// Picks randomly among the numbered sound variants that exist. Range with ints excludes
		/// the upper bound, so with variants 1 and 2 present the count is 2 and the name is variant
		/// 1 or 2. The looping spin sound plays only outside free spins and choices, or on their
		/// final spin. Its name is kept in reelSpinSoundName.
		/// </summary>
		void OnSpinBeginSound1()
		{
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			int resultCount = 1;
			if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2"))
			{
				resultCount++;
			}
			if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3"))
			{
				resultCount++;
			}
			int randomPercent = UnityEngine.Random.Range(0, resultCount);

			if (sd == null || (!sd.isFreeSpin && !sd.isChoice) || sd.isEndFreeSpin)
			{
				if (resultCount > 1)
				{
					SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (randomPercent + 1), 0f, true);
					reelSpinSoundName = "Reel_Spin_On" + (randomPercent + 1);
				}
				else
				{
					SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0f, true);
					reelSpinSoundName = "Reel_Spin_On1";
				}
			}

			int resultCount1 = 1;
			if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
			{
				resultCount1++;
			}
			if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
			{
				resultCount1++;
			}
			randomPercent = UnityEngine.Random.Range(0, resultCount1);
			if (resultCount1 > 1)
			{
				SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (randomPercent + 1), 0f, false);
			}
			else
			{
				SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0f, false);
			}

		}

		/// <summary>
		/// Called from Spin("next") while respinCnt &gt; 0. It plays the respin music, shows the
		/// accel objects on the held symbol at reel 1 row 2, and turns Dimmed[1] on.
		/// </summary>
		public void initRespin()
		{
			SoundPlayer.Instance.SoundPlayByName("reSpinBGM", 0f, false);

			(CGame.Instance as WRGame).reSpinAccel[0].SetActive(true);
			(CGame.Instance as WRGame).reSpinAccel[1].SetActive(true);

			playSymbolAccelAni();
			Dimmed[1].SetActive(true);
		}

		/// <summary>
		/// Runs once all reels stop. It credits totalPay after calcPay removes the jackpot share,
		/// so a jackpot-only win does not flag the Line effect. It then flags effects in
		/// EffectCount. EffectActive 0 and InResult true hand control to Update's sequencer.
		/// </summary>
		public override void CheckWin()
		{   //  승리에 대한 Result 결과가 도달하였을때 호출된다.

			WinOffset = 0;
			WinShowAge = 0;
			ReelEffectActive(false);

			SpinData sd = m_gm.CurrentSpinData;
			jackpotPay = 0;

			calcPay(sd);			

			Balance += sd.totalPay;
			GameWin += sd.totalPay;


			// A respin result starts its own tally in FreeSpinTotalWins, which getBigWinPay uses
			// for type 6.
			if (sd.respin == 1)
			{
				FreeSpinTotalWins = sd.totalPay;
				//  start effect
				EffectCount[(int)EffectType.ReSpin] = 1;
			}

			if (isRespin)
			{
				FreeSpinTotalWins = sd.totalPay;                
			}

			if (sd.totalPay > 0)
			{
				EffectCount[(int)EffectType.Line] = 1;
			}
			if (sd.isReinitFreeSpin)
			{
				EffectCount[(int)EffectType.MoreFree] = 1;
			}
			// respinCnt was already raised by ApplyResult, so 1 means this is the first respin
			// result in a row.
			if (respinCnt == 1)
			{
				EffectCount[(int)EffectType.ReSpinPopup] = 1;
			}

			sd.isFreeSpin = false;
			InResult = true;
			isLevelUpPopup = false;
			EffectActive = 0;
		}

		/// <summary>
		/// True when any stop in syms equals 2048. Requires syms to hold an int array.
		/// </summary>
		bool isJackpotAni()
		{
			SpinData sd = m_gm.CurrentSpinData;
			int[] syms = sd.syms as int[];
			bool isActive = false;

			for (int i = 0; i < syms.Length; i++)
			{
				if (syms[i] == 2048)
				{
					isActive = true;
					break;
				}
			}
			return isActive;
		}

		/// <summary>
		/// Stops the looping spin sounds and copies each reel's final symbols into its live values
		/// so later lookups see the landed result.
		/// </summary>
		public override void OnSpinEnd()
		{
			SoundPlayer.Instance.SoundStopByName("Reel_Spin_On1");
			SoundPlayer.Instance.SoundStopByName("Reel_Spin_On2");
			SoundPlayer.Instance.SoundStopByName("reSpinBGM");
			for (int i = 0; i < Reels.Count; ++i)
			{
				for (int j = 0; j < Reels[i].FinalValues.Length; ++j)
				{
					Reels[i].RealtimeValues[j] = Reels[i].FinalValues[j];
				}
			}

		}
		
		/// <summary>
		/// Symbol value 32 is the one getWildIndex searches for.
		/// </summary>
		bool IsScatter(int sym)
		{
			return sym == 32;
		}

		public void allSymbolStopAin()
		{
			for (int i = 0; i < Reels.Count; i++)
			{
				for (int j = 0; j < RowCount; j++)
				{
					(Reels[i].Symbols[j].GetComponent<SpriteRenderer>()).enabled = true;
					stopSymbolAllAni(Reels[i].Symbols[j]);

				}
			}
		}

		/// <summary>
		/// Deactivates the GameObject of every Animator under go, inactive ones included.
		/// </summary>
		public void stopSymbolAllAni(GameObject go)
		{
			List<Animator> animations = new List<Animator>();

			go.GetComponentsInChildren<Animator>(true, animations);

			for (int i = 0; i < animations.Count; i++)
			{
				Animator ani = animations[i];
				ani.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Ignores replies when GameKind is below 1. isFreeSpin is set only for free spins after
		/// the first one. A result with respin &gt; 0 raises respinCnt; any other result resets it
		/// and FreeSpinTotalWins, which ends the respin chain.
		/// </summary>
		public override void ApplyResult(JsonData data)
		{
			if (CGameManager.Instance.GameKind < 1)
			{
				return;
			}

			base.ApplyResult(data);

			SpinData sd = m_gm.CurrentSpinData;

			if (!sd.initFreeSpin && sd.isFreeSpin)
			{
				isFreeSpin = true;
			}

			if (sd.respin > 0)
			{
				respinCnt++;
			}
			else
			{
				FreeSpinTotalWins = 0;
				respinCnt = 0;
			}
			setProgressive(sd.progs);
		}


		/// <summary>
		/// Shows every line pay at once. Pays with negative line numbers, such as the jackpot entry
		/// on -2, are left to ShowScatterPayLine.
		/// </summary>
		public override void ShowAllPayLine()
		{
			stopSymbolAni();

			if (Dimmed[0].activeSelf == false)
			{
				Dimmed[0].SetActive(true);
				Dimmed[1].SetActive(true);
				Dimmed[2].SetActive(true);
			}

			for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; ++i)
			{
				PayData payData = m_gm.CurrentSpinData.pays[i];
				// pos is a bit mask of winning cells; playSymbolAni reads it as a binary string.
				string strPosBinary = Convert.ToString(payData.pos, 2);
				if (payData.line > -1)
				{
					playSymbolAni(strPosBinary);
				}
			}

		}

		public override void ShowEachPayLine()
		{
			//PayLine이 꺼지기 이전에 한번만 실행하는 부분
			if (EffectActive == 0)
			{
				InEffectShow = false;
				EffectActive++;
			}

			if (m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || m_gm.CurrentSpinData.pays.Length == 0)
			{
				return;
			}

			// WinOffset is at least 1 here, because Update calls this only when it is non-zero.
			PayData payData = m_gm.CurrentSpinData.pays[WinOffset - 1];
			string strPosBinary = Convert.ToString(payData.pos, 2);

			if (payData.line > -1)
			{
				stopSymbolAni();

				if (Dimmed[0].activeSelf == false)
				{
					Dimmed[0].SetActive(true);
					Dimmed[1].SetActive(true);
					Dimmed[2].SetActive(true);
				}

				playSymbolAni(strPosBinary);
			}
		}

		/// <summary>
		/// Flattens every bet channel list into BetTable in order. It then selects the unlocked bet
		/// index if there is one, otherwise the index matching the initial total bet, and requests
		/// the bet data that okBetCallback applies.
		/// </summary>
		public override void setEnterProtocol()
		{
			m_paylines = CGameManager.Instance.Paylines;
			Line = (int)m_paylines.payline;
			for (int i = 0; m_paylines.betchans.Length > i; i++)
			{
				for (int k = 0; m_paylines.betchans[i].Length > k; k++)
				{
					BetTable.Add((float)(m_paylines.betchans[i][k]));
				}
			}

			if (CGameManager.Instance.UnlockBetIndex > -1)
			{
				BetSet(CGameManager.Instance.UnlockBetIndex);
			}
			else
			{
				BetSet(setBetchansIndex((int)CGameManager.Instance.SlotInitTotalBet));
			}

			CSlotProtocol.SlotBet().Call(okBetCallback);
		}


		public override void MatchLineHide()
		{
			stopAllSymbolAni();
		}

		/// <summary>
		/// Shows the respin effect on reel 1 row 2 after silencing every symbol animator.
		/// </summary>
		public void playRespinAni()
		{
			allSymbolStopAin();
			(Reels[1].Symbols[2].GetComponent<SpriteRenderer>()).enabled = false;

			ObjectUtil.Find(Reels[1].Symbols[2], "Respin", true).SetActive(true);

		}

		/// <summary>
		/// index holds the bits of a pay's pos with the most significant bit first, so character i
		/// is bit Length-(i+1). A bit b maps to reel b % Reels.Count and row |b / Reels.Count -
		/// (RowCount - 1)|. With 3 reels and RowCount 5, bit 7 maps to reel 1, row |2 - 4| = 2, and
		/// bits 0-2 fall on row 4.
		/// </summary>
		public override void playSymbolAni(string index)
		{
			int rowNum = 0;
			int ownReelNum = 0;
			int ownRowNum = 0;

			for (int i = 0; i < index.Length; i++)
			{
				if (index.Substring(i, 1) == "1")
				{
					rowNum = index.Length - (i + 1);
					ownReelNum = rowNum % Reels.Count;
					ownRowNum = Mathf.Abs((rowNum / Reels.Count) - (RowCount - 1));

					(Reels[ownReelNum].Symbols[ownRowNum].GetComponent<SpriteRenderer>()).enabled = false;

					if (ObjectUtil.Find(Reels[ownReelNum].Symbols[ownRowNum], "Win", true))
					{
						ObjectUtil.Find(Reels[ownReelNum].Symbols[ownRowNum], "Win", true).SetActive(true);
					}

				}
			}
		}

		/// <summary>
		/// Restores every sprite and hides all six named effect children; the lookups are checked
		/// first because a symbol may lack some of them.
		/// </summary>
		public void stopAllSymbolAni()
		{
			for(int i = 0; i < Reels.Count; i++)
			{
				for(int j = 0; j < RowCount; j++)
				{
					(Reels[i].Symbols[j].GetComponent<SpriteRenderer>()).enabled = true;

					if (ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);
					}
					if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);
					}
					if (ObjectUtil.Find(Reels[i].Symbols[j], "Respin", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Respin", true).SetActive(false);
					}
					if (ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true).SetActive(false);
					}
					if (ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true).SetActive(false);
					}
					if (ObjectUtil.Find(Reels[i].Symbols[j], "Accel", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Accel", true).SetActive(false);
					}

				}
			}

		}

		
		/// <summary>
		/// The default true affects only reel 1 row 2, the cell held in a respin; false also lights
		/// reel 0 row 2.
		/// </summary>
		public void playSymbolAccelAni(bool isRespin = true)
		{
			if (isRespin)
			{
				(Reels[1].Symbols[2].GetComponent<SpriteRenderer>()).enabled = false;
				ObjectUtil.Find(Reels[1].Symbols[2], "Accel", true).SetActive(true);
			}
			else
			{
				(Reels[0].Symbols[2].GetComponent<SpriteRenderer>()).enabled = false;
				ObjectUtil.Find(Reels[0].Symbols[2], "Accel", true).SetActive(true);
				(Reels[1].Symbols[2].GetComponent<SpriteRenderer>()).enabled = false;
				ObjectUtil.Find(Reels[1].Symbols[2], "Accel", true).SetActive(true);
			}

		}

		/// <summary>
		/// Like stopAllSymbolAni but leaves the Jackpot and JackpotWin children as they are, so
		/// line cycling does not interrupt a jackpot effect.
		/// </summary>
		public override void stopSymbolAni()
		{
			for (int i = 0; i < Reels.Count; i++)
			{
				for (int j = 0; j < RowCount; j++)
				{
					(Reels[i].Symbols[j].GetComponent<SpriteRenderer>()).enabled = true;
					if (ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);
					}
					if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);
					}
					if (ObjectUtil.Find(Reels[i].Symbols[j], "Respin", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Respin", true).SetActive(false);
					}
					if (ObjectUtil.Find(Reels[i].Symbols[j], "Accel", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Accel", true).SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Uses the same bit-to-cell mapping as playSymbolAni, with pos as the bit number.
		/// </summary>
		public void playWaitingSymbolPos2(int pos, int value)
		{
			int reelNum = pos % CSlot.Instance.Reels.Count;
			int rowNum = Mathf.Abs((pos / CSlot.Instance.Reels.Count) - (CSlot.Instance.RowCount - 1));

			(Reels[reelNum].Symbols[rowNum].GetComponent<SpriteRenderer>()).enabled = false;
			ObjectUtil.Find(Reels[reelNum].Symbols[rowNum], "Waiting", true).SetActive(true);

		}

		/// <summary>
		/// Decides whether reels 1 and 2 spin longer for anticipation, except on respins. With
		/// three reels, syms[6] and syms[7] are row 2 of reels 0 and 1 under the row-major layout
		/// getWildIndex uses. A marked reel gets the predicted minimum distance and
		/// bSlotIndicateFirst, which ReelSnap respects.
		/// </summary>
		public override void ScatterCheck()
		{
			isReelAccel = false;
			isReelAccel1 = false;
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			if (!isRespin)
			{
				if (sd.syms[6] == 128)
				{
					isReelAccel = true;
				}

				if (sd.syms[6] != WR_BLANK && sd.syms[7] != WR_BLANK)
				{
					if ((sd.syms[6] > 4) && (sd.syms[7] > 4))
					{
						isReelAccel1 = true;
					}
					else if(isReelAccel && (sd.syms[7] > 4))
					{
						isReelAccel1 = true;
					}
				}
				if (isReelAccel)
				{
					Reels[1].MinimumRotateDistance = MinimumRotateDistancePredict;
					activeScatter = true;

					Reels[1].bSlotIndicateFirst = true;
				}
				if (isReelAccel1)
				{
					Reels[2].MinimumRotateDistance = MinimumRotateDistancePredict;
					activeScatter = true;

					Reels[2].bSlotIndicateFirst = true;
				}
			}
		}

		/// <summary>
		/// Returns the first row of the reel holding the scatter value, skipping rows 0 and 4, or
		/// -1 if none. Cells are read as syms[Reels.Count * row + reel].
		/// </summary>
		public int getWildIndex(int reel)
		{
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			int returnIndex = -1;

			for (int i = 0; i < RowCount; i++)
			{
				if (i == 0 || i == 4)
				{
					continue;
				}
				int sym = sd.syms[Reels.Count * i + reel];
				if (IsScatter(sym))
				{
					returnIndex = i;
					break;
				}
			}
			return returnIndex;
		}

		/// <summary>
		/// Hurries the stop sequence when a result exists and no level-up effect is running. Reels
		/// from ActiveReel up to the first reel marked bSlotIndicateFirst are stopped, so an
		/// anticipation reel keeps spinning. For example, with reel 1 marked and ActiveReel 0, only
		/// reel 0 is stopped.
		/// </summary>
		public override void ReelSnap()
		{
			if (!CSlot.Instance.InResult || InLevelUpEffect)
			{
				return;
			}
			if (InResult)
			{
				SpinAge = 0.51f;
				if (ActiveReel < 0)
				{
					ActiveReel = 0;
				}
			}

			int i = Reels.Count;
			for (int j = 0; j < Reels.Count; j++)
			{
				if (Reels[j].bSlotIndicateFirst)
				{
					i = j;
					break;
				}
			}
			for (int j = ActiveReel; j < i; ++j)
			{
				if (!Reels[j].Completed())
				{
					// Only a reel still at the default distance is made to stop at once; a
					// predicted distance is kept.
					if (MinimumRotateDistance == Reels[j].MinimumRotateDistance)
					{
						Reels[j].MinimumRotateDistance = 0;
					}
					Reels[j].Stop();
				}
			}
		}

		/// <summary>
		/// Type 6 measures the respin or free spin tally; every other type uses this game's win.
		/// </summary>
		public override ulong getBigWinPay(int Type)
		{
			ulong pay = 0;

			if (Type == 4)
			{
				pay = GameWin;

			}
			else if (Type == 6)
			{
				pay = FreeSpinTotalWins;
			}
			else
			{
				pay = GameWin;
			}

			return pay;
		}

		/// <summary>
		/// A jackpot outranks every pay threshold. Otherwise the tier comes from pay against
		/// TotalBet: with TotalBet 100, a pay of 3500 reaches 30x but not 50x and returns 2, and
		/// 900 returns 0.
		/// </summary>
		public override int BigwinType(int Type)
		{
			float pay = 0;
			pay = (float)getBigWinPay(Type);
			SpinData sd = m_gm.CurrentSpinData;
			if (sd.jackpot == 1)
			{
				return 4;
			}
			else if (pay >= CSlot.Instance.TotalBet  *  50)
			{
				return 3;
			}
			else if (pay >= CSlot.Instance.TotalBet  *  30)
			{
				return 2;
			}
			else if (pay >= CSlot.Instance.TotalBet  *  10)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Each jackpot display starts at 90% of its server value and then climbs to the full
		/// value, so 1,000,000 starts at 900,000. progs must have at least as many entries as there
		/// are displays.
		/// </summary>
		public override void okBetCallback(JsonData obj)
		{
			base.okBetCallback(obj);

			JsonData progs = obj["progs"];
			long[] pro = new long[progs.Count];
			pro = JsonMapper.ToObject<long[]>(progs.ToJson());
			for (int i = 0; i < JackPotTextAnimation.Count; i++)
			{
				JackPotTextAnimation[i].setCurrent((ulong)(pro[i] * 0.9));
			}
			setProgressive(pro);
		}

		/// <summary>
		/// Animates each display to progs[i] over a duration of 3000. The array must be at least as
		/// long as the display list.
		/// </summary>
		public void setProgressive(long[] progs)
		{
			for (int i = 0; i < JackPotTextAnimation.Count; i++)
			{
				JackPotTextAnimation[i].ChangeTo((ulong)progs[i], 3000);
			}
		}


		/// <summary>
		/// Consumes the Line flag and shows the pays with negative line numbers. Each such pay
		/// clears the effects before it, so only the last one stays visible.
		/// </summary>
		public override void ShowScatterPayLine()
		{
			EffectCount[(int)EffectType.Line] = 0;

			for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; ++i)
			{
				PayData payData = m_gm.CurrentSpinData.pays[i];
				string strPosBinary = Convert.ToString(payData.pos, 2);
				if (payData.line < 0)
				{
					stopSymbolAni();

					MatchLineHide();
				
					playSymbolAni(strPosBinary);
				}
			}
		}

		/// <summary>
		/// Ends the line effect without showing lines; EffectActive moves on only if the sequencer
		/// is still on Line.
		/// </summary>
		public override void LineEffectEnd()
		{
			if (EffectActive == 0)
			{
				EffectCount[(int)EffectType.Line] = 0;
				InEffectShow = false;
				EffectActive++;
			}
		}
		/// <summary>
		/// Resumes only the free spin kind of missed free game.
		/// </summary>
		public override void StartMissFreeSpin(SpinData sd)
		{
			if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
			{
				StartFreeSpin();
			}
		}

		public override void StartFreeSpin()
		{
			CBottomUI.Instance.AnimationShow();
			SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);

			CSlot.Instance.FreeSpinFrame.SetActive(true);
		}

		/// <summary>
		/// Counts the first display up from 90% to the prog value of the first pay that carries
		/// one.
		/// </summary>
		public void initJackpotAni()
		{
			SpinData sd = m_gm.CurrentSpinData;
			for (int i = 0; i < sd.pays.Length; ++i)
			{
				if (sd.pays[i].prog > 0)
				{
					JackPotTextAnimation[0].setCurrent((ulong)(sd.pays[i].prog * 0.9));
					JackPotTextAnimation[0].ChangeTo(sd.pays[i].prog, 3000);
					break;
				}
			}
		}

		/// <summary>
		/// Greys the symbols of every reel except the last, over RowCount + 1 symbol slots, or
		/// restores white when clear is true. Row 2 of reel 1, plus reel 0 unless respinAcc is set,
		/// stays white so the accel symbols stand out.
		/// </summary>
		public void setDimmed(bool clear = false , bool respinAcc=false)
		{
			for (int i = 0; i < Reels.Count - 1; i++)
			{
				for (int j = 0; j < RowCount + 1; j++)
				{

					if (clear)
					{
						(Reels[i].Symbols[j].GetComponent<SpriteRenderer>()).material.color = Color.white;
					}
					else
					{
						(Reels[i].Symbols[j].GetComponent<SpriteRenderer>()).material.color = new Color(0.4f, 0.4f, 0.4f, 1f);
					}
				}
			}

			if (!clear)
			{
				if (respinAcc)
				{
					(Reels[1].Symbols[2].GetComponent<SpriteRenderer>()).material.color = Color.white;
				}
				else {
					(Reels[0].Symbols[2].GetComponent<SpriteRenderer>()).material.color = Color.white;
					(Reels[1].Symbols[2].GetComponent<SpriteRenderer>()).material.color = Color.white;
				}
			}
		}
		public void effecetStart()
		{
		}
		
	}
}
