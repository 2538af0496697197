/*
 * Holds data for mission kinds and the vehicles entered in them. MissionVehicle bundles a vehicle
 * id with its saved state and part list as the caller supplies them. Mission_PVP pairs one mission
 * kind with a float progress value and turns that kind into display text. It does so by picking a
 * localization key for each kind and passing it to RC4.Localize. GetName, GetParamString and
 * GetParamString_Results each use their own key family for the same eleven kinds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// Stores the references handed to the constructor, so the Parts list is shared with the caller and
/// later changes to it show up here.
/// </summary>
public class MissionVehicle
{
	public int VehicleId;
	public DVehicle SaveData;
    public List<DPart> Parts;

    public MissionVehicle(int vehicleId, DVehicle saveData, List<DPart> parts)
    {
		VehicleId = vehicleId;
		SaveData = saveData;
		Parts = parts;
	}
}

public class Mission_PVP
{
	/// <summary>
	/// Values start at 1, so a zero or default eType matches no member and falls through every
	/// switch below with an empty key.
	/// </summary>
	public enum eType
	{
		KillZombies = 1,
		ShootZombies = 2,
		DestroyExplosives = 3,
		Combo = 4,
		Distance = 5,
		Score = 6,
		KillLeftSide = 7,
		KillRightSide = 8,
		StayRightLongest = 9,
		StayLeftLongest = 10,
		Jump = 11
	}

	/// <summary>
	/// Progress value; neither constructor sets it, so it starts at 0.
	/// </summary>
	public float current;
	public eType type = eType.KillZombies;

	public Mission_PVP(eType type)
	{
		this.type = type;
	}

	/// <summary>
	/// Takes only the mission kind from the source, so the new instance starts with current at 0
	/// rather than the source's progress.
	/// </summary>
	public Mission_PVP(Mission_PVP toCopy)
	{
		type = toCopy.type;
	}

	/// <summary>
	/// Localizes the key for the kind, then, when isLong is true, appends the separately localized
	/// long-description text directly with no separator; GetName(false) returns the localized name
	/// alone.
	/// </summary>
	public string GetName(bool isLong = true)
	{
		string result = string.Empty;

		switch (type)
		{
			case Mission_PVP.eType.KillZombies:
				result = "MISSION_pvp_kill_zombies";
				break;
			case Mission_PVP.eType.ShootZombies:
				result = "MISSION_pvp_shoot_zombies";
				break;
			case Mission_PVP.eType.DestroyExplosives:
				result = "MISSION_pvp_destroy_barrels";
				break;
			case Mission_PVP.eType.Combo:
				result = "MISSION_pvp_combo";
				break;
			case Mission_PVP.eType.Distance:
				result = "MISSION_pvp_distance";
				break;
			case Mission_PVP.eType.Score:
				result = "MISSION_pvp_score";
				break;
			case Mission_PVP.eType.KillLeftSide:
				result = "MISSION_pvp_kill_left_side";
				break;
			case Mission_PVP.eType.KillRightSide:
				result = "MISSION_pvp_kill_right_side";
				break;
			case Mission_PVP.eType.StayRightLongest:
				result = "MISSION_pvp_stay_right_side";
				break;
			case Mission_PVP.eType.StayLeftLongest:
				result = "MISSION_pvp_stay_left_side";
				break;
			case Mission_PVP.eType.Jump:
				result = "MISSION_pvp_jump";
				break;
		}

		result = RC4.Localize(result);
		
		if (isLong)
		{
			result += RC4.Localize("MISSION_pvp_long_desc");
		}
		
		return result;
	}

	/// <summary>
	/// Maps each kind to a parameter key family, distinct from the name keys, and localizes it with
	/// no suffix.
	/// </summary>
	public string GetParamString()
	{
		string result = string.Empty;

		switch (type)
		{
			case Mission_PVP.eType.KillZombies:
				result = "MISSION_pvp_param_kill";
				break;
			case Mission_PVP.eType.ShootZombies:
				result = "MISSION_pvp_param_shot";
				break;
			case Mission_PVP.eType.DestroyExplosives:
				result = "MISSION_pvp_param_barrel";
				break;
			case Mission_PVP.eType.Combo:
				result = "MISSION_pvp_param_combo";
				break;
			case Mission_PVP.eType.Distance:
				result = "MISSION_pvp_param_distance";
				break;
			case Mission_PVP.eType.Score:
				result = "MISSION_pvp_param_score";
				break;
			case Mission_PVP.eType.KillLeftSide:
				result = "MISSION_pvp_param_kill_left";
				break;
			case Mission_PVP.eType.KillRightSide:
				result = "MISSION_pvp_param_kill_right";
				break;
			case Mission_PVP.eType.StayRightLongest:
				result = "MISSION_pvp_param_stay_right";
				break;
			case Mission_PVP.eType.StayLeftLongest:
				result = "MISSION_pvp_param_stay_left";
				break;
			case Mission_PVP.eType.Jump:
				result = "MISSION_pvp_param_jump";
				break;
		}

		return RC4.Localize(result);
	}

	/// <summary>
	/// Third key family for the same kinds; any unmatched value reaches RC4.Localize as the empty
	/// key.
	/// </summary>
	public string GetParamString_Results()
	{
		string result = string.Empty;

		switch (type)
		{
			case Mission_PVP.eType.KillZombies:
				result = "MISSION_pvp_results_kill";
				break;
			case Mission_PVP.eType.ShootZombies:
				result = "MISSION_pvp_results_shot";
				break;
			case Mission_PVP.eType.DestroyExplosives:
				result = "MISSION_pvp_results_barrel";
				break;
			case Mission_PVP.eType.Combo:
				result = "MISSION_pvp_results_combo";
				break;
			case Mission_PVP.eType.Distance:
				result = "MISSION_pvp_results_distacne";
				break;
			case Mission_PVP.eType.Score:
				result = "MISSION_pvp_results_score";
				break;
			case Mission_PVP.eType.KillLeftSide:
				result = "MISSION_pvp_results_kill_left";
				break;
			case Mission_PVP.eType.KillRightSide:
				result = "MISSION_pvp_results_kill_right";
				break;
			case Mission_PVP.eType.StayRightLongest:
				result = "MISSION_pvp_results_stay_right";
				break;
			case Mission_PVP.eType.StayLeftLongest:
				result = "MISSION_pvp_results_stay_left";
				break;
			case Mission_PVP.eType.Jump:
				result = "MISSION_pvp_results_jump";
				break;
		}

		return RC4.Localize(result);
	}
}
