namespace SytaTo
{
    /// <summary>
    /// Central table of string keys for assets. Each value has to equal the asset bundle label or
    /// prefab name it points at. These are const, so other assemblies that use them keep the old
    /// text until they are rebuilt. ASSET_COMMONUI in the scene region holds the same value as
    /// ASSET_PREFAB_COMMONUI.
    /// </summary>
    public class AssetList
    {
        #region Asset Label
        /// <summary>
        /// Asset bundle labels, all lower case. A label value has to match the label given to the
        /// bundle, which is a separate key from the prefab names further down.
        /// </summary>
        public const string ASSET_BUNDLE_LABEL_BILLBOARD = "slotbillboard";
        public const string ASSET_BUNDLE_LABEL_SHOP = "shop";
        public const string ASSET_BUNDLE_LABEL_GIFT = "inbox";
        public const string ASSET_BUNDLE_LABEL_COMMONPOP = "commonpop";
        public const string ASSET_BUNDLE_LABEL_TOPFRAME = "topframe";
        public const string ASSET_BUNDLE_LABEL_LOBBYFRAME = "lobbyframe";
        public const string ASSET_BUNDLE_LABEL_LOBBY = "lobby";
        public const string ASSET_BUNDLE_LABEL_DAILYSPIN = "dailyspin";
        public const string ASSET_BUNDLE_LABEL_DAILYSTAMP = "dailystamp";
        public const string ASSET_BUNDLE_LABEL_SLOTBOTTOM = "slotbottom";
        public const string ASSET_BUNDLE_LABEL_SLOTPOP = "slotpop";
        public const string ASSET_BUNDLE_LABEL_SLOTEFFECT = "sloteffect";
        public const string ASSET_BUNDLE_LABEL_NEWEVENT = "newevent";
        public const string ASSET_BUNDLE_LABEL_SALEEVENT = "saleevent";
        /// <summary>
        /// This bundle label is lower case, while the matching billboard prefab name in
        /// ASSET_PREFAB_BILLBOARD_DF is mixed case. The two are different keys and cannot stand in
        /// for each other.
        /// </summary>
        public const string ASSET_BUNDLE_LABEL_SLOT_DF = "doublefortunejewel";
        /// <summary>
        /// The two labels below start with this prefix value plus a hyphen. Changing the prefix
        /// text does not update them, so edit all three together.
        /// </summary>
        public const string ASSET_BUNDLE_LABEL_BUILLBOARD_PREFIX = "billboard";
        public const string ASSET_BUNDLE_LABEL_BUILLBOARD_IMAGE = "billboard-image";
        public const string ASSET_BUNDLE_LABEL_BUILLBOARD_ANI = "billboard-ani";
        #endregion

        #region Asset Prefab

        /// <summary>
        /// Prefab(CommonUI/CommonUI.prefab) 공통화면 UI명
        /// </summary>
        public const string ASSET_PREFAB_COMMONUI = "CommonUI";

        /// <summary>
        /// Prefab(CommonUI/CommonUI.prefab) 상단UI명
        /// </summary>
        public const string ASSET_PREFAB_TOPUI = "TopUI";

        /// <summary>
        /// Prefab(CommonUI/CommonUI.prefab) 인앱처리UI명
        /// </summary>
        public const string ASSET_PREFAB_PURCHASE_WAIT = "PurchaseWait";

        /// <summary>
        /// Prefab(UI/PurchaseWait.prefab) 슬롯돌리는 UI명
        /// </summary>
        public const string ASSET_PREFAB_SPINNER_WAIT = "SpinnerWait";

        /// <summary>
        /// Prefab(CommonUI/CommonUI.prefab) 팝업UI명
        /// </summary>
        public const string ASSET_PREFAB_POPUI = "PopUI";

        /// <summary>
        /// Prefab(CommonUI/CommonUI.prefab) SysUI명
        /// </summary>
        public const string ASSET_PREFAB_SYSUI = "SystemUI";

        /// <summary>
        /// Prefab(CommonUI/CommonUI.prefab) 공통사운드
        /// </summary>
        public const string ASSET_PREFAB_COMMONSOUND = "CommonSound";

        /// <summary>
        /// Prefab(Effect/Coin.prefab) 코인이팩트;
        /// </summary>
        public const string ASSET_PREFAB_COIN = "Coin";

