/*
 * Shows a one-product purchase popup. Start looks up a fixed store product, prints its coin amount
 * and wires the buy button to that product's id. Pressing buy registers OnPayResult with
 * CPaymentCheck and then starts the store purchase. _buyFlag blocks repeat presses until the
 * result arrives. Any result except Cancel hides the popup.
 */
namespace SytaTo
{
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using DG.Tweening.Plugins.Options;
    using UnityEngine.SceneManagement;

    public class CFirstPurchaseLayer : CPopupLayer
    {
        private bool				_buyFlag = false;		// 구매 결과 처리중

        private string _productId = string.Empty;

        void Start()
        {
            productInfo pd = CStoreManager.Instance.GetProductInfo("3000100");

            Button btn = ObjectUtil.Find(gameObject, "BuyBT", true).GetComponent<Button>();
            // The lambda captures the product looked up in Start, so its id at that moment is the
            // one bought.
            btn.onClick.AddListener(() => OnBuyButton(pd.productid));

            ImageFontNonPool ctext = ObjectUtil.Find(gameObject, "CoinValue", true).GetComponent<ImageFontNonPool>();
            ctext.text = string.Format("{0:##,##0}", pd.coin);

        }

        protected override void SetCloseClickListerner()
        {
            if (gameObject == null)
                return;

            _closeBtn = ObjectUtil.Find(gameObject, "CloseBT", true);
            if (_closeBtn != null)
            {
                _btnClose = _closeBtn.GetComponent<Button>();
                if (_btnClose != null)
                {
                    _btnClose.onClick.AddListener(() => OnButtonClose()); ;
                }
            }
        }

        private void OnBuyButton(string productid)
        {
            // Ignores presses while an earlier purchase is still waiting for OnPayResult.
            if (_buyFlag) return;

            SoundPlayer.Instance.SoundPlayByName("CommonPurchaseClick");

            _buyFlag = true;

            productInfo pd = CStoreManager.Instance.GetProductInfo("3000100");
            _productId = productid;

            CPaymentCheck.Instance.BuyProductId = _productId;
            CPaymentCheck.Instance.PayType = PayType.Coin;
            // The result handler is registered before BuyProductID starts the purchase, so it is
            // in place when the store answers.
            CPaymentCheck.Instance.SetOnPayResult(OnPayResult);

            CStoreManager.Instance.BuyProductID(_productId, string.Empty);
        }

        public void OnPayResult(StoreResultCode res, CPayment pay)
        {
            // Clearing the flag first lets the user try again after a cancel, because the popup
            // stays open in that case.
            _buyFlag = false;

            if (res != StoreResultCode.Cancel)
            {
                Hide(false);
            }
        }
    }
}
