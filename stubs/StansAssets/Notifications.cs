// Stand-in for Stan's Assets' push and device services (GoogleCloudMessageService and GCMEvents,
// IOSNotificationController, AndroidNotificationManager, AndroidToast, AndroidNative): nothing is registered,
// shown or sent; a device registration is answered with REGISTRATION_FAILED; no token, no message. Local
// notifications scheduled are kept (by id, until cancelled), never delivered.
using System;
using System.Collections.Generic;

public static class GCMEvents
{
    public const string REGISTRATION_FAILED = "REGISTRATION_FAILED";
    public const string REGISTRATION_RECIVED = "REGISTRATION_RECIVED";
    public const string MESSAGE_LOADED = "MESSAGE_LOADED";
}

public class GoogleCloudMessageService : SA_Singleton<GoogleCloudMessageService>
{
    public string registrationId
    {
        get { return null; }
    }

    public string lastMessage
    {
        get { return null; }
    }

    public void RgisterDevice()
    {
        dispatch(GCMEvents.REGISTRATION_FAILED);
    }

    public void LoadLastMessage()
    {
    }
}

public class IOSNotificationDeviceToken
{
    public string tokenString { get; private set; }
}

public class IOSNotificationController
{
    static IOSNotificationController _instance;

    public Action<IOSNotificationDeviceToken> OnDeviceTokenReceived = delegate { };

    public static IOSNotificationController Instance
    {
        get { return _instance ?? (_instance = new IOSNotificationController()); }
    }

    public void ApplicationIconBadgeNumber(int badges)
    {
    }

    public void CancelLocalNotificationById(int notificationId)
    {
    }
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    int _lastId;

    // The scheduled notifications by id: title, message and seconds from scheduling.
    public readonly Dictionary<int, Tuple<string, string, int>> Scheduled = new Dictionary<int, Tuple<string, string, int>>();

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        Scheduled[++_lastId] = Tuple.Create(title, message, seconds);
        return _lastId;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs = true)
    {
        Scheduled.Remove(id);
    }

    public void CancelAllLocalNotifications()
    {
        Scheduled.Clear();
    }
}

public static class AndroidToast
{
    public const int LENGTH_LONG = 1;

    public static void ShowToastNotification(string text, int duration)
    {
    }
}

public static class AndroidNative
{
    public static string GetPhoneNumber()
    {
        return string.Empty;
    }

    public static string GetAdvertisingId()
    {
        return string.Empty;
    }

    public static void OpenFacebookPage(string pageId)
    {
    }
}
