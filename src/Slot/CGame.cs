/*
 * Runs one slot-machine scene. Start shows the loading layer and loads the popup, bottom-UI and
 * big-win effect prefabs, then starts the sounds, the win counter and an FPS check. Each frame,
 * Update re-checks the paytable button and the aspect ratio, runs initSlot once isInit turns
 * negative, and fires the next auto or free spin whenever the slot can spin. OnButtonSpin turns
 * Slot.Spin's return code into UI updates or the coin-shop path, and the reel, spin-end and effect
 * callbacks then update the win counter, the balance and the buttons. The shared state is the
 * static Win counter, the bottom UI and CGameManager's CurrentSpinData, so setBottomUI must run
 * before InitEffect, which binds Win to the bottom UI's total-win text.
 */
namespace SytaTo.Slot {
	using System.Collections;
	using System.Collections.Generic;
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;
	using LitJson;

	/// <summary>
	/// Singleton scene controller; its virtual spin, effect, reel and sound hooks let a derived
	/// game change single steps while keeping the Update-driven loop.
	/// </summary>
	public class CGame : SingletonMonoBehaviour<CGame>
	{
		public const int EFFECT_START_FREESPIN = 8, EFFECT_MISS = 3; // GD2's free-spin start and end effect slots
		/// <summary>
		/// Read only by CheckUI: a positive or zero value means not ready, and a negative value
		/// with a bottom UI triggers initSlot once; this class itself only ever assigns 1.
		/// </summary>
		[HideInInspector]
		public int isInit = 1;
		/// <summary>
		/// Latches on the first NoGold result so the all-in log events are sent at most once for
		/// this instance; nothing here resets it.
		/// </summary>
		public bool _isAllIn = false;
		public bool _isAutoSpin = false;
		/// <summary>
		/// setAutoSpin copies this into AutoSpinCnt, and initSlot raises it to Int32.MaxValue, so
		/// auto spin then runs until it is switched off.
		/// </summary>
		public int MaxAutoSpinCnt = 100;
		public int AutoSpinCnt = 0;
		/// <summary>
		/// Seconds to wait before the next automated spin, the shorter gap being used after a win.
		/// </summary>
		public float AutoSpinGapNomal = 0.9f;
		public float AutoSpinGapWin = 0.1f;
		public CTopScene TopUI
		{
			get { return CTopScene.Instance; }

		}
		public CSlot Slot;
		protected CGameManager m_gm;
		/// <summary>
		/// Static, and rebuilt by InitEffect on each Start, so it always points at the current
		/// scene's bottom-UI text.
		/// </summary>
		public static BENumber Win;
		Tourney _tourney = null;
		GameObject _slotPopPrefab = null;
		private SlotPopup _slotPopup = null;
		GameObject _bigwinEffectPrefab = null;
		public CEffect _bigwinEffect = null;
		GameObject _bottomUIPrefab = null;
		protected CBottomUI _bottomUI = null;
		/// <summary>
		/// True only until the first setAutoSpin call, so that first call plays no toggle sound.
		/// </summary>
		private bool isinitBetSound = true;

		public bool IsFreeGameBG = false;
		public bool IsMainGmaeBG = false;
		//CAM
		public float _height = 0f;
		public bool _isCameraSet = false;
		public float _aspectRatio = 0f;
		//Effect
		public float EffectPopupDelay;

		// Use this for initialization
		private void Awake()
		{
			// Cached in Awake so initSlot, ButtonEnable and UpdateUI can use it.
			m_gm = CGameManager.Instance;
			m_gm.CacheUnlockImage();
		}
		private const string ASSET_LOAD_SLOTSCENE = "all_load_asset_slotscene";

		public Tween EffectDelayCall;

		protected bool isPaytableDownLoadComplete = false;
		/// <summary>
		/// setBottomUI must come before InitEffect, which reads _bottomUI.textTotalWin; it also
		/// reads Slot.TotalBet, so Slot must already be assigned in the scene.
		/// </summary>
		void Start() {
			isInit = 1;
			CPopupManager.Instance.DestroyPopup(true);
			CTopScene.Instance.setIsPopupNow(false);
			//  웨이팅
			SlotData slotData = CGameManager.Instance.GetSlotInfo(CGameManager.Instance.GameKind);
			// The loading layer is shown only when slot info exists; progress jumps straight to
			// full, and one second later loading is marked complete and the layer hidden.
			if (slotData != null) {
				CSceneManager.Instance.CreateLoadingSlotLayer();
				CSceneManager.Instance.ShowLoadingSlotLayer(true, slotData);
				CSceneManager.Instance.ShowLoadingSlotProgress(1.0f);
				DOVirtual.DelayedCall(1f, () => {
					CTopScene.Instance.SetLoadingComplete(true);
					CSceneManager.Instance.ShowLoadingSlotLayer(false);
				});
			}
			CGameManager.Instance.Place = CGameManager.Instance.GameKind;
			setCommonUI();
			setSlotPop();
			setBottomUI();
			setBigwinEffect();
			InitSound();
			InitEffect();
			InitCamera();

			// Called with the default true, so it counts available mystery slots and sets the
			// mystery buttons at startup.
			CheckMystery();

		}

