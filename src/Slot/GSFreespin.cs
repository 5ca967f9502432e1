/*
 * Shows the jackpot popup in a gold or a silver variant, with a counter that runs up to the win.
 * GSGame calls SetText first, which starts the jackpot music and the count. It then calls Show(3,
 * ...), which hides every button and either reveals the panel after a 1-second coin effect or
 * reveals it at once through init. When the counter finishes, GSEffectWinOnComplete replaces the
 * skip button with OK or Collect, plus Close. Hide resets the shared state and hands control back
 * through CGame.onEndEffect. Update also calls Hide once fLife seconds have passed.
 */
using UnityEngine;
using System;
using LitJson;
using DG.Tweening;

namespace SytaTo.Slot
{
	public class GSFreespin : MonoBehaviour
	{
		/// <summary>
		/// Set in Start; Skip, SetText and Show all dereference it, so Start must run before any of
		/// them is called.
		/// </summary>
		private static GSFreespin instance;

		public GameObject GoldJackpot;
		public GameObject SilverJackpot;

		public GameObject CoinEffect;
		/// <summary>
		/// Show only acts on 3; the stored value is then used by getBigWinPay, BigwinType and
		/// onEndEffect.
		/// </summary>
		int Type = -1;

		/// <summary>
		/// Seconds since the popup was last reset; Update calls Hide once this passes fLife.
		/// </summary>
		float fAge;
		float fLife = 5.0f;

		Tween JackpotPopupDelay;

		/// <summary>
		/// Static and shared by every caller. Start creates it with format "#,##0" and range 0 to
		/// 10000000000000, and its completion message goes to GSEffectWinOnComplete on this object.
		/// </summary>
		public static BEImgNumber2 GoldWinText;
		public ImageFont GoldCountText;

		public static BEImgNumber2 SilverWinText;
		public ImageFont SilverCountText;

		public GameObject GoldOKButton;
		public GameObject GoldSkipButton;
		public GameObject GoldCollectButton;
		public GameObject GoldCloseButton;

		public GameObject SilverOKButton;
		public GameObject SilverSkipButton;
		public GameObject SilverCollectButton;
		public GameObject SilverCloseButton;

		private float countTime;
		private bool _isGold;

		/// <summary>
		/// isJackpot stays true from jackpotInit until the first handled skip or Hide. isDelaySkip
		/// is true when the panel was shown with no delay, and while it is set _skip ignores the
		/// active popup.
		/// </summary>
		private bool isJackpot;
		private bool isDelaySkip;

		// Use this for initialization
		void Start ()
		{
			isDelaySkip = false;
			instance = this;
			// Deactivating itself here means Update does not tick until jackpotInit activates the
			// object again.
			gameObject.SetActive (false);
			GoldJackpot.SetActive(false);
			SilverJackpot.SetActive(false);

			GoldWinText = new BEImgNumber2(BEImgNumber2.IncType.VALUE, "#,##0", 0, 10000000000000, 0);
			GoldWinText.AddUIText(GoldCountText);
			GoldWinText.SetReceiver(this.gameObject, "GSEffectWinOnComplete");

			SilverWinText = new BEImgNumber2(BEImgNumber2.IncType.VALUE, "#,##0", 0, 10000000000000, 0);
			SilverWinText.AddUIText(SilverCountText);
			SilverWinText.SetReceiver(this.gameObject, "GSEffectWinOnComplete");
		}

		// Update is called once per frame
		void Update ()
		{
			fAge += Time.deltaTime;
			if (fAge > fLife) {
				Hide ();
			}
		}

		public static void Skip ()
		{
			instance._skip ();
		}

		/// <summary>
		/// GSGame calls this 2 seconds before Show, so the count is already running while the popup
		/// waits.
		/// </summary>
		public static void SetText (float time = 0f, bool isGold = false)
		{
			SoundPlayer.Instance.SoundPlayByName ("Jackpot BGM", 0.0f, true);
			instance._setText (time, isGold);
		}

		public static void Show (int type, float time = 0f, bool isGold = false, bool isdelay = true)
		{
			if (type == 3) {
				instance.jackpotInit (type, time, isGold, isdelay);
			}
		}

		private void jackpotInit (int type, float time = 0f, bool isGold = false, bool isdelay = true)
		{
			isJackpot = true;
			fAge = 0;
			fLife = 60.0f;
			_isGold = isGold;
			Type = type;
			countTime = time;
			gameObject.SetActive (true);
			CoinEffect.SetActive (false);
			GoldCloseButton.SetActive (false);
			GoldCollectButton.SetActive (false);
			GoldOKButton.SetActive (false);
			GoldSkipButton.SetActive (false);
			SilverCloseButton.SetActive (false);
			SilverCollectButton.SetActive (false);
			SilverOKButton.SetActive (false);
			SilverSkipButton.SetActive (false);

			// The tween is kept so that _skip can kill it and call init straight away.
			if (isdelay) {
				isDelaySkip = false;
				CoinEffect.SetActive (true);
				JackpotPopupDelay = DOVirtual.DelayedCall (1.0f, () => {
					instance.init (type, time, isGold);
				}, true);		
			} else {
				isDelaySkip = true;
				instance.init (type, time, isGold);
			}
		}

		public void _setText (float time, bool isGold = false)
		{
			// Type is whatever the latest jackpotInit stored.
			ulong gameWin = CSlot.Instance.getBigWinPay (Type);
			if (isGold) {
				GoldWinText.ChangeTo (gameWin, time);
			} else {
				SilverWinText.ChangeTo (gameWin, time);
			}
		}

