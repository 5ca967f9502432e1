using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using SytaTo;

namespace SytaTo
{
	public class CGiftsLayer : CPopupLayer
	{
		private const string LOG_TAG = "GIFT_LAYER";
		private int _checkedInviteFriend = 0;

		// Common
		private CLobbyScene _lobbyScene;
		public int CheckedInviteFriend{ get { return _checkedInviteFriend; } set { _checkedInviteFriend = value; } }
		public CLobbyScene LobbyScene{ get{ return _lobbyScene; } set{ _lobbyScene = value; } }

		// Common - Tabs 
		private UnityEngine.UI.Toggle _inboxToggle;
		private UnityEngine.UI.Toggle _sendToggle;
		private UnityEngine.UI.Toggle _collectToggle;
		private UnityEngine.UI.Toggle _inviteToggle;

		private UnityEngine.GameObject _inboxTab;
		private UnityEngine.GameObject _sendTab;
		private UnityEngine.GameObject _collectTab;
		private UnityEngine.GameObject _inviteTab;

		//
		public UnityEngine.GameObject _prefabSendGift01;
		public UnityEngine.GameObject _prefabSevenGift01;
		public UnityEngine.GameObject _prefabCollectGift01;
		public UnityEngine.GameObject _prefabInviteGift01;

		//
		private GiftInitShowType _showType;

		// Inbox
		private CInboxTableView _inboxTableView;
		private UnityEngine.GameObject _inboxNewLabel;
		private UnityEngine.UI.Text _inboxCountNum;
		private UnityEngine.UI.Image _inboxCheckImg;

		// Send
		private UnityEngine.UI.Button _btnSend;
		private UnityEngine.UI.Toggle _selectAllSend;
		private bool _sendAllCheckSkip = false;
		private CGiftSendTableView _sendTableView;
		private List<string> _sendList;
		private UnityEngine.GameObject _sendNewLabel;
		private UnityEngine.UI.Text _sendCountNum;
		private UnityEngine.UI.Image _sendCheckImg;
		private long _heartCount = 0;

		// Collect
		private UnityEngine.UI.Button _btnCollect;
		private CGiftCollectTableView _collectTableView;
		private UnityEngine.GameObject _collectNewLabel;
		private UnityEngine.UI.Text _collectCountNum;
		private UnityEngine.UI.Image _collectCheckImg;

		// Invite
		private UnityEngine.UI.Button _btnInvite;
		private UnityEngine.UI.Toggle _selectAllInvite;
		private bool _inviteAllCheckSkip = false;
		private CFriendInviteTableView _inviteTableView;
		private List<FBInvitableFriend> _inviteList;
		private int _inviteSelected;
		private UnityEngine.GameObject _inviteNewLabel;
		private UnityEngine.UI.Text _inviteCountNum;
		private UnityEngine.UI.Image _inviteCheckImg;
		private UnityEngine.GameObject _inviteGift;
		private UnityEngine.GameObject _inviteReward;
		private UnityEngine.GameObject _inviteCoins;

		private bool _initialize = false;
		public bool Initialize{ get{ return _initialize; } }
		private bool _rewardCoinAni = false;

		protected override void OnShowAfter()
		{
			CTopScene.Instance.ShowWaitSpinner (false);
		}

		public void Init(GiftInitShowType type)
		{
			_showType = type;
			this.gameObject.SetActive (true);
			GameObject tab = SytaTo.ObjectUtil.Find(this.gameObject, "Tab", true);

			// Init
			InitToggle(tab);
			InitLabels();

			InitInboxTab(tab);
			InitSendTab(tab);
			InitCollectTab(tab);
			InitInviteTab(tab);
			if (GameUser.Instance.IsGuest ()) {
				InitGuestTab (_sendTab, true);
				InitGuestTab (_inviteTab, true);
				InitGuestTab (_collectTab, true);
				ShowTabButtons (false);
			} else {
				InitGuestTab (_sendTab, false);
				InitGuestTab (_inviteTab, false);
				InitGuestTab (_collectTab, false);
				ShowTabButtons (true);
			}
			InitToggleBox ();

			_initialize = true;

			Refresh ();

			this.gameObject.SetActive (false);

			bool hasFriendGift = GiftManager.Instance.HasFriendGift ();
			if (!hasFriendGift) {
				_btnCollect.interactable = false;
			}
		}

		private void InitToggleBox()
		{
			_inboxToggle.isOn = false;
			_collectToggle.isOn = false;
			_sendToggle.isOn = false;
			_inviteToggle.isOn = false;

			_btnSend.interactable = false;
			_btnInvite.interactable = false;
			_btnCollect.interactable = false;

			if(_showType == 0)
			{
				_inboxToggle.isOn = true;
			} 
			else if( _showType ==  GiftInitShowType.collect)
			{
				_collectToggle.isOn = true;
			} 
			else if( _showType ==  GiftInitShowType.sendgift)
			{
				_sendToggle.isOn = true;
			} 
			else if( _showType ==  GiftInitShowType.invite)
			{
				_inviteToggle.isOn = true;
			}
			else
			{
				_inboxToggle.isOn = true;
			}

			ShowGiftCollectCount (true);
			ShowInboxCount (true);
		}

		protected override void OnHide()
		{
			ShowGiftCollectCount (true);
			ShowInboxCount (true);
		}

		private void InitToggle(GameObject tab)
		{
			var toggle = SytaTo.ObjectUtil.Find(tab, "Toggle", true);

			_inboxToggle = SytaTo.ObjectUtil.Find(toggle, "InBoxTab", true).GetComponent<UnityEngine.UI.Toggle>();
			_sendToggle = SytaTo.ObjectUtil.Find(toggle, "SendTab", true).GetComponent<UnityEngine.UI.Toggle>();
			_collectToggle = SytaTo.ObjectUtil.Find(toggle, "CollectTab", true).GetComponent<UnityEngine.UI.Toggle>();
			_inviteToggle = SytaTo.ObjectUtil.Find(toggle, "InviteTab", true).GetComponent<UnityEngine.UI.Toggle>();

			_inboxToggle.onValueChanged.AddListener(OnInboxTabChanged);
			_sendToggle.onValueChanged.AddListener(OnSendTabChanged);
			_collectToggle.onValueChanged.AddListener(OnCollectTabChanged);
			_inviteToggle.onValueChanged.AddListener(OnInviteTabChanged);

			// Check Image
			_inboxCheckImg =  _inboxToggle.GetComponent<Image>();
			_sendCheckImg = _sendToggle.GetComponent<Image>();
			_collectCheckImg = _collectToggle.GetComponent<Image>();
			_inviteCheckImg = _inviteToggle.GetComponent<Image>();
		}

