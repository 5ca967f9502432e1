/*
 * Shows the result screen of a daily spin wheel in one of two modes picked by Init. In purchase
 * mode (wheel type 1) it only shows the paid coin total. In free mode it fills a bonus-info panel
 * and starts a chain of DOTween delays. Each step counts a label up and adds to _totalCoin: spin
 * bonus, then the multiplied spin bonus with its badge, then the friend bonus for non-guests. _seq
 * always holds the pending step so OnHide and CollectCoin can kill it. Collecting pushes the
 * stored balance to the top scene, may send a share request, hides the popup and, for a free wheel
 * that isn't the initial popup, opens a new daily spin layer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

#pragma warning disable 219

namespace SytaTo
{
    public class CDailySpinResultLayer : CPopupLayer
    {
        /// <summary>
        /// Free mode finds all four buttons and shows either the member pair (share, collect) or
        /// the guest pair. Purchase mode finds only _collectBtn.
        /// </summary>
        private GameObject _shareBtn;
        private GameObject _collectBtn;
        private GameObject _guestFBBtn;
        private GameObject _guestCollectBtn;
        private GameObject _bonusInfo;
        /// <summary>
        /// Drives the info panel's grow-in and its 30 second auto-hide; it is null whenever the
        /// panel is closed.
        /// </summary>
        private Sequence _seqBonusInfo;

        private ImageFont _spinBonus;
        private ImageFont _friendBonus;
        private ImageFont _vipBonus;
        private ImageFont _totalWin;

        /// <summary>
        /// Init treats 1 as purchase and any other value as free; later methods test it against 0
        /// or 1.
        /// </summary>
        private int _spinType;
        /// <summary>
        /// Decides whether OnButtonCollect sends the share request and whether okWebFeedCallback
        /// posts the feed. The toggle sets it in free mode; purchase mode sets it to true for
        /// non-guests.
        /// </summary>
        private bool _isShared;
        /// <summary>
        /// Whichever mode Init runs stores this.gameObject in its field. SetCloseClickListerner
        /// searches that object for BT_Close.
        /// </summary>
        private GameObject _freeLayer;
        private GameObject _purchaseLayer;
        
        private PaymentDailySpin _payspins;
        private CDailySpinLayer _spinLayer;
        private AnimationCurve _spinWheelCurve;
        /// <summary>
        /// Running sum shown on _totalWin; each count step adds only its increase so the total
        /// never counts a bonus twice.
        /// </summary>
        private long _totalCoin;
        /// <summary>
        /// Replaced by every count step so that killing it stops whichever step is still waiting.
        /// </summary>
        private Sequence _seq;

        /// <summary>
        /// Write-only; handed on to the daily spin layer that OnButtonCollect or
        /// OnButtonGuestCollect opens.
        /// </summary>
        public AnimationCurve AnimCurveDailySpin{ set{_spinWheelCurve = value;}}

        /// <summary>
        /// Picks the layer for the current mode and wires its BT_Close to OnButtonClose. A missing
        /// button or Button component leaves no listener.
        /// </summary>
        protected override void SetCloseClickListerner()
        {
            GameObject g;
            if( _spinType == 0 )
            {
                g = _freeLayer;
            }
            else
            {
                g = _purchaseLayer;
            }
                
            GameObject closeButton = ObjectUtil.Find( g, "BT_Close" );
			if( closeButton != null )
			{
				Button button = closeButton.GetComponent<Button>();
				if( button != null )
				{			
                    button.onClick.AddListener( OnButtonClose );
				}
			}	
        }

        /// <summary>
        /// Hides the layer that opened this popup and kills the pending count step so no later
        /// callback updates labels. It then stops both looping sounds started by the count steps
        /// and the badge.
        /// </summary>
        protected override void OnHide()
		{
			if( _spinLayer != null )
			{
				_spinLayer.Hide( false );
			}
			
            if( _seq != null )
            {
                _seq.Kill( false );
            }

            SoundPlayer.Instance.SoundStopByName("SpinNow_WinCount");
            SoundPlayer.Instance.SoundStopByName("SpinNow_DayPlus");
        }

        /// <summary>
        /// Stores the opener and the purchase data before building either mode, since later
        /// handlers read them. _totalCoin is reset so the free-mode count starts from 0.
        /// </summary>
        public void Init( CDailySpinLayer spinLayer, int wheelType, PaymentDailySpin spins )
        {
            _spinLayer = spinLayer;
            _spinType  = wheelType;
            _payspins  = spins;

            _totalCoin = 0;
            if( wheelType == 1 )
            {
                InitPurchaseType();
            }
            else
            {
                InitCommonUI();
                InitFreeType();
            }
        }

        private void InitFreeType()
        {
            //layer
            _freeLayer = this.gameObject;

            //reward data
			DailySpinData data = CGameManager.Instance.DailySpinData;
            data.enter_ok = 0; //이전 스핀 리셋
			
			//button.
			_shareBtn = ObjectUtil.Find( this.gameObject, "BT_Share" );
			_collectBtn = ObjectUtil.Find( this.gameObject, "BT_Collect" );
			_guestFBBtn = ObjectUtil.Find( this.gameObject, "BT_GuestFacebook" );
			_guestCollectBtn = ObjectUtil.Find( this.gameObject, "BT_GuestCollect" );
			Toggle shareBtn = _shareBtn.GetComponent<Toggle>();
			Button collectBtn = _collectBtn.GetComponent<Button>();
			Button guestFBBtn = _guestFBBtn.GetComponent<Button>();
			Button guestCollectBtn = _guestCollectBtn.GetComponent<Button>();
			shareBtn.onValueChanged.AddListener( OnButtonShare );
			collectBtn.onClick.AddListener( OnButtonCollect );
			guestFBBtn.onClick.AddListener( OnButtonGuestFB );
			guestCollectBtn.onClick.AddListener( OnButtonGuestCollect );
			// Toggle fires onValueChanged when isOn changes, so with the listener already added
			// this can call OnButtonShare(false). Either way free mode starts unshared.
			shareBtn.isOn = false;

            //bonus info.
			GameObject infoValue = ObjectUtil.Find( this.gameObject, "BonusValue" );
			GameObject node = ObjectUtil.Find( infoValue, "SpinBonus" );
			_spinBonus = ObjectUtil.Find( node, "Value" ).GetComponent<ImageFont>();
            // Every value label starts at scale 1 and text "0" so the count steps grow from zero.
            // Each bonus label gets this object and the name of StopCountSoundCallback as its
            // receiver; _totalWin gets none.
            _spinBonus.transform.localScale = new Vector3(1f, 1f, 1f);
			_spinBonus.text = "0";
            _spinBonus.SetReceiver(this.gameObject, "StopCountSoundCallback");

			node = ObjectUtil.Find( infoValue, "FriendsBonus" );
			_friendBonus = ObjectUtil.Find( node, "Value" ).GetComponent<ImageFont>();
            _friendBonus.transform.localScale = new Vector3(1f, 1f, 1f);
			_friendBonus.text = "0";
            _friendBonus.SetReceiver(this.gameObject, "StopCountSoundCallback");

			node = ObjectUtil.Find( infoValue, "VipBonus" );
			_vipBonus = ObjectUtil.Find( node, "Value" ).GetComponent<ImageFont>();
            _vipBonus.transform.localScale = new Vector3(1f, 1f, 1f);
			_vipBonus.text = "0";
            _vipBonus.SetReceiver(this.gameObject, "StopCountSoundCallback");

			node = ObjectUtil.Find( this.gameObject, "TotalWinBG" );
			_totalWin = ObjectUtil.Find( node, "Num" ).GetComponent<ImageFont>();
            _totalWin.transform.localScale = new Vector3(1f, 1f, 1f);
			_totalWin.text = "0";

			// Kept hidden until SetDailyBadge runs in the multiplier step.
			node = ObjectUtil.Find( infoValue, "Dailybadge" );
			node.SetActive( false );

			// Guests get the guest buttons and no friends row, which matches the multiplier step
			// sending guests straight to the final step.
			if( GameUser.Instance.IsGuest() )
			{
                _shareBtn.SetActive( false );
                _collectBtn.SetActive( false );
                _guestFBBtn.SetActive( true );
                _guestCollectBtn.SetActive( true );
                GameObject fb = ObjectUtil.Find( infoValue, "FriendsBonus" );
                fb.SetActive( false );
            }
            else
            {
                _shareBtn.SetActive( true );
                _collectBtn.SetActive( true );
                _guestFBBtn.SetActive( false );
                _guestCollectBtn.SetActive( false );
                GameObject fb = ObjectUtil.Find( infoValue, "FriendsBonus" );
                fb.SetActive( true );
            }

            // First step of the count chain, one second after the layer is built.
            _seq = DOTween.Sequence();
            _seq.AppendInterval( 1.0f ).OnComplete( OnSpinBonusCountCallback );
            _seq.Play();
        }

        /// <summary>
        /// Shows only the badge nodes whose mapped multiplier equals the user's multiplier. Indices
        /// 1 to 5 map to 1, 2, 3, 5 and 10, and 20 maps to 20. Indices 6 to 19 keep 1, so they
        /// match only a multiplier of 1. Example: multiplier 5 shows DailyBadge04 alone. The sound
        /// plays once per matching node, and absent nodes are skipped.
        /// </summary>
        void SetDailyBadge()
        {
            int multiplier = (int)GameUser.Instance.Multiplier;
            
            GameObject infoValue = ObjectUtil.Find( this.gameObject, "BonusValue" );
			GameObject node 	 = ObjectUtil.Find( infoValue, "Dailybadge" );
			node.SetActive(true);
            for (int i = 1; i <= 20; i++)
            {
                // i = 3 gives "DailyBadge03"; i = 10 would give "DailyBadge010", while 20 is
                // special-cased to "DailyBadge20".
                string nodeName = string.Format("DailyBadge0{0}",i);
                if( i == 20 )
                {
                    nodeName = string.Format("DailyBadge{0}",i);
                }
                GameObject bonusNode = ObjectUtil.Find( node, nodeName );
                if (bonusNode == null)
                {
                    continue;
                }

                int badge_mul = 1;
                switch(i)
                {
                    case 1: badge_mul = 1; break;
                    case 2: badge_mul = 2; break;
                        case 3: badge_mul = 3; break;
                    case 4: badge_mul = 5; break;
                    case 5: badge_mul = 10; break;
                    case 20: badge_mul = 20; break;
                }
                if (badge_mul == multiplier )
                {
                    SoundPlayer.Instance.SoundPlayByName("SpinNow_DayPlus");
                    bonusNode.SetActive(true);
                }
                else
                {
                    bonusNode.SetActive(false);
                }
            }
        }

        void StopCountSoundCallback()
        {
            SoundPlayer.Instance.SoundStopByName("SpinNow_WinCount");
        }

        /// <summary>
        /// Step one: spin_bonus 1000 counts the spin label to 1000 and the total from 0 to 1000,
        /// then schedules the multiplier step.
        /// </summary>
        void OnSpinBonusCountCallback()
        {
            DailySpinData data = CGameManager.Instance.DailySpinData;

            SoundPlayer.Instance.SoundPlayByName("SpinNow_WinCount");
            _spinBonus.ChangeTo(data.spin_bonus, 0.5f);
			_totalCoin += data.spin_bonus;
			_totalWin.ChangeTo( _totalCoin, 0.5f );
            

            _seq = DOTween.Sequence();
            _seq.AppendInterval( 1.0f ).OnComplete( OnSpinBonusMulplyCountCallback );
            _seq.Play();
        }

        /// <summary>
        /// Step two: with spin_bonus 1000 and multiplier 3, the spin label goes to 3000 and only
        /// the 2000 difference is added, so the total reads 3000. The wait before the next step is
        /// 1 s with sound when daily_bonus is positive, else 0.5 s silent.
        /// </summary>
        void OnSpinBonusMulplyCountCallback()
        {
            DailySpinData data = CGameManager.Instance.DailySpinData;
            int multiplier = (int)GameUser.Instance.Multiplier;
            SetDailyBadge();

            float time = 1.0f;
            if( data.daily_bonus > 0 )
            {
                SoundPlayer.Instance.SoundPlayByName("SpinNow_WinCount");
            }
            else
            {
                time = 0.5f;
            }
            long mulSpinBonus = data.spin_bonus * multiplier;
            _spinBonus.ChangeTo( mulSpinBonus, 0.5f );
            long increaseBonus = mulSpinBonus - data.spin_bonus;
            _totalCoin += increaseBonus;
            _totalWin.ChangeTo( _totalCoin, 0.5f );

            _seq = DOTween.Sequence();

            // Guests skip the friend step because their friends row was hidden in InitFreeType.
            if (GameUser.Instance.IsGuest())
            {
                _seq.AppendInterval( time ).OnComplete( OnTotalBonusCountCallback );
            }
            else
            {
                _seq.AppendInterval( time ).OnComplete( OnFriendBonusCountCallback );
            }
            _seq.Play();

        }

        /// <summary>
        /// Step three adds buddy_bonus to the total. The wait shortens to 0.5 s and the sound is
        /// skipped when there is no friend bonus.
        /// </summary>
        void OnFriendBonusCountCallback()
        {
            DailySpinData data = CGameManager.Instance.DailySpinData;
            float time = 1.0f;
            if( data.buddy_bonus > 0 )
            {
                SoundPlayer.Instance.SoundPlayByName("SpinNow_WinCount");
            }
            else
            {
                time = 0.5f;
            }
            _friendBonus.ChangeTo( data.buddy_bonus, 0.5f );
			_totalCoin += data.buddy_bonus;
			_totalWin.ChangeTo( _totalCoin, 0.5f );

            _seq = DOTween.Sequence();
            _seq.AppendInterval( time ).OnComplete( OnTotalBonusCountCallback );
            _seq.Play();
        }

        /// <summary>
        /// End of the count chain; nothing further is scheduled.
        /// </summary>
        void OnTotalBonusCountCallback()
        {
        }

        /// <summary>
        /// No count animation in this mode: the total shows paycoin at once, e.g. 1234567 as
        /// "1,234,567", and any value of 0 or less shows "0". There is no share toggle here, so
        /// members are marked as shared.
        /// </summary>
        void InitPurchaseType()
        {
            //layer
            _purchaseLayer = this.gameObject;

            if (GameUser.Instance.IsGuest())
            {
                _isShared = false;
            }
            else
            {
                _isShared = true;
            }
            
            _collectBtn = ObjectUtil.Find(this.gameObject, "BT_Collect");
            Button collectBtn = _collectBtn.GetComponent<Button>();
			collectBtn.onClick.AddListener( OnButtonCollect );

            GameObject node = ObjectUtil.Find( this.gameObject, "TotalWinBG" );
            _totalWin = ObjectUtil.Find( node, "Num" ).GetComponent<ImageFont>();

            if( _payspins.paycoin <= 0 )
            {
			    _totalWin.text = "0";
            }
            else
            {
                _totalWin.text = _payspins.paycoin.ToString("##,##0");
            }
        }

        /// <summary>
        /// Fills the info panel from the same data the count steps use. Example: spin_bonus 1000
        /// and multiplier 3 give "3,000" and "1,000 X 3 MULTIPLIER BONUS". The panel starts hidden
        /// until BT_Info is pressed.
        /// </summary>
        void InitCommonUI()
        {
            Button infoBtn = ObjectUtil.Find( this.gameObject, "BT_Info" ).GetComponent<Button>();
			infoBtn.onClick.AddListener( OnButtonInfo );

			_bonusInfo = ObjectUtil.Find( this.gameObject, "BonusInfo" );
			_bonusInfo.SetActive(false);

            DailySpinData data = CGameManager.Instance.DailySpinData;
			int multiplier  = (int)GameUser.Instance.Multiplier;
            int giftlimit  = GiftManager.Instance.GiftLimit;

			GameObject spin = ObjectUtil.Find( _bonusInfo, "Spin" );
			Text valueNode = ObjectUtil.Find( spin, "BonusValue01" ).GetComponent<Text>();
			Text textNode = ObjectUtil.Find( spin, "BonusValue02" ).GetComponent<Text>();
			
			long calBonus = data.spin_bonus*multiplier;

			valueNode.text = calBonus.ToString("##,##0");
			textNode.text  = string.Format("{0:##,###} <color=#05a2aa> X </color> {1} MULTIPLIER BONUS",
			data.spin_bonus, multiplier);

			GameObject friends = ObjectUtil.Find( _bonusInfo, "Friends" );
			valueNode = ObjectUtil.Find( friends, "FriendsValue01" ).GetComponent<Text>();
			textNode  = ObjectUtil.Find( friends, "FriendsValue02" ).GetComponent<Text>();
            if( data.buddy_bonus > 0 )
            {
                valueNode.text = data.buddy_bonus.ToString("##,##0");
            }
            else
            {
                valueNode.text = "0";
            }
            // Per-friend bonus by integer division, guarded against buddy 0. Example: buddy_bonus
            // 500 with buddy 4 shows 125 X 4.
            long bonus = 0;
            if( data.buddy > 0 )
            {
                bonus = data.buddy_bonus/data.buddy;
            }
            if( bonus > 0 )
            {
                textNode.text  = string.Format("{0} <color=#05a2aa> X </color> {1} FREINDS <color=#a4a8a8> (MAX {2:##,###} FRIENDS) </color>",
			    bonus, data.buddy, giftlimit);
            }
            else
            {
                textNode.text  = string.Format("0 <color=#05a2aa> X </color> {0} FREINDS <color=#a4a8a8> (MAX {1:##,###} FRIENDS) </color>",
			    data.buddy, giftlimit);
            }

            if (GameUser.Instance.IsGuest())
            {
                friends.SetActive(false);
            }
            else
            {
                friends.SetActive(true);
            }

        }

        public void OnButtonShare(bool isOn)
		{
            if(isOn)
            {
                _isShared = true;
            }
            else
            {
                _isShared = false;
            }
        }

        /// <summary>
        /// Response handler for the share request. It ignores replies whose proto isn't
        /// "daily_bonus" or whose is_valid isn't "ok", and posts the feed only if the user is still
        /// marked shared when the reply arrives.
        /// </summary>
        void okWebFeedCallback( JsonData data )
		{
            string type  = JsonWrapper.GetString(data, "proto");
			string valid = JsonWrapper.GetString(data, "is_valid");
			if( type != "daily_bonus" || valid != "ok")
			{
				return;
			}

            string rewardKey = JsonWrapper.GetString(data, "reward_key");
            long rewardPayCoin = JsonWrapper.GetLong(data, "reward_pay");
            int friendCount = JsonWrapper.GetInt(data, "person");
            
            if( _isShared )
            {
                ShareFeed.DailyBonus( friendCount, rewardPayCoin, rewardKey );
            }
        }

        /// <summary>
        /// Hides the popup before passing the error string on for status handling.
        /// </summary>
        void errWebCallBack(string obj)
        {
            Hide(false);
            CProtocolManager.Instance.CheckProtocolStatus(obj);
        }

        /// <summary>
        /// Picks the balance from the purchase data or the daily spin data according to the mode,
        /// and logs the free-coin event only for the free wheel. It closes the info panel and stops
        /// the count chain and its sounds before updating the top scene.
        /// </summary>
        void CollectCoin()
        {
            DailySpinData data = CGameManager.Instance.DailySpinData;
            long balance = 0;
            OnHideInfo();

            if( _spinType == 1 )
			{
                balance = _payspins.usercoin;
            }
            else
            {
                balance = data.usercoin;

                AppLogEvent.Instance.FreeCoinDailyBonusEvent(data.paycoin);
            }

            if( _seq != null )
            {
                _seq.Kill( false );
            }
            SoundPlayer.Instance.SoundStopByName("SpinNow_WinCount");
            SoundPlayer.Instance.SoundStopByName("SpinNow_DayPlus");

            CTopScene.Instance.SetCoinBalance( (double)balance, 0.0f, 1.0f, true, "DailySpin" );
        }

        /// <summary>
        /// Only when shared, sends the share request with a fresh GUID key and paycoin as value;
        /// its reply goes to okWebFeedCallback. Whether to open the next daily spin layer is
        /// decided before Hide, and the layer opens only for a free wheel shown outside the initial
        /// popup.
        /// </summary>
        public void OnButtonCollect()
        {
            if( _isShared )
            {
                DailySpinData data = CGameManager.Instance.DailySpinData;
                string key   = System.Guid.NewGuid().ToString();
                string value = data.paycoin.ToString();
                CWebProtocol.FiveClicker( "dailybonus", key, value ).Call(okWebFeedCallback, errWebCallBack, false );
            }

            CollectCoin();
            AppLogEvent.Instance.ActionShareEvent("dailybonus", _isShared);

            bool showStampLayer = false;
            if( _spinType == 0 )
            {
                if (!InitialPopup)
                {
                    showStampLayer = true;
                }
            }
            
            Hide( true );

            if( showStampLayer )
            {
                CDailySpinLayer stampLayer = CPopupManager.Instance.CreateDailySpinLayer( CTopScene.Instance.PopUI, true, true );
                stampLayer.AnimCurveDailySpin = _spinWheelCurve;
                stampLayer.Show( CTopScene.Instance.PopUI, true, 0.0f, null, false );
            }
        }

        /// <summary>
        /// Credits the balance first, then hands over to the sign-in popup. This object is
        /// deactivated rather than hidden and is given to the sign-in popup as its parent. Any
        /// parent layer's background is hidden and its close callback is passed on.
        /// </summary>
        public void OnButtonGuestFB()
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

            DailySpinData data = CGameManager.Instance.DailySpinData;
            long balance = 0;
            if( _spinType == 1 )
			{
                balance = _payspins.usercoin;
            }
            else
            {
                balance = data.usercoin;
            }
            CTopScene.Instance.SetCoinBalance( (double)balance, 0.0f, 1.0f, true, "DailySpin" );
            
            CSignInLayer sLayer = CPopupManager.Instance.CreateSignInPopup( CTopScene.Instance.PopUI, false );
            sLayer.InitialPopup = InitialPopup;
            sLayer.SetParentLayer( this );
        	gameObject.SetActive(false);

			if( ParentLayer != null)
			{
				ParentLayer.ShowBG(false);
				sLayer.SetCloseCallback( ParentLayer.GetCloseCallback() );
			}
            
            sLayer.Show( CTopScene.Instance.PopUI, true, 0.0f, null, false );
        }

        /// <summary>
        /// Same collect path as members but without the share request or share log; the new spin
        /// layer is created with both flags false.
        /// </summary>
        public void OnButtonGuestCollect()
        {
            CollectCoin();

            bool showStampLayer = false;
            if( _spinType == 0 )
            {
                if (!InitialPopup)
                {
                    showStampLayer = true;
                }
            }
            
            Hide( true );

            if( showStampLayer )
            {
                CDailySpinLayer stampLayer = CPopupManager.Instance.CreateDailySpinLayer( CTopScene.Instance.PopUI, false, false );
                stampLayer.AnimCurveDailySpin = _spinWheelCurve;
                stampLayer.Show( CTopScene.Instance.PopUI, true, 0.0f, null, false );
            }
        }

        /// <summary>
        /// Toggles the info panel; when opened it grows to full scale over 0.1 s and closes itself
        /// after 30 s unless closed first.
        /// </summary>
        public void OnButtonInfo()
        {
            if (_bonusInfo.activeSelf)
            {
                OnHideInfo();
            }
            else
            {
                _bonusInfo.SetActive(true);

                _seqBonusInfo = DOTween.Sequence();
                _seqBonusInfo.Append(_bonusInfo.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f));
                _seqBonusInfo.AppendInterval(30.0f).OnComplete(OnHideInfo);
                _seqBonusInfo.Play();
            }
        }
		
        /// <summary>
        /// CollectCoin also calls this. The null checks let it run in purchase mode, where
        /// InitCommonUI never runs and _bonusInfo stays null.
        /// </summary>
        void OnHideInfo()
        {
            if( _seqBonusInfo != null )
            {
                _seqBonusInfo.Kill(false);
                _seqBonusInfo = null;
            }

			if( _bonusInfo != null )
			{
                _bonusInfo.transform.DOScale(new Vector3(0f, 0f, 0f), 0.1f);
				_bonusInfo.SetActive(false);
			}
		}
    }
}