		void InitEffect() {
			// 스핀 상금 표시
			Win = new BENumber(BENumber.IncType.VALUE, "#,##0", 0, 10000000000000);
			Win.AddUIText(_bottomUI.textTotalWin);
			Win.SetReceiver(this.gameObject, "WinOnComplete");
		}

		void InitSound() {

			// Shared clips come from the CommonSound prefab and game clips from the SceneSlotGame
			// object; both sets are handed to SoundPlayer before Intro plays.
			GameObject common = CSceneManager.Instance.CreatePrefab(null, "topframe", "CommonSound", true);
			common.name = "CommonSound";
			CSoundManager commonSnd = common.GetComponent<CSoundManager>();
			CSoundManager gameSnd = GameObject.Find("SceneSlotGame").GetComponent<CSoundManager>();
			SoundPlayer.Instance.InitSound(commonSnd.audioClip, commonSnd.AudioName, commonSnd.IsBGM, gameSnd.audioClip, gameSnd.AudioName, gameSnd.IsBGM, gameSnd.AudioSourceBGM);
			SoundPlayer.Instance.SoundPlayByName("Intro", 0, false);
		}

		public void InitCamera() {
			StartCoroutine(CheckFPS());
		}

		/// <summary>
		/// Samples FPS once a second, counting only readings in (0, 80]. Each counted reading of 40
		/// or less turns off the ReelCamera's MotionBlur, and after five counted readings the
		/// coroutine ends. For example, readings 90, 35 skip the first and disable blur on the
		/// second; readings that stay above 80 keep the loop running.
		/// </summary>
		IEnumerator CheckFPS() {
			int fpsCount = 0;

			while (true) {
				float fps = StatManager.Instance.FPS;
				if (fps > 0 && fps <= 80) {
					foreach (Camera cam in Camera.allCameras) {
						if (cam.name == "ReelCamera") {
							if (fps <= 40) {
								Component utilityComponent = cam.GetComponent(typeof(UnityStandardAssets.ImageEffects.MotionBlur));
								if (utilityComponent != null) {
									((UnityStandardAssets.ImageEffects.MotionBlur)utilityComponent).enabled = false;    //.enabled를 이용하여 켜고 끔      
								}
							}
							break;
						}
					}
					fpsCount++;
					if (fpsCount >= 5) {
						yield break;
					}
				}

				yield return new WaitForSeconds(1);
			}
		}

		public void SetCamera() {
			_isCameraSet = true;
			float ScreenWidth = 0.0f;
			foreach (Camera camera in Camera.allCameras) {
				if (camera.orthographicSize > 100f)
					ScreenWidth = 375f;
				else
					ScreenWidth = 3.75f;
				_height = Screen.height;
			}
			_isCameraSet = false;
		}

		/// <summary>
		/// Resumes a free-spin session from CurrentSpinData. freeindx is zero-based, so freeindx 2
		/// of 10 shows "3/10", and an initial free spin shows "1/10". totwin is a string parsed to
		/// ulong and added onto FreeSpinTotalWins, and Win then jumps to that total without
		/// tweening.
		/// </summary>
		public virtual void initSlot() {
			MaxAutoSpinCnt = Int32.MaxValue;
			if (m_gm.CurrentSpinData != null) {
				SpinData spindata = m_gm.CurrentSpinData;
				if (spindata.freegame > 0) {
					_bottomUI.FreeSpinInfo.SetActive(true);
					if (spindata.initFreeSpin) {
						_bottomUI.InfoText.text = "1/" + spindata.freespin;
					}
					else {
						_bottomUI.InfoText.text = (spindata.freeindx + 1) + "/" + spindata.freespin;
					}
					Slot.BetSet(Slot.setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));
					Slot.FreeSpinTotalWins += ulong.Parse(spindata.totwin);
					// 기존에 쌓인 금액 초기화.
					Win.UpdateImmediate(Slot.FreeSpinTotalWins);
					Slot.StartMissFreeSpin(spindata);
				}
			}
		}

		void setSlotPop() {
			// Binds the popup canvas to the camera named POPCamera; if no camera has that name,
			// worldCamera is left unchanged.
			_slotPopPrefab = CSceneManager.Instance.LoadAssetPrefab("slotpop", "SlotPop");
			_slotPopPrefab.name = "SlotPop";
			_slotPopPrefab.transform.position = new Vector3(0, 0, 1);
			Canvas cv = _slotPopPrefab.GetComponent<Canvas>();
			foreach (Camera camera in Camera.allCameras) {
				if (camera.name == "POPCamera") {
					cv.worldCamera = camera;
					break;
				}
			}
		}

