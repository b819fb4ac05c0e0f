/*
 * Bridges to a native Android class to schedule and cancel local notifications. Start renames the
 * object so native callbacks can find it, asks the native side for the ID the app was opened with,
 * then cancels everything scheduled earlier. Each scheduled ID comes from a PlayerPrefs counter
 * and is added to a dash-separated list there. CancelAllNotifications later cancels each listed ID
 * and then clears the list. Every native call goes through one lazily created static bridge
 * object.
 */
using UnityEngine;

public class NotificationController : MonoBehaviour
{
    private const string gameobjectName = "AndroidNotificationManager";
    private const string CLASS_NAME = "com.lanbenex.localnotifications.LocalNotificationManager";

    private static AndroidJavaObject bridge;

    public static NotificationController instance;


    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Set the gameObject name to the required gameObjectName
        gameObject.name = gameobjectName;

        RequestNotificationId();
        CancelAllNotifications();
    }

    public void CancelAllNotifications()
    {
        if (PlayerPrefs.HasKey("NotifIDs"))
        {
            string val = PlayerPrefs.GetString("NotifIDs", string.Empty);
            var ids = val.Split(new char[] { '-' });

            for (int i = 0; i < ids.Length; i++)
            {
                // Each stored ID is sent as the string it was split into.
                CallActivityFunction("cancelLocalNotification", ids[i]);
            }

            PlayerPrefs.DeleteKey("NotifIDs");
        }
    }

    /**
    * Calls the java activity to request the next Notification Id
    * The java activity will respond by calling OnNotificationIdLoaded
    */
    private void RequestNotificationId()
    {
        CallActivityFunction("requestNotificationId");
    }

    /**
    * Response to a RequestNotificaitonId call. Only listen to this
    * method via the specified gameObjectName Game Object
    */
    private void OnNotificationIdLoadedEvent(string data)
    {
        // -1 means the app was not opened from a notification; any other ID logs an analytics
        // event.
        int notifId = System.Convert.ToInt32(data);
        if (notifId != -1)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("OpenWithNotification",1f);
        }
    }

    /**
    * Helper method to call Native Activities
    */
    private void CallActivityFunction(string methodName, params object[] args)
    {

        // Created on first use and shared by all instances through the static field.
        if (bridge == null)
        {
            bridge = new AndroidJavaObject(CLASS_NAME);
        }
        // Calls a static method on the Java class, passing args in the order given.
        bridge.CallStatic(methodName, args);
    }

    /**
    * Schedule a new Android notification
    */
    private void ScheduleLocalNotification(AndroidNotificationBuilder builder)
    {
        // Every value except title, message and icon is sent as a string, and the argument after
        // the icon is always empty.
        CallActivityFunction("ScheduleLocalNotification",
                                builder.Title,
                                builder.Message,
                                builder.Time.ToString(),
                                builder.Id.ToString(),
                                builder.Icon,
                                string.Empty,
                                builder.Vibration.ToString(),
                                builder.ShowIfAppForeground.ToString());
    }

    public void SetNotification(string title, string message, int time)
    {
        // The ID is saved after scheduling so that CancelAllNotifications can reach it later.
        int id = GetNextNotificationID();

        AndroidNotificationBuilder notif = new AndroidNotificationBuilder(id, title, message, time);

        ScheduleLocalNotification(notif);

        SaveNotificationID(id);
    }

    int GetNextNotificationID()
    {
        // Pre-increments, so the first ID handed out is 1. The counter is saved, so IDs keep
        // growing across sessions.
        int id = PlayerPrefs.GetInt("currentNotificationID", 0);
        PlayerPrefs.SetInt("currentNotificationID", ++id);
        return id;
    }

    int GetCurrentNotificationID()
    {
        return PlayerPrefs.GetInt("currentNotificationID", 0);
    }

    void SaveNotificationID(int id)
    {
        // Builds a list such as "3-4-5", which CancelAllNotifications splits on '-'.
        if (PlayerPrefs.HasKey("NotifIDs"))
        {
            string val = PlayerPrefs.GetString("NotifIDs", string.Empty);
            val += "-" + id.ToString();

            PlayerPrefs.SetString("NotifIDs", val);
        }
        else
        {
            PlayerPrefs.SetString("NotifIDs", id.ToString());
        }
    }
}