        /// <summary>
        /// Prefab(Effect/Coin_Light.prefab) 코인이팩트;
        /// </summary>
        public const string ASSET_PREFAB_COINLIGHT = "Coin_Light";

        /// <summary>
        /// Prefab(CommonUI/CoinCanvas.prefab) 코인이팩트;
        /// </summary>
        public const string ASSET_PREFAB_COINCANVAS = "CoinCanvas";
        /// <summary>
        /// Prefab(StagePage/CoinCanvas.prefab) 카메라
        /// </summary>
        public const string ASSET_PREFAB_CAMERA = "Camera";

        /// <summary>
        /// Prefab(StagePage/StagePageBlank.prefab) 로비 슬롯배너의 틀
        /// </summary>
        public const string ASSET_PREFAB_LOBBY_PAGEBLANK = "StagePageBlank";

        /// <summary>
        /// Prefab(StagePage/StagePage.prefab) 로비 슬롯배너
        /// </summary>
        public const string ASSET_PREFAB_LOBBY_PAGE = "StagePage";

        /// <summary>
        /// Billboard prefab names, one per slot, plus the InitialBet, ComingSoon and Machine
        /// entries. ASSET_PREFAB_INITIALBET further down holds the same value as
        /// ASSET_PREFAB_BILLBOARD_IB.
        /// </summary>
        public const string ASSET_PREFAB_BILLBOARD_IB = "InitialBet";
        public const string ASSET_PREFAB_BILLBOARD_CS = "ComingSoon";
        public const string ASSET_PREFAB_BILLBOARD_MC = "Machine";
        public const string ASSET_PREFAB_BILLBOARD_BP = "BlackPearl";
        public const string ASSET_PREFAB_BILLBOARD_BC = "BuffaloCoin";
        public const string ASSET_PREFAB_BILLBOARD_CW = "CrazyWild";
        public const string ASSET_PREFAB_BILLBOARD_DF = "DoubleFortuneJewel";	
        public const string ASSET_PREFAB_BILLBOARD_GB = "GoldBomb";
        public const string ASSET_PREFAB_BILLBOARD_GD = "GoldenDiamond";
        public const string ASSET_PREFAB_BILLBOARD_IG = "ImperialGarden";
        public const string ASSET_PREFAB_BILLBOARD_MF = "MillionaireFortune";
        public const string ASSET_PREFAB_BILLBOARD_QA = "QueenofAtlantis";
        public const string ASSET_PREFAB_BILLBOARD_SP = "ShinyPearl";
        public const string ASSET_PREFAB_BILLBOARD_WJ = "WolfJackpot";
        public const string ASSET_PREFAB_BILLBOARD_SS = "SizzlingSevens";
        public const string ASSET_PREFAB_BILLBOARD_FP = "FortunePiggy";


        /// <summary>
        /// Prefab (CommonUI/Popup/BuyCoins.prefab) 상점
        /// </summary>

        public const string ASSET_PREFAB_POPUI_BUYCOINS = "BuyCoins";
        /// <summary>
        /// Android variant of the shop pop-up. It is kept under its own prefab name next to
        /// BuyCoins.
        /// </summary>
        public const string ASSET_PREFAB_POPUI_BUYCOINS_AOS = "BuyCoins_AOS";

        /// <summary>
        /// Prefab (CommonUI/Popup/Purchase.prefab) 구매 완료
        /// </summary>

        public const string ASSET_PREFAB_POPUI_PURCHASE = "Purchase";

        /// <summary>
        /// These offer pop-ups have no summary; the value is the prefab name as it stands. The last
        /// one begins with a digit, which is allowed because it is only a string key.
        /// </summary>
        public const string ASSET_PREFAB_POPUI_MYSTERYDEAL = "MysteryDeal";
        public const string ASSET_PREFAB_POPUI_WELCOMEOFFER = "WelcomeOffer";
        public const string ASSET_PREFAB_POPUI_FIRSTPURCHASE = "1stPurchase";

        /// <summary>
        /// Prefab (CommonUI/Popup/Gift/CollectGift.prefab) 수집하기
        /// </summary>

        public const string ASSET_PREFAB_POPUI_COLLECTGIFT = "CollectGift";

