/*
 * Keeps the game's tiered achievements in one static table keyed by eAchievement, built once by
 * the static constructor, and tracks their progress, unlocking, reward claims and persistence.
 * Gameplay code feeds progress through IncreaseValue or SetMaxValue, which only move an
 * achievement once its prerequisite tier has been claimed, and mirrors each value to
 * PluginManager.social. ClaimReward marks an entry claimed, saves, and hands its reward to the
 * user's inventory; the static isClaiming flag blocks a second claim until the success or failure
 * callback clears it. Save flattens the table into User.Me.Achievements as hashtables, Load
 * rebuilds it from that list, and the query methods decide which entries the UI can show.
 */
using P31RestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementSystem
{
	/// <summary>
	/// Each category has three entries chained through requiredAchievement: Level1 has none, Level2
	/// needs Level1 and Level3 needs Level2. The indexer lookups used below throw
	/// KeyNotFoundException for any id not added in the static constructor.
	/// </summary>
	private static Dictionary<eAchievement, GameAchievement> achievements;

	/// <summary>
	/// True from the start of a claim until OnAddRewardSuccess or OnAddRewardFailed runs; while it
	/// is set, ClaimReward returns at once.
	/// </summary>
	public static bool isClaiming;

	private static ResponseMsg.dOnSuccess onRewardSuccessCallback;

	private static Action<string> onRewardFailedCallback;

	/// <summary>
	/// Counts every entry, claimed or not; with the 72 entries added in the static constructor this
	/// returns 72.
	/// </summary>
	public static int GetMaxAchievements()
	{
		return achievements.Values.Count;
	}

	/// <summary>
	/// Counts entries whose IsCompleted is true; with onlyNotClaimed set, already claimed entries
	/// are skipped, giving the number of rewards still waiting to be collected.
	/// </summary>
	public static int GetCompletedAchievements(bool onlyNotClaimed = false)
	{
		int num = 0;
		foreach (GameAchievement value in achievements.Values)
		{
			if (value.IsCompleted && (!onlyNotClaimed || !value.isRewardClaimed))
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Collects the entries IsAvailableAchievement accepts, in the dictionary's enumeration order.
	/// </summary>
	public static List<GameAchievement> GetAvailableAchievements()
	{
		List<GameAchievement> list = new List<GameAchievement>();
		foreach (GameAchievement value in achievements.Values)
		{
			if (IsAvailableAchievement(value))
			{
				list.Add(value);
			}
		}
		return list;
	}

	/// <summary>
	/// An id missing from the table gives false instead of throwing.
	/// </summary>
	public static bool IsAvailableAchievement(eAchievement achID)
	{
		if (achievements.ContainsKey(achID))
		{
			return IsAvailableAchievement(achievements[achID]);
		}
		return false;
	}

	/// <summary>
	/// An entry is shown when it is not both claimed and a prerequisite of another entry, and its
	/// own prerequisite, if any, is claimed. For example, once Kill_Zombie_Level1 is claimed it
	/// drops out because Kill_Zombie_Level2 requires it, and Level2 appears; a claimed Level3 stays
	/// visible because nothing requires it.
	/// </summary>
	public static bool IsAvailableAchievement(GameAchievement ach)
	{
		return (!ach.isRewardClaimed || !IsAchievementIsARequirement(ach)) && (ach.requiredAchievement == eAchievement.None || achievements[ach.requiredAchievement].isRewardClaimed);
	}

	/// <summary>
	/// Scans every entry for one that names ach as its requiredAchievement and stops at the first
	/// match, so each call costs a pass over the table.
	/// </summary>
	private static bool IsAchievementIsARequirement(GameAchievement ach)
	{
		bool result = false;
		foreach (GameAchievement value in achievements.Values)
		{
			if (value.requiredAchievement == ach.type)
			{
				result = true;
				break;
			}
		}
		return result;
	}
    

	/// <summary>
	/// Runs once, before the class is first used. Each entry gets two ints that are 0, 1 and 2 for
	/// the three tiers, title and description keys shared across a chain, a float that rises with
	/// tier (350, 3000 and 15000 for the carnage chain), and the previous tier as prerequisite.
	/// </summary>
	static AchievementSystem()
	{
		// The dictionary uses eAchievementComparer for key equality and hashing; Add throws on a
		// duplicate key, so each id can appear only once.
		Dictionary<eAchievement, GameAchievement> dictionary = new Dictionary<eAchievement, GameAchievement>(new eAchievementComparer());
		dictionary.Add(eAchievement.Kill_Zombie_Level1, new GameAchievement(0, eAchievement.Kill_Zombie_Level1, "ACHI_carnage_title", "ACHI_carnage_desc", 350f, 0, eAchievement.None));
		dictionary.Add(eAchievement.Kill_Zombie_Level2, new GameAchievement(1, eAchievement.Kill_Zombie_Level2, "ACHI_carnage_title", "ACHI_carnage_desc", 3000f, 1, eAchievement.Kill_Zombie_Level1));
		dictionary.Add(eAchievement.Kill_Zombie_Level3, new GameAchievement(2, eAchievement.Kill_Zombie_Level3, "ACHI_carnage_title", "ACHI_carnage_desc", 15000f, 2, eAchievement.Kill_Zombie_Level2));
		dictionary.Add(eAchievement.Shoot_Zombie_Level1, new GameAchievement(0, eAchievement.Shoot_Zombie_Level1, "ACHI_sharpshooter_title", "ACHI_sharpshooter_desc", 200f, 0, eAchievement.None));
		dictionary.Add(eAchievement.Shoot_Zombie_Level2, new GameAchievement(1, eAchievement.Shoot_Zombie_Level2, "ACHI_sharpshooter_title", "ACHI_sharpshooter_desc", 700f, 1, eAchievement.Shoot_Zombie_Level1));
		dictionary.Add(eAchievement.Shoot_Zombie_Level3, new GameAchievement(2, eAchievement.Shoot_Zombie_Level3, "ACHI_sharpshooter_title", "ACHI_sharpshooter_desc", 4000f, 2, eAchievement.Shoot_Zombie_Level2));
		dictionary.Add(eAchievement.UseTimerCards_Level1, new GameAchievement(0, eAchievement.UseTimerCards_Level1, "ACHI_instancy_title", "ACHI_instancy_desc", 10f, 0, eAchievement.None));
		dictionary.Add(eAchievement.UseTimerCards_Level2, new GameAchievement(1, eAchievement.UseTimerCards_Level2, "ACHI_instancy_title", "ACHI_instancy_desc", 50f, 1, eAchievement.UseTimerCards_Level1));
		dictionary.Add(eAchievement.UseTimerCards_Level3, new GameAchievement(2, eAchievement.UseTimerCards_Level3, "ACHI_instancy_title", "ACHI_instancy_desc", 300f, 2, eAchievement.UseTimerCards_Level2));
		dictionary.Add(eAchievement.Reach_Combo_Level1, new GameAchievement(0, eAchievement.Reach_Combo_Level1, "ACHI_serialkiller_title", "ACHI_serialkiller_desc", 30f, 0, eAchievement.None));
		dictionary.Add(eAchievement.Reach_Combo_Level2, new GameAchievement(1, eAchievement.Reach_Combo_Level2, "ACHI_serialkiller_title", "ACHI_serialkiller_desc", 50f, 1, eAchievement.Reach_Combo_Level1));
		dictionary.Add(eAchievement.Reach_Combo_Level3, new GameAchievement(2, eAchievement.Reach_Combo_Level3, "ACHI_serialkiller_title", "ACHI_serialkiller_desc", 100f, 2, eAchievement.Reach_Combo_Level2));
		dictionary.Add(eAchievement.Revive_Level1, new GameAchievement(0, eAchievement.Revive_Level1, "ACHI_immortal_title", "ACHI_immortal_desc", 15f, 0, eAchievement.None));
		dictionary.Add(eAchievement.Revive_Level2, new GameAchievement(1, eAchievement.Revive_Level2, "ACHI_immortal_title", "ACHI_immortal_desc", 50f, 1, eAchievement.Revive_Level1));
		dictionary.Add(eAchievement.Revive_Level3, new GameAchievement(2, eAchievement.Revive_Level3, "ACHI_immortal_title", "ACHI_immortal_desc", 300f, 2, eAchievement.Revive_Level2));
		dictionary.Add(eAchievement.ScrapeOffGrabber_Level1, new GameAchievement(0, eAchievement.ScrapeOffGrabber_Level1, "ACHI_shake_title", "ACHI_shake_desc", 30f, 0, eAchievement.None));
		dictionary.Add(eAchievement.ScrapeOffGrabber_Level2, new GameAchievement(1, eAchievement.ScrapeOffGrabber_Level2, "ACHI_shake_title", "ACHI_shake_desc", 200f, 1, eAchievement.ScrapeOffGrabber_Level1));
		dictionary.Add(eAchievement.ScrapeOffGrabber_Level3, new GameAchievement(2, eAchievement.ScrapeOffGrabber_Level3, "ACHI_shake_title", "ACHI_shake_desc", 500f, 2, eAchievement.ScrapeOffGrabber_Level2));
		dictionary.Add(eAchievement.Saw_Zombie_Level1, new GameAchievement(0, eAchievement.Saw_Zombie_Level1, "ACHI_slaughterer_title", "ACHI_slaughterer_desc", 100f, 0, eAchievement.None));
		dictionary.Add(eAchievement.Saw_Zombie_Level2, new GameAchievement(1, eAchievement.Saw_Zombie_Level2, "ACHI_slaughterer_title", "ACHI_slaughterer_desc", 400f, 1, eAchievement.Saw_Zombie_Level1));
		dictionary.Add(eAchievement.Saw_Zombie_Level3, new GameAchievement(2, eAchievement.Saw_Zombie_Level3, "ACHI_slaughterer_title", "ACHI_slaughterer_desc", 2000f, 2, eAchievement.Saw_Zombie_Level2));
		dictionary.Add(eAchievement.Jump_Level1, new GameAchievement(0, eAchievement.Jump_Level1, "ACHI_boost_title", "ACHI_boost_desc", 50f, 0, eAchievement.None));
		dictionary.Add(eAchievement.Jump_Level2, new GameAchievement(1, eAchievement.Jump_Level2, "ACHI_boost_title", "ACHI_boost_desc", 300f, 1, eAchievement.Jump_Level1));
		dictionary.Add(eAchievement.Jump_Level3, new GameAchievement(2, eAchievement.Jump_Level3, "ACHI_boost_title", "ACHI_boost_desc", 700f, 2, eAchievement.Jump_Level2));
		dictionary.Add(eAchievement.Overburst_Level1, new GameAchievement(0, eAchievement.Overburst_Level1, "ACHI_overbust_title", "ACHI_overbust_desc", 5f, 0, eAchievement.None));
		dictionary.Add(eAchievement.Overburst_Level2, new GameAchievement(1, eAchievement.Overburst_Level2, "ACHI_overbust_title", "ACHI_overbust_desc", 30f, 1, eAchievement.Overburst_Level1));
		dictionary.Add(eAchievement.Overburst_Level3, new GameAchievement(2, eAchievement.Overburst_Level3, "ACHI_overbust_title", "ACHI_overbust_desc", 100f, 2, eAchievement.Overburst_Level2));
		dictionary.Add(eAchievement.ShootBarrels_Level1, new GameAchievement(0, eAchievement.ShootBarrels_Level1, "ACHI_demolition_title", "ACHI_demolition_desc", 50f, 0, eAchievement.None));
		dictionary.Add(eAchievement.ShootBarrels_Level2, new GameAchievement(1, eAchievement.ShootBarrels_Level2, "ACHI_demolition_title", "ACHI_demolition_desc", 200f, 1, eAchievement.ShootBarrels_Level1));
		dictionary.Add(eAchievement.ShootBarrels_Level3, new GameAchievement(2, eAchievement.ShootBarrels_Level3, "ACHI_demolition_title", "ACHI_demolition_desc", 500f, 2, eAchievement.ShootBarrels_Level2));
		dictionary.Add(eAchievement.KillCrusher_Level1, new GameAchievement(0, eAchievement.KillCrusher_Level1, "ACHI_goliath_title", "ACHI_goliath_desc", 50f, 0, eAchievement.None));
		dictionary.Add(eAchievement.KillCrusher_Level2, new GameAchievement(1, eAchievement.KillCrusher_Level2, "ACHI_goliath_title", "ACHI_goliath_desc", 300f, 1, eAchievement.KillCrusher_Level1));
		dictionary.Add(eAchievement.KillCrusher_Level3, new GameAchievement(2, eAchievement.KillCrusher_Level3, "ACHI_goliath_title", "ACHI_goliath_desc", 600f, 2, eAchievement.KillCrusher_Level2));
		dictionary.Add(eAchievement.KillStriker_Level1, new GameAchievement(0, eAchievement.KillStriker_Level1, "ACHI_explosion_title", "ACHI_explosion_desc", 50f, 0, eAchievement.None));
		dictionary.Add(eAchievement.KillStriker_Level2, new GameAchievement(1, eAchievement.KillStriker_Level2, "ACHI_explosion_title", "ACHI_explosion_desc", 300f, 1, eAchievement.KillStriker_Level1));
		dictionary.Add(eAchievement.KillStriker_Level3, new GameAchievement(2, eAchievement.KillStriker_Level3, "ACHI_explosion_title", "ACHI_explosion_desc", 600f, 2, eAchievement.KillStriker_Level2));
		dictionary.Add(eAchievement.KillZombiesAfterDeath_Level1, new GameAchievement(0, eAchievement.KillZombiesAfterDeath_Level1, "ACHI_finalblow_title", "ACHI_finalblow_desc", 80f, 0, eAchievement.None));
		dictionary.Add(eAchievement.KillZombiesAfterDeath_Level2, new GameAchievement(1, eAchievement.KillZombiesAfterDeath_Level2, "ACHI_finalblow_title", "ACHI_finalblow_desc", 300f, 1, eAchievement.KillZombiesAfterDeath_Level1));
		dictionary.Add(eAchievement.KillZombiesAfterDeath_Level3, new GameAchievement(2, eAchievement.KillZombiesAfterDeath_Level3, "ACHI_finalblow_title", "ACHI_finalblow_desc", 700f, 2, eAchievement.KillZombiesAfterDeath_Level2));
		dictionary.Add(eAchievement.BeastMode_Level1, new GameAchievement(0, eAchievement.BeastMode_Level1, "ACHI_madness_title", "ACHI_madness_desc", 50f, 0, eAchievement.None));
		dictionary.Add(eAchievement.BeastMode_Level2, new GameAchievement(1, eAchievement.BeastMode_Level2, "ACHI_madness_title", "ACHI_madness_desc", 150f, 1, eAchievement.BeastMode_Level1));
		dictionary.Add(eAchievement.BeastMode_Level3, new GameAchievement(2, eAchievement.BeastMode_Level3, "ACHI_madness_title", "ACHI_madness_desc", 500f, 2, eAchievement.BeastMode_Level2));
		dictionary.Add(eAchievement.JumpToZombies_Level1, new GameAchievement(0, eAchievement.JumpToZombies_Level1, "ACHI_smasher_title", "ACHI_smasher_desc", 30f, 0, eAchievement.None));
		dictionary.Add(eAchievement.JumpToZombies_Level2, new GameAchievement(1, eAchievement.JumpToZombies_Level2, "ACHI_smasher_title", "ACHI_smasher_desc", 100f, 1, eAchievement.JumpToZombies_Level1));
		dictionary.Add(eAchievement.JumpToZombies_Level3, new GameAchievement(2, eAchievement.JumpToZombies_Level3, "ACHI_smasher_title", "ACHI_smasher_desc", 500f, 2, eAchievement.JumpToZombies_Level2));
		dictionary.Add(eAchievement.Challenge_Level1, new GameAchievement(0, eAchievement.Challenge_Level1, "ACHI_daredevil_title", "ACHI_daredevil_desc", 5f, 0, eAchievement.None));
		dictionary.Add(eAchievement.Challenge_Level2, new GameAchievement(1, eAchievement.Challenge_Level2, "ACHI_daredevil_title", "ACHI_daredevil_desc", 30f, 1, eAchievement.Challenge_Level1));
		dictionary.Add(eAchievement.Challenge_Level3, new GameAchievement(2, eAchievement.Challenge_Level3, "ACHI_daredevil_title", "ACHI_daredevil_desc", 80f, 2, eAchievement.Challenge_Level2));
		dictionary.Add(eAchievement.Endurance_Level1, new GameAchievement(0, eAchievement.Endurance_Level1, "ACHI_breakahead_title", "ACHI_breakahead_desc", 5f, 0, eAchievement.None));
		dictionary.Add(eAchievement.Endurance_Level2, new GameAchievement(1, eAchievement.Endurance_Level2, "ACHI_breakahead_title", "ACHI_breakahead_desc", 30f, 1, eAchievement.Endurance_Level1));
		dictionary.Add(eAchievement.Endurance_Level3, new GameAchievement(2, eAchievement.Endurance_Level3, "ACHI_breakahead_title", "ACHI_breakahead_desc", 80f, 2, eAchievement.Endurance_Level2));
		dictionary.Add(eAchievement.MultiKill_Level1, new GameAchievement(0, eAchievement.MultiKill_Level1, "ACHI_multikill_title", "ACHI_multikill_desc", 5f, 0, eAchievement.None));
		dictionary.Add(eAchievement.MultiKill_Level2, new GameAchievement(1, eAchievement.MultiKill_Level2, "ACHI_multikill_title", "ACHI_multikill_desc", 30f, 1, eAchievement.MultiKill_Level1));
		dictionary.Add(eAchievement.MultiKill_Level3, new GameAchievement(2, eAchievement.MultiKill_Level3, "ACHI_multikill_title", "ACHI_multikill_desc", 100f, 2, eAchievement.MultiKill_Level2));
		dictionary.Add(eAchievement.LuckyRide_Level1, new GameAchievement(0, eAchievement.LuckyRide_Level1, "ACHI_luckyride_title", "ACHI_luckyride_desc", 5f, 0, eAchievement.None));
		dictionary.Add(eAchievement.LuckyRide_Level2, new GameAchievement(1, eAchievement.LuckyRide_Level2, "ACHI_luckyride_title", "ACHI_luckyride_desc", 30f, 1, eAchievement.LuckyRide_Level1));
		dictionary.Add(eAchievement.LuckyRide_Level3, new GameAchievement(2, eAchievement.LuckyRide_Level3, "ACHI_luckyride_title", "ACHI_luckyride_desc", 100f, 2, eAchievement.LuckyRide_Level2));
		dictionary.Add(eAchievement.DestroyBarriers_Level1, new GameAchievement(0, eAchievement.DestroyBarriers_Level1, "ACHI_unstoppable_title", "ACHI_unstoppable_desc", 50f, 0, eAchievement.None));
		dictionary.Add(eAchievement.DestroyBarriers_Level2, new GameAchievement(1, eAchievement.DestroyBarriers_Level2, "ACHI_unstoppable_title", "ACHI_unstoppable_desc", 300f, 1, eAchievement.DestroyBarriers_Level1));
		dictionary.Add(eAchievement.DestroyBarriers_Level3, new GameAchievement(2, eAchievement.DestroyBarriers_Level3, "ACHI_unstoppable_title", "ACHI_unstoppable_desc", 1000f, 2, eAchievement.DestroyBarriers_Level2));
		dictionary.Add(eAchievement.DestroyBuses_Level1, new GameAchievement(0, eAchievement.DestroyBuses_Level1, "ACHI_cannonball_title", "ACHI_cannonball_desc", 20f, 0, eAchievement.None));
		dictionary.Add(eAchievement.DestroyBuses_Level2, new GameAchievement(1, eAchievement.DestroyBuses_Level2, "ACHI_cannonball_title", "ACHI_cannonball_desc", 100f, 1, eAchievement.DestroyBuses_Level1));
		dictionary.Add(eAchievement.DestroyBuses_Level3, new GameAchievement(2, eAchievement.DestroyBuses_Level3, "ACHI_cannonball_title", "ACHI_cannonball_desc", 300f, 2, eAchievement.DestroyBuses_Level2));
		dictionary.Add(eAchievement.BuyCustomParts_Level1, new GameAchievement(0, eAchievement.BuyCustomParts_Level1, "ACHI_customer_title", "ACHI_customer_desc", 7f, 0, eAchievement.None));
		dictionary.Add(eAchievement.BuyCustomParts_Level2, new GameAchievement(1, eAchievement.BuyCustomParts_Level2, "ACHI_customer_title", "ACHI_customer_desc", 30f, 1, eAchievement.BuyCustomParts_Level1));
		dictionary.Add(eAchievement.BuyCustomParts_Level3, new GameAchievement(2, eAchievement.BuyCustomParts_Level3, "ACHI_customer_title", "ACHI_customer_desc", 100f, 2, eAchievement.BuyCustomParts_Level2));
		dictionary.Add(eAchievement.BuyAmmo_Level1, new GameAchievement(0, eAchievement.BuyAmmo_Level1, "ACHI_armory_title", "ACHI_armory_desc", 20f, 0, eAchievement.None));
		dictionary.Add(eAchievement.BuyAmmo_Level2, new GameAchievement(1, eAchievement.BuyAmmo_Level2, "ACHI_armory_title", "ACHI_armory_desc", 150f, 1, eAchievement.BuyAmmo_Level1));
		dictionary.Add(eAchievement.BuyAmmo_Level3, new GameAchievement(2, eAchievement.BuyAmmo_Level3, "ACHI_armory_title", "ACHI_armory_desc", 500f, 2, eAchievement.BuyAmmo_Level2));
		dictionary.Add(eAchievement.Explorer_Level1, new GameAchievement(0, eAchievement.Explorer_Level1, "ACHI_explorer_title", "ACHI_explorer_desc", 3f, 0, eAchievement.None));
		dictionary.Add(eAchievement.Explorer_Level2, new GameAchievement(1, eAchievement.Explorer_Level2, "ACHI_explorer_title", "ACHI_explorer_desc", 20f, 1, eAchievement.Explorer_Level1));
		dictionary.Add(eAchievement.Explorer_Level3, new GameAchievement(2, eAchievement.Explorer_Level3, "ACHI_explorer_title", "ACHI_explorer_desc", 50f, 2, eAchievement.Explorer_Level2));
		// The static field is assigned only after every entry has been added.
		achievements = dictionary;
		isClaiming = false;
	}

	/// <summary>
	/// This is an iterator, so none of its body runs until a caller iterates it, for example by
	/// passing it to StartCoroutine.
	/// </summary>
	public static IEnumerator ClaimReward(eAchievement ach)
	{
		if (isClaiming)
		{
			yield break;
		}

		// For ids whose name lacks "Level3", the enum value one above ach is revealed on the
		// social plugin, which relies on the next tier being declared right after it. This happens
		// before the table check, so it also runs for ids that are not in the table.
		if (!ach.ToString().Contains("Level3"))
		{
			PluginManager.social.RevealAchievement(ach + 1);
		}
		if (achievements.ContainsKey(ach))
		{
			// The flag is raised before the reward is requested, so another claim started in the
			// meantime stops at the guard above.
			isClaiming = true;

            achievements[ach].isRewardClaimed = true;

            UserInfo.hasAchievementsChange = true;

            // Save runs after the claimed flag is set, so the stored list carries the claim, and
            // the next tier, whose prerequisite is now met, becomes eligible to be written.
            Save();

			CGame.needToSaveUserData = true;
			DReward reward = achievements[ach].GetReward();
			if (reward != null)
			{
				// OnAddRewardSuccess and OnAddRewardFailed are the continuations; one of them must
				// run for isClaiming to be cleared.
				User.Me.Inventory.AddReward(reward, 0, 0, OnAddRewardSuccess, OnAddRewardFailed, eRewardType.AchievementClaimReward, reward);
			}
		}
	}

	/// <summary>
	/// Waits for the inventory's own success handling to finish before refreshing the profile
	/// screen and releasing the claim lock.
	/// </summary>
	private static IEnumerator OnAddRewardSuccess(params object[] p)
	{
		DReward reward = (DReward)p[0];
		yield return User.Me.Inventory.OnAddRewardSuccess(p);
		// Refresh is called only when Get returns a profile screen.
		if (GUI_2D.Instance.Get<GUI_MyProfile>() != null)
		{
			GUI_2D.Instance.Get<GUI_MyProfile>().Refresh();
		}

		isClaiming = false;
	}

	/// <summary>
	/// Passes the error to the inventory, then clears isClaiming so the player can try the claim
	/// again.
	/// </summary>
	private static void OnAddRewardFailed(string error)
	{
		User.Me.Inventory.OnAddRewardFailed(error);
		isClaiming = false;
	}

	/// <summary>
	/// Adds value to the progress of an unlocked tier and reports the new total together with
	/// maxValue. A tier whose prerequisite is not yet claimed gains nothing, so progress made
	/// before unlocking is lost. For example, kills recorded while Kill_Zombie_Level1 is unclaimed
	/// do not count toward Level2.
	/// </summary>
	public static void IncreaseValue(eAchievement ach, float value)
	{
		if (achievements[ach].requiredAchievement == eAchievement.None || achievements[achievements[ach].requiredAchievement].isRewardClaimed)
		{
			// The added value is not clamped, so currentValue can go past the point where progess
			// reaches 1.
			if (achievements[ach].progess < 1f)
			{
				achievements[ach].currentValue += value;
				PluginManager.social.ReportAchievement(ach, achievements[ach].currentValue, achievements[ach].maxValue);
			}
			else if (achievements[ach].progess >= 1f && PluginManager.social.GetAchievementProgress(ach) < 100f)
			{
				// The entry is already complete locally, but the platform reports under 100
				// percent, so the same values are sent again to bring the platform up to date.
				PluginManager.social.ReportAchievement(ach, achievements[ach].currentValue, achievements[ach].maxValue);
			}
		}
		else if (achievements[ach].progess >= 1f && PluginManager.social.GetAchievementProgress(ach) < 100f)
		{
			// A locked tier is only re-reported, and only when it is already complete locally.
			PluginManager.social.ReportAchievement(ach, achievements[ach].currentValue, achievements[ach].maxValue);
		}
		// The change flag is set on every call, even when no value moved.
		UserInfo.hasAchievementsChange = true;
	}

	/// <summary>
	/// Keeps the highest value seen, for counters that track a best rather than a total. It changes
	/// nothing unless the tier is unlocked, progess is under 1 and value exceeds the current value.
	/// For example, with current 20, a value of 35 stores and reports 35, and a value of 10 does
	/// nothing.
	/// </summary>
	public static void SetMaxValue(eAchievement ach, float value)
	{
		if ((achievements[ach].requiredAchievement == eAchievement.None || achievements[achievements[ach].requiredAchievement].isRewardClaimed) && achievements[ach].progess < 1f && value > achievements[ach].currentValue)
		{
			achievements[ach].currentValue = Mathf.Max(value, achievements[ach].currentValue);
			PluginManager.social.ReportAchievement(ach, achievements[ach].currentValue, achievements[ach].maxValue);
		}
	}

	/// <summary>
	/// Rebuilds User.Me.Achievements from scratch on each call, then calls AddAchievementsToBulk on
	/// the user.
	/// </summary>
	public static void Save()
	{
		ArrayList arrayList = new ArrayList();
		foreach (GameAchievement value in achievements.Values)
		{
			// Entries with no progress, or whose prerequisite is not yet claimed, are left out;
			// Load resets them to their defaults, so nothing is lost for entries that have no
			// progress.
			if (value.currentValue > 0f && (value.requiredAchievement == eAchievement.None || achievements[value.requiredAchievement].isRewardClaimed))
			{
				Hashtable hashtable = new Hashtable();
				// The type is stored as the enum's integer value in text form, and Load parses it
				// back with int.Parse.
				hashtable.Add("type", ((int)value.type).ToString());
				hashtable.Add("current", value.currentValue.ToString());
				if (value.isRewardClaimed)
				{
					// The key is written only when the reward is claimed, because Load checks
					// whether the key is present and ignores its value.
					hashtable.Add("claimed", value.isRewardClaimed.ToString());
				}
				arrayList.Add(hashtable);
			}
		}
		User.Me.Achievements = arrayList;
		// The list is replaced before AddAchievementsToBulk is called, so that call sees the new
		// data.
		User.Me.AddAchievementsToBulk();
	}

	/// <summary>
	/// Restores progress and claim flags from the list that Save writes. Entries missing from the
	/// list keep the values that Reset gives them.
	/// </summary>
	public static void Load()
	{
		// With no saved list, the current in-memory state is kept and is not reset.
		if (User.Me.Achievements == null)
		{
			return;
		}
		foreach (GameAchievement value in achievements.Values)
		{
			// Every entry is reset first, so entries absent from the saved list do not keep values
			// from an earlier session.
			value.Reset();
		}
		foreach (object achievement in User.Me.Achievements)
		{
			Hashtable hashtable = (Hashtable)achievement;
			eAchievement eAchievement = (eAchievement)int.Parse(hashtable["type"].ToString());
            // HeadShot tiers are not among the entries the static constructor adds, and stored
            // records for them are skipped.
            if(eAchievement == eAchievement.HeadShot_Level1 || eAchievement == eAchievement.HeadShot_Level2 || eAchievement == eAchievement.HeadShot_Level3)
            {
                continue;
            }
			// Ids that are not in the table are ignored instead of throwing.
			if (achievements.ContainsKey(eAchievement))
			{
				float currentValue = float.Parse(hashtable["current"].ToString());
				// Hashtable returns null for a missing key, so claimed is true exactly when the
				// "claimed" key was saved. For example, a record with "current" set to "120" and
				// no "claimed" key gives currentValue 120 and isRewardClaimed false.
				bool isRewardClaimed = ((hashtable["claimed"] != null) ? true : false);
				achievements[eAchievement].currentValue = currentValue;
				achievements[eAchievement].isRewardClaimed = isRewardClaimed;
			}
		}
	}
}
