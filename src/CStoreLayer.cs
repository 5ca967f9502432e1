/*
 * Builds the coin store popup when it starts and turns a buy click into a purchase request. Init
 * picks one of three product panels from the user's sale state, and each panel holds a Rookie tab
 * and a HighRoller tab behind two toggles. A tab is filled with products the first time it is
 * shown, either by InitToggle or by a toggle handler, and a per-tab flag stops it from being
 * filled twice. A buy click sets up the payment checker and blocks further buys until OnPayResult
 * or hiding clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SytaTo
{
    /// <summary>
    /// 상점UI.
    /// </summary>
    public class CStoreLayer : CPopupLayer
    {
        //상점UI용 구조체.
        public class StoreUI
        {
            public int index;
            public ImageFontNonPool coins;
            public Text vippt;
            public ImageFontNonPool price;
            public ImageFontNonPool wascoins;
            public ImageFontNonPool percent;
            public GameObject statusup;
            public Button btn;
        }

        /// <summary>
        /// Sale banner image. It stays fully transparent until LoadImage receives a texture.
        /// </summary>
        private Image  _saleImage;

        /// <summary>
        /// Set while a pair of sale sounds is pending, so the five slots filled in one pass start
        /// only one pair.
        /// </summary>
        private bool _playCoinSaleSound;
        /// <summary>
        /// Base delay in seconds of the sale animation. The percent label blinks around it, and the
        /// coin count starts 0.3 s after it.
        /// </summary>
        private float _saleCoinAniDelay = 0.5f;
        /// <summary>
        /// Set by OnButtonBuy and cleared by OnPayResult or OnHide. While it is set, further buy
        /// clicks are ignored.
        /// </summary>
        private bool _buyFlag;

        private bool _isSale;
        private bool _isFirst;

        /// <summary>
        /// Gains five entries each time a tab is filled, in slot order 5 down to 1.
        /// </summary>
        private List<CStoreLayer.StoreUI> _uiList = new List<StoreUI>();

        private string _category;
        /// <summary>
        /// Each flag turns true once its tab is filled, so slots and their buy listeners are
        /// created only once.
        /// </summary>
        private bool _initRookieTab = false;
        private bool _initHighRollerTab = false;

        /// <summary>
        /// The image on each toggle is shown only while its tab is not the selected one.
        /// </summary>
        private Image _rookieCheck;
        private Image _highCheck;

        protected override void OnShow()
        {
        }

        protected override void OnHide()
        {
            _buyFlag = false;
        }

        public override void OnButtonClose()
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
            // The close event is logged only when the store was not opened as an initial popup.
            if (this.InitialPopup == false)
                AppLogEvent.Instance.CloseBuyCoinsEvent();

            Hide(false);
        }

        private void Start()
        {
            Init();
        }

        private void Init()
        {
            GameObject root = this.gameObject;

            GameObject product = ObjectUtil.Find(root, "Product", true);
            GameObject product2x = ObjectUtil.Find(root, "Product2X", true);
            GameObject saleEvent = ObjectUtil.Find(root, "SaleEvent", true);
            Text minLevel = ObjectUtil.Find(root, "MinLevel", true).GetComponent<Text>();
            minLevel.text = GameUser.Instance.Level.ToString();

            product.SetActive(false);
            product2x.SetActive(false);
            saleEvent.SetActive(false);

            //구매여부 확인.
            _isSale = GameUser.Instance.IsSale;
            _isFirst = GameUser.Instance.IsFirstPurchase;

            _category = CPurchase.SALE_1X;

            if (_isSale == true)
                _category = CPurchase.SALE_2X;

            GameObject tab;

            if (_isSale == true)
            {
                string text = GameUser.Instance.SaleTitle;
                string url = GameUser.Instance.SaleImgUrl;

                // A sale with an image URL uses the SaleEvent panel and loads the banner
                // asynchronously. With an empty URL, the Product2X panel is used.
                if (url.Length > 0)
                {
                    saleEvent.SetActive(true);
                    tab = saleEvent;

                    GameObject obj = ObjectUtil.Find(saleEvent, "Title", true);
                    _saleImage = obj.GetComponent<Image>();
                    // Transparent black hides the empty image until LoadImage sets it to opaque
                    // white.
                    _saleImage.color = new Color32(0, 0, 0, 0);
                    CImageManager.Instance.LoadNormalImage(url, _saleImage, LoadImage);
                }
                else
                {
                    product2x.SetActive(true);
                    tab = product2x;
                }
            }
            else
            {
                product.SetActive(true);
                tab = product;
            }

            GameObject rookieTab = ObjectUtil.Find(tab, "Rookie", true);
            GameObject highTab = ObjectUtil.Find(tab, "HighRoller", true);

            InitToggle(tab, rookieTab, highTab);
        }

        private void InitToggle(GameObject target, GameObject rookieTab, GameObject highTab)
        {
            GameObject toggle = ObjectUtil.Find(target, "Toggle", true);
            Toggle rookieToggle = ObjectUtil.Find(toggle, "RookieTab", true).GetComponent<Toggle>();
            Toggle highToggle = ObjectUtil.Find(toggle, "HighRollerTab", true).GetComponent<Toggle>();
            _rookieCheck = rookieToggle.gameObject.GetComponent<Image>();
            _highCheck = highToggle.gameObject.GetComponent<Image>();

            // The listeners are added before isOn is set below. A Unity toggle calls
            // onValueChanged when isOn changes, so setting the initial state can already run a
            // handler, which fills its tab and sets the flag that keeps the branch below from
            // filling it again.
            rookieToggle.onValueChanged.AddListener((a) => { OnValueChangedRookie(rookieTab, rookieToggle.isOn); });
            highToggle.onValueChanged.AddListener((a) => { OnValueChangedHighRoller(highTab, highToggle.isOn); });


            // Any tabOrder value other than "rookie" opens the HighRoller tab.
            if (CStoreManager.Instance.tabOrder == "rookie")
            {
                rookieTab.SetActive(true);
                highTab.SetActive(false);
                rookieToggle.isOn = true;
                highToggle.isOn = false;
                _rookieCheck.enabled = false;
                _highCheck.enabled = true;

                if (_initRookieTab == false)
                {
                    InitRookieTab(_isSale, _isFirst, rookieTab, _category);
                    _initRookieTab = true;
                }
            }
            else
            {
                rookieTab.SetActive(false);
                highTab.SetActive(true);
                rookieToggle.isOn = false;
                highToggle.isOn = true;
                _rookieCheck.enabled = true;
                _highCheck.enabled = false;

                if (_initHighRollerTab == false)
                {
                    InitHighRollerTab(_isSale, _isFirst, highTab, _category);
                    _initHighRollerTab = true;
                }
            }
        }

        private void OnValueChangedRookie(GameObject tab, bool isOn)
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
            // The handler runs both when its toggle turns on and when it turns off, so the tab's
            // visibility follows isOn. A tab that is not yet filled gets filled even while it is
            // being switched off.
            tab.SetActive(isOn);
            _rookieCheck.enabled = false;
            _highCheck.enabled = true;

            if (_initRookieTab == false)
            {
                InitRookieTab(_isSale, _isFirst, tab, _category);
                _initRookieTab = true;
            }
        }

        private void OnValueChangedHighRoller(GameObject tab, bool isOn)
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
            tab.SetActive(isOn);
            _rookieCheck.enabled = true;
            _highCheck.enabled = false;

            if (_initHighRollerTab == false)
            {
                InitHighRollerTab(_isSale, _isFirst, tab, _category);
                _initHighRollerTab = true;
            }
        }

        private void InitRookieTab(bool isSale, bool isFirst, GameObject target, string category)
        {
            List<productInfo> product1 = CStoreManager.Instance.GetProductList(category);
            // Sorts product ids as strings in descending order, so "1030000" comes before
            // "1002000". SetProductInfo then puts list entry 0 into slot "01".
            product1.Sort((a, b) => b.productid.CompareTo(a.productid));
            SetProductInfo(isSale, isFirst, target, product1);
        }

        private void InitHighRollerTab(bool isSale, bool isFirst, GameObject target, string category)
        {
            List<productInfo> product2 = CStoreManager.Instance.GetHighProductList(category);
            product2.Sort((a, b) => b.productid.CompareTo(a.productid));
            SetProductInfo(isSale, isFirst, target, product2);
        }

        //이벤트 이미지 할당
        private void LoadImage(string url, Image target, Texture2D texture)
        {
            if (texture != null)
            {
                target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                _saleImage.color = new Color32(255, 255, 255, 255);
            }
        }

        //상품정보 설치
        private void SetProductInfo(bool isSale, bool isFirst, GameObject target, List<productInfo> infoList)
        {
            // Fills slots "05" down to "01", with slot n taking list entry n-1. With fewer than
            // five products, the index throws ArgumentOutOfRangeException.
            for (int ii = 5; ii >= 1; ii--)
            {
                string text = string.Format("0{0}", ii);
                GameObject product = ObjectUtil.Find(target, text, true);
                StoreUI ui = new StoreUI();

                ui.index = ii;
                ui.wascoins = ObjectUtil.Find(product, "WasCoins", true).GetComponent<ImageFontNonPool>();
                ui.percent = ObjectUtil.Find(product, "Percent", true).GetComponent<ImageFontNonPool>();
                ui.coins = ObjectUtil.Find(product, "Coins", true).GetComponent<ImageFontNonPool>();

                GameObject btnBG = ObjectUtil.Find(product, "BT_BG", true);
                ui.btn = ObjectUtil.Find(btnBG, "BT_Buy", true).GetComponent<Button>();
                ui.price = ObjectUtil.Find(product, "Dollar", true).GetComponent<ImageFontNonPool>();

                productInfo info = infoList[ui.index - 1];
                SetCoinAndPrice(isSale, ui, info);
                _uiList.Add(ui);
            }
        }

        //코인, 가격 설치
        private void SetCoinAndPrice(bool isSale, StoreUI ui, productInfo info)
        {
            ui.wascoins.text = string.Format("{0:##,##0}", info.origin_coin);
            // The percent uses only # placeholders, so 200 shows "200%" and 0 shows just "%". The
            // price keeps up to two decimals, so 4.99 shows "4.99" and 10 shows "10".
            ui.percent.text = string.Format("{0:####}%", (int)info.morepct);
            ui.price.text = string.Format("{0:##.##}", info.amount);

            if (isSale == true)
            {
                // During a sale, the slot first shows the coins before the sale and later counts
                // up to info.coin.
                ui.coins.text = string.Format("{0:##,##0}", info.origin_coin);
                // 2배 타임 세일 이벤트 시청시 퍼센트 반짝반짝 정지.
                DOVirtual.DelayedCall(_saleCoinAniDelay - 0.1f, () => { ui.percent.gameObject.SetActive(false); }, true);
                DOVirtual.DelayedCall(_saleCoinAniDelay + 0.0f, () => { ui.percent.gameObject.SetActive(true); }, true);

                // With the 0.5 s base, the label goes off at 0.4 s, on at 0.5 s, off at 0.6 s and
                // on at 0.7 s. The last argument, true, runs these delays on unscaled time.
                DOVirtual.DelayedCall(_saleCoinAniDelay + 0.1f, () => { ui.percent.gameObject.SetActive(false); }, true);
                DOVirtual.DelayedCall(_saleCoinAniDelay + 0.2f, () => { ui.percent.gameObject.SetActive(true); }, true);

                // You get 200% more coins! 글자 사라지고, 코인판이 새로운 숫자로 카운팅해서 바뀜.
                DOVirtual.DelayedCall(_saleCoinAniDelay + 0.3f, () => { ui.coins.Reset(); ui.coins.ChangeTo(info.coin, 0.5f); }, true);

                // 사운드재생.
                if (_playCoinSaleSound == false)
                {
                    // Only the first slot of a pass gets here. The sounds play at 0.2 s and 0.7 s,
                    // and the flag is cleared with the second so a later pass can play them again.
                    _playCoinSaleSound = true;
                    DOVirtual.DelayedCall(0.5f - 0.3f, () => { SoundPlayer.Instance.SoundPlayByName("SaleCoinPercent"); });
                    DOVirtual.DelayedCall(1.0f - 0.3f, () => { SoundPlayer.Instance.SoundPlayByName("SaleCoinCounting"); _playCoinSaleSound = false; });
                }
            }
            else
            {
                ui.coins.text = string.Format("{0:##,##0}", info.coin);
            }

            // The listener captures this slot's product, so each button buys its own product id.
            ui.btn.onClick.AddListener(() =>
            {
                OnButtonBuy(info.productid);
            });
        }

        //스타터팩 설치
        private void SetStarterPack(bool isFirst, GameObject target)
        {
            GameObject pack = ObjectUtil.Find(target, "StarterPack", true);

            //스타터팩 초기화.
            pack.SetActive(false);

            GameObject btnBG = ObjectUtil.Find(pack, "BT_BG", true);
            Button btn = ObjectUtil.Find(btnBG, "BT_Buy", true).GetComponent<Button>();
            btn.onClick.RemoveAllListeners();

            if (isFirst == true)
            {
                pack.SetActive(true);

                productInfo info = CStoreManager.Instance.GetProductInfo(CPurchase.STARTERPACK);
                ImageFont coins = ObjectUtil.Find(pack, "Coins", true).GetComponent<ImageFont>();
                coins.text = string.Format("{0:##,##0}", info.coin);
                btn.onClick.AddListener(() =>
                {
                    OnButtonBuy(info.productid);
                });

                ImageFont price = ObjectUtil.Find(pack, "Dollar", true).GetComponent<ImageFont>();
                price.text = string.Format("{0:F}", info.amount);
            }
        }

        /// <summary>
        /// Registered with the payment checker in OnButtonBuy. Any result, including a closed
        /// payment window, allows buying again.
        /// </summary>
        public void OnPayResult(StoreResultCode res, CPayment pay)
        {
            // 결재창에서 강제 클로즈.
            _buyFlag = false;
        }

        public void OnButtonBuy(string pid)
        {
            if (_buyFlag == true)
                return;

            _buyFlag = true;

            SoundPlayer.Instance.SoundPlayByName("CommonPurchaseClick");

            // The checker receives the product, pay type, result callback and this layer before
            // the store manager starts the purchase, so the result can come back here.
            CPaymentCheck.Instance.BuyProductId = pid;
            CPaymentCheck.Instance.PayType = PayType.Coin;
            CPaymentCheck.Instance.SetOnPayResult(OnPayResult);
            CPaymentCheck.Instance.SetStoreLayer(this);

            productInfo info = CStoreManager.Instance.GetProductInfo(pid);
            // The payment-initiated event is logged only for ids found in the product table. The
            // purchase request is sent either way.
            if (info != null)
                AppLogEvent.Instance.PaymentInitiatedEvent(pid, info.amount);
            string couponKind = "none";
            string couponNumber = "0";

            CStoreManager.Instance.BuyProductID(pid, string.Empty);
        }

        //VIP정보 초기화.
        private void SetVipStatus()
        {
            VipData data = CGameManager.Instance.VipData;

            int gradeId = data.grade + 10;
            VipInfoData grademaxinfo = CGameManager.Instance.VipGradeData.GetVipInfo(gradeId);

            GameObject vipBase = ObjectUtil.Find(this.gameObject, "VipValue", true);

            GameObject myCard = ObjectUtil.Find(vipBase, "MyCard", true);
            for (int ii = 10; ii < 120; ii += 10)
            {
                string card = string.Format("{0}", ii);
                GameObject miniCard = ObjectUtil.Find(myCard, card, true);
                if (miniCard == null)
                    continue;

                if (data.grade == ii)
                {
                    miniCard.SetActive(true);
                }
                else
                {
                    miniCard.SetActive(false);
                }
            }

            Text point = ObjectUtil.Find(vipBase, "MyPointValue", true).GetComponent<Text>();
            if (data.point > 0)
                point.text = string.Format("{0:##,##0}", data.point);
            else
                point.text = "0";

            Text mypt = ObjectUtil.Find(vipBase, "TotalPointValue", true).GetComponent<Text>();
            float needpt = VipGradeTable.GetVipGrade(gradeId);
            if (needpt > 0)
                mypt.text = string.Format("/{0:##,##0}", needpt);
            else
                mypt.text = "/0";
        }
    }
}
