/*
 * Lazily created singleton that turns gameplay events into bonus scores. Kill and slice events
 * build counters that Update closes once 0.2 seconds pass without a new event. Shot and jump
 * counters close when OnShootOver or OnJumpOver is called, and no-collision distance builds up
 * once DistanceReal passes 500. Each bonus goes through AddScore, which picks the points and a
 * label, reports achievements or missions, adds to the game score and shows a HUD popup outside
 * turret and guild modes.
 */
using UnityEngine;

public class ScoreManager
{
	public enum eType
	{
		zombie_kill_combo,
		zombie_shoot_combo,
		zombie_jump_combo,
		zombie_slice_combo,
		no_collision,
		headshot,
		overtime_fuel_pickup,
		lastarmor_armor_pickup,
		score_combo,
		overtime_beast
	}

	public const float DISTANCE_MUL = 10f;

	public const float COMBO_MUL = 200f;

	private static ScoreManager _instance;

	private int zombie_kills;

	private float last_zombie_kill_time;

	private int zombie_slices;

	private float last_zombie_slice_time;

	private int zombie_shot;

	private int zombie_jump;

	private float no_collision_distance;

	public static ScoreManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ScoreManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Counted types multiply their count, so a 6-kill combo gives 6 * 250 = 1500. The other types
	/// pay fixed amounts.
	/// </summary>
	private void AddScore(eType type, int param)
	{
		int num = 0;
		string text = string.Empty;
		switch (type)
		{
		case eType.headshot:
			MissionSystem.OnEvent(Mission.eType.HeadShot);
			num = 500;
			text = Localization.Localize("HUD_extra_score_headshot");
			break;
		case eType.lastarmor_armor_pickup:
			num = 2500;
			text = Localization.Localize("HUD_extra_score_armored");
			break;
		case eType.no_collision:
			num = 1000;
			text = Localization.Localize("HUD_extra_score_safe");
			break;
		case eType.overtime_fuel_pickup:
			GameLogic.Instance.AddAchievementProgress(eAchievement.LuckyRide_Level1, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.LuckyRide_Level2, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.LuckyRide_Level3, 1f);
			num = 2500;
			text = Localization.Localize("HUD_extra_score_lucky");
			break;
		case eType.overtime_beast:
			GameLogic.Instance.AddAchievementProgress(eAchievement.Overburst_Level1, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.Overburst_Level2, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.Overburst_Level3, 1f);
			num = 2500;
			text = Localization.Localize("HUD_extra_score_outbrust");
			break;
		// Tiers are checked from the top down, so the first threshold met wins: a combo of 45
		// gives 10000. Below 10 the result is 0 points and an empty label, though OnComboLost
		// passes only 20 or more.
		case eType.score_combo:
			if (param >= 100)
			{
				num = 100000;
				text = "!!! LEGENDARY !!!";
			}
			else if (param >= 90)
			{
				num = 75000;
				text = "! FANTASTIC !";
			}
			else if (param >= 80)
			{
				num = 50000;
				text = "UNREAL!";
			}
			else if (param >= 70)
			{
				num = 30000;
				text = "IMPRESSIVE!";
			}
			else if (param >= 60)
			{
				num = 20000;
				text = "DOUBLE EPIC COMBO!";
			}
			else if (param >= 50)
			{
				num = 15000;
				text = Localization.Localize("HUD_extra_score_epic_combo");
			}
			else if (param >= 40)
			{
				num = 10000;
				text = Localization.Localize("HUD_extra_score_ultra_combo");
			}
			else if (param >= 30)
			{
				num = 5000;
				text = Localization.Localize("HUD_extra_score_mega_combo");
			}
			else if (param >= 20)
			{
				num = 3000;
				text = Localization.Localize("HUD_extra_score_super_combo");
			}
			else if (param >= 10)
			{
				num = 1000;
				text = Localization.Localize("HUD_extra_score_nice_combo");
			}
			break;
		case eType.zombie_jump_combo:
			GameLogic.Instance.AddAchievementProgress(eAchievement.JumpToZombies_Level1, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.JumpToZombies_Level2, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.JumpToZombies_Level3, 1f);
			num = param * 500;
			text = Localization.Localize("HUD_extra_score_smash");
			break;
		case eType.zombie_kill_combo:
			GameLogic.Instance.AddAchievementProgress(eAchievement.MultiKill_Level1, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.MultiKill_Level2, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.MultiKill_Level3, 1f);
			num = param * 250;
			text = Localization.Localize("HUD_extra_score_multi_kill");
			break;
		case eType.zombie_shoot_combo:
			num = param * 250;
			text = Localization.Localize("HUD_extra_score_shaprshooter");
			break;
		case eType.zombie_slice_combo:
			num = param * 250;
			text = Localization.Localize("HUD_extra_score_slice");
			break;
		}
		// Runs for every type, including a score_combo that matched no tier, which adds 0.
		GameLogic.Instance.AddScore(num);
		// The popup is started as a coroutine on CGame because this plain class is not a
		// MonoBehaviour and cannot start coroutines itself.
		if (GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret && GameLogic.Instance.gameMode.LevelMode != eLevelMode.guild)
		{
			CGame.Instance.StartCoroutine(GameLogic.Instance.hud.ShowExtraScore(text, param, num));
		}
	}

