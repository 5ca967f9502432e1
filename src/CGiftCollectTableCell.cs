/*
 * Displays one received gift in the gift inbox and handles claiming it. Initialize must run first:
 * it looks up the child objects of the nested collectCell instance and caches them in a
 * CGiftCollectUI. SetData then binds a SevenGift and picks either the heart button or the coin
 * collect button by the gift kind. It wires that button to send a gift_heart or gift_claim request
 * to the server. The sender id is kept in _sendUserId between the tap and the reply: the success
 * handlers use it to remove the gift from GiftManager and refresh the parent table, while the
 * error handler re-enables the buttons.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SytaTo 
{
	using UnityEngine.UI;
	using DG.Tweening;

	//table view 에서 사용될 cell에 대한 정의. 
	//Prefab을 이용해서 cell을 생성해 낸다.

	public class CGiftCollectTableCell : TableViewCell {
		
		[System.Serializable]
		public class CellHeightChangedEvent : UnityEngine.Events.UnityEvent<int, float> { };

        /// <summary>
        /// Holds the parts of one cell, found once in Initialize, so SetData does not search the
        /// hierarchy on each bind.
        /// </summary>
        public class CGiftCollectUI
        {
            public Image bg;
            public Image profile;
            public Text name;
            public Text time;

			public GameObject opentxt;		//SEND GIFT
			public GameObject cointxt;		//COIN
			public GameObject heart;		//HeartGiftCell
			public Text coin;
            public Button btnCollect;       //Gift Button
            public Button btnHeart;    		//Heart Button
        }

		private GameObject _collectCell;
		private CGiftCollectUI _collectUI;

		private CGiftCollectTableView _parent;
		private SevenGift _collectGift;

		private string _sendUserId;
		private bool _initialize;

		public CellHeightChangedEvent onCellHeightChanged;

		public void Initialize(CGiftCollectTableView parent) 
        {
			_parent = parent;

			_collectCell = ObjectUtil.Find(this.gameObject, "collectCell");
			if (_collectCell != null) {
				_collectUI = new CGiftCollectTableCell.CGiftCollectUI ();
                GameObject bg = ObjectUtil.Find(_collectCell, "BG");
				_collectUI.bg = bg.GetComponent<Image>();

				GameObject profile = ObjectUtil.Find(_collectCell, "Profile"); 
                GameObject mask = ObjectUtil.Find(profile, "Mask");
                _collectUI.profile = ObjectUtil.Find(mask, "Profile").GetComponent<Image>();
				GameObject name = ObjectUtil.Find (_collectCell, "Name");
				_collectUI.name = name.GetComponent<Text> ();

				_collectUI.opentxt = ObjectUtil.Find(_collectCell, "OpenText");
				_collectUI.opentxt.SetActive (true);
				// Until SetData runs, the cell shows the coin-gift text with both the heart and
				// the coin amount hidden.
				_collectUI.opentxt.GetComponent<Text> ().text = "Sent you coin gift";

				_collectUI.heart = ObjectUtil.Find (_collectCell, "CollectHeart");
				_collectUI.btnHeart = _collectUI.heart.GetComponent<Button>();
				_collectUI.btnHeart.enabled = true;
				_collectUI.btnHeart.interactable = true;
				_collectUI.heart.SetActive (false);

				_collectUI.cointxt = ObjectUtil.Find(_collectCell, "CollectText");
				_collectUI.coin = ObjectUtil.Find (_collectUI.cointxt, "Value").GetComponent<Text>();
				_collectUI.cointxt.SetActive (false);

				GameObject collect = ObjectUtil.Find(_collectCell, "CollectBtn");
				_collectUI.btnCollect = collect.GetComponent<Button>();
				_collectUI.btnCollect.enabled = true;
				_collectUI.btnCollect.interactable = true;
			}
            _initialize = true;
        }

		//수신된 HeartGift, CashGift 에 대해서 데이타 셋업 
		public void SetData(SevenGift collectGift) 
		{
			if (!_initialize)
				return;

			// The cell is hidden first, so a null gift leaves it invisible.
			_collectCell.SetActive (false);
			_collectGift = collectGift;

			if (collectGift != null && _collectCell != null) {
				_collectCell.SetActive (true);

				// Even rows get the lighter purple and odd rows the darker one, giving striped
				// rows. The row number is stamped on the gift by the table view.
				if (collectGift.row % 2 == 0) {
					_collectUI.bg.color = new Color32(61, 0, 112, 255);
				} else {
					_collectUI.bg.color = new Color32(39, 0, 65, 255);
				}

				//load image by fb URL
                if (collectGift.PictureUrl == null || collectGift.PictureUrl == string.Empty)
                {
                    // An empty URL is filled in from the sender id and stored on the gift, so
                    // later binds of the same gift reuse it.
                    collectGift.PictureUrl = FacebookManager.Instance.GetPictureURL (collectGift.fromid);
				}
                // If no URL could be found, a fixed image from the CDN is shown instead of the
                // friend's picture.
                if (collectGift.PictureUrl != null)
                {
                    CImageManager.Instance.LoadFriendImage(collectGift.fromid, _collectUI.profile, LoadImage);
                }
                else
                {
                    CImageManager.Instance.LoadNormalImage(CGameManager.Instance.CDN_URL + "/images/lobby/SytaToAdmin.png", _collectUI.profile, LoadImage, true);
                }
                
                // A missing name is looked up among Facebook friends; if the sender is not found,
                // the name stays null.
                if (collectGift.name == null) 
				{
					FBFriend friend = FacebookManager.Instance.GetFriend (collectGift.fromid);
                    if( friend != null )
                        collectGift.name = friend.Name;
				}
				_collectUI.name.text = collectGift.name;

				// Cells are reused for other gifts, so old click handlers are removed before new
				// ones are added. Otherwise one tap would also claim gifts this cell showed
				// earlier.
				_collectUI.btnHeart.onClick.RemoveAllListeners ();
				_collectUI.btnHeart.gameObject.SetActive (false);

				_collectUI.btnCollect.onClick.RemoveAllListeners ();
				_collectUI.btnCollect.gameObject.SetActive (false);

				// Heart gifts show the heart button; every other kind shows the coin collect
				// button and the sent-coin text.
				if (collectGift.kind == GiftType.heart) {
					_collectUI.opentxt.SetActive (false);
					_collectUI.cointxt.SetActive (false);
					_collectUI.heart.SetActive (true);

					//하트를 받는 버튼 설정
					_collectUI.btnHeart.gameObject.SetActive (true);
					// The closure captures this gift's sender id, so the tap claims the gift bound
					// now.
					_collectUI.btnHeart.onClick.AddListener (delegate {
						OnCollectHeartGift(collectGift.fromid);
					});
					_collectUI.btnHeart.enabled = true;			// normal(밝은 텍스처)
					_collectUI.btnHeart.interactable = true;	// Hilight(어두운 텍스처)
				} else {
					_collectUI.opentxt.SetActive(true);
					_collectUI.cointxt.SetActive (false);
					_collectUI.heart.SetActive (false);
					
					//동전 버튼 설정
					_collectUI.btnCollect.gameObject.SetActive(true);
					_collectUI.btnCollect.onClick.AddListener(delegate { 
						OnCollectGift(collectGift.fromid);
					});
					_collectUI.btnCollect.enabled = true;		// normal(밝은 텍스처)
					_collectUI.btnCollect.interactable = true;	// Hilight(어두운 텍스처)
				}
			}
		}

		public void SetOpenedGift(long paycoin)
		{
			_collectUI.opentxt.SetActive(false);
			// Heart gifts never show the coin amount. The format groups thousands: 12345 gives
			// "12,345 Coins" and 0 gives "0 Coins".
			if (_collectGift.kind != GiftType.heart) {
				_collectUI.cointxt.SetActive (true);
			}
			_collectUI.coin.text = string.Format ("{0:##,##0} Coins", paycoin);
		}

		#region FLOWLIST
		//<gift_claim>Facebook request accept후 '동전'수신 
        private void okWebCallback(LitJson.JsonData data)
        {
			GiftClaim giftClaim = CWebProtocolParser.ParseFacebookGiftClaim (data);
			if (!giftClaim.valid)
				return;

			_parent.RefreshNewBadge ();
			// The sender id is copied before the field is cleared, because the delayed removal
			// below runs later and needs it.
			_parent.SendGiftBack (_sendUserId);
			string claimedId = _sendUserId;

			_sendUserId = string.Empty;
			_collectUI.btnCollect.enabled = true;		// normal(밝은 텍스처)
			_collectUI.btnCollect.interactable = false;	// Hilight(어두운 텍스처)

			// The amount and the new balance are shown only when the claim paid coins.
			if (giftClaim.payCoin > 0) {
				_collectUI.opentxt.SetActive (false);
				_collectUI.cointxt.SetActive (true);
				_collectUI.coin.text = string.Format ("{0:##,##0} Coins", giftClaim.payCoin);
				CTopScene.Instance.SetCoinBalance(giftClaim.userCoin, 0d, 1f, true, "Default");
			}
			// Waiting 1.5 seconds leaves the coin amount visible before the gift is removed and
			// the table reloaded.
			DOVirtual.DelayedCall(1.5f, delegate {
				GiftManager.Instance.RemoveFBGift(claimedId, GiftType.facebook);
				_parent.RefreshTableView ();
				_parent.GiftLayer.RefreshCollect();
			});
		}

		private void errWebCallback(string data)
        {
			// A failed request re-enables both buttons so the player can tap again, and the error
			// text is passed on for status checking.
			_collectUI.btnHeart.enabled = true;			// normal(밝은 텍스처)
			_collectUI.btnHeart.interactable = true;	// Hilight(어두운 텍스처)
			_collectUI.btnCollect.enabled = true;		// normal(밝은 텍스처)
			_collectUI.btnCollect.interactable = true;	// Hilight(어두운 텍스처)
			CProtocolManager.Instance.CheckProtocolStatus(data);
		}
			
		//<gift_heart>Facebook request accept후  MysteryGiftLayer 노출 
		private void okHeartCallback(LitJson.JsonData data)
		{
			GiftClaim giftClaim = CWebProtocolParser.ParseFacebookGiftClaim (data);
			if (!giftClaim.valid)
				return;

			_parent.RefreshNewBadge ();

			string claimedId = _sendUserId;
			_sendUserId = string.Empty;
			_collectUI.btnHeart.enabled = true;			// normal(밝은 텍스처)
			_collectUI.btnHeart.interactable = false;	// Hilight(어두운 텍스처)
			// Unlike the coin path, enabled is also set false here, so OnCollectHeartGift ignores
			// any further taps on this button.
			_collectUI.btnHeart.enabled = false;
			#region MysteryGiftLayer - heart
			MyteryGiftLayer dlg = CPopupManager.Instance.CreateHeartGiftLayer(CTopScene.Instance.PopUI, false);
			// The gift list is hidden while the heart popup is open.
			_parent.GiftLayer.gameObject.SetActive (false);
			SoundPlayer.Instance.SoundPlayByName ("HeartGift");
			//GiftLayer에서 생성된 형태면 
			if (_parent.GiftLayer.InitialPopup) {
				// When the gift layer was opened as the first popup, closing the heart popup goes
				// through the gift layer's own close callback. Otherwise, OnMysteryGiftCallback
				// refreshes the list.
				dlg.SetParentLayer (_parent.GiftLayer);
				dlg.SetCloseCallback (_parent.GiftLayer.GetCloseCallback ());
			} else {
				dlg.SetCloseCallback (OnMysteryGiftCallback);
			}
			// The heart gift is removed right away, before the popup shows, unlike the delayed
			// removal of coin gifts.
			GiftManager.Instance.RemoveFBGift (claimedId, GiftType.heart);

			dlg.Init (giftClaim, _parent.GiftLayer.LobbyScene);
			dlg.SetMoreCollectCallback (MoreHeartGiftCallback);
			dlg.Show (CTopScene.Instance.PopUI, true);
			#endregion
		}

		//MysteryGiftLayer - heart : MORE collect 버튼 클릭시 nextLayer callback
		public void MoreHeartGiftCallback(bool rv)
		{
			// The rv flag is ignored: the popup is destroyed and the lobby opens the gift screen
			// again.
			CPopupManager.Instance.DestroyPopup (true);
			_parent.GiftLayer.LobbyScene.OnButtonGifts (); 
		}

        private void OnMysteryGiftCallback() 
		{
			// After a 0.1 second delay the table and collect list are rebuilt, by then without the
			// claimed heart gift.
			DOVirtual.DelayedCall(0.1f, delegate {
				_parent.RefreshTableView ();
				_parent.GiftLayer.RefreshCollect();
			});
		}
        
        //하트를 받는 버튼 클릭 : 'heart' 매치 리스트 
        public void OnCollectHeartGift(string userId)
        {
			// The open event is logged on every tap, even a tap that is ignored below.
			AppLogEvent.Instance.ActionInboxCollectOpen ();
			if(0 < userId.Length && _collectUI.btnHeart.enabled)
			{
				//disable callback -> 다시 누르게 되는걸 막기 위해..
				_collectUI.btnHeart.enabled = false;
			    // The id is stored for okHeartCallback, which reads and clears it when the reply
			    // arrives.
			    _sendUserId = userId;
				
				List<string> userIds = new List<string>();
				userIds.Add(userId);
                var api = CWebProtocol.GiftBonus("gift_heart", userIds); 
                api.Call(okHeartCallback, errWebCallback);
			}
        }

        //받기 버튼 클릭  : 'gift' 보상 리스트 
	    public void OnCollectGift(string userId)
	    {
			AppLogEvent.Instance.ActionInboxCollectOpen ();
			if(0 < userId.Length && _collectUI.btnCollect.enabled)
	        {
				// Only interactable is turned off here, which blocks further taps through the UI
				// while enabled stays true. errWebCallback turns it back on.
				_collectUI.btnCollect.interactable = false;
				_sendUserId = userId;

				List<string> userIds = new List<string>();
				userIds.Add(userId);
                var api = CWebProtocol.GiftBonus("gift_claim", userIds); 
                api.Call(okWebCallback, errWebCallback);
			}
	    }
		#endregion

		//Load remote texture
		private void LoadImage( string url, Image target, Texture2D texture)
		{
			if (texture != null) {
				// The sprite covers the whole texture with a centred pivot; a null texture leaves
				// the current picture as it is.
				target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			}
		}
	}
 }