		public void init (int type, float time = 0f, bool isGold = false)
		{
		
			fAge = 0;
			gameObject.SetActive (true);
			SpinData obj = CGameManager.Instance.CurrentSpinData;
			
			if (Type == 3) {
				fLife = 60.0f;
				SoundPlayer.Instance.SoundPlayByName ("Jackpot popup", 0.0f, false);
				if (isGold) {
					GoldJackpot.SetActive(true);
					GoldSkipButton.SetActive(true);
				} else {
					SilverJackpot.SetActive(true);
					SilverSkipButton.SetActive(true);
				}
			}


		}

		/// <summary>
		/// onEndEffect is called last because GSGame restarts the music and resets the jackpot
		/// counters there.
		/// </summary>
		public void Hide ()
		{
			SpinData obj = CGameManager.Instance.CurrentSpinData;
			fAge = 0;
			fLife = 60.0f;
			isJackpot = false;
			isDelaySkip = false;
			GoldJackpot.SetActive(false);
			SilverJackpot.SetActive(false);
			gameObject.SetActive (false);
			SoundPlayer.Instance.SoundStopByName ("Jackpot BGM");
			GoldWinText.HideText();
			SilverWinText.HideText();
			CGame.Instance.onEndEffect (Type);
		}

		public void onSkip ()
		{
			CSlot.Instance.SkipResult ();
			SoundPlayer.Instance.SoundPlayByName ("Click", 0.0f, false);
		}

		/// <summary>
		/// A handled skip calls SkipCount, which jumps the counter to its final value. Clearing
		/// isJackpot makes any later skip a no-op. If the popup object is still inactive, GSGame's
		/// 2-second delay is pending, so the popup is shown without delay instead.
		/// </summary>
		public void _skip ()
		{

			if (!((GSSlot)CSlot.Instance).isJackpot)
				return;
			
			if (this.gameObject.activeSelf) {

				if (isJackpot && !isDelaySkip) {
					isJackpot = false;

					if (_isGold) {
						if (!GoldJackpot.activeSelf) {	
							// Kill(false) drops the pending call without running it, so init runs
							// only once.
							JackpotPopupDelay.Kill (false);
							init(Type, countTime, true);

						} 
						GoldWinText.SkipCount ();
					} else {
						if (!SilverJackpot.activeSelf) {	
							JackpotPopupDelay.Kill (false);
							init(Type, countTime, false);

						} 
						SilverWinText.SkipCount ();
					}
					SoundPlayer.Instance.SoundStopByName ("Jackpot BGM");
					SoundPlayer.Instance.SoundPlayByName ("JackpotWinEnd", 0.0f, false);
				}
			} else {
				
				((GSGame)CGame.Instance).skipDelayJackpotPopup ();

				if (((GSSlot)CSlot.Instance).isGoldJackpot) {
					GoldWinText.SkipCount ();
				} else {
					SilverWinText.SkipCount ();
				}
				SoundPlayer.Instance.SoundStopByName ("Jackpot BGM"); 
			}
		}

		/// <summary>
		/// A fresh GUID is used as the transaction id, and Hide runs at once without waiting for
		/// the reply.
		/// </summary>
		public void Collect()
		{
			int GameKind = CGameManager.Instance.GameKind;
			String transactionId = Guid.NewGuid().ToString();
			string gamewin = ((GSSlot)CSlot.Instance).GameWin.ToString();

			CWebProtocol.FiveClicker("bigwin", transactionId, gamewin).Call(okWebFeedCallback, errWebCallBack);
			Hide();
		}

		public void onClose()
		{
			Hide();
		}

		void okWebFeedCallback (JsonData data)
		{
			string proto = JsonWrapper.GetString(data, "proto");
			string isvalid = JsonWrapper.GetString(data, "is_valid");
			// Returns early only when both checks fail; a proto of "daily_bonus" or an is_valid of
			// "ok" is enough to continue.
			if (proto != "daily_bonus" && isvalid != "ok") {
				return;
			}
			string reward_key = JsonWrapper.GetString(data, "reward_key");
			long reward_pay = JsonWrapper.GetLong(data, "reward_pay");
			int fbPay = JsonWrapper.GetInt(data, "person");

			int type = CSlot.Instance.BigwinType(Type);
			ulong pay = 0;

			pay = ((GSSlot)CSlot.Instance).GameWin;

			int GameKind = CGameManager.Instance.GameKind;
			ShareOG.SendOpenGraph("Jackpot", GameKind, pay, Type, fbPay, reward_pay, reward_key);
		}
			
		void errWebCallBack (String obj)
		{
			CProtocolManager.Instance.CheckProtocolStatus (obj);
		}

		/// <summary>
		/// Guests get the OK button and other users get Collect. Close appears on both panels.
		/// </summary>
		public void GSEffectWinOnComplete()
		{
			Debug.Log("GSEffectWinOnCompleteGSEffectWinOnCompleteGSEffectWinOnComplete");
			if (GameUser.Instance.IsGuest()) {
				if (_isGold) {
					GoldOKButton.SetActive (true);
				} else {
					SilverOKButton.SetActive (true);
				}
			} else {
				if (_isGold) {
					GoldCollectButton.SetActive (true);
				} else {
					SilverCollectButton.SetActive (true);
				}
			}
			GoldCloseButton.SetActive (true);
			SilverCloseButton.SetActive (true);
			GoldSkipButton.SetActive (false);
			SilverSkipButton.SetActive (false);
		}
	}
}
