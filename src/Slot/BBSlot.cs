/*
 * Drives one slot through a per-frame state machine. Once a result has arrived, Update stops the
 * reels one after another. CheckWin then books the win and flags the effects that are due. Update
 * then cycles the pay-line highlights and walks those flags in EffectType order through the show
 * and end callbacks. ApplyResult parses the server result, sorts its pays, gives each reel its
 * column and picks reels that spin longer. Highlighting maps bits of a pay's position mask to reel
 * and row, and jackpot counters animate toward progressive values.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;
using System;

namespace SytaTo.Slot {
	public class BBSlot : CSlot {

		/// <summary>
		/// The order of these values is the order in which Update presents effects; Max sizes
		/// EffectCount, where a slot is 1 when that effect is due and 0 when done or skipped.
		/// </summary>
		public enum EffectType {
			None = -1,
			Line,
			BigWin,
			ExtraSpin,
			ReSpinPopup,
			FreeSpinEnd,
			FreeSpinBigwin,
			LevelUp,
			UnLock,
			FreeSpinInit,
			MoreFree,

			Max
		}

		/// <summary>
		/// Each JackpotUI entry gets the counter at the same index in JackPotTextAnimation, built
		/// in InitSlot; progressive values are applied by that same index.
		/// </summary>
		public List<ImageFont> JackpotUI = new List<ImageFont>();

		public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
		public List<int[]> FreeReel;
		/// <summary>
		/// The jackpot part of the latest result is taken out of totalPay by calcPay; it is reset
		/// to 0 at each CheckWin.
		/// </summary>
		public ulong jackpotPay;
		public UnityEngine.Events.UnityEvent	ExtraSpinEndCallback;

		public CReel			ExtraReel;
		/// <summary>
		/// Set per result by ScatterCheck; a true flag gives reels 1, 2 and 3 respectively a longer
		/// predicted spin.
		/// </summary>
		public bool isReelAccel1 = false;
		public bool isReelAccel2 = false;
		public bool isExtraReelAccel = false;
		public GameObject Dimmed;
		public bool		isFreeSpin = false;
		public bool skipAddSymbolSound = false;
		bool activeScatter = false;
		bool activeScatter1 = false;

		public bool istReelMinimumRotateDistance = false;
		public bool isLevelUpPopup;

		/// <summary>
		/// Compared against result cells in ScatterCheck; on the ConstReel strips it alternates
		/// with symbol values.
		/// </summary>
		public const int BB_BLANK = 1<<15;

        public int FirstReelStopCnt;

		public bool skipAdd;

		public override void InitSlot()
		{
			for( int i = 0 ; i < JackpotUI.Count ; ++i )
			{
				// Counters show values formatted "#,###", range from 0 to 10^13 and start at 0.
				JackPotTextAnimation.Add( new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0) );
				JackPotTextAnimation[i].AddUIText( JackpotUI[i] );
			}
		}


		public override void setReelStrip()
		{
			// Sized by EffectType.Max, so all ten effect flags start at 0.
			EffectCount = new int[(int)EffectType.Max];
			ConstReel = new List<int[]>();
			FreeReel = new List<int[]>();
			Dimmed. SetActive( false );
			isFreeSpin = false;

			ConstReel.Add(	new int[] {	32, 		BB_BLANK,	16,			BB_BLANK	, 1, 			BB_BLANK,	8,			BB_BLANK	, 2,			BB_BLANK,	32,			BB_BLANK	, 16,		 	BB_BLANK	, 4,			BB_BLANK	, 1,			BB_BLANK	, 2,		 	BB_BLANK	, 4,			BB_BLANK	}	);
			ConstReel.Add(	new int[] {	32, 		BB_BLANK,	16,			BB_BLANK	, 4, 			BB_BLANK,	1,			BB_BLANK	, 2,			BB_BLANK,	4,			BB_BLANK	, 32,		 	BB_BLANK	, 16,			BB_BLANK	, 1,			BB_BLANK	, 8,		 	BB_BLANK	, 2,			BB_BLANK	}	);
			ConstReel.Add(	new int[] {	8, 			BB_BLANK,	16,			BB_BLANK	, 4, 			BB_BLANK,	1,			BB_BLANK	, 2,			BB_BLANK,	4,			BB_BLANK	, 8,		 	BB_BLANK	, 16,			BB_BLANK	, 1,			BB_BLANK	, 32,		 	BB_BLANK	, 2,			BB_BLANK	}	);
			ConstReel.Add(	new int[] {	256, 		BB_BLANK,	512,		BB_BLANK	,1024, 			BB_BLANK,	2048,		BB_BLANK	, 8192,			BB_BLANK,	256,		BB_BLANK	, 256,		 	BB_BLANK	, 512,			BB_BLANK	, 1024,			BB_BLANK	, 4096,		 	BB_BLANK	, 256,			BB_BLANK	}	);

			FreeReel. Add(	new int[] {	512,	1024,	1024,	1024,	64	,256,	128	,4096,	64	,64	,64	,512,	256	,64	,128,	128	,128,	4096,	256,	128	,128,	1024,	128	,64,	64	,64	,128,	256,	64	,128	,256	,64	,512	,512,	512	,128,	256,	1024,	128,	64	,64	,256,	256,	256,	128,	64	,512,	64		}	);
			FreeReel. Add(	new int[] {	512,	128	,256	,128,	64	,128,	4096,	64	,64	,64	,128,	2048,	128,	128,	512,	512,	512,	1024,	256,	2048,	64	,1024,	64	,256,	64	,64	,64	,512,	64	,2048,	64	,128	,128	,1024,	1024,	1024,	512,	256	,256	,128,	64	,256	,256	,256	,64	,256	,64	,128	,128,	128		}	);
			FreeReel. Add(	new int[] {	256,	2048,	128	,256	,1024,	64	,64	,256,	4096,	128,	128,	128,	64	,256,	1024,	1024,	1024,	64	,128,	2048,	64	,256	,512	,64	,256	,256	,64	,4096,	64	,1024	,2048,	512	,512,	512,	64,		128,	64	,64	,128,	256,	128,	128,	64	,512,	64	,256	,128,	128,	512,	64	,128		}	);
			FreeReel. Add(	new int[] {	512,	128,	256,	2048,	128,	64,		128,	4096,	64	,64	,64	,512,	128,	128,	512,	512,	512,	1024,	2048,	256	,64	,1024,	256	,64	,64	,64	,128	,64	,64	,128	,128	,1024,	1024,	1024,	4096,	512,	256	,64,	256,	128,	64	,256,	256,	256,	128,	64	,256,	64	,128	,128,	128,	2048	}	);
			FreeReel. Add(	new int[] {	256,	512	,4096	,64	,128,	512	,128	,128	,64	,64	,64	,128	,64	,256,	1024,	64	,256	,256	,256	,128	,64	,64	,64	,128	,512	,128	,128	,128	,256	,512	,512	,512	,256	,64	,128,	1024,	1024,	1024,	64	,128,	256,	64	,1024	,128	,256	,64	,128, 	64,		64		}	);
		}

		
		public override void Update()
		{
			// Nothing advances while a top-scene popup is open or a scene replacement is pending,
			// so the display timers pause.
			if ((CTopScene.Instance != null && CTopScene. Instance. IsPopupNow()) || (CSceneManager.Instance.ReplaceScene))
				return;
			
			//Result
			if(InSpin == false && EffectCount[(int)EffectType.Line] == 1)
			{
				if(m_gm == null && m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null)
					return;
				
				// WinOffset 0 highlights every line at once, and values 1 to pays.Length highlight
				// pay WinOffset-1 alone. For example, with 2 pays the display cycles through all,
				// pay 0, pay 1, then all again.
				if(WinShowAge == 0.0f)
				{
					if(WinOffset == 0)//매치라인
					{
						if(EffectActive == 0)
						{
							// On the first pass of a sequence the win counter is marked running,
							// and a big-win result also holds back the effect phase below through
							// InEffectPopup.
							InWinCount = true;
							if(m_gm.CurrentSpinData.isBigwin > 0)
							{
								InEffectPopup		= true;
							}
							else
							{
								InEffectPopup		= false;
							}
						}

						// A single pay on a spin that starts free spins skips the line display and
						// closes the Line effect straight away.
						if(m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int)EffectType.FreeSpinInit] == 1)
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
				if(WinShowAge > WinShowPeriod)
				{	//라인당 WinShowPeriod동안 라인보기
					WinShowAge = 0.0f;
					
					WinOffset++;
					// The offset wraps to 0 after passing the last pay, so the all-lines view
					// reappears between rounds of single lines.
					if(WinOffset > m_gm.CurrentSpinData.pays.Length)
					{
						WinOffset = 0;
					}
				}
			}			
			
			//Popup & Effect
			if(InSpin == false && InResult == true && 
				InEffectShow == false && InWinCount == false && InEffectPopup == false)
			{
				// Once every effect is handled, the end callback runs when the gap timer is
				// positive, which it is after any frame with positive deltaTime. InResult is
				// cleared so this branch does not repeat.
				if(EffectActive >= (int)EffectType.Max)
				{
					if(EffectEndCallback != null)
					{
						FspinGap += Time.deltaTime;
						if(FspinGap > 0)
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

					// Effects whose flag is 0 are stepped over one per frame. A flagged effect
					// sets InEffectShow, which blocks this branch until it is cleared, and its
					// index goes to the show callback except for Line, shown above. Without a
					// callback the effect is cleared and skipped.
					if(EffectCount[EffectActive] == 0)
					{
						EffectActive++;
					}
					else//팝업시작
					{
						if(EffectShowCallback != null)
						{
							InEffectShow = true;

							if(EffectActive!=(int)EffectType.Line)
								EffectShowCallback.Invoke(EffectActive);
						}
						else//스킵
						{
							EffectCount[EffectActive] = 0;
							EffectActive++;
						}
					}
				}

				return;
			}
			
			//Spin패스
			if(InSpin == false)
			{
				return;
			}
			
			//Spin
			if(ActiveReel == -1)//처음시작
			{
				SpinAge += Time.deltaTime;
				if(SpinAge > FirstReelStopTime && InResult == true)
				{	
					ActiveReel = 0;
					Reels[ActiveReel].Stop();
				}
			}
			else if(Reels[ActiveReel].Completed() == true)//나머지 하나씩
			{
				if( ReelStopCallback != null )
					ReelStopCallback.Invoke(ActiveReel);
				
				ActiveReel++;
				if(ActiveReel >= Reels.Count)
				{
					InSpin = false;

					CheckWin();

					if(SpinEndCallback != null)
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
		/// Jackpot pays have line -2; their amount is taken out of totalPay in place and kept in
		/// jackpotPay. For example, totalPay 500 with a 300 jackpot pay leaves totalPay 200 and
		/// jackpotPay 300; with several such pays only the last is kept.
		/// </summary>
		void calcPay(SpinData sd)
		{
			if (sd.pays == null)
				return;
			for( int i = 0 ; i < sd.pays.Length ; ++i )
			{
				if(sd.pays[i].line == -2)//jackpot
				{
					sd.totalPay -= sd.pays[i].pay;
					jackpotPay = sd.pays[i].pay;
				}
			}
		}

		/// <summary>
		/// Resets the line display to the all-lines view, adds the net totalPay to Balance and
		/// GameWin, and sets the flags Update walks. calcPay runs before the balance update so the
		/// jackpot part is not added here, and EffectActive 0 restarts the effect sequence.
		/// </summary>
		public override void CheckWin()
		{
			WinOffset		= 0;
			WinShowAge		= 0.0f;
			
			ReelEffectActive(false);

			SpinData sd = m_gm.CurrentSpinData;
			jackpotPay = 0;
			calcPay(sd);
			Balance 		+= sd.totalPay;
			GameWin			+= sd.totalPay;

			float bet = CSlot.Instance.TotalBet;

			if (sd.isFreeSpin == true)
			{
				FreeSpinTotalWins += sd.totalPay;

				if (sd.isReinitFreeSpin == false)
					CBottomUI.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
			}
			
			if(sd.totalPay > 0)
			{
				EffectCount[(int)EffectType.Line] = 1;
			}
			if(sd.initFreeSpin == true)
			{
				EffectCount[(int)EffectType.FreeSpinInit] = 1;
			}
			if(sd.isEndFreeSpin == true)
			{
				EffectCount[(int)EffectType.FreeSpinEnd]		= 1;
			}
			if (sd.isReinitFreeSpin == true)
			{
				EffectCount[(int)EffectType.MoreFree] 		= 1;
			}

			InResult		= true;
			isLevelUpPopup	= false;
			EffectActive	= 0;
		}

		/// <summary>
		/// True when any result cell holds the value 1&lt;&lt;11 (2048).
		/// </summary>
		bool isJackpotAni()
		{
			SpinData sd = m_gm.CurrentSpinData;
			
			int[] syms = sd.syms;
			
			bool result = false;
			for(int i =0;i< syms.Length;i++)
			{
				if(syms[i] == 1<<11)
				{
					result = true;
					break;
				}
			}
			return result;
		}
		

		public override void OnSpinEnd ()
		{
			
			// Stops all three loop sound variants by name, whichever one is playing.
			SoundPlayer.Instance.SoundStopByName( "Reel_Spin_On1" );
			SoundPlayer.Instance.SoundStopByName( "Reel_Spin_On2" );
			SoundPlayer.Instance.SoundStopByName( "Reel_Spin_On3" );
			
			for( int i = 0 ; i < Reels.Count ; ++i )
			{
				// Copies each reel's final symbols into its realtime values so they match the
				// stopped result.
				for( int j = 0 ; j < Reels[i].FinalValues.Length ; ++j )
				{
					Reels[i].RealtimeValues[j] = Reels[i].FinalValues[j];
				}
			}
		}


		bool IsScatter(int sym)
		{
			return sym == (1<<5);
		}

		public void allSymbolStopAin()
		{
			for(int i =0;i<Reels.Count;i++)
			{
				for(int j =0;j<RowCount;j++)
				{
					stopSymbolAllAni(Reels[i].Symbols[j]);
				}
			}
		}

		public void stopSymbolAllAni(GameObject go)
		{
			List<Animator> anims = new List<Animator>();
			// The true argument includes inactive children; an Animator on go itself is also
			// collected and deactivated.
			go.GetComponentsInChildren(true, anims);
			for (int i = 0; i < anims.Count; ++i)
			{
				var child = anims[i];
				child.gameObject.SetActive(false);
			}
			
		}

		public override void ApplyResult(LitJson.JsonData data)
		{
			// Ignored during a scene replacement or when GameKind is below 1.
			if (CSceneManager.Instance.ReplaceScene || CGameManager.Instance.GameKind < 1)
				return;

			{
				SpinData sd = new SpinData(data);
				// The constructor's object is replaced by the JsonMapper result; the level,
				// mystery and event parts are then read from the raw data.
				sd = LitJson.JsonMapper.ToObject<SpinData>( data.ToJson() );
				sd.GetLevelInfo( data );
				sd.GetMysteryInfo( data );
				sd.GetEventStatusInfo( data );

				CGameManager.Instance.addSpinData( sd );
			}
			

			// The data applied below is whatever nextSpinData returns after the new result was
			// added.
			SpinData d = CGameManager.Instance.nextSpinData();

			// Pays are sorted from largest to smallest, so ShowEachPayLine steps through them in
			// that order.
			Array.Sort( d.pays , (x, y) => y.pay.CompareTo(x.pay) );

			for (int i = 0; i < Reels.Count; ++i)
			{
				// d.syms is stored row by row, so reel i takes index Reels.Count*j+i for row j,
				// and the column is reversed before the reel gets it. For example, with 4 reels
				// and 3 rows, reel 1 receives syms[9], syms[5], syms[1].
				int[] syms = new int[RowCount];
				for(int j =0;j<RowCount;j++)
				{
					syms[j] = d.syms[Reels.Count * j + i];
				}			
				
				Array.Reverse(syms);
				Reels[i].ApplyResult(syms);
			}

			

			{
				levelCheck();
				// ScatterCheck marks the longer-spinning reels before InResult is set below, and
				// Update stops no reel until InResult is true.
				ScatterCheck();
			}

			InResult = true;

			spinEndTime = Time.realtimeSinceStartup - spinStratTime;

			AppLogEvent.Instance.SlotSpinEvent(CGameManager.Instance.GameKind, 
			                             CGameManager.Instance.BetchansIndex,Bet+1,
			                             (long)RealBet, Line, CGame.Instance.IsAutoSpin(), d.totalPay, spinEndTime, d.freegame, d.freespin, d.freeindx);

			// isFreeSpin turns true only for free spins after the initial one; setReelStrip resets
			// it.
			if(d.initFreeSpin == false && d.isFreeSpin == true)
			{
				isFreeSpin = true;
			}

			setProgressive(d.progs);
		}

		//매치라인
		public override void ShowAllPayLine()
		{
			stopSymbolAni();

			Dimmed.SetActive( true );
			for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
			{
				var payData = m_gm.CurrentSpinData.pays[i];
				
				// Convert.ToString(pos, 2) gives the position mask as a binary string, highest bit
				// first, which playSymbolAni reads.
				string base2 = Convert.ToString(payData.pos, 2);
				
				if(payData.line > -1)
				{
					playSymbolAni(base2);
				}
			}
		}
		//라인별
		public override void ShowEachPayLine()
		{
			if (CGameManager.Instance.GameKind < 1)
				return;

			// The first single-line pass steps EffectActive past Line, so the effect phase in
			// Update can go on once the win counter and popup flags allow.
			if( EffectActive == 0 )
			{
				InEffectShow = false;
				EffectActive++;
			}
			
			Dimmed.SetActive( true );
			if(m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null && m_gm.CurrentSpinData.pays.Length == 0)
				return;
			
			// Update calls this only for a nonzero WinOffset, so the index is WinOffset-1.
			var payData = m_gm.CurrentSpinData.pays[WinOffset - 1];
			
			string base2 = Convert.ToString(payData.pos, 2);
			
			if(payData.line > -1)
			{
				stopSymbolAni();

				playSymbolAni(base2);
			}
		}
		
		//게임시작
		public override void setEnterProtocol()
		{			
			m_paylines = CGameManager.Instance.Paylines;
			
			Line = m_paylines.payline;

			// The jagged betchans table is flattened row by row into BetTable, so a bet index
			// counts across all rows.
			for (int i = 0; m_paylines.betchans.Length > i; i++)
			{
				for (int j = 0; m_paylines.betchans[i].Length > j; j++)
				{
					BetTable.Add(m_paylines.betchans[i][j]);
				}
			}
			
			// An unlocked bet index takes priority; otherwise the index is derived from the
			// initial total bet. The bet request then answers through okBetCallback.
			if(CGameManager.Instance.UnlockBetIndex > -1)
			{
				BetSet(CGameManager.Instance.UnlockBetIndex);
			}
			else
			{
				BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));
			}
			
			CSlotProtocol.SlotBet().Call(okBetCallback,null,false);
		}

		public override void MatchLineHide()
		{
			stopAllSymbolAni();
		}
        public override void playSymbolAni(string index)
        {
                int x = 0;
                int y = 0;
                int idx = 0;
                // Character c of the string is bit Length-(c+1), the result index idx. idx %
                // Reels.Count picks the reel, and the row is flipped to match the reversed
                // columns. For example, with 4 reels and 3 rows, bit 5 gives reel 1, row |1-2| =
                // 1, and bit 0 gives reel 0, row 2.
                for (int c = 0; c < index.Length; c++)
                {
                    if (index.Substring(c, 1) == "1")
                    { 
                        idx = index.Length - (c + 1);

                        x = idx % Reels.Count;
                        y = Mathf.Abs(idx / Reels.Count - (RowCount - 1));
                        // The plain sprite is hidden while the Win child, if found, is shown;
                        // stopSymbolAni and stopAllSymbolAni undo both.
                        Reels[x].Symbols[y].GetComponent<SpriteRenderer>().enabled = false;
                        if (ObjectUtil.Find(Reels[x].Symbols[y], "Win", true))
                        {
                            ObjectUtil.Find(Reels[x].Symbols[y], "Win", true).SetActive(true);
                        }
                    }
                }
		}

		/// <summary>
		/// Unlike stopSymbolAni, this also hides the lineEff and Jackpot children but leaves
		/// JackpotWin alone.
		/// </summary>
		public void stopAllSymbolAni()
		{
            for (int i = 0; i < Reels.Count; i++)
			{
				for(int j =0;j<RowCount;j++)
				{
					
					Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
					
					if(ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
						ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);
					
					if(ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
                    	ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);

					if(ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true))
						ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true).SetActive(false);

					if(ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true))
						ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true).SetActive(false);

					if(ObjectUtil.Find(Reels[i].Symbols[j], "Accel", true))
						ObjectUtil.Find(Reels[i].Symbols[j], "Accel", true).SetActive(false);

				}
			}
		}

		public override void stopSymbolAni()
		{
            for (int i = 0; i < Reels.Count; i++)
			{
				for(int j =0;j<RowCount;j++)
				{
					Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
					
					if(ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
						ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);
					
					if(ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
                    	ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);

					if(ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true))
						ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true).SetActive(false);

					if(ObjectUtil.Find(Reels[i].Symbols[j], "Accel", true))
						ObjectUtil.Find(Reels[i].Symbols[j], "Accel", true).SetActive(false);
				}
			}
		}

		/// <summary>
		/// Uses the same index-to-cell mapping as playSymbolAni; for example, pos 6 with 4 reels
		/// and 3 rows is reel 2, row 1.
		/// </summary>
		public void playWaitingSymbolPos2(int pos, int value)
		{
			int position = pos % CSlot.Instance.Reels.Count;
			int row = Mathf.Abs(pos / CSlot.Instance.Reels.Count - (CSlot.Instance.RowCount - 1));

			Reels[position].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
			ObjectUtil.Find(Reels[position].Symbols[row], "Waiting", true).SetActive(true);

		}
		

		//스캐터 리스핀 액션
		public override void ScatterCheck()
		{
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			isReelAccel1 = false;
			isReelAccel2 = false;
			isExtraReelAccel = false;

			// With four reels, indexes 8, 9 and 10 are row 2 of reels 0, 1 and 2. Reel 1 spins
			// longer when cell 8 holds 128. Reel 2 does so when cells 8 and 9 are non-blank and
			// either match with a value above 1, or one of them is 128 and the other is above 1.
			if(sd.syms[8] == 128)
			{
				isReelAccel1 = true;
			}
			if(sd.syms[8] != BB_BLANK && sd.syms[9] != BB_BLANK)
			{
				
				if(sd.syms[8] == sd.syms[9] && sd.syms[9] > 1)
				{
					isReelAccel2 = true;
				}
				else if(isReelAccel1 && sd.syms[9] > 1 || sd.syms[9] == 128 && sd.syms[8] > 1)
				{
					isReelAccel2 = true;
				}
				
			}

			// Reel 3 spins longer only when cells 8 to 10 are all non-blank and the game's
			// payWinCheck returns more than 3.
			if(sd.syms[8] != BB_BLANK && sd.syms[9] != BB_BLANK && sd.syms[10] != BB_BLANK && (CGame.Instance as BBGame).payWinCheck() > 3)
			{
				isExtraReelAccel = true;
			}
		
			// A flagged reel gets the predicted minimum rotate distance and bSlotIndicateFirst,
			// which ReelSnap uses to stop early stopping at that reel.
			if(isReelAccel1)
			{
				Reels[  1  ].MinimumRotateDistance = MinimumRotateDistancePredict;
				activeScatter = true;
				Reels[1].bSlotIndicateFirst = true;
			}

			if(isReelAccel2)
			{
				Reels[2].MinimumRotateDistance = MinimumRotateDistancePredict;
				activeScatter = true;
				Reels[2].bSlotIndicateFirst = true;
			}

			if(isExtraReelAccel)
			{
				Reels[3].MinimumRotateDistance = MinimumRotateDistancePredict;
				activeScatter = true;
				Reels[3].bSlotIndicateFirst = true;
			}
		}

		/// <summary>
		/// Returns the first row of the given reel, skipping rows 0 and 4, whose cell passes
		/// IsScatter (value 32); returns -1 if there is none.
		/// </summary>
		public int getWildIndex(int reel)
		{
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			int result = -1;
			
			for(int i=0; i<RowCount; i++)
			{
				if(i == 0 || i==4)
					continue;

				int it = sd.syms[ Reels.Count * i + reel ];
				if(IsScatter(it))
				{
					result = i;
					break;
				}
			}
			
			return result;
		}
		
		//감속
		public override void ReelSnap()
		{
			// A snap needs a result and no level-up effect running. SpinAge is set to 0.51, and
			// ActiveReel to 0 if no reel had been stopped yet.
			if (!CSlot.Instance.InResult || InLevelUpEffect)
				return;
			
			if(InResult)
			{
				SpinAge	= 0.51f;
				if(ActiveReel < 0)
				{
					ActiveReel = 0;
				}
				
			}
			
			// Only reels before the first one with bSlotIndicateFirst are stopped at once, so
			// predicted reels keep their longer spin. For example, if reel 2 is flagged, reels
			// ActiveReel through 1 are stopped.
			int maxIndex = Reels.Count;
			for( int i = 0 ; i < Reels.Count ; ++i )
			{
				if (Reels[i].bSlotIndicateFirst)
				{
					maxIndex = i;
					break;
				}
			}
			for( int i = ActiveReel; i < maxIndex ; ++i )
			{
				if(Reels[i].Completed() == false)
				{
					// A reel still on the default minimum distance gets 0 so it can halt at once;
					// a reel with another distance keeps it.
					if(MinimumRotateDistance == Reels[i].MinimumRotateDistance)
					{
						Reels[i].MinimumRotateDistance = 0f;
					}
					Reels[i].Stop();
				}
			}
			
		}
		
		//빅윈에 필요한 점수
		public override ulong getBigWinPay(int Type)
		{
			// Free-spin bonuses are judged on FreeSpinTotalWins, and every other type on GameWin.
			ulong pay = 0;
			if(Type == (int)Granted_Bonus.FREE_REWARD_PROGRESSIVE )
			{
				pay = GameWin;
			}
			else if(Type == (int)Granted_Bonus.FREE_FREESPIN)
			{
				pay = FreeSpinTotalWins;
			}
			else
			{
				pay = GameWin;
			}

			return pay;
		}
		
		//빅윈
		public override int BigwinType(int Type)
		{
			float pay = 0;
			pay = getBigWinPay(Type);
			SpinData sd = m_gm.CurrentSpinData;		
			
			// A jackpot result takes priority; otherwise pay is compared with multiples of
			// TotalBet. For example, with TotalBet 100 a pay of 3000 is Super (30x to below 50x)
			// and 900 is None.
			if (sd.jackpot == 1 )
			{
				return (int)SpinData.BigWinType.Jackpot;
			}

			if (pay >= CSlot.Instance.TotalBet * 50)
			{
				return (int)SpinData.BigWinType.Epic;
			}
			else if (pay >= CSlot.Instance.TotalBet * 30)
			{
				return (int)SpinData.BigWinType.Super;
			}
			else if (pay >= CSlot.Instance.TotalBet * 10)
			{
				return (int)SpinData.BigWinType.Big;
			}
			else
			{
				return (int)SpinData.BigWinType.None;
			}
			
		}
		
		public override void okBetCallback(LitJson.JsonData obj)
		{
			base.okBetCallback(obj);

			// Each counter starts at 90% of its progressive value, then climbs to the full value
			// through setProgressive; for example, 1,000,000 starts at 900,000. progs needs at
			// least one entry per counter.
			LitJson.JsonData prog = obj["progs"];
			long[] progressive = new long[prog.Count];
			progressive = LitJson.JsonMapper.ToObject<long[]>( prog.ToJson() );
			for( int i = 0 ; i < JackPotTextAnimation.Count ; ++i )
			{
				JackPotTextAnimation[i].setCurrent((ulong)(progressive[i] * 0.9));
			}
			setProgressive(progressive);
		}

		public void setProgressive( long[] progs)
		{
			for( int i = 0 ; i < JackPotTextAnimation.Count ; ++i )
			{
				// ChangeTo moves each counter from its shown value toward the new one, with a
				// duration argument of 3000.
				JackPotTextAnimation[i].ChangeTo((ulong)progs[i], 3000f);
			}
		}

		public override void ShowScatterPayLine(){

			// Clearing the Line flag ends Update's line display cycle.
			EffectCount[(int)EffectType.Line] = 0;

			for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
			{
				var payData = m_gm.CurrentSpinData.pays[i];
                
				string base2 = Convert.ToString(payData.pos, 2);

                // Only pays with a negative line are shown. The reset runs inside the loop, so
                // with several such pays only the last one's cells stay highlighted.
                if (payData.line < 0)
                {
					
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(base2);
                }
				
			}

		}

		public override void LineEffectEnd (){

			// Acts only at the start of the sequence: it clears the Line flag and moves
			// EffectActive on to the next effect.
			if (EffectActive == 0) {
				EffectCount [(int)EffectType.Line] = 0;
				InEffectShow = false;
				EffectActive++;
			}
		}

		public override void StartMissFreeSpin(SpinData sd)
		{
			// Only free-game type PLAYER_FREEGAME_FREESPIN starts the free-spin presentation here.
			if(sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
			{
				StartFreeSpin();
			}
		}
		
		public override void StartFreeSpin()
		{

			CBottomUI.Instance.AnimationShow();
			SoundPlayer.Instance.SoundPlayByName( "FreeGame_BGM", 0.0f, true );
			CSlot.Instance.FreeSpinFrame.SetActive( true );
		}

		
		public void playSymbolAccelAni(int reel)
		{
			stopSymbolAni();
			
			// After clearing earlier symbol effects, highlights row 2 of reels 0 through reel
			// inclusive.
			for(int i=0 ; i <= reel ; i++){
				
				Reels[i].Symbols[2].GetComponent<SpriteRenderer>().enabled = false;
				
				if(ObjectUtil.Find(Reels[i].Symbols[2], "Accel", true))
					ObjectUtil.Find(Reels[i].Symbols[2], "Accel", true).SetActive(true);
			}
		}

		public void initJackpotAni(){
			
			SpinData sd = m_gm.CurrentSpinData;
			for (int i = 0; i < sd.pays.Length; i++) 
			{
				// Every pay with a positive prog drives only the first counter, from 90% of prog
				// up to prog; a later such pay overrides an earlier one.
				if(sd.pays[i].prog > 0)
				{
					JackPotTextAnimation[0].setCurrent((ulong)(sd.pays[i].prog * 0.9));
					JackPotTextAnimation[0].ChangeTo(sd.pays[i].prog, 3000f);
				}
			}
			
		}


		public void effecetStart()
		{
		}
		
	}
}
