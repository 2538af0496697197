/*
 * Unit checks on static timer and reward helpers, with no engine or server. The early-finish gold
 * price is checked against a few fixed inputs, and the timer category table is checked for its
 * groups. An achievement is checked around its goal value and across Reset. A DReward is read by
 * reward type in two ways: through its conversion to LevelUpReward and through
 * ItemRequirement.Convert.
 */
using System.Collections.Generic;
using Xunit;

namespace Brirario.Tests.Player
{
    // Speeding up a timer (forge, scavenge, upgrades) and the rewards the player claims.
    public class TimerAndRewardTests
    {
        [Fact]
        public void EarlyFinishCostsGoldPerStartedMinuteUntilTheTimerRunsOut()
        {
            // The expected value fits two started minutes at 2 gold each, assuming 90.0 is the
            // number of seconds left.
            Assert.Equal(4, TimerManager.GetEarlyGoldByTime(90.0, 600f, 2f));
            // One second still starts a minute, so a price of 1 is charged at a rate of 1.
            Assert.Equal(1, TimerManager.GetEarlyGoldByTime(1.0, 600f, 1f));
            // When the time left is below zero, the timer has already run out and nothing is
            // charged.
            Assert.Equal(0, TimerManager.GetEarlyGoldByTime(-5.0, 600f, 2f));
            // The three forge slots are one category; other timers stand alone.
            Assert.Contains(eTimerType.forge3, TimerManager.timerCategories[eTimerType.forge]);
            Assert.Equal(new List<eTimerType> { eTimerType.explore }, TimerManager.timerCategories[eTimerType.explore]);
        }

        [Fact]
        public void AchievementCompletesAtItsGoalAndResetStartsItOver()
        {
            // The goal here is 3000, and the reward gold is looked up at index 1 of REWARD_GOLD.
            GameAchievement ach = new GameAchievement(1, eAchievement.Kill_Zombie_Level2, "t", "d", 3000f, 1, eAchievement.Kill_Zombie_Level1);
            ach.currentValue = 2999f;
            Assert.False(ach.IsCompleted);
            ach.currentValue = 3000f;
            // The claimed flag is set so that the test can show Reset clears it along with the
            // progress value.
            ach.isRewardClaimed = true;
            Assert.True(ach.IsCompleted);
            Assert.Equal(GameAchievement.REWARD_GOLD[1], ach.GetReward().GetItemAmount(eItemID.gold));

            ach.Reset();
            Assert.False(ach.IsCompleted);
            Assert.False(ach.isRewardClaimed);
        }

        [Fact]
        public void LevelRewardAndRequirementCountByRewardType()
        {
            DReward reward = new DReward();
            reward.AddItem(new DItem(eItemID.coin), 100);
            reward.AddItem(new DItem(eItemID.token_weapon_gold), 2);

            // This assignment uses an implicit conversion from DReward, and the result is indexed
            // by RewardType.
            LevelUpReward byType = reward;
            Assert.Equal(100, byType[RewardType.coin]);
            Assert.Equal(2, byType[RewardType.token_weapon_gold]);

            ItemRequirement required = new ItemRequirement();
            required.Convert(reward);
            Assert.Equal(100, required.Get(RewardType.coin));
            // A type that the reward never added reads as 0.
            Assert.Equal(0, required.Get(RewardType.gold));
        }
    }
}
