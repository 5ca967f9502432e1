/*
 * Drives the bonus win popup for this slot. ShowCoin starts counting up the pay, and after
 * PopupDelay seconds it reveals the popup with a coin effect and one of four count markers. When
 * the count finishes, EffectWinOnComplete swaps the Skip button for Close plus either OK for
 * guests or Collect for others. Collect sends the win to the server, and Hide closes everything
 * and tells CGame the effect has ended. The static Show, ShowCoin and Skip methods forward to the
 * instance captured in Start, so Start must have run before any of them is called.
 */
using System;
using UnityEngine;
using LitJson;
using DG.Tweening;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class ALLSFreespin : MonoBehaviour
    {

		/// <summary>
		/// Set in Start; the static entry points at the bottom go through it.
		/// </summary>
		private static ALLSFreespin instance;
		/// <summary>
		/// Seconds since init or since the popup was revealed; it drives the auto-hide and the
		/// Space key delay in Update.
		/// </summary>
		private float fAge;

		/// <summary>
		/// Becomes true 0.5 seconds after the count completes, and only then does Space collect.
		/// </summary>
		private bool isCollect = false;
		/// <summary>
		/// Holds the four markers named "4" to "7"; popup type t shows index t - 1.
		/// </summary>
		private GameObject[] JackpotCountArr;
		public float PopupDelay = 2.0f;
		ImageFont TotalWin;
		public static BEImgNumber2 WinText;

		private GameObject collectBtnObject;
		private GameObject okBtnObject;
		private GameObject closeBtnObject;
		private GameObject SkipBtnObject;

		private GameObject CoinEFF_Low;
		private GameObject CoinEFF_High;
		private GameObject LightEFF;

		/// <summary>
		/// Pay fetched by _setText, then shown by the counter and sent by SendOG and the open graph
		/// share.
		/// </summary>
		public UInt64 ogPay;
		private int coinType = 0;

		private bool isSkip = false;
		bool isPlaySound = false;

		/// <summary>
		/// Pending delayed reveal; _skip kills it so the reveal is not run a second time later.
		/// </summary>
		private Tween EffectPopupDelay;

		/// <summary>
		/// Stays -1 while no popup is pending; _skip acts only when this is above 0, and Hide
		/// resets it.
		/// </summary>
		int _jackpotType = -1;

		private int Type = -1;
        /// <summary>
        /// The popup hides itself after this many seconds without being closed.
        /// </summary>
        private float fLife =60f;
        /// <summary>
        /// Space collects only once the popup is older than this.
        /// </summary>
        private float fSpcae = 2.5f;
        
        void Start()
        {
			instance = this;

			// Slot order matters: index 0 is marker "4" and index 3 is marker "7", which matches
			// the type - 1 lookup in _ShowJackpotPopup.
			JackpotCountArr = new GameObject[4];
			var JackpotCount = ObjectUtil.Find(gameObject,"JackpotCount");
			JackpotCountArr[0] = ObjectUtil.Find(JackpotCount,"4");
			JackpotCountArr[1] = ObjectUtil.Find(JackpotCount,"5");
			JackpotCountArr[2] = ObjectUtil.Find(JackpotCount,"6");
			JackpotCountArr[3] = ObjectUtil.Find(JackpotCount,"7");
            collectBtnObject = ObjectUtil.Find(gameObject, "CollectBT");
			closeBtnObject = ObjectUtil.Find(gameObject, "CloseBT");
			okBtnObject = ObjectUtil.Find(gameObject, "OKBT");
			SkipBtnObject = ObjectUtil.Find(gameObject, "SkipBT");

			collectBtnObject.SetActive(false);
			closeBtnObject.SetActive(false);
			okBtnObject.SetActive(false);
			SkipBtnObject.SetActive(false);

			// OK and Close both go to OnClose, so the guest OK button closes without sending
			// anything.
			closeBtnObject.GetComponent<Button>().onClick.AddListener(OnClose);
			okBtnObject.GetComponent<Button>().onClick.AddListener(OnClose);
			collectBtnObject.GetComponent<Button>().onClick.AddListener(OnCollect);
			SkipBtnObject.GetComponent<Button>().onClick.AddListener(onSkip);

			CoinEFF_Low = ObjectUtil.Find(gameObject, "CoinEFF_Low");
			CoinEFF_High = ObjectUtil.Find(gameObject, "CoinEFF_High");
			LightEFF = ObjectUtil.Find(gameObject, "LightEFF");
			TotalWin = ObjectUtil.Find(gameObject,"TotalWin").GetComponent<ImageFont>();

			// Counter formatted with thousands separators, from 0 up to 10^13.
			WinText = new BEImgNumber2(BEImgNumber2.IncType.VALUE, "#,##0", 0, 10000000000000, 0);
			WinText.AddUIText(TotalWin);
			// Registers this object and EffectWinOnComplete as the counter's receiver, which is
			// how the buttons appear once counting ends.
			WinText.SetReceiver(gameObject, "EffectWinOnComplete");

			CoinEFF_Low.SetActive(false);
			CoinEFF_High.SetActive(false);
			LightEFF.SetActive(false);

			// Starts hidden. Update does not run on an inactive object, so fAge only advances
			// while the popup is shown.
			this.gameObject.SetActive(false);
        }

		public void onSkip()
		{
			SingletonMonoBehaviour<CSlot>.Instance.SkipResult();
			SoundPlayer.Instance.SoundPlayByName("Click");
		}

        private void Update()
        {
            fAge += Time.deltaTime;

            // Auto-closes after fLife seconds. Hide also calls CGame.onEndEffect, so a forgotten
            // popup still releases the game.
            if (fAge > fLife)
            {
                Hide();
            }

			if (Input.GetKeyUp(KeyCode.Space) && fAge>fSpcae && isCollect)
			{
				OnCollect();
			}

		}

        /// <summary>
        /// Stores Type, which _setText and Hide use later, and restarts the age clock. The type 7
        /// branch repeats the activation.
        /// </summary>
        public void init(int type)
        {
            fAge = 0;
			Type = type;

			this.gameObject.SetActive(true);

			if(Type == 7)
			{
				//Show
				this.gameObject.SetActive(true);

			}
            
        }

		/// <summary>
		/// Starts the count first, then hides the popup until the delayed reveal. The type argument
		/// is not read here; the amount comes from the Type set by init.
		/// </summary>
		void _ShowCoin(int type, float time = 0, int jackpotType = -1)
		{
			_setText(time);
			_jackpotType = jackpotType;

			// Clears the skip and sound flags so a new round can skip again and play its popup
			// sound once.
			isSkip = false;
			isPlaySound = false;

			this.gameObject.SetActive(false);
			for (int i = 0; i < JackpotCountArr.Length; i++)
			{
				JackpotCountArr[i].SetActive(false);
			}
			
			collectBtnObject.SetActive(false);
			closeBtnObject.SetActive(false);
			okBtnObject.SetActive(false);
			SkipBtnObject.SetActive(false);

			// Looping background sound that Hide stops.
			SoundPlayer.Instance.SoundPlayByName("EffectBGM", 0, true);

			// The final true makes the delay ignore Time.timeScale.
			EffectPopupDelay = DOVirtual.DelayedCall(PopupDelay, delegate ()
			{
				_ShowJackpotPopup(jackpotType);
			}, true);
		}

		public void _setText(float time)
		{
			// Type is -1 until init has run.
			ogPay = SingletonMonoBehaviour<CSlot>.Instance.getBigWinPay(Type);

			WinText.ChangeTo(ogPay, time);
		}


		void _ShowJackpotPopup(int type)
        {
			// Stops the win, jackpot and count sounds before the popup sound plays.
			StopBGM();

			this.gameObject.SetActive(true);

			// Restarts the clock, so the 60 second auto-hide and the 2.5 second Space delay count
			// from the reveal.
			fAge = 0;

			// isPlaySound stops the sound from playing again when a skip reveals the popup a
			// second time.
			if (SoundPlayer.Instance.CheckByName("Jackpot popup") && !isPlaySound)
			{
				SoundPlayer.Instance.SoundPlayByName("Jackpot popup");
				isPlaySound = true;
			}

			isCollect = false;
			showSkipBtn();
			// Types 3 and 4 get the high coin effect. Example: BonusValue 6 maps to type 3 in
			// ALLSGame, which gives CoinEFF_High and marker "6".
			if (type > 2)
			{
				CoinEFF_High.SetActive(true);
				CoinEFF_Low.SetActive(false);
			}
			else
			{
				CoinEFF_Low.SetActive(true);
				CoinEFF_High.SetActive(false);
			}
			LightEFF.SetActive(true);
			for (int i = 0; i < JackpotCountArr.Length; i++)
			{
				// A type of 0 or below matches no index, so all markers stay hidden.
				if (((type-1) == i))
				{
					JackpotCountArr[i].SetActive(true);
				}
				else
				{
					JackpotCountArr[i].SetActive(false);
				}
			}
        }

		void showSkipBtn()
		{
			// After a skip the button stays hidden, even when the popup is revealed again.
			if (isSkip)
			{
				return;
			}

			SkipBtnObject.SetActive(true);
		}

		void StopBGM()
		{
			SoundPlayer.Instance.SoundStopByName("Win_BGM");
			SoundPlayer.Instance.SoundStopByName("Jackpot BGM");
			SoundPlayer.Instance.SoundStopByName("BigWinCount");
		}

		public void _CoinHide(bool isbigwin = true)
		{
			CoinEFF_Low.SetActive(false);
			CoinEFF_High.SetActive(false);
			LightEFF.SetActive(false);

			// coinType stays 0, so the slot always receives 0 here.
			SingletonMonoBehaviour<CSlot>.Instance.onEndCoinEffect(coinType);
		}

		public void EffectWinOnComplete()
		{
			_CoinHide();

			SkipBtnObject.SetActive(false);

			// Close is always offered. Guests get OK, which only closes; other players get
			// Collect, which also reports the win.
			closeBtnObject.SetActive(true);
			if (GameUser.Instance.IsGuest())
			{
				okBtnObject.SetActive(true);

			}
			else
			{
				collectBtnObject.SetActive(true);
				
			}


			// Space collection opens 0.5 seconds after the buttons appear.
			DOVirtual.DelayedCall(0.5f, delegate ()
            {
				setCollect();


            });
        }

		void setCollect()
		{
			isCollect = true;
		}
        public void _show(int type)
        {
            init(type);

        }

        public void OnClose()
        {
            Hide();
        }

		public void OnCollect()
		{
			// The value from BigwinType is passed on, but SendOG builds its request only from
			// ogPay.
			int og = SingletonMonoBehaviour<CSlot>.Instance.BigwinType(Type);

			SendOG(og);

			Hide();
		}

		public void SendOG(int type)
        {
			int GameKind = CGameManager.Instance.GameKind;
			// A new GUID is generated on every call and sent with the pay.
			string UID = System.Guid.NewGuid().ToString();
			string pay = ogPay.ToString();
			CWebProtocol.FiveClicker("bigwin", UID, pay).Call(okWebFeedCallback, errWebCallBack);
		}
		private void okWebFeedCallback(JsonData data)
		{

			string proto = JsonWrapper.GetString(data, "proto");
			string is_valid = JsonWrapper.GetString(data, "is_valid");

			// Returns only when proto differs from "daily_bonus" and is_valid differs from "ok";
			// if either check passes, the share goes ahead.
			if (proto != "daily_bonus" && is_valid != "ok")
				return;

			string currentplugin = JsonWrapper.GetString(data, "reward_key");
			long current = JsonWrapper.GetLong(data, "reward_pay");
			int person = JsonWrapper.GetInt(data, "person");
			// kind is set to 4, so the share is always sent with the "Jackpot" label.
			int kind = 4;
			int gtype = CGameManager.Instance.GameKind;
			if (kind == 4)
				ShareOG.SendOpenGraph("Jackpot", gtype, ogPay, kind, person, current, currentplugin);
			else
				ShareOG.SendOpenGraph("Big Win", gtype, ogPay, kind, person, current, currentplugin);
		}
		private void errWebCallBack(string obj)
		{
			// Failures are passed to the protocol manager to handle.
			CProtocolManager.Instance.CheckProtocolStatus(obj);
		}

		public void Hide()
        {
            SoundPlayer.Instance.SoundStopByName("Win_BGM");

			SoundPlayer.Instance.SoundStopByName("EffectBGM");

			WinText.HideText();

			this.gameObject.SetActive(false);
            // In ALLSGame this clears Slot.InEffectPopup, which releases the slot from the popup.
            SingletonMonoBehaviour<CGame>.Instance.onEndEffect(Type);
			collectBtnObject.SetActive(false);
			closeBtnObject.SetActive(false);
			okBtnObject.SetActive(false);
			SkipBtnObject.SetActive(false);

			// Resetting this makes a later Skip do nothing until ShowCoin runs again.
			_jackpotType = -1;
        }

		public void _skip()
		{
			// Acts once per round, and only when a jackpot type was given. It shows the popup at
			// once and jumps the counter to its end, which then triggers EffectWinOnComplete.
			if (!isSkip && _jackpotType > 0)
			{
				isSkip = true;

				EffectPopupDelay.Kill();
				_ShowJackpotPopup(_jackpotType);

				WinText.SkipCount();
			}
		}

		
		public static void Show(int type)
		{
			instance._show(type);
		}

		public static void ShowCoin(int type, float time = 0, int jackpotType = -1)
		{
			instance._ShowCoin(type, time, jackpotType);
		}
		public static void Skip()
		{
			instance._skip();
		}
	}
}