        /// <summary>
        /// Prefab (CommonUI/Popup/Gift/GiftCollect.prefab) 보낸선물 수집완료
        /// </summary>

        public const string ASSET_PREFAB_POPUI_GIFTCOLLECT = "GiftCollect";

        /// <summary>
        /// Prefab (CommonUI/Popup/Gift/GiftCollectSeven.prefab) 보너스지원 수집완료
        /// </summary>

        public const string ASSET_PREFAB_POPUI_GIFTCOLLECTSEVEN = "GiftCollectSeven";

        /// <summary>
        /// Prefab (CommonUI/Popup/Gift/GiftInvite.prefab) 받은보너스지원 수집완료
        /// </summary>

        public const string ASSET_PREFAB_POPUI_GIFTINVITE = "GiftInvite";

        /// <summary>
        /// Prefab (CommonUI/Popup/Gift/Gifts.prefab) 수집 리스트
        /// </summary>

        public const string ASSET_PREFAB_POPUI_GIFTS = "Gifts";

        /// <summary>
        /// Prefab (CommonUI/Popup/Gift/GiftSend.prefab) 친구에게 보너스지원 보내기 완료
        /// </summary>

        public const string ASSET_PREFAB_POPUI_GIFTSEND = "GiftSend";

        /// <summary>
        /// Prefab (CommonUI/Popup/Gift/InviteGift.prefab) 보너스지원 받은 기록
        /// </summary>

        public const string ASSET_PREFAB_POPUI_INVITEGIFT = "InviteGift";

        /// <summary>
        /// Prefab (CommonUI/Popup/Gift/RewardCoin.prefab) 수집할 시간이 되면 표시되는 팝업
        /// </summary>

        public const string ASSET_PREFAB_POPUI_REWARDCOIN = "RewardCoin";

        /// <summary>
        /// Prefab (CommonUI/Popup/Gift/GiftHeart.prefab) 수집할 시간이 되면 표시되는 팝업
        /// </summary>

        public const string ASSET_PREFAB_POPUI_GIFTHEART = "GiftHeart";

        /// <summary>
        /// Prefab (CommonUI/Popup/About.prefab) 버전정보 및 운영방침
        /// </summary>

        public const string ASSET_PREFAB_POPUI_ABOUT = "About";

        /// <summary>
        /// Prefab (CommonUI/Popup/ConnectError.prefab, ConnectFail.prefab, ConnectLost.prefab, ConnectProblem.prefab)
        /// </summary>

        public const string ASSET_PREFAB_POPUI_CONNERROR = "ConnectError";
        /// <summary>
        /// Each connection state has its own prefab, and all four share the summary above. Keep the
        /// values in step with those prefab names.
        /// </summary>
        public const string ASSET_PREFAB_POPUI_CONNFAIL = "ConnectFail";
        public const string ASSET_PREFAB_POPUI_CONNLOST = "ConnectLost";
        public const string ASSET_PREFAB_POPUI_CONNPROBLEM = "ConnectProblem";

        /// <summary>
        /// Prefab (CommonUI/Popup/Setting.prefab) 고객센터 및 개인정보
        /// </summary>

        public const string ASSET_PREFAB_POPUI_SETTING = "Setting";
        /// <summary>
        /// This is a separate prefab from Setting; the two names differ only by the leading C.
        /// </summary>
        public const string ASSET_PREFAB_POPUI_CSETTING = "CSetting";

        /// <summary>
        /// Prefab (CommonUI/Popup/MainTenance.prefab) 점검 중
        /// </summary>

        public const string ASSET_PREFAB_POPUI_MAINTENANCE = "MainTenance";

        /// <summary>
        /// Prefab (CommonUI/Popup/NotEnoughCoins.prefab) 코인 부족 팝업
        /// </summary>
        public const string ASSET_PREFAB_POPUI_NOTENOUGHCOINS = "NotEnoughCoins";

        /// <summary>
        /// Prefab (CommonUI/Popup/RemoveSlot.prefab) 모든 광고 제거하기
        /// </summary>
        public const string ASSET_PREFAB_POPUI_REMOVESLOT = "RemoveSlot";