		private void InitLabels()
		{
			_inboxNewLabel = SytaTo.ObjectUtil.Find(_inboxToggle.gameObject, "NewLabel", true);
			_inboxCountNum = SytaTo.ObjectUtil.Find(_inboxNewLabel, "CountNum", true).GetComponent<UnityEngine.UI.Text>();
			_inboxNewLabel.SetActive(false);

			_sendNewLabel = SytaTo.ObjectUtil.Find(_sendToggle.gameObject, "NewLabel", true);
			_sendCountNum = SytaTo.ObjectUtil.Find(_sendNewLabel, "CountNum", true).GetComponent<UnityEngine.UI.Text>();
			_sendNewLabel.SetActive(false);

			_collectNewLabel = SytaTo.ObjectUtil.Find(_collectToggle.gameObject, "NewLabel", true);
			_collectCountNum = SytaTo.ObjectUtil.Find(_collectNewLabel, "CountNum", true).GetComponent<UnityEngine.UI.Text>();
			_collectNewLabel.SetActive(false);

			_inviteNewLabel = SytaTo.ObjectUtil.Find(_inviteToggle.gameObject, "NewLabel", true);
			_inviteCountNum = SytaTo.ObjectUtil.Find(_inviteNewLabel, "CountNum", true).GetComponent<UnityEngine.UI.Text>();
			_inviteNewLabel.SetActive(false);
		}

		private void InitInviteView()
		{
			_inviteReward = SytaTo.ObjectUtil.Find(_inviteTab, "InviteReward", true);
			_inviteCoins = SytaTo.ObjectUtil.Find(_inviteReward, "Coins", true);
		}

		public void InitSendInviteTab()
		{
			var tab = SytaTo.ObjectUtil.Find(this.gameObject, "Tab", true);
			InitGuestTab (tab, false);
		}

		private void InitInboxTab(GameObject tab)
		{
			_inboxTab = SytaTo.ObjectUtil.Find(tab, "InboxBox", true);
			_inboxTab.SetActive(false);

			_inboxTableView = _inboxTab.AddComponent<CInboxTableView>();
			_inboxTableView.SetPrefab(_prefabSevenGift01);
			_inboxTableView.SetGiftLayer (this);

			var btnBanner = SytaTo.ObjectUtil.Find(_inboxTab, "Banner", true).GetComponent<UnityEngine.UI.Button>();
			btnBanner.onClick.AddListener(OnButtonBanner);
		}


		private void OnButtonBanner()
		{
			SoundPlayer.Instance.SoundPlayByName("CommonButtonClick", 0f, false);
			Application.OpenURL("https://fanpage.example/slots");
		}

		private void InitCollectTab(GameObject tab)
		{
			_collectTab = SytaTo.ObjectUtil.Find(tab, "CollectBox", true);
			_collectTab.SetActive(false);

			// tab
			_btnCollect = SytaTo.ObjectUtil.Find(_collectTab, "CollectBtn", true).GetComponent<UnityEngine.UI.Button>();
			_btnCollect.onClick.AddListener(OnButtonCollect);

			// tableview
			_collectTableView = _collectTab.AddComponent<CGiftCollectTableView>();
			_collectTableView.SetPrefab(_prefabCollectGift01);
			_collectTableView.SetGiftLayer (this);

			// no friend string.
			var _noMessage = SytaTo.ObjectUtil.Find(_collectTab, "No", true);
			if (GameUser.Instance.IsGuest ()) {
				_noMessage.SetActive (false);
			} else {
				_noMessage.SetActive (true);
			}
		}

		private void InitSendTab(GameObject tab)
		{
			_sendTab = SytaTo.ObjectUtil.Find (tab, "SendBox", true);
			_sendTab.SetActive (false);

			// send button
			var sendButton = SytaTo.ObjectUtil.Find(_sendTab, "SendBtn", true);
			_btnSend = sendButton.GetComponent<UnityEngine.UI.Button>();
			_btnSend.onClick.AddListener(OnButtonSend);
			_btnSend.interactable = false;

			// all check
			_selectAllSend = SytaTo.ObjectUtil.Find(_sendTab, "SelectAllToggle", true).GetComponent<UnityEngine.UI.Toggle>();
			_selectAllSend.isOn = false;
			_selectAllSend.onValueChanged.AddListener(OnSendSelectAllToggle);

			// tableview
			_sendTableView = _sendTab.AddComponent<CGiftSendTableView>();
			_sendTableView.SetPrefab(_prefabSendGift01);
			_sendTableView.SetGiftLayer (this);

			// no friend string.
			var _noMessage = SytaTo.ObjectUtil.Find(_sendTab, "No", true);
			if (GameUser.Instance.IsGuest ()) {
				_noMessage.SetActive (false);
			} else {
				_noMessage.SetActive (true);
			}
		}

		private void ShowTabButtons(bool active)
		{
			_btnSend.gameObject.SetActive (active);
			_selectAllSend.gameObject.SetActive (active);
			_btnInvite.gameObject.SetActive (active);
			_selectAllInvite.gameObject.SetActive (active);		
			_inviteReward.SetActive (active);
			_btnCollect.gameObject.SetActive (active);									
		}

