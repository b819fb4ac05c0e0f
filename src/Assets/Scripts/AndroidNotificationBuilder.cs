/// <summary>
/// Holds one Android notification's id, title, message and time. Defaults: icon
/// "notify_icon_small", vibration on, not shown while the app is in the foreground.
/// </summary>
public class AndroidNotificationBuilder
{
    public int Id;
    public string Title;
    public string Message;
    public int Time;
    public string Icon = "notify_icon_small";
    public bool Vibration = true;
    public bool ShowIfAppForeground = false;

    public AndroidNotificationBuilder(int id, string title, string message, int time)
    {
        Id = id;
        Title = title;
        Message = message;
        Time = time;
    }
}
