/*
 * Popup for the coin vault. Start shows the saved or full view depending on the vault status,
 * prints the vault size, and wires a buy button with its price if the store knows the vault's
 * product. While the popup is open, background music is silenced: the slot's music is switched off
 * inside a slot, otherwise lobby music stops. OnHide restores whichever was silenced. Buying
 * passes the product to the payment check and the store.
 */
using UnityEngine;
using UnityEngine.UI;
using SytaTo.Slot;

namespace SytaTo
{
    public class CVaultLayer : CPopupLayer
    {
        /// <summary>
        /// Set while a purchase is in progress and cleared in OnPayResult whatever the result, so
        /// repeat presses are ignored in between.
        /// </summary>
        private bool _buyFlag = false;

        public CVaultLayer()
        {

        }

        // Use this for initialization
        void Start()
        {
            VaultData vaultData = CGameManager.Instance.VaultData;
            productInfo product = CStoreManager.Instance.GetProductInfo(vaultData.sku);

            GameObject contents = ObjectUtil.Find(this.gameObject, "Contents", true);

            GameObject savedObj = ObjectUtil.Find(contents, "Saved", true);
            GameObject fullObj = ObjectUtil.Find(contents, "Full", true);

            savedObj.SetActive(false);
            fullObj.SetActive(false);

            // Only the exact status "LOCKED" shows the full view; any other status, including
            // null, shows the saved view.
            if (vaultData.status == "LOCKED")
            {
                fullObj.SetActive(true);
            }
            else
            {
                savedObj.SetActive(true);
            }

            Text savedValue = ObjectUtil.Find(contents, "CoinValue", true).GetComponent<Text>();
            // The ##,### format groups digits, e.g. 1234567 becomes 1,234,567, and prints nothing
            // at all for 0.
            savedValue.text = vaultData.vaultsize.ToString("##,###");
            
            // Without product info no listener is added, so the buy button does nothing.
            if (product != null)
            {
                GameObject buyObj = ObjectUtil.Find(contents, "Buy_BT", true);
                Button btnBuy = buyObj.GetComponent<Button>();
                ImageFont priceValue = ObjectUtil.Find(buyObj, "Value", true).GetComponent<ImageFont>();
                priceValue.text = vaultData.price.ToString("##.##");                    
                btnBuy.onClick.AddListener(() => { OnButtonBuy(product.productid); });
            }

            // With GameKind above 0, the slot's own music switch is used; otherwise lobby music is
            // stopped.
            if (CGameManager.Instance.GameKind > 0)
            {
                CSlot slot = SingletonMonoBehaviour<CSlot>.Instance;
                slot.soltBgmOnOff(false);
            }
            else
            {
                SoundPlayer.Instance.MusicStop();
            }

            SoundPlayer.Instance.SoundPlayByName("VaultOpen", 0f, false);
        }

        protected override void OnHide()
        {
            base.OnHide();

            if (CGameManager.Instance.GameKind > 0)
            {
                CSlot slot = SingletonMonoBehaviour<CSlot>.Instance;
                slot.soltBgmOnOff(true);
            }
            else
            {
                SoundPlayer.Instance.MusicPlay();
            }
        }
       
        void OnButtonBuy(string productid)
        {
            if (_buyFlag)
            {
                return;
            }

            _buyFlag = true;

            CPaymentCheck.Instance.BuyProductId = productid;
            CPaymentCheck.Instance.PayType = PayType.Coin;
            CPaymentCheck.Instance.SetOnPayResult(OnPayResult);
            CStoreManager.Instance.BuyProductID(productid, string.Empty);
        }

        public void OnPayResult(StoreResultCode res, CPayment pay)
        {                        
            _buyFlag = false;

            // Success hides the popup. A cancel keeps it open for another try. Any other result
            // closes it through OnButtonClose.
            if (res == StoreResultCode.OK)
            {
                Hide(false);                               
            }
            else if (res != StoreResultCode.Cancel)
            {
                OnButtonClose();
            }            
        }

        /// <summary>
        /// Binds the child named Close_BT, when it exists and has a Button, to OnButtonClose.
        /// </summary>
        protected override void SetCloseClickListerner()
        {
            if (this.gameObject == null)
                return;
            _closeBtn = ObjectUtil.Find(this.gameObject, "Close_BT", true);
            if (_closeBtn != null)
            {
                _btnClose = _closeBtn.GetComponent<Button>();
                if (_btnClose != null)
                {
                    _btnClose.onClick.AddListener(OnButtonClose);
                }
            }
        }
    }
}
