/// <summary>
/// The bit offset of a topic's setting in NotificationSettings: in-game first, then push.
/// </summary>
public enum eNotificationType
{
    Ingame,
    Push
}
