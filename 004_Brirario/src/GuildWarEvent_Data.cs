/*
 * Holds the data for one guild war event: its prestige range, vehicle and weapon restrictions,
 * sprites, dates, eight guild ranking tier rewards and a list of per-rank user rewards. Tier
 * numbers map through GuildWarEventDatas.RewardTier to the matching TierRewards field, a title and
 * a short name. Per-rank rewards are kept as raw item rows and turned into a new DReward on each
 * request.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One row from the second part of the balance string. GetReward builds a new DReward on every
/// call; for a bundle item, Amount copies of the bundle reward are added together.
/// </summary>
public class GuildWarEvent_DataReward
{
    public int Rank;
    public eItemID ItemID;
    public int SpecialID;
    public int Amount;

    public GuildWarEvent_DataReward() { }

    public DReward GetReward()
    {
        return GuildWarEventDatas.GetRewardByItemID(ItemID, SpecialID, Amount);
    }
}

public class GuildWarEvent_Data
{
    /// <summary>
    /// The user part and the guild part of one tier's reward. Both stay null until LoadBalance
    /// assigns them.
    /// </summary>
    public class TierRewards
    {
        public DReward user_reward, guild_reward;

        public TierRewards(){}
    }

    public int ID;
    public string Name;
    public string Description;

    public eTier VehicleRestriction;
    public eWeaponCollection WeaponRestriction;
    public int zzBuildingSpriteID;
    public int zzWarSpriteID;

    public TierRewards Top1Reward = new TierRewards();
    public TierRewards Top2Reward = new TierRewards();
    public TierRewards Top3Reward = new TierRewards();
    public TierRewards Top10Reward = new TierRewards();
    public TierRewards Top50Reward = new TierRewards();
    public TierRewards Top100Reward = new TierRewards();
    public TierRewards Top500Reward = new TierRewards();
    public TierRewards RestReward = new TierRewards();

    public List<GuildWarEvent_DataReward> UserRewards = new List<GuildWarEvent_DataReward>();

    public int MinGuildPrestige, MaxGuildPrestige;
    public DateTime StartDate, EndDate;

    public GuildWarEvent_Data() { }

    /// <summary>
    /// Tiers 1 to 7 map to Top1 through Top500. REST (8) and any other value, including 0 and
    /// out-of-range numbers, return RestReward, so tier 4 gives Top10Reward and tier 9 gives
    /// RestReward.
    /// </summary>
    public TierRewards GetRewardByTier(int tier)
    {
        switch ((GuildWarEventDatas.RewardTier)tier)
        {
            case GuildWarEventDatas.RewardTier.TIER_1: return Top1Reward;
            case GuildWarEventDatas.RewardTier.TIER_2: return Top2Reward;
            case GuildWarEventDatas.RewardTier.TIER_3: return Top3Reward;
            case GuildWarEventDatas.RewardTier.TIER_4: return Top10Reward;
            case GuildWarEventDatas.RewardTier.TIER_5: return Top50Reward;
            case GuildWarEventDatas.RewardTier.TIER_6: return Top100Reward;
            case GuildWarEventDatas.RewardTier.TIER_7: return Top500Reward;
            case GuildWarEventDatas.RewardTier.REST: return RestReward;
            default: return RestReward;
        }
    }

    /// <summary>
    /// Unlike GetRewardByTier, an unknown tier, including 0, returns an empty string here.
    /// </summary>
    public string GetRewardTitleByTier(int tier)
    {
        switch ((GuildWarEventDatas.RewardTier)tier)
        {
            case GuildWarEventDatas.RewardTier.TIER_1: return "1st guild's rewards";
            case GuildWarEventDatas.RewardTier.TIER_2: return "2nd guild's rewards";
            case GuildWarEventDatas.RewardTier.TIER_3: return "3rd guild's rewards";
            case GuildWarEventDatas.RewardTier.TIER_4: return "Top 10 rewards";
            case GuildWarEventDatas.RewardTier.TIER_5: return "Top 50 rewards";
            case GuildWarEventDatas.RewardTier.TIER_6: return "Top 100 rewards";
            case GuildWarEventDatas.RewardTier.TIER_7: return "Top 500 rewards";
            case GuildWarEventDatas.RewardTier.REST: return "Unranked rewards";
            default: return string.Empty;
        }
    }

    public string GetTierName(int tier)
    {
        switch ((GuildWarEventDatas.RewardTier)tier)
        {
            case GuildWarEventDatas.RewardTier.TIER_1: return "Winner";
            case GuildWarEventDatas.RewardTier.TIER_2: return "2nd place";
            case GuildWarEventDatas.RewardTier.TIER_3: return "3rd place";
            case GuildWarEventDatas.RewardTier.TIER_4: return "Top 10";
            case GuildWarEventDatas.RewardTier.TIER_5: return "Top 50";
            case GuildWarEventDatas.RewardTier.TIER_6: return "Top 100";
            case GuildWarEventDatas.RewardTier.TIER_7: return "Top 500";
            case GuildWarEventDatas.RewardTier.REST: return "Rest";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Equals 8, the value of REST, so a loop from 1 to MaxTier covers all eight reward tiers.
    /// </summary>
    public static int MaxTier
    {
        get
        {
            return (int)GuildWarEventDatas.RewardTier.REST;
        }
    }

    /// <summary>
    /// Needs an exact rank match and returns the first matching row's reward, or null when no row
    /// has that rank.
    /// </summary>
    public DReward GetRewardByRank(int rank)
    {
        if (UserRewards != null)
        {
            foreach (GuildWarEvent_DataReward data in UserRewards)
            {
                if (data != null && data.Rank == rank)
                {
                    return data.GetReward();
                }
            }
        }

        return null;
    }
}
