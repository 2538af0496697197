/*
 * Keeps the player's notification choices as bits of the single int User.Me.NotificationFlag, two
 * bits per topic, one for each notification type, at index topic * 2 + type. The Subscribe methods
 * read the int, set one bit and write it back, and IsSubscribedToTopic reads one bit. GetTopicName
 * gives display text for each topic, and DefaultValue builds the starting flag.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Brirario.Game.NotificationManaging
{
    public class NotificationSettings
    {
        public static string GetTopicName(eNotificationTopic topic)
        {
            switch (topic)
            {
                case eNotificationTopic.Scavenge:
                    return "Scavenge has finished and remember going to scavenge.";
                case eNotificationTopic.PVP:
                    return "PVP Tournament has started or ended.";
                case eNotificationTopic.DailyShowdown:
                    return "You've lost your position in Daily Showdown.";
                case eNotificationTopic.Guild:
                    // Guild has no description and returns an empty string; topics not listed fall
                    // back to their enum name.
                    return string.Empty;
                case eNotificationTopic.GuildWarEvent:
                    return "Guild War Event has started or ended.";
                case eNotificationTopic.GuildWar:
                    return "Your guild has declared War, it has started or ended.";
                case eNotificationTopic.NewSales:
                    return "There are new sales available.";
                case eNotificationTopic.NewUpdate:
                    return "There's a new update available for the game.";
                case eNotificationTopic.General:
                    return "General notifications.";
                default:
                    return topic.ToString();
            }
        }

        public static void SubscribeTopic(eNotificationTopic topic, bool subscription = true)
        {
            // Sets both the in-game bit and the push bit of the topic to the same value.
            SubscribeTopic(topic, eNotificationType.Ingame, subscription);
            SubscribeTopic(topic, eNotificationType.Push, subscription);
        }

        public static void SubscribeTopic(eNotificationTopic topic, eNotificationType type, bool subscription = true)
        {
            bool[] bits = IntToBoolArray(User.Me.NotificationFlag);
            // The index must stay below 32, the bit count of one int, so topic values above 15 do
            // not fit; for example, topic 3 with a type value of 1 uses bit 7.
            int index = ((int)topic) * 2 + (int)type;
            bits[index] = subscription;

            User.Me.NotificationFlag = BoolArrayToInt(bits);
        }

        public static bool IsSubscribedToTopic(eNotificationTopic topic, eNotificationType type)
        {
            bool[] bits = IntToBoolArray(User.Me.NotificationFlag);
            int index = ((int)topic) * 2 + (int)type;

            return bits[index];
        }

        private static bool[] IntToBoolArray(int value)
        {
            // BitArray puts the int's least significant bit at index 0, so array index equals bit
            // position, and the array always has 32 entries.
            BitArray bitArray = new BitArray(new int[] { value });
            bool[] bits = new bool[bitArray.Count];
            bitArray.CopyTo(bits, 0);
            return bits;
        }

        private static int BoolArrayToInt(bool[] bits)
        {
            // Expects the 32-entry array from IntToBoolArray so the bits fill exactly one int.
            BitArray bitArray = new BitArray(bits);
            int[] ints = new int[1];
            bitArray.CopyTo(ints, 0);
            return ints[0];
        }

        public static int DefaultValue
        {
            get
            {
                bool[] bits = IntToBoolArray(0);
                // Sets the even index of each topic, which is the bit of the type whose value is
                // 0, and leaves the other type off: with three topics, bits 0, 2 and 4 give 21.
                for (int i = 0; i < Enum.GetValues(typeof(eNotificationTopic)).Length * 2; i++)
                {
                    bits[i] = (i % 2) == 0;
                }
                int defaultValue = BoolArrayToInt(bits);
                return defaultValue;
            }
        }
    }
}
