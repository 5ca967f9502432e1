using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;

namespace SytaTo
{
	public class BingoGame : CPopupLayer
	{
		private const string LOG_TAG = "BINGO";
		
		private Button _playBtn;
		private Button _stageBtn;
		private Button _helpBtn;
		private Toggle _autoBtn;
		private Button _isAutoBtn;
		private bool _isAutoPlay = false;

		private ImageFont _drawLeft;

		private Text _eventTime;

		private GameObject _leftTime;
		private Text _leftDays;
		private Text _leftHours;

		private Action<bool> _callback;

		private Animator _animator;

		private Text _ballNumber;
		private GameObject _ball;
		private int _ballsIndex = 0;
		private List<BoardMatrix> _matrix = new List<BoardMatrix>();
		private List<GameObject> _balls = new List<GameObject>();
		private List<GameObject> _ballTarget = new List<GameObject>();
		private List<GameObject> _lines = new List<GameObject>();

		private List<GameObject> _aniBalls = new List<GameObject>();

		private BingoBanner _banner = null;

		private bool _playGame = false;

		private float _deltaEventTime = 0f;
		private float _deltaEventDelay = 1.0f;

		private float _deltaAniBall = 0f;

		public BingoGame()
		{
		}

		private void Start()
		{
			BingoGameData bingoData = CGameManager.Instance.BingoGameData;

			for (int i = 1; i <= 5; i++) {
				string stage = string.Format ("Stage_{0}", i);
				GameObject stageObj = ObjectUtil.Find (gameObject, stage);
				if (stageObj == null) {
					continue;
				}

				if (i == bingoData.stage) {
					SetStage (stageObj, bingoData);
				} else {
					stageObj.SetActive (false);
				}
			}

			SoundPlayer.Instance.SoundPlayByName ("Bingo_CommonPopup", 0.0f, false);
			SoundPlayer.Instance.MusicStop();
			if(CGameManager.Instance.GameKind > 0){
				SytaTo.Slot.CSlot.Instance.soltBgmOnOff(false);
			}else{
				SoundPlayer.Instance.SoundPlayByName ("Bingo_BGM", 0.0f, true);	
			}
		}

		protected override void OnHide()
		{
			base.OnHide();
			SoundPlayer.Instance.SoundStopByName ("Bingo_BGM");
			if(CGameManager.Instance.GameKind > 0){
				SytaTo.Slot.CSlot.Instance.soltBgmOnOff(true);
			}else{
				SoundPlayer.Instance.MusicPlay();
			}
		}

		public void SetBingoBanner(BingoBanner banner)
		{
			_banner = banner;
		}

		public void SetPlayCallback(Action<bool> callback)
		{

			_callback = callback;

		}

		private void SetEnableButton(bool enable)
		{
		
			_playBtn.interactable = enable;
			_stageBtn.interactable = enable;
			_helpBtn.interactable = enable;
			_btnClose.interactable = enable;

			_playGame = !enable;

		}

		public void SetBingoDrawsUI()
		{
		
			BingoGameData bingoData = CGameManager.Instance.BingoGameData;

			_drawLeft.text = bingoData.leftdraws.ToString();

		}