        /// <summary>
        /// Prefab (CommonUI/Popup/SignIn.prefab, SignOut.prefab) 계정 연동 팝업
        /// </summary>

        public const string ASSET_PREFAB_POPUI_SIGNIN = "SignIn";
        /// <summary>
        /// Sign-out shares the sign-in summary above but is its own prefab.
        /// </summary>
        public const string ASSET_PREFAB_POPUI_SIGNOUT = "SignOut";

        /// <summary>
        /// Prefab (CommonUI/Popup/StorageFull.prefab) 가득 찬 팝업
        /// </summary>
        public const string ASSET_PREFAB_POPUI_STORAGEFULL = "StorageFull";

        /// <summary>
        /// Prefab (CommonUI/Popup/Support.prefab, SupportSuccess.prefab) 고객지원 팝업
        /// </summary>
        public const string ASSET_PREFAB_POPUI_SUPPORT = "Support";
        /// <summary>
        /// Pop-up that follows Support. It is listed under the same summary but has a separate
        /// prefab name.
        /// </summary>
        public const string ASSET_PREFAB_POPUI_SUPPORT_SUCCESS = "SupportSuccess";

        /// <summary>
        /// Prefab (CommonUI/Popup/UpdateCheck.prefab) 업데이트 팝업
        /// </summary>

        public const string ASSET_PREFAB_POPUI_UPDATECHECK = "UpdateCheck";

        public const string ASSET_PREFAB_POPUI_RATEUS = "RateUs";

        /// <summary>
        /// Prefab (CommonUI/Popup/WelcomeBack.prefab) 환영합니다 팝업
        /// </summary>
        public const string ASSET_PREFAB_POPUI_WELCOMEBACK = "WelcomeBack";

        /// <summary>
        /// Prefab (CommonUI/Popup/FacebookRewards.prefab) 페이스북 보상 팝업
        /// </summary>
        public const string ASSET_PREFAB_POPUI_FACEBOOKREWARD = "FacebookRewards";

        /// <summary>
        /// Prefab (CommonUI/Popup/AndroidExit.prefab) 안드로이드 종료 전용 팝업
        /// </summary>
        public const string ASSET_PREFAB_POPUI_ANDROIDEXIT = "AndroidExit";

        /// <summary>
        /// Mystery pop-up family. Constant names and values do not line up word for word, so search
        /// by the string value when renaming one of these prefabs.
        /// </summary>
        public const string ASSET_PREFAB_POPUI_MYSTERYCOMPLETE = "MysteryComplete";
        public const string ASSET_PREFAB_POPUI_MYSTERYLEVELBOOSTER = "Mystery2xBooster";
        public const string ASSET_PREFAB_POPUI_MYSTERYMULTIPIER = "Mystery20xMultiplier";
        public const string ASSET_PREFAB_POPUI_MYSTERYSLOT = "MysterySlot";

        /// <summary>
        /// Prefab (CommonUI/Popup/MobilePop.prefab) 모바일 팝업
        /// </summary>
        public const string ASSET_PREFAB_POPUI_MOBILEPOP = "MobilePop";

        /// <summary>
        /// Prefab (CommonUI/Popup/Fortune Vault.prefab) 저금통 팝업
        /// </summary>
        public const string ASSET_PREFAB_POPUI_VAULT = "Vault";

        /// <summary>
        /// Prefab (CommonUI/Popup/Bingo_Board.prefab) 빙고 게임 코어
        /// </summary>
        public const string ASSET_PREFAB_POPUI_BINGOGAME = "Bingo_Board";
        /// <summary>
        /// Prefab (CommonUI/Popup/Bingo_PopUp.prefab) 빙고 내용 팝업
        /// </summary>
        public const string ASSET_PREFAB_POPUI_BINGOPOPUP = "Bingo_PopUp";

        /// <summary>
        /// Prefab (CommonUI/Popup/Bingo_Slot_Cut.prefab) 빙고 10회 돌릴 때 표시되는 배너
        /// </summary>
        public const string ASSET_PREFAB_POPUI_BINGOBANNER = "Bingo_Slot_Cut";

        /// <summary>
        /// Prefab (CommonUI/Popup/SpecialDeal.prefab) 스페셜 딜
        /// </summary>
        public const string ASSET_PREFAB_POPUI_DEAL = "SpecialDeal";

