// Stand-in for the device services (PluginManager.core): local notifications are kept in the process, no store review opens.
using System;
using System.Collections.Generic;

/// <summary>
/// Stand-in for the device services behind PluginManager.core: there is no device to show a
/// notification or a store page, so a local notification is kept in the process, due at its time.
/// </summary>
public class CoreManager
{
    public class LocalNotification
    {
        public DateTime due;
        public string title;
        public string message;
        public eLocalNotificationRepeatInterval repeat;
    }

    public readonly List<LocalNotification> scheduled = new List<LocalNotification>();

    public void SendLocalNotification(float delaySeconds, string title, string message, eLocalNotificationRepeatInterval repeat)
    {
        scheduled.Add(new LocalNotification { due = DateTime.Now.AddSeconds(delaySeconds), title = title, message = message, repeat = repeat });
    }

    public void ReviewNow()
    {
    }
}