		private void SetStage(GameObject target, BingoGameData bingoData)
		{

			_closeBtn = ObjectUtil.Find (target, "Btn_Close");
			if (_closeBtn != null) {
				_btnClose = _closeBtn.GetComponent<Button> ();
				if (_btnClose != null) {
					_btnClose.onClick.AddListener (new UnityEngine.Events.UnityAction (OnButtonClose));
				}
			}

			_playBtn = ObjectUtil.Find (target, "Btn_Play").GetComponent<Button>();
			_playBtn.onClick.AddListener(OnButtonPlay);

			_stageBtn = ObjectUtil.Find (target, "Stage_Text").GetComponent<Button>();
			_stageBtn.onClick.AddListener(OnButtonStage);

			_helpBtn = ObjectUtil.Find (target, "Help_Text").GetComponent<Button>();
			_helpBtn.onClick.AddListener(OnButtonHelp);

			GameObject autoPlayObj = ObjectUtil.Find (target, "Btn_Auto");
			_autoBtn = autoPlayObj.GetComponent<Toggle>();
			_autoBtn.onValueChanged.AddListener (OnButtonAuto);

			_isAutoBtn = ObjectUtil.Find (autoPlayObj, "Background").GetComponent<Button>();
			_isAutoBtn.onClick.AddListener(OnButtonAutoPlay);

			_autoBtn.isOn = false;
			_isAutoPlay = false;

			GameObject wingImg = ObjectUtil.Find (target, "WinImg_Font");
			ImageFont _wingValue = ObjectUtil.Find (wingImg, "Coin_Value").GetComponent<ImageFont>();
			_wingValue.text = bingoData.GetCurrentStagePrize().ToString("##,###");

			GameObject drawImg = ObjectUtil.Find (target, "DrawImg_Font");
			_drawLeft = ObjectUtil.Find (drawImg, "Draw_Value").GetComponent<ImageFont>();
			_drawLeft.text = bingoData.leftdraws.ToString();

			_eventTime = ObjectUtil.Find (target, "Time_Text").GetComponent<Text>();

			_leftTime = ObjectUtil.Find (target, "LeftTime");
			_leftDays = ObjectUtil.Find(_leftTime, "Days_Text").GetComponent<Text>();
			_leftHours = ObjectUtil.Find(_leftTime, "Hours_Text").GetComponent<Text>();

			GameObject text_all = ObjectUtil.Find (target, "Text_All");
			for (int i = 0; i < 25; i++) {

				string text_no = string.Format("Text_No{0}", i);
				GameObject no = ObjectUtil.Find (text_all, text_no);
				if (no == null){
					continue;
				}

				Text noText = ObjectUtil.Find (no, "Text").GetComponent<Text>();

				Animator noAni = no.GetComponent<Animator>();
				noAni.enabled = false;


				if(bingoData.matrix.Count > 0){
					noText.text = bingoData.matrix[i].ToString();

					if (bingoData.matchflow.Count > 0) {
						
						int match = 0;
						bingoData.matchflow.TryGetValue(bingoData.matrix[i], out match);
						if (match != 0) {
							noAni.enabled = true;
						}

					} else {						
						for (int j = 0; j < bingoData.numbers.Count; j++) 
						{
							if (bingoData.matrix [i] == bingoData.numbers [j]) {
								noAni.enabled = true;
								break;
							}
						}
					}
				}

				BoardMatrix matrix = new BoardMatrix();
				matrix.number = bingoData.matrix.Count > 0 ? bingoData.matrix[i] : 0;
				matrix.target = no;

				_matrix.Add(matrix);
			}

			_ball = ObjectUtil.Find (target, "Balls");
			_balls.Add(ObjectUtil.Find(_ball, "Red_Ball"));
			_balls.Add(ObjectUtil.Find(_ball, "Blue_Ball"));
			_balls.Add(ObjectUtil.Find(_ball, "Green_Ball"));
			_balls.Add(ObjectUtil.Find(_ball, "Purple_Ball"));
			_balls.Add(ObjectUtil.Find(_ball, "Yellow_Ball"));
			_ballNumber = ObjectUtil.Find (_ball, "Cnt_Font").GetComponent<Text>();
			_ballNumber.text = string.Empty;
			_ballsIndex = 0;

			GameObject ballMove = ObjectUtil.Find (target, "Ball_Move");
			for (int i = 0; i < 25; i++) {

				string text_target = string.Format("Target{0}", i);
				GameObject targetObj = ObjectUtil.Find (ballMove, text_target);
				if (targetObj == null || i == 12){
					continue;
				}

				_ballTarget.Add(targetObj);
			}

			GameObject ballAll= ObjectUtil.Find (target, "Ball_All");
			for (int i = 0; i < 15; i++) {

				string ballName = string.Format("Ball{0}", i);
				GameObject ballObj = ObjectUtil.Find (ballAll, ballName);
				if (ballObj == null){
					continue;
				}

				CircleCollider2D collider2D = ballObj.GetComponent<CircleCollider2D>();
				collider2D.enabled = false;		
				collider2D.sharedMaterial = CSceneManager.Instance._matBingoBallEnd;

				#if UNITY_EDITOR
				collider2D.sharedMaterial.friction = 0.0f;
				collider2D.sharedMaterial.bounciness = 0.0f;
				#else
				collider2D.sharedMaterial.friction = 0.0f;
				collider2D.sharedMaterial.bounciness = 0.0f;
				#endif
				collider2D.enabled = true;

				_aniBalls.Add(ballObj);
			}

			GameObject lines = ObjectUtil.Find (target, "Lines");
			for (int i = 0; i < 12; i++) {

				string lineName = string.Format("Line{0}", i);
				GameObject ballObj = ObjectUtil.Find (lines, lineName);
				if (ballObj == null){
					continue;
				}
				ballObj.SetActive(false);
				_lines.Add(ballObj);
			}

			_animator = target.GetComponent<Animator>();

			if(bingoData.numbers.Count <= 0 && bingoData.isStageStart == false){
				bingoData.isStageStart = true;
				SoundPlayer.Instance.SoundPlayByName("Bingo_StageStart", 0.0f, false);
				_animator.Play("Bingo_Board_StageStart");
			}else{
				_animator.Play("Bingo_Board_PlayWait");
			}

			target.SetActive(true);

		}

