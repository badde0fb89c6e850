// Stands in for the OneSignal SDK's notification types: a notification, its payload, and the result of opening it.
public class OSNotification
{
    public OneSignal.OSInFocusDisplayOption displayType;
    public OSNotificationPayload payload = new OSNotificationPayload();
}

public class OSNotificationPayload
{
    public string title;
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}
