/*
 * Scene singleton that creates the Android SDK bridge in Awake and routes login, logout and
 * payment through it. Pay remembers the purchase details in fields so that PayCall, given the
 * result string, can pass them along with it to CStoreManager. Only one pending purchase is kept:
 * a second Pay before PayCall replaces the first's details.
 */
using UnityEngine;

namespace SytaTo
{
public class SDKMgr : MonoBehaviour
{
    private const string LOG_TAG = "SDKMgr";

    static SDKBase SDKAPI = null;
    static SDKMgr _Instance;
    static public SDKMgr Instance {
        get {
            if (_Instance == null){
                _Instance = FindObjectOfType(typeof(SDKMgr)) as SDKMgr;            
                if (_Instance == null) {
                    GameObject go = new GameObject(LOG_TAG);
                    _Instance = go.AddComponent(typeof(SDKMgr)) as SDKMgr;
                }
                // Init runs only when the getter had to find or create the instance. If Awake
                // already set _Instance this call is skipped, and the _init flag makes repeated
                // calls do nothing.
                _Instance.Init();
            }
            return _Instance; 
         }        
    }

    private bool _init;
    string _productid;
    string _transid;
    string _appid;
    string _orderid;
    double _price;
    public void Init()
    { 
        if (_init)
            return;
        
        _init = true;
    }

    void Awake(){

        _Instance = this;
        SDKAPI = new SDKForAndroid();
    }

    public void Login(string name)
    {
        if (SDKAPI != null)
        {
            SDKAPI.Login(name);
        }
        else
        {
        }
    }

    public void Logout(string name)
    {
        if (SDKAPI != null)
        {
            SDKAPI.Logout(name);
        }
        else
        {
        }
    }

    public void Pay(string productid, string appuserid, string cpprivateinfo, int waresid, double money, string cporderid)
    {

        _productid = productid;
        _transid = appuserid;
        _appid = cpprivateinfo;
        _orderid = cporderid;
        _price = money;

        if (SDKAPI != null)
        {
            SDKAPI.Pay(appuserid, cpprivateinfo, waresid, (float)money, cporderid);
        }
        else
        {
        }
    }

    // callback from aibei billing
    public void PayCall(string str)
    {
        {
            CStoreManager.Instance.OnPayResult_Aibei(str, _productid, _price, _transid, _appid, _orderid);
        }

    }
}

}
