/// <summary>
/// Notification topics. NotificationSettings keeps two bits per topic (value * 2 + type), and the
/// settings page takes Scavenge as its first button and leaves value 3 (Guild) out.
/// </summary>
public enum eNotificationTopic
{
    Scavenge,
    PVP,
    DailyShowdown,
    Guild,
    GuildWarEvent,
    GuildWar,
    NewSales,
    NewUpdate,
    General
}
