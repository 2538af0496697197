using System.Collections.Generic;

/// <summary>A level's reward as amounts by RewardType (a DReward added up by item id).</summary>
public class LevelUpReward : Dictionary<RewardType, int>
{
    public static implicit operator LevelUpReward(DReward reward)
    {
        if (reward == null)
            return null;
        LevelUpReward result = new LevelUpReward();
        foreach (KeyValuePair<DItem, int> pair in reward.Items)
        {
            RewardType type = (RewardType)pair.Key.ItemID;
            int amount;
            result.TryGetValue(type, out amount);
            result[type] = amount + pair.Value;
        }
        return result;
    }
}
