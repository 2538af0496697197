/*
 * Parses a two-part balance string into a shared static list of guild war events and answers
 * lookups on it by event ID. LoadBalance has to run first: until it does, GetDatas returns null
 * and the sprite lookups return 0. The first part builds each event and turns its tier reward
 * bundle IDs into DRewards through GetRewardByItemID. The second part adds per-rank user rewards
 * to events that already exist, so the event records must be parsed first. SetDates fills in the
 * event dates later, and GuildBadgeDatas reads war sprites through GetWarSprite.
 */
using System;
using System.Collections.Generic;

public class GuildWarEventDatas
{
    /// <summary>
    /// The shared event table that LoadBalance rebuilds. GetDatas and the sprite lookups return the
    /// first entry with a matching ID, so an event ID repeated in the balance string leaves the
    /// later copies unreachable through them.
    /// </summary>
    public static List<GuildWarEvent_Data> datas = new List<GuildWarEvent_Data>();

    /// <summary>
    /// TIER_1 to TIER_7 take the values 1 to 7 and REST is 8; GuildWarEvent_Data casts plain ints
    /// to this enum and uses REST as MaxTier.
    /// </summary>
    public enum RewardTier
    {
        NONE = 0,
        TIER_1,
        TIER_2,
        TIER_3,
        TIER_4,
        TIER_5,
        TIER_6,
        TIER_7,
        REST,
    }

    public GuildWarEventDatas() { }

