using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Facebook.Unity;


namespace SytaTo
{
	public class CStoreManager : IStoreListener
	{
		private const string LOG_TAG = "StoreManager";

		public const string STORE_VERSION = "20180212";

		public const string GOOGLE_PUBLICKEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

		private Dictionary<string, productInfo> _storeProductList = new Dictionary<string, productInfo>();
		private int _storeMaxIndex;

		private Dictionary<string, productInfo> _highProductList = new Dictionary<string, productInfo>();

		// Unity IAP objects
		private static IStoreController _storeController = null; // Unity IAP main interface
		private static IExtensionProvider _extensionProvider = null;
		private static IAppleExtensions _appleExtensions = null;

		public static List<string> _localisedPrices = null;

		public int level;
		public double levelbonus;

		private static CStoreManager _instance = null;
		public static CStoreManager Instance
		{
			get
			{
				if(_instance == null)
				{
					// The instance is created lazily on first access. Its controller and extension
					// fields are static, so they are shared across instances.
					_instance = new CStoreManager();
					_instance.Init();
				}

				return _instance;
			}
		}

        private CStoreManager()
        {
		}

		#region Property
		public bool IsPurchasingState
		{
			get;
			set;
		}
		public string tabOrder
		{
			get;
			set;
		}
		#endregion Property

		private void Init()
		{
			_buying = false;
			IsPurchasingState = false;
		} // ..Init

		public void AddProductInfo(productInfo pdi)
		{
			// An existing entry is updated field by field, so the caller's object is not stored
			// and the first object's index is kept. Only a new id takes the next index, for
			// example 0, 1, 2 in the order of first registration.
			if(_storeProductList.ContainsKey(pdi.productid))
			{
				_storeProductList[pdi.productid].amount = pdi.amount;
				_storeProductList[pdi.productid].coin = pdi.coin;
				_storeProductList[pdi.productid].vip = pdi.vip;
				_storeProductList[pdi.productid].sale = pdi.sale;
				_storeProductList[pdi.productid].fb = pdi.fb;
				_storeProductList[pdi.productid].category = pdi.category;
				_storeProductList[pdi.productid].paylate = pdi.paylate;

				_storeProductList[pdi.productid].origin_amount = pdi.origin_amount;
				_storeProductList[pdi.productid].origin_coin = pdi.origin_coin;
				_storeProductList[pdi.productid].morecoin = pdi.morecoin;
				_storeProductList[pdi.productid].morepct = pdi.morepct;
				_storeProductList[pdi.productid].level = pdi.level;
			}
			else
			{
				pdi.index = _storeMaxIndex++;
				_storeProductList.Add(pdi.productid, pdi);
			}
		}

		public productInfo GetProductInfo(string productid)
		{
			if(_storeProductList.ContainsKey(productid))
				return _storeProductList[productid];

			Logger.Log(LOG_TAG, "Not Found Product Info: " + productid);

			return null;
		}

		public List<productInfo> GetProductList(string category)
		{
			List<productInfo> lst = new List<productInfo>();

			foreach(KeyValuePair<string, productInfo> dic in _storeProductList)
			{
				productInfo pdi = dic.Value;
				// Entries flagged fb are kept in the catalog and registered with the stores, but
				// they are excluded from category listings.
				if(pdi.category == category && pdi.fb == false)
					lst.Add(pdi);
			}

			return lst;
		}

