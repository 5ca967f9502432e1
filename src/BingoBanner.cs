/*
 * Banner popup layer that shows the bingo draw gauge and opens the bingo game. Start finds child
 * objects by name, wires the two buttons and draws the first state from the shared BingoGameData
 * held by CGameManager.Instance. SetProgress compares the last shown draw count with the current
 * one and starts DOTween tweens of the _progress field, whose update callbacks repaint the fill,
 * the percent text and the effect position through UpdateProgress. Update re-applies the layout
 * when the screen aspect changes and checks once a second whether the event has ended. Play Now
 * opens the board directly or after fetching data from the server, and the board's callback
 * refreshes the gauge.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

namespace SytaTo
{
	public class BingoBanner : CPopupLayer
	{
		private Button      _playBtn;
		private Button      _toggleBtn;
		private Animator   _toggleAni;
		private float      _aspectRatio;

		/// <summary>
		/// True after the Bingo_Slot_CutLong animation plays; while true, the spin, count and gauge
		/// effects are suppressed.
		/// </summary>
		private bool      _toggleShort;
		/// <summary>
		/// True while a toggle animation runs (0.45 s or 0.30 s); any toggle request during that
		/// time is ignored.
		/// </summary>
		private bool      _toggleTrans;


		private Image      _gauge;
		private Image      _gaugeAdd0;
		private Image      _gaugeAdd1;
		private GameObject _gaugeEff;

		private Text      _percent;
		private ImageFont  _draws;

		private GameObject _newMark;
		private GameObject _cntEff;
		private GameObject _drawSaved;
		private GameObject _drawFillTo;
		private GameObject _gaugeAni;
		private GameObject _spinEff;
		/// <summary>
		/// Time.time at which Update next runs the event-end check; it starts at 0, so the first
		/// frame checks.
		/// </summary>
		private float      _deltaEventTime;

		/// <summary>
		/// Draw count last shown; SetProgress compares it with the current count to choose between
		/// a plain tween and the full-bar animation.
		/// </summary>
		private int _lastDrawBalls = 0;

		/// <summary>
		/// Gauge fraction from 0 to 1 that DOTween animates and UpdateProgress draws.
		/// </summary>
		private float _progress;

		private bool _percentChanged = false;

		void Start () 
		{
			BingoGameData bingoData = CGameManager.Instance.BingoGameData;

			_playBtn = ObjectUtil.Find(gameObject, "Btn_Playnow", true).GetComponent<Button>();
			_playBtn.onClick.AddListener(OnButtonPlayNow);

			_toggleBtn = ObjectUtil.Find(gameObject, "Btn_Toggle", true).GetComponent<Button>();
			_toggleBtn.onClick.AddListener(OnButtonToggle);

			_toggleAni = gameObject.GetComponent<Animator>();

			_gauge = ObjectUtil.Find(gameObject, "Gauge", true).GetComponent<Image>();
			_gaugeAdd0 = ObjectUtil.Find(gameObject, "GaugeADD0", true).GetComponent<Image>();
			_gaugeEff = ObjectUtil.Find(gameObject, "GaugeEffect", true);
			_gaugeAni = ObjectUtil.Find (gameObject, "Gauge_Ani", true);
			_percent = ObjectUtil.Find(gameObject, "Gauge_Text", true).GetComponent<Text>();
			_draws = ObjectUtil.Find(gameObject, "Drawsimg_Font", true).GetComponent<ImageFont>();

			_newMark = ObjectUtil.Find (gameObject, "New_Mark", true);
			_cntEff = ObjectUtil.Find (gameObject, "Cnt_Effect", true);
			_drawSaved = ObjectUtil.Find (gameObject, "Draws", true);
			_drawFillTo = ObjectUtil.Find (gameObject, "FillTo", true);
			_spinEff = ObjectUtil.Find (gameObject, "Spin_Effect", true);

			_gaugeEff.SetActive(true);
			_cntEff.SetActive(false);
			_spinEff.SetActive(false);

			// The spin effect shows for two seconds after the banner starts, then the delayed call
			// hides it.
			_spinEff.SetActive(true);
			DOVirtual.DelayedCall(2f, () =>
				{
					_spinEff.SetActive(false);
				});

			// SetProgress, called below, sets these same three objects again using leftdraws
			// alone.
			if (bingoData.isEnable || bingoData.leftdraws  > 0)
			{
				_newMark.SetActive (true);
				_drawSaved.SetActive (true);
				_drawFillTo.SetActive (false);
			}
			else
			{
				_newMark.SetActive (false);
				_drawSaved.SetActive (false);
				_drawFillTo.SetActive (true);
			}

			_draws.text = bingoData.leftdraws.ToString();

			// Recording the count before SetProgress makes its first call take the unchanged
			// branch, so it tweens straight to the stored progress without the fill-to-full
			// animation.
			_lastDrawBalls = bingoData.leftdraws;

			SetProgress(false);
			// _aspectRatio starts at 0, so the first call applies a layout unless the measured
			// ratio is also 0.
			SetLayout();
		}

		void Update()
		{
			SetLayout ();
			// Throttles the event-end check to about once per second instead of every frame.
			if (Time.time > this._deltaEventTime)
			{
				_deltaEventTime = Time.time + 1;
				UpdateEventTime();
			}
		}

		/// <summary>
		/// Hides the banner once the event end timestamp etime has passed, but only while the event
		/// is both started and enabled.
		/// </summary>
		void UpdateEventTime()
		{
			BingoGameData _bingoData = CGameManager.Instance.BingoGameData;
			if (_bingoData == null)
				return;

			if (_bingoData.isStart == false || _bingoData.isEnable == false) {
				return;
			}

			// Only checks within the last 24 hours. The banner hides on the first tick where the
			// remaining seconds are 0 or less.
			int nSec = (int)(_bingoData.etime - TimeUtil.GetTimeStamp (true));
			if( nSec > 24*60*60) {
				return;
			}

			long _diffSec = _bingoData.etime - TimeUtil.GetTimeStamp (true);
			if (_diffSec <= 0)
			{
				// With isStart cleared, later checks return early, and a Play Now tap shows the
				// OOPS popup through CheckPlayStatus.
				_bingoData.isStart = false;
				Hide (false);
			}
		}

		/// <summary>
		/// Lets other objects show or hide the spin effect; the request is ignored while the banner
		/// is collapsed.
		/// </summary>
		public void SetBingoEffect(bool visible)
		{
			if (_toggleShort == false)
				_spinEff.SetActive (visible);
		}

		/// <summary>
		/// Places and scales the banner by aspect-ratio band and does nothing if the ratio hasn't
		/// changed since the last call.
		/// </summary>
		private void SetLayout()
		{
			float _ratio = SystemUtil.GetScreenAspectRatio ();
			if (_aspectRatio == _ratio)
				return;
			
			_aspectRatio = _ratio;
			if (SystemUtil.SCREEN_RATIO_2_1 >= _ratio)
			{
				gameObject.transform.localPosition = new Vector3 (  0f, 0f);
				gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
			}
			else if (SystemUtil.SCREEN_RATIO_2_1 < _ratio && _ratio <= SystemUtil.SCREEN_RATIO_16_9)
			{
				gameObject.transform.localPosition = new Vector3 (  0f, 0f);
				gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
			}
			else if (SystemUtil.SCREEN_RATIO_16_9 < _ratio && _ratio <= SystemUtil.SCREEN_RATIO_16_10)
			{
				gameObject.transform.localPosition = new Vector3 (40f, 0f);
				gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
			}
			else if (SystemUtil.SCREEN_RATIO_16_10 < _ratio && _ratio <= SystemUtil.SCREEN_RATIO_3_2)
			{
				gameObject.transform.localPosition = new Vector3 (-11f, 62f);
				gameObject.transform.localScale = new Vector3 (0.85f, 0.85f, 1f);
			}
			else if (SystemUtil.SCREEN_RATIO_3_2 < _ratio && _ratio <= SystemUtil.SCREEN_RATIO_4_3)
			{
				gameObject.transform.localPosition = new Vector3 (-15f, 64f);
				gameObject.transform.localScale = new Vector3 (0.75f, 0.75f, 1f);
				// OnButtonToggle flips the state instead of forcing it, so if the banner is
				// already collapsed this expands it; it also does nothing during a running toggle
				// animation.
				OnButtonToggle();
			}
			else
			{
				gameObject.transform.localPosition = new Vector3 (-15f, 64f);
				gameObject.transform.localScale = new Vector3 (0.7f, 0.7f, 1f);
				OnButtonToggle();
			}
		}


		/// <summary>
		/// Picks one of four paths: 15 or more draws gives a full gauge; a changed count outside
		/// Play Now plays a full bar first; a changed count from Play Now tweens directly; an
		/// unchanged count just tweens to the current progress.
		/// </summary>
		private void SetProgress(bool isPlayNow = false)
		{
			BingoGameData bingoData = CGameManager.Instance.BingoGameData;

			if (bingoData.leftdraws > 0)
			{
				_newMark.SetActive (true);
				_drawSaved.SetActive (true);
				_drawFillTo.SetActive (false);
			}
			else
			{
				_newMark.SetActive (false);
				_drawSaved.SetActive (false);
				_drawFillTo.SetActive (true);
			}

			float ratio = SystemUtil.GetScreenAspectRatio ();
			// progress is read as a percentage, so 40 becomes a fill of 0.4.
			float progress = (float)(bingoData.progress / 100f);
			int percent = (int)bingoData.progress;

			Debug.Log("SetProgress ----------------- lastDraws: " + _lastDrawBalls + " current: " + bingoData.leftdraws + " isPlayNow: " + isPlayNow);

			// At 15 draws the gauge is forced full, and UpdateProgress shows MAX instead of a
			// percentage.
			if (bingoData.leftdraws >= 15) {
				progress = 1.0f;

				_draws.text = bingoData.leftdraws.ToString ();
				UpdateProgressTween (progress, ratio);
			} else {
				if (_lastDrawBalls != bingoData.leftdraws) {
					if (isPlayNow) {
						_draws.text = bingoData.leftdraws.ToString ();
						UpdateProgressTween (progress, ratio);
					} else {
						// Fills the bar from its current value to 1 over one second as a finished
						// gauge cycle, then drops to empty and tweens to the new fraction.
						DOTween.To (() => _progress, x => _progress = x, 1, 1)
							.OnUpdate (() =>
								{
									UpdateProgress (_progress, ratio);
								})
							.OnComplete (() =>
								{
									if(!_toggleShort)
									{
										_cntEff.SetActive(true);
										DOVirtual.DelayedCall(1f, () =>
											{
												_cntEff.SetActive(false);
											});
									}
									_draws.text = bingoData.leftdraws.ToString();
									// Resetting to 0 makes the second tween start from an empty
									// bar.
									_progress = 0;
									UpdateProgressTween(progress, ratio);
								});
					}

					_percentChanged = false;
					// Saved at once, before the tweens finish, so a repeat call during the
					// animation takes the unchanged branch.
					_lastDrawBalls = bingoData.leftdraws;
				} else {
					// Outside Play Now with an unchanged count, the draw label keeps its current
					// text.
					if(isPlayNow)
						_draws.text = bingoData.leftdraws.ToString();
					
					UpdateProgressTween(progress, ratio);
				}
			}
		}

		/// <summary>
		/// Tweens _progress to the target over one second, redraws on every step and plays the
		/// effect animation when done.
		/// </summary>
		private void UpdateProgressTween(float progress, float ratio)
		{
			DOTween.To(() => _progress, x=>_progress=x, progress, 1.0f)
				.OnUpdate(()=>
					{
						UpdateProgress(_progress, ratio);
					}).OnComplete(() =>
					{
						PlayEffectAni();
					});
		}

		/// <summary>
		/// Shows the spin and gauge animation for one second unless the banner is collapsed.
		/// </summary>
		private void PlayEffectAni()
		{
			if (!_toggleShort) {
				_spinEff.SetActive (true);
				_gaugeAni.SetActive (true);
				DOVirtual.DelayedCall (1f, () => {
					_spinEff.SetActive (false);
					_gaugeAni.SetActive (false);
				});
			}
		}

		/// <summary>
		/// Sets both gauge images and truncates the label to a whole percent, for example 0.456
		/// shows 45%.
		/// </summary>
		private void UpdateProgress(float progress, float ratio)
		{
			BingoGameData bingoData = CGameManager.Instance.BingoGameData;

			_gauge.fillAmount = progress;
			_gaugeAdd0.fillAmount = progress;
			int percent = (int)(progress * 100f);
			_percent.text = string.Format ("{0}%", percent);

			if (bingoData.leftdraws >= 15) {
				_percent.text = "MAX";
			}

			// Every ratio band uses the same factor, so a progress of 0.5 lifts the effect 93
			// units.
			float moveY = 0f;
			if (ratio <= SystemUtil.SCREEN_RATIO_16_9)
			{
				moveY = 186 * progress;
			}
			else if(SystemUtil.SCREEN_RATIO_16_9 < ratio && ratio <= SystemUtil.SCREEN_RATIO_16_10)
			{
				moveY = 186 * progress;
			}
			else if(SystemUtil.SCREEN_RATIO_16_10 < ratio && ratio <= SystemUtil.SCREEN_RATIO_3_2)
			{
				moveY = 186 * progress;
			}
			else if(SystemUtil.SCREEN_RATIO_3_2 < ratio && ratio <= SystemUtil.SCREEN_RATIO_4_3)
			{
				moveY = 186 * progress;
			}
			else
			{
				moveY = 186 * progress;
			}

			RectTransform effRect = _gaugeEff.GetComponent<RectTransform> ();
			effRect.anchoredPosition = new Vector2 (0f, moveY);
		}

		/// <summary>
		/// Public refresh that redraws the gauge and consumes the addedNewDraw flag, so the READY
		/// popup opens once per new draw.
		/// </summary>
		public void CheckAllData()
		{
			BingoGameData _bingoData = CGameManager.Instance.BingoGameData;

			SetProgress(false);

			if(_bingoData.addedNewDraw == true)
			{
				_percentChanged = true;
				_bingoData.addedNewDraw = false;

				// Only an exact count of 15 opens the READY popup; higher counts don't.
				if (_bingoData.leftdraws == 15)
				{
					BingoPopup px = CPopupManager.Instance.CreateBingoGamePopup(CTopScene.Instance.PopUI, false);
					px.Init(BingoPopup.Type.READY, null);
					px.SetBingoBanner(this);
					px.Show(CTopScene.Instance.PopUI, true, 0f, null, false);

					CTopScene.Instance.setIsPopupNow(true);
				}
			}

			if ( _bingoData.leftdraws == 0 )
				_newMark.SetActive (false);
			else
				_newMark.SetActive (true);
		}

		/// <summary>
		/// Switches between collapsed and expanded animations; collapsing also hides the spin and
		/// gauge effects at once.
		/// </summary>
		private void OnButtonToggle()
		{
			if (_toggleTrans == true)
				return;

			if (_toggleShort) {

				_toggleAni.Play ("Bingo_Slot_CutShort");

				_toggleTrans = true;
				_toggleShort = false;

				DOVirtual.DelayedCall (0.45f, () =>
					{
						this._toggleTrans = false;
					});
			}
			else
			{
				_toggleAni.Play ("Bingo_Slot_CutLong");

				_toggleTrans = true;
				_toggleShort = true;

				this._spinEff.SetActive(false);
				this._gaugeAni.SetActive(false);

				DOVirtual.DelayedCall (0.30f, () =>
					{
						this._toggleTrans = false;
					});
			}
		}

		/// <summary>
		/// Uses the board matrix already loaded if there is one; otherwise it shows the wait
		/// spinner and requests the data first.
		/// </summary>
		private void OnButtonPlayNow()
		{
			BingoGameData _bingoData = CGameManager.Instance.BingoGameData;
			if (_bingoData.matrix.Count > 0)
			{
				CheckPlayStatus(_bingoData);
			}
			else
			{
				CTopScene.Instance.ShowWaitSpinner (true);
				CWebProtocol.BingoGame (16).Call (okRequestCallback, errRequestCallback, false);
			}
		}

		private void okRequestCallback (JsonData data)
		{
			CTopScene.Instance.ShowWaitSpinner (false);
			BingoGameData _bingoData = CGameManager.Instance.BingoGameData;
			_bingoData.SetJsonData (data);

			CheckPlayStatus (_bingoData);
		}

		/// <summary>
		/// A failed request only hides the spinner, so the board doesn't open.
		/// </summary>
		private void errRequestCallback(string data)
		{
			CTopScene.Instance.ShowWaitSpinner (false);
		}

		/// <summary>
		/// Opens the board, linked back to this banner, while the event is started; otherwise opens
		/// the OOPS popup. Either way it marks a popup as open.
		/// </summary>
		private void CheckPlayStatus(BingoGameData bingoData)
		{
			if (bingoData.isStart)
			{
				BingoGame bx = CPopupManager.Instance.CreateBingoGameBoard(CTopScene.Instance.PopUI, false);
				bx.SetBingoBanner(this);
				bx.SetPlayCallback(OnPlayCallback);

				bx.Show(CTopScene.Instance.PopUI, true, 0f, null, false);
			}
			else
			{
				BingoPopup px = CPopupManager.Instance.CreateBingoGamePopup(CTopScene.Instance.PopUI, false);
				px.Init(BingoPopup.Type.OOPS, null);

				px.Show(CTopScene.Instance.PopUI, true, 0f, null, false);
			}

			CTopScene.Instance.setIsPopupNow(true);
		}

		/// <summary>
		/// Called back by the board; isPlayNow true updates the draw label at once and skips the
		/// full-bar animation.
		/// </summary>
		public void OnPlayCallback(bool resp)
		{
			SetProgress (true);
		}
	}
}
