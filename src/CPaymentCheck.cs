/*
 * Takes a purchase from the store result through server verification to the result popup, and
 * replays receipts that were not confirmed. A store success is recorded as pending in
 * CPaymentRestore, sent to the server, and removed again in okStoreEnterCallback. On a server
 * error the receipt is handed to WritePaymentDB so Restore can resubmit it later. Restore pushes
 * one saved receipt at a time through OnPayResult with _restoreState set, and closing each result
 * popup starts the next. _buyProductId, _buyRequestId, _type and _storeLayer are shared between
 * the request and the asynchronous reply handlers, so a second purchase started before a reply
 * arrives overwrites what those handlers read.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace SytaTo
{
    public class CPaymentCheck : MonoBehaviour
    {
        private const string LOG_TAG = "PaymentCheck";
        // Singleton
        private static CPaymentCheck _instance = null;

        // Callbacks....
        public delegate void OnPayResultDelegate(StoreResultCode res, CPayment data);
        private OnPayResultDelegate _onPayResult;

        // Store Layer
        CStoreLayer _storeLayer;

        PayType _type;
        string _buyProductId;
        string _buyRequestId;
        bool _restoreState;

        CPaymentRestore _paymentRestore = new CPaymentRestore();

        List<PaymentReceipt> _restoreList;

        // payment result popup layer
        CPaymentLayer _paymentLayer;
        CLoadingLayer _waitingLayer;

        bool _init = false;
        
        public CPaymentCheck()
        {
        }

        /// <summary>
        /// Finds an existing component in the scene or creates a host GameObject for one, then runs
        /// Init the first time the cached instance is filled.
        /// </summary>
        public static CPaymentCheck Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(CPaymentCheck)) as CPaymentCheck;

                    if (_instance == null)
                    {
                        GameObject g = new GameObject("CPaymentCheck");
                        _instance = g.AddComponent(typeof(CPaymentCheck)) as CPaymentCheck;
                    }

                    _instance.Init();
                }

                return _instance;
            }
        }

        public void SetOnPayResult(OnPayResultDelegate value)
        {
            _onPayResult = value;
        }

        public void SetStoreLayer(CStoreLayer storeLayer)
        {
            _storeLayer = storeLayer;
        }

        public PayType PayType
        {
            set { _type = value; }
        }

        public string BuyProductId
        {
            get { return _buyProductId; }
            set { _buyProductId = value; }
        }

        public string BuyRequestId
        {
            get { return _buyRequestId; }
            set { _buyRequestId = value; }
        }

        public bool RestoreState
        {
            get { return _restoreState; }
            set { _restoreState = value; }
        }

        public CPaymentRestore PaymentRestore
        {
            get { return _paymentRestore; }
        }

        /// <summary>
        /// Guarded by _init so the store callback is registered and the restore store is
        /// initialised only once.
        /// </summary>
        public void Init()
        {
            if (_init)
                return;
            _init = true;
            
            CStoreManager.Instance.SetPayResultCallback(OnPayResult);

            _paymentRestore.Init();
        }

		/// <summary>
		/// Replays the first saved receipt as a store success. okStoreEnterCallback deletes that
		/// receipt, and the result popup's close callback, OnNextRestorePayment, calls back here,
		/// so the list is drained one receipt per popup.
		/// </summary>
		public void Restore()
		{
            _paymentRestore.Reset();

            if (_paymentRestore.PaymentList.Count > 0) {

                // Set before replaying, so OnPayResult does not write the receipt to memory a
                // second time and the reply handler deletes it through DeletePaymentDB instead.
                _restoreState = true;

                var item = _paymentRestore.PaymentList.FirstOrDefault();

                if (item.Value != null) {

                    PaymentReceipt data = item.Value;

                    OnPayResult(StoreResultCode.Success, 
                        data.TransactionId, 
                        data.ProductId, 
                        data.ReceiptJson);
                }

            } else {
                // An empty list ends restore mode, which stops OnNextRestorePayment from calling
                // Restore again.
                _restoreState = false;
            }
		}
		        
        // waiting popup show
        public void ShowPurchaseWaitingPopup(bool active)
        {
            // Does nothing until SetPurchaseResultLayer has supplied a waiting layer.
            if (_waitingLayer != null) {
                if (active) {
                    _waitingLayer.Show(CTopScene.Instance.SysUI, true, 0.0f, null, false);
                } else {
                    _waitingLayer.Hide(false);
                }
            }
        }

        /// <summary>
        /// Only the first call takes effect; once the payment popup exists, later calls return
        /// early and their waiting layer is ignored. This must run before a Store-type result
        /// arrives, because the reply handlers use _paymentLayer without a null check.
        /// </summary>
        public void SetPurchaseResultLayer(GameObject popui, CLoadingLayer waiting) {

            if (_paymentLayer != null)
                return;

            _paymentLayer = CPopupManager.Instance.CreatePaymentPopup(popui, true);
            _paymentLayer.Init();

            _waitingLayer = waiting;
        }

        /// <summary>
        /// Handles a result string from the Aibei channel. Only result 0 goes on to server
        /// verification; 2 is reported as a cancel and anything else as a failure.
        /// </summary>
        public void OnPayResult_Aibei(string resultCode, string productid, double price, string transid, string appid, string orderid)
        {
            _buyProductId = productid;

            string decodeResultCode = WWW.UnEscapeURL(resultCode);

            // Stays -1 when no piece yields JSON, which falls through to the failure branch.
            int result = -1;
            // The unescaped string is split on '&' and then on '=', and each piece is offered to
            // the JSON parser. For example, a=1&data={"result":0} yields result 0 from the last
            // piece. The break only leaves the inner loop, so a later JSON piece overwrites an
            // earlier result.
            string[] arr = (decodeResultCode.Split('&'));
            for (int i = 0; i < arr.Length; i++)
            {
                string[] temp = arr[i].Split('=');
                for (int j = 0; j < temp.Length; j++)
                {
                    JsonData resultJson = JsonWrapper.ToJsonData(temp[j]);

                    if (resultJson != null)
                    {
                        Debug.Log(">>>>>>>>>> JSON FORMAT: " + temp[j]);

                        result = JsonWrapper.GetInt(resultJson, "result");

                        Debug.Log("ResultCODE : " + result);
                        break;
                    }
                }
            }

            // Only Ok-> server check
            if (0 == result)
            {
                ShowPurchaseWaitingPopup(true);

                // The full decoded string, not just the parsed result, is sent for checking, and
                // the reply goes to the same handlers as mobile store purchases.
                CWebProtocol.PaymentCheck_Aibei(decodeResultCode, productid, price, transid, appid, orderid).Call(okStoreEnterCallback, errStoreEnterCallBack);
            }
            else if (2 == result)
            {
                productInfo pi = CStoreManager.Instance.GetProductInfo(_buyProductId);
                if (pi != null)
                {
                    AppLogEvent.Instance.PaymentCancelledEvent(_buyProductId, pi.amount);
                }

                if (_onPayResult != null)
                {
                    _onPayResult(StoreResultCode.Cancel, null);
                }
            }
            else
            {
                if (_onPayResult != null)
                {
                    _onPayResult(StoreResultCode.Fail, null);
                }
            }
        }

        /// <summary>
        /// Entry point for store results and for Restore replays. An empty tid or productid keeps
        /// the id already held, such as one set earlier through BuyRequestId or BuyProductId.
        /// </summary>
        public void OnPayResult(StoreResultCode res, string tid, string productid, string receipt)
        {
            if ( StoreResultCode.Success == res)
            {
                ShowPurchaseWaitingPopup(true);

                JsonData receiptJson = JsonWrapper.ToJsonData(receipt);
                if (tid != null && tid.Length > 0)
                {
                    _buyRequestId = tid;
                }
                if (productid != null && productid.Length > 0)
                {
                    _buyProductId = productid; 
                }

                // Only a fresh purchase is written to the pending memory, because a replayed
                // receipt already sits in the restore list.
                if (!_restoreState)
                    _paymentRestore.WritePaymentMemory(_buyRequestId, _buyProductId, receipt, "none", 0);
                

                productInfo pi = CStoreManager.Instance.GetProductInfo(_buyProductId);
                if (pi != null)
                {
                    AppLogEvent.Instance.PaymentPurchasedEvent(_buyRequestId, _buyProductId, pi.amount, pi.coin);
                }
                // The receipt string is parsed to JSON before sending. The server reply reaches
                // okStoreEnterCallback on success or errStoreEnterCallBack on error.
                CWebProtocol.PaymentCheck_Mobile(_buyProductId, receiptJson, "none").Call(okStoreEnterCallback, errStoreEnterCallBack);
            }
            else if ( res == StoreResultCode.Cancel)
            {
                productInfo pi = CStoreManager.Instance.GetProductInfo(_buyProductId);
                if (pi != null)
                {
                    AppLogEvent.Instance.PaymentCancelledEvent(_buyProductId, pi.amount);
                }


                if (_onPayResult != null) {
                    _onPayResult(res, null);
                }
            }
            else
            {
                // Failure and any other result code go straight to the listener with no payment
                // data.
                if (_onPayResult != null)
                {
                    _onPayResult(res, null);
                }
            }
        }

		/// <summary>
		/// Handles the verification reply. It parses the reply into a CPayment, which also updates
		/// GameUser offers, and clears the pending receipt. It then notifies the listener, closes
		/// or chains the store layer, and shows the result popup for Store purchases.
		/// </summary>
		private void okStoreEnterCallback(JsonData data)
		{
            ShowPurchaseWaitingPopup(false);

			CPayment payment = new CPayment ();
            payment.SetJsonData(data);

            // In restore mode the receipt came from the saved list, so it is deleted there.
            // Restore mode ends once that list is empty.
            if(_restoreState)
            {
                _paymentRestore.DeletePaymentDB(_buyRequestId);
                if (_paymentRestore.PaymentList.Count <= 0)
                {
                    _restoreState = false;
                }
            }
            else
                _paymentRestore.DeletePaymentMemory(_buyRequestId);

            VipData vip = CGameManager.Instance.VipData;
            // gradeup is flagged on the existing VipData only when the reply carries a vip object
            // with a different grade, for example a stored grade of 3 against a reply grade of 4.
            if(vip != null && payment.vip != null && vip.grade != payment.vip.grade) {
                vip.gradeup = true;
            }

            StoreResultCode result = StoreResultCode.Success;
            // Listeners get Success with the parsed payment here; the is_valid and retcode checks
            // below only choose which popup to show.
            if (_onPayResult != null)
            {
                _onPayResult(result, payment);
            }

			// StoreLayer
            if( _storeLayer != null )
            {
                // When the store was opened as an initial popup, it is only deactivated. The
                // result popup then takes over its parent and close callback, so closing the
                // result goes through the store's own close path.
                if (_storeLayer.InitialPopup)
                {
                    _storeLayer.gameObject.SetActive(false);
                    _paymentLayer.InitialPopup = _storeLayer.InitialPopup;
                    _paymentLayer.SetParentLayer(_storeLayer);
                    _paymentLayer.SetCloseCallback(_storeLayer.GetCloseCallback());
                }
                else
                {
                    _storeLayer.Hide(true);
                }
            }
            // Cleared so that a later purchase has to register its store layer again through
            // SetStoreLayer.
            _storeLayer = null;

            if (payment != null && payment.is_valid == "ok")
            {
                if (PayType.Store == _type)
                {
                    // Only completed or paid counts as a success. notfound shows the failure
                    // popup, and any other retcode shows the popup without setting a result on it.
                    if (payment.retcode == "completed" || payment.retcode == "paid")
                    {
                        result = StoreResultCode.Success;
                        _paymentLayer.SetPurchaseResult(payment);

                        // Test purchases, marked by test equal to 1, skip the revenue analytics
                        // event.
                        if (payment.test != 1) {
                            productInfo pi = CStoreManager.Instance.GetProductInfo(_buyProductId);
                            AppLogEvent.Instance.PurchasedProductEvent(pi.productid, "coin", 1, true, "USD", (float)pi.amount, pi.coin, _buyRequestId);
                        }

                        // A successful purchase ends both introductory offers and refreshes the
                        // top scene's buy button to match.
                        GameUser.Instance.IsWelcomeOffer = false;
                        GameUser.Instance.IsFirstPurchase = false;
                        CTopScene.Instance.InitBuyButton();
                    }
                    else if (payment.retcode == "notfound")
                    {
                        result = StoreResultCode.Fail;
                        _paymentLayer.SetPurchaseResultFail(_buyProductId);
                    }
                    else
                    {

                    }


                    // OnNextRestorePayment is attached as the close callback only on this
                    // valid-reply path, so an invalid reply does not continue a restore run.
                    _paymentLayer.Show(CTopScene.Instance.PopUI, true, 0.0f, 
                        OnNextRestorePayment, false);
                }
            }
            else
            {
                result = StoreResultCode.Fail;

                if (PayType.Store == _type)
                {
                    _paymentLayer.SetPurchaseResultFail(_buyProductId);
                    _paymentLayer.Show(CTopScene.Instance.PopUI, true, 0.0f, null, false);
                }
                else if (_type == SytaTo.PayType.DailySpin)
                {
                }
            }
        }


        private void OnNextRestorePayment() {
            if (_restoreState) {
                Restore();
            }
        }

        /// <summary>
        /// Handles a failed verification call. A fresh purchase is passed to WritePaymentDB so its
        /// receipt is kept for a later Restore, while a replayed receipt stays where it already is.
        /// </summary>
        private void errStoreEnterCallBack(string obj)
        {
            ShowPurchaseWaitingPopup(false);

            if(!_restoreState)
                _paymentRestore.WritePaymentDB(_buyRequestId);

            if (_onPayResult != null)
            {
                StoreResultCode result = StoreResultCode.Fail;
                _onPayResult(result, null);
            }

            if (_storeLayer != null) {
                _storeLayer.Hide(true);
                _storeLayer = null;
            }

            if (PayType.Store == _type)
            {
                _paymentLayer.SetPurchaseResultFail(_buyProductId);
                _paymentLayer.Show(CTopScene.Instance.PopUI, true, 0.0f, null, false);   
            }
            else if (_type == SytaTo.PayType.DailySpin)
            {
            }

			// The raw error is passed to the protocol manager only after the listener, store layer
			// and popup have been dealt with.
			CProtocolManager.Instance.CheckProtocolStatus(obj);
        }
    }
}