		#region 이벤트 시간
		private void Update()
		{
			if (Time.time > _deltaEventTime) {
				_deltaEventTime = Time.time + _deltaEventDelay;
				UpdateEventTime();
			}
		}

		private void UpdateEventTime()
		{
			if (_eventTime == null) {
				return;
			}

			BingoGameData bingoData = CGameManager.Instance.BingoGameData;

			int leftTime = (int)(bingoData.etime - TimeUtil.GetTimeStamp(true));
			if (leftTime > 86400) {

				_deltaEventDelay = 3600.0f;
				_eventTime.gameObject.SetActive (false);
				_leftTime.SetActive (true);

				System.TimeSpan ts = TimeUtil.ConvertLeftDueTime (bingoData.expire, "yyyy-MM-dd HH:mm:ss");

				_leftDays.text = ts.Days.ToString ();
				_leftHours.text = ts.Hours.ToString ();

			} else {

				_deltaEventDelay = 1.0f;
				_eventTime.gameObject.SetActive (true);
				_leftTime.SetActive (false);

				long expireTime = bingoData.etime - TimeUtil.GetTimeStamp (true);
				_eventTime.text = TimeUtil.GetLeftTime(expireTime);

				if (expireTime <= 0L) {

					Hide (false);
					bingoData.isStart = false;

					BingoPopup bingoPopup = CPopupManager.Instance.CreateBingoGamePopup (CTopScene.Instance.PopUI, false);
					bingoPopup.Init (BingoPopup.Type.OOPS, null);
					bingoPopup.Show (CTopScene.Instance.PopUI, true, 0f, null, false);
				}
			}
		}
		#endregion 이벤트 시간

		#region 버튼처리

		private void OnButtonPlay()
		{
			BingoGameData bingoData = CGameManager.Instance.BingoGameData;

			SoundPlayer.Instance.SoundPlayByName("Bingo_Play", 0.0f, false);

			if(bingoData.leftdraws > 0){
				SoundPlayer.Instance.SoundPlayByName("Bingo_BallMix", 0.0f, false);

				SetEnableButton(false);
				_animator.Play("Bingo_Board_BallAni");
				for(int i=0;i<_aniBalls.Count;i++){

					CircleCollider2D collider2D = _aniBalls[i].GetComponent<CircleCollider2D>();
					collider2D.enabled = false;		

					#if UNITY_EDITOR
					collider2D.sharedMaterial.friction = 0.6f;
					collider2D.sharedMaterial.bounciness = 1.6f;
					#else
					collider2D.sharedMaterial.friction = 0.6f;
					collider2D.sharedMaterial.bounciness = 1.6f;
					#endif
					collider2D.enabled = true;
				}
				CWebProtocol.BingoGame (48).Call(okWebCallback, errWebCallBack, false);
			}else{
				BingoPopup bingoPopup = CPopupManager.Instance.CreateBingoGamePopup(CTopScene.Instance.PopUI, true);
				bingoPopup.Init(BingoPopup.Type.PURCHASE, this);
				bingoPopup.SetBingoBanner(_banner);
				bingoPopup.Show(CTopScene.Instance.PopUI, true, 0f, null, false);
				SetEnableButton(true);
			}
		}


		private void okWebCallback(JsonData data)
		{
			BingoGameData bingoData = CGameManager.Instance.BingoGameData;

			bingoData.SetGamePlayData(data);

			_drawLeft.text = bingoData.leftdraws.ToString();
			_ballNumber.text = string.Empty;
			for(int i=0 ; i < _balls.Count ; i++){

				if(_ballsIndex == i){
					_balls[i].SetActive(true);
				}else{
					_balls[i].SetActive(false);
				}
			}

			DOVirtual.DelayedCall(2.0f, () => {

				for(int i=0;i<_aniBalls.Count;i++){

					CircleCollider2D collider2D = _aniBalls[i].GetComponent<CircleCollider2D>();
					collider2D.enabled = false;	

					#if UNITY_EDITOR
					collider2D.sharedMaterial.friction = 1.0f;
					collider2D.sharedMaterial.bounciness = 0.0f;
					#else
					collider2D.sharedMaterial.friction = 1.0f;
					collider2D.sharedMaterial.bounciness = 0.0f;
					#endif
					collider2D.enabled = true;
				}
			});

			DOVirtual.DelayedCall(3.0f, () => {

				SoundPlayer.Instance.SoundPlayByName("Bingo_BallSelect", 0.0f, false);
				_animator.Play("Bingo_Board_BallOut");
				_ballNumber.text = bingoData.lastball.ToString();

				DOVirtual.DelayedCall (1.0f, () => { }).OnComplete(OnBingoCheck);
			});


			if (_callback != null) {
				_callback (true);
			}


		}

