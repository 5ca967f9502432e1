/*
 * Draws an on-screen test panel of four buttons, stacked 100 pixels apart, that call SDKMgr for a
 * payment, login and logout, or pass a successful pay result straight to CStoreManager.
 */
using UnityEngine;

namespace SytaTo
{
    public class SDKTest : MonoBehaviour
    {
        public string transid = "32051707071155432468";
        public string appid = "YOUR_PAYMENT_APP_ID";
        
        private void Start()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void OnGUI()
        {
            if (GUI.Button(new Rect(0, 0, 200, 50), "Play"))
            {
                // The SDK buttons do nothing while SDKMgr.Instance is null or destroyed, because a
                // Unity object then evaluates as false.
                if (SDKMgr.Instance)
                {
                    SDKMgr.Instance.Pay("00100",transid,appid,0,0,string.Empty);
                }
            }

            if (GUI.Button(new Rect(0, 100, 200, 50), "login"))
            {
                if (SDKMgr.Instance)
                {
                    SDKMgr.Instance.Login("login");
                }
            }

            if (GUI.Button(new Rect(0f, 200, 200, 50), "logout"))
            {
                if (SDKMgr.Instance)
                {
                    SDKMgr.Instance.Logout("logout");
                }
            }

            if (GUI.Button(new Rect(0, 300, 200, 50), "onPayResult"))
            {
                // Skips SDKMgr and passes empty strings, so the store's success path runs without
                // a real purchase.
                CStoreManager.Instance.OnPayResult(StoreResultCode.Success, string.Empty,string.Empty,string.Empty);
            }
        }
    }
}
