/*
 * Runs a three-choice "pick me" mystery gift in one popup with three panels: a free panel, a paid
 * panel and a heart-gift popup. Init(GiftClaim, …) opens the free panel, and Init(long, …) opens
 * the popup. Picking a box reveals the server-granted _payCoin under it and random decoy values
 * under the other two. Collecting updates the balance and, four seconds later, swaps to the paid
 * panel. There, OnButtonPurchase starts a store purchase, OnPayResult has the server confirm it,
 * and a valid reply re-arms the three boxes with the new reward. _type records the active panel,
 * which decides how the close button is wired and which decoy table is used.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SytaTo
{
	public class MyteryGiftLayer : CPopupLayer
	{
		public delegate void MoreCollectCallback(bool rv);

		public delegate void OnEventEntryCallback(PointerEventData data);

		private enum ButtonIndex
		{
			Left = 0,
			Center = 1,
			Right = 2
		}

		private enum GiftType
		{
			Free = 0,
			Purchase = 1,
			Popup = 2
		}

		private const string LOG_TAG = "MyteryGiftLayer";

		/// <summary>
		/// Decoy amounts for the free panel. The real reward comes from _payCoin, never from this
		/// table.
		/// </summary>
		private int[] _giftFree = new int[] { 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000, 10000 };

		/// <summary>
		/// Decoy amounts for the paid panel, read by GetPickCoinPurchase in the same way as
		/// _giftFree.
		/// </summary>
		private int[] _giftPurcahse = new int[] { 5000, 7500, 10000, 12500, 15000, 17500, 20000, 22500, 25000, 27500, 30000, 32500, 35000, 100000 };

		private GameObject _normal;

		private GameObject _coinImages;

		private GameObject _popup;

		private GameObject _partLight;

		private GameObject _partStar;

		private Button _collectBtn;

		private Button _purchaseBtn;

		private Button _collectAndPurchaseBtn;

		private GameObject _purchase;

		private GameObject _collectAndGet;

		private GameObject _pickmeOn;

		private GameObject _pickmeOnCenter;

		private GameObject _pickmeOnLeft;

		private GameObject _pickmeOnRight;

		private GameObject _pickmeOff;

		private GameObject _pickmeOffCenter;

		private GameObject _pickmeOffLeft;

		private GameObject _pickmeOffRight;

		/// <summary>
		/// Set by InitNormal, InitPurchase or InitPopup, so it always names the panel most recently
		/// shown.
		/// </summary>
		private MyteryGiftLayer.GiftType _type;

		private string _productId = string.Empty;

		/// <summary>
		/// Balance passed to SetCoinBalance when a reward is collected; it comes from the claim
		/// response or from a validated payment.
		/// </summary>
		private long _userCoin;

		/// <summary>
		/// Reward shown under the chosen box. It is reset to 0 after collecting, so a second
		/// collect does not push the balance again.
		/// </summary>
		private long _payCoin;

		private long _heartCount;

		private CLobbyScene _lobbyScene;

		private PaymentHeartGift _payGift;

		/// <summary>
		/// Stays true until a box is picked on the paid panel. OnPayResult uses it after a cancel
		/// to restore either the lone purchase button or the collect/purchase pair.
		/// </summary>
		private bool _firstPurchase = true;

		/// <summary>
		/// Set while a store purchase is in flight so repeated purchase clicks are ignored;
		/// OnPayResult and both web callbacks clear it.
		/// </summary>
		private bool _buyFlag;

		private bool _buyPick;

		private string _buyProductId;

		private string _buyRequestId;

		private float _deltaButtonAni;

		private Button _randPickBtn;

		private MyteryGiftLayer.MoreCollectCallback _moreCollectCallback;

		public void SetMoreCollectCallback(MyteryGiftLayer.MoreCollectCallback callback)
		{
			_moreCollectCallback = callback;
		}

		public MyteryGiftLayer()
		{
		}

		private void Start()
		{
			CTopScene instance = CTopScene.Instance;
			CPaymentCheck.Instance.SetPurchaseResultLayer(instance.SysUI, instance.purchaseWaitingLayer);
			// okWebPaymentCallback parses into this object, so it must exist before a payment
			// result comes back.
			_payGift = new PaymentHeartGift();
		}

		protected override void OnInit()
		{
		}

		protected override void OnShowAfter()
		{
			ShowBG(false);
		}

		/// <summary>
		/// Looks up BT_Close inside the panel matching _type. On the free panel, closing counts as
		/// collecting and the button starts hidden until a box is picked; on the other panels it
		/// collects and hides the layer. Existing listeners are removed first, so switching panels
		/// does not stack handlers.
		/// </summary>
		protected override void SetCloseClickListerner()
		{
			GameObject panel = null;
			if (_type == MyteryGiftLayer.GiftType.Free)
			{
				panel = _normal;
			}
			else if (_type == MyteryGiftLayer.GiftType.Purchase)
			{
				panel = _purchase;
			}
			else if (_type == MyteryGiftLayer.GiftType.Popup)
			{
				panel = _popup;
			}
			_closeBtn = ObjectUtil.Find(panel, "BT_Close");
			if (_closeBtn != null)
			{
				_btnClose = _closeBtn.GetComponent<Button>();
				if (_btnClose != null)
				{
					_btnClose.onClick.RemoveAllListeners();
					if (_type == MyteryGiftLayer.GiftType.Free)
					{
						_btnClose.onClick.AddListener(new UnityEngine.Events.UnityAction(OnButtonCollect));
					}
					else
					{
						_btnClose.onClick.AddListener(new UnityEngine.Events.UnityAction(OnButtonCollectAndClose));
					}
					if (_type == MyteryGiftLayer.GiftType.Free)
					{
						_btnClose.gameObject.SetActive(value: false);
					}
					else
					{
						_btnClose.gameObject.SetActive(value: true);
					}
				}
			}
		}

		public void Init(long heartCount, CLobbyScene lobbyScene)
		{
			_heartCount = heartCount;
			_lobbyScene = lobbyScene;
			Init();
			ShowPopupLayer();
		}

		public void Init()
		{
			_normal = ObjectUtil.Find(base.gameObject, "Normal");
			_purchase = ObjectUtil.Find(base.gameObject, "Get");
			_popup = ObjectUtil.Find(base.gameObject, "Mystery_PopUp");
			_partLight = ObjectUtil.Find(base.gameObject, "Particle_Light");
			_partStar = ObjectUtil.Find(base.gameObject, "Particle_Star");
		}

		/// <summary>
		/// Starts the free flow. _firstPurchase and _buyPick are reset here, so a reused layer
		/// starts clean.
		/// </summary>
		public void Init(GiftClaim resp, CLobbyScene lobbyScene)
		{
			_firstPurchase = true;
			_buyPick = false;
			_userCoin = resp.userCoin;
			_payCoin = resp.payCoin;
			_lobbyScene = lobbyScene;
			Init();
			ShowNormalLayer();
		}

		/// <summary>
		/// The three boxes get click handlers, while the "off" copies stay hidden until a pick
		/// shows the two boxes that were not chosen.
		/// </summary>
		private void InitNormal()
		{
			_type = MyteryGiftLayer.GiftType.Free;
			_coinImages = ObjectUtil.Find(_normal, "Image_Font_All");
			_coinImages.SetActive(value: false);
			_pickmeOn = ObjectUtil.Find(_normal, "Pick_Me_On");
			_pickmeOnCenter = ObjectUtil.Find(_pickmeOn, "Pick_Me_Center");
			_pickmeOnLeft = ObjectUtil.Find(_pickmeOn, "Pick_Me_Left");
			_pickmeOnRight = ObjectUtil.Find(_pickmeOn, "Pick_Me_Right");
			InitPickMeOn(_pickmeOnCenter, MyteryGiftLayer.ButtonIndex.Center);
			InitPickMeOn(_pickmeOnLeft, MyteryGiftLayer.ButtonIndex.Left);
			InitPickMeOn(_pickmeOnRight, MyteryGiftLayer.ButtonIndex.Right);
			_pickmeOff = ObjectUtil.Find(_normal, "Pick_Me_Off");
			_pickmeOffCenter = ObjectUtil.Find(_pickmeOff, "Pick_Me_Center");
			_pickmeOffLeft = ObjectUtil.Find(_pickmeOff, "Pick_Me_Left");
			_pickmeOffRight = ObjectUtil.Find(_pickmeOff, "Pick_Me_Right");
			_pickmeOff.SetActive(value: false);
			_collectBtn = ObjectUtil.Find(_normal, "Collect").GetComponent<Button>();
			_collectBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(OnButtonCollect));
			_collectBtn.interactable = true;
			_collectBtn.gameObject.SetActive(value: false);
			SetCloseClickListerner();
		}

		private void InitPopup()
		{
			_type = MyteryGiftLayer.GiftType.Popup;
			Text countText = ObjectUtil.Find(_popup, "TextCount").GetComponent<Text>();
			countText.text = _heartCount.ToString();
			// Each heart is worth a fixed 200000 coins, so 3 hearts display as "600,000" with the
			// "##,##0" format.
			long coins = _heartCount * 200000;
			ImageFont coinFont = ObjectUtil.Find(_popup, "Image_Font").GetComponent<ImageFont>();
			coinFont.text = coins.ToString("##,##0");
			Button collectButton = ObjectUtil.Find(_popup, "Collect").GetComponent<Button>();
			collectButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnButtonSendOk));
			SetCloseClickListerner();
		}

		/// <summary>
		/// The spinner stays up until one of the two callbacks hides it. Either way the layer is
		/// hidden, and only a successful reply opens the lobby inbox.
		/// </summary>
		private void OnButtonSendOk()
		{
			CTopScene.Instance.ShowWaitSpinner(true);
			CWebProtocol.GiftBonus("gift_recv").Call(delegate(JsonData data)
			{
				okWebPopupCallback(data);
			}, delegate(string obj)
			{
				errWebPopupCallBack(obj);
			}, false);
		}

		public void okWebPopupCallback(JsonData data)
		{
			CTopScene.Instance.ShowWaitSpinner(false);
			CWebProtocolParser.ParseFacebookGiftRecv(data);
			Hide();
			_lobbyScene.OnButtonInbox();
		}

		public void errWebPopupCallBack(string obj)
		{
			CTopScene.Instance.ShowWaitSpinner(false);
			Hide();
		}

		/// <summary>
		/// Mirrors InitNormal, but the boxes are set up with init false, so they cannot be clicked
		/// until a paid purchase succeeds and okWebPaymentCallback re-arms them. Both the lone
		/// Collect button and the CollectAndGet pair lead to OnButtonPurchase or to
		/// collect-and-close.
		/// </summary>
		private void InitPurchase()
		{
			_type = MyteryGiftLayer.GiftType.Purchase;
			_coinImages = ObjectUtil.Find(_purchase, "Image_Font_All");
			_coinImages.SetActive(value: false);
			_pickmeOn = ObjectUtil.Find(_purchase, "Pick_Me_On");
			_pickmeOnCenter = ObjectUtil.Find(_pickmeOn, "Pick_Me_Center");
			_pickmeOnLeft = ObjectUtil.Find(_pickmeOn, "Pick_Me_Left");
			_pickmeOnRight = ObjectUtil.Find(_pickmeOn, "Pick_Me_Right");
			InitPickMeOn(_pickmeOnCenter, MyteryGiftLayer.ButtonIndex.Center, init: false);
			InitPickMeOn(_pickmeOnLeft, MyteryGiftLayer.ButtonIndex.Left, init: false);
			InitPickMeOn(_pickmeOnRight, MyteryGiftLayer.ButtonIndex.Right, init: false);
			_pickmeOff = ObjectUtil.Find(_purchase, "Pick_Me_Off");
			_pickmeOffCenter = ObjectUtil.Find(_pickmeOff, "Pick_Me_Center");
			_pickmeOffLeft = ObjectUtil.Find(_pickmeOff, "Pick_Me_Left");
			_pickmeOffRight = ObjectUtil.Find(_pickmeOff, "Pick_Me_Right");
			_pickmeOff.SetActive(value: false);
			_purchaseBtn = ObjectUtil.Find(_purchase, "Collect").GetComponent<Button>();
			_purchaseBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(OnButtonPurchase));
			_purchaseBtn.gameObject.SetActive(value: true);
			_collectAndGet = ObjectUtil.Find(_purchase, "CollectAndGet");
			_collectBtn = ObjectUtil.Find(_collectAndGet, "Collect").GetComponent<Button>();
			_collectBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(OnButtonCollectAndClose));
			_collectBtn.interactable = true;
			_collectBtn.gameObject.SetActive(value: true);
			_collectAndPurchaseBtn = ObjectUtil.Find(_collectAndGet, "Purchase").GetComponent<Button>();
			_collectAndPurchaseBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(OnButtonPurchase));
			_collectAndPurchaseBtn.gameObject.SetActive(value: true);
			_collectAndGet.SetActive(value: false);
			SetCloseClickListerner();
		}

		/// <summary>
		/// Each Show method deactivates the other two panels before initialising its own, so only
		/// one panel is ever visible.
		/// </summary>
		private void ShowNormalLayer()
		{
			_partLight.SetActive(value: true);
			_partStar.SetActive(value: false);
			_purchase.SetActive(value: false);
			_popup.SetActive(value: false);
			InitNormal();
			_normal.SetActive(value: true);
		}

		private void ShowPopupLayer()
		{
			_partLight.SetActive(value: false);
			_partStar.SetActive(value: false);
			_normal.SetActive(value: false);
			_purchase.SetActive(value: false);
			InitPopup();
			_popup.SetActive(value: true);
		}

		private void ShowPurchaseLayer()
		{
			_partLight.SetActive(value: true);
			_partStar.SetActive(value: false);
			_normal.SetActive(value: false);
			_popup.SetActive(value: false);
			InitPurchase();
			_purchase.SetActive(value: true);
			SoundPlayer.Instance.SoundPlayByName("HeartGiftPopup");
		}

		/// <summary>
		/// The cast to PointerEventData holds for pointer event types such as the PointerEnter used
		/// here, because the EventSystem passes pointer data for them.
		/// </summary>
		private void AddEventTriggerEntry(EventTrigger trigger, EventTriggerType type, MyteryGiftLayer.OnEventEntryCallback call)
		{
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = type;
			entry.callback.AddListener(delegate(BaseEventData data)
			{
				call((PointerEventData)data);
			});
			trigger.triggers.Add(entry);
		}

		/// <summary>
		/// When init is true, the box gets a hover sound and a click handler. The EventTrigger null
		/// check keeps a second hover entry from being added when okWebPaymentCallback re-arms a
		/// box that already has one. When init is false, the Button component is disabled.
		/// </summary>
		private void InitPickMeOn(GameObject pick, MyteryGiftLayer.ButtonIndex index, bool init = true)
		{
			pick.SetActive(value: true);
			SetPickMeBeforeAfter(pick, bf: true, af: false);
			Button button = pick.GetComponent<Button>();
			if (init)
			{
				EventTrigger eventTrigger = pick.GetComponent<EventTrigger>();
				if (eventTrigger == null)
				{
					eventTrigger = pick.AddComponent<EventTrigger>();
					AddEventTriggerEntry(eventTrigger, EventTriggerType.PointerEnter, OnPointerEnter);
				}
				button.onClick.AddListener(delegate
				{
					OnButtonPickMeOn(index);
				});
				button.enabled = true;
			}
			else
			{
				button.enabled = false;
			}
		}

		public void OnPointerEnter(PointerEventData data)
		{
			SoundPlayer.Instance.SoundPlayByName("HeartGiftOver");
		}

		/// <summary>
		/// Switches a box between its unopened (Before) and opened (After) looks. Opening also
		/// plays the smoke, sets the Animator "Normal" flag and disables the Button, so the chosen
		/// box cannot be picked twice.
		/// </summary>
		private void SetPickMeBeforeAfter(GameObject pick, bool bf, bool af)
		{
			GameObject before = ObjectUtil.Find(pick, "Before");
			GameObject after = ObjectUtil.Find(pick, "After");
			GameObject smoke = ObjectUtil.Find(pick, "Click_Smoke");
			before.SetActive(bf);
			after.SetActive(af);
			if (af)
			{
				smoke.SetActive(value: true);
				Animator animator = pick.GetComponent<Animator>();
				animator.SetBool("Normal", value: true);
				Button button = pick.GetComponent<Button>();
				button.enabled = false;
			}
			else
			{
				smoke.SetActive(value: false);
			}
		}

		private void SetPickMeOnActive(bool center, bool left, bool right)
		{
			_pickmeOnCenter.SetActive(center);
			_pickmeOnLeft.SetActive(left);
			_pickmeOnRight.SetActive(right);
		}

		private void SetPickMeOffActive(bool center, bool left, bool right)
		{
			_pickmeOffCenter.SetActive(center);
			_pickmeOffLeft.SetActive(left);
			_pickmeOffRight.SetActive(right);
		}

		/// <summary>
		/// Unity's integer Random.Range excludes its upper bound, so the index runs from 0 to
		/// Length-2. The loop redraws until the value differs from the real reward, so a decoy
		/// never matches it; for example, with payCoin 2000, index 2 is redrawn.
		/// </summary>
		private string GetPickCoinFree(long payCoin)
		{
			int lastIndex = _giftFree.Length - 1;
			int index = UnityEngine.Random.Range(0, lastIndex);
			long coin = _giftFree[index];
			while (coin == payCoin)
			{
				index = UnityEngine.Random.Range(0, lastIndex);
				coin = _giftFree[index];
			}
			return coin.ToString("##,##0");
		}

		/// <summary>
		/// Same draw as GetPickCoinFree, but using the paid table.
		/// </summary>
		private string GetPickCoinPurchase(long payCoin)
		{
			int lastIndex = _giftPurcahse.Length - 1;
			int index = UnityEngine.Random.Range(0, lastIndex);
			long coin = _giftPurcahse[index];
			while (coin == payCoin)
			{
				index = UnityEngine.Random.Range(0, lastIndex);
				coin = _giftPurcahse[index];
			}
			return coin.ToString("##,##0");
		}

		/// <summary>
		/// The chosen slot shows payCoin and the other two get independent decoys, which may equal
		/// each other. For example, Left with payCoin 5000 might show "5,000" on the left, "12,500"
		/// in the centre and "20,000" on the right. The type check means the decoys follow the
		/// active panel.
		/// </summary>
		private void SetPickMeCoins(MyteryGiftLayer.ButtonIndex index, long payCoin, GameObject coinImages)
		{
			ImageFont centerFont = ObjectUtil.Find(coinImages, "Image_Font_Center").GetComponent<ImageFont>();
			ImageFont leftFont = ObjectUtil.Find(coinImages, "Image_Font_Left").GetComponent<ImageFont>();
			ImageFont rightFont = ObjectUtil.Find(coinImages, "Image_Font_Right").GetComponent<ImageFont>();
			centerFont.text = "0";
			leftFont.text = "0";
			rightFont.text = "0";
			switch (index)
			{
			case MyteryGiftLayer.ButtonIndex.Center:
				centerFont.text = payCoin.ToString("##,##0");
				if (_type == MyteryGiftLayer.GiftType.Free)
				{
					leftFont.text = GetPickCoinFree(payCoin);
					rightFont.text = GetPickCoinFree(payCoin);
				}
				else
				{
					leftFont.text = GetPickCoinPurchase(payCoin);
					rightFont.text = GetPickCoinPurchase(payCoin);
				}
				break;
			case MyteryGiftLayer.ButtonIndex.Left:
				leftFont.text = payCoin.ToString("##,##0");
				if (_type == MyteryGiftLayer.GiftType.Free)
				{
					centerFont.text = GetPickCoinFree(payCoin);
					rightFont.text = GetPickCoinFree(payCoin);
				}
				else
				{
					centerFont.text = GetPickCoinPurchase(payCoin);
					rightFont.text = GetPickCoinPurchase(payCoin);
				}
				break;
			case MyteryGiftLayer.ButtonIndex.Right:
				rightFont.text = payCoin.ToString("##,##0");
				if (_type == MyteryGiftLayer.GiftType.Free)
				{
					leftFont.text = GetPickCoinFree(payCoin);
					centerFont.text = GetPickCoinFree(payCoin);
				}
				else
				{
					leftFont.text = GetPickCoinPurchase(payCoin);
					centerFont.text = GetPickCoinPurchase(payCoin);
				}
				break;
			}
		}

		/// <summary>
		/// Reveals the result. The "on" layer keeps only the chosen box, and the "off" layer shows
		/// the other two. The collect controls appear, and the close button, which was hidden on
		/// the free panel, becomes visible. _coinImages must already belong to the current panel,
		/// which InitNormal or InitPurchase ensures.
		/// </summary>
		private void OnButtonPickMeOn(MyteryGiftLayer.ButtonIndex index)
		{
			SoundPlayer.Instance.SoundPlayByName("HeartGiftSelect");
			_pickmeOff.SetActive(value: true);
			_coinImages.SetActive(value: true);
			_partStar.SetActive(value: true);
			SetPickMeCoins(index, _payCoin, _coinImages);
			if (_type == MyteryGiftLayer.GiftType.Free)
			{
				_collectBtn.gameObject.SetActive(value: true);
				_collectBtn.interactable = true;
			}
			else if (_type == MyteryGiftLayer.GiftType.Purchase)
			{
				_purchaseBtn.gameObject.SetActive(value: false);
				// Marks that a pick has happened, so a later cancelled purchase restores the
				// collect/purchase pair instead of the single purchase button.
				_firstPurchase = false;
				_collectAndGet.SetActive(value: true);
				_collectBtn.gameObject.SetActive(value: true);
				_collectBtn.interactable = true;
				_collectAndPurchaseBtn.gameObject.SetActive(value: true);
			}
			_btnClose.gameObject.SetActive(value: true);
			switch (index)
			{
			case MyteryGiftLayer.ButtonIndex.Center:
				SetPickMeOnActive(center: true, left: false, right: false);
				SetPickMeOffActive(center: false, left: true, right: true);
				SetPickMeBeforeAfter(_pickmeOnCenter, bf: false, af: true);
				break;
			case MyteryGiftLayer.ButtonIndex.Left:
				SetPickMeOnActive(center: false, left: true, right: false);
				SetPickMeOffActive(center: true, left: false, right: true);
				SetPickMeBeforeAfter(_pickmeOnLeft, bf: false, af: true);
				break;
			case MyteryGiftLayer.ButtonIndex.Right:
				SetPickMeOnActive(center: false, left: false, right: true);
				SetPickMeOffActive(center: true, left: true, right: false);
				SetPickMeBeforeAfter(_pickmeOnRight, bf: false, af: true);
				break;
			}
		}

		/// <summary>
		/// Disabling the button first blocks repeat clicks during the four-second delay. The
		/// balance is pushed only while a reward is pending, and then the lobby gift and inbox
		/// counters are refreshed.
		/// </summary>
		private void OnButtonCollect()
		{
			_collectBtn.interactable = false;
			if (_payCoin > 0)
			{
				CTopScene.Instance.SetCoinBalance(_userCoin, 0.0, 1f, true);
				_payCoin = 0L;
			}
			if (_lobbyScene != null)
			{
				_lobbyScene.SetGiftCount();
				_lobbyScene.SetInboxCount();
			}
			DOVirtual.DelayedCall(4f, delegate
			{
				ShowPurchaseLayer();
			});
		}

		/// <summary>
		/// Hides with Hide(false) and fires the more-collect callback at most once, because the
		/// callback is cleared after it is invoked.
		/// </summary>
		private void OnButtonCollectAndClose()
		{
			OnButtonCollect();
			Hide(false);
			if (_moreCollectCallback != null)
			{
				_moreCollectCallback(true);
				_moreCollectCallback = null;
			}
		}

		private void OnButtonCollectAndPurchase()
		{
			_collectBtn.interactable = false;
			if (_payCoin > 0)
			{
				CTopScene.Instance.SetCoinBalance(_userCoin, 0.0, 1f, true);
				_payCoin = 0L;
			}
			DOVirtual.DelayedCall(4f, delegate
			{
				ShowPurchaseLayer();
			});
		}

		/// <summary>
		/// Only an is_valid of "ok" continues the flow. It loads the new balance and reward, hides
		/// the revealed values and re-arms all three boxes with click handlers for a fresh pick.
		/// Any other reply hides the layer.
		/// </summary>
		private void okWebPaymentCallback(JsonData data)
		{
			_buyFlag = false;
			_buyPick = false;
			_payGift.SetJsonData(data);
			if (_payGift.is_valid == "ok")
			{
				_userCoin = _payGift.usercoin;
				_payCoin = _payGift.paycoin;
				_buyPick = true;
				_pickmeOff.SetActive(value: false);
				_coinImages.SetActive(value: false);
				InitPickMeOn(_pickmeOnCenter, MyteryGiftLayer.ButtonIndex.Center);
				InitPickMeOn(_pickmeOnLeft, MyteryGiftLayer.ButtonIndex.Left);
				InitPickMeOn(_pickmeOnRight, MyteryGiftLayer.ButtonIndex.Right);
				_purchaseBtn.gameObject.SetActive(value: false);
				_collectBtn.interactable = false;
				_collectBtn.gameObject.SetActive(value: false);
				_collectAndGet.SetActive(value: false);
			}
			else
			{
				Hide(false);
			}
		}

		/// <summary>
		/// Resets the purchase state and the buttons, then hides the layer and passes the error
		/// string to CheckProtocolStatus.
		/// </summary>
		private void errWebCallBack(string obj)
		{
			_buyFlag = false;
			_buyPick = false;
			_closeBtn.SetActive(value: true);
			_purchaseBtn.gameObject.SetActive(value: false);
			_collectBtn.gameObject.SetActive(value: true);
			_collectBtn.interactable = true;
			_collectAndPurchaseBtn.gameObject.SetActive(value: true);
			Hide();
			CProtocolManager.Instance.CheckProtocolStatus(obj);
		}

		/// <summary>
		/// A successful purchase with a payment record is confirmed with the server by payid before
		/// any reward is shown. A cancel restores the close button and the controls suited to the
		/// pick state. Any other result takes the error path with "ERROR".
		/// </summary>
		public void OnPayResult(StoreResultCode res, CPayment pay)
		{
			_buyFlag = false;
			if (pay != null && res == StoreResultCode.Success)
			{
				CWebProtocol.Payment_GiftLucky(pay.payid).Call(delegate(JsonData data)
				{
					okWebPaymentCallback(data);
				}, delegate(string obj)
				{
					errWebCallBack(obj);
				}, false);
			}
			else if (res == StoreResultCode.Cancel)
			{
				_closeBtn.SetActive(value: true);
				if (_firstPurchase)
				{
					_purchaseBtn.gameObject.SetActive(value: true);
				}
				else
				{
					_collectBtn.gameObject.SetActive(value: true);
					_collectBtn.interactable = true;
					_collectAndPurchaseBtn.gameObject.SetActive(value: true);
				}
			}
			else
			{
				errWebCallBack("ERROR");
			}
		}

		/// <summary>
		/// Hiding the close button and setting _buyFlag keep the layer open and stop a second
		/// purchase until OnPayResult answers. The result handler is registered before BuyProductID
		/// is called, so it is in place when the store reports back.
		/// </summary>
		public void OnButtonPurchase()
		{
			if (_buyFlag)
			{
				return;
			}
			SoundPlayer.Instance.SoundPlayByName("CommonPurchaseClick");
			_purchaseBtn.gameObject.SetActive(value: false);
			_closeBtn.SetActive(value: false);
			_buyFlag = true;
			_productId = "0000200";
			CPaymentCheck.Instance.BuyProductId = _productId;
			CPaymentCheck.Instance.PayType = PayType.HeartGift;
			CPaymentCheck.Instance.SetOnPayResult(OnPayResult);
			CStoreManager.Instance.BuyProductID(_productId);
		}
	}
}