        /// <summary>
        /// Prefab (CommonUI/Popup/SaleEvent.prefab) 세일 이벤트
        /// </summary>
        public const string ASSET_PREFAB_POPUI_SALE = "SaleEvent";


        /// <summary>
        /// Prefab (CommonUI/Popup/EventPop.prefab) 이벤트 팝업
        /// </summary>
        public const string ASSET_PREFAB_POPUI_EVENTPOP = "EventPop";

        /// <summary>
        /// Prefab (CommonUI/Popup/PopBG.prefab) 코인 토네이도 팝업
        /// </summary>
        public const string ASSET_PREFAB_POPUI_POPBG = "PopBG";

        /// <summary>
        /// VIP pop-up and its level-up variant. The values differ only by the UP suffix.
        /// </summary>
        public const string ASSET_PREFAB_POPUI_VIP = "VIP";
        public const string ASSET_PREFAB_POPUI_VIPUP = "VIPUP";

        public const string ASSET_PREFAB_POPUI_COINEFF = "CoinEFF";

        /// <summary>
        /// Prefab (CommonUI/Popup/Freegame.prefab) Freegame
        /// </summary>
        public const string ASSET_PREFAB_POPUI_TOLOBBY = "Freegame";
        /// <summary>
        /// Same value as ASSET_PREFAB_POPUI_TOLOBBY just above, so both constants resolve to the
        /// one Freegame prefab. Renaming that prefab means changing both.
        /// </summary>
        public const string ASSET_PREFAB_POPUI_FREEGAME = "Freegame";
        /// <summary>
        /// Lobby variant of Freegame, kept under a separate prefab name.
        /// </summary>
        public const string ASSET_PREFAB_POPUI_FREEGAME_LOBBY = "Freegame_Lobby";
        /// <summary>
        /// Prefab (CommonUI/Popup/Banner.prefab) 인게임 팝업
        /// </summary>
        public const string ASSET_PREFAB_BANNER = "Banner";
        /// <summary>
        /// DailySpin.prefab DailySpin title 팝업
        /// </summary>
        public const string ASSET_PREFAB_DAILYSPIN = "DailySpin";
        /// <summary>
        /// DailyStamp.prefab DailyStamp title 팝업
        /// </summary>
        public const string ASSET_PREFAB_DAILYSTAMP = "DailyStamp";
        /// <summary>
        /// Event.prefab Event title 팝업
        /// </summary>
        public const string ASSET_PREFAB_EVENT = "Event";
        /// <summary>
        /// Status.prefab 활성화된 Event title 팝업
        /// </summary>
        public const string ASSET_PREFAB_STATUS = "Status";
        /// <summary>
        /// Same value as ASSET_PREFAB_POPUI_GIFTS, so both keys name the one Gifts prefab.
        /// </summary>
        public const string ASSET_PREFAB_GIFTS = "Gifts";
        /// <summary>
        /// Same value as ASSET_PREFAB_BILLBOARD_IB.
        /// </summary>
        public const string ASSET_PREFAB_INITIALBET = "InitialBet";

        public const string ASSET_PREFAB_POPUI_OPENTOALL = "OpenToAll";
        public const string ASSET_PREFAB_POPUI_PUSHNOTICE = "PushNotice";
        public const string ASSET_PREFAB_POPUI_MYSTERYGIFT = "MysteryGift";
        #endregion
        #region Asset Scene

        /// <summary>
        /// Common UI Scene
        /// </summary>
        public const string ASSET_COMMONUI = "CommonUI";

        /// <summary>
        /// Bottom UI Scene
        /// </summary>
        public const string ASSET_PREFAB_SLOT_BOTTOMUI = "BottomUI";

        /// <summary>
        /// Tournament UI
        /// </summary>
        public const string ASSET_SLOT_TOURNAMENT = "Tournament";

        /// <summary>
        /// SlotPop.prefab prefab명
        /// </summary>
        public const string ASSET_PREFAB_SLOT_SLOTPOPUI = "SlotPop";

        /// <summary>
        /// The value does not follow the constant name, so search by the string when renaming this
        /// effect prefab.
        /// </summary>
        public const string ASSET_PREFAB_SLOT_EFFECT = "NewEffect";

        #endregion

    }
}
