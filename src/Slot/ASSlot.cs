/*
 * Drives a slot machine's reel stops, win display and queued post-spin effects, with progressive
 * jackpot counters. ApplyResult parses the server spin, loads each reel's final symbols and flags
 * scatter anticipation. Update then stops the reels one by one and calls CheckWin, which books the
 * pay and marks which EffectType entries to play. Update then cycles the payline highlights and
 * walks EffectActive through EffectCount until Max, when the end callback fires. Jackpot displays
 * get their values from okBetCallback and setProgressive.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;
using SytaTo.Slot;

namespace SytaTo.Slot
{
	/// <summary>
	/// Which reel strips and scatter rules apply depends on CGameManager.GameKind matching AS5Kind.
	/// </summary>
	public class ASSlot : CSlot
	{
		/// <summary>
		/// Holds the pay from the last pay entry with line -2, reset to 0 by each CheckWin.
		/// </summary>
		public ulong jackpotPay = 0;
		/// <summary>
		/// Free-game reel strips, one array per reel, rebuilt by setReelStrip.
		/// </summary>
		public List<int[]> FreeReel; //무료게임 릴 판넬

		public List<ImageFont> JackpotUI = new List<ImageFont>();
		/// <summary>
		/// One counter per JackpotUI entry at the same index, built by InitSlot; okBetCallback and
		/// setProgressive index progs by this list's count.
		/// </summary>
		public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();

		/// <summary>
		/// Filler id placed between symbols on the base strips.
		/// </summary>
		public const int AS_BLANK = 0x8000;
		/// <summary>
		/// GameKind value that picks the first strip set, ScatterCheck's row rules and jackpot tier
		/// 3.
		/// </summary>
		public const int AS5Kind = 20;

		public bool isFreeSpin = false;
		public bool skipAddSymbolSound = false;
		/// <summary>
		/// Set by ScatterCheck or ScatterCheck1 when reel 1 (activeScatter) or reel 2
		/// (activeScatter1) gets the anticipation spin.
		/// </summary>
		private bool activeScatter = false;
		private bool activeScatter1 = false;
				
		public bool istReelMinimumRotateDistance = false;
		public bool isLevelUpPopup = false;

		public int FirstReelStopCnt = 0;

		public GameObject jackpotAni;
		public bool skipAdd = false;


		public ASSlot ()
		{
		}

		public override void InitSlot ()
		{
			for (int i = 0; i < JackpotUI.Count; i++) {
			    // The counter range runs from 0 to 10000000000000 and is shown in "#,###" format.
			    JackPotTextAnimation.Add (new BEImgNumber (BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
			    JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
			}
		}
		         

		public enum EffectType
		{
			None = -1,
			Line,
			BigWin, // Big, Mega, Super
			ReSpin,
			ReSpinPopup,
			FreeSpinEnd,
			FreeSpinBigwin,
			LevelUp,
			UnLock,
			FreeSpinInit,
			MoreFree,
			Max
		};
		public override void setReelStrip ()
		{
			// Ten slots, one for each EffectType from Line (0) to MoreFree (9); Max (10) marks the
			// end of the queue.
			EffectCount = new int[10];

			ConstReel = new List<int[]>();
			FreeReel = new List<int[]>();
			isFreeSpin = false;
			if (CGameManager.Instance.GameKind == AS5Kind)
			{
				// Base strips alternate symbol ids with AS_BLANK.
				ConstReel.Add (new int[]{16 , AS_BLANK, 1 , AS_BLANK, 4 , AS_BLANK, 1 , AS_BLANK, 1 , AS_BLANK, 2 , AS_BLANK, 32 , AS_BLANK, 1 , AS_BLANK, 2 , AS_BLANK, 16 , AS_BLANK, 8 , AS_BLANK });
				ConstReel.Add (new int[]{ AS_BLANK, AS_BLANK, 8 , AS_BLANK, 16 , AS_BLANK, 8 , AS_BLANK, AS_BLANK, 2 , AS_BLANK, 32 , AS_BLANK, AS_BLANK, 2 , AS_BLANK, AS_BLANK, 4 , AS_BLANK, 1 , AS_BLANK, 4 });
				ConstReel.Add (new int[]{ AS_BLANK, AS_BLANK, 16 , AS_BLANK, 8 , AS_BLANK, 16 , AS_BLANK, AS_BLANK, 2 , AS_BLANK, 32 , AS_BLANK, AS_BLANK, 2 , AS_BLANK, AS_BLANK, 1 , AS_BLANK, 4 , AS_BLANK, 1 });
			
			}else
			{
				ConstReel.Add (new int[]{32, AS_BLANK , 16, AS_BLANK , 1, AS_BLANK , 8, AS_BLANK , 2, AS_BLANK , 32, AS_BLANK , 16, AS_BLANK , 4, AS_BLANK , 1, AS_BLANK , 2, AS_BLANK , 4, AS_BLANK });
				ConstReel.Add (new int[]{32, AS_BLANK , 16, AS_BLANK , 4, AS_BLANK , 1, AS_BLANK , 2, AS_BLANK , 4, AS_BLANK , 32, AS_BLANK , 16, AS_BLANK , 1, AS_BLANK , 8, AS_BLANK , 2, AS_BLANK });
				ConstReel.Add (new int[]{8, AS_BLANK , 16, AS_BLANK , 4, AS_BLANK , 1, AS_BLANK , 2, AS_BLANK , 4, AS_BLANK , 8, AS_BLANK , 16, AS_BLANK , 1, AS_BLANK , 32, AS_BLANK , 2, AS_BLANK });
			}
			FreeReel.Add (new int[]{512, 1024 , 1024 , 1024 , 64 , 256 , 128 , 4096 , 64 , 64 , 64 , 512 , 256 , 64 , 128 , 128 , 128 , 4096 , 256 , 128 , 128 , 1024 , 128 , 64 , 64 , 64 , 128 , 256 , 64 , 128 , 256 , 64 , 512 , 512 , 512 , 128 , 256 , 1024 , 128 , 64 , 64 , 256 , 256 , 256 , 128 , 64 , 512 , 64 });
			FreeReel.Add (new int[]{512, 128 , 256 , 128 , 64 , 128 , 4096 , 64 , 64 , 64 , 128 , 2048 , 128 , 128 , 512 , 512 , 512 , 1024 , 256 , 2048 , 64 , 1024 , 64 , 256 , 64 , 64 , 64 , 512 , 64 , 2048 , 64 , 128 , 128 , 1024 , 1024 , 1024 , 512 , 256 , 256 , 128 , 64 , 256 , 256 , 256 , 64 , 256 , 64 , 128 , 128 , 128 });
			FreeReel.Add (new int[]{256, 2048 , 128 , 256 , 1024 , 64 , 64 , 256 , 4096 , 128 , 128 , 128 , 64 , 256 , 1024 , 1024 , 1024 , 64 , 128 , 2048 , 64 , 256 , 512 , 64 , 256 , 256 , 64 , 4096 , 64 , 1024 , 2048 , 512 , 512 , 512 , 64 , 128 , 64 , 64 , 128 , 256 , 128 , 128 , 64 , 512 , 64 , 256 , 128 , 128 , 512 , 64 , 128 });
			FreeReel.Add (new int[]{512, 128 , 256 , 2048 , 128 , 64 , 128 , 4096 , 64 , 64 , 64 , 512 , 128 , 128 , 512 , 512 , 512 , 1024 , 2048 , 256 , 64 , 1024 , 256 , 64 , 64 , 64 , 128 , 64 , 64 , 128 , 128 , 1024 , 1024 , 1024 , 4096 , 512 , 256 , 64 , 256 , 128 , 64 , 256 , 256 , 256 , 128 , 64 , 256 , 64 , 128 , 128 , 128 , 2048 });
			FreeReel.Add (new int[]{256, 512 , 4096 , 64 , 128 , 512 , 128 , 128 , 64 , 64 , 64 , 128 , 64 , 256 , 1024 , 64 , 256 , 256 , 256 , 128 , 64 , 64 , 64 , 128 , 512 , 128 , 128 , 128 , 256 , 512 , 512 , 512 , 256 , 64 , 128 , 1024 , 1024 , 1024 , 64 , 128 , 256 , 64 , 1024 , 128 , 256 , 64 , 128 , 64 , 64 });

		 
		}

		public override void Update ()
		{
			// Everything pauses while a popup is open or a scene change is pending.
			if ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene)
				return;

			if(!InSpin)
			if (EffectCount [(int)EffectType.Line] == 1) 
			{
				if (m_gm == null && m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null)
					return;
					// Win display cycle: offset 0 highlights all paylines, and offsets
					// 1..pays.Length highlight one pay each. The offset advances every
					// WinShowPeriod and wraps back to 0 after the last pay.
					if (WinShowAge == 0f) {
						if (WinOffset == 0) {
							if (EffectActive == 0) {
								InWinCount = true;
								if (m_gm.CurrentSpinData.isBigwin > (int)CGameManager.BigwinType.NORMAL) {
									InEffectPopup =true;
								} else {
										InEffectPopup =false;
								}
							}
							// When the only pay comes with a free-spin start, the line display is
							// skipped and the queue moves on at once.
							if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount [(int)EffectType.FreeSpinInit] == 1) {
								LineEffectEnd ();
							} else {
								ShowAllPayLine ();
							}
						} else {
							ShowEachPayLine ();
						}
					}
					WinShowAge += Time.deltaTime;
					if (WinShowAge > WinShowPeriod) {
						WinShowAge = 0f;
						WinOffset++;
						if (WinOffset > m_gm.CurrentSpinData.pays.Length) {
							WinOffset = 0;
						}
				}
			} 

			// Effect queue: each frame either skips an EffectType whose count is 0 or starts its
			// show and waits for InEffectShow to clear. Line shows through the cycle above rather
			// than the callback.
			if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup) {
				if (EffectActive >= (int)EffectType.Max ) {
					if (EffectEndCallback != null) {
						FspinGap += Time.deltaTime;
						// Any positive frame delta passes, so the end fires one frame after the
						// queue reaches Max.
						if (FspinGap > 0f) {
							InResult = false;
							FspinGap = 0;
							OnEffectEnd ();
							EffectEndCallback.Invoke ();
						}
					}
				} else {
					effecetStart ();
					if (EffectCount [EffectActive] == 0) {
						EffectActive++;
					} else {
						if (EffectShowCallback != null) {
							InEffectShow = true;
							if (EffectActive != (int)EffectType.Line) {
								EffectShowCallback.Invoke (EffectActive);
							}
						} else {
								// With no show callback, pending effects are cleared and skipped.
								EffectCount [EffectActive] = 0;
								EffectActive++;
						}
					}
				}

				return;
			}
			if (!InSpin)
				return;

			// ActiveReel -1 means no reel is stopping yet. The first stop waits for both
			// FirstReelStopTime and the server result. Each later reel is told to stop only once
			// the one before it reports Completed.
			if (ActiveReel == -1) {
				SpinAge += Time.deltaTime;
				if (SpinAge > FirstReelStopTime && InResult) {
					ActiveReel = 0;
					Reels [ActiveReel].Stop ();
				}
			} else if (Reels [ActiveReel].Completed ()) {
				if (ReelStopCallback != null) {
					ReelStopCallback.Invoke (ActiveReel);
				}
				ActiveReel++;
				// After the last reel, CheckWin runs before SpinEndCallback, so handlers see the
				// updated balance and the effect flags.
				if (ActiveReel >= Reels.Count) {
					InSpin = false;
					CheckWin();
					
					if (SpinEndCallback != null) {
						SpinEndCallback.Invoke ();
					}
				} else {
					Reels [ActiveReel].Stop ();
				}
			}
		}

		private void calcPay (SpinData sd)
		{
			if(sd.pays != null)
			{
				for (int i = 0; i < sd.pays.Length; i++) {
				// Line -2 entries are taken out of totalPay and kept apart. With totalPay 1500 and
				// a -2 entry of 1000, CheckWin adds 500 to Balance and sets jackpotPay to 1000.
				if (sd.pays [i].line == -2) {
					sd.totalPay -= sd.pays [i].pay;
					jackpotPay = sd.pays [i].pay;
				}
			
			}
			}
			
		}

		public override void CheckWin ()
		{
			WinOffset = 0;
			WinShowAge = 0;
			ReelEffectActive(false);
			SpinData sd = m_gm.CurrentSpinData;
			// Reset before calcPay so a spin without a -2 entry leaves 0.
			jackpotPay = 0;
			calcPay (sd);
			Balance += sd.totalPay;
			GameWin += sd.totalPay;

			if (sd.isFreeSpin) {
				FreeSpinTotalWins += sd.totalPay;
				if (!sd.isReinitFreeSpin) {
					SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text  = sd.freeindx + "/" + sd.freespin;
				}
				
			}
			if(sd.totalPay > 0)
			{
				EffectCount[(int)EffectType.Line] = 1;
			}

            if (sd.initFreeSpin) {
				EffectCount[(int)EffectType.FreeSpinInit] = 1; //fs초기ㅣㅣ]
			}

            //프리스핀결과팝업/////
            if (sd.isEndFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinEnd] = 1;
            }

            if (sd.isReinitFreeSpin) {
				EffectCount[(int)EffectType.MoreFree] = 1; //fs추가
            }

			InResult = true;
			isLevelUpPopup = false;
			// Starts the effect queue at Line; InResult lets Update process it.
			EffectActive = (int)EffectType.Line;
		}

		private bool isJackpotAni() 
		{
			SpinData sd = m_gm.CurrentSpinData;
			int[] syms = sd.syms;
			bool jackpotani = false;
			for (int i = 0; i < syms.Length; i++)
			{
				if (syms [i] == (int)SlotSym.JACKPOT) {
					jackpotani = true;
					break;
				}
			}
			return jackpotani;
		}

		public override void OnSpinEnd ()
		{
			SoundPlayer.Instance.SoundStopByName ("Reel_Spin_On1");
			SoundPlayer.Instance.SoundStopByName ("Reel_Spin_On2");
			SoundPlayer.Instance.SoundStopByName ("Reel_Spin_On3");
			for (int Reeli = 0; Reeli < Reels.Count; Reeli++) {
				// Snaps each reel's shown values to its final values once the spin sounds stop.
				for (int Rowi = 0; Rowi < Reels [Reeli].FinalValues.Length; Rowi++) {
					Reels [Reeli].RealtimeValues [Rowi] = Reels [Reeli].FinalValues [Rowi];
				}
			}
		}

		private bool IsScatter(int sym)
		{
			return sym == (int)SlotSym.SCATTER;
		}

		public void allSymbolStopAin ()
		{
			for (int Reeli = 0; Reeli < Reels.Count; Reeli++) {
				for (int Rowi = 0; Rowi < RowCount; Rowi++) {
					stopSymbolAllAni (Reels [Reeli].Symbols [Rowi]);
				}
			}
		}

		public void stopSymbolAllAni (GameObject go)
		{
			// 심볼과 데이터 동기화
			List<Animator> animDataList = new List<Animator> ();
			// The true argument includes inactive children, so every Animator under the symbol
			// gets its object turned off.
			go.GetComponentsInChildren<Animator> (true, animDataList);
			for (int i = 0; i < animDataList.Count; i++) {
				Animator overAnim = animDataList [i];
				overAnim.gameObject.SetActive (false);
			}
		}

		public override void ApplyResult (JsonData data)
		{
			if (CSceneManager.Instance.ReplaceScene)
				return;

			if (CGameManager.Instance.GameKind < 1)
				return;

			SpinData spinData = new SpinData (data);

			spinData = JsonMapper.ToObject<SpinData> (data.ToJson ());

			spinData.GetLevelInfo (data);
			spinData.GetMysteryInfo (data);
			spinData.GetEventStatusInfo(data);

			CGameManager.Instance.addSpinData (spinData);
			SpinData sd = CGameManager.Instance.nextSpinData ();
			// Pays are sorted by pay, highest first, so the per-line display shows the biggest win
			// first.
			Array.Sort(sd.pays,(x, y) => 
			           {
				return y.pay.CompareTo(x.pay);
			});
			
			

			// syms is row-major: the cell at row r, reel c sits at index Reels.Count*r + c. With 5
			// reels, syms[7] is row 1 of reel 2. Each column is reversed before it is passed to
			// its reel.
			for (int Reeli = 0; Reeli < Reels.Count; Reeli++) {
				int[] finalValues = new int[RowCount];
				for (int Rowi = 0; Rowi < RowCount; Rowi++) {
					finalValues [Rowi] =  sd.syms [Reels.Count * Rowi + Reeli];
				}
				Array.Reverse (finalValues);
				Reels [Reeli].ApplyResult (finalValues);
			}

			// Scatter anticipation must be set here, before the reels start stopping in Update.
			if (CGameManager.Instance.GameKind == AS5Kind) {
				ScatterCheck ();
			} else {
				ScatterCheck1 ();
			}

			levelCheck();

			InResult = true;
			spinEndTime =  Time.realtimeSinceStartup - spinStratTime;
			AppLogEvent.Instance.SlotSpinEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, Bet + 1, (long)RealBet, Line, SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin(), 
				sd.totalPay, spinEndTime, sd.freegame, sd.freespin, sd.freeindx);

			// isFreeSpin marks free spins after the first one; the spin that starts free games is
			// excluded.
			if (!sd.initFreeSpin && sd.isFreeSpin) {
				isFreeSpin = true;
			}
			setProgressive (sd.progs);
			 
		}

		public override void ShowAllPayLine()
		{
			stopSymbolAni();
			for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++) {
				PayData data = m_gm.CurrentSpinData.pays [i];
				// pos is a bitmask of winning cells; the binary string is decoded by
				// playSymbolAni.
				string pos = Convert.ToString (data.pos, 2);
				// Only real paylines (line above -1) are shown here; negative lines go through
				// ShowScatterPayLine.
				if (data.line > -1) {
					playSymbolAni (pos);
				}
			}
		}

		public override void ShowEachPayLine()
		{
			if (EffectActive == 0) {
				InEffectShow = false;
				EffectActive++;
			}
			if (m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null && m_gm.CurrentSpinData.pays.Length == 0)
				return;
			// Update calls this only with WinOffset of at least 1, so index WinOffset-1 is the
			// current pay.
			PayData data = m_gm.CurrentSpinData.pays [WinOffset - 1];
			string pos = Convert.ToString (data.pos, 2);
			if (data.line > -1) {
				stopSymbolAni ();
				playSymbolAni (pos);
			}
		}

		public override void setEnterProtocol ()
		{
			m_paylines = CGameManager.Instance.Paylines;
			Line = m_paylines.payline;
			// Flattens the nested betchans table into BetTable in row order.
			for (int i = 0; m_paylines.betchans.Length > i; i++) {
				for (int j = 0; m_paylines.betchans [i].Length > j; j++) {
					BetTable.Add ((float)m_paylines.betchans [i] [j]);

				}
			}
			// An unlock bet index, when not -1, takes priority over the bet derived from
			// SlotInitTotalBet.
			if(CGameManager.Instance.UnlockBetIndex > -1)
			{
				BetSet(CGameManager.Instance.UnlockBetIndex);
			}
			else
			{
				BetSet(setBetchansIndex (CGameManager.Instance.SlotInitTotalBet));
			}


			// okBetCallback fills the jackpot counters from the reply.
			CSlotProtocol.SlotBet ().Call (okBetCallback, null, false);
		}

		public override void MatchLineHide ()
		{
			stopAllSymbolAni ();
		}

		public override void playSymbolAni (string index)
		{

			int value = 0, reelindex = 0, rowindex = 0;

			// Each '1' in the binary string is a cell. Its bit number counted from the right gives
			// reel = bit % Reels.Count and row = |bit / Reels.Count - (RowCount-1)|, so rows are
			// flipped. With 5 reels and 3 rows, bit 7 gives reel 2, row |1-2| = 1.
			for (int i = 0; i < index.Length; i++) {
				if (index.Substring (i, 1) == "1") {
					value = index.Length - (i + 1); // 0~14
					reelindex = value % Reels.Count; // 0~4
					rowindex = Mathf.Abs (value / Reels.Count - (RowCount - 1));
					Reels [reelindex].Symbols [rowindex].GetComponent<SpriteRenderer> ().enabled = false;
					if (ObjectUtil.Find (Reels [reelindex].Symbols [rowindex], "Win", true)) {
						ObjectUtil.Find (Reels [reelindex].Symbols [rowindex], "Win", true).SetActive (true);
					}
				}
			}
		}

		public void stopAllSymbolAni ()
		{
			// Unlike stopSymbolAni, this also hides the lineEff and Jackpot children.
			for (int i = 0; i < Reels.Count; i++) {
				for (int j = 0; j < RowCount; j++) {
					Reels [i].Symbols [j].GetComponent<SpriteRenderer> ().enabled = true;
					if (ObjectUtil.Find (Reels [i].Symbols [j], "Win", true)) {
						ObjectUtil.Find (Reels [i].Symbols [j], "Win", true).SetActive (false);
					}
					if (ObjectUtil.Find (Reels [i].Symbols [j], "Waiting", true)) {
						ObjectUtil.Find (Reels [i].Symbols [j], "Waiting", true).SetActive (false);
					}
					if (ObjectUtil.Find (Reels [i].Symbols [j], "lineEff", true)) {
						ObjectUtil.Find (Reels [i].Symbols [j], "lineEff", true).SetActive (false);
					}
					if (ObjectUtil.Find (Reels [i].Symbols [j], "Jackpot", true)) {
						ObjectUtil.Find (Reels [i].Symbols [j], "Jackpot", true).SetActive (false);
					}
					if (ObjectUtil.Find (Reels [i].Symbols [j], "JackpotWin", true)) {
						ObjectUtil.Find (Reels [i].Symbols [j], "JackpotWin", true).SetActive (false);
					}


				}
			}
		}

		public override void stopSymbolAni ()
		{
			for (int i = 0; i < Reels.Count; i++) {
				for (int j = 0; j < RowCount; j++) {
					Reels [i].Symbols [j].GetComponent<SpriteRenderer> ().enabled = true;
					if (ObjectUtil.Find (Reels [i].Symbols [j], "Win", true)) {
						ObjectUtil.Find (Reels [i].Symbols [j], "Win", true).SetActive (false);
					}
					if (ObjectUtil.Find (Reels [i].Symbols [j], "Waiting", true)) {
						ObjectUtil.Find (Reels [i].Symbols [j], "Waiting", true).SetActive (false);
					}

					if (ObjectUtil.Find (Reels [i].Symbols [j], "JackpotWin", true)) {
						ObjectUtil.Find (Reels [i].Symbols [j], "JackpotWin", true).SetActive (false);
					}
					// Values from 2000 to 3999 that are not multiples of SlotSym.JACKPOT get their
					// Jackpot child shown again after the reset.
					if ( (Reels [i].FinalValues [j]/2000) == 1 &&  Reels [i].FinalValues [j] % (int)SlotSym.JACKPOT  != 0  )
					{
						ObjectUtil.Find (Reels [i].Symbols [j], "Jackpot", true).SetActive (true);
					}

				}
			}
		}

		public void playWaitingSymbolPos2 (int pos, int value)
		{
			// Uses the same cell-to-reel/row mapping as playSymbolAni, with pos as the bit number.
			int ri = pos % SingletonMonoBehaviour<CSlot>.Instance.Reels.Count;
			int ci = Mathf.Abs (pos / SingletonMonoBehaviour<CSlot>.Instance.Reels.Count - (SingletonMonoBehaviour<CSlot>.Instance.RowCount - 1));
			Reels [ri].Symbols [ci].GetComponent<SpriteRenderer> ().enabled = false;
			ObjectUtil.Find (Reels [ri].Symbols [ci], "Waiting", true).SetActive (true);
		}



		public override void ScatterCheck ()
		{
			// 1릴에서 스캐터 체크...
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			int scatterCount = 0;
			bool firstScatter = false;
			activeScatter = false;
			activeScatter1 = false;
			int rindex =1;
			int lineindex=1;
			// Each reel is judged by the scatters already counted on earlier reels, and its own
			// scatters are counted after that. Only the middle rows (rows 0 and 4 skipped) count.
			// Reel 1 gets the longer rotation with at least one scatter before it, reel 2 with at
			// least two.
			for (int Reeli = 0; Reeli < Reels.Count; Reeli++) {
				if (scatterCount >= 1 && Reeli == 1) {
					Reels [Reeli].MinimumRotateDistance = MinimumRotateDistancePredict;
					activeScatter = true;
					if (!firstScatter) {
						// bSlotIndicateFirst marks the first reel with the longer rotation;
						// ReelSnap stops only the reels before it.
						Reels [Reeli].bSlotIndicateFirst = true;
						firstScatter = true;
					}
				} else if (scatterCount >= 2 && Reeli == 2) {
					rindex=getWildIndex(0);
					lineindex=getWildIndex(1);
						// A reel-1 scatter in row 1 or 3 triggers reel 2 only if reel 0's scatter
						// is in the same row. Any other reel-1 row, or none (-1), triggers it
						// regardless.
						if (lineindex == 1 ) {
							if(rindex == 1)
							{
							Reels [Reeli].MinimumRotateDistance = MinimumRotateDistancePredict;
							activeScatter1 = true;
							if (!firstScatter) {
								Reels [Reeli].bSlotIndicateFirst = true;
								firstScatter = true;
							}
							}
						}else if(lineindex == 3)
						{
							if(rindex == 3)
							{
							Reels [Reeli].MinimumRotateDistance = MinimumRotateDistancePredict;
							activeScatter1 = true;
							if (!firstScatter) {
								Reels [Reeli].bSlotIndicateFirst = true;
								firstScatter = true;
							}
							}
						}else 
						{
							Reels [Reeli].MinimumRotateDistance = MinimumRotateDistancePredict;
							activeScatter1 = true;
							if (!firstScatter) {
								Reels [Reeli].bSlotIndicateFirst = true;
								firstScatter = true;
							}
					    }
				}

				for (int Rowi = 0; Rowi < RowCount; Rowi++) {
					if (Rowi == 0 || Rowi == 4)
						continue;
					int value = sd.syms [Reels.Count * Rowi + Reeli];
					if (IsScatter (value)) {
						scatterCount++;
					}
				}
			}
		}

		public void ScatterCheck1 ()
		{
			// 1릴에서 스캐터 체크...
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			int scatterCount = 0;
			bool firstScatter = false;
			activeScatter = false;
			activeScatter1 = false;
			for (int Reeli = 0; Reeli < Reels.Count; Reeli++) {
				if (scatterCount >= 1 && Reeli == 1) {
					Reels [Reeli].MinimumRotateDistance = MinimumRotateDistancePredict;
					activeScatter = true;
					if (!firstScatter) {
						Reels [Reeli].bSlotIndicateFirst = true;
						firstScatter = true;
					}
				} else if (scatterCount >= 2 && Reeli == 2) {
							Reels [Reeli].MinimumRotateDistance = MinimumRotateDistancePredict;
							activeScatter1 = true;
							if (!firstScatter) {
								Reels [Reeli].bSlotIndicateFirst = true;
								firstScatter = true;
							}
				}

				for (int Rowi = 0; Rowi < RowCount; Rowi++) {
					// This variant counts only scatters in row 2.
					if (Rowi != 2)
						continue;
					int value = sd.syms [Reels.Count * Rowi + Reeli];
					if (IsScatter (value)) {
						scatterCount++;
					}
				}
			}
		}

		public int getWildIndex(int reel){
			
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			// Returns the first middle row (1 to RowCount-1, skipping 0 and 4) holding a scatter
			// on the given reel, or -1 if there is none.
			int windex = -1;
			for (int Rowi = 0; Rowi < RowCount; Rowi++) {
				if (Rowi == 0 || Rowi == 4)
					continue;
				int value = sd.syms [Reels.Count * Rowi + reel];
				if (IsScatter (value)) {
					windex = Rowi;
					break;
				}
			}

				return windex;
		}


		public override void ReelSnap ()
		{
			if(!SingletonMonoBehaviour<CSlot>.Instance.InResult || InLevelUpEffect)
				return;
			if (InResult) {
				// Moves the spin age forward and makes sure a reel is active so the stop sequence
				// in Update can proceed.
				SpinAge = 0.51f;
				if (ActiveReel < 0)
					ActiveReel = 0;
			}
			int endIndex = Reels.Count;
			for (int Reeli = 0; Reeli < Reels.Count; Reeli++) {
				if (Reels [Reeli].bSlotIndicateFirst) {
					endIndex = Reeli;
					break;
				}
			}

			// Stops each unfinished reel from the active one up to the first anticipation reel.
			// Reels still on the default rotation distance get it set to 0 so they stop at once;
			// reels set to the longer anticipation distance keep it.
			for (int i = ActiveReel; i < endIndex; i++) {
				if (!Reels [i].Completed ()) {
					if (MinimumRotateDistance == Reels [i].MinimumRotateDistance) {
						Reels [i].MinimumRotateDistance = 0f;
					}
					Reels [i].Stop ();
				}
			}
		}

		public override ulong getBigWinPay (int Type)
		{
			ulong Pay = 0;
			// Type 6 reports the free-spin total; any other type, 4 included, reports GameWin.
			if ( Type == 4) {
				Pay = GameWin;
			} else if (Type == 6) {
				Pay = FreeSpinTotalWins;
			} else {
				Pay = GameWin;
			}
			return Pay;
		}

		public override int BigwinType (int Type)
		{
			float Pay = 0;

			Pay = getBigWinPay (Type);

			SpinData sd = m_gm.CurrentSpinData;
			// A jackpot gives a fixed tier: 3 for AS5Kind, 4 otherwise. Without one, the tier
			// follows multiples of TotalBet: at 100 total bet, 3500 is at least 30x but below 50x,
			// which gives 2.
			if (sd.jackpot == 1) {
				
				if (CGameManager.Instance.GameKind == AS5Kind) {
					return 3;	
				}else
				{
					return 4;
				}

			} else {
				if (Pay >= (float)(SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 50)) {
					return 3;
				} else if (Pay >= (float)(SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 30)) {
					return 2;
				} else if (Pay >= (float)(SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 10)) {
					return 1;
				} else {
					return 0;
				}
			}
		}

		public override void okBetCallback (JsonData obj)
		{
			base.okBetCallback (obj);
			JsonData progs = obj ["progs"];
			long[] progValue = new long[progs.Count];
			progValue = JsonMapper.ToObject<long[]> (progs.ToJson ());
			for (int i = 0; i < JackPotTextAnimation.Count; i++) {
			    // Each counter starts at 90% of its value, then setProgressive animates it up to
			    // the full value over 3000.
			    JackPotTextAnimation[i].setCurrent ((ulong)(progValue [i] * 0.9));
			}
			setProgressive (progValue);
		}

		public void setProgressive (long[] progs)
		{
			for (int i = 0; i < JackPotTextAnimation.Count; i++) {
			    JackPotTextAnimation[i].ChangeTo((ulong)(progs[i]), 3000);
			}
		}

		public override void ShowScatterPayLine ()
		{
			// 스캐터...
			EffectCount[(int)EffectType.Line] = 0 ;
			// Every negative-line pay clears all highlights before drawing its own, so only the
			// last one stays lit.
			for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++) {
				PayData data = m_gm.CurrentSpinData.pays [i];
				string pos = Convert.ToString (data.pos, 2);
				if (data.line < 0) {
					stopSymbolAni ();
					MatchLineHide ();
					playSymbolAni (pos);
				}
			}
		}

		public override void LineEffectEnd ()
		{
			// Acts only while the queue is on Line; it ends the line effect and moves the queue
			// on.
			if (EffectActive == 0) {
				EffectCount[(int)EffectType.Line] = 0;
				InEffectShow = false;
				EffectActive++;
			}
		}
	 
		public override void StartMissFreeSpin (SpinData sd)
		{
			// Replays the free-spin presentation only when the game type is the free-spin kind.
			if(sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
				StartFreeSpin();
		}

		public override void StartFreeSpin ()
		{
			SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow ();
			SoundPlayer.Instance.SoundPlayByName ("FreeGame_BGM", 0, true);
			SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive (true);
		}


		public void initJackpotAni ()
		{
			SpinData sd = m_gm.CurrentSpinData;
			for (int i = 0; i < sd.pays.Length; i++) {
				// Each pay with a progressive amount animates counter 0 from 90% of that amount up
				// to the full amount.
				if (sd.pays [i].prog > 0) {
                    JackPotTextAnimation[ 0 ].setCurrent((ulong)(sd.pays[ i ].prog * 0.9));
				    JackPotTextAnimation[0].ChangeTo(sd.pays[ i ].prog, 3000);
				}
			}
		}

		public void effecetStart()
		{
		}
	} // class ASSlot
} // namespace SytaTo.Slot