		public void AddHighProductInfo(productInfo pdi)
		{
			if(_highProductList.ContainsKey(pdi.productid))
			{
				_highProductList[pdi.productid].amount = pdi.amount;
				_highProductList[pdi.productid].coin = pdi.coin;
				_highProductList[pdi.productid].vip = pdi.vip;
				_highProductList[pdi.productid].sale = pdi.sale;
				_highProductList[pdi.productid].fb = pdi.fb;
				_highProductList[pdi.productid].category = pdi.category;
				_highProductList[pdi.productid].paylate = pdi.paylate;

				_highProductList[pdi.productid].origin_amount = pdi.origin_amount;
				_highProductList[pdi.productid].origin_coin = pdi.origin_coin;
				_highProductList[pdi.productid].morecoin = pdi.morecoin;
				_highProductList[pdi.productid].morepct = pdi.morepct;
				_highProductList[pdi.productid].level = pdi.level;
			}
			else
			{
				// High products draw their index from the same counter as the coin catalog.
				// Indexes therefore stay unique across both dictionaries, but they are not
				// contiguous within either one.
				pdi.index = _storeMaxIndex++;
				_highProductList.Add(pdi.productid, pdi);
			}
		}

		public productInfo GetHighProductInfo(string productid)
		{
			if(_highProductList.ContainsKey(productid))
				return _highProductList[productid];

			Logger.Log(LOG_TAG, "Not Found Product Info: " + productid);

			return null;
		}

		public List<productInfo> GetHighProductList(string category)
		{
			List<productInfo> lst = new List<productInfo>();

			foreach(KeyValuePair<string, productInfo> dic in _highProductList)
			{
				productInfo pdi = dic.Value;
				if(pdi.category == category)
					lst.Add(pdi);
			}

			return lst;
		}

		public delegate void ResultDelegate(StoreResultCode res, string tid, string productid, string json);
		public ResultDelegate _onResultDelegate;
		/// <summary>
		/// A single callback slot is used, and setting it replaces any previous callback. A null
		/// callback makes results go unreported, apart from resetting the lock and spinner.
		/// </summary>
		public void SetPayResultCallback(ResultDelegate callback)
		{
			_onResultDelegate = callback;
		}


		private bool IsInitialized()
		{
			return (_storeController != null && _extensionProvider != null);
		}

		public void InitializePurchasing()
		{
			// Product registration happens only once. Products added after a successful
			// initialization are not registered with the stores.
			if(IsInitialized())
				return;

			var module = StandardPurchasingModule.Instance();

			var builder = ConfigurationBuilder.Instance (module);

			foreach (KeyValuePair<string, productInfo> dic in _storeProductList)
			{
				// Each product is registered as Consumable under its own id in all three stores,
				// so the store-side product ids must equal the catalog keys.
				builder.AddProduct(dic.Key, ProductType.Consumable, new IDs
				    {
						{dic.Key, AppleAppStore.Name}, {dic.Key, GooglePlay.Name}, {dic.Key, AmazonApps.Name}
				    }
				);
			}

			foreach (KeyValuePair<string, productInfo> dic in _highProductList)
			{
				// high product 중 100원짜리는 사용하지 않는다.
				if(dic.Value.amount <= 100)
					continue;

				builder.AddProduct(dic.Key, ProductType.Consumable, new IDs
				    {
						{dic.Key, AppleAppStore.Name}, {dic.Key, GooglePlay.Name}, {dic.Key, AmazonApps.Name}
				    }
				);
			}

			builder.Configure<IGooglePlayConfiguration>().SetPublicKey(GOOGLE_PUBLICKEY);

			// Initialization is asynchronous. IsInitialized stays false until OnInitialized stores
			// the controller and extension provider, and any purchase attempted before then
			// reports Fail.
			UnityPurchasing.Initialize (this, builder);
		} // ..InitializePurchasing

		public void OnPayResult_Aibei(string resultCode, string productid, double price, string transid, string appid, string orderid)
		{
			// This resets the lock and spinner the same way OnPayResult does, but the result goes
			// to CPaymentCheck instead of the registered callback.
			_buying = false;
			CTopScene.Instance.ShowWaitSpinner(false);

			// check store product
			CPaymentCheck.Instance.OnPayResult_Aibei(resultCode, productid, price, transid, appid, orderid);
		} // ..OnPayResult_Aibei

		public void OnPayResult(StoreResultCode code, string tid, string productid, string json)
		{
			// Every result path funnels through here so that the purchase lock and the wait
			// spinner are always reset before the callback runs.
			_buying = false;
			CTopScene.Instance.ShowWaitSpinner(false);

			if(_onResultDelegate != null)
				_onResultDelegate(code, tid, productid, json);
		} // OnPayResult

