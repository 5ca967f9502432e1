/*
 * Runs a slot whose result grid is read as five columns by three rows, on top of CSlot.
 * ApplyResult takes a server spin result, Update stops the reels one by one after spinTime, and
 * CheckWin books the pay and sets counters in EffectCount. Update then walks EffectActive through
 * the EffectType slots, cycling pay-line highlights and passing other effects to
 * EffectShowCallback until EffectEndCallback fires. In free spins, cells holding added symbols are
 * placed on the reels in a shuffled, staggered order, which ReelSnap can hurry. Jackpot meters and
 * a rotating banner are refreshed from progressive values and a timer.
 */
namespace SytaTo.Slot
{
	using DG.Tweening;
	using System.Collections.Generic;
	using UnityEngine;

	public class WJSlot : CSlot
	{
		/// <summary>
		/// Indexes EffectCount and EffectActive; Update works through the entries in this order,
		/// from Line (0) up to Max (11), which is also the length of EffectCount.
		/// </summary>
		public enum EffectType
		{
			None = -1,
			Line,
			JackpotfAni,
			Pick,
			PickBigWin,
			BigWin,
			FreeSpinEnd,
			FreeSpinBigwin,
			LevelUp,
			UnLock,
			FreeSpinInit,
			MoreFree,
			Max
		};

		/// <summary>
		/// Seconds the reels spin before the first reel is told to stop; ApplyResult sets 3.0 for
		/// ordinary free spins and 0.8 outside free spins.
		/// </summary>
		public float spinTime = 0f;
		/// <summary>
		/// Pay of the line -2 entry, taken out of the spin's totalPay by calcPay and used for the
		/// popup threshold and for PickBigWin.
		/// </summary>
		public ulong jackpotPay = 0;

		/// <summary>
		/// Tweens that place each added symbol, kept so skipAddSymbolAni can finish them early;
		/// same 15-slot size as addSymbolIndexArray.
		/// </summary>
		private Sequence[] AddSymbolSequence;

		/// <summary>
		/// Cells of the current free spin holding 4096 or 8192, packed from the front; unused slots
		/// stay zeroed.
		/// </summary>
		public AddSymbolValue[] addSymbolIndexArray;

		public int[] sym;
		/// <summary>
		/// Two values drawn from sym by changeFreeSym on each ordinary free spin.
		/// </summary>
		public int[] freesym;
		public bool isFreeSpin;
		public bool skipAddSymbolSound;

		private bool activeScatter;
		private bool activeScatter1;
		public bool istReelMinimumRotateDistance;
		public bool isLevelUpPopup;
		public bool InPick;
		public float RollingAge;
		public bool isShowJackPot;

		public List<ImageFont> JackpotUI = new List<ImageFont>();
		public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();

		public List<GameObject> RollingUI = new List<GameObject>();
		/// <summary>
		/// Index of the banner setRollingUI shows next; starts at 1.
		/// </summary>
		public int RollingIndex = 1;
		public float RollingTime = 8.0f;
		public int BonusValue = -1;
		/// <summary>
		/// Per column, the symbol filling all three rows, or -1; filled by endSymbolsCheck.
		/// </summary>
		public int[] endSymbols;
		private Sequence AddWildDelay;
		public bool skipAdd;

		/// <summary>
		/// random is a sort key, so addFreeGameSymbol reveals the cells in a shuffled order.
		/// </summary>
		public struct AddSymbolValue
		{
			public int index;
			public int value;
			public int random;
		}


		public override void setReelStrip()
		{
			// Sized by EffectType.Max so each effect has a counter that CheckWin sets and Update
			// consumes.
			EffectCount = new int[(int)EffectType.Max];
			ConstReel = new List<int[]>();

			// Fifteen slots, one per cell of the result grid, so every cell could hold an added
			// symbol.
			addSymbolIndexArray = new AddSymbolValue[15];
			AddSymbolSequence = new Sequence[15];
			isFreeSpin = false;
			freesym = new int[2];

            // Powers of two from 1 to 1024; changeFreeSym picks from this list.
            sym = new int[] { 1, 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024 };

            // All five strips are identical.
            ConstReel.Add(new int[] {16, 01, 16, 01, 02, 04, 01, 02, 32, 01, 04, 08, 32, 04, 01, 02, 16, 01, 01, 08, 02, 04, 01, 02});
            ConstReel.Add(new int[] {16, 01, 16, 01, 02, 04, 01, 02, 32, 01, 04, 08, 32, 04, 01, 02, 16, 01, 01, 08, 02, 04, 01, 02});
            ConstReel.Add(new int[] {16, 01, 16, 01, 02, 04, 01, 02, 32, 01, 04, 08, 32, 04, 01, 02, 16, 01, 01, 08, 02, 04, 01, 02});
            ConstReel.Add(new int[] {16, 01, 16, 01, 02, 04, 01, 02, 32, 01, 04, 08, 32, 04, 01, 02, 16, 01, 01, 08, 02, 04, 01, 02});
            ConstReel.Add(new int[] {16, 01, 16, 01, 02, 04, 01, 02, 32, 01, 04, 08, 32, 04, 01, 02, 16, 01, 01, 08, 02, 04, 01, 02});

		    // One entry per column for endSymbolsCheck.
		    endSymbols = new int[5];
		}

