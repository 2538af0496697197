/// <summary>
/// One level of an achievement: its goal (maxValue), the player's progress and whether its reward
/// was claimed. A level after the first opens when the reward of requiredAchievement is claimed.
/// </summary>
public class GameAchievement
{
    /// <summary>Gold given for a claimed achievement, by its reward level.</summary>
    public static readonly int[] REWARD_GOLD = new int[] { 10, 25, 50 }; // chosen: gold per reward level

    public readonly int level;
    public readonly eAchievement type;
    public readonly string title;
    public readonly string description;
    public readonly float maxValue;
    public readonly int rewardLevel;
    public readonly eAchievement requiredAchievement;

    public float currentValue;
    public bool isRewardClaimed;

    public GameAchievement(int level, eAchievement type, string title, string description, float maxValue, int rewardLevel, eAchievement requiredAchievement)
    {
        this.level = level;
        this.type = type;
        this.title = title;
        this.description = description;
        this.maxValue = maxValue;
        this.rewardLevel = rewardLevel;
        this.requiredAchievement = requiredAchievement;
    }

    public float progess
    {
        get { return maxValue > 0f ? currentValue / maxValue : 1f; }
    }

    public bool IsCompleted
    {
        get { return progess >= 1f; }
    }

    public DReward GetReward()
    {
        DReward reward = new DReward();
        reward.AddItem(new DItem(eItemID.gold), REWARD_GOLD[UnityEngine.Mathf.Clamp(rewardLevel, 0, REWARD_GOLD.Length - 1)]);
        return reward;
    }

    public void Reset()
    {
        currentValue = 0f;
        isRewardClaimed = false;
    }
}