		private void InitInviteTab(GameObject tab)
		{
			_inviteTab = SytaTo.ObjectUtil.Find (tab, "InviteBox", true);
			_inviteTab.SetActive (false);

			// invite button
			var inviteButton = SytaTo.ObjectUtil.Find(_inviteTab, "InviteBtn", true);
			_btnInvite = inviteButton.GetComponent<UnityEngine.UI.Button>();
			_btnInvite.onClick.AddListener(OnButtonInvite);
			_btnInvite.interactable = false;

			_selectAllInvite = SytaTo.ObjectUtil.Find(_inviteTab, "SelectAllToggle", true).GetComponent<UnityEngine.UI.Toggle>();
			_selectAllInvite.isOn = false;
			_selectAllInvite.onValueChanged.AddListener(OnInviteSelectAllToggle);

			// tableview
			_inviteTableView = _inviteTab.AddComponent<CFriendInviteTableView>();
			_inviteTableView.SetPrefab(_prefabInviteGift01);
			_inviteTableView.SetGiftLayer (this);

			InitInviteView ();

			var _noMessage = SytaTo.ObjectUtil.Find(_inviteTab, "No", true);
			if (GameUser.Instance.IsGuest ()) {
				_noMessage.SetActive (false);
			} else {
				_noMessage.SetActive (true);
			}
		}

		private void InitGuestTab(GameObject tab, bool active)
		{
			var noButton = SytaTo.ObjectUtil.Find(tab, "NoThanksBtn", true).GetComponent<UnityEngine.UI.Button>();
			noButton.onClick.AddListener (OnButtonClose);
			noButton.gameObject.SetActive (active);

			var loginButton = SytaTo.ObjectUtil.Find(tab, "FBConnectBtn", true).GetComponent<UnityEngine.UI.Button>();
			loginButton.onClick.AddListener (OnButtonFBLogin);
			loginButton.gameObject.SetActive(active);

			var viewport = SytaTo.ObjectUtil.Find(tab, "GuestViewport", true);
			viewport.SetActive (active);
		}

		public void SetSendCheckAll(bool active)
		{
			if (_sendCheckImg != null && _selectAllSend != null) {
				var checkedList = _sendTableView.GetCheckedList ();
				if( checkedList.Count > 0)
				{
					_btnSend.interactable = true;
				}
				else
				{
					_btnSend.interactable = false;
				}

				if( _selectAllSend.isOn == true && active == false)
				{
					_sendAllCheckSkip = true;
					_selectAllSend.isOn = false;
					_sendCheckImg.enabled = true;
				}
				else if( _selectAllSend.isOn == false && active == true)
				{
					if(_sendTableView.IsCheckedAllData())
					{
						_sendAllCheckSkip = true;
						_selectAllSend.isOn = true;
						_sendCheckImg.enabled = false;
					}
				}
			}
		}

		public void SetInviteCheckAll(bool active)
		{
			if (_inviteCheckImg != null && _selectAllInvite != null) {
				var checkedList = _inviteTableView.GetCheckedList ();
				if( checkedList.Count > 0)
				{
					_btnInvite.interactable = true;
				}
				else
				{
					_btnInvite.interactable = false;
				}

				if( _selectAllInvite.isOn == true && active == false)
				{
					var list = _inviteTableView.GetCheckedList();
					if( list.Count < 50)
					{
						_inviteAllCheckSkip = true;
						_selectAllInvite.isOn = false;
						_inviteCheckImg.enabled = true;
					}
				}
				else if( _selectAllInvite.isOn == false && active == true)
				{
					var list = _inviteTableView.GetCheckedList();
					if( list.Count >= 50)
					{
						_inviteAllCheckSkip = true;
						_selectAllInvite.isOn = true;
						_inviteCheckImg.enabled = false;
					}
				}
			}
		}

		private bool HasFriendPermission()
		{
			if (GameUser.Instance.IsGuest ()) {
				return false;
			}

			FacebookManager fbManager = FacebookManager.Instance;
			if( fbManager.IsLoggedIn () && fbManager.HasPermission ("user_friends") == true )
			{
				return true;
			}
			return false;
		}

		private void CheckFriendPermission()
		{
			if (GameUser.Instance.IsGuest ()) {
				return;
			}

			FacebookManager fbManager = FacebookManager.Instance;

			if( fbManager.IsLoggedIn () && fbManager.HasPermission ("user_friends") == false )
			{
				fbManager.RequestPermission ("user_friends", delegate(bool res, string msg)
					{
						if( res == true && fbManager.HasPermission ("user_friends") == true )
						{
							fbManager.GetInvitableFriends();
							fbManager.GetFriends(CWebProtocolParser.OnFBFriendsCallback);
						}
					});				
			}				
		}

		private void GetMoreInvitableFriends()
		{
			if (GameUser.Instance.IsGuest ()) {
				return;
			}

			FacebookManager fbManager = FacebookManager.Instance;
			if( fbManager.IsLoggedIn () && fbManager.HasPermission ("user_friends") == true )
			{
				fbManager.GetInvitableFriends();
			}			
		}

		#region Toggle Callback

		public void OnSendTabChanged(bool isOn)
		{
			if( isOn == true )
			{				
                SoundPlayer.Instance.SoundPlayByName("Gift_Tab", 0f, false);
                AppLogEvent.Instance.ActionInboxSend();
				_sendTab.SetActive(true);
				_sendCheckImg.enabled = false;

				_inviteReward.SetActive (false);

				var fbLoginMessage = SytaTo.ObjectUtil.Find(_sendTab, "No", true);
				if (GameUser.Instance.IsGuest ()) {
					fbLoginMessage.SetActive (false);
				}
				else if( HasFriendPermission() == true )
				{
					// check sendable friend
					FacebookManager fbManager = FacebookManager.Instance;
					if( fbManager.GetSendableFriends() > 0 )
					{
						_selectAllSend.isOn = true;
						_sendAllCheckSkip = false;
						OnSendSelectAllToggle( true );
						_btnSend.interactable = true;
						fbLoginMessage.SetActive (false);
					}
					else
					{
						_btnSend.interactable = false;
						fbLoginMessage.SetActive (true);
					}
				}
				else
				{
					CheckFriendPermission();
				}
			}
			else
			{
				_sendTab.SetActive(false);
				_sendCheckImg.enabled = true;
			}
		}

		public void OnInboxTabChanged(bool isOn)
		{
			if( isOn == true )
			{				
                SoundPlayer.Instance.SoundPlayByName("Gift_Tab", 0f, false);
                AppLogEvent.Instance.ActionInboxInbox();

				// find loss string.
				var _noSevenGift = SytaTo.ObjectUtil.Find(_inboxTab, "No", true);
				var count = GiftManager.Instance.SevenGiftCount();
				if (count > 0) {
					_noSevenGift.SetActive (false);
				} else {
					_noSevenGift.SetActive (true);
				}
				ShowInboxCount (true);
				_inboxTab.SetActive(true);
				_inboxCheckImg.enabled = false;
			}
			else
			{
				_inboxTab.SetActive(false);
				_inboxCheckImg.enabled = true;
				ShowInboxCount (false);
			}
		}

