/*
 * Shows the result of a store purchase in one of two panels, success or fail, inside a popup. Init
 * must run first: it finds both panels' labels under the popup's object, sets them to zero and
 * connects both OK buttons to one handler. A caller then reports the outcome through
 * SetPurchaseResult or SetPurchaseResultFail, which fill the matching panel and set _is_vaild.
 * OnShow reads that flag to pick the panel, and OnButtonOK reads it again to either credit the
 * stored payment or open the support popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    /// <summary>
    /// 결재 성공 실패 팝업.
    /// </summary>
    public class CPaymentLayer : CPopupLayer
    {
        private const string LOG_TAG = "PaymentLayer";

        public class SuccessUI
        {
            public List<GameObject> coins;
            public Text coin;
            public Text coupon;
            public Text total;
            public ImageFont totalCoin;
        }

        public class FailUI
        {
            public Text coin;
            public Text coupon;
            public Text total;
            public ImageFont totalCoin;
        }

        private GameObject _success                = null;
        private SuccessUI _su                      = null;

        private GameObject _fail                   = null;
        private FailUI _fu                         = null;

        /// <summary>
        /// True after SetPurchaseResult, false after Init or SetPurchaseResultFail. It must be set
        /// before Show is called, because both OnShow and OnButtonOK branch on it.
        /// </summary>
        private bool _is_vaild                     = false;
        private Button _okBtn                      = null;

        /// <summary>
        /// Kept from SetPurchaseResult so OnButtonOK can read it on the success branch. It is not
        /// cleared after use.
        /// </summary>
        private CPayment _payout                   = null;

        private bool _init                         = false;

        /// <summary>
        /// 초기화 함수.
        /// </summary>
        public void Init()
        {
            // Repeated calls return here, so each OK button gets its listener only once and the
            // labels are not zeroed again.
            if (_init == true)
                return;

            _init = true;

            _success = ObjectUtil.Find(this.gameObject, "Success", true);
            _okBtn = ObjectUtil.Find(_success, "OKBtn", true).GetComponent<Button>();
            _okBtn.onClick.AddListener(OnButtonOK);

            _su = new SuccessUI();
            _su.coins = new List<GameObject>();

            _su.coin = ObjectUtil.Find(_success, "Value_Coin", true).GetComponent<Text>();
            _su.coupon = ObjectUtil.Find(_success, "Value_Coupon", true).GetComponent<Text>();
            _su.total = ObjectUtil.Find(_success, "Value_Total", true).GetComponent<Text>();
            _su.totalCoin = ObjectUtil.Find(_success, "TotalCoin", true).GetComponent<ImageFont>();
            _su.coin.text = "0";
            _su.coupon.text = "0";
            _su.total.text = "0";
            _su.totalCoin.text = "0";

            _fail = ObjectUtil.Find(this.gameObject, "Fail", true);
            Button okBtn2 = ObjectUtil.Find(_fail, "OKBtn", true).GetComponent<Button>();
            okBtn2.onClick.AddListener(OnButtonOK);

            _fu = new FailUI();
            _fu.coin = ObjectUtil.Find(_fail, "Value_Coin", true).GetComponent<Text>();
            _fu.coupon = ObjectUtil.Find(_fail, "Value_Coupon", true).GetComponent<Text>();
            _fu.total = ObjectUtil.Find(_fail, "Value_Total", true).GetComponent<Text>();
            _fu.totalCoin = ObjectUtil.Find(_fail, "TotalCoin", true).GetComponent<ImageFont>();
            _fu.coin.text = "0";
            _fu.coupon.text = "0";
            _fu.total.text = "0";
            _fu.totalCoin.text = "0";

            _is_vaild = false;
        }

        protected override void OnShow()
        {
            ShowBG(true);

            // Only the panel for the current result is switched on. OnButtonOK switches both off
            // again.
            if (_is_vaild == true)
                _success.SetActive(true);
            else
                _fail.SetActive(true);
        }

        /// <summary>
        /// 결제 성공.
        /// </summary>
        /// <param name="payout"></param>
        public void SetPurchaseResult(CPayment payout)
        {
            // 구입 성공, 결제 성공일때는 정상 결재 팝업.
            SoundPlayer.Instance.SoundPlayByName("CommonPopup");

            _is_vaild = true;
            _payout = payout;

            // The format adds group separators and keeps at least one digit, so 1234567 becomes
            // "1,234,567" and 0 becomes "0". The coupon always shows 0, so the total equals the
            // paid coins.
            _su.coin.text = string.Format("{0:##,##0}", payout.paycoin);
            _su.coupon.text = "0";
            _su.total.text = string.Format("{0:##,##0}", payout.paycoin);
            _su.totalCoin.text = string.Format("{0:##,##0}", payout.paycoin);
        }

        /// <summary>
        /// 결제 실패.
        /// </summary>
        /// <param name="productid"></param>
        public void SetPurchaseResultFail(string productid)
        {
            _is_vaild = false;

            // The fail panel shows what the product would have given, taken from the store's
            // product table. If no product matches, the labels keep their previous values, which
            // are "0" right after Init.
            productInfo info = CStoreManager.Instance.GetProductInfo(productid);
            if (info != null)
            {
                _fu.coin.text = string.Format("{0:##,##0}", info.coin);
                _fu.coupon.text = "0";
                _fu.total.text = string.Format("{0:##,##0}", info.coin);
                _fu.totalCoin.text = string.Format("{0:##,##0}", info.coin);
            }
        }

        /// <summary>
        /// OK버튼.
        /// </summary>
        public void OnButtonOK()
        {
            _success.SetActive(false);
            _fail.SetActive(false);

            if (_is_vaild == true)
            {
                // Sets the top-scene coin display to the user's new total from the payment. When
                // GameKind is above 0, the slot balance is also raised by the paid coins,
                // converted to ulong.
                CTopScene.Instance.SetCoinBalance(_payout.usercoin, 0, 1.0f, true);
                if (CGameManager.Instance.GameKind > 0)
                    SytaTo.Slot.CSlot.Instance.Balance += (ulong)_payout.paycoin;

                Hide(false);
            }
            else
            {
                Hide(true);
                // After a failure the popup is hidden and a support popup opens in SEND mode on
                // the same popup UI root.
                CSupportLayer _support = CPopupManager.Instance.CreateSupportPopup(CTopScene.Instance.PopUI);
                _support.Init(CSupportLayer.SupportType.SEND);
                _support.Show(CTopScene.Instance.PopUI);
            }
        }
    }
}
