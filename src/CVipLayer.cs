/*
 * Builds two popups for a player's VIP grade, where grades run in steps of ten from 10 to 110.
 * Each grade is shown by activating the child object named after that number and hiding its
 * siblings. CVipLayer wires everything once in Start: the status progress, a paged benefit board,
 * and three toggle tabs that each reveal one of the MyCard, FAQ and Benefit layers. The board and
 * the benefit layer both move by arrow buttons or by a drag that ends in one arrow step, and each
 * move updates the arrows' interactable flags. CVipStatusUpLayer shows the current card and the
 * next grade's bonus when opened and requests the VIP claim from the server. On collect it logs
 * the claimed bonus and passes the coin total on before hiding.
 */
namespace SytaTo
{
	using System;
	using DG.Tweening;
	using LitJson;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class CVipLayer : CPopupLayer
    {
		/// <summary>
		/// Typed handler for the pointer events that AddEventTriggerEntry registers; the drag
		/// handlers of both scrolling views match it.
		/// </summary>
		public delegate void OnEventEntryCallback(PointerEventData data);

		private GameObject	_coupon			= null;
		private GameObject 	_status 		= null;
		private GameObject	_benefitBoard	= null;
		private GameObject	_mycardLayer	= null;
		private GameObject	_faqLayer		= null;
		private GameObject	_benefitLayer	= null;

		private PageView	_benefitBoardPageView	= null;
		private ScrollRect	_benefitScrollRect		= null;
		private Button		_btnBenefitLayerLeft	= null;
		private Button		_btnBenefitLayerRight	= null;
		private Button 		_btnBenefitBoardLeft 	= null;
		private Button 		_btnBenefitBoardRight 	= null;
		private Text		_benefitVip				= null;
		private Text		_benefitStatus			= null;
		private Text		_benefitTimely			= null;
		private Text		_benefitInviteGift 		= null;
		private Text		_benefitFriendGift 		= null;
		private Toggle		_mycardCheck			= null;
		private Toggle		_faqCheck				= null;
		private Toggle		_benefitCheck			= null;

		/// <summary>
		/// Screen x of the pointer when a drag on the benefit layer began; OnEndDragBenefitLayer
		/// compares the end x with it to pick a direction. _posDragBenefitBoard does the same for
		/// the board.
		/// </summary>
		private float		_posDragBenefitLayer	= 0f;
		private float		_posDragBenefitBoard	= 0f;


		private void AddEventTriggerEntry(EventTrigger trigger, EventTriggerType type, OnEventEntryCallback call)
		{
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = type;
			// EventTrigger passes every listener a BaseEventData, so the lambda casts it to
			// PointerEventData; the drag events registered here carry pointer data, so the cast
			// holds for them.
			entry.callback.AddListener((data) => { call((PointerEventData)data); });
			// Appends to the trigger's existing entries, so registering the same event type twice
			// adds a second listener.
			trigger.triggers.Add(entry);
		}

		protected override void OnHide()
		{
			SoundPlayer.Instance.SoundPlayByName("CommonButtonClick", 0.0f);
	
			// Turning a toggle off fires its onValueChanged listener, so the matching tab layer is
			// hidden too and the popup reopens with no tab selected. The null checks cover a hide
			// before Start has looked the toggles up.
			if(_mycardCheck != null)
				_mycardCheck.isOn = false;

			if(_faqCheck != null)
				_faqCheck.isOn = false;

			if(_benefitCheck != null)
				_benefitCheck.isOn = false;
		}

		void Start() 
		{
			InitCoupon();
			InitMyCardStatus();
			InitBenefitBoard();
			InitToggleButton();
			// The three tab layers are all found under the child named Layer. The toggle listeners
			// wired just before use these layer fields, so both steps must finish before any tab
			// is clicked.
			GameObject layer = ObjectUtil.Find(this.gameObject, "Layer");
			InitMyCardLayer(layer);
			InitFAQLayer(layer);
			InitBenefitLayer(layer);
		}


		//
		// Benefit : Layer 관련
		//
		private void InitBenefitLayer(GameObject layer)
		{
			VipData		vip = CGameManager.Instance.VipData;

			_benefitLayer = ObjectUtil.Find(layer, "Benefit");
			GameObject benefits = ObjectUtil.Find(_benefitLayer, "Benefits");
			_benefitScrollRect = benefits.GetComponent<ScrollRect>();
			GameObject cards = ObjectUtil.Find(benefits, "BenefitLayerCard");

			// spc becomes the scroll position of the card for the player's grade. It grows by 0.1
			// for each card found after the one named 10, so with cards 10, 20 and 30 present, a
			// grade of 30 scrolls to 0.2.
			float spc = 0f;
			for(int i = 10; i < 120; i += 10)
			{
				string name = string.Format("{0}", i);
				GameObject card = ObjectUtil.Find(cards, name);
				if(card == null)
					continue;

				if(i > 10)
					spc += 0.1f;
				

				GameObject myStatus =  ObjectUtil.Find(card, "MyStatus");
				// Only the card matching the grade gets its MyStatus marker and sets the starting
				// scroll position; a grade with no card leaves the scroll where it was.
				if(vip.grade == i)
				{
					_benefitScrollRect.horizontalNormalizedPosition = spc;
					myStatus.SetActive(true);
				}
				else
				{
					myStatus.SetActive(false);
				}
			}

			// A drag on the list also triggers one arrow step when it ends, chosen by the
			// direction of travel.
			EventTrigger triggerBenefitLayer = benefits.AddComponent<EventTrigger>();
			AddEventTriggerEntry(triggerBenefitLayer, EventTriggerType.BeginDrag, new OnEventEntryCallback(OnBeginDragBenefitLayer));
			AddEventTriggerEntry(triggerBenefitLayer, EventTriggerType.EndDrag, new OnEventEntryCallback(OnEndDragBenefitLayer));

			_btnBenefitLayerLeft 	= ObjectUtil.Find(_benefitLayer, "BT_ArrowL").GetComponent<Button>();
			_btnBenefitLayerRight = ObjectUtil.Find(_benefitLayer, "BT_ArrowR").GetComponent<Button>();
			_btnBenefitLayerLeft.onClick.AddListener(OnButtonBenefitLayerLeft);
			_btnBenefitLayerRight.onClick.AddListener(OnButtonBenefitLayerRight);
		}

		public void OnBeginDragBenefitLayer(PointerEventData data)
		{
			_posDragBenefitLayer = data.position.x;
		}
		
		public void OnEndDragBenefitLayer(PointerEventData data)
		{
			// A pointer that ended further right than it began pulled the content right, which
			// pages toward the left end; an equal x counts as a move to the right.
			if(data.position.x > _posDragBenefitLayer)
				OnButtonBenefitLayerLeft();
			else
				OnButtonBenefitLayerRight();
		}

		public void OnButtonBenefitLayerLeft()
		{
			SoundPlayer.Instance.SoundPlayByName("ArrowLeft", 0.0f);

			// Steps 0.6 of the normalized range, where 0 is the left end. From 0.4 the target -0.2
			// is below zero, so the view tweens to 0 in 0.3s and the left arrow is disabled; from
			// 0.8 it tweens to 0.2 in 0.5s and both arrows stay enabled.
			float pos = _benefitScrollRect.horizontalNormalizedPosition - 0.6f;
			if(pos < 0f)
			{
				_benefitScrollRect.DOHorizontalNormalizedPos(0.0f, 0.3f);
				_btnBenefitLayerLeft.interactable  = false;
				_btnBenefitLayerRight.interactable = true;
				return;
			}

			if(_benefitScrollRect.horizontalNormalizedPosition > 0f)
			{
				_benefitScrollRect.DOHorizontalNormalizedPos(pos, 0.5f);
				_btnBenefitLayerLeft.interactable = true;
				_btnBenefitLayerRight.interactable = true;
			}
			else
			{
				_benefitScrollRect.DOHorizontalNormalizedPos(0.0f, 0.3f);
				_btnBenefitLayerLeft.interactable  = false;
				_btnBenefitLayerRight.interactable = true;
			}
		}

		public void OnButtonBenefitLayerRight()
		{
			SoundPlayer.Instance.SoundPlayByName("ArrowRight", 0.0f);

			// Mirror of the left step toward 1, the right end: from 0.7 the target 1.3 clamps to 1
			// and disables the right arrow, while from 0.2 it tweens to 0.8.
			float pos = _benefitScrollRect.horizontalNormalizedPosition + 0.6f;
			if(pos > 1f)
			{
				_benefitScrollRect.DOHorizontalNormalizedPos(1.0f, 0.3f);
				_btnBenefitLayerRight.interactable = false;
				_btnBenefitLayerLeft.interactable = true;
				return;
			}

			if(_benefitScrollRect.horizontalNormalizedPosition < 1f)
			{
				_benefitScrollRect.DOHorizontalNormalizedPos(pos, 0.5f);
				_btnBenefitLayerRight.interactable = true;
				_btnBenefitLayerLeft.interactable  = true;
			}
			else
			{
				_benefitScrollRect.DOHorizontalNormalizedPos(1.0f, 0.3f);
				_btnBenefitLayerRight.interactable = false;
				_btnBenefitLayerLeft.interactable  = true;
			}
		}


		//
		// My Card : Layer 관련
		//
		private void InitMyCardLayer(GameObject layer)
		{
			VipData vip = CGameManager.Instance.VipData;

			_mycardLayer = ObjectUtil.Find(layer, "MyCard");
			GameObject card = ObjectUtil.Find(_mycardLayer, "MyCard");

			// Only the card face named after the player's grade stays active.
			for(int i = 10; i < 120; i += 10)
			{
				string name = string.Format("{0}", i);
				GameObject obj = ObjectUtil.Find(card, name);
				if(obj == null)
					continue;

				if(vip.grade == i)
				{
					obj.SetActive(true);
				}
				else
				{
					obj.SetActive(false);
				}
			}

			GameObject date = ObjectUtil.Find(_mycardLayer, "ValidDate");
			Text validValue = ObjectUtil.Find(date, "ValidValue").GetComponent<Text>();
			validValue.text = vip.card_expiry_human;

			Text number = ObjectUtil.Find(_mycardLayer, "CardNumber").GetComponent<Text>();
			number.text = vip.card_no;

			Text myName = ObjectUtil.Find(_mycardLayer, "CardName").GetComponent<Text>();
			myName.text = GameUser.Instance.Name.ToUpper();

			Image profilePic = ObjectUtil.Find(_mycardLayer, "ProfilePic").GetComponent<Image>();
			// The image arrives through a callback, and a null texture leaves the current sprite
			// shown. Otherwise the whole texture becomes a sprite with a centred pivot, set as
			// overrideSprite so the image's own sprite is kept underneath.
			CImageManager.Instance.LoadFriendImage(GameUser.Instance.Id, profilePic, (string img, Image target, Texture2D texture)=>
			{
				if(texture != null)
					target.overrideSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			});
		}

		//
		// FAQ : Layer 관련
		//
		private void InitFAQLayer(GameObject layer)
		{
			_faqLayer = ObjectUtil.Find(layer, "FAQ");
		}



		//
		// Benefit : Toggle 버튼 관련
		//
		private void InitToggleButton()
		{
			GameObject	toggle	= ObjectUtil.Find(this.gameObject, "Toggle");

			// Each toggle acts as one tab. Its handler turns the other two off, so at most one of
			// the three layers is shown.
			_mycardCheck = ObjectUtil.Find(toggle, "MyCard").GetComponent<Toggle>();
			_mycardCheck.onValueChanged.AddListener(OnMyCardCheck);

			_faqCheck = ObjectUtil.Find(toggle, "FAQ").GetComponent<Toggle>();
			_faqCheck.onValueChanged.AddListener(OnFaqCheck);

			_benefitCheck = ObjectUtil.Find(toggle, "Benefit").GetComponent<Toggle>();
			_benefitCheck.onValueChanged.AddListener(OnBenefitCheck);
		}

		//
		// Benefit : Board 관련
		//
		private void InitBenefitBoard()
		{
			VipData		vip = CGameManager.Instance.VipData;

			_benefitBoard = ObjectUtil.Find(this.gameObject, "Benefit");
			GameObject card = ObjectUtil.Find(_benefitBoard, "Card");

			_benefitBoardPageView = card.GetComponent<PageView>();
			_benefitBoardPageView.Init();

			// Grades map to pages by tens: grade 30 gives pageIndex 3 and the zero-based page 2.
			// In the loop, PageList[i-1] gets the My label when i equals pageIndex and Next when i
			// is one more, so grade 30 marks PageList[2] as My and PageList[3] as Next.
			int pageIndex = vip.grade / 10;
			int currentIndex = pageIndex - 1;
			_benefitBoardPageView.ScrollToPage(currentIndex, false, 0.2f);

			for(int i = 1; i < _benefitBoardPageView.PageList.Count; i++)
			{
				GameObject page = _benefitBoardPageView.PageList[i-1];
				GameObject my = ObjectUtil.Find(page.gameObject, "My");
				GameObject next = ObjectUtil.Find(page.gameObject, "Next");

				my.SetActive(false);
				next.SetActive(false);

				if(pageIndex == i)
				{
					my.SetActive(true);
				}
				else if(pageIndex + 1 == i)
				{
					next.SetActive(true);
				}
			}


			EventTrigger trigger = card.AddComponent<EventTrigger>();
			AddEventTriggerEntry(trigger, EventTriggerType.BeginDrag, new OnEventEntryCallback(OnBeginDragBenefitBoard));
			AddEventTriggerEntry(trigger, EventTriggerType.EndDrag, new OnEventEntryCallback(OnEndDragBenefitBoard));


			GameObject detail = ObjectUtil.Find(_benefitBoard, "BenefitDetail");
			_benefitVip 				= ObjectUtil.Find(detail, "VIPCoupon").GetComponent<Text>();
			_benefitStatus 			= ObjectUtil.Find(detail, "StatusBonus").GetComponent<Text>();
			_benefitTimely 			= ObjectUtil.Find(detail, "TimelyBonus").GetComponent<Text>();
			_benefitInviteGift		= ObjectUtil.Find(detail, "InviteGift").GetComponent<Text>();
			_benefitFriendGift		= ObjectUtil.Find(detail, "FriendGift").GetComponent<Text>();

			// The detail text starts out describing the player's own grade.
			SetBenefitBoardDetailInfo(vip.grade);

			_btnBenefitBoardLeft 		= ObjectUtil.Find(_benefitBoard, "BT_ArrowL").GetComponent<Button>();
			_btnBenefitBoardRight	 	= ObjectUtil.Find(_benefitBoard, "BT_ArrowR").GetComponent<Button>();
			_btnBenefitBoardLeft.onClick.AddListener(OnButtonBenefitBoardLeft);
			_btnBenefitBoardRight.onClick.AddListener(OnButtonBenefitBoardRight);
		}

		private void SetBenefitBoardDetailInfo(int grade)
		{
			// Grades above 90 leave the previous detail text in place, and so does a grade with no
			// VipInfoData.
			if(grade > 90)
				return;

			VipGradeData vipInfo = CGameManager.Instance.VipGradeData;
			VipInfoData vip = vipInfo.GetVipInfo(grade);
			if(vip != null)
			{
				_benefitVip.text = "COMING SOON";
				// A zero bonus shows a dash, while a zero time bonus is still formatted as a
				// number.
				if(vip.bonus == 0)
					_benefitStatus.text = "-";
				else
					_benefitStatus.text 		= new BigNumber(vip.bonus).ToString("N0");

				_benefitTimely.text 		= new BigNumber(vip.time_bonus).ToString("N0");	

				// The pattern groups thousands, so 1500 shows as 1,500 with the current culture's
				// separator; zero or negative limits show 0.
				if(vip.invite_limit > 0)
					_benefitInviteGift.text = string.Format("{0:##,##0}", vip.invite_limit);
				else
					_benefitInviteGift.text = "0";

				if(vip.gift_limit > 0)
					_benefitFriendGift.text = string.Format("{0:##,##0}", vip.gift_limit);
				else
					_benefitFriendGift.text = "0";
			}
		}

		public void OnBeginDragBenefitBoard(PointerEventData data)
		{
			_posDragBenefitBoard = data.position.x;
		}
		
		public void OnEndDragBenefitBoard(PointerEventData data)
		{
			if(data.position.x > _posDragBenefitBoard)
				OnButtonBenefitBoardLeft();
			else
				OnButtonBenefitBoardRight();
		}

		public void OnButtonBenefitBoardLeft()
		{
			SoundPlayer.Instance.SoundPlayByName("ArrowLeft", 0.0f);

			// Page index and grade differ by one step of ten: moving from page 3 to page 2 shows
			// details for grade 30. At page 0 or below the left arrow is disabled and the right
			// arrow keeps its state.
			int current = _benefitBoardPageView.CurrentIndex - 1;
			_benefitBoardPageView.ScrollToPage(current, false, 0.2f);

			int pageView = (current + 1) * 10;
			SetBenefitBoardDetailInfo(pageView);

			if(current <= 0)
			{
				_btnBenefitBoardLeft.interactable = false;
			}
			else
			{
				_btnBenefitBoardLeft.interactable = true;
				_btnBenefitBoardRight.interactable = true;
			}
		}

		public void OnButtonBenefitBoardRight()
		{
			SoundPlayer.Instance.SoundPlayByName("ArrowRight", 0.0f);

			// Uses the same index-to-grade mapping as the left step. The right arrow is disabled
			// once the new index reaches GetPageCount; otherwise both arrows are enabled.
			int current = _benefitBoardPageView.CurrentIndex + 1;
			_benefitBoardPageView.ScrollToPage(current, false, 0.2f);

			int pageView = (current + 1) * 10;
			SetBenefitBoardDetailInfo(pageView);

			int pageCount = _benefitBoardPageView.GetPageCount();
			if(pageCount <= current)
			{
				_btnBenefitBoardRight.interactable = false;
			}
			else
			{
				_btnBenefitBoardRight.interactable = true;
				_btnBenefitBoardLeft.interactable = true;
			}
		}



		//
		// Status 관련
		//
		private void InitMyCardStatus()
		{
			VipData		vip = CGameManager.Instance.VipData;
			_status = ObjectUtil.Find(this.gameObject, "Status");
			
			GameObject desc = ObjectUtil.Find(_status, "MyCardStatus");
			for(int i = 10; i < 120; i += 10)
			{
				string name = string.Format("{0}", i);
				GameObject card = ObjectUtil.Find(desc, name);
				if(card == null)
					continue;

				if(vip.grade == i)
				{
					card.SetActive(true);
				}
				else
				{
					card.SetActive(false);
				}
			}


			// The second row shows the card of the grade ten above the player's, matched the same
			// way as the current one.
			int nextGrade = vip.grade + 10;
			GameObject nextCard = ObjectUtil.Find(_status, "NextCardStatus");
			for(int i = 10; i < 120; i += 10)
			{
				string name = string.Format("{0}", i);
				GameObject card = ObjectUtil.Find(nextCard, name);
				if(card == null)
					continue;

				if(nextGrade == i)
				{
					card.SetActive(true);
				}
				else
				{
					card.SetActive(false);
				}
			}


			
			// The bar fill is points divided by the threshold VipGradeTable returns for the next
			// grade, so 500 points against 2000 gives 0.25. A threshold of zero or less leaves the
			// bar empty and shows / 0.
			float status = vip.point;
			float max	 = VipGradeTable.GetVipGrade(nextGrade);
			float percentage = 0.0f;

			if(max > 0)
				percentage = status / max;

			GameObject point = ObjectUtil.Find(_status, "PointProgress");
			Text nowStatus = ObjectUtil.Find(point, "NowStatusValue").GetComponent<Text>();

			Text totalStatus = ObjectUtil.Find(point, "TotalStatusValue").GetComponent<Text>();
			Image bar = ObjectUtil.Find(point, "Bar").GetComponent<Image>();

			// Zero or negative points print as 0.
			if(status > 0)
				nowStatus.text = string.Format("{0:##,##0}", status);
			else
				nowStatus.text = "0";

			if(max > 0)
				totalStatus.text = string.Format("/ {0:##,##0}", max);
			else
				totalStatus.text = "/ 0";

			bar.fillAmount = percentage;
		}



		//
		// Coupon 관련
		//
		private void InitCoupon()
		{
			VipData		vip = CGameManager.Instance.VipData;

			_coupon = ObjectUtil.Find(this.gameObject, "Coupon");
			GameObject button = ObjectUtil.Find(_coupon, "BT_Coupon");
			Button bt = button.GetComponent<Button>();
			bt.onClick.AddListener(OnButtonCoupon);
		}

		public void OnButtonCoupon()
		{
			// Only gives click feedback; the coupon button does nothing else here.
			SoundPlayer.Instance.SoundPlayByName("CommonButtonClick", 0.0f);
		}


		//
		// Check 
		//
		public void OnMyCardCheck(bool isOn)
		{
			// Turning this toggle on turns the other two off, which runs their handlers; the
			// SetActive calls below also hide their layers directly.
			if(isOn)
			{
				SoundPlayer.Instance.SoundPlayByName("CommonButtonClick", 0.0f);

				_mycardLayer.SetActive(true);

				_faqCheck.isOn = false;
				_benefitCheck.isOn = false;
				
				_faqLayer.SetActive(false);
				_benefitLayer.SetActive(false);
			}
			else
			{
				_mycardLayer.SetActive(false);
			}
		}

		public void OnFaqCheck(bool isOn)
		{
			if(isOn)
			{
				SoundPlayer.Instance.SoundPlayByName("CommonButtonClick", 0.0f);
				
				_faqLayer.SetActive(true);

				_mycardCheck.isOn = false;
				_benefitCheck.isOn = false;
				
				_mycardLayer.SetActive(false);
				_benefitLayer.SetActive(false);
			}
			else
			{
				_faqLayer.SetActive(false);
			}
		}

		public void OnBenefitCheck(bool isOn)
		{
			if(isOn)
			{
				SoundPlayer.Instance.SoundPlayByName("CommonButtonClick", 0.0f);
				
				_benefitLayer.SetActive(true);

				_mycardCheck.isOn = false;
				_faqCheck.isOn = false;
				
				_mycardLayer.SetActive(false);
				_faqLayer.SetActive(false);
			}
			else
			{
				_benefitLayer.SetActive(false);
			}
		}
	}