		public void OnCollectTabChanged(bool isOn)
		{
			if( isOn == true )
			{
                SoundPlayer.Instance.SoundPlayByName("Gift_Tab", 0f, false);
                AppLogEvent.Instance.ActionInboxCollect();

				// remove order gift
				GiftManager.Instance.RemoveAllFBGift();

				// find loss string.
				var _noFBGift =  SytaTo.ObjectUtil.Find(_collectTab, "No", true);

				if (GameUser.Instance.IsGuest ()) {
					_noFBGift.SetActive (false);
				}
				else
				{
					var count = GiftManager.Instance.FBGiftCount();
					if (count > 0) {                    
						_noFBGift.SetActive (false);
					} else {                   
						_noFBGift.SetActive (true);
					}
				}

				ShowGiftCollectCount (true);
				_inviteReward.SetActive (false);
				_collectTab.SetActive(true);
				_collectCheckImg.enabled = false;
			}
			else
			{
				ShowGiftCollectCount (false);
				_collectTab.SetActive(false);
				_collectCheckImg.enabled = true;
			}
		}

		public IEnumerator RewardCoinAni()
		{
			_rewardCoinAni = true;

			FacebookManager fbManager = FacebookManager.Instance;
			int inviteSent = fbManager.InviteSent;
			int inviteLimit = fbManager.InviteLimit;
			int inviteRemain = inviteLimit - inviteSent;
			if (inviteRemain >= 50) {
				inviteRemain = 50;
			}
			var selectedList = _inviteTableView.GetCheckedList();
			_checkedInviteFriend = selectedList.Count;

			List<GameObject> list = SytaTo.ObjectUtil.GetAllChild (_inviteCoins, true);
			int coinCount = list.Count;

			int diffCount = _checkedInviteFriend - coinCount;

			int count = 0;
			while (count < diffCount)
			{
				GameObject coin = CSceneManager.Instance.CreatePrefab(_inviteCoins, "inbox", "RewardCoin", true);
				coin.name = string.Format("ANI_RewardCoin{0}", count);
				count += 1;
				if (count >= inviteRemain) {
					// protect over
					yield break;
				}
				yield return new WaitForSeconds (0.01f);

				if (_rewardCoinAni == false) {
					yield break;
				}
			}
		}

		public void AppendOrRemoveRewardCoin(bool isCheck)
		{
			// protect
			FacebookManager fbManager = FacebookManager.Instance;
			int inviteSent = fbManager.InviteSent;
			int inviteLimit = fbManager.InviteLimit;
			int inviteRemain = inviteLimit - inviteSent;
			if (inviteRemain >= 50) {
				inviteRemain = 50;
			}

			var selectedList = _inviteTableView.GetCheckedList();
			_checkedInviteFriend = selectedList.Count;

			// check coin list.
			List<GameObject> list = SytaTo.ObjectUtil.GetAllChild (_inviteCoins, true);
			int coinCount = list.Count;
			int diffCount = _checkedInviteFriend - coinCount;
			int removeCount = 0;

			if (diffCount > 0) {
				_rewardCoinAni = false;
				StopCoroutine (RewardCoinAni());
				// add
				for (int i = 0; i < diffCount; i++) {
					if (_checkedInviteFriend <= inviteRemain) {
						GameObject coin = CSceneManager.Instance.CreatePrefab (_inviteCoins, "inbox", "RewardCoin", true);
						coin.name = string.Format ("MANUAL_RewardCoin{0}", _checkedInviteFriend);
					}
				}
			} else if (diffCount < 0) {
				_rewardCoinAni = false;
				StopCoroutine (RewardCoinAni());
				// remove.
				removeCount = (int)Mathf.Abs (diffCount);
				for (int i = 0; i < removeCount; i++) {
					GameObject child = list[i];
					GameObject.DestroyImmediate (child);
				}
			}
		}

		public void ClearAllInviteCoins()
		{
			_rewardCoinAni = false;

			StopCoroutine (RewardCoinAni());

			// remove all.
			List<GameObject> allchildList = SytaTo.ObjectUtil.GetAllChild (_inviteCoins, true);
			for (int i = 0; i < allchildList.Count; i++) {
				GameObject child = allchildList [i];
				GameObject.DestroyImmediate (child);
			}

			_checkedInviteFriend = 0;
		}

		public void OnInviteTabChanged(bool isOn)
		{
			if( isOn == true )
			{						
                SoundPlayer.Instance.SoundPlayByName("Gift_Tab", 0f, false);
                AppLogEvent.Instance.ActionInboxInvite();
				_inviteTab.SetActive(true);
				_inviteCheckImg.enabled = false;

				var fbLoginMessage = SytaTo.ObjectUtil.Find(_inviteTab, "No", true);
				if (GameUser.Instance.IsGuest ()) {
					_inviteReward.SetActive (false);
					fbLoginMessage.SetActive (false);					
				}
				else
				{	
					_inviteReward.SetActive (true);
					FacebookManager fbManager = FacebookManager.Instance;
					int inviteLimit = fbManager.InviteLimit;
					int inviteSent = fbManager.InviteSent;
					if( inviteSent >= inviteLimit )
					{
						_inviteReward.SetActive (false);
					}			
					if( HasFriendPermission() == true )
					{
						int count = FacebookManager.Instance.GetInvitableFriendCount();
						if( count > 0 )
						{						
							fbLoginMessage.SetActive (false);
							_inviteAllCheckSkip = true;
							_selectAllInvite.isOn = true;
							OnInviteSelectAllToggle( true );						
							_btnInvite.interactable = true;
							fbLoginMessage.SetActive (false);
						}
						else
						{
							_btnInvite.interactable = false;
							fbLoginMessage.SetActive (true);
						}
					}
					else
					{
						CheckFriendPermission();
					}
				}
			}
			else
			{
				_inviteTab.SetActive(false);
				_inviteCheckImg.enabled = true;
			}
		}
		#endregion

