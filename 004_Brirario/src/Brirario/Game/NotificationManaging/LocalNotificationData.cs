/*
 * Fixed settings for one local notification: message key, topic used for the subscription check,
 * repeat interval and an extra string that defaults to empty.
 */
namespace Brirario.Game.NotificationManaging
{
    public class LocalNotificationData
    {
        public readonly eLocalNotificationRepeatInterval Interval;
        public readonly string ExtraData;
        public readonly string Message;
        public readonly eNotificationTopic Topic;

        public LocalNotificationData(string message, eNotificationTopic topic, eLocalNotificationRepeatInterval interval, string extraData = "")
        {
            Interval = interval;
            ExtraData = extraData;
            Message = message;
            Topic = topic;
        }
    }
}
