// Stand-in for the OneSignal push notification SDK. No push service is reached: a notification
// arrives only when a host or a test hands one to OneSignal.OpenNotification.
using System.Collections.Generic;

/// <summary>
/// Push notifications: the client registers the handler for opened notifications.
/// </summary>
public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption
    {
        None
    }

    private static NotificationOpened openedHandler;

    private NotificationOpened pendingHandler;

    public static OneSignal StartInit(string appId, string googleProjectNumber)
    {
        return new OneSignal();
    }

    public OneSignal InFocusDisplaying(OSInFocusDisplayOption option)
    {
        return this;
    }

    public OneSignal HandleNotificationOpened(NotificationOpened handler)
    {
        pendingHandler = handler;
        return this;
    }

    public void EndInit()
    {
        openedHandler = pendingHandler;
    }

    /// <summary>
    /// Delivers a notification the user opened, with its additional data, to the handler set at
    /// init; without an init it is dropped.
    /// </summary>
    public static void OpenNotification(Dictionary<string, object> additionalData)
    {
        if (openedHandler != null)
        {
            openedHandler(new OSNotificationOpenedResult { notification = new OSNotification { payload = new OSNotificationPayload { additionalData = additionalData } } });
        }
    }
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public Dictionary<string, object> additionalData;
}