		public void OnButtonFBLogin()
		{
			SoundPlayer.Instance.SoundPlayByName("LobbyButtonClick", 0f, false);

			Hide (true);
			CSignInLayer signInLayer = CPopupManager.Instance.CreateSignInPopup (CTopScene.Instance.PopUI, false);
			signInLayer.Show(CTopScene.Instance.PopUI, true);
		}

		public void OnSendSelectAllToggle(bool isOn)
		{
			if (_sendTableView == null) {
				return;
			}

			if (_sendAllCheckSkip == true) {
				_sendAllCheckSkip = false;
			}
			else if( isOn == true )
			{
				_sendTableView.SetCheckAllList (true);
				_btnSend.interactable = true;
			}
			else
			{
				_sendTableView.SetCheckAllList (false);
				_btnSend.interactable = false;
			}
		}

		public void OnInviteSelectAllToggle(bool isOn)
		{
			if (_inviteTableView == null) {
				return;
			}

			if (_inviteAllCheckSkip == true) {
				_inviteAllCheckSkip = false;
			}
			else if( isOn == true )
			{
				_inviteTableView.SetCheckAllList (true);
				_btnInvite.interactable = true;
				ClearAllInviteCoins();
				StartCoroutine (RewardCoinAni ());
			}
			else
			{
				_inviteTableView.SetCheckAllList (false);
				_btnInvite.interactable = false;
				ClearAllInviteCoins ();
			}
		}

		private void ShowRecvHeartLayer()
		{
			if (_heartCount > 0) {
				MyteryGiftLayer heartGiftLayer = CPopupManager.Instance.CreateHeartGiftLayer (CTopScene.Instance.PopUI, this.InitialPopup);
                SoundPlayer.Instance.SoundPlayByName("HeartGift", 0f, false);

				if(this.InitialPopup == true )
				{
					heartGiftLayer.InitialPopup = this.InitialPopup;
				}

				this.gameObject.SetActive (false);
				heartGiftLayer.SetParentLayer (this);
				heartGiftLayer.SetCloseCallback (this.GetCloseCallback());
				heartGiftLayer.Init (_heartCount, _lobbyScene);
				heartGiftLayer.SetMoreCollectCallback (MoreHeartGiftCallback);
				heartGiftLayer.Show (CTopScene.Instance.PopUI, true);

				_heartCount = 0;
			}
		}

		public void MoreHeartGiftCallback(bool rv)
		{
			CPopupManager.Instance.DestroyPopup (true);
			_lobbyScene.OnButtonGifts();
		}

		public void OnButtonSend()
		{
            SoundPlayer.Instance.SoundPlayByName("LobbyButtonClick", 0f, false);
            AppLogEvent.Instance.ActionInboxSendSend();

			_heartCount = 0;

			_sendList = _sendTableView.GetCheckedList();
			if(_sendList != null && _sendList.Count > 0)
			{
				_btnSend.interactable = false;
				SendGift ();
			}
		}

		private bool SendGift()
		{
			if (_sendList == null || _sendList.Count ==  0) {
				RefreshSend ();
				CTopScene.Instance.ShowWaitSpinner (false);

				return false;
			}
            
            _sendList = _sendTableView.GetCheckedList();

			// back up send list
			List<string> sendGifts = new List<string> ();
			for (int i = 0; i < _sendList.Count; i++) {
				sendGifts.Add (_sendList [i]);				
			}

			CTopScene.Instance.ShowWaitSpinner (true);
			FacebookManager.Instance.SendGift (sendGifts, OnFBSendGiftCallback);
			return true;
		}

		public void SendGiftBack(string userId)
		{
			_sendList = new List<string> ();
			_sendList.Add (userId);
			FacebookManager.Instance.SendGift (_sendList, OnFBSendGiftCallback);
		}

		public void ClearSendGiftList()
		{
			if (_sendList != null) {
				_sendList.Clear ();
			}
			if (_selectAllSend.isOn) {
				_selectAllSend.isOn = false;
			}
		}

		private bool FBSendGiftGet_WebGL(JsonData json, List<string> giftsents)
		{
			// check by json.
			JsonData resData = JsonWrapper.GetObject(json, "response");
			if (resData == null)
			{
				// canceld
				ClearSendGiftList();
				return false;
			}

			JsonData jsonToList = JsonWrapper.GetArray(resData, "to");
			if (jsonToList == null || jsonToList.Count == 0) 
			{
				return false;
			}
			for (int i = 0; i < jsonToList.Count; i++)
			{
				string to = jsonToList[i].ToString();
				if( string.IsNullOrEmpty(to) == false )
				{
					giftsents.Add(to);	
				}
			}
			return true;
		}

		private bool FBSendGiftGet_Mobile_iOS(JsonData json, List<string> giftsents)
		{
			// check by json.
			JsonData resData = JsonWrapper.GetString(json, "request");
			if (resData == null)
			{
				// canceld
				ClearSendGiftList();
				return false;
			}

			JsonData jsonToList = JsonWrapper.GetArray(json, "to");
			if (jsonToList == null || jsonToList.Count == 0) 
			{
				return false;
			}
			for (int i = 0; i < jsonToList.Count; i++)
			{
				giftsents.Add(jsonToList[i].ToString());
			}
			return true;
		}

		private bool FBSendGiftGet_Mobile_Android(JsonData json, List<string> giftsents)
		{
			// check by json.
			JsonData resData = JsonWrapper.GetString(json, "request");
			if (resData == null)
			{
				// canceld
				ClearSendGiftList();
				return false;
			}

			string to = JsonWrapper.GetString(json, "to");
			if (to == null || to.Length == 0) 
			{
				return false;
			}
			string[] ids = to.Split(',');
			if (ids != null) {
				for (int i = 0; i < ids.Length; i++) {
					string id = ids [i];
					if (string.IsNullOrEmpty (id) == false) {
						giftsents.Add (id);
					}
				}
			} else {
				if (string.IsNullOrEmpty (to) == false) {
					giftsents.Add (to);
				}
			}
			return true;
		}

