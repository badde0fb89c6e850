/*
 * Initialises OneSignal push notifications on Start, registering static callbacks that log
 * received and opened notifications, and shows notifications even while the app is in focus.
 */
using UnityEngine;

public class oneSignalWrapper : MonoBehaviour {
    private static OneSignal.NotificationReceived m_HandleNotification;

    private static OneSignal.NotificationOpened handleNotificationOpened;

    private void Start()
    {
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER").HandleNotificationReceived(HandleNotification).HandleNotificationOpened(HandleNotificationOpened).InFocusDisplaying(OneSignal.OSInFocusDisplayOption.Notification).EndInit();
    }

    /// <summary>
    /// Runs for each received notification; it only logs.
    /// </summary>
    private static void HandleNotification(OSNotification notification)
    {
        Debug.Log("OneSignal Says " + notification.ToString() + " : " + notification.payload.title);
        Debug.LogWarning ("OneSignal code required");
    }

    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        // Opening a notification only logs the result's string form; no navigation or payload
        // handling happens here.
        Debug.LogWarning("HandleNotificationOpened : " + result.ToString());
    }
	
}
