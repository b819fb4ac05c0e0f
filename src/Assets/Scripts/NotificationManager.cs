/*
 * Works through NotificationController: schedules comeback notifications when the app goes to the
 * background and cancels them when it returns. Start marks permission as asked, and the pause and
 * cancel paths do nothing until that flag is set.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    public static NotificationManager instance;
    const string LastOpenKey = "LastOpen";
    void Start()
    {
        instance = this;

        Items.NotificationPermitionAsked = true;

        System.DateTime lastOpenDate = System.DateTime.MinValue;
        if (System.DateTime.TryParse(
            PlayerPrefs.GetString(LastOpenKey, string.Empty),
            out lastOpenDate))
        {
            System.TimeSpan d = System.DateTime.Now - lastOpenDate;
            var days = d.Days;
        }
    }

    public void AskNotificationPermition()
    {
    }

    public void SetNotification(string message, int minute)
    {
        // Minutes become seconds for the native scheduler; 1440 minutes is 86,400 seconds.
        NotificationController.instance.SetNotification("spinner.io", message, minute * 60);
    }

    public void CancelAllNotification()
    {
        if (!Items.NotificationPermitionAsked)
            return;

        NotificationController.instance.CancelAllNotifications();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!Items.NotificationPermitionAsked)
            return;

        // On pause, two reminders are set, one day and three days ahead. On resume, all pending
        // ones are cancelled.
        if (pauseStatus)
        {
            int r = Random.Range(0, 2);

            SetNotification("Come back for free pack!", 1440);
            r = Random.Range(0, 2);
            SetNotification("Come back for free pack!", 4320);
        }
        else
        {
            CancelAllNotification();
        }
    }
}