        public override void InitSlot()
        {
            // One number animator per jackpot label, so JackPotTextAnimation and JackpotUI share
            // indexes.
            for (int i = 0; i < JackpotUI.Count; i++)
            {
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0L, 10000000000000L, 0L));
                JackPotTextAnimation[i].AddUIText(JackpotUI [i]);
            }
        }
		public override void Update()
		{
			// The banner timer runs before the early returns below, so the banner keeps rotating
			// during popups and scene changes.
			RollingAge += Time.deltaTime;

			if(RollingAge > RollingTime)
			{
				setRollingUI();
			}
			
			// Parsed as (popup shown) or (scene being replaced); either pauses the rest of the
			// slot logic for this frame.
			if(CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() || CSceneManager.Instance.ReplaceScene)
			{
				return;
			}
			
			if(CGameManager.Instance.GameKind < 1)
			{
				return;
			}
			if(!InSpin)
			{
				// Pay-line display phase: WinOffset 0 lights every pay at once, and k lights
				// pays[k-1] alone.
				if(EffectCount[(int)EffectType.Line] == 1)
				{
					if(m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
					{
						return;
					}

					if(WinShowAge == 0.0f)
					{
						if(WinOffset == 0 )
						{
							// The win count and the popup decision are made only while the effect
							// sequence is still at Line.
							if(EffectActive == 0)
							{
								InWinCount = true;

								// Adds back the jackpot amount calcPay removed from totalPay.
								// Example: bet 100, totalPay 900 and jackpotPay 200 give 1100, at
								// least 1000, so the popup flag is set.
								if((m_gm.CurrentSpinData.totalPay+ jackpotPay) >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 10))
								{
									InEffectPopup = true;
								}
								else
								{
									InEffectPopup = false;
								}
							}
                            // A single pay on the spin that starts free spins ends the line effect
                            // at once instead of highlighting it.
                            if(m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int)EffectType.FreeSpinInit] ==1)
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
					// After each WinShowPeriod the offset steps to the next pay; with two pays it
					// runs 0, 1, 2, 0, so the all-pays view recurs between single pays.
					if(WinShowAge > WinShowPeriod)
					{
						WinShowAge = 0f;
						WinOffset++;
						if(WinOffset > m_gm.CurrentSpinData.pays.Length)
						{
							WinOffset = 0;
						}
					}
				}
			}

			// Effect sequence: runs once the reels have stopped and a result is in, and only while
			// no effect, win count, pick or popup is in progress.
			if(!InSpin && InResult  && !InEffectShow && !InWinCount && !InPick && !InEffectPopup)
			{
				if(EffectActive >= (int)EffectType.Max)
				{
					if (null != EffectEndCallback)
					{
						FspinGap += Time.deltaTime;
						// FspinGap is reset after firing; the end callback runs on the first frame
						// in which it exceeds zero.
						if(FspinGap > 0.0f)
						{
							// Clearing InResult keeps this block from running again until the next
							// CheckWin.
							InResult = false;
							FspinGap = 0f;
							OnEffectEnd();
							EffectEndCallback.Invoke();
						}
					}
				}
				else
				{
					// Resets added symbols on every reel on each pass through this step.
					effecetStart();
					// Effects with a zero count are skipped, one per frame.
					if(EffectCount[EffectActive] == 0)
					{
						EffectActive++;
					}
					else
					{
						if(null != EffectShowCallback)
						{
							InEffectShow = true;
							// The Line effect is shown by the pay-line display above, so no
							// callback is made for index 0; InEffectShow stays set until
							// ShowEachPayLine or LineEffectEnd clears it and advances.
							if(EffectActive != 0)
							{
								EffectShowCallback.Invoke(EffectActive);
							}
						}
						else
						{
							// With no show callback, the effect is discarded and the sequence
							// moves on.
							EffectCount[EffectActive] = 0;
							EffectActive++;
						}
					}
				}
				return;
			}
            
			if(!InSpin)
			{
				return;
			}

			// -1 means all reels still spin; once spinTime has passed and a result has arrived,
			// reel 0 is stopped first.
			if(ActiveReel == -1)
			{
				SpinAge += Time.deltaTime;

				if(SpinAge > spinTime && InResult)
				{
						ActiveReel = 0;
						Reels[ActiveReel].Stop();
				}
			}
			else
			{
				// Reels stop in order: each completed reel reports through ReelStopCallback and
				// stops the next, and after the last one the win is checked.
				if(Reels[ActiveReel].Completed())
				{
					if(null != ReelStopCallback)
					{
						ReelStopCallback.Invoke(ActiveReel);
					}

					ActiveReel++;

					if(ActiveReel >= Reels.Count)
					{
						InSpin = false;

						CheckWin();
						if(null != SpinEndCallback)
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
		}
        /// <summary>
        /// Shows only the banner at RollingIndex, then advances the index with wraparound and
        /// restarts the timer; with three banners they show 1, 2, 0, 1. Returns early while
        /// isShowJackPot is set, and the timer is then not reset, so Update calls this again every
        /// frame.
        /// </summary>
        public void setRollingUI()
        {
            if(isShowJackPot)
            {
                return;
            }
		    for(int i=0; i<RollingUI.Count; i++)
            {
                if(RollingIndex == i)
                {
                    RollingUI[i].SetActive(true);
                }
                else
                {
                    RollingUI[i].SetActive(false);
                }
            }
            RollingIndex++;
            if(RollingIndex > RollingUI.Count-1)
            {
                RollingIndex = 0;
            }
         	RollingAge = 0f;
        }
           /// <summary>
           /// Shows banner 0 when BonusValue is 0, otherwise banner 1, then sets RollingIndex to
           /// the one after it and restarts the timer.
           /// </summary>
           public void setRollingUIJackPot()
        {
            if(BonusValue == 0)
            {
            RollingIndex = 0;
            for(int i=0; i<RollingUI.Count; i++)
            {
                if(RollingIndex == i)
                {
                    RollingUI[i].SetActive(true);
                }
                else
                {
                    RollingUI[i].SetActive(false);
                }
            }
            }else
            {
                   RollingIndex = 1;
            for(int i=0; i<RollingUI.Count; i++)
            {
                if(RollingIndex == i)
                {
                    RollingUI[i].SetActive(true);
                }
                else
                {
                    RollingUI[i].SetActive(false);
                }
            }
            }
            
            RollingIndex++;
            if(RollingIndex > RollingUI.Count-1)
            {
                RollingIndex = 0;
            }
         	RollingAge = 0f;
        }
        
		/// <summary>
		/// Moves each line -2 pay out of totalPay into jackpotPay, changing the spin data in place;
		/// if several exist, jackpotPay keeps the last while totalPay loses them all.
		/// </summary>
		private void calcPay(SpinData sd)
		{
			if(sd.pays == null)
			{
				return;
			}

			for(int i=0; i< sd.pays.Length; i++)
			{
				if(sd.pays[i].line == -2)
				{
				 sd.totalPay -= sd.pays[i].pay;
				 jackpotPay = sd.pays[i].pay;
				}
			}
		}
        /// <summary>
        /// Called by Update after the last reel stops; books the win and arms the effect counters
        /// that Update then walks through from Line.
        /// </summary>
        public override void CheckWin()
		{
            WinOffset = 0;
            WinShowAge = 0.0f;
            ReelEffectActive(false);
			SpinData sd = m_gm.CurrentSpinData;
			jackpotPay = 0;

			// Runs before the balance is credited, so Balance and GameWin get totalPay without the
			// jackpot amount.
			calcPay(sd);

			Balance += (ulong)sd.totalPay;
			GameWin += (ulong)sd.totalPay;
			isShowJackPot = false;

            			if( sd.isFreeSpin)
			{
				FreeSpinTotalWins += sd.totalPay;
{
				if( ! sd.isReinitFreeSpin )
				{
					// Shows progress such as 3/10 built from freeindx and freespin; skipped when
					// free spins are added again.
					SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
				}
			}
			}
            if((float)sd.totalPay > 0.0f)
            {
			    EffectCount[(int)EffectType.Line] = 1;
            }

            if(sd.initFreeSpin)
            {
			    EffectCount[(int)EffectType.FreeSpinInit] = 1;

            }
			if(sd.isEndFreeSpin)
			{
				EffectCount[(int)EffectType.FreeSpinEnd] = 1;
            }
            if (sd.extras.Length > 0 )
            {
                // Reads as: extras[0] is at least 0, and the spin is either outside free spins or
                // the one that starts them. The pay-line effect is then replaced by JackpotfAni,
                // plus Pick when extras[0] is below 4.
                if ((int)sd.extras[0] > -1 && !sd.isFreeSpin || (int)sd.extras[0] > -1 && sd.initFreeSpin)
                {
                    EffectCount[(int)EffectType.Line] = 0;
                    EffectCount[(int)EffectType.JackpotfAni] = 1;
                    if (sd.extras [0] < 4)
                    {
                        EffectCount [(int)EffectType.Pick] = 1;
                    }
                }
            }
            if(sd.isReinitFreeSpin)
            {
				EffectCount[(int)EffectType.MoreFree] = 1;
            }
			
			isLevelUpPopup = false;
			
			// Setting InResult with EffectActive at Line starts the effect sequence in Update.
			InResult = true;
			EffectActive = (int)EffectType.Line;
		}
		
		/// <summary>
		/// Copying FinalValues into RealtimeValues lets later reads of RealtimeValues, as in
		/// playJackpotSymbolAni, see the stopped symbols.
		/// </summary>
		public override void OnSpinEnd()
		{
			SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On1", 0.1f);
			SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On2", 0.1f);
			SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On3", 0.1f);

            for(int i=0; i<Reels.Count; i++)
            {
                for(int j=0; j<Reels[i].FinalValues.Length; j++)
                {
                    Reels[i].RealtimeValues[j] = Reels[i].FinalValues[j];
                }
            }
        }

		/// <summary>
		/// Only 1024 counts as a scatter for ScatterCheck.
		/// </summary>
		bool IsScatter(int sym)
		{
			return sym == 1024 ? true : false;
		}
        /// <summary>
        /// Hides the sprite and shows the Win child for every cell whose value is from 2000 to 3999
        /// (integer division by 2000 equals 1).
        /// </summary>
        public void playJackpotSymbolAni()
        {
            SoundPlayer.Instance.SoundPlayByName("JackpotTask", 0.0f, false);
            for(int i = 0; i< Reels.Count; i++)
            {
                for(int j = 0; j< RowCount; j++)
                {
                    if(Reels[i].RealtimeValues[j]/2000 == 1 )
                    {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = false;
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(true);

                    }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each flat index of syms to a reel and row with five columns and three rows; the
        /// first five entries go to row 2. Example: index 7 gives reel 2, row 1.
        /// </summary>
        public void changeJackpotSym()
        {
            int[] syms = m_gm.CurrentSpinData.syms;
            int rel = 0;
            int row = 0;
            for(int i = 0; i< syms.Length; i++)
            {
                if(syms[i]/2000 == 1)
                {
                    rel = i%5;
                    row = 2 - i/5;
                    if(ObjectUtil.Find(Reels[rel].Symbols[row], "Jackpot", true))
                    {
                        ObjectUtil.Find(Reels[rel].Symbols[row], "Jackpot", true).SetActive(true);
                    }
                }
            }
        }
        public void allSymbolStopAin()
        {
            for(int i = 0; i< Reels.Count; i++)
            {
                for(int j = 0; j< RowCount; j++)
                {
                    stopSymbolAllAni(Reels[i].Symbols[j]);
                }
            }
		}
        /// <summary>
        /// Deactivates the GameObject of every Animator under go, including already inactive ones.
        /// </summary>
        public void stopSymbolAllAni(GameObject go)
		{
			var result = new List<Animator>();
			go.GetComponentsInChildren<Animator>(true, result);
			for (int i = 0; i < result.Count; i++)
			{
			    Animator anm = result[i];
				anm.gameObject.SetActive(false);
			}
		}
        /// <summary>
        /// Returns the current symbol object to the pool before the reel replaces it with value.
        /// </summary>
        public void ChangeOrgSym(int reel, int row, int value)
        {
            CObjectPool.Unspawn(Reels[reel].Symbols[row]);
            Reels[reel].ChangeSymbol(row, value, false);
        }
        /// <summary>
        /// The integer Random.Range excludes its upper bound, so the draw uses indexes 0 to 9 and
        /// never picks 1024.
        /// </summary>
        public void changeFreeSym()
        {
            System.Array.Clear(freesym, 0, freesym.Length);
            for(int i=0; i<2; i++)
            {
                freesym[i] = sym[UnityEngine.Random.Range(0,sym.Length-1)];
            }
        }
        /// <summary>
        /// Ignored when GameKind is below 1. Records the result, refreshes the jackpot meters, and
        /// for ordinary free spins lists the cells to add and schedules their placement after 2
        /// seconds; the spin that starts free spins keeps the previous spinTime.
        /// </summary>
        public override void ApplyResult(LitJson.JsonData data)
		{
			if(CGameManager.Instance.GameKind < 1)
			{
				return;
			}
			base.ApplyResult(data);

			SpinData sd = m_gm.CurrentSpinData;

			if(!sd.initFreeSpin && sd.isFreeSpin)
			{
	            isFreeSpin = true;
                changeFreeSym();
			}
            // Cleared entries have value 0, which addFreeGameSymbol skips.
            System.Array.Clear(addSymbolIndexArray,0,addSymbolIndexArray.Length);

			InPick = false;
			setProgressive(sd.progs);

			if(sd.isFreeSpin)
			{
				if(!sd.initFreeSpin)
				{
					spinTime = 3.0f;
                	AddSymbolValue addValue;

	                int index = 0;

	                for(int j=0; j<sd.syms.Length; j++)
	                {
					    if(sd.syms[j] == 4096 || sd.syms[j] == 8192)
					    {
						    addValue.index = j;
						    addValue.value = sd.syms[j];
						    // Sort key from -1000 to -2, always below the 0 of unused slots, so
						    // sorting puts these entries first in random order.
						    addValue.random = Random.Range(-1000, -1);
						    addSymbolIndexArray[index] = addValue;
						    index++;
					    }
	                }
                    // Placement waits 2 seconds unless ReelSnap kills this delay through
                    // skipAddSymbolAni first.
                    AddWildDelay = DOTween.Sequence().AppendInterval(2f).OnComplete(addFreeGameSymbol);
					skipAddSymbolSound = false;
				}
			}
			else
			{
				spinTime = 0.8f;
			}
		}


		/// <summary>
		/// Runs from the 2-second delay. Sorts the pending cells by their random key and schedules
		/// each one 0.15 s after the previous, so the first appears at once, the second at 0.15 s
		/// and the third at 0.30 s.
		/// </summary>
		public void addFreeGameSymbol()
		{
            if(CGameManager.Instance.CurrentSpinData.bet == "0")
            {
                return;
            }
            AddWildDelay.Kill();
            AddWildDelay = null;
		    for(int i = 0; i < Reels.Count; i++)
			{
				(Reels[i] as WJReel).initAddSymbols();
			}
			System.Array.Clear(AddSymbolSequence,0,AddSymbolSequence.Length);

			System.Array.Sort(addSymbolIndexArray, (x,y) => x.random.CompareTo(y.random));

			AddSymbolValue tempAddValue;
			float delay = 0f;
			for(int i = 0; i < addSymbolIndexArray.Length; i++)
			{
				tempAddValue = addSymbolIndexArray[i];

				if(tempAddValue.value > 0)
				{
					// Grid index to reel and row, with row order reversed against the grid: with
					// five reels and three rows, index 12 gives reel 2, row 0.
					int reel = tempAddValue.index % Reels.Count;
					int row = Mathf.Abs((tempAddValue.index / Reels.Count)-(RowCount-1));
					int val = tempAddValue.value;

					delay = i* 0.15f;
 


                    					Sequence Delay = DOTween.Sequence().AppendInterval(delay).OnComplete(() => {
						setAddFreeGameSymbol(reel, row, val);
					});

                    Delay.Play();
                    // Stored by sorted position so skipAddSymbolAni can complete pending ones.
                    AddSymbolSequence[i] = Delay;
				}

			}

            	(SingletonMonoBehaviour<CGame>.Instance as WJGame).freegamewild.SetActive(true);
        }

        /// <summary>
        /// Acts once per spin, guarded by skipAddSymbolSound, which ApplyResult resets. Killing the
        /// pending 2-second delay without callbacks means addFreeGameSymbol does not run;
        /// completing the staggered tweens runs their callbacks at once, and those then place
        /// symbols silently.
        /// </summary>
        public void skipAddSymbolAni()
        {
            if(!skipAddSymbolSound) 
            {
				skipAddSymbolSound = true;
                if( AddWildDelay != null &&  AddWildDelay.IsActive())
                {
					AddWildDelay.Kill(false);
				}
				for(int i = 0; i < AddSymbolSequence.Length; i++)
				{
					if(AddSymbolSequence[i] != null && AddSymbolSequence[i].IsActive() && !AddSymbolSequence[i].IsComplete())
					{
						AddSymbolSequence[i].Complete();
					}
				}
			}
        }
		public void setAddFreeGameSymbol(int reel, int row, int value)
		{
			if(CGameManager.Instance.CurrentSpinData.bet == "0")
            {
                return;
            }
			// Sound names are numbered from 1, so reel 0 plays AddWild1.
			int index = reel + 1;

			if(!skipAddSymbolSound)
			{
				SoundPlayer.Instance.SoundPlayByName("AddWild"+index.ToString(), 0.0f, false);
			}
			(Reels[reel] as WJReel).addFreeGameSymbols(row, value, skipAdd);
		}
		/// <summary>
		/// Clears added symbols on all reels; Update calls it on every pass through the effect
		/// sequence.
		/// </summary>
		public void effecetStart()
		{
			for(int i=0; i<Reels.Count; i++)
			{
			    (Reels[i] as WJReel).initAddSymbols();
			}
        }

		/// <summary>
		/// pos is a bitmask of grid cells; its binary string is passed to playSymbolAni. Pays with
		/// a negative line are left to ShowScatterPayLine.
		/// </summary>
		public override void ShowAllPayLine()
		{
			stopSymbolAni();
			for(int i=0; i<m_gm.CurrentSpinData.pays.Length; i++)
			{
				PayData pd = m_gm.CurrentSpinData.pays[i];
				string iSym = System.Convert.ToString(pd.pos,2);
				if(pd.line > -1)
				{
					playSymbolAni(iSym);
				}
			}
		}
        /// <summary>
        /// Called with WinOffset of 1 or more, so pays[WinOffset-1] is the pay to show; the first
        /// call also ends the Line effect step.
        /// </summary>
        public override void ShowEachPayLine()
		{
			if(EffectActive == 0)
			{
				InEffectShow = false;
				EffectActive++;
			}
			PayData pd = m_gm.CurrentSpinData.pays[WinOffset-1];
			string iSym = System.Convert.ToString(pd.pos,2);
			if(pd.line > -1)
			{
				stopSymbolAni();
				playSymbolAni(iSym);
			}
		}

        public override void MatchLineHide()
        {
		    for(int i = 0; i < Reels.Count; i++)
			{
				(Reels[i] as WJReel).initAddSymbols();
			}
			stopAllSymbolAni();

        }
		/// <summary>
		/// Reads the binary string from the right: character i stands for bit Length-(i+1), so 101
		/// lights bits 2 and 0. Bit k maps to reel k % Reels.Count and row |k / Reels.Count -
		/// (RowCount-1)|; with five reels and three rows, bit 7 is reel 2, row 1.
		/// </summary>
		public override void playSymbolAni(string index)
		{

			int iSymIndex = 0;


			int rel = 0;
			int row = 0;

            (SingletonMonoBehaviour<CGame>.Instance as WJGame).freegamewild.SetActive(true);

			for(int i=0; i<index.Length; i++)
			{
				if(index.Substring(i,1) == "1" )
				{	
					iSymIndex = index.Length-(i+1);

					rel = iSymIndex % Reels.Count;
					row = Mathf.Abs((iSymIndex / Reels.Count)-(RowCount-1));

					Reels[rel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;

                    // Cells with values from 2000 to 3999, other than 2048, switch from the
                    // Jackpot overlay to JackpotWin; all others show Win.
                    if(Reels[rel].FinalValues[row] / 2000 == 1 && Reels[rel].FinalValues[row] %2048 !=0 )
                    {
                    if(ObjectUtil.Find(Reels[rel].Symbols[row], "JackpotWin", true))
                    {
						ObjectUtil.Find(Reels[rel].Symbols[row], "Jackpot", true).SetActive(false);
                        ObjectUtil.Find(Reels[rel].Symbols[row], "JackpotWin", true).SetActive(true);
                    }
                    }
                    else
                    {
					if(ObjectUtil.Find(Reels[rel].Symbols[row], "Win", true))
					{
						ObjectUtil.Find(Reels[rel].Symbols[row], "Win", true).SetActive(true);
					}
                    }

					if(ObjectUtil.Find(Reels[rel].Symbols[row], "lineEff", true))
					{
						ObjectUtil.Find(Reels[rel].Symbols[row], "lineEff", true).SetActive(true);
					}
				}

			}
            
            	
		}
        /// <summary>
        /// Restores every cell to its plain sprite and hides all five overlay children.
        /// </summary>
        public void stopAllSymbolAni()
		{
			for(int i=0; i<Reels.Count; i++)
			{
				for(int j = 0; j<RowCount; j++)
				{
					Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;

					if(ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);
					}

					if(ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);
					}

			    	if(ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true))
				    {
					    ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true).SetActive(false);
				    }

                    if(ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true).SetActive(false);
                    }
                    if(ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true).SetActive(false);
                    }

				}
			}
		}
	    /// <summary>
	    /// Like stopAllSymbolAni, but re-shows the Jackpot overlay on cells with values from 2000
	    /// to 3999 other than 2048, so they stay marked between highlights.
	    /// </summary>
	    public override void stopSymbolAni()
		{
			for(int i=0; i<Reels.Count; i++)
			{
				for(int j = 0; j<RowCount; j++)
				{
					Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;

					if(ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);
					}

					if(ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
					{
						ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);
					}

			    	if(ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true))
				    {
					    ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true).SetActive(false);
				    }

                    if(ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true).SetActive(false);
                    }

                    if(Reels[i].FinalValues[j] / 2000 == 1 && Reels[i].FinalValues[j] %2048 !=0)
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true).SetActive(true);
                    }
                    
				}
			}
		}

        /// <summary>
        /// Same bit-to-cell mapping as playSymbolAni, but hands each lit cell to the reel's
        /// addWinBoxSymbols.
        /// </summary>
        public void showWinBox(string index)
		{
			int iSymIndex = 0;


			int rel = 0;
			int row = 0;

            (SingletonMonoBehaviour<CGame>.Instance as WJGame).freegamewild.SetActive(true);

			for(int i=0; i<index.Length; i++)
			{
				if(index.Substring(i,1) == "1" )
				{	
					iSymIndex = index.Length-(i+1);

					rel = iSymIndex % Reels.Count;
					row = Mathf.Abs((iSymIndex / Reels.Count)-(RowCount-1));
					(Reels[rel] as WJReel).addWinBoxSymbols(row, 1000*10);
				}

			}
            
            	
		}
		/// <summary>
		/// The count is updated after each reel's checks, so reel i only sees scatters on earlier
		/// reels: one or more on reels 0 and 1 slows reel 2, and two or more on reels 0 to 2 slows
		/// reel 3. The first slowed reel gets bSlotIndicateFirst.
		/// </summary>
		public override void ScatterCheck()
		{
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			
			int SCACount = 0;

			bool first = false;


			activeScatter = false;
			activeScatter1 = false;
			endSymbolsCheck();
			for(int i = 0 ; i < Reels.Count ; i++)
			{
				if((SCACount >= 1 && i ==2))
				{
					Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
					activeScatter = true;
					if( ! first )
					{
						Reels[i].bSlotIndicateFirst = true;
						first = true;
					}
				}
				else if((SCACount >= 2 && i ==3))
				{
					Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
					activeScatter1 = true;
					if( ! first )
					{
						Reels[i].bSlotIndicateFirst = true;
						first = true;
					}
				}
				for(int j = 0 ; j < RowCount ; j++)
				{
					// syms is stored row by row, so row j of reel i is at Reels.Count * j + i.
					int temp = sd.syms[Reels.Count * j + i];

					if( IsScatter(temp) )
					{
						SCACount++;
					}
				}
			}
			
			(SingletonMonoBehaviour<CSlot>.Instance as WJSlot).istReelMinimumRotateDistance = true;
		}
		
		/// <summary>
		/// Needs at least 15 syms: for each of the five columns, records the symbol when rows 0, 1
		/// and 2 agree, else -1.
		/// </summary>
		private void endSymbolsCheck()
		{
			for(int i = 0; i < endSymbols.Length; i++)
			{
				endSymbols[i] = -1;
			}
			
			SpinData sd = m_gm.CurrentSpinData;
            
            if(sd.syms[0] == sd.syms[5] && sd.syms[5] == sd.syms[10])
            {
                endSymbols[0] = sd.syms[0];
            }
            if(sd.syms[1] == sd.syms[6] && sd.syms[6] == sd.syms[11])
            {
                endSymbols[1] = sd.syms[1];
            }
            if(sd.syms[2] == sd.syms[7] && sd.syms[7] == sd.syms[12])
            {
                endSymbols[2] = sd.syms[2];
            }
            if(sd.syms[3] == sd.syms[8] && sd.syms[8] == sd.syms[13])
            {
                endSymbols[3] = sd.syms[3];
            }
            if(sd.syms[4] == sd.syms[9] && sd.syms[9] == sd.syms[14])
            {
                endSymbols[4] = sd.syms[4];
            }

		}
		/// <summary>
		/// Applied once per result, as the flag set by ScatterCheck is cleared here. Distances add
		/// up across reels: with predictive distance P and normal distance D, both flags give reel
		/// 2 P, reel 3 2P and reel 4 2P+D. If reel 2 has already stopped, only reel 3's flag is
		/// used.
		/// </summary>
		public void setReelMinimumRotateDistance()
		{
			if(!SingletonMonoBehaviour<CSlot>.Instance.InResult || !istReelMinimumRotateDistance)
			{
				return;
			}
			istReelMinimumRotateDistance = false;
			
			if(!Reels[2].Completed())
			{
				if(activeScatter && activeScatter1)
				{
                    Reels[2].MinimumRotateDistance = MinimumRotateDistancePredict;
					Reels[3].MinimumRotateDistance = Reels[2].MinimumRotateDistance + MinimumRotateDistancePredict;
					Reels[4].MinimumRotateDistance = Reels[3].MinimumRotateDistance + MinimumRotateDistance;
				}
				else if(activeScatter)
				{
                    Reels[2].MinimumRotateDistance = MinimumRotateDistancePredict;
					Reels[3].MinimumRotateDistance = Reels[2].MinimumRotateDistance + MinimumRotateDistance;
					Reels[4].MinimumRotateDistance = Reels[3].MinimumRotateDistance + MinimumRotateDistance;
				}
			}
			else if(Reels[2].Completed() && !Reels[3].Completed() && activeScatter1)
			{
				Reels[3].MinimumRotateDistance = MinimumRotateDistancePredict;
				Reels[4].MinimumRotateDistance = Reels[3].MinimumRotateDistance + MinimumRotateDistance;
			}
		}

		/// <summary>
		/// Besides the base snap, recomputes stop distances and finishes any pending symbol
		/// placement; skipAdd is passed on to addFreeGameSymbols.
		/// </summary>
		public override void ReelSnap()
		{
			base.ReelSnap();
			
			setReelMinimumRotateDistance();
            skipAdd = true;
            skipAddSymbolAni();
		}
		
		/// <summary>
		/// PickBigWin uses the jackpot amount, FreeSpinBigwin the free-spin total, and every other
		/// type GameWin.
		/// </summary>
		public override ulong getBigWinPay (int Type)
		{
			ulong pay = 0;
			if(Type == (int)EffectType.PickBigWin)
			{
				pay = jackpotPay;
			}
			else if(Type == (int)EffectType.FreeSpinBigwin)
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
		/// Example with TotalBet 100: 5000 or more is Mega, 3000 Super, 1000 Nice. For PickBigWin
		/// with extras[0] at 0 or above, only the four named features give Jackpot and anything
		/// else gives None, without the thresholds.
		/// </summary>
		public override int BigwinType(int Type)
		{
			ulong pay = 0;
			pay = getBigWinPay(Type);
			
			SpinData sd = m_gm.CurrentSpinData;
			
			if(sd.extras.Length > 0 && (int)sd.extras[0] > -1 && Type == (int)WJSlot.EffectType.PickBigWin )
			{
				if(sd.extras[0] == (int)CSlot.MiniGameFeature.Grand || sd.extras[0] == (int)CSlot.MiniGameFeature.Mega || sd.extras[0] == (int)CSlot.MiniGameFeature.Super || sd.extras[0] == (int)CSlot.MiniGameFeature.Minor )
				{
					return (int)CSlot.BigWinType.Jackpot;
				}
			}
			else
			{
                if(pay >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet*50)
                {
                    return (int)CSlot.BigWinType.Mega;
                }
                else if(pay >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet*30)
                {
                    return (int)CSlot.BigWinType.Super;
                }
                else if(pay >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet*10)
                {
                    return (int)CSlot.BigWinType.Nice;
                }
			}
			return (int)CSlot.BigWinType.None;
		}
        /// <summary>
        /// The meters first jump to 90% of each progressive, then setProgressive counts them up to
        /// the full value. Order is reversed: with four meters, meter 0 shows progs[3].
        /// </summary>
        public override void okBetCallback(LitJson.JsonData obj)
		{
			if(CGameManager.Instance.GameKind < 1)
			{
				return;
			}
			base.okBetCallback(obj);
			
			LitJson.JsonData progss = obj["progs"];
			long[] progs = new long[progss.Count];
			progs = LitJson.JsonMapper.ToObject<long[]>(progss.ToJson());

			for(int i=0; i<JackPotTextAnimation.Count; i++)
			{
				JackPotTextAnimation[i].setCurrent((ulong)(progs[JackPotTextAnimation.Count - (i+1) ]*0.9));
			}
			setProgressive(progs);
		}
        /// <summary>
        /// progs needs at least as many entries as there are meters.
        /// </summary>
        public void setProgressive(long[] progs)
		{
			for(int i=0; i<JackPotTextAnimation.Count; i++)
			{
				JackPotTextAnimation[i].ChangeTo((ulong)progs[JackPotTextAnimation.Count - (i+1) ], 3.0f * 1000f);
			}
		}
        /// <summary>
        /// Turns off the line effect and plays pays whose line is negative; each one first clears
        /// all highlights, so only the last stays shown.
        /// </summary>
        public override void ShowScatterPayLine()
		{
            EffectCount[(int)EffectType.Line] = 0;
			for(int i=0; i<m_gm.CurrentSpinData.pays.Length; i++)
			{
				PayData pd = m_gm.CurrentSpinData.pays[i];
				string iSym = System.Convert.ToString(pd.pos,2);

				if(pd.line < 0)
				{
					stopSymbolAni();
					MatchLineHide();
					playSymbolAni(iSym);
				}
			}
		}
        /// <summary>
        /// Only acts at the Line step: clears its count and advances the effect sequence.
        /// </summary>
        public override void LineEffectEnd()
        {
            if(EffectActive == 0)
            {
                EffectCount[(int)EffectType.Line] = 0;
                InEffectShow = false;
				EffectActive++;
            }
        }
		/// <summary>
		/// Resumes only the free-spin kind of missed free game.
		/// </summary>
		public override void StartMissFreeSpin(SpinData sd)
		{
			if(sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
			{
				StartFreeSpin();
			}
		}
		public override void StartFreeSpin ()
		{
			SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
			SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
		}
	}
}
