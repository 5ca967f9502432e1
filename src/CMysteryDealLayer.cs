/*
 * Shows a timed mystery deal for one slot. Init loads the slot's title image from the CDN, prints
 * the product's coins and its old and new price, and wires the buy and inbox buttons. Buying goes
 * through CPaymentCheck and CStoreManager. A successful payment sends an INSTANT mission request
 * and refreshes store items before the popup hides. Closing outside the inbox sends an INBOX
 * request, refreshes store items and asks for an inbox collect. Update counts the remaining
 * seconds down on the expiry label.
 */
namespace SytaTo
{
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using UnityEngine.SceneManagement;

    public class CMysteryDealLayer : CPopupLayer
    {
        private ImageFont _coin;
        private ImageFont _was;
        private ImageFont _now;

        private Text _expireTime;

        /// <summary>
        /// Holds the Time.time at which the next countdown tick is due; it starts at 0.
        /// </summary>
        private float _deltaTime;

        private bool _buyFlag;          // 구매 결과 처리중

        private PaymentDailySpin _payspins;
        private string _buyProductId;
        private string _buyRequestId;


        private string _productId = string.Empty;

        private int _completedSlot;
        private string _dealtype;
        /// <summary>
        /// Seconds left on the deal. Update lowers it by one per tick and stops at 0.
        /// </summary>
        private long _remain;

        private bool _isInbox;
        private bool _isTopUI;

        private CLobbyScene _lobby;

        public CMysteryDealLayer()
        {
        }

        public void SetLobbyScene(CLobbyScene scene)
        {
            _lobby = scene;
        }

        public void Init(int slotid, string productid, string dealtype, long remain, bool isInbox = false, bool isTopUI = false)
        {
            _completedSlot = slotid;
            _dealtype = dealtype;

            _productId = productid;
            _remain = remain;
            _isInbox = isInbox;
            _isTopUI = isTopUI;

            GameObject popImage = ObjectUtil.Find(gameObject, "PopImage", true);

            Image title = ObjectUtil.Find(popImage, "TitleImage", true).GetComponent<Image>();
            if (title != null)
            {
                // The URL is built from the CDN base and slot id, e.g. slot 5 gives
                // {CDN}/images/slotimg/Mystery_5.png.
                string path = string.Format("{0}/images/slotimg/Mystery_{1}.png", CGameManager.Instance.CDN_URL, slotid);
                CImageManager.Instance.LoadNormalImage(path, title, LoadImageNormal, true);
            }

            productInfo pd = CStoreManager.Instance.GetProductInfo(productid);

            _coin = ObjectUtil.Find(popImage, "CoinValue", true).GetComponent<ImageFont>();
            _coin.text = string.Format("{0:##,##0}", pd.coin);

            _was = ObjectUtil.Find(popImage, "WasValue", true).GetComponent<ImageFont>();
            // The ##.## format drops trailing zeros and a leading zero: 4.99 prints 4.99, 5.00
            // prints 5 and 0.99 prints .99.
            _was.text = string.Format("{0:##.##}", pd.origin_amount);

            _now = ObjectUtil.Find(popImage, "NowValue", true).GetComponent<ImageFont>();
            _now.text = string.Format("{0:##.##}", pd.amount);

            _expireTime = ObjectUtil.Find(popImage, "Time", true).GetComponent<Text>();
            // This text is shown until the first Update tick overwrites it, which happens only
            // when _remain is above 0.
            _expireTime.text = "72:00:00";

            Button buyBt = ObjectUtil.Find(gameObject, "BT_Buy", true).GetComponent<Button>();
            buyBt.onClick.AddListener(() => OnButtonBuy(pd.productid));

            Button inboxBt = ObjectUtil.Find(gameObject, "BT_Inbox", true).GetComponent<Button>();
            // The inbox button is hidden when the popup is opened from the inbox or from the top
            // UI.
            if (_isInbox || _isTopUI)
            {
                inboxBt.gameObject.SetActive(false);
            }
            else
            {
                inboxBt.onClick.AddListener(OnButtonInbox);
            }
        }

        /// <summary>
        /// From the inbox, close reopens the lobby's inbox view if a lobby is set. Otherwise it
        /// sends the INBOX request first.
        /// </summary>
        public override void OnButtonClose()
        {
            if (_isInbox)
            {
                if(_lobby != null)
                {
                    _lobby.OnButtonInbox();
                }

                base.OnButtonClose();
            }
            else
            {
                OnButtonInbox();
            }

        }