	/// <summary>
	/// Kills made before DistanceReal is positive are ignored and do not refresh the combo timer.
	/// </summary>
	public void OnZombieKilled()
	{
		if (GameLogic.Instance.DistanceReal <= 0f)
		{
			return;
		}
		zombie_kills++;
		last_zombie_kill_time = UnityEngine.Time.time;
	}

	public void OnZombieSliced()
	{
		if (GameLogic.Instance.DistanceReal <= 0f)
		{
			return;
		}
		zombie_slices++;
		last_zombie_slice_time = UnityEngine.Time.time;
	}

	public void Update()
	{
		// A burst ends 0.2 s after its last kill. Only bursts of 5 or more score (5 kills give
		// 1250), but the counter resets either way.
		if (zombie_kills > 0 && UnityEngine.Time.time > last_zombie_kill_time + 0.2f)
		{
			if (zombie_kills >= 5)
			{
				AddScore(eType.zombie_kill_combo, zombie_kills);
			}
			zombie_kills = 0;
		}
		if (zombie_slices > 0 && UnityEngine.Time.time > last_zombie_slice_time + 0.2f)
		{
			// Slice bursts need only 2; 3 slices give 750.
			if (zombie_slices >= 2)
			{
				AddScore(eType.zombie_slice_combo, zombie_slices);
			}
			zombie_slices = 0;
		}
	}

	public void OnZombieShot()
	{
		zombie_shot++;
	}

	public void OnZombieHeadshot()
	{
		AddScore(eType.headshot, 0);
	}

	/// <summary>
	/// Shot combos score at 5 or more hits, and the counter resets whether or not they scored.
	/// </summary>
	public void OnShootOver()
	{
		if (zombie_shot >= 5)
		{
			AddScore(eType.zombie_shoot_combo, zombie_shot);
		}
		zombie_shot = 0;
	}

	public void OnZombieJumped()
	{
		zombie_jump++;
	}

	public void OnJumpOver()
	{
		// Even one jumped zombie scores: 2 zombies give 1000.
		if (zombie_jump >= 1)
		{
			AddScore(eType.zombie_jump_combo, zombie_jump);
		}
		zombie_jump = 0;
	}

	public void OnDistanceTaken(float dist)
	{
		// Distance counts only after 500 of real distance. When the sum passes 1000, the
		// 1000-point bonus is paid and the sum restarts at 0, dropping any overshoot: 990 + 20
		// pays and loses the extra 10.
		if (GameLogic.Instance.DistanceReal > 500f)
		{
			no_collision_distance += dist;
			if (no_collision_distance > 1000f)
			{
				AddScore(eType.no_collision, 0);
				no_collision_distance = 0f;
			}
		}
	}

	/// <summary>
	/// Any collision restarts the safe-driving distance from zero.
	/// </summary>
	public void OnCollided()
	{
		no_collision_distance = 0f;
	}

	public void OnFuelPickupOverTime()
	{
		AddScore(eType.overtime_fuel_pickup, 0);
	}

	public void OnBeastPickupOverTime()
	{
		AddScore(eType.overtime_beast, 0);
	}

	public void OnLastArmorPickup()
	{
		AddScore(eType.lastarmor_armor_pickup, 0);
	}

	/// <summary>
	/// A combo lost below 20 earns nothing; from 20 up, the tier table in AddScore applies.
	/// </summary>
	public void OnComboLost(int combo, int score)
	{
		if (combo >= 20)
		{
			AddScore(eType.score_combo, combo);
		}
	}
}
