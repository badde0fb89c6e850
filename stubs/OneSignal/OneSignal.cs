// Stands in for the OneSignal push SDK: keeps the handlers the game registers; nothing is sent or received from outside.
public class OneSignal
{
    public delegate void NotificationReceived(OSNotification notification);

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption
    {
        InAppAlert,
        Notification
    }

    static NotificationReceived receivedHandler;
    static NotificationOpened openedHandler;
    static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    public class UnityBuilder
    {
        internal string appID;
        NotificationReceived received;
        NotificationOpened opened;
        OSInFocusDisplayOption displayOption = OSInFocusDisplayOption.InAppAlert;

        public UnityBuilder HandleNotificationReceived(NotificationReceived handler)
        {
            received = handler;
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            opened = handler;
            return this;
        }

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            displayOption = display;
            return this;
        }

        // The handlers take effect here, as in the real SDK.
        public void EndInit()
        {
            receivedHandler = received;
            openedHandler = opened;
            inFocusDisplayType = displayOption;
            UnityEngine.Debug.Log("OneSignal initialised for app " + appID);
        }
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber)
    {
        return new UnityBuilder { appID = appID };
    }

    // Host only (not the SDK's API): delivers a notification with this title to the registered handlers, as if the player then opened it.
    public static void DeliverNotificationForHost(string title)
    {
        OSNotification notification = new OSNotification { displayType = inFocusDisplayType };
        notification.payload.title = title;
        receivedHandler?.Invoke(notification);
        openedHandler?.Invoke(new OSNotificationOpenedResult { notification = notification });
    }
}