		public void OnFBSendGiftCallback(bool rv, string jsonString)
		{			
			// cross check.
			if( jsonString != null && jsonString.Length > 0 )
			{
				if(jsonString.Contains("canceled") || jsonString.Contains("cancelled"))
				{
					if( _sendTableView.GetCheckedList().Count> 0)
					{
						_btnSend.interactable = true;
					}
					else
					{
						_btnSend.interactable = false;
					}

					CTopScene.Instance.ShowWaitSpinner (false);

					return;
				}
			}

			if (rv == true) {	
				List<string> giftsents = new List<string>();
				JsonData json = JsonWrapper.ToJsonData(jsonString);
				if( json == null || json.IsObject == false )
				{
					// user cancel the dlg
					ClearSendGiftList();
					CTopScene.Instance.ShowWaitSpinner (false);
					return;
				}

#if UNITY_WEBGL
				if( FBSendGiftGet_WebGL(json, giftsents) == false )
				{
					CTopScene.Instance.ShowWaitSpinner (false);
					return;
				}
#elif UNITY_IOS
				if( FBSendGiftGet_Mobile_iOS(json, giftsents) == false )
				{
					CTopScene.Instance.ShowWaitSpinner (false);
					return;
				}
#else
				if( FBSendGiftGet_Mobile_Android(json, giftsents) == false )
				{
					CTopScene.Instance.ShowWaitSpinner (false);
					return;
				}
#endif
				if (giftsents != null && giftsents.Count > 0) {
					CTopScene.Instance.ShowWaitSpinner (true);
					CWebProtocol.GiftBonus("gift_sent", giftsents).Call(okWebGiftSendCallback, errWebCallback, false);
				} else {
					SendGift();
				}
			} else {
				if( _sendTableView.GetCheckedList().Count> 0)
				{
					_btnSend.interactable = true;
				}
				else
				{
					_btnSend.interactable = false;
				}

				ClearSendGiftList();
				CTopScene.Instance.ShowWaitSpinner (false);
			}
		}

		private void okWebGiftSendCallback(JsonData data)
		{
			if (data != null) {
				GiftSent resp = CWebProtocolParser.ParseFacebookGiftSent (data);
				if (resp.valid == true) {
					_heartCount = resp.heartCount;

					_sendList.Clear ();
					RefreshSend ();
					SendGift ();
					ShowRecvHeartLayer ();
				}
			}
			else {
				_sendList.Clear ();
				RefreshSend ();
				CTopScene.Instance.ShowWaitSpinner (false);
			}
		}

		private void errWebCallback(string data)
		{
			CTopScene.Instance.ShowWaitSpinner (false);

			_btnSend.interactable = true;
			_btnCollect.interactable = true;
			_btnInvite.interactable = true;

			Hide (false);

			CProtocolManager.Instance.CheckProtocolStatus (data);
		}

		public void OnButtonCollect()
		{
			SoundPlayer.Instance.SoundPlayByName("LobbyButtonClick", 0f, false);
			AppLogEvent.Instance.ActionInboxCollectOpenAll();
			// collect all.
			List<string> fbGifts = new List<string> ();
			for (int i = 0; i < GiftManager.Instance.FBGifts.Count; i++) {
				SevenGift gift = GiftManager.Instance.FBGifts[i];
				if (gift.state != GiftState.DISABLED && gift.kind != GiftType.heart) {
					fbGifts.Add (gift.fromid);
				}
			}
			if (fbGifts.Count > 0) {
				_btnCollect.interactable = false;
				CTopScene.Instance.ShowWaitSpinner (true);
				CWebProtocol.GiftBonus ("gift_claim", fbGifts).Call(okWebGiftClaimCallback, errWebCallback, false);
			} else {
				var _noFBGift =  SytaTo.ObjectUtil.Find(_collectTab, "No", true);
				_noFBGift.SetActive (false);
			}
		}

		private void okWebGiftClaimCallback (JsonData data)
		{	
			GiftClaim resp = CWebProtocolParser.ParseFacebookGiftClaim (data);
			
			if (resp.valid == true) {
				RefreshCollect ();
				if (!GameUser.Instance.IsGuest ()) {
					AppLogEvent.Instance.FreeCoinGiftEvent (resp.payCoin, resp.friends.Count);
					_collectTableView.SetOpenedGift (resp);
				}
				ShowGiftCollectLayer (resp);
			}
			ShowGiftCollectCount (true);
			CTopScene.Instance.ShowWaitSpinner (false);
		}

		private void ShowGiftCollectLayer(GiftClaim giftClaim)
		{
			if ( giftClaim != null && giftClaim.valid == true)
			{
				CollectGiftLayer collectGiftLayer = CPopupManager.Instance.CreateCollectGiftLayer (CTopScene.Instance.PopUI, this.InitialPopup);

				if (giftClaim.payCoin > 0) {					
					collectGiftLayer.InitialPopup = this.InitialPopup;

					collectGiftLayer.SetParentLayer (this);
					collectGiftLayer.SetCloseCallback (this.GetCloseCallback ());
					collectGiftLayer.SelfDestroy = true; // self destroy need.
					SoundPlayer.Instance.SoundPlayByName ("CommonPopup", 0f, false);
					collectGiftLayer.SetData (giftClaim.userCoin, giftClaim.payCoin, giftClaim.giftNum);
					collectGiftLayer.Show (CTopScene.Instance.PopUI, false, 0, CloseCollectLayer);
				}
			}
		}

		private void CloseCollectLayer()
		{
		}

		public void OnButtonInvite()
		{
            SoundPlayer.Instance.SoundPlayByName("LobbyButtonClick", 0f, false);
            AppLogEvent.Instance.ActionInboxInviteInvite();
			_inviteList = _inviteTableView.GetCheckedList();

			if(_inviteList != null && _inviteList.Count > 0)
			{
				_btnInvite.interactable = false;
				InviteFriend ();
			}
		}

		private bool InviteFriend()
		{
			if (_inviteList == null || _inviteList.Count ==  0) {
                RefreshInvite();
                CTopScene.Instance.ShowWaitSpinner(false);
                
				return false;
			}
			_inviteList = _inviteTableView.GetCheckedList();

			// back up send list
			List<string> invites = new List<string> ();
			for (int i = 0; i < _inviteList.Count; i++) {
				FBInvitableFriend f = _inviteList [i];
				invites.Add (f.Id);				
			}

			CTopScene.Instance.ShowWaitSpinner (true);
			FacebookManager.Instance.SendInvite (invites, OnFBInviteCallback);
			return true;
		}

