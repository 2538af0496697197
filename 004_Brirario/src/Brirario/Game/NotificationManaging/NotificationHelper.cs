/*
 * Keeps per-event guild war "starting soon" state in PlayerPrefs, keyed by event ID.
 * SetGuildWarSoonNotification stores the event ID, an enable flag and the start time.
 * SendGuildWarSoonNotification reads them back, schedules one local notification when the start is
 * more than 15 minutes away by server time, and marks the event as sent so later calls skip it.
 * ClearNotificationParams removes those keys, and CanSendGuildWarSoonNotification is a separate
 * once-per-event check against local time.
 */
using System;
using UnityEngine;

namespace Brirario.Game.NotificationManaging
{
    public class NotificationHelper
    {
        public static bool CanSendGuildWarSoonNotification(int eventID, DateTime startTime)
        {
            // Once this returns true for an event it never does again while the NOTI_GW_SOON_ key
            // exists, and ClearNotificationParams does not remove that key.
            var notShown = PlayerPrefs.GetInt("NOTI_GW_SOON_" + eventID, 0) == 0;
            if (!notShown)
            {
                return false;
            }
            var minutes = (startTime - DateTime.Now).TotalMinutes;
            var shouldShow = false;
            // Any start under 15 minutes away counts, including one already past: 10 minutes ahead
            // gives 10 and 5 minutes ago gives -5, and both return true.
            if (minutes < 15)
            {
                PlayerPrefs.SetInt("NOTI_GW_SOON_" + eventID, 1);
                shouldShow = true;
            }

            return shouldShow;
        }

        public static void SetGuildWarSoonNotification (int eventID, DateTime startTime, bool enable)
        {
            // Only one event ID is stored, so a later call replaces the event that
            // SendGuildWarSoonNotification checks.
            PlayerPrefs.SetInt("NOTI_GW_SOON_ID", eventID);
            PlayerPrefs.SetInt("NOTI_GW_NEED_SOON_" + eventID, enable ? 1 : 0);
            PlayerPrefs.SetString("NOTI_GW_NEED_SOON_TIME_" + eventID, startTime.ToString());
        }

        public static bool GetGuildWarSoonNotification (int eventID)
        {
            return PlayerPrefs.GetInt("NOTI_GW_NEED_SOON_" + eventID, 0) == 1;
        }

        public static DateTime GetGuildWarSoonNotificationTime (int eventID)
        {
            var timeStr = PlayerPrefs.GetString("NOTI_GW_NEED_SOON_TIME_" + eventID, String.Empty);
            var time = DateTime.MinValue;
            // On a missing or unparsable string TryParse leaves DateTime.MinValue, which
            // SendGuildWarSoonNotification treats as no time set.
            DateTime.TryParse(timeStr, out time);

            return time;
        }

        public static void SetGuildWarSoonNotificationSent(int eventID)
        {
            PlayerPrefs.SetInt("NOTI_GW_SOON_SENT_" + eventID, 1);
        }

        public static bool GetGuildWarSoonNotificationSent(int eventID)
        {
            return PlayerPrefs.GetInt("NOTI_GW_SOON_SENT_" + eventID, 0) == 1;
        }

        public static void ClearNotificationParams (int eventID)
        {
            if (PlayerPrefs.HasKey("NOTI_GW_NEED_SOON_" + eventID))
                PlayerPrefs.DeleteKey("NOTI_GW_NEED_SOON_" + eventID);
            if (PlayerPrefs.HasKey("NOTI_GW_NEED_SOON_TIME_" + eventID))
                PlayerPrefs.DeleteKey("NOTI_GW_NEED_SOON_TIME_" + eventID);
            if (PlayerPrefs.HasKey("NOTI_GW_SOON_SENT_" + eventID))
                PlayerPrefs.DeleteKey("NOTI_GW_SOON_SENT_" + eventID);
            if (PlayerPrefs.HasKey("NOTI_GW_SOON_ID"))
                PlayerPrefs.DeleteKey("NOTI_GW_SOON_ID");
        }

        public static void SendGuildWarSoonNotification()
        {
            var eventID = PlayerPrefs.GetInt("NOTI_GW_SOON_ID", 0);
            // ID 0 is the default when no ID was stored and means there is no event.
            if (eventID > 0 && !GetGuildWarSoonNotificationSent(eventID))
            {
                var sent = NotificationHelper.GetGuildWarSoonNotification(eventID);
                var time = NotificationHelper.GetGuildWarSoonNotificationTime(eventID);

                if (sent && time != DateTime.MinValue)
                {
                    // Seconds from server time to the start serve as both the gate and the delay:
                    // a start 20 minutes ahead gives 1200, which is above 900, so a notification
                    // is scheduled 1200 s out; at 10 minutes ahead nothing is scheduled and the
                    // sent flag stays clear, so a later call can try again.
                    var elapsedTime = (float)(time - ServerCommunication.Instance.GetServerTime()).TotalSeconds;
                    if (elapsedTime > 60 * 15)
                    {
                        var message = "Guild War Event will start soon";
                        PluginManager.core.SendLocalNotification(elapsedTime, message, message, eLocalNotificationRepeatInterval.Never);
                        SetGuildWarSoonNotificationSent(eventID);
                    }
                }
            }
        }
    }
}