		void setBigwinEffect() {
			// Same setup as setSlotPop, but with the EffectCamera.
			_bigwinEffectPrefab = CSceneManager.Instance.LoadAssetPrefab("sloteffect", "NewEffect");
			_bigwinEffectPrefab.name = "Effect";
			_bigwinEffectPrefab.transform.position = new Vector3(0, 0, 1);
			Canvas cv = _bigwinEffectPrefab.GetComponent<Canvas>();
			foreach (Camera camera in Camera.allCameras) {
				if (camera.name == "EffectCamera") {
					cv.worldCamera = camera;
					break;
				}
			}
		}

		void setCommonUI() {
			CTopScene c = CTopScene.Instance;

			c.UpdateVault(true);
		}

		void setBottomUI() {
			// The bottom UI is reparented under the object named UI, and its offsets are zeroed so
			// its rect matches its anchors in that parent.
			_bottomUIPrefab = CSceneManager.Instance.LoadAssetPrefab("slotbottom", "BottomUI");
			_bottomUIPrefab.name = "BottomUI";
			_bottomUIPrefab.transform.position = new Vector3(0, 0, 1);
			_bottomUI = _bottomUIPrefab.GetComponent<CBottomUI>();
			GameObject canvas = GameObject.Find("UI");
			_bottomUI.transform.SetParent(canvas.transform);
			_bottomUI.transform.localPosition = Vector3.zero;
			_bottomUI.gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
			_bottomUI.gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
			// 토탈 베팅 표시.
			_bottomUI.textTotalBet.text = Slot.TotalBet.ToString("#,##0");
		}

		/// <summary>
		/// True only for a negative isInit with a bottom UI present; Update then resets isInit to 1
		/// so initSlot runs once.
		/// </summary>
		public bool CheckUI() {
			if (isInit > 0) return false;
			if (isInit < 0 && _bottomUI != null) {
				return true;
			}
			return false;
		}

		public bool IsAutoSpin() {
			return AutoSpinCnt > 0 && _isAutoSpin;
		}

		/// <summary>
		/// Runs when Update finds the slot spinnable in auto mode. It decrements the counter and
		/// delays the spin by the win or no-win gap; when the count reaches 0, the last spin fires
		/// at once. Example: count 2 becomes 1 and the spin is delayed, then count 1 becomes 0 and
		/// the spin is immediate. OnButtonSpin clears InAutoSleep again.
		/// </summary>
		public void AutoSpinDelayCall() {
			AutoSpinCnt--;
			Slot.InAutoSleep = true;
			if (AutoSpinCnt > 0) {
				if (Slot.GameWin > 0) {
					DOVirtual.DelayedCall(AutoSpinGapWin, () => {
						OnButtonSpin();
					});
				}
				else {
					DOVirtual.DelayedCall(AutoSpinGapNomal, () => {
						OnButtonSpin();
					});
				}
			}
			else {
				OnButtonSpin();
			}
		}

		/// <summary>
		/// Free and miss spins use type "next"; the first spin of a session, or of a re-initialised
		/// one, starts without delay.
		/// </summary>
		public virtual void FreeSpinDelayCall() {
			Slot.InAutoSleep = true;
			if (CGameManager.Instance.CurrentSpinData.initFreeSpin || CGameManager.Instance.CurrentSpinData.isReinitFreeSpin) {
				OnButtonSpin("next");
				return;
			}

			if (Slot.GameWin > 0) {
				DOVirtual.DelayedCall(AutoSpinGapWin, () => {
					OnButtonSpin("next");
				});
			}
			else {
				DOVirtual.DelayedCall(AutoSpinGapNomal, () => {
					OnButtonSpin("next");
				});
			}
		}
		/// <summary>
		/// Polled every frame until CPaytable reports it can be shown; the flag then latches and
		/// the button stays enabled.
		/// </summary>
		protected void CheckPaytable() {
			if (!isPaytableDownLoadComplete && _bottomUI != null) {
				if (!CPaytable.IsShowPossible()) {
					_bottomUI.btnPayTable.interactable = false;
				}
				else {
					isPaytableDownLoadComplete = true;
					_bottomUI.btnPayTable.interactable = true;
				}
			}
		}

