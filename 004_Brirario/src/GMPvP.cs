/*
 * A PvP tournament game mode. SetPattern builds a fixed road sequence, and OnStart resets the
 * mission and timeline. OnDistanceTaken ends the race past a set distance and samples mission
 * progress into the timeline at intervals. OnEndGame compares the player's result against the
 * chosen opponent, grants skulls, adjusts the save's winning helper, and sends a scattered
 * tournament score together with the timeline as JSON. It then clears the timeline for the next
 * run.
 */
using UnityEngine;
using System.Collections.Generic;
using DradeLio.Living;
using DradeLio.PropertyStorage;
using Brirario.Tracking.Enums;
using System.Linq;
using DradeLio.Diagnostics;

public class GMPvP : GameMode 
{
	public Mission_PVP mission;
	public PVPTournamentData tournamentData;
	public eTier PatternTier;
	public int PatternLevelID;
	public float startPoint;

	// timeline
	private PVPTimeline timeline;
	/// <summary>
	/// Seconds since the last timeline sample. It is seeded with the interval, so a sample is taken
	/// on the first tick.
	/// </summary>
	private float timer;
	/// <summary>
	/// Time.time at the previous tick, or -1 when no tick has been measured since the last reset.
	/// </summary>
	private float lastTime;


	public GMPvP(PVPTournamentData tournamentData, eTier tier, int levelID, Mission_PVP m, List<eTier> availableCarTier, int energy, List<Road.eID> fixRoadList = null, MissionVehicle vehicle = null, List<MissionRequirement> requirements = null, bool IsNight = false)
		: base(tier, levelID, 0, 0, null, null, fixRoadList, vehicle, requirements, IsNight)
	{
		LevelMode = eLevelMode.pvp;
		Energy = energy;
		mission = m;
		FuelEnabled = true;
		this.tournamentData = tournamentData;
		AvailableCarTier = availableCarTier;

		timeline = new PVPTimeline();
	}

	public override bool IsAvailable()
	{
		return true;
	}

	public override float GetCashMultiplier()
	{
		return 0.2f;
	}

	public void SetMission(Mission_PVP m)
	{
		mission = m;
	}

	/// <summary>
	/// Picks one of three road patterns uniformly, since integer Random.Range excludes 3. Pattern 0
	/// repeats level index 1's road list ten times, so MissionLevels needs at least two entries.
	/// Patterns 1 and 2 repeat fixed desert-urban-tunnel or forest-tunnel loops five times. Each
	/// begins with a tunnel transition piece.
	/// </summary>
	public void SetPattern(eTier tier, int levelID)
	{
		Debug.Log("SetPattern");
		PatternTier = tier;
		PatternLevelID = levelID;

		List<GameMode> modes = MissionSystem.MissionLevels;
		FixRoadList = new List<Road.eID>();
		switch (Random.Range(0, 3))
		{
			case 0:
				FixRoadList.Add(Road.eID.tunnelToDesert);
				for (int i = 0; i < 10; i++)
				{
					FixRoadList.AddRange(modes[1].FixRoadList);
				}

				break;
			case 1:
				FixRoadList.Add(Road.eID.tunnelToDesert);
				for (int i = 0; i < 5; i++)
				{
					FixRoadList.AddRange(new List<Road.eID>()
					{
						Road.eID.desert1,Road.eID.desertToUrban,
						Road.eID.urban1,Road.eID.urban2,Road.eID.urban2,Road.eID.urban3,Road.eID.urban1,Road.eID.urban4,Road.eID.urban4,Road.eID.urban3,Road.eID.urban3,Road.eID.urban2,Road.eID.urban4,Road.eID.urban1,Road.eID.urban3,Road.eID.urban2,Road.eID.urban4,Road.eID.urban1,Road.eID.urban3,Road.eID.urban2,Road.eID.urban4,
						Road.eID.urbanToTunnel,
						Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,
						Road.eID.tunnelToDesert
					});
				}
				break;
			case 2:
				FixRoadList.Add(Road.eID.tunnelToForest);
				for (int i = 0; i < 5; i++)
				{
					FixRoadList.AddRange(new List<Road.eID>()
					{
						Road.eID.forest1,Road.eID.forest1,Road.eID.forest2,Road.eID.forest3,Road.eID.forest2,
						Road.eID.forestToTunnel,
						Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,
						Road.eID.tunnelToForest,
						Road.eID.forest3,
						Road.eID.forestToTunnel,
						Road.eID.tunnel1,Road.eID.tunnel1,Road.eID.tunnel1,
						Road.eID.tunnelToForest
					});
				}
				break;
		}
	}

	/// <summary>
	/// Despite its name, sameMission holds tournament missions of a different type. One of them is
	/// picked at random, or the current type is kept when there are none. A new Mission_PVP is
	/// always built, so progress starts over.
	/// </summary>
	public void SetRandomMission()
	{
		Mission_PVP.eType newType = mission.type;
		List<Mission_PVP> sameMission = tournamentData.Missions.FindAll((t) => t.type != newType);
		if (sameMission != null && sameMission.Count > 0)
			newType = sameMission[Random.Range(0, sameMission.Count)].type;

		mission = new Mission_PVP(newType);
	}

