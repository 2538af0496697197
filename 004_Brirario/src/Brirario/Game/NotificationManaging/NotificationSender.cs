/*
 * Schedules local notifications from a fixed table of named entries. Init creates one persistent
 * NotificationSender object and fills the static table. SendNotification looks up a name, checks
 * the player's push subscription for the entry's topic, localizes the message and schedules it.
 * When the app pauses, the component schedules the two reminder entries, one notification per
 * running timer, a scavenge reminder when exploring is unlocked, and the guild war notification
 * from NotificationHelper.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brirario.Game.NotificationManaging
{
    public class NotificationSender : MonoBehaviour
    {
        /// <summary>
        /// Static so SendNotification works without an instance; only SetupNotifications fills it.
        /// </summary>
        static Dictionary<string, LocalNotificationData> _datas = new Dictionary<string, LocalNotificationData>(StringComparer.Ordinal);
        static GameObject _instance;

        public static void Init()
        {
            // Calling Init again replaces the earlier object, so only one pause listener stays
            // alive.
            if (_instance != null)
            {
                Destroy(_instance);
            }

            _instance = new GameObject("NotificationSender");
            _instance.AddComponent<NotificationSender>();
            DontDestroyOnLoad(_instance);

            SetupNotifications();
        }

        static void SetupNotifications()
        {
            // Clearing first matters because Dictionary.Add throws on an existing key, which a
            // second Init would otherwise hit.
            _datas.Clear();
            _datas.Add("72HOUR", new LocalNotificationData("LOCALNOTI_1", eNotificationTopic.General, eLocalNotificationRepeatInterval.Week, "72HOUR"));
            _datas.Add("1WEEK", new LocalNotificationData("LOCALNOTI_2", eNotificationTopic.General, eLocalNotificationRepeatInterval.Week, "1WEEK"));
            _datas.Add("UPGRADE_VEHICLE", new LocalNotificationData("LOCALNOTI_car_upgrade", eNotificationTopic.General, eLocalNotificationRepeatInterval.Never, "UPGRADE_VEHICLE"));
            _datas.Add("UPGRADE_WEAPON", new LocalNotificationData("LOCALNOTI_weapon_upgrade", eNotificationTopic.General, eLocalNotificationRepeatInterval.Never, "UPGRADE_WEAPON"));
            _datas.Add("CUSTOM_PART_ARRIVED", new LocalNotificationData("LOCALNOTI_part_upgrade", eNotificationTopic.General, eLocalNotificationRepeatInterval.Never, "CUSTOM_PART_ARRIVED"));
            _datas.Add("CAR_ARRIVED", new LocalNotificationData("LOCALNOTI_vehicle_arrived", eNotificationTopic.General, eLocalNotificationRepeatInterval.Never, "CAR_ARRIVED"));
            _datas.Add("WEAPON_ARRIVED", new LocalNotificationData("LOCALNOTI_weapon_arrived", eNotificationTopic.General, eLocalNotificationRepeatInterval.Never, "WEAPON_ARRIVED"));
            _datas.Add("EXPLORE", new LocalNotificationData("LOCALNOTI_explore_finished", eNotificationTopic.Scavenge, eLocalNotificationRepeatInterval.Never, "EXPLORE"));
            _datas.Add("FORGE", new LocalNotificationData("LOCALNOTI_forge_finished", eNotificationTopic.General, eLocalNotificationRepeatInterval.Never, "FORGE"));
            _datas.Add("SCAVENGE_FORGET", new LocalNotificationData("LOCALNOTI_scavenge_forget", eNotificationTopic.Scavenge, eLocalNotificationRepeatInterval.Never, "SCAVAGE_FORGET"));
        }

        public static void SendNotification(string name, float schedule)
        {
            LocalNotificationData data = null;
            if (_datas.TryGetValue(name, out data))
            {
                // Entries are dropped without a log when the player has turned off push for the
                // entry's topic; only unknown names are logged.
                if (data != null && NotificationSettings.IsSubscribedToTopic(data.Topic, eNotificationType.Push))
                {
                    string message = RC4.Localize(data.Message);
                    // The localized text is passed for both text arguments, and schedule is the
                    // delay in seconds.
                    PluginManager.core.SendLocalNotification(schedule, message, message, data.Interval);
                }
            }
            else
            {
                Debug.LogError("Local notification name not found: " + name);
            }
        }

        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                // 259200 s is 72 hours and 604800 s is one week; both are scheduled again on every
                // pause.
                SendNotification("72HOUR", 259200f);
                SendNotification("1WEEK", 604800f);

                // schedule explore notification
                bool needScavengeNoti = false;
                var mode = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.explore);
                // The scavenge reminder is wanted only when a first explore mode exists and
                // reports itself unlocked.
                if (mode != null) needScavengeNoti = mode.IsUnlocked();

                foreach (var data in User.Me.TimerSaveDatas)
                {
                    // Timers with less than 15 s of recharge countdown are skipped; the others are
                    // scheduled at their EndDate, measured from local time.
                    if (data.GetRechargeCountdown() < 15f) continue;

                    switch (data.type)
                    {
                        case eTimerType.car_part:
                            SendNotification("CUSTOM_PART_ARRIVED", (float)(data.EndDate - DateTime.Now).TotalSeconds);
                            break;
                        case eTimerType.car:
                            SendNotification("CAR_ARRIVED", (float)(data.EndDate - DateTime.Now).TotalSeconds);
                            break;
                        case eTimerType.weapon:
                            SendNotification("WEAPON_ARRIVED", (float)(data.EndDate - DateTime.Now).TotalSeconds);
                            break;
                        case eTimerType.explore:
                            SendNotification("EXPLORE", (float)(data.EndDate - DateTime.Now).TotalSeconds);
                            break;
                        case eTimerType.forge:
                        case eTimerType.forge2:
                        case eTimerType.forge3:
                            // All three forge timers share the FORGE entry, and timer types
                            // without a case send nothing.
                            SendNotification("FORGE", (float)(data.EndDate - DateTime.Now).TotalSeconds);
                            break;
                    }
                }

                if (needScavengeNoti)
                {
                    // Fixed 30 s delay, unlike the timer-based entries above.
                    SendNotification("SCAVENGE_FORGET", 30);
                }

                // guild war
                NotificationHelper.SendGuildWarSoonNotification();
            }
        }
    }
}