		/// <summary>
		/// Acts only when the ratio changes. Ratios up to SCREEN_RATIO_3_2 (the first three
		/// branches) show the line and deco; anything wider hides them.
		/// </summary>
		public void CheckScreen() {
			float ratio = SystemUtil.GetScreenAspectRatio();
			if (_aspectRatio != ratio) {
				_aspectRatio = ratio;
				if (ratio <= SystemUtil.SCREEN_RATIO_16_9) {
					setDisPlayLine(true);
				}
				else if (SystemUtil.SCREEN_RATIO_16_9 < ratio && ratio <= SystemUtil.SCREEN_RATIO_16_10) {
					setDisPlayLine(true);
				}
				else if (SystemUtil.SCREEN_RATIO_16_10 < ratio && ratio <= SystemUtil.SCREEN_RATIO_3_2) {
					setDisPlayLine(true);
				}
				else if (SystemUtil.SCREEN_RATIO_3_2 < ratio && ratio <= SystemUtil.SCREEN_RATIO_4_3) {
					setDisPlayLine(false);
				}
				else {
					setDisPlayLine(false);
				}
			}
		}

		public void setDisPlayLine(bool visible) {
			// Both objects are searched among this object's children, and a missing one is simply
			// skipped.
			GameObject go = ObjectUtil.Find(gameObject, "DisPlayLine", true);
			GameObject deco = ObjectUtil.Find(gameObject, "Deco", true);
			if (go != null)
				go.SetActive(visible);
			if (deco != null)
				deco.SetActive(visible);
		}

		public virtual void Update() {
			// Nothing runs while a popup is open during a scene replacement, or when no slot is
			// selected (GameKind below 1).
			if (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() && CSceneManager.Instance.ReplaceScene) {
				return;
			}
			if (CGameManager.Instance.GameKind < 1) {
				return;
			}

			CheckPaytable();
			CheckScreen();
			if (CheckUI()) {
				isInit = 1;
				initSlot();
			}
			// Free spins and miss spins take priority over auto spin when choosing which delayed
			// spin to schedule.
			if (IsAutoSpin() || Slot.InFreeSpin() || CGameManager.Instance.MissSpindata.IsMiss) {
				if (Slot.Spinable()) {
					if (Slot.InFreeSpin() || CGameManager.Instance.MissSpindata.IsMiss) {
						FreeSpinDelayCall();
					}
					else {
						AutoSpinDelayCall();
					}
				}
			}

			// While a popup is open, any held key stops the Space handling below.
			if (Input.anyKey && TopUI.IsPopupNow()) {
				return;
			}
			// Space either spins, snaps spinning reels or skips the result display, depending on
			// the slot's state.
			if (Input.GetKeyDown(KeyCode.Space)) {
				if (Slot.Spinable()) {
					OnButtonSpin();
				}
				else {
					if (Slot.InSpin) {
						Slot.ReelSnap();
					}
					else if (Slot.InResult) {
						Slot.SkipResult();
					}
				}
			}
		}

		public virtual void OnButtonSpin() {
			OnButtonSpin("spin");
		}
		public virtual void StopBtnClick() {
			if (Slot.InSpin) {
				Slot.ReelSnap();
			}
			else if (Slot.InResult) {
				Slot.SkipResult();
			}
		}

