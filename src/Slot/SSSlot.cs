/*
 * Runs one slot machine on top of CSlot: it keeps animated jackpot counters in step with server
 * progressive values, builds the reel strips, and drives a per-frame state machine in Update.
 * Update stops the reels one at a time. After the last reel it calls CheckWin, which sets flags in
 * EffectCount. Update then cycles the win presentation and walks EffectActive through those flags,
 * calling EffectShowCallback and finally EffectEndCallback. Pays with line -2, and a positive
 * jackpot, select the jackpot banner and effect state, and RollingUI banners rotate on a timer
 * unless a jackpot is being shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using LitJson;

namespace SytaTo.Slot
{
	public class SSSlot : CSlot
	{
		/// <summary>
		/// InitSlot adds one BEImgNumber per entry here, so JackPotTextAnimation indices line up
		/// with JackpotUI indices.
		/// </summary>
		public List<ImageFont>JackpotUI = new List<ImageFont>();
		public List<BEImgNumber>JackPotTextAnimation = new List<BEImgNumber>();

		public List<GameObject> RollingUI = new List<GameObject>();
		/// <summary>
		/// Index of the banner setRollingUI shows next; it wraps to 0 after the last entry.
		/// </summary>
		public int RollingIndex = 1;
		public float RollingAge;
		/// <summary>
		/// Seconds between timed banner rotations, measured by RollingAge in Update.
		/// </summary>
		public float RollingTime = 8f;

		/// <summary>
		/// -1 means the current result has no bonus; isBonusCheck sets it to the bucks of the first
		/// line -2 pay, or to 0 when a jackpot is won.
		/// </summary>
		public int BonusValue = -1;
		/// <summary>
		/// While true, timed banner rotation is suppressed; CheckWin clears it for each new result.
		/// </summary>
		public bool isShowJackPot;

		public const int SYMBOL_COLOR1 = 65536;
		/// <summary>
		/// Tested as a bit flag on symbol values in ScatterCheck.
		/// </summary>
		public const int SYMBOL_COLOR2 = 131072;
		public const int FreeSpinReInit = 10;

		public override void InitSlot()
		{
			// Each counter formats with "#,###" and ranges from 0 to 10000000000000.
			for(int i=0;i<JackpotUI.Count;i++)
			{
				JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
				JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
			}
		}

		/// <summary>
		/// A pending free spin resumes directly, while a pending choice hides the bottom UI and
		/// opens the selection with FreeSpinReInit; any other freegame value does nothing.
		/// </summary>
		public override void StartMissFreeSpin(SpinData sd)
		{
			if(sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN){
				StartFreeSpin();
			}
			else if(sd.freegame == SpinData.PLAYER_FREEGAME_CHOICE){
				CBottomUI.Instance.AnimationHide();

				SSFreespin.Show(FreeSpinReInit);
			}
		}

		public override void StartFreeSpin()
		{
			CBottomUI.Instance.AnimationShow();

			// A free-game track that is already playing keeps running instead of restarting.
			if (!SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
				SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 1, true);
			SoundPlayer.Instance.SoundStopByName("FreeGame_Select_BGM");

			CSlot.Instance.DefaultFrame.SetActive(false);
			CSlot.Instance.FreeSpinFrame.SetActive(true);
		}

		public override void okBetCallback(JsonData obj)
		{
			// Below game kind 1 the whole response is ignored, including base handling.
			if (CGameManager.Instance.GameKind < 1)
				return;

			base.okBetCallback(obj);	

			// The counters read progs in reverse: with 4 counters, counter 0 shows progs[3] and
			// counter 3 shows progs[0]. Each counter is first set to 90% of its value so that
			// setProgressive visibly counts up to it; progs needs at least as many entries as
			// there are counters.
			JsonData jbond = obj["progs"];
			long[] progs = new long[jbond.Count];
			progs = LitJson.JsonMapper.ToObject<long[]> (jbond.ToJson());

			for(int i=0;i<JackPotTextAnimation.Count;i++)
			{
				JackPotTextAnimation[i].setCurrent((ulong)(progs[JackPotTextAnimation.Count - (i+1)]*0.9));
			}

			setProgressive(progs);

			setReelStrip();
		}
		#region Constant Reel
		public override void setReelStrip()
		{
			// Builds five strips: the first set when spin data exists and is not a free spin, and
			// the second set otherwise, including when there is no spin data yet. The list is
			// cleared and reused rather than replaced.
			SpinData sd = CGameManager.Instance.CurrentSpinData;

			if (ConstReel == null) {
				ConstReel = new List<int[]> ();
			} else {
				ConstReel.Clear ();
			}

			if (sd != null  && !sd.isFreeSpin) {
				ConstReel.Add (new int[]{
					8, 1, 256, 2, 16, 256, 8, 16, 256, 4, 2, 256, 8, 131074, 131136, 131200,
					131104, 131136, 131080, 1, 1024, 16, 4, 131136, 131200, 131104, 131136, 2, 1, 131080, 131584, 131076, 2,
					131076, 131200, 131088, 8, 1024, 8, 131073, 131104, 131136, 131200, 131200, 131200, 131136, 131073, 8, 2, 1024, 2,
					131080, 131584, 131074, 8, 64, 16, 2, 32, 131136, 131104, 131076, 131074, 1, 1024, 4, 131088, 131074, 131080});

				ConstReel.Add (new int[]{
					8, 131584, 131076, 131200, 131074, 131076, 131200, 131088, 4, 8, 256, 16, 1, 256, 16, 1,
					1024, 4, 1, 256, 2, 1, 131104, 131088, 131080, 2, 16, 131200, 131200, 131200, 1, 131074, 131200,
					131073, 2, 32, 4, 8, 4, 131088, 131104, 131136, 131200, 131136, 131104, 8, 4, 131584, 131073, 131074, 131104,
					131076, 16, 1024, 1, 16, 32, 64, 131200, 131136, 131104, 131076, 131073, 16, 1, 1024, 16, 4, 8});

				ConstReel.Add (new int[]{
					8, 1, 256, 2, 16, 256, 8, 16, 256, 4, 2, 256, 8, 131074, 131136, 131200,
					131104, 131136, 131080, 1, 1024, 16, 4, 131136, 131200, 131104, 131136, 2, 131073, 131080, 131584, 4, 2,
					131200, 131076, 131088, 8, 1024, 8, 131073, 131104, 131136, 131200, 131200, 131200, 131136, 131073, 8, 2, 1024, 2,
					8, 512, 131074, 131080, 131136, 1, 16, 131074, 131104, 131136, 131104, 131076, 2, 32, 4, 131088, 131074, 131080});

				ConstReel.Add (new int[]{
					8, 131584, 131076, 131200, 131074, 131076, 131200, 131088, 4, 8, 256, 16, 1, 256, 16, 1,
					1024, 4, 1, 256, 131074, 131073, 131088, 32, 16, 8, 2, 131200, 131200, 131200, 1, 131074, 131200,
					131073, 2, 131584, 131076, 131080, 4, 16, 32, 64, 131200, 131136, 131104, 131080, 131076, 512, 1, 2, 32,
					4, 16, 1024, 1, 16, 32, 64, 131200, 131136, 131104, 131076, 131073, 16, 1, 131584, 131088, 131076, 8});

				ConstReel.Add (new int[]{
					8, 1, 256, 2, 16, 256, 8, 131088, 131200, 131076, 2, 256, 8, 2, 64, 131200,
				    131104, 131136, 8, 1, 512, 16, 131076, 131136, 131200, 131104, 64, 2, 131073, 131080, 131584, 4, 2, 131200,
				    131076, 131088, 8, 1024, 8, 1, 32, 64, 131200, 131200, 131200, 64, 1, 512, 131080, 131074, 131200, 8,
				   512, 2, 131200, 131200, 131088, 2, 32, 64, 32, 131076, 131074, 131073, 1024, 4, 131088, 131074, 131080});

			} else {

				ConstReel.Add (new int[]{
					8, 1, 256, 2, 16, 256, 8, 16, 512, 4, 2, 256, 8, 131074, 131136, 131200,
					131104, 131136, 131080, 1, 1024, 16, 4, 64, 131200, 131104, 131136, 131200, 1, 131080, 131584, 131076, 2,
					131076, 131200, 131088, 8, 1024, 8, 131073, 131104, 131136, 131200, 131200, 131200, 131136, 131073, 8, 2, 512, 2,
					131080, 131584, 131074, 8, 64, 512, 2, 32, 131136, 131104, 131076, 131074, 1, 512, 4, 131088, 131074, 131080});

				ConstReel.Add (new int[]{
					8, 131584, 131076, 131200, 131074, 131076, 131200, 131088, 4, 8, 512, 16, 1, 256, 16, 1,
					1024, 4, 1, 256, 2, 1, 131104, 131088, 131080, 2, 16, 131200, 131200, 131200, 1, 131074, 131200,
					131073, 2, 32, 4, 8, 4, 131088, 131104, 131136, 131200, 131136, 131104, 8, 4, 131584, 131073, 131074, 131104,
					131076, 16, 512, 1, 16, 32, 64, 131200, 131136, 131104, 131076, 131073, 16, 1, 512, 16, 4, 8});

				ConstReel.Add (new int[]{
					8, 1, 256, 2, 16, 256, 8, 16, 256, 4, 2, 512, 8, 131074, 131136, 131200,
					131104, 131136, 131080, 1, 1024, 16, 4, 131136, 131200, 131104, 131136, 131200, 1, 131080, 131584, 131076, 2,
					131200, 131076, 131088, 8, 512, 8, 131073, 131104, 131136, 131200, 131200, 131200, 131136, 131073, 8, 2, 1024, 2,
					8, 512, 131074, 131080, 131136, 1, 16, 131074, 131104, 131136, 131104, 131076, 2, 32, 4, 131088, 131074, 131080});

				ConstReel.Add (new int[]{
					8, 131584, 131076, 131200, 131074, 131076, 131200, 131088, 4, 8, 512, 16, 1, 256, 16, 1,
					1024, 4, 1, 256, 131074, 131073, 131088, 32, 16, 8, 2, 131200, 131200, 131200, 1, 131074, 131200,
					131073, 2, 131584, 131076, 131080, 4, 16, 32, 64, 131200, 131136, 131104, 131080, 131076, 512, 1, 2, 32,
					4, 16, 512, 1, 16, 32, 64, 131200, 131136, 131104, 131076, 131073, 16, 1, 131584, 131088, 131076, 8});

				ConstReel.Add (new int[]{
					8, 1, 256, 2, 16, 256, 8, 131088, 131200, 131076, 2, 512, 8, 2, 64, 131200,
					131104, 131136, 8, 1, 512, 16, 131076, 131136, 131200, 32, 64, 131200, 131073, 131080, 512, 4, 2, 131200,
					131076, 131088, 8, 1024, 8, 1, 32, 64, 131200, 131200, 131200, 64, 1, 512, 131080, 131074, 131200, 8,
					512, 2, 131200, 131200, 131088, 2, 32, 64, 32, 131076, 131074, 131073, 1024, 4, 131088, 131074, 131080});
			}
		}
		#endregion

		public override void ApplyResult(JsonData data)
		{
			if (CSceneManager.Instance.ReplaceScene)
				return;

			if (CGameManager.Instance.GameKind < 1)
				return;
			
			base.ApplyResult(data);

			SpinData sd = m_gm.CurrentSpinData;

			// After base processing, the counters animate from their current values to the
			// progressives of this spin.
			setProgressive(sd.progs);
		}

		/// <summary>
		/// Shows only RollingUI[RollingIndex], then advances the index with wraparound and restarts
		/// the timer. For example, with 3 banners and index 1, banner 1 is shown and the index
		/// becomes 2; the next call shows banner 2 and the index becomes 0.
		/// </summary>
		public void setRollingUI()
		{
			if (isShowJackPot) {
				return;
			}

			for(int i=0;i<RollingUI.Count;i++)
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
				RollingIndex =0;
			}

			RollingAge = 0f;
		}

		/// <summary>
		/// A jackpot (BonusValue 0) shows banner 0 and any other value shows banner 1. The index
		/// then advances, so timed rotation resumes from the following banner.
		/// </summary>
		public void setRollingUIJackPot()
		{
			if (BonusValue == 0) {
				RollingIndex = 0;
				for(int i=0;i<RollingUI.Count;i++)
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
			} else {
				RollingIndex =1;
				for(int i=0;i<RollingUI.Count;i++)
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

		public override void Update()
		{
			// The banner timer runs before the popup and scene guards, so banners keep rotating
			// during popups.
			RollingAge += Time.deltaTime;

			if (RollingAge > RollingTime) {
				setRollingUI();
			}

			if ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene)
				return;

			if (CGameManager.Instance.GameKind < 1)
				return;
			
			// Win presentation runs once the reels are stopped and CheckWin flagged a win. Offset
			// 0 shows all lines. Each later offset shows one pay, except that even offsets show
			// the jackpot line when BonusValue is above -1. For example, with 2 pays and no bonus
			// the sequence is 0 (all), 1 (pay 0), 2 (pay 1), then back to 0.
			if (!InSpin && EffectCount [0] == 1) {
				if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
					return;

				// Drawing happens only on the frame where WinShowAge is 0, so once at the start of
				// each WinShowPeriod.
				if (WinShowAge == 0) {
					if (WinOffset == 0) {
						if (EffectActive == 0) {
							InWinCount = true;
							if(m_gm.CurrentSpinData.isBigwin > 0)
							{
								InEffectPopup = true;
							}
							else
							{	
								InEffectPopup = false;
							}
						}

						if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount [7] == 1) {
							LineEffectEnd ();
						} else {
							ShowAllPayLine ();
						}
					} else if (WinOffset%2 == 0 && BonusValue > -1) {
						ShowBonucePayLine ();
					} else {
						ShowEachPayLine ();
					}
				}

				WinShowAge += Time.deltaTime;
				if (WinShowAge > WinShowPeriod) {
					WinShowAge = 0;
					WinOffset++;
					if (m_gm != null && m_gm.CurrentSpinData != null && WinOffset > m_gm.CurrentSpinData.pays.Length) {
						WinOffset = 0;
					}
				}
			}

			// Effect sequence: zero slots are skipped. A set slot raises InEffectShow and waits,
			// invoking EffectShowCallback for every slot except 0. Slot 0 is closed by
			// LineEffectEnd or ShowEachPayLine. Without a show callback a slot is cleared and
			// skipped. At slot 9 the sequence ends with OnEffectEnd and then EffectEndCallback.
			if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup) {
				if (EffectActive >= 9) {
					if(EffectEndCallback != null)
					{
						FspinGap += Time.deltaTime;

						if(FspinGap > 0f)
						{
							InResult = false;
							FspinGap = 0f;
							OnEffectEnd();
							EffectEndCallback.Invoke();
						}
					}
				} else if (EffectCount [EffectActive] == 0) {
					EffectActive++;
				} else if (EffectShowCallback != null) {
					InEffectShow = true;
					if(EffectActive!=0)
					{
						EffectShowCallback.Invoke (EffectActive);
					}
				} else {
					EffectCount [EffectActive] = 0;
					EffectActive++;
				}
				return;
			}

			if (!InSpin)
				return;

			// The first reel stops only after FirstReelStopTime has passed and the result has
			// arrived. Each later reel is stopped only once the previous one reports Completed.
			if (ActiveReel == -1) {
				SpinAge += Time.deltaTime;
				if (SpinAge > FirstReelStopTime && InResult) {
					ActiveReel = 0;
					Reels [ActiveReel].Stop ();
				}
			} else {
				if (Reels [ActiveReel].Completed ()) {
					if (ReelStopCallback != null)
						ReelStopCallback.Invoke (ActiveReel);
					
					ActiveReel++;
					// After the last reel, wins are evaluated before SpinEndCallback runs.
					if (ActiveReel >= Reels.Count) {
						InSpin = false;
						CheckWin ();
						if (SpinEndCallback != null)
							SpinEndCallback.Invoke ();
					} else {
						Reels [ActiveReel].Stop ();
					}
				}
			}
		}

		//라인 이펙트 종료
		public override void LineEffectEnd()
		{
			// Closes slot 0 of the effect sequence, then re-animates only the positions of pays
			// with a negative line.
			if (EffectActive == 0) {
				InEffectShow = false;
				EffectActive++;
			}

			for (int i = 0; i<m_gm.CurrentSpinData.pays.Length; i++) {
				PayData data = m_gm.CurrentSpinData.pays [i];
				// pos becomes a base-2 string for playSymbolAni, for example 5 gives "101".
				string posStr = System.Convert.ToString (data.pos, 2);

				if (data.line < 0) {
					stopSymbolAni();
					MatchLineHide();
					playSymbolAni(posStr);
				}
			}
		}

		public override void ShowAllPayLine()
		{
			stopSymbolAni ();

			for (int i = 0; i<m_gm.CurrentSpinData.pays.Length; i++) {
				PayData data = m_gm.CurrentSpinData.pays [i];
				string posStr = System.Convert.ToString (data.pos, 2);

				if (data.line > -1) {
					lines.ShowLine (data.line);
					playSymbolAni(posStr);
				}
				else if(data.line == -2)
				{
					playSymbolAni(posStr);
				}

				else if (data.line < 0) {
					playSymbolAni(posStr);
				}
			}
		}

		public override void ShowEachPayLine()
		{
			if (EffectActive == 0) {
				InEffectShow = false;
				EffectActive++;
			}

			if (m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || m_gm.CurrentSpinData.pays.Length == 0) {
				return;
			}

			// Offset 0 is the all-lines view, so offset n shows pays[n-1]; Update keeps the offset
			// within 1..pays.Length on this path.
			PayData data = m_gm.CurrentSpinData.pays [WinOffset-1];		
			string posStr = System.Convert.ToString (data.pos, 2);

			if (data.line > -1) {
				stopSymbolAni ();
				lines.ShowLine (data.line);
				playSymbolAni (posStr);
			}
			else if (data.line == -2) {
				stopSymbolAni ();
				MatchLineHide ();
				playSymbolAni (posStr);
			}
			else if (data.line < 0) {
				stopSymbolAni();
				MatchLineHide();
				playSymbolAni(posStr);
			}
		}

		/// <summary>
		/// Shows the game's jackpot win line with match lines hidden, and hides it again after 1.8
		/// seconds.
		/// </summary>
		void ShowBonucePayLine()
		{
			SSGame Game = (SSGame)SingletonMonoBehaviour<CGame>.Instance;

			Game.ShowJackPotWinPayLine();
			MatchLineHide();
			DOVirtual.DelayedCall (1.8f, Game.HideJackPotWinPayLine);
		}

		//Win Check
		public override void CheckWin()
		{
			// Presentation state and bonus state are reset before this result is evaluated.
			WinOffset = 0;
			WinShowAge = 0;
			BonusValue = -1;
			isShowJackPot = false;

			SpinData data = m_gm.CurrentSpinData;

			Balance += data.totalPay;
			GameWin += data.totalPay;

			if (data.isFreeSpin) {
				FreeSpinTotalWins += data.totalPay;
				if (!data.isReinitFreeSpin) {
					// Free-spin progress appears as "index/total", for example "3/10", except on a
					// re-init spin.
					CBottomUI.Instance.InfoText.text = data.freeindx + "/" + data.freespin;
				}

			}

			// Marks EffectCount[0] only when the win, cast to float, exceeds 0.001.
			if ((float)data.totalPay > 0.001f) {
				EffectCount [0] = 1;
			}

			// Called for its side effect on BonusValue; the return value is not used here.
			isBonusCheck();

			if (data.initFreeSpin) {
				EffectCount [7] = 1;
			}

			if(data.isReinitFreeSpin)
			{
				EffectCount[8] = 1;
			}

			if(data.isEndFreeSpin)
			{
				EffectCount[3] = 1;
			}

			InResult = true;
			// Starts the effect sequence in Update from slot 0.
			EffectActive = 0;
		}

		/// <summary>
		/// The first line -2 pay sets BonusValue to its bucks, and a positive jackpot overrides
		/// that with 0. It returns true only when a line -2 pay was found.
		/// </summary>
		public bool isBonusCheck()
		{		
			SpinData data = m_gm.CurrentSpinData;
			PayData[] pays = data.pays;

			bool hasBonus = false;

			for (int i=0; i<pays.Length; i++) {
				if(pays[i].line == -2)
				{
					hasBonus = true;
					BonusValue = pays[i].bucks;
					break;
				}
			}

			if (data.jackpot > 0) {
				BonusValue = 0;
			}

			return hasBonus;
		}

		/// <summary>
		/// Each line -2 pay with positive bucks sets FireState to its bucks. A positive jackpot
		/// then sets FireState to 4, overriding them. Both cases mark the jackpot as shown and
		/// switch the banner.
		/// </summary>
		public override void OnSpinEnd()
		{
			base.OnSpinEnd();

			SpinData data = CGameManager.Instance.CurrentSpinData;
			SSGame g = (SSGame)SingletonMonoBehaviour<CGame>.Instance;

			if(data.pays != null)
			{
				for(int i=0;i<data.pays.Length;i++)
				{
					if(data.pays[i].line == -2 && data.pays[i].bucks > 0)
					{
						g.JackpotEFF.SetInteger("FireState",data.pays[i].bucks);
						isShowJackPot = true;
						setRollingUIJackPot();
					}
				}

				if (data.jackpot > 0) {
					isShowJackPot = true;
					setRollingUIJackPot();
					g.JackpotEFF.SetInteger("FireState",4);
				}
			}
		}

		/// <summary>
		/// Clears any game animations once the whole effect sequence has finished.
		/// </summary>
		public override void OnEffectEnd()
		{
			base.OnEffectEnd();
			SSGame g = (SSGame)SingletonMonoBehaviour<CGame>.Instance;
			g.HideAnyAnimation();
		}

		// override
		public override void ReelSnap()
		{
			// Early stop requests are ignored until a result is in, or while a level-up effect
			// runs. If no reel is active yet, stopping begins from reel 0.
			if (!CSlot.Instance.InResult || InLevelUpEffect) {
				return;
			}

			if (InResult) {
				SpinAge = 0.51f;
				if (ActiveReel < 0) {
					ActiveReel = 0;
				}
			}

			// 처음으로 슬롯머신 이펙트를 보여줄 reel 번호를 얻는다
			// 슬롯 정지 효과는 해당 reel 번호 앞의 reel 까지만 보여진다
			int firstReelIndex = Reels.Count;
			// firstReelIndex stays at Reels.Count when no reel is flagged, so every remaining reel
			// is stopped.
			for (int i = 0; i < Reels.Count; ++i) {
				if (Reels [i].bSlotIndicateFirst) {
					firstReelIndex = i;
					break;
				}
			}

			for (int i = ActiveReel; i < firstReelIndex; ++i) {
				if (!Reels [i].Completed ()) {
					// 최소 회전 시간 설정이 적용된 대기 시간을 포함하여 릴을 멈추는 경우, 
					// 사용자가 릴 멈춤 기능을 사용하게 됐을 때 여전히 대기중이어서 릴이 멈추지 않는 현상 수정
					if (this.MinimumRotateDistance == Reels [i].MinimumRotateDistance)
						Reels [i].MinimumRotateDistance = 0f;
					
					Reels [i].Stop ();
				}
			}
		}

		/// <summary>
		/// Walks the reels left to right, counting the unbroken run from reel 0 whose rows 1 to 3
		/// all carry the SYMBOL_COLOR2 bit. While the run is at least 2, each following reel gets
		/// MinimumRotateDistancePredict and the first such reel is flagged. For example, if reels 0
		/// and 1 match but reel 2 does not, only reel 2 is extended and flagged; the run then
		/// resets, so reel 3 is not extended.
		/// </summary>
		public override void ScatterCheck()
		{	
			SSGame g = (SSGame)SingletonMonoBehaviour<CGame>.Instance;
			g.ScatterCnt = 0;
			g.ScatterCntReel = 0;
			g.JackPotCntReel = 0;
			SpinData data = CGameManager.Instance.CurrentSpinData;

			int scatterCnt = 0;
			int tempCnt = 0;			
			bool bfirst = false;

			for (int i = 0; i < Reels.Count; i++) {
				if (Mathf.Max (scatterCnt, tempCnt) >= 2) {
					Reels [i].MinimumRotateDistance = this.MinimumRotateDistancePredict;

					// 최소 회전 시간을 적용해야 하는 릴 중 처음 릴을 지정 
					// (이 이후에 나오는 릴들은 회전값을 조정할 지 여부를 이 릴을 기준으로 적용한다)
					if (!bfirst) {
						Reels [i].bSlotIndicateFirst = true;
						bfirst = true;
					}

				}

				int row = 1;
				// Symbols are stored row by row with one entry per reel. With 5 reels, reel 2
				// checks indices 7, 12 and 17, and row 0 is never checked.
				if ((data.syms [Reels.Count * row++ + i] & SYMBOL_COLOR2) == SYMBOL_COLOR2) {
					if ((data.syms [Reels.Count * row++ + i] & SYMBOL_COLOR2) == SYMBOL_COLOR2) 
					{
						// i == tempCnt lets a run count only if it started at reel 0 without a
						// gap.
						if ((data.syms [Reels.Count * row++ + i] & SYMBOL_COLOR2) == SYMBOL_COLOR2 && i == tempCnt) 
						{
							tempCnt++;
							continue;
						}				
					}
				}
				tempCnt = 0;
							
			}
		}

		/// <summary>
		/// A line -2 pay drives counter 3 - bucks, so bucks 1 drives counter 2. It starts at 90% of
		/// prog and animates to prog with 3000 passed to ChangeTo. The first other pay with
		/// positive prog drives counter 3 and ends the loop. bucks must be between 0 and 3.
		/// </summary>
		public void initJackpotAni()
		{
			SpinData data = m_gm.CurrentSpinData;

			for(int i=0;i<data.pays.Length;i++)
			{
				if(data.pays[i].line == -2)
				{
					JackPotTextAnimation[3 - data.pays[i].bucks].setCurrent((ulong)(data.pays[i].prog*0.9));
					JackPotTextAnimation[3 - data.pays[i].bucks].ChangeTo(data.pays[i].prog,3000);

				}
				else if(data.pays[i].prog > 0)
				{
					JackPotTextAnimation[3].setCurrent((ulong)(data.pays[i].prog*0.9));
					JackPotTextAnimation[3].ChangeTo(data.pays[i].prog,3000);
					break;
				}
					
			}
		}

		/// <summary>
		/// Uses the same reversed mapping as okBetCallback. The counters start from their current
		/// values, since no 90% reset happens here.
		/// </summary>
		public void setProgressive(long[] progs)
		{			
			for(int i=0;i<JackPotTextAnimation.Count;i++)
			{
				JackPotTextAnimation[i].ChangeTo((ulong)progs[JackPotTextAnimation.Count - (i+1)],3000);
			}		
		}
	}
}