    /// <summary>
    /// Returns false and leaves datas untouched unless the trimmed string splits on '|' into
    /// exactly two parts, so "a|b|c" is rejected. Otherwise it clears and rebuilds the table and
    /// returns true, even if no record parsed. Malformed records are skipped without any error.
    /// </summary>
    public static bool LoadBalance(string balanceString)
    {
        string[] BalanceSplit = balanceString.Trim().Split('|');

        if (BalanceSplit != null && BalanceSplit.Length == 2)
        {
            datas.Clear();

            //event datas
            string[] eventDataSplit = BalanceSplit[0].Replace("%", string.Empty).Trim().Split(';');
            // Event records are separated by ';' and their fields by '#'; every '%' in this part
            // is removed before splitting.
            if (eventDataSplit != null)
            {
                foreach (string data in eventDataSplit)
                {
                    string[] singleDataSplit = data.Trim().Split('#');
                    if (singleDataSplit != null)
                    {
                        int index = 0;

                        // A record needs exactly 25 fields and a non-empty first field: 9 header
                        // fields plus 8 pairs of bundle IDs (9 + 16 = 25). An empty record, such
                        // as the one after a trailing ';', fails this check and is skipped.
                        if (singleDataSplit.Length == 25 && singleDataSplit[index].Trim() != string.Empty)
                        {
                            GuildWarEvent_Data balancedata = new GuildWarEvent_Data();

                            // The fields are read strictly in order through index++, so the order
                            // here must match the balance format field for field.
                            balancedata.ID = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.Name = singleDataSplit[index++];
                            balancedata.Description = singleDataSplit[index++];
                            balancedata.MinGuildPrestige = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.MaxGuildPrestige = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.VehicleRestriction = (eTier)Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.WeaponRestriction = (eWeaponCollection)Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.zzWarSpriteID = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.zzBuildingSpriteID = Util_Server.Int_TryParse(singleDataSplit[index++]);

                            //tier reward
                            int user_reward = 0;
                            int guild_reward = 0;
                            user_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            guild_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.Top1Reward.user_reward = GetRewardByItemID(eItemID.bundle, user_reward, 1);
                            balancedata.Top1Reward.guild_reward = GetRewardByItemID(eItemID.bundle, guild_reward, 1);

                            user_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            guild_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.Top2Reward.user_reward = GetRewardByItemID(eItemID.bundle, user_reward, 1);
                            balancedata.Top2Reward.guild_reward = GetRewardByItemID(eItemID.bundle, guild_reward, 1);

                            user_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            guild_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.Top3Reward.user_reward = GetRewardByItemID(eItemID.bundle, user_reward, 1);
                            balancedata.Top3Reward.guild_reward = GetRewardByItemID(eItemID.bundle, guild_reward, 1);

                            user_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            guild_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.Top10Reward.user_reward = GetRewardByItemID(eItemID.bundle, user_reward, 1);
                            balancedata.Top10Reward.guild_reward = GetRewardByItemID(eItemID.bundle, guild_reward, 1);

                            user_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            guild_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.Top50Reward.user_reward = GetRewardByItemID(eItemID.bundle, user_reward, 1);
                            balancedata.Top50Reward.guild_reward = GetRewardByItemID(eItemID.bundle, guild_reward, 1);

                            user_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            guild_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.Top100Reward.user_reward = GetRewardByItemID(eItemID.bundle, user_reward, 1);
                            balancedata.Top100Reward.guild_reward = GetRewardByItemID(eItemID.bundle, guild_reward, 1);

                            user_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            guild_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.Top500Reward.user_reward = GetRewardByItemID(eItemID.bundle, user_reward, 1);
                            balancedata.Top500Reward.guild_reward = GetRewardByItemID(eItemID.bundle, guild_reward, 1);

                            user_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            guild_reward = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            balancedata.RestReward.user_reward = GetRewardByItemID(eItemID.bundle, user_reward, 1);
                            balancedata.RestReward.guild_reward = GetRewardByItemID(eItemID.bundle, guild_reward, 1);

                            // The event is added even when its bundles are not found; those
                            // rewards are then empty DRewards.
                            datas.Add(balancedata);
                        }
                    }
                }
            }

            //user rewardies
            string[] userRewardDataSplit = BalanceSplit[1].Trim().Split(';');
            // User reward rows are separated by ';' and hold five '#' fields: event ID, rank, item
            // ID, special ID and amount. Unlike the first part, '%' characters are not removed
            // here.
            if (userRewardDataSplit != null)
            {
                foreach (string data in userRewardDataSplit)
                {
                    string[] singleDataSplit = data.Trim().Split('#');
                    if (singleDataSplit != null)
                    {
                        int index = 0;
                        if (singleDataSplit.Length == 5 && singleDataSplit[index].Trim() != string.Empty)
                        {
                            int eventID = Util_Server.Int_TryParse(singleDataSplit[index++]);
                            // Rows whose event ID did not load in the first part are dropped. With
                            // a repeated event ID, the row goes to the first matching event.
                            GuildWarEvent_Data foundDatas = GetDatas(eventID);
                            if (foundDatas != null)
                            {
                                GuildWarEvent_DataReward balancedata = new GuildWarEvent_DataReward();

                                balancedata.Rank = Util_Server.Int_TryParse(singleDataSplit[index++]);
                                balancedata.ItemID = (eItemID)Util_Server.Int_TryParse(singleDataSplit[index++]);
                                balancedata.SpecialID = Util_Server.Int_TryParse(singleDataSplit[index++]);
                                balancedata.Amount = Util_Server.Int_TryParse(singleDataSplit[index++]);

                                // Rows that share a rank are all appended, but GetRewardByRank
                                // returns only the first of them.
                                foundDatas.UserRewards.Add(balancedata);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// For a bundle, the bundle with that specialID is looked up and its Reward is added amount
    /// times, so amount 3 adds the same bundle reward three times. A missing bundle or an amount of
    /// 0 or less gives an empty DReward. Any other item ID adds one DItem with the given amount.
    /// </summary>
    public static DReward GetRewardByItemID(eItemID itemID, int specialID, int amount)
    {
        DReward reward = new DReward();

        if (itemID == eItemID.bundle)
        {
            for (int i = 0; i < amount; i++)
            {
                DBundle bundle = BundleDatas.GetBundleData(specialID);
                if (bundle != null)
                {
                    reward += bundle.Reward;
                }

            }
        }
        else
        {
            reward.AddItem(new DItem(itemID, specialID), amount);
        }

        return reward;
    }

    /// <summary>
    /// Returns the first event with this ID, or null when none has been loaded.
    /// </summary>
    public static GuildWarEvent_Data GetDatas(int eventID)
    {
        if (datas != null)
        {
            foreach (GuildWarEvent_Data data in datas)
            {
                if (data != null && data.ID == eventID)
                {
                    return data;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Sets the dates on every event with this ID and does nothing for an unknown ID. LoadBalance
    /// creates new event objects, so dates have to be set again after each reload.
    /// </summary>
    public static void SetDates(int eventID, DateTime startDate, DateTime endDate)
    {
        if (datas != null)
        {
            for (int i = 0; i < datas.Count; i++)
            {
                if (datas[i].ID == eventID)
                {
                    datas[i].StartDate = startDate;
                    datas[i].EndDate = endDate;
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 when the event is not loaded.
    /// </summary>
    public static int GetBuildingSprite(int eventID)
    {
        if (datas != null)
        {
            foreach (GuildWarEvent_Data data in datas)
            {
                if (data != null && data.ID == eventID)
                {
                    return data.zzBuildingSpriteID;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns 0 when the event is not loaded; GuildBadgeDatas.GetEventSprite depends on this.
    /// </summary>
    public static int GetWarSprite(int eventID)
    {
        if (datas != null)
        {
            foreach (GuildWarEvent_Data data in datas)
            {
                if (data != null && data.ID == eventID)
                {
                    return data.zzWarSpriteID;
                }
            }
        }

        return 0;
    }

}