		private void OnBingoCheck(){
		
			BingoGameData bingoData = CGameManager.Instance.BingoGameData;

			int match = 0;
			bingoData.matchflow.TryGetValue(bingoData.lastball, out match);
			if (match == 0) {

				DOVirtual.DelayedCall(0.5f, () => {


					SoundPlayer.Instance.SoundPlayByName("Bingo_BallBoom", 0.0f, false);
					_animator.Play("Bingo_Board_BallBoom");

					if (_isAutoPlay) {
						DOVirtual.DelayedCall(1.0f, () => {

							OnButtonPlay();

						});
					} else {
						SetEnableButton(true);
					}

				});

			} else {

				int index = 0;
				for (int i = 0; i < _matrix.Count; i++) {
					if (bingoData.lastball == _matrix [i].number) {
						index = i;
						break;
					}
				}

				SoundPlayer.Instance.SoundPlayByName("Bingo_Check", 0.0f, false);
				_animator.Play("Bingo_Board_BallWait");

				GameObject board = _matrix[index].target;
				GameObject boardTarget = _ballTarget[index];
				Vector3 direction = new Vector3(boardTarget.transform.localPosition.x + 263.0f, boardTarget.transform.localPosition.y - 68f, boardTarget.transform.localPosition.z);

				_ball.SetActive(true);
				_balls[_ballsIndex].SetActive(true);

				_ball.transform.DOBlendableMoveBy(direction, 0.5f, false).SetEase(Ease.Linear).OnComplete(()=>{

						Animator boardAni = board.GetComponent<Animator>();
						boardAni.enabled = true;  

						_ball.transform.localPosition = new Vector3(0, 0, 0);
						_ball.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

						_animator.Play("Bingo_Board_PlayWait");

						OnBingoStageClearCheck();

					});

			}
				

			_ballsIndex += 1;
			if (_ballsIndex >= _balls.Count) {
				_ballsIndex = 0;
			}


		}

		private void OnBingoStageClearCheck(){

			BingoGameData bingoData = CGameManager.Instance.BingoGameData;

			if (bingoData.matches == 1) {

				DOVirtual.DelayedCall(0.5f, () => {	
					GameObject payline = _lines[bingoData.payline - 1];
					payline.SetActive(true);

					DOVirtual.DelayedCall(1.0f, () => {

						SoundPlayer.Instance.SoundPlayByName("Bingo_Clap", 0.0f, false);
						DOVirtual.DelayedCall(1.5f, () => {
							SoundPlayer.Instance.SoundPlayByName("Bingo_GameBingo", 0.0f, false);
						});
						_animator.Play("Bingo_Board_Bingo");
						bingoData.isStageStart = false;

						DOVirtual.DelayedCall(3.0f, () => {

							BingoPopup bingoPopup = CPopupManager.Instance.CreateBingoGamePopup(CTopScene.Instance.PopUI, true);

							if(bingoData.stage == 5){
								bingoPopup.Init(BingoPopup.Type.COMPLETE_ALL, this);
							}else{
								bingoPopup.Init(BingoPopup.Type.COMPLETE, this);
							}

							bingoPopup.SetBingoBanner(_banner);
							bingoPopup.Show(CTopScene.Instance.PopUI, true, 0f, null, false);

						});

					})  ;						

				});

			}else{
				if (_isAutoPlay) {
					DOVirtual.DelayedCall(1.0f, () => {
						OnButtonPlay();
					});
				} else {
					SetEnableButton(true);
				}
			}
		}

		private void errWebCallBack(string obj)
		{		
			SetEnableButton(true);

			if (_callback != null) {
				_callback (false);
			}
		}

		private void OnButtonStage()
		{
			BingoPopup bingoPopup = CPopupManager.Instance.CreateBingoGamePopup(CTopScene.Instance.PopUI, true);
			bingoPopup.Init(BingoPopup.Type.STAGE_CLEAR, null);
			bingoPopup.SetBingoBanner(_banner);
			bingoPopup.Show(CTopScene.Instance.PopUI, true, 0f, null, false);

		}

		private void OnButtonHelp()
		{

			BingoPopup bingoPopup = CPopupManager.Instance.CreateBingoGamePopup(CTopScene.Instance.PopUI, true);
			bingoPopup.Init(BingoPopup.Type.HELP, null);
			bingoPopup.Show(CTopScene.Instance.PopUI, true, 0f, null, false);

		}

		private void OnButtonAuto(bool isOn)
		{
			_isAutoPlay = isOn;
			OnButtonAutoPlay();
		}

		private void OnButtonAutoPlay()
		{			
			if (_isAutoPlay && _playGame == false) {
				OnButtonPlay();
			}

		}

		#endregion

		public class BoardMatrix
		{
			public int number;

			public GameObject target;
		}
	}
}