	public override void OnStart()
	{
		base.OnStart();

		mission.current = 0;

		// Copies the saved score and the current position into the tournament's last-score and
		// last-position values before the run.
		PVPSaveData save = User.Me.GetPVPSaveData(tournamentData.ID);
		tournamentData.LastScore = save.Score;
		tournamentData.LastPosition = tournamentData.UserCurrentPosition;

		timeline.timeline = new List<string>();
		timeline.playTime = 0;
		// Timer starts at the interval and lastTime at -1, so the first OnDistanceTaken measures
		// zero elapsed time but still records a sample, which drops timer back to 0.
		timer = timeline.interval;
		lastTime = -1;
	}

	public override void OnEvent(Mission.eType eventType, float param, bool isAddition)
	{
	}

	public override void OnDistanceTaken(float distance)
	{
		base.OnDistanceTaken(distance);

		// Reaching z 300000 switches the game to the pvpended state; sampling below still runs for
		// this tick.
		if (GameLogic.Instance.vehicle.transform.position.z >= 300000)
		{
			GameLogic.Instance.ChangeState(GameLogic.eState.pvpended);
		}

		if (lastTime == -1)
			lastTime = Time.time;

		// Elapsed time is measured between calls. The interval is subtracted rather than zeroed,
		// so with interval 1 a timer of 1.3 records one sample and carries 0.3. At most one sample
		// is added per call.
		timer += Time.time - lastTime;
		timeline.playTime += Time.time - lastTime;
		if (timer >= timeline.interval)
		{
			timeline.timeline.Add(mission.current.ToString("0.0"));
			timer -= timeline.interval;
		}

		lastTime = Time.time;
	}

	public override void OnZombieKilled(int count)
	{
		base.OnZombieKilled(count);
	}

	public override void OnEndGame()
	{
		if (isEnded)
			return;
		
		base.OnEndGame();

		// With no mission, or once the tournament has ended, the run is marked ended and no reward
		// or score is sent.
		if (mission == null || tournamentData.IsEnded())
		{
			isEnded = true;
			return;
		}

		DVehicle vehicle = User.Me.Vehicle;
		DWeapon weapon = User.Me.Weapon;
		List<DPart> parts = User.Me.Parts;
		VehicleParameters vehicleStats = VehicleParameters.GetVehicleParameter(vehicle, weapon, parts);

		// On the tournament's first play, the opponent's score is replaced by the HUD's fake score
		// before the comparison.
		if (PvPManager.gameMode.tournamentData.IsFirstPlay)
		{
			PvPManager.selectedOpponent.MissionScore = GameLogic.Instance.hud.GetOpponentFakeScore();
		}

		// A tie counts as a win.
		bool winPVP = mission.current >= PvPManager.selectedOpponent.MissionScore;

		AddSkull(eItemID.bounty_skull_1, winPVP ? GameDatas.PVP_SKULL_REWARD_WINNER : GameDatas.PVP_SKULL_REWARD_LOSER);

		PVPSaveData save = User.Me.GetPVPSaveData(tournamentData.ID);
		// The config values are percentages and are converted to fractions here.
		save.AddWinningHelper(winPVP ? (GameDatas.PVP_WINNER_CHEAT / 100f) : (GameDatas.PVP_LOSER_CHEAT / 100f));

		tournamentData.ResetTopPlayersTime();

		PvPManager.ResetLastPositionTime();

		float pvpScore = 0;
		// A scatter of 10 gives a multiplier between 0.9 and 1.1, so a WinScore of 100 yields
		// 90–110 plus any vehicle win-points bonus. The int cast when sending truncates the total.
		float range = (1f + (Random.Range(-GameDatas.PVP_SCORE_SCATTER, GameDatas.PVP_SCORE_SCATTER) / 100f));
		if (winPVP)
		{
			pvpScore = PvPManager.selectedOpponent.WinScore * range;
			if (vehicleStats != null)
				pvpScore += vehicleStats.GetPVPWinPointsAdd();
		}
		else
		{
			pvpScore = PvPManager.selectedOpponent.LoseScore * range;
		}

		// Appends the final value so the timeline ends at the result, then serializes it with
		// JsonUtility.
		timeline.timeline.Add(mission.current.ToString("0.0"));
		PvPManager.SendMyLastScore(tournamentData.ID, mission.type, mission.current, vehicle, weapon, parts, User.Me.AvatarID, (int)pvpScore, JsonUtility.ToJson(timeline));

		// The same reset as in OnStart, so no samples carry into the next run.
		timeline.playTime = 0f;
		timeline.timeline = new List<string>();
		timer = timeline.interval;
		lastTime = -1f;

		isEnded = true;
	}
}
