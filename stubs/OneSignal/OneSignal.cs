// Stand-in for the OneSignal push SDK (the global OneSignal class and its OSNotification types),
// as CPushManager.cs calls it. There are no pushes here: the calls are accepted and do nothing,
// and no callback is fired (the game goes on without the ids).
using System.Collections.Generic;

public class OneSignal
{
    public delegate void NotificationReceived(OSNotification notification);

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);

    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public class UnityBuilder
    {
        public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate)
        {
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            return this;
        }

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            return this;
        }

        public UnityBuilder Settings(Dictionary<string, bool> settings)
        {
            return this;
        }

        /// <summary>
        /// Nothing starts here, while the real SDK's EndInit initializes push with the app id,
        /// settings and handlers the builder was given.
        /// </summary>
        public void EndInit()
        {
        }
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        return new UnityBuilder();
    }

    public static void IdsAvailable(IdsAvailableCallback inIdsAvailableDelegate)
    {
    }

    public static void ClearOneSignalNotifications()
    {
    }

    /// <summary>
    /// Nothing is sent here, while the real SDK posts the notification and answers through the
    /// success or the failure delegate.
    /// </summary>
    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess inOnPostNotificationSuccess, OnPostNotificationFailure inOnPostNotificationFailure)
    {
    }
}

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationAction
{
    public string actionID;
}

public class OSNotificationOpenedResult
{
    public OSNotificationAction action;
    public OSNotification notification;
}