		public void ClearInviteFriend()
		{
			if (_inviteList != null) {
				_inviteList.Clear ();
			}
			if (_selectAllInvite.isOn) {
				_selectAllInvite.isOn = false;
			}
		}

		private bool FBInviteGet_WebGL(JsonData json, List<string> giftsents)
		{
			// check by json.
			JsonData resData = JsonWrapper.GetObject(json, "response");
			if (resData == null)
			{
				// canceld
				ClearInviteFriend ();
				return false;
			}

			JsonData jsonToList = JsonWrapper.GetArray(resData, "to");
			if (jsonToList == null || jsonToList.Count == 0) 
			{
				InviteFriend ();
				return false;
			}
			for (int i = 0; i < jsonToList.Count; i++)
			{
				string to = jsonToList[i].ToString();
				if( string.IsNullOrEmpty(to) == false )
				{
					giftsents.Add(to);	
				}
			}
			return true;
		}

		private bool FBInviteGet_Mobile_iOS(JsonData json, List<string> giftsents)
		{
			// check by json.
			JsonData resData = JsonWrapper.GetString(json, "request");
			if (resData == null)
			{
				// canceld
				ClearInviteFriend ();
				return false;
			}

			JsonData jsonToList = JsonWrapper.GetArray(json, "to");
			if (jsonToList == null || jsonToList.Count == 0) 
			{
				InviteFriend ();
				return false;
			}
			for (int i = 0; i < jsonToList.Count; i++)
			{
				giftsents.Add(jsonToList[i].ToString());
			}
			return true;
		}

		private bool FBInviteGet_Mobile_Android(JsonData json, List<string> giftsents)
		{
			// check by json.
			JsonData resData = JsonWrapper.GetString(json, "request");
			if (resData == null)
			{
				// canceld
				ClearInviteFriend();
				return false;
			}

			string to = JsonWrapper.GetString(json, "to");
			if (to == null || to.Length == 0) 
			{
				InviteFriend ();
				return false;
			}
			string[] ids = to.Split(',');
			if (ids != null) {
				for (int i = 0; i < ids.Length; i++) {
					string id = ids [i];
					if (string.IsNullOrEmpty (id) == false) {
						giftsents.Add (id);
					}
				}
			} else {
				if (string.IsNullOrEmpty (to) == false) {
					giftsents.Add (to);
				}
			}
			return true;
		}

		public void OnFBInviteCallback(bool rv, string jsonString)
		{
			// cross check.
			if( jsonString != null && jsonString.Length > 0 )
			{
				if(jsonString.Contains("canceled") || jsonString.Contains("cancelled"))
				{
					if( _inviteTableView.GetCheckedList().Count> 0)
					{
						_btnInvite.interactable = true;
					}
					else
					{
						_btnInvite.interactable = false;
					}

					CTopScene.Instance.ShowWaitSpinner (false);

					return;
				}
			}

			if (rv == true) {	
				List<string> giftsents = new List<string>();
				JsonData json = JsonWrapper.ToJsonData(jsonString);
				if( json == null || json.IsObject == false )
				{
					// user cancel the dlg
					ClearInviteFriend();
					CTopScene.Instance.ShowWaitSpinner (false);
					return;
				}

#if UNITY_WEBGL
				if( FBInviteGet_WebGL(json, giftsents) == false )
				{
					CTopScene.Instance.ShowWaitSpinner (false);
					return;
				}
#elif UNITY_IOS
				if( FBInviteGet_Mobile_iOS(json, giftsents) == false )
				{
					CTopScene.Instance.ShowWaitSpinner (false);
					return;
				}
#else
				if( FBInviteGet_Mobile_Android(json, giftsents) == false )
				{
					CTopScene.Instance.ShowWaitSpinner (false);
					return;
				}
#endif

				if (giftsents != null && giftsents.Count > 0) {
					
					CTopScene.Instance.ShowWaitSpinner (true);
					CWebProtocol.InviteBonus("invite_claim", giftsents).Call(okWebInviteClaimCallback, errWebCallback, false);
				} else {
					InviteFriend();
				}
			} else {
				if( _inviteTableView.GetCheckedList().Count> 0)
				{
					_btnInvite.interactable = true;
				}
				else
				{
					_btnInvite.interactable = false;
				}
				ClearInviteFriend ();
				CTopScene.Instance.ShowWaitSpinner (false);
			}
		}

		private void okWebInviteClaimCallback(JsonData data)
		{
			InviteClaim resp = CWebProtocolParser.ParseFacebookInviteClaim(data);
			if (resp.valid == true) {
				AppLogEvent.Instance.FreeCoinInviteEvent ((long)resp.payCoin, resp.inviteNum);

				// Mission
				CWebProtocol.MysterySlotMission ((int)LobbyMysterySlotMission.INVITE_FRIEND, 0, resp.inviteNum, string.Empty,"INBOX").Call(
					delegate(JsonData json) {
						JsonData body = JsonWrapper.GetObject(json, "body");
						JsonData json_completed = JsonWrapper.GetArray(body, "completed");
						if(json_completed != null) {
							for(int i=0; i < json_completed.Count; ++i) {
								int id = (int)json_completed[i];
								LobbyMysterySlot mysterySlot = CGameManager.Instance.GetMysterySlotInfo(id);
								if(mysterySlot != null && mysterySlot.iscompleted == false) {
									mysterySlot.iscompleted = true;
									mysterySlot.isprizewait = true;
									CTopScene.Instance.IsMissionComplete = true;
									if(_lobbyScene != null) {
										SlotData slot = CGameManager.Instance.GetSlotInfo(mysterySlot.slotid);
										if(slot != null) {
											_lobbyScene.SetSlotMachineMysteryLock(slot);
										}
									}
								}
							}
						}
					}
					,
					delegate(string msg) {
					}
				);

				// remove from tableview.
				Dictionary<string, FBInvitableFriend> invitableFriends = FacebookManager.Instance.InvitableFriends;
				int beforeCount = invitableFriends.Count;
				for (int i = 0; i < _inviteList.Count; i++) {
					FBInvitableFriend f = _inviteList [i];
					invitableFriends.Remove (f.Id);
				}
				_inviteList.Clear ();

				// check limit count and get more invitable friend.
				// at LAST.
				GetMoreInvitableFriends();
				if (invitableFriends.Count <= 0) {
					// zero.
					_btnInvite.interactable = false;
				}
				// refresh.
				RefreshInvite ();

				// protect
				if (resp.payCoin > 0) {
					InviteGiftLayer inviteGiftLayer = CPopupManager.Instance.CreateInviteGiftLayer (CTopScene.Instance.PopUI, this.InitialPopup);
					if( this.InitialPopup == true )
					{
						inviteGiftLayer.InitialPopup = this.InitialPopup;
					}

					this.gameObject.SetActive (false);
					inviteGiftLayer.SetParentLayer (this);

					inviteGiftLayer.SetCloseCallback (this.GetCloseCallback());
					SoundPlayer.Instance.SoundPlayByName ("CommonPopup", 0f, false);
					inviteGiftLayer.SetMoreInviteCallback (MoreInviteCallback);
					inviteGiftLayer.SetData (resp.userCoin, resp.payCoin, resp.inviteLimit, resp.inviteSent, resp.inviteNum);
					inviteGiftLayer.Show (CTopScene.Instance.PopUI, true);
				}
			}
			CTopScene.Instance.ShowWaitSpinner (false);
		}