	/// <summary>
	/// Popup shown for a VIP grade change: opening it starts a claim request, and closing it
	/// reports the claimed bonus.
	/// </summary>
	public class CVipStatusUpLayer : CPopupLayer
	{
		private ImageFont	_rewardNum	= null;
		private bool		_isShared	= false;

		/// <summary>
		/// Created up front so OnButtonClose can read bonus even if the claim reply never arrived;
		/// the value is then whatever a new VipClaimData holds.
		/// </summary>
		private VipClaimData	_vipClaim			= new VipClaimData();
		
		protected override void OnShow()
		{
			// Init runs before the request, so the card, reward and point text come from the
			// locally held VipData and not from the claim reply.
			Init();

			CWebProtocol.VipClaim().Call(okWebEnterCallback, errWebEnterCallBack, false);
		}

		private void Init()
		{
			VipData vip = CGameManager.Instance.VipData;
			VipGradeData vipInfo = CGameManager.Instance.VipGradeData;
			
			// The reward shown is the bonus of the grade ten above the current one, while the card
			// shown is the current grade. At the top grade GetVipInfo may find nothing, and Init
			// then shows a reward of zero.
			int grade = vip.grade + 10;
			VipInfoData vipStatus = vipInfo.GetVipInfo(grade);
			
			GameObject card = ObjectUtil.Find(this.gameObject, "VipCard");
			for(int i = 10; i < 120; i += 10)
			{
				string name = string.Format("{0}", i);
				GameObject obj = ObjectUtil.Find(card, name);
				if(obj == null)
					continue;
				
				if(vip.grade == i)
				{
					obj.SetActive(true);
				}
				else
				{
					obj.SetActive(false);
				}
			}

			_rewardNum = ObjectUtil.Find(this.gameObject, "Num").GetComponent<ImageFont>();
			// A missing grade entry shows a reward of 0.
			_rewardNum.text = string.Format("{0:##,##0}", vipStatus != null ? vipStatus.bonus : 0);
			
			GameObject coupon = ObjectUtil.Find(this.gameObject, "Coupon");
			Text value = ObjectUtil.Find(coupon, "PointValue").GetComponent<Text>();
			value.text = string.Format("{0:##,##0}", vip.point);

			Button bt = ObjectUtil.Find(this.gameObject, "BT_Collect").GetComponent<Button>();
			bt.onClick.AddListener(OnButtonClose);

			Toggle toggle = ObjectUtil.Find(this.gameObject, "Share").GetComponent<Toggle>();
			toggle.onValueChanged.AddListener(OnToggleShare);
			// Each showing starts with the share toggle off.
			toggle.isOn = false;
		}

