/*
 * An explore game mode for a timed expedition with a duration, a success chance and a mystery box
 * that supplies its reward. The chance and time shown are shifted by the player's VIP bonuses, the
 * diary is rebuilt from saved timer data, and a reward is drawn from the box when asked.
 */
using UnityEngine;
using DradeLio.Living;

using Brirario.Tracking.Enums;
using DradeLio.PropertyStorage;

public class GMExplore : GameMode 
{
	public int RewardMysteryID;

	public float ExploreTime; // seconds
	public float Chance; // percent
	public Vector2 TextureOffset;

	/// <summary>
	/// Passes zeros, nulls and false to the base constructor and sets the explore values itself,
	/// including the tier and level needed to unlock it.
	/// </summary>
	public GMExplore(eTier tier, int levelId, eTier requiredTier, int requiredLevel, string name, string description, 
		int rewardMysteryID, float exploreTime, float chance, Vector2 textureOffset) 
		: base(tier, levelId, 0, 0, null, null, null, null, null, false)
	{
		RequiredTier = requiredTier;
		RequiredLevel = requiredLevel;
		this.name = name;
		RewardMysteryID = rewardMysteryID;
		ExploreTime = exploreTime;
		Chance = chance;
		TextureOffset = textureOffset;

		LevelMode = eLevelMode.explore;
	}

	public int GetChance()
	{
		// A VIP multiplier above 1 becomes whole percentage points. Chance 40 with
		// ExplorerSuccessChance 1.15 gives 40 + 15 = 55, which is rounded and then clamped to
		// 0–100.
		return Mathf.Clamp(Mathf.RoundToInt(this.Chance + ((VIPSystem.Instance.ExplorerSuccessChance - 1f) * 100f)), 0, 100);
	}

	public int GetBaseChance()
	{
		return Mathf.RoundToInt(this.Chance);
	}

	public int GetVIPChance()
	{
		return Mathf.RoundToInt((VIPSystem.Instance.ExplorerSuccessChance - 1f) * 100f);
	}

	public float GetExploreTime()
	{
		// The bonus shortens the time: ExplorerMissionTimeBonus 1.2 gives a factor of 0.8, so 600
		// s becomes 480 s. A bonus of 1 leaves the time unchanged.
		return this.ExploreTime * (2f - VIPSystem.Instance.ExplorerMissionTimeBonus);
	}

	/// <summary>
	/// The expedition diary so far as one text, an entry a line in time order.
	/// </summary>
	public static string GetDiary(TimerSaveData timerSaveData, int levelID)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		var entries = ScavengeDatas.GetDiary(timerSaveData, levelID);
		if (entries != null)
		{
			// Entries are keyed by time, so sorting the keys gives chronological order.
			var times = new System.Collections.Generic.List<int>(entries.Keys);
			times.Sort();
			foreach (int time in times)
			{
				foreach (var text in entries[time].Texts)
				{
					if (sb.Length > 0) sb.Append('\n');
					sb.Append(text.GetText());
				}
			}
		}
		return sb.ToString();
	}

	public override DReward GetReward()
	{
		// Gives null when no mystery box has this ID.
		DMysteryBox mysteryBox = MysteryBoxDatas.GetMysteryBoxData(RewardMysteryID);
		if (mysteryBox != null)
			return mysteryBox.GetRandomReward(true);

		return null;
	}
}