		public virtual void OnButtonSpin(string type) {
			Slot.InAutoSleep = false;

			// Read before Slot.Spin so the free-spin counter below is built from the spin data as
			// it was before this spin.
			SpinData bfSpinData = CGameManager.Instance.CurrentSpinData;
			SlotReturnCode code = Slot.Spin(type);
			switch (code) {
			case SlotReturnCode.FALSE:
				ButtonEnable(false);
				UpdateUI(true);
				TopUI.SetCoinBalance(
					Slot.Balance, 0, 0, false, "Default"
					);
				// Example for a running free spin: freeindx 3 of 10 shows "4/10"; the update is
				// skipped during a miss spin or a respin.
				if (type == "choice")
					Slot.setChoicefromInfo();
				else {
					// choice 이 아니면서 freespin 은 freeindx + 1
					if (bfSpinData != null && bfSpinData.isFreeSpin && !bfSpinData.initFreeSpin) {
						//  mis 가 아니면서 respin 이 아니면.
						if (!CGameManager.Instance.MissSpindata.IsMiss && bfSpinData.respin == 0) {
							CBottomUI.Instance.InfoText.text = (bfSpinData.freeindx + 1) + "/" + bfSpinData.freespin;
						}
					}
				}
				break;
			// Out of coins: auto spin stops, the deal or coin shop opens with the popup flag set,
			// and the buttons are enabled again.
			case SlotReturnCode.NoGold:
				TopUI.setIsPopupNow(true);
				setAutoSpin(false);
				//콜백 다른 팝업 및 팝업 띄우지 못하게 block하기

				if (GameUser.Instance.IsDeal || GameUser.Instance.IsWelcomeOffer || GameUser.Instance.IsFirstPurchase) {
					TopUI.OnButtonDeal();
				}
				else {
					TopUI.OnButtonBuyCoin();
				}
				ButtonEnable(true);
				if (!_isAllIn) {
					//1.슬롯 레벨 체크 2.idx 3.bet 4.라인 5.offline 
					_isAllIn = true;
					AppLogEvent.Instance.SlotAllInEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex,
					Slot.Bet + 1, (long)Slot.RealBet, Slot.Line, IsAutoSpin()
					);
					System.Collections.Hashtable h = new System.Collections.Hashtable();
					h.Add("allin", "Y");
					AppLogEvent.Instance.SendLogEvent(1, CGameManager.Instance.GameKind, "popup", "coinshop", "open", h);
				}
				break;
			case SlotReturnCode.InSpin:
			case SlotReturnCode.InResult:
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Requests to enable are ignored during an unfinished free spin or an active auto spin,
		/// while disabling always applies. The user level is clamped to the last LevelBetRange
		/// entry, so level 120 with 100 entries uses index 99. Bet-minus is off at bet 0 with
		/// bet-chance index 0, and bet-plus and max bet are off at the maximum bet index.
		/// </summary>
		public void ButtonEnable(bool bEnable) {
			SpinData sd = m_gm.CurrentSpinData;

			//freespin 이기때문에 버튼을 활성화 못시킨다.
			if (sd != null && sd.isFreeSpin && !sd.isEndFreeSpin && bEnable) return;
			if (IsAutoSpin() && bEnable) return;

			int index = GameUser.Instance.Level;
			if (index >= CGameManager.Instance.LevelBetRange.Length)
				index = CGameManager.Instance.LevelBetRange.Length - 1;
			int maxbetidx = CGameManager.Instance.LevelBetRange[index];

			if ((Slot.Bet == 0) && CGameManager.Instance.BetchansIndex == 0) {
				_bottomUI.btnBetMinus.interactable = false;
				_bottomUI.btnBetPlus.interactable = bEnable;
				_bottomUI.btnMaxBet.interactable = bEnable;
			}
			else if (Slot.Bet == maxbetidx) {
				_bottomUI.btnBetPlus.interactable = false;
				_bottomUI.btnMaxBet.interactable = false;
				_bottomUI.btnBetMinus.interactable = bEnable;
			}
			else {
				_bottomUI.btnBetPlus.interactable = bEnable;
				_bottomUI.btnBetMinus.interactable = bEnable;
				_bottomUI.btnMaxBet.interactable = bEnable;
			}
			// check mystery 에서 미스테리 리스트 체크하여 disable 여부 결정.
			_bottomUI.btnMystery.interactable = CheckMystery(bEnable);
			_bottomUI.btnMysteryEvent.interactable = CheckMystery(bEnable);
			_bottomUI.btnPayTable.interactable = bEnable;
			_bottomUI.btnSpin.interactable = bEnable;
			TopUI.BtnInteractable(bEnable);
		}

		/// <summary>
		/// Runs after an effect ends. It clears the bingo change once it has been shown, finalises
		/// the spin data and takes the balance from sd.coin. During a running free spin the counter
		/// shows freeindx without +1 and the buttons are left as they are.
		/// </summary>
		public virtual void OnEffectEnd() {
			if (m_gm == null) return;
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			if (sd == null) return;
			if (sd != null && sd.isChangeBingo) {
				CSlot.Instance.UpdateBingoBanner();
				sd.isChangeBingo = false;
			}
			CGameManager.Instance.setEndSpinData();
			TopUI.Balance.UpdateImmediate((ulong)sd.coin);
			Slot.Balance = (ulong)sd.coin;

			if (sd.isFreeSpin && !sd.isEndFreeSpin && !sd.initFreeSpin) {
				CBottomUI.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
			}
			else {
				ButtonEnable(true);
			}
		}

		public virtual void OnReelStop(int value) {
			// The reel-spin sound is unmuted before the stop is passed to the slot.
			if (SoundPlayer.Instance.IsSoundMute(Slot.reelSpinSoundName)) {
				SoundPlayer.Instance.SoundMute(Slot.reelSpinSoundName, false);
			}
			Slot.OnReelStop(value);
			PlaySoundAcc(value);
		}
		/// <summary>
		/// Empty hook, called after each reel stop.
		/// </summary>
		public virtual void PlaySoundAcc(int value) {

		}

		/// <summary>
		/// Both the balance animation and the coin effect use the getTweenTime duration. Jackpot,
		/// isBigwin above 1 and isBigwin 1 each start the effect (the jackpot also passes 5 to
		/// ShowCoin), while smaller wins only play the count sound.
		/// </summary>
		public virtual void OnSpinEnd() {
			UpdateUI(false);
			Slot.OnSpinEnd();
			SpinData sd = CGameManager.Instance.CurrentSpinData;

			if (Slot.GameWin > 0) {
				float winAmnt = getTweenTime();
				TopUI.SetCoinBalance(Slot.Balance, 0, winAmnt);
				if (sd != null && sd.jackpot == 1) {
					onStartEffect(1);
					CEffect.ShowCoin(sd.isBigwin, winAmnt, 5);
				}
				else if (sd.isBigwin > 1) {
					onStartEffect(1);
					CEffect.ShowCoin(sd.isBigwin, winAmnt);
				}
				else if (sd.isBigwin == 1) {
					onStartEffect(1);
					CEffect.ShowCoin(sd.isBigwin, winAmnt);
				}
				else {
					SoundPlayer.Instance.SoundPlayByName("WinCount");
				}
			}

			if (sd.isChangeMultiplier) {
				SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
			}
			if (sd.isChangeMystery) {
				SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
			}

			// 프리스핀 종료시 임시적으로 표시하도록 한다.
			if (sd != null && !sd.isFreeSpin && !sd.isChoice) {
				CGameManager.Instance.SlotDebugStr = string.Empty;
			}
			else if (sd != null && sd.isFreeSpin && sd.isEndFreeSpin) {
				CGameManager.Instance.SlotDebugStr = string.Empty;
			}
		}

		/// <summary>
		/// Free-spin and choice spins show the running FreeSpinTotalWins; an immediate update hides
		/// the text at the end of a free-spin session and on normal spins. Auto spin switches off
		/// once the counter drops below 1.
		/// </summary>
		public virtual void UpdateUI(bool immediate = false) {
			// 토탈 베팅 표시.
			SetTotalBetText(Slot.TotalBet.ToString("#,##0"));
			SpinData sd = m_gm.CurrentSpinData;
			float winTime = getTweenTime();


			if (sd != null && (sd.isFreeSpin || sd.isChoice)) {
				if (sd.isEndFreeSpin && !immediate) {
					Win.ChangeTo(Slot.FreeSpinTotalWins, winTime);
				}
				else if (sd.isEndFreeSpin && immediate) {
					Win.HideText();
				}
				else {
					Win.ChangeTo(Slot.FreeSpinTotalWins, winTime);
				}
			}
			else {
				if (immediate) {
					Win.HideText();
				}
				else {
					Win.ChangeTo(Slot.GameWin, winTime);
				}
			}

			// auto spin count 끝나면 auto spin off 해준다. 남은거.
			if (AutoSpinCnt < 1) setAutoSpin(false);
		}

		public void SetTotalBetText(string totalbet) {
			_bottomUI.textTotalBet.text = totalbet;
		}


		/// <summary>
		/// Jackpot gives 7 s, isBigwin above 1 gives 5 s, isBigwin 1 gives 3 s, and anything else
		/// 1.5 s; with no spin data it returns 0.
		/// </summary>
		public virtual float getCoinAnimationTime() {
			float bigamount = 0;
			SpinData spinData = CGameManager.Instance.CurrentSpinData;
			if (spinData == null) return 0f;
			if (spinData != null && spinData.jackpot == 1) {
				bigamount = 7f;
			}
			else if (spinData.isBigwin > 1) {
				bigamount = 5f;
			}
			else if (spinData.isBigwin == 1) {
				bigamount = 3f;
			}
			else
				bigamount = 1.5f;
			return bigamount;
		}

		/// <summary>
		/// amnt 0 means the current GameWin. The win is measured in units of TotalBet/25, and the
		/// log of that level is scaled by 0.86, plus 5 per isBigwin step and 5 more for any big
		/// win. Example: 38790 won on a TotalBet of 1000 gives units of 40, level 969, and 2.986 *
		/// 0.86 ≈ 2.57 s. A level of 0 gives Log10 = negative infinity, which the 0.3 floor turns
		/// into 0.3.
		/// </summary>
		public virtual float getTweenTime(float amnt = 0) {

			SpinData sd = CGameManager.Instance.CurrentSpinData;
			if (sd == null) return 0;

			float winAmnt = 0;
			if (amnt == 0) amnt = Slot.GameWin;
			int amntLevel = (int)(amnt / (Slot.TotalBet / 25f)); //ex_ winAmnt 38790, betchans=40*25=1000 , amntLevel=38
			//lvl1: 0.4/lvl2: 0.6/lvl3: 0.9/lvl4: 1.3/lvl5: 1.5/lvl6: 1.7/lvl7: 2.0/lvl8: 2.2
			winAmnt = (float)Math.Log10(amntLevel) * 0.43f * 2 + (sd.isBigwin * 5) + (sd.isBigwin > 0 ? 5 : 0);
			if (winAmnt < 0.3f) winAmnt = 0.3f;
			return winAmnt;
		}

		/// <summary>
		/// Called when the Win tween finishes. It stops the count sound for a non-zero win, then
		/// blinks the total-win text three times between 0.5 and 1.0 s so that it ends visible.
		/// </summary>
		public virtual void WinOnComplete() {
			if (Win.Current() > 0) {
				WinSoundStop();
			}

			DOVirtual.DelayedCall(0.5f, () => {
				_bottomUI.textTotalWin.gameObject.SetActive(false);
			});
			DOVirtual.DelayedCall(0.6f, () => {
				_bottomUI.textTotalWin.gameObject.SetActive(true);
			});
			DOVirtual.DelayedCall(0.7f, () => {
				_bottomUI.textTotalWin.gameObject.SetActive(false);
			});
			DOVirtual.DelayedCall(0.8f, () => {
				_bottomUI.textTotalWin.gameObject.SetActive(true);
			});
			DOVirtual.DelayedCall(0.9f, () => {
				_bottomUI.textTotalWin.gameObject.SetActive(false);
			});
			DOVirtual.DelayedCall(1f, () => {
				_bottomUI.textTotalWin.gameObject.SetActive(true);
			});
			DOVirtual.DelayedCall(0.5f, Slot.setWinCountFalse);
		}

		public void WinSoundStop() {
			// The stop sound plays only if the count sound was actually playing.
			if (SoundPlayer.Instance.IsSoundPlaying("WinCount")) {
				SoundPlayer.Instance.SoundStopByName("WinCount");
				SoundPlayer.Instance.SoundPlayByName("WinCountStop", 0, false);
			}
		}

		public virtual void OnEffectShow(int value) {
			Debug.Log("OnEffectShow:" + value);
			if (value == 6) {
				SlotPopup.Show(6);
			}
		}

		public virtual void OnEffectHide(int value) {
			// Effect 5 waits 1.5 s when an unlock is pending and 3.5 s otherwise; every other
			// effect waits 0.5 s.
			if (value == 5) {
				float fDelay = 0f;
				SpinData spinData = CGameManager.Instance.CurrentSpinData;
				if(spinData.UnLockKind > 0){
					fDelay = 1.5f;
				}else{
					fDelay = 3.5f;
				}

				StartCoroutine(SlotEffectHide(value, fDelay));
			}
			else {
				StartCoroutine(SlotEffectHide(value, 0.5f));
			}
		}

		/// <summary>
		/// Delays of 0.01 s or less skip the wait; afterwards the effect's count is cleared and the
		/// slot leaves the effect-show state.
		/// </summary>
		public virtual IEnumerator SlotEffectHide(int value, float fDelay) {
			if (fDelay > 0.01f) {
				yield return new WaitForSeconds(fDelay);
			}

			Slot.EffectCount[value] = 0;
			Slot.EffectActive++;
			Slot.InEffectShow = false;
		}

		public void ShowMystery() {
			CTopScene.Instance.ShowWaitSpinner(true);
			CTopScene.Instance.setIsPopupNow(true);
			SlotPopup.Show(SlotPopup.TYPE_MYSTERYSLOT);
		}

		/// <summary>
		/// With true it returns true only if some mystery slot is available or awaiting its prize;
		/// with false it stays false without counting. It also raises the mystery banners from the
		/// spin data and writes the result to both mystery buttons.
		/// </summary>
		public bool CheckMystery(bool disable = true) {
			// disable true 일때만 체크한다.
			if (disable) {
				List<LobbyMysterySlot> lblist = CGameManager.Instance.MysterySlotList.slots;

				int cnt = 0;
				for (int i = 0; i < lblist.Count; i++) {
					LobbyMysterySlot slot = lblist[i];
					if (slot.isavailable || slot.isprizewait) { 
						cnt++;
					}
				}

				if (cnt > 0)
					disable = true;
				else
					disable = false;
			}

			SpinData spinData = CGameManager.Instance.CurrentSpinData;
			if (spinData != null && spinData.MysteryKind > 0) {
				CBottomUI.Instance.MysteryEvent(spinData.MysteryKind);
			}
			if (spinData != null && spinData.isChangeMystery) {
				CBottomUI.Instance.MysteryEvent(999);
			}
			CBottomUI.Instance.btnMystery.interactable = disable;
			CBottomUI.Instance.btnMysteryEvent.interactable = disable;

			return disable;
		}

		/// <summary>
		/// Timestamps around a bet change, used to log how long the server round trip took.
		/// </summary>
		public float _startTime = 0;
		public float _endTime = 0;
		/// <summary>
		/// Jumps to the highest bet index for the clamped user level; unlike plus and minus, it
		/// leaves the buttons enabled during the call.
		/// </summary>
		public void OnMaxBet() {
			_startTime = Time.realtimeSinceStartup;
			SoundPlayer.Instance.SoundPlayByName("Click", 0, false);
			int index = GameUser.Instance.Level;
			if (index >= CGameManager.Instance.LevelBetRange.Length)
				index = CGameManager.Instance.LevelBetRange.Length - 1;
			int maxbetidx = CGameManager.Instance.LevelBetRange[index];

			Slot.BetSet(maxbetidx);
			CSlotProtocol.SlotBet().Call(okBetCallback);
		}

		/// <summary>
		/// There is no bound check here; ButtonEnable turns off plus at the maximum index and minus
		/// at zero, and these buttons stay disabled until okBetCallback.
		/// </summary>
		public void OnButtonBetPlus() {
			_startTime = Time.realtimeSinceStartup;
			SoundPlayer.Instance.SoundPlayByName("BetPlus", 0, false);
			Slot.BetSet(Slot.Bet + 1);
			CSlotProtocol.SlotBet().Call(okBetCallback);
			ButtonEnable(false);
		}

		public void OnButtonBetMinus() {
			_startTime = Time.realtimeSinceStartup;
			SoundPlayer.Instance.SoundPlayByName("BetMinus", 0, false);
			Slot.BetSet(Slot.Bet - 1);
			CSlotProtocol.SlotBet().Call(okBetCallback);
			ButtonEnable(false);
		}

		/// <summary>
		/// Ignored when no slot is selected; otherwise it logs the elapsed time, re-enables the
		/// buttons and refreshes the totals.
		/// </summary>
		public virtual void okBetCallback(JsonData obj) {
			if (CGameManager.Instance.GameKind < 1) {
				return;
			}
			_endTime = Time.realtimeSinceStartup - _startTime;
			AppLogEvent.Instance.SlotLevelOfBetEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex,
			Slot.Bet + 1, (long)Slot.RealBet, Slot.Line, _endTime);
			ButtonEnable(true);
			UpdateUI(false);
		}

