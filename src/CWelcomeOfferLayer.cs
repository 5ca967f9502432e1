/*
 * Popup with three welcome offers. Init wires each child object to a fixed product id and fills
 * its old-coin, coin and price fields from that product's store info. Update refreshes the
 * countdown text once a second from GameUser's remaining deal time. Pressing buy plays a sound,
 * records the product with the payment check and starts the store purchase. _buyFlag blocks repeat
 * presses until OnPayResult arrives.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    public class CWelcomeOfferLayer : CPopupLayer
    {
        private bool _buyFlag;
        private Text _time;
        private float _timer;
        /// <summary>
        /// Product last sent to the store, overwritten on each accepted buy press.
        /// </summary>
        private string _productId = string.Empty;

        public CWelcomeOfferLayer()
        {

        }

        // Use this for initialization
        void Start()
        {
            GameObject offerObj = ObjectUtil.Find(this.gameObject, "100", true);
            Init(offerObj, "3000200");

            offerObj = ObjectUtil.Find(this.gameObject, "200", true);
            Init(offerObj, "3001000");

            offerObj = ObjectUtil.Find(this.gameObject, "300", true);
            Init(offerObj, "3002000");

            GameObject title = ObjectUtil.Find(this.gameObject, "Title", true);
            _time = ObjectUtil.Find(title, "Time", true).GetComponent<Text>();
            _time.text = "00:00:00";
        }

        void Update()
        {
            if (Time.time > _timer)
            {
                // _timer holds the next refresh time, so the text changes at most once per second
                // of scaled time.
                _timer = Time.time + 1f;
                _time.text = TimeUtil.GetLeftTime(GameUser.Instance.DealReamin);
            }
        }

        void Init(GameObject parent, string productid)
        {
            Button btnBuy = ObjectUtil.Find(parent, "BuyBT", true).GetComponent<Button>();
            // Each lambda captures its own product id, so each of the three buttons buys its own
            // product.
            btnBuy.onClick.AddListener(() => { OnBuyButton(productid); });

            productInfo product = CStoreManager.Instance.GetProductInfo(productid);
            ImageFontNonPool wasValue = ObjectUtil.Find(parent, "WasValue", true).GetComponent<ImageFontNonPool>();
            wasValue.text = string.Format("{0:##,###}", product.origin_coin);
            ImageFontNonPool coinValue = ObjectUtil.Find(parent, "CoinValue", true).GetComponent<ImageFontNonPool>();
            coinValue.text = string.Format("{0:##,###}", product.coin);
            ImageFontNonPool dollarValue = ObjectUtil.Find(parent, "Dollar", true).GetComponent<ImageFontNonPool>();
            // The ##.### format drops trailing zeros: 4.99 prints as 4.99, and 5 prints as 5 with
            // no decimal point.
            dollarValue.text = string.Format("{0:##.###}", product.amount);

        }

        private void OnBuyButton(string productid)
        {
            if (_buyFlag)
            {
                return;
            }

            SoundPlayer.Instance.SoundPlayByName("CommonPurchaseClick", 0f, false);

            _buyFlag = true;

            _productId = productid;

            CPaymentCheck.Instance.BuyProductId = _productId;
            CPaymentCheck.Instance.PayType = PayType.Coin;

            CPaymentCheck.Instance.SetOnPayResult(OnPayResult);

            CStoreManager.Instance.BuyProductID(_productId, string.Empty);
        }

        public void OnPayResult(StoreResultCode res, CPayment pay)
        {			
            // The flag is cleared first, so after a cancel, when the popup stays open, another
            // offer can be bought.
            _buyFlag = false;
            if (res != StoreResultCode.Cancel)
            {
                //구매성공일경우도 그냥 닫기
                Hide(false);
            }
        }
    }
}
