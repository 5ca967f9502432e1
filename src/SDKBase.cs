/*
 * Platform SDK interface with empty virtual login, logout and payment methods, which SDKForAndroid
 * overrides to reach native code.
 */
using UnityEngine;

namespace SytaTo
{
public class SDKBase 
{
    private const string LOG_TAG = "SDKBase";

    public virtual void Login(string name){
    }

    public virtual void Logout(string name)
    {        
    }

    public virtual void Pay(string appuserid, string cpprivateinfo, int waresid, float money, string cporderid)
    {
    }
}
}