		public virtual void OnButtonPayTable() {
			SoundPlayer.Instance.SoundPlayByName("Click", 0, false);
			CPaytable.Show();
		}
		public void OnButtonPayTableNext() {
			SoundPlayer.Instance.SoundPlayByName("BetPlus", 0, false);
			CPaytable.Next();
		}
		public void OnButtonPayTablePrev() {
			SoundPlayer.Instance.SoundPlayByName("BetMinus", 0, false);
			CPaytable.Prev();
		}

		/// <summary>
		/// Every call resets the counter to MaxAutoSpinCnt, whether switching on or off. Turning
		/// auto spin off also snaps any spinning reels.
		/// </summary>
		public void setAutoSpin(bool autospin) {
			AutoSpinCnt = MaxAutoSpinCnt;
			_isAutoSpin = autospin;
			_bottomUI.ToggleAutoSpin.isOn = autospin;
			if (autospin) {
				_bottomUI.ToggleAutoSpin.graphic.gameObject.SetActive(true);
				if (!isinitBetSound) {
					SoundPlayer.Instance.SoundPlayByName("BetPlus", 0, false);
				}
			}
			else {
				_bottomUI.ToggleAutoSpin.graphic.gameObject.SetActive(false);
				if (!isinitBetSound) {
					SoundPlayer.Instance.SoundPlayByName("BetMinus", 0, false);
				}
			}
			isinitBetSound = false;
			if (autospin == false)
				Slot.ReelSnap(); // 자동스핀 아닌경우 스핀정지	
		}
		public void ShowTourneyInfo() {
			SlotPopup.Show(SlotPopup.TYPE_TOURNEYINFO);
		}
		public virtual void closePayTables() { }
		/// <summary>
		/// Paired with onStartEffect: the free-game music is restarted only if that method stopped
		/// it.
		/// </summary>
		public virtual void onEndEffect(int Type) {
			Slot.InEffectPopup = false;
			if (IsFreeGameBG) {
				Slot.InEffectPopup = false;
				SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM");
				IsFreeGameBG = false;
			}
		}

		/// <summary>
		/// Stops the free-game music during an effect and remembers that it was playing.
		/// </summary>
		public virtual void onStartEffect(int Type) {
			IsFreeGameBG = false;
			if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM")) {
				SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
				IsFreeGameBG = true;
			}
		}

		/// <summary>
		/// Effect 1 takes precedence over effect 5; with neither pending, -1 is passed.
		/// </summary>
		protected void showEffectPopup() {
			int effect = -1;
			if (Slot.EffectCount[1] == 1)
				effect = 1;
			else if (Slot.EffectCount[5] == 1)
				effect = 5;
			CEffect.Show(effect);
		}

		/// <summary>
		/// Shows the level-up badge for 3 seconds; a call while it is already visible starts no new
		/// timer, so the time isn't extended.
		/// </summary>
		public void setBottomUILevelUp(bool visible) {
			if (_bottomUI == null) return;
			if (visible) {
				if (!_bottomUI.LevelUp.activeSelf) {
					_bottomUI.LevelUp.SetActive(true);
					DOVirtual.DelayedCall(3, () => {
						setBottomUILevelUp(false);
					});
				}
			}
			else {
				_bottomUI.LevelUp.SetActive(false);
			}
		}
	}
}
