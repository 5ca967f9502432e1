// Stand-in for the AppsFlyer attribution SDK (the global AppsFlyer class), as
// AppsFlyerManager.cs calls it. There is no attribution here: the calls are accepted and do
// nothing, no conversion data arrives, and the device has no AppsFlyer id (empty).
using System.Collections.Generic;

public class AppsFlyer
{
    public static void init(string devKey)
    {
    }

    public static void setAppID(string appID)
    {
    }

    public static void loadConversionData(string callbackObject)
    {
    }

    public static void setGCMProjectNumber(string googleGCMNumber)
    {
    }

    public static void setCustomerUserID(string customerUserID)
    {
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
    }

    public static string getAppsFlyerId()
    {
        return string.Empty;
    }
}