        private void OnButtonInbox()
        {
            // 미스테리 수령
            CTopScene.Instance.ShowWaitSpinner(true);
            CWebProtocol.MysterySlotMission(4099, _completedSlot, 0, _dealtype, "INBOX").Call(
                delegate (LitJson.JsonData json)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);

                    // The store and inbox requests are issued before the close call, and their
                    // failure callbacks do nothing.
                    CWebProtocol.StoreItem().Call(
                        delegate (LitJson.JsonData data)
                        {
                            CWebProtocolParser.ParseStoreItem(data);
                        }
                        ,
                        delegate (string msg)
                        {
                        }
                    );

                    CProtocolManager.Instance.RequestInboxCollect(
                        delegate (bool result)
                        {
                        }
                    );

                    // Calls base.OnButtonClose directly, because this class's override would send
                    // the INBOX request again.
                    base.OnButtonClose();
                }
                ,
                delegate (string msg)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    base.OnButtonClose();
                }
            );
        }

        /// <summary>
        /// Sends the INSTANT mission request for the stored slot and deal type, then refreshes
        /// store items. The spinner is cleared on either outcome.
        /// </summary>
        private void OnUseInstant(string productid = "")
        {
            // 미스테리 즉시사용
            CTopScene.Instance.ShowWaitSpinner(true);
            CWebProtocol.MysterySlotMission(4099, _completedSlot, 0, _dealtype, "INSTANT").Call(
                delegate (LitJson.JsonData json)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);

                    CWebProtocol.StoreItem().Call(
                        delegate (LitJson.JsonData data)
                        {
                            CWebProtocolParser.ParseStoreItem(data);
                        }
                        ,
                        delegate (string msg)
                        {
                        }
                    );
                }
                ,
                delegate (string msg)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                }
            );
        }

        public void OnButtonBuy(string productid)
        {
            // Ignores presses while a purchase is still waiting for OnPayResult.
            if (_buyFlag) return;

            SoundPlayer.Instance.SoundPlayByName("CommonPurchaseClick");

            BuyProduct(productid);
        }

        private void BuyProduct(string productid)
        {
            _buyFlag = true;
            _productId = productid;

            CPaymentCheck.Instance.BuyProductId = _productId;
            CPaymentCheck.Instance.PayType = PayType.Coin;
            CPaymentCheck.Instance.SetOnPayResult(OnPayResult);

            CStoreManager.Instance.BuyProductID(_productId, string.Empty);
        }

        public void OnPayResult(StoreResultCode res, CPayment pay)
        {
            _buyFlag = false;

            // On success the deal is used at once and the popup hides. Any failure except Cancel
            // goes through OnButtonClose, which outside inbox mode sends the INBOX request. Cancel
            // leaves the popup open for another try.
            if (res == StoreResultCode.Success)
            {
                OnUseInstant(_productId);
                Hide(false);
            }
            else if (res != StoreResultCode.Cancel)
            {
                OnButtonClose();
            }
        }

        void Update()
        {
            // Ticks at most once per second. For example, with frames at 0.2, 0.7 and 1.3 seconds,
            // only 0.2 and 1.3 tick, because the first tick sets the next due time to 1.2.
            if (Time.time > _deltaTime)
            {
                _deltaTime = Time.time + 1.0f;

                if (_remain > 0)
                {
                    // The value is shown before it is lowered, so TimeUtil formats 3600 first and
                    // 3599 on the next tick.
                    _expireTime.text = TimeUtil.GetLeftTime(_remain--);
                }
            }
        }

        private void LoadImageNormal(string url, Image target, Texture2D texture)
        {
            if (texture != null)
            {
                if (target != null)
                {
                    Color32 c = target.color;
                    target.color = new Color32(c.r, c.g, c.b, 255);

                    // Builds a sprite over the whole downloaded texture with a centered pivot,
                    // after full alpha has been restored. A null texture or target leaves the
                    // image as it is.
                    target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }
            else
            {
            }
        }

        protected override void OnShow()
        {
            SoundPlayer.Instance.SoundPlayByName("OpenToAll");
        }
    }
}
