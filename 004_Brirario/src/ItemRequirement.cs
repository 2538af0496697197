using System.Collections.Generic;

/// <summary>The amounts a purchase or upgrade asks for, by RewardType.</summary>
public class ItemRequirement
{
    private readonly Dictionary<RewardType, int> amounts = new Dictionary<RewardType, int>();

    public int Get(RewardType type)
    {
        int amount;
        return amounts.TryGetValue(type, out amount) ? amount : 0;
    }

    /// <summary>Takes the amounts of a reward's items, added up by item id.</summary>
    public void Convert(DReward reward)
    {
        amounts.Clear();
        if (reward == null)
            return;
        foreach (KeyValuePair<DItem, int> pair in reward.Items)
        {
            RewardType type = (RewardType)pair.Key.ItemID;
            amounts[type] = Get(type) + pair.Value;
        }
    }
}