		private void OnFBPayResult(IPayResult result)
		{
			// A null result, or one with a nonzero ErrorCode, is reported as Fail with empty ids.
			// Only a success passes the raw result along as the json argument.
			if(result == null)
			{
				OnPayResult(StoreResultCode.Fail, string.Empty, string.Empty, string.Empty);
				return;
			}

			Logger.Log(LOG_TAG, "OnFBPayResult: " + result.ToString());
			if (result.Cancelled)
			{
				OnPayResult(StoreResultCode.Cancel, string.Empty, string.Empty, string.Empty);
			}
			else if (result.ErrorCode == 0)
			{
				OnPayResult(StoreResultCode.Success,  string.Empty, string.Empty, result.RawResult);
			}
			else
			{
				OnPayResult(StoreResultCode.Fail, string.Empty, string.Empty, string.Empty);
				Logger.Log(LOG_TAG, "BuyProductID: FAIL. Code: " + result.ErrorCode + " Msg: " + result.Error);
			}

		}

		private static bool _buying = false;
		private static string _productIdBuy = null;
		private static string _payloadData = null;
		public void BuyProductID(string productId, string requestId = "")
		{
			// Only one purchase may be in flight. A second call while one is pending is logged and
			// dropped, with no result sent to the callback. _buying is cleared only by
			// OnPayResult, OnPayResult_Aibei or OnDeferred.
			if(_buying)
			{
				Logger.Log(LOG_TAG, "BuyProductID: " + _productIdBuy + " RequestID: " + requestId + " _buying...");
				return;
			}
			_productIdBuy = productId;
			_payloadData = requestId;

			_buying = true;
			IsPurchasingState = true;
			CTopScene.Instance.ShowWaitSpinner(true);

			// If Purchasing has been initialized ...
			try
			{
				if (IsInitialized())
				{
					Product product = _storeController.products.WithID(productId);

					// If the look up found a product for this device's store and that product is ready to be sold ... 
					if (product != null && product.availableToPurchase)
					{
						Logger.Log(LOG_TAG, string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
						if(Application.platform == RuntimePlatform.Android)
						{
							// On Android a non-empty request id is passed as the developer
							// payload. A null or empty id falls back to the plain overload. Other
							// platforms never receive the payload.
							if(_payloadData != null && _payloadData.Length > 0)
								_storeController.InitiatePurchase(product, _payloadData);
							else
								_storeController.InitiatePurchase(product);
						}
						else
						{
							_storeController.InitiatePurchase(product);
						}


					}
					// Otherwise ...
					else
					{
						// ... report the product look-up failure situation
						OnPayResult(StoreResultCode.Fail, string.Empty, string.Empty, string.Empty);
						Logger.Log(LOG_TAG, "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
					}
				}
				// Otherwise...
				else
				{
					// ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initiailization.
					OnPayResult(StoreResultCode.Fail, string.Empty, string.Empty, string.Empty);
					Logger.Log(LOG_TAG, "BuyProductID FAIL. Not initialized.");
				}
			}
			catch(System.Exception e)
			{
				OnPayResult(StoreResultCode.Fail, string.Empty, string.Empty, string.Empty);
				Logger.Log(LOG_TAG, "BuyProductID: FAIL. Exception during purchase. " + e.Message);
			}
		}

		public void RestorePurchase()
		{
			if (!IsInitialized())
			{
				Logger.Log(LOG_TAG, "RestorePurchases FAIL. Not initialized.");
				return;
			}

			// iOS, MacOSX...
			if(Application.platform == RuntimePlatform.IPhonePlayer ||
			   Application.platform == RuntimePlatform.OSXPlayer)
			{
				// Fetch the Apple store-specific subsystem.
				if (_appleExtensions != null)
				{
					// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
					// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
					_appleExtensions.RestoreTransactions(OnTransactionsRestored);
				}
			}
			else if(Application.platform == RuntimePlatform.Android)
			{
				CPaymentCheck.Instance.Restore();
			}
			else
			{
				// We are not running on an Apple device. No work is necessary to restore purchases.
				Logger.Log(LOG_TAG, "RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			}
		} // ..RestorePurchase

		/// <summary>
		/// This will be called when restore is complete.
		/// </summary>
		/// <param name="success">If set to <c>true</c> success.</param>
		private void OnTransactionsRestored(bool success)
		{
		}


		/// <summary>
		/// This will be called if an Ask to Buy style transaction is sent for approval.
		/// </summary>
		/// <param name="item">Product item</param>
		void OnDeferred (Product item)
		{
			if(item == null)
				return;

			string productid = item.definition.id;
			string txid = item.transactionID;

			// The transaction is awaiting approval; it is delivered through ProcessPurchase once approved.
			_buying = false;
			CTopScene.Instance.ShowWaitSpinner(false);

			Logger.Log(LOG_TAG, string.Format("OnDeferred: Product: '{0}', TransactionID: '{1}' awaiting approval.", productid, txid));
		}

		#region  IStoreListener
		/// <summary>
		/// Called when Unity IAP is ready to make purchases.
		/// </summary>
		/// <param name="sc">Store Controller</param>
		/// <param name="ep">Extension Provider</param>
		public void OnInitialized(IStoreController sc, IExtensionProvider ep)
		{
			Logger.Log(LOG_TAG, "OnInitialized : PASS");

			// Overall Purchasing system, configured with processes that will fetch products.
			_storeController = sc;

			_extensionProvider = ep;

			// Sets up Unity IAP for Apple's StoreKit
			_appleExtensions = ep.GetExtension<IAppleExtensions>();

			// The deferred listener matters only for Apple Ask to Buy. Where the extension is
			// absent, no deferred notifications arrive.
			if(_appleExtensions != null)
				_appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

			if(_storeController != null)
			{
				_localisedPrices = new List<string>();
			}
			else
			{
				Logger.Log(LOG_TAG, "OnInitialized : StoreController is null.");
			}
		}

		public void OnInitializeFailed(InitializationFailureReason reason)
		{
			// An initialization failure is reported as Fail through the same callback as a
			// purchase, even when no purchase was requested.
			OnPayResult(StoreResultCode.Fail, string.Empty, string.Empty, string.Empty);

			Logger.Log("Billing failed to initialize!");
			switch (reason)
			{
			case InitializationFailureReason.AppNotKnown:
				Logger.Log("Is your App correctly uploaded on the relevant publisher console?");
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				Logger.Log("Billing disabled!");
				break;
			case InitializationFailureReason.NoProductsAvailable:
				Logger.Log("No products available for purchase!");
				break;
			}
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			Logger.Log(LOG_TAG, string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			string productid = args.purchasedProduct.definition.id;
			string txid = args.purchasedProduct.transactionID;

			// Success is reported and Complete is returned in the same call, so Unity IAP treats
			// the transaction as finished once this method returns. Whatever the callback needs to
			// keep from the receipt has to be handled synchronously inside it.
			OnPayResult(StoreResultCode.Success, txid, productid, args.purchasedProduct.receipt);

			// Return a flag indicating whether this product has completely been received, or if the application needs 
			// to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
			// saving purchased products to the cloud, and when that save is delayed.
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			// A product purchase attempt did not succeed. Check failureReason for more detail.

			if(failureReason == PurchaseFailureReason.UserCancelled)	// 결제 취소
			{
				OnPayResult(StoreResultCode.Cancel, string.Empty, string.Empty, string.Empty);
			}
			else
			{
				OnPayResult(StoreResultCode.Fail, string.Empty, string.Empty, string.Empty);
			}

			Logger.Log(LOG_TAG, string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
			                                        product.definition.storeSpecificId, failureReason));
		}

		#endregion // IStoreListener
	}
}