		private void okWebEnterCallback(JsonData data)
		{
			// Fills _vipClaim from the server reply; OnButtonClose later reads its bonus.
			_vipClaim.SetJsonData(data);
		}

		private void errWebEnterCallBack(string obj)
		{
			// On a failed claim the popup closes first, and then the error string goes to
			// CProtocolManager.
			Hide(false);
			CProtocolManager.Instance.CheckProtocolStatus(obj);	
		}

		public override void OnButtonClose()
		{
			SoundPlayer.Instance.SoundPlayByName("CommonButtonClick", 0.0f);

			GameUser user = GameUser.Instance;
			if(_isShared)
			{
				string id = System.Guid.NewGuid().ToString();

				string contents = string.Format("{0:##,##0}", _vipClaim.bonus);
			}

			ulong coin = user.Coin - (ulong)_vipClaim.bonus;

			// Logs the claimed bonus, then passes the user's current coin total to CTopScene
			// before hiding the popup.
			AppLogEvent.Instance.FreeCoinStatusEvent(_vipClaim.bonus);
			CTopScene.Instance.SetCoinBalance(user.Coin, 0, 1.0f, true, "Default");
			Hide(false);
		}

		public void OnToggleShare(bool isOn)
		{
			// Mirrors the toggle state into _isShared, which OnButtonClose checks.
			if(isOn)
			{
				_isShared = true;
			}
			else
			{
				_isShared = false;
			}
		}
	}
}