		public void MoreInviteCallback(bool rv)
		{
			CPopupManager.Instance.DestroyPopup (true);
			_lobbyScene.OnButtonGiftsInvite ();
		}

		public override void OnButtonClose()
		{
			SoundPlayer.Instance.SoundPlayByName("LobbyButtonClick", 0f, false);

			if (InitialPopup == true) {
				Hide (true);
			} else {
				AppLogEvent.Instance.CloseGiftLayerEvent ();
				Hide (false);
			}
		}

		public void ShowInboxCount(bool active)
		{
			int countSevenGift = GiftManager.Instance.SevenGiftCount();
			var _noSevenGift = SytaTo.ObjectUtil.Find(_inboxTab, "No", true);
			_inboxCountNum.text = string.Format ( "{0}", countSevenGift);

			if (countSevenGift > 0) {
				_inboxNewLabel.SetActive (true);
				_noSevenGift.SetActive (false);				
			} else {
				_inboxNewLabel.SetActive (false);
				_noSevenGift.SetActive (true);
			}
			_lobbyScene.SetInboxCount();
		}

		public void ShowGiftCollectCount(bool active)
		{
			int countFBGift = GiftManager.Instance.FBGiftCount();
			_collectCountNum.text = string.Format ( "{0}", countFBGift);
			if (countFBGift > 0) {
				_collectNewLabel.SetActive (true);
				bool hasFriendGift = GiftManager.Instance.HasFriendGift ();
				if (hasFriendGift) {
					_btnCollect.interactable = true;
				} else {
					_btnCollect.interactable = false;
				}
			} else {
				_collectNewLabel.SetActive (false);
				_btnCollect.interactable = false;
			}

			_lobbyScene.SetGiftCount();
		}

		public void RefreshInboxTableView()
		{
			if (_inboxTableView != null) {
				_inboxTableView.RefreshData ();
				_inboxTableView.SetScrollbarPostionReset ();
			}
		}

		public void RefreshInbox()
		{
			// Common
			CLobbyScene lobbyScene = CSceneManager.Instance.LobbyScene;
			if(lobbyScene != null) {
				lobbyScene.SetInboxCount();
			}

			if (_inboxTableView != null) {
				_inboxTableView.RefreshData ();
				_inboxTableView.SetScrollbarPostionReset();

				var _noSevenGift =  SytaTo.ObjectUtil.Find(_inboxTab, "No", true);
				var count = GiftManager.Instance.SevenGiftCount();
				if (count > 0) {
					_noSevenGift.SetActive (false);
				} else {
					_noSevenGift.SetActive (true);
				}
			}
		}

		public void RefreshCollect()
		{
			// Common
			CLobbyScene lobbyScene = CSceneManager.Instance.LobbyScene;
			if(lobbyScene != null) {
				lobbyScene.SetGiftCount();
			}

			if (_collectTableView != null) {
				_collectTableView.RefreshData ();
				_collectTableView.SetScrollbarPostionReset();

				var _noFBGift =  SytaTo.ObjectUtil.Find(_collectTab, "No", true);

				if (GameUser.Instance.IsGuest ()) {
					_noFBGift.SetActive (false);
				}
				else
				{
					var count = GiftManager.Instance.FBGiftCount();
					if (count > 0) {                    
						_noFBGift.SetActive (false);
					} else {                   
						_noFBGift.SetActive (true);
					}
				}
			}
		}

		public void RefreshInvite()
		{
			if (_inviteTableView != null) {
				_inviteTableView.RefreshData ();
				_inviteTableView.SetScrollbarPostionReset ();

				var _noMessage = SytaTo.ObjectUtil.Find(_inviteTab, "No", true);
				if (GameUser.Instance.IsGuest ()) {
					_noMessage.SetActive (false);
				} 
				else
				{
					FacebookManager fbManager = FacebookManager.Instance;
					var count = fbManager.GetInvitableFriendCount();
					if (count > 0) {
						_noMessage.SetActive (false);
					} else {
						_noMessage.SetActive (true);
					}
				}
			}
			if (_selectAllInvite != null) {
				_selectAllInvite.isOn = false;
			}
		}

		public void RefreshSend()
		{
			if (_sendTableView != null) {
				_sendTableView.RefreshData ();
				_sendTableView.SetScrollbarPostionReset ();

				var _noFriend = SytaTo.ObjectUtil.Find(_sendTab, "No", true);

				if (GameUser.Instance.IsGuest ()) {
					_noFriend.SetActive (false);
				}
				else
				{					
					FacebookManager fbManager = FacebookManager.Instance;
					if( fbManager.GetSendableFriends() > 0 )
					{
						_noFriend.SetActive (false);
					}
					else
					{
						_noFriend.SetActive (true);
					}
				}
			}
			if (_selectAllSend != null) {
				_selectAllSend.isOn = false;
			}
		}

		public void Refresh()
		{
			if (_initialize == true)
			{
				RefreshInbox ();
				RefreshCollect ();
				RefreshSend ();
				RefreshInvite();
			}
		}

	}

}
