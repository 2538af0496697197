/// <summary>
/// Repeat choices for a local notification: none, or once a week.
/// </summary>
public enum eLocalNotificationRepeatInterval
{
    Never,
    Week
}
