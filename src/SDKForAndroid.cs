/*
 * Forwards login, logout and payment calls to static methods of a native Java SDK class through
 * Unity's JNI bridge, posting each call to the current Android activity's UI thread with
 * runOnUiThread. The constructor caches the UnityPlayer class, its current activity and the SDK
 * class. Each call is skipped when no activity was obtained.
 */
using UnityEngine;

namespace SytaTo
{
public class SDKForAndroid : SDKBase
{
    private const string LOG_TAG = "SDKForAndroid";

    AndroidJavaClass jc;
    AndroidJavaObject jo;

    AndroidJavaClass SDKAPI;

    public SDKForAndroid(){

        // The fields are always null when the constructor starts, so this block runs for every new
        // instance.
        if (jc == null) {

            jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");            
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            SDKAPI = new AndroidJavaClass("com.lantavex.sytatoslots.SDKAPI");
        }        
    }

    public override void Login(string name){

		base.Login (name);

        if (jo != null)
        {
            jo.Call("runOnUiThread", new AndroidJavaRunnable(() => {
                if(SDKAPI != null)
                {
                    SDKAPI.CallStatic("Login", name);
                }
            }));
        }
    }

    public override void Logout(string name)
    {
    	base.Logout (name);

        if (jo != null)
        {
	        jo.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
                if(SDKAPI != null)
                {
                    SDKAPI.CallStatic("Logout", name);
                }
	            })
	        );
        }
    }

    public override void Pay(string appuserid, string cpprivateinfo, int waresid, float money, string cporderid)
    {
		base.Pay (appuserid, cpprivateinfo, waresid, money, cporderid);

        if (jo != null)
        {
	        jo.Call ("runOnUiThread", new AndroidJavaRunnable (() => {              

                if(SDKAPI != null)
                {
                    SDKAPI.CallStatic("Pay", appuserid, cpprivateinfo, (int)waresid, (float)money, cporderid);
                }
	            })
	        );
        }
    }
}
}
