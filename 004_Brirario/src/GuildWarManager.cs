/*
 * Holds the client's view of the current guild war and runs its server requests. Each request
 * method clears the shared ServerCommunication parameters, adds a numbered command plus its
 * arguments, and starts a request whose reply lands in a matching success or failure handler.
 * Those handlers parse the Hashtable reply, update the cached war, guild, building, player and
 * war-log state, and then invoke the matching Action field. Failures pass an int code: the
 * server's own "error" value, -1 when it answers success "0", -998 for an unusable battle reply,
 * or -999 otherwise. A full info request replaces the whole snapshot, single building and player
 * replies are merged into it, and UpdateGuildWarInfo applies pushed deltas in place. The ordered
 * war log feeds the win-streak and last-attack lookups.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DradeLix.Enums;
using UnityEngine;
using Brirario.Json;

/// <summary>
/// A plain class rather than a component. Callers share one object through the static Instance
/// property, and all cached state lives on that object.
/// </summary>
public class GuildWarManager
{
	/// <summary>
	/// The two values GetLeaderboardType can return. Any other configured value is mapped to
	/// LEADERBOARD_WARPOINTS.
	/// </summary>
	public const int LEADERBOARD_WARPOINTS = 1;
	public const int LEADERBOARD_WINS = 2;
	
	private int test;
	#region Singleton
    public GuildWarManager()
    {
        test = 1;
    }

    /// <summary>
    /// Creates the shared manager on first read, and again after Reset, so it is never null for
    /// callers.
    /// </summary>
    public static GuildWarManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GuildWarManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Drops the shared instance, so its cached war data and every assigned callback go with it.
    /// The next Instance read builds an empty manager. Code that kept the old reference keeps
    /// seeing the old state.
    /// </summary>
    public static void Reset()
    {
        _instance = null;
    }
    #endregion

    /// <summary>
    /// Public backing field for Instance. Assigning it directly replaces the shared manager without
    /// going through the lazy creation.
    /// </summary>
    public static GuildWarManager _instance = null;

	/// <summary>
	/// The local user's own entries. GetGuildWarInfo rebuilds it with the regular entry "mp" first
	/// and the central entry "mpc" second. If "mp" is absent, the central entry lands at index 0.
	/// The conquer handler forces its entry into index 1. GetMyAttackingPlayerInfo and the energy
	/// refill read index 0.
	/// </summary>
	public List<GuildWar_PlayerInfo> myPlayerInfos;
	/// <summary>
	/// Replaced whole by each successful GetGuildWarInfo reply and nulled by an error reply.
	/// GetBattleChance, GetWarProgress and the war-log lookups return defaults while it is null.
	/// </summary>
	public GuildWar_WarInfo actualGuildWar_WarInfo;
	/// <summary>
	/// Rebuilt from the "gi" section with the local user's guild inserted at index 0 and other
	/// guilds appended in reply order.
	/// </summary>
	public List<GuildWar_GuildInfo> actualGuildWar_guildInfos;
	/// <summary>
	/// Building 0 is the shared central building, matched regardless of which guild holds it. Every
	/// other building is matched by guild ID and building ID together.
	/// </summary>
	public List<GuildWar_BuildingInfo> actualGuildWar_buildingInfos;
	/// <summary>
	/// Cached player records keyed by player ID and building ID. The list is cleared when a
	/// GetGuildWarInfo reply carries a different war ID.
	/// </summary>
	public List<GuildWar_PlayerInfo> actualGuildWar_playerInfos;
	public GuildWar_WarResult lastGuildWar_results;
	public Guild actualGuildWar_opponentGuildInfo;

	public GuildWar_BuildingInfo lastAttackedBuildingInfo;

	public List<GuildWar_WarLogEntry> warLog;
	/// <summary>
	/// ID of the war that the newest merged log entry belongs to. GuildWar_GetWarLog compares it
	/// with the current war to decide whether to restart the log from event 0.
	/// </summary>
	public int lastWarLogWarID = -1;
	/// <summary>
	/// Highest event ID merged so far, sent as "maxid" so the server can return later events. It is
	/// reset to 0 when the war changes.
	/// </summary>
	public long lastWarLogEventID = -1;
	public long lastSeenWarLogEventID = -1;
	public int _lastWarIDforResults = -1;

	/// <summary>
	/// Seven sprites for non-central buildings. GetBuildingSprite picks one with a war-seeded roll
	/// taken modulo this length.
	/// </summary>
	public static readonly ZZSpriteData.eZZSprite[] DEFENDER_BUILDINGS = new ZZSpriteData.eZZSprite[]
	{
		ZZSpriteData.eZZSprite.shelter_busStation_normal,
		ZZSpriteData.eZZSprite.shelter_trailerPark_normal,
		ZZSpriteData.eZZSprite.shelter_barn_normal,
		ZZSpriteData.eZZSprite.shelter_diner_normal,
		ZZSpriteData.eZZSprite.shelter_church_normal,
		ZZSpriteData.eZZSprite.shelter_windmill_normal,
		ZZSpriteData.eZZSprite.shelter_trainWreck_normal
	};
	
	public static readonly Color leftColor  = new Color(0.00f, 0.40f, 0.95f, 1);
	public static readonly Color rightColor = new Color(0.00f, 0.80f, 0.15f, 1);
	public static readonly Color centerColor= new Color(1.00f, 0.40f, 0.00f, 1);

	#region Events
	/// <summary>
	/// The callbacks are public Action fields rather than C# events. Assigning with = replaces
	/// every earlier subscriber, and each handler null-checks the field before invoking it.
	/// </summary>
	public System.Action<GuildWar_WarInfo, List<GuildWar_GuildInfo>, List<GuildWar_BuildingInfo>> OnGuildWarInfoArrived;
	/// <summary>
	/// Every ...Failed action takes an int. It is the server "error" value parsed with
	/// Util.Int_TryParse, -1 when the server answers success "0", -998 for an unusable
	/// battle-simulation reply, or -999 for transport failures and unusable replies.
	/// </summary>
	public System.Action<int> OnGuildWarInfoFailed;

	public System.Action<GuildWar_BuildingInfo> OnBuildingInfoArrived;
	public System.Action<int> OnBuildingInfoFailed;

	public System.Action<GuildWar_PlayerInfo> OnPlayerInfoArrived;
	public System.Action<int> OnPlayerInfoFailed;

	public System.Action OnBattleSimArrived;
	public System.Action<int> OnBattleSimFailed;

	public System.Action OnRepairBuildingSuccess;
	public System.Action<int> OnRepairBuildingFailed;

	public System.Action OnRefillEnergySuccess;
	public System.Action<int> OnRefillEnergyFailed;

	public System.Action OnResetAttackTimeSuccess;
	public System.Action<int> OnResetAttackTimeFailed;

	public System.Action<List<GuildWar_WarLogEntry>> OnWarLogArrived;
	public System.Action<int> OnWarLogFailed;

	public System.Action<GuildWar_BattleReplayData> OnBattleLogArrived;
	public System.Action<int> OnBattleLogFailed;

	public System.Action<GuildWar_WarResult> OnWarResultArrived;
	public System.Action<int> OnWarResultFailed;

	public System.Action OnAddGuildItemToGuildArrived;
	public System.Action<int> OnAddGuildItemToGuildFailed;

	public System.Action OnAddUserItemToBuildingArrived;
	public System.Action<int> OnAddUserItemToBuildingFailed;

	public System.Action OnAddGuildItemToBuildingArrived;
	public System.Action<int> OnAddGuildItemToBuildingFailed;

	public System.Action OnSetPlayerDefendersSuccess;
	public System.Action<int> OnSetPlayerDefendersFailed;

	public System.Action<GuildWar_BuildingInfo, List<GuildWar_PlayerInfo>> OnConquerCentralBuildingSuccess;
	public System.Action<int> OnConquerCentralBuildingFailed;

	public System.Action OnAddUserItemToPlayerArrived;
	public System.Action<int> OnAddUserItemToPlayerFailed;

	public System.Action OnMyBattleCardChangeSuccess;
	public System.Action<int> OnMyBattleCardChangeFailed;

	public System.Action<int> OnLastWarEnded;
	public System.Action<List<GuildWar_Notification>> OnWarNotificationArrived;
	/// <summary>
	/// Raised from OnOpponentGuildInfoArrived_IE once the opponent guild's data is stored in
	/// actualGuildWar_opponentGuildInfo.
	/// </summary>
	public System.Action OnOpponentGuildInfoArrived;

	//Notification actions
	public System.Action<GuildWar_GuildInfo> OnGuildInfoChanged;
	/// <summary>
	/// This and the Changed actions below are raised only by UpdateGuildWarInfo when it applies a
	/// pushed delta to a cached record.
	/// </summary>
	public System.Action<GuildWar_GuildInfo> OnGuildInfoItemChanged;

	/// <summary>
	/// The bool is true when the central building was updated on behalf of a guild other than its
	/// cached holder (see the BuildingInfoChanged case).
	/// </summary>
	public System.Action<GuildWar_BuildingInfo, bool> OnBuildingInfoChanged;
	public System.Action<GuildWar_BuildingInfo> OnBuildingInfoItemChanged;

	public System.Action<GuildWar_PlayerInfo> OnPlayerInfoChanged;
	public System.Action<GuildWar_PlayerInfo> OnPlayerInfoItemChanged;
	/// <summary>
	/// Carries no data. A listener has to request fresh building or player info itself.
	/// </summary>
	public System.Action OnNewPlayerInCentralBuilding;

	#endregion
	/// <summary>
	/// Linear search returning the first cached guild with this ID. Returns null when the list has
	/// not been loaded or has no match.
	/// </summary>
	public GuildWar_GuildInfo GetActualGuildInfo(int guildID)
	{
		if (actualGuildWar_guildInfos != null)
		{
			foreach (GuildWar_GuildInfo guildInfo in actualGuildWar_guildInfos)
			{
				if (guildInfo.GuildID == guildID) return guildInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first non-null cached guild whose ID differs from the one given, or -1 if there
	/// is none. Example: cached guilds [5, 9] with guildID 5 give 9, and with guildID 3 give 5.
	/// </summary>
	public int GetActualOpponentGuildID(int guildID)
	{
		if (actualGuildWar_guildInfos != null)
		{
			for (int i = 0; i < actualGuildWar_guildInfos.Count; i++)
			{
				if (actualGuildWar_guildInfos[i] != null && actualGuildWar_guildInfos[i].GuildID != guildID) return actualGuildWar_guildInfos[i].GuildID;
			}
		}
		return -1;
	}

	/// <summary>
	/// Merges one player record into the snapshot. Null is ignored, and the list is created on the
	/// first add.
	/// </summary>
	public void AddActualPlayerInfo(GuildWar_PlayerInfo pli)
	{
		if (pli == null) return;

		if (actualGuildWar_playerInfos == null)
		{
			actualGuildWar_playerInfos = new List<GuildWar_PlayerInfo>();
			actualGuildWar_playerInfos.Add(pli);
			return;
		}

		int i;
		bool updated = false;
		for (i = 0; i < actualGuildWar_playerInfos.Count; i++)
		{
			// Players are matched on ID and building ID, so a user's central and regular building
			// entries stay separate. The loop does not break, so every matching entry is replaced
			// by the same new object.
			if (actualGuildWar_playerInfos[i].ID == pli.ID && actualGuildWar_playerInfos[i].BuildingID == pli.BuildingID)
			{
				actualGuildWar_playerInfos[i] = pli;
				updated = true;
			}
		}
		if (!updated)
		{
			actualGuildWar_playerInfos.Add(pli);
		}
	}

	/// <summary>
	/// Merges one building record. A record with building ID 0 replaces the cached central building
	/// even if its guild ID changed, so a capture does not leave two central entries. Example:
	/// cached central held by guild 7 plus an incoming central record for guild 9 gives one entry,
	/// for guild 9. Other buildings must match on both guild ID and building ID, or they are
	/// appended.
	/// </summary>
	public void AddBuildingInfo(GuildWar_BuildingInfo buildingInfo)
	{
		if (actualGuildWar_buildingInfos == null)
		{
			actualGuildWar_buildingInfos = new List<GuildWar_BuildingInfo>();
			actualGuildWar_buildingInfos.Add(buildingInfo);
			return;
		}

		int i;
		bool updated = false;
		for (i = 0; i < actualGuildWar_buildingInfos.Count; i++)
		{
			if (actualGuildWar_buildingInfos[i].GuildID == buildingInfo.GuildID || buildingInfo.BuildingID == 0)
			{
				if (actualGuildWar_buildingInfos[i].BuildingID == buildingInfo.BuildingID)
				{
					actualGuildWar_buildingInfos[i] = buildingInfo;
					updated = true;
				}
			}
		}
		if (!updated)
		{
			actualGuildWar_buildingInfos.Add(buildingInfo);
		}
	}

	/// <summary>
	/// Uses the same matching rule as AddBuildingInfo. For buildingID 0 the guildID argument is
	/// ignored and the central building is returned whoever holds it.
	/// </summary>
	public GuildWar_BuildingInfo GetActualBuildingInfo(int guildID, int buildingID)
	{
		if (actualGuildWar_buildingInfos != null)
		{
			foreach (GuildWar_BuildingInfo buildingInfo in actualGuildWar_buildingInfos)
			{
				if (buildingInfo != null)
				{
					if (buildingInfo.GuildID == guildID || buildingID == 0)
					{
						if (buildingInfo.BuildingID == buildingID) return buildingInfo;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Looks only at the user's non-central entries and answers with the destroyed state of the
	/// first one whose building is cached. Returns false when no such building is found.
	/// </summary>
	public bool IsMyPlayerBuildingDestroyed()
	{
		if (myPlayerInfos != null)
		{
			foreach (GuildWar_PlayerInfo playerInfo in myPlayerInfos)
			{
				if (playerInfo != null && playerInfo.BuildingID != 0)
				{
					GuildWar_BuildingInfo buildingInfo = GetActualBuildingInfo(playerInfo.GuildID, playerInfo.BuildingID);
					if (buildingInfo != null)
					{
						return buildingInfo.IsDestroyed();
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Resolves the building through the shared Instance rather than this object. Returns false
	/// when the player is null or the building is not cached.
	/// </summary>
	public bool IsPlayerBuildingDestroyed(GuildWar_PlayerInfo playerInfo)
	{
		if (playerInfo != null)
		{
			GuildWar_BuildingInfo buildingInfo = Instance.GetActualBuildingInfo(playerInfo.GuildID, playerInfo.BuildingID);
			return buildingInfo != null && buildingInfo.IsDestroyed();
		}
		return false;
	}

	/// <summary>
	/// Always returns a new list, empty when nothing matches. Unlike GetActualBuildingInfo, the
	/// guild must match exactly even for building 0.
	/// </summary>
	public List<GuildWar_PlayerInfo> GetActualPlayerInfos(int guildID, int buildingID)
	{
		List<GuildWar_PlayerInfo> retVal = new List<GuildWar_PlayerInfo>();
		if (actualGuildWar_playerInfos != null)
		{
			foreach (GuildWar_PlayerInfo playerInfo in actualGuildWar_playerInfos)
			{
				if (playerInfo != null && playerInfo.GuildID == guildID && playerInfo.BuildingID == buildingID)
				{
					retVal.Add(playerInfo);
				}
			}
		}
		return retVal;
	}

	/// <summary>
	/// Picks the sprite shown for a building. The central building uses the active event's sprite,
	/// or the bus station default when no event is set.
	/// </summary>
	public ZZSpriteData.eZZSprite GetBuildingSprite(int warID, int guildID, int buildingID)
	{
		ZZSpriteData.eZZSprite retVal = ZZSpriteData.eZZSprite.shelter_busStation_normal;
		if (buildingID == 0)
		{
			if (GuildWarEventManager.Instance.actualGuildWarEvent != null)
			{
				retVal = (ZZSpriteData.eZZSprite)GuildWarEventDatas.GetBuildingSprite(GuildWarEventManager.Instance.actualGuildWarEvent.ID);
			}
		}
		else
		{
			// Unity's global random state is saved here and restored below, so this fixed-seed
			// roll leaves other random consumers unaffected.
			UnityEngine.Random.State state = UnityEngine.Random.state;
			// Seeding with warID gives the same base roll for every building in a war and across
			// repeated calls.
			UnityEngine.Random.InitState(warID);
			// Adds the building ID and, for the second guild of the war, an offset of 3, so
			// neighbouring buildings and the two sides get different sprites. Example: base roll
			// 2, building 4, guild is GuildID2: 2 + 4 + 3 = 9, and 9 % 7 = 2, which is the barn.
			int rand = UnityEngine.Random.Range(0, DEFENDER_BUILDINGS.Length) + buildingID + (actualGuildWar_WarInfo != null && actualGuildWar_WarInfo.GuildID2 == guildID ? 3 : 0);
			retVal = DEFENDER_BUILDINGS[rand % DEFENDER_BUILDINGS.Length];
			UnityEngine.Random.state = state;
		}

		return retVal;
	}

	/// <summary>
	/// Matches on player ID and building ID only, so the guild is not checked. Returns the first
	/// match or null.
	/// </summary>
	public GuildWar_PlayerInfo GetPlayerInfo(int id, int buildingID)
	{
		if (actualGuildWar_playerInfos != null)
		{
			foreach (GuildWar_PlayerInfo playerInfo in actualGuildWar_playerInfos)
			{
				if (playerInfo.ID == id && playerInfo.BuildingID == buildingID) return playerInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// Checks the user's own entries first, then the shared snapshot for a central entry carrying
	/// User.Me.ID. Returns false only if neither list has one.
	/// </summary>
	public bool IsMyPlayerInCentralBuilding()
	{
		if (myPlayerInfos != null)
		{
			foreach (GuildWar_PlayerInfo playerInfo in myPlayerInfos)
			{
				if (playerInfo != null && playerInfo.BuildingID == 0) return true;
			}
		}
		if (actualGuildWar_playerInfos != null)
		{
			foreach (GuildWar_PlayerInfo playerInfo in actualGuildWar_playerInfos)
			{
				if (playerInfo.ID == User.Me.ID && playerInfo.BuildingID == 0) return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns the guild holding the central building, or 0 if no central record is cached.
	/// </summary>
	public int GetCentralBuildingGuildID()
	{
		if (actualGuildWar_buildingInfos != null)
		{
			foreach (GuildWar_BuildingInfo bi in actualGuildWar_buildingInfos)
			{
				if (bi != null && bi.BuildingID == 0) return bi.GuildID;
			}
		}
		return 0;
	}

	/// <summary>
	/// Fraction of the war elapsed, from server time, clamped to 0..1. Example: a 2-hour war with
	/// 30 minutes passed gives 1800 / 7200 = 0.25. Before the start, or with no war cached, it
	/// returns 0.
	/// </summary>
	public float GetWarProgress()
	{
		if (actualGuildWar_WarInfo != null)
		{
			float length = (float)(actualGuildWar_WarInfo.EndDate - actualGuildWar_WarInfo.StartDate).TotalSeconds;

			float passed = (float)(ServerCommunication.Instance.GetServerTime() - actualGuildWar_WarInfo.StartDate).TotalSeconds;
			return passed > 0 ? Mathf.Clamp01(passed / length) : 0;
		}

		return 0;
	}

	/// <summary>
	/// Builds a fresh record for the user as attacker. War stats come from myPlayerInfos[0],
	/// identity from User.Me, and vehicle, weapon and parts from the user's attacking loadout.
	/// myPlayerInfos must already hold a non-null entry at index 0.
	/// </summary>
	public GuildWar_PlayerInfo GetMyAttackingPlayerInfo()
	{
		GuildWar_PlayerInfo playerInfo = new GuildWar_PlayerInfo();
		playerInfo.WarID = myPlayerInfos[0].WarID;
		playerInfo.BuildingID = myPlayerInfos[0].BuildingID;
		playerInfo.WarPoints = myPlayerInfos[0].WarPoints;
		playerInfo.Incognito = myPlayerInfos[0].Incognito;
		playerInfo.Energy = myPlayerInfos[0].Energy;
		playerInfo.ID = User.Me.ID;
		playerInfo.GuildID = User.Me.GuildID;
		playerInfo.Name = User.Me.Name;

		DVehicle vehicle = new DVehicle();
		vehicle.Set(User.Me.Inventory.GetVehicle(User.Me.AttackingVehicleID), true);
		playerInfo.Vehicle = vehicle;

		DWeapon weapon = new DWeapon();
		weapon.Set(User.Me.Inventory.GetWeaponSaveData(User.Me.AttackingWeaponID), true);
		playerInfo.Weapon = weapon;

		// Copies the parts into a new list, so later edits to this record's list don't change the
		// inventory's list.
		playerInfo.Parts = new List<DPart>(User.Me.Inventory.GetParts(User.Me.AttackingVehicleID));

		return playerInfo;
	}

	/// <summary>
	/// Estimates a battle outcome by building ability strings for both sides and handing them to
	/// GW_Manager.GetBattleChance with battle points, the current win streak and balance data.
	/// </summary>
	public void GetBattleChance(GuildWar_PlayerInfo p_attacker, GuildWar_PlayerInfo p_defender, out int minDamage, out int maxDamage, out long minWarPoints, out long maxWarPoints, out int chance)
	{
		// The outputs start at sentinel extremes: min at MaxValue, max at MinValue and chance 0.
		// They stay that way when no war, guild or building is cached, so callers can tell that no
		// estimate was made.
		minDamage = int.MaxValue;
		maxDamage = int.MinValue;
		minWarPoints = long.MaxValue;
		maxWarPoints = long.MinValue;
		chance = 0;
		
		if (actualGuildWar_WarInfo != null)
		{
			GuildWar_GuildInfo attackerGuild = GetActualGuildInfo(p_attacker.GuildID);
			GuildWar_GuildInfo defenderGuild = GetActualGuildInfo(p_defender.GuildID);
			// The building is looked up by the attacker's guild and building IDs, and its items
			// are added to both sides' ability strings.
			GuildWar_BuildingInfo buildingInfo = GetActualBuildingInfo(p_attacker.GuildID, p_attacker.BuildingID);

			if (attackerGuild != null && defenderGuild != null && buildingInfo != null)
			{
				string attackerAbilityStr = GW_Manager.AppendAllItemString(
					string.Empty,
					attackerGuild.Items.Items,
					buildingInfo.Items.Items,
					p_attacker.Vehicle.modifiers,
					p_attacker.Weapon.modifiers,
					p_attacker.Vehicle.Data.stockParameters.abilities.Items,
					p_attacker.Weapon.Data.stockParameters.abilities.Items);

				// An incognito defender contributes no ability string at all.
				string defenderAbilityStr = p_defender != null && !p_defender.Incognito ? GW_Manager.AppendAllItemString(
					string.Empty,
					defenderGuild.Items.Items,
					buildingInfo.Items.Items,
					p_defender.Vehicle.modifiers,
					p_defender.Weapon.modifiers,
					p_defender.Vehicle.Data.stockParameters.abilities.Items,
					p_defender.Weapon.Data.stockParameters.abilities.Items) : string.Empty;

				// Counted from the war log, so the streak reflects only log entries merged before
				// this call.
				int consecutiveWins = GetConsecutiveWins();
				HPAndAPData[] pointsOnSaves = UserInfo.GetBattlePoints(p_attacker.BuildingID, p_attacker, p_defender, p_defender.Incognito);

				GW_Manager.GetBattleChance(pointsOnSaves, attackerAbilityStr, defenderAbilityStr, consecutiveWins, Balance.Instance, out minDamage, out maxDamage, out minWarPoints, out maxWarPoints, out chance);
			}
		}
	}

	#region GuildWars server methods
	public void GuildWar_GetGuildWarInfo(int guildID)
	{
		ServerCommunication.Instance.ClearParams();
		// Concatenating with "" turns the enum value and the IDs into strings. Every request
		// method builds its parameters this way after ClearParams.
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.GetGuildWarInfo);
		ServerCommunication.Instance.AddParams("gid", "" + guildID);
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_GetGuildWarInfoSuccess, OnGuildWar_GetGuildWarInfoFailed);
	}

	/// <summary>
	/// Handles the full war snapshot. Each of the reply sections "wi", "gi", "bi", "mp" and "mpc"
	/// is optional, and an absent section leaves the earlier data in place, except the user's own
	/// entries, which are always rebuilt.
	/// </summary>
	public void OnGuildWar_GetGuildWarInfoSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;

		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					// A server error wipes the war, guild and building snapshots before reporting,
					// while cached player records and the user's own entries stay as they were.
					actualGuildWar_WarInfo = null;
					actualGuildWar_guildInfos = null;
					actualGuildWar_buildingInfos = null;

					if (OnGuildWarInfoFailed != null)
					{
						OnGuildWarInfoFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}

				isSuccess = true;

				if (hashtableData["wi"] != null)
				{
					// With nothing cached, the old ID is -1, so the first war counts as a change.
					// The player list is cleared only if it already exists.
					int oldWarID = actualGuildWar_WarInfo != null ? actualGuildWar_WarInfo.WarID : -1;

					actualGuildWar_WarInfo = new GuildWar_WarInfo(hashtableData["wi"] as Hashtable);
					if (oldWarID != actualGuildWar_WarInfo.WarID && actualGuildWar_playerInfos != null)
					{
						actualGuildWar_playerInfos.Clear();
					}
					// Stores the current war ID on the user and queues that user data with
					// AddGuildWarDataToBulk.
					User.Me.LastWarID = actualGuildWar_WarInfo.WarID;
					User.Me.AddGuildWarDataToBulk();

					// The opponent is whichever of the two war guilds is not the user's guild.
					int opponentGuildID = actualGuildWar_WarInfo.GuildID1 == User.Me.GuildID ? actualGuildWar_WarInfo.GuildID2 : actualGuildWar_WarInfo.GuildID1;
					// The opponent guild is fetched only when none is cached or the cached one is
					// a different guild. The result arrives through OnOpponentGuildInfoArrived_IE.
					if (actualGuildWar_opponentGuildInfo == null || actualGuildWar_opponentGuildInfo.id != opponentGuildID)
					{
						GuildManager.GetGuildData(opponentGuildID, true, false, false, OnOpponentGuildInfoArrived_IE);
					}
				}
				if (hashtableData["gi"] != null)
				{
					ArrayList retArr = hashtableData["gi"] as ArrayList;
					if (retArr != null)
					{
						if (actualGuildWar_guildInfos == null)
						{
							actualGuildWar_guildInfos = new List<GuildWar_GuildInfo>();
						} 
						actualGuildWar_guildInfos.Clear();
						foreach (object o in retArr)
						{
							Hashtable hashtableGuild = o as Hashtable;
							if (hashtableGuild != null)
							{
								GuildWar_GuildInfo guildInfo = new GuildWar_GuildInfo(hashtableGuild);
								if (guildInfo.GuildID == User.Me.GuildID)
								{
									// The user's guild goes to the front, so index 0 of the guild
									// list is the user's guild whenever it is in the reply.
									actualGuildWar_guildInfos.Insert(0, guildInfo);
								}
								else
								{
									actualGuildWar_guildInfos.Add(guildInfo);
								}
							}
						}
					}
				}
				if (hashtableData["bi"] != null)
				{
					ArrayList retArr = hashtableData["bi"] as ArrayList;
					if (retArr != null)
					{
						if (actualGuildWar_buildingInfos == null)
						{
							actualGuildWar_buildingInfos = new List<GuildWar_BuildingInfo>();
						}
						actualGuildWar_buildingInfos.Clear();
						foreach (object o in retArr)
						{
							Hashtable hashtableBuilding = o as Hashtable;
							if (hashtableBuilding != null)
							{
								actualGuildWar_buildingInfos.Add(new GuildWar_BuildingInfo(hashtableBuilding));
							}
						}
					}
				}

				if (myPlayerInfos == null) myPlayerInfos = new List<GuildWar_PlayerInfo>();
				// The user's own entries are rebuilt on every successful reply. A reply without
				// "mp" and "mpc" leaves the list empty.
				myPlayerInfos.Clear();

				if (hashtableData["mp"] != null)
				{
					GuildWar_PlayerInfo plInfo = new GuildWar_PlayerInfo(hashtableData["mp"] as Hashtable);
					// The server's defensive vehicle and weapon for the regular building are
					// copied onto the user. The central entry below is copied to the Central...
					// fields.
					User.Me.DefensiveVehicleID = plInfo.DefensiveVehicleID;
					User.Me.DefensiveWeaponID = plInfo.DefensiveWeaponID;
					myPlayerInfos.Add(plInfo);
				}
				if (hashtableData["mpc"] != null)
				{
					GuildWar_PlayerInfo plInfo = new GuildWar_PlayerInfo(hashtableData["mpc"] as Hashtable);
					User.Me.CentralDefensiveVehicleID = plInfo.DefensiveVehicleID;
					User.Me.CentralDefensiveWeaponID = plInfo.DefensiveWeaponID;
					myPlayerInfos.Add(plInfo);
				}
				// Raised even when the reply had no sections, so listeners get whatever snapshot
				// is currently cached.
				if (OnGuildWarInfoArrived != null)
				{
					OnGuildWarInfoArrived(actualGuildWar_WarInfo, actualGuildWar_guildInfos, actualGuildWar_buildingInfos);
				}
			}
		}

		if (!isSuccess)
		{
			if (OnGuildWarInfoFailed != null)
			{
				OnGuildWarInfoFailed(-999);
			}
		}
	}

	/// <summary>
	/// Transport-level failure. It is logged and reported as -999.
	/// </summary>
	public void OnGuildWar_GetGuildWarInfoFailed(string message)
	{
		Debug.LogError("OnGuildWar_GetGuildWarInfoFailed");
		if (OnGuildWarInfoFailed != null)
		{
			OnGuildWarInfoFailed(-999);
		}
	}

	/// <summary>
	/// Logs the readable name of a pushed update command. An unlisted command logs only the prefix.
	/// </summary>
	private void LogSocketCommand(int cmd)
	{
		string log = "New socket message: ";
		switch (cmd)
		{
		case (int)eGuildWarUpdateCommand.BuildingInfoChanged:
			log += "BuildingInfoChanged";
			break;
		case (int)eGuildWarUpdateCommand.BuildingInfoItemChanged:
			log += "BuildingInfoItemChanged";
			break;
		case (int)eGuildWarUpdateCommand.GuildInfoChanged:
			log += "GuildInfoChanged";
			break;
		case (int)eGuildWarUpdateCommand.GuildInfoItemChanged:
			log += "GuildInfoItemChanged";
			break;
		case (int)eGuildWarUpdateCommand.NewPlayerInCentralBuilding:
			log += "NewPlayerInCentralBuilding";
			break;
		case (int)eGuildWarUpdateCommand.PlayerInfoChanged:
			log += "PlayerInfoChanged";
			break;
		case (int)eGuildWarUpdateCommand.PlayerInfoItemChanged:
			log += "PlayerInfoItemChanged";
			break;
		case (int)eGuildWarUpdateCommand.WarLogArrived:
			log += "WarLogArrived";
			break;
		}
		Debug.Log(log);
	}

	/// <summary>
	/// Coroutine that applies a batch of pushed updates. The first yield defers all work by one
	/// frame.
	/// </summary>
	public IEnumerator UpdateGuildWarInfo(string parameters)
	{
		yield return null;

		// The payload is an object whose commands sit under the keys "1", "2", and so on. Each
		// command holds "icmd" and "data".
		JObject commands = JsonParser.ParseObject (parameters);
		int cmdcount = 1;

		// Reading stops at the first key whose value prints as "null", so commands after a gap in
		// the numbering are not processed.
		while (commands[cmdcount.ToString()].ToString() != "null")
		{
			JObject command;
			try
			{
				command = (JObject)commands [cmdcount.ToString ()];
			}
			catch
			{
				// An entry that can't be cast to JObject is skipped, and the counter still
				// advances to the next key.
				cmdcount++;
				continue;
			}
			// Advanced before the command is handled, so the war-log branch uses cmdcount - 1 to
			// reach the current key.
			cmdcount++;

			int? iCommand = command["icmd"].AsInt();
			// Commands without a numeric "icmd" are skipped.
			if (!iCommand.HasValue)
				continue;

			if ((eGuildWarUpdateCommand)iCommand.Value == eGuildWarUpdateCommand.WarLogArrived)
			{
				// The whole payload is decoded again with MiniJSON because ParseWarLog expects
				// Hashtable and ArrayList values, not JObject.
				Hashtable hashtableData = MiniJSON.JsonDecode(parameters) as Hashtable;

				ParseWarLog(((hashtableData[(cmdcount - 1).ToString()] as Hashtable)["data"]) as ArrayList);
			}
			else
			{
				// Every other command carries a '$'-separated string. An empty one is skipped.
				string data = command["data"].AsString();
				if (string.IsNullOrEmpty(data))
					continue;
				
				string[] splittedValues = data.Split('$');
				// Exactly four fields are required, so a value part that itself contains '$' makes
				// the command rejected and logged. Example: "12$3$1$wp:50" gives 12, 3, 1 and
				// "wp:50".
				if (splittedValues.Length != 4)
				{
					Debug.LogError("Can't parse data: UpdateGuildwarInfo - " + (eGuildWarUpdateCommand)iCommand.Value + " - " + data);
					continue;
				}
				
				// The fields change role by command. Guild commands compare the first field with
				// GuildID. Building commands use the second as building ID and pass the third to
				// UpdateBuildingInfo. Player commands use the second as player ID and the third as
				// building ID.
				int gwID = Util.Int_TryParse(splittedValues[0]);
				int id = Util.Int_TryParse(splittedValues[1]);
				int buildingID = Util.Int_TryParse(splittedValues[2]);
				string newValues = splittedValues[3];
				
				switch (iCommand.Value)
				{
				case (int)eGuildWarUpdateCommand.GuildInfoChanged: 
					{
						// continue inside the switch moves on to the next command of the while
						// loop.
						if (actualGuildWar_guildInfos == null) continue;
						for (int i = 0; i < actualGuildWar_guildInfos.Count; i++)
						{
							if (actualGuildWar_guildInfos[i].GuildID == gwID)
							{
								// Only the numeric third field is applied here, and every cached
								// guild with a matching ID is updated.
								actualGuildWar_guildInfos[i].UpdateGuildInfo(buildingID);
								
								if (OnGuildInfoChanged != null)
								{
									OnGuildInfoChanged(actualGuildWar_guildInfos[i]);
								}
							}
						}
					} break;
				case (int)eGuildWarUpdateCommand.GuildInfoItemChanged: 
					{
						if (actualGuildWar_guildInfos == null) continue;
						for (int i = 0; i < actualGuildWar_guildInfos.Count; i++)
						{
							if (actualGuildWar_guildInfos[i].GuildID == gwID)
							{
								actualGuildWar_guildInfos[i].UpdateGuildInfoItems(newValues);
								
								if (OnGuildInfoItemChanged != null)
								{
									OnGuildInfoItemChanged(actualGuildWar_guildInfos[i]);
								}
							}
						}
					} break;
				case (int)eGuildWarUpdateCommand.BuildingInfoChanged: 
					{
						if (actualGuildWar_buildingInfos == null) continue;

						for (int i = 0; i < actualGuildWar_buildingInfos.Count; i++)
						{
							// The central building matches whenever both IDs are 0, whatever guild
							// holds it. Other buildings need both guild ID and building ID to
							// match.
							if ((actualGuildWar_buildingInfos[i].GuildID == gwID && actualGuildWar_buildingInfos[i].BuildingID == id) || (actualGuildWar_buildingInfos[i].BuildingID == 0 && id == 0))
							{
								// Worked out before UpdateBuildingInfo runs, so it compares the
								// pushed guild with the holder cached before this update.
								bool isCenterBuildingAttack = (id == 0 && actualGuildWar_buildingInfos[i].GuildID != gwID);
								actualGuildWar_buildingInfos[i].UpdateBuildingInfo(buildingID, newValues, gwID);
								
								if (OnBuildingInfoChanged != null)
								{
									OnBuildingInfoChanged(actualGuildWar_buildingInfos[i], isCenterBuildingAttack);
								}
								// Only the first matching building is updated.
								break;
							}
						}
					} break;
				case (int)eGuildWarUpdateCommand.BuildingInfoItemChanged: 
					{
						if (actualGuildWar_buildingInfos == null) continue;
						for (int i = 0; i < actualGuildWar_buildingInfos.Count; i++)
						{
							// Item updates require an exact guild and building match, including
							// for the central building.
							if (actualGuildWar_buildingInfos[i].GuildID == gwID && actualGuildWar_buildingInfos[i].BuildingID == id)
							{
								actualGuildWar_buildingInfos[i].UpdateBuildingInfoItem(newValues);
								
								if (OnBuildingInfoItemChanged != null)
								{
									OnBuildingInfoItemChanged(actualGuildWar_buildingInfos[i]);
								}
							}
						}
					} break;
				// The value part is a '|'-separated list of key:value pairs. Example:
				// "wp:120|en:3" sets _warPoints to 120 and _energy to 3, leaving the other numbers
				// at -1, which the update treats as not sent.
				case (int)eGuildWarUpdateCommand.PlayerInfoChanged: 
					{
						int _buildingID = buildingID;
						string[] splittedComponents = newValues.Split('|');
						string[] splittedComponent = null;
						int _warPoints = -1;
						int _vehicleID = -1;
						int _weaponID = -1;
						int _inventoryChange = -1;
						int _energy = -1;
						int _vipPoints = -1; 
						int _curTeamChange = -1; 
						int _maxTeamChange = -1; 
						string _vehicleDestroyed = null;
						string _weaponDestroyed = null;
						string _vehiclePartsDestroyed = null;
						string _teamMemberDestroyed = null;
						string _teamMemberDefended = null;
						int len = 0;
						for (int i = 0; i < splittedComponents.Length; i++)
						{
							// Empty pieces, such as one produced by a trailing '|', are skipped
							// without a log line.
							if (string.IsNullOrEmpty(splittedComponents[i])) continue;
							
							splittedComponent = splittedComponents[i].Split(':');
							
							if (splittedComponent.Length == 2 && !string.IsNullOrEmpty(splittedComponent[0]) && !string.IsNullOrEmpty(splittedComponent[1]))
							{
								switch (splittedComponent[0])
								{
								case "wp": _warPoints = Util.Int_TryParse(splittedComponent[1]); break;
								case "vid": _vehicleID = Util.Int_TryParse(splittedComponent[1]); break;
								case "wid": _weaponID = Util.Int_TryParse(splittedComponent[1]); break;
								case "ic": _inventoryChange = Util.Int_TryParse(splittedComponent[1]); break;
								case "en": _energy = Util.Int_TryParse(splittedComponent[1]); break;
								case "vip": _vipPoints = Util.Int_TryParse(splittedComponent[1]); break;
								case "vd": _vehicleDestroyed = splittedComponent[1]; break;
								case "wd": _weaponDestroyed = splittedComponent[1]; break;
								case "vp": _vehiclePartsDestroyed = splittedComponent[1]; break;
								case "vm": _teamMemberDestroyed = splittedComponent[1]; break;
								case "wm": _teamMemberDefended = splittedComponent[1]; break;
								// continue here resumes the for loop, so an unknown key is logged
								// and not counted in len.
								default: Debug.LogError("Can't parse data: UpdateGuildwarInfo - PlayerInfoChanged - " + splittedComponents[i]);
								continue;
								}
								len++;
							}
							else
							{
								Debug.LogError("Can't parse data: UpdateGuildwarInfo - PlayerInfoChanged - " + splittedComponents[i]);
							}
						}
						
						// With no recognised pair, nothing is updated and no callback fires.
						if (len > 0)
						{
							// Both the user's own entries and the shared snapshot are updated. A
							// player present in both lists triggers OnPlayerInfoChanged once per
							// list.
							if (myPlayerInfos != null)
							{
								foreach (GuildWar_PlayerInfo pli in myPlayerInfos)
								{
									if (pli != null && pli.GuildID == gwID && pli.ID == id && pli.BuildingID == _buildingID)
									{
										pli.UpdatePlayerInfo(_buildingID, _warPoints, _vehicleID, _weaponID, _inventoryChange, _curTeamChange, _maxTeamChange, _energy);

										// VIP points are written only when the update carried a
										// value of 0 or more.
										if (_vipPoints >= 0) pli.VIPPoints = _vipPoints;

										if (OnPlayerInfoChanged != null)
										{
											OnPlayerInfoChanged(pli);
										}
									}
								}
							}
							if (actualGuildWar_playerInfos != null)
							{
								for (int i = 0; i < actualGuildWar_playerInfos.Count; i++)
								{
									if (actualGuildWar_playerInfos[i].GuildID == gwID && actualGuildWar_playerInfos[i].ID == id && actualGuildWar_playerInfos[i].BuildingID == _buildingID)
									{
										actualGuildWar_playerInfos[i].UpdatePlayerInfo(_buildingID, _warPoints, _vehicleID, _weaponID, _inventoryChange, _curTeamChange, _maxTeamChange, _energy);
										if (_vipPoints >= 0) actualGuildWar_playerInfos[i].VIPPoints = _vipPoints;

										if (OnPlayerInfoChanged != null)
										{
											OnPlayerInfoChanged(actualGuildWar_playerInfos[i]);
										}
									}
								}
							}
						}
					} break;
				case (int)eGuildWarUpdateCommand.PlayerInfoItemChanged: 
					{
						if (myPlayerInfos != null)
						{
							foreach (GuildWar_PlayerInfo pli in myPlayerInfos)
							{
								// Matching needs guild, player and building IDs to agree, and as
								// with PlayerInfoChanged, each matching entry in either list
								// raises the callback.
								if (pli != null && pli.GuildID == gwID && pli.ID == id && pli.BuildingID == buildingID)
								{
									pli.UpdatePlayerInfoItems(newValues);
									
									if (OnPlayerInfoItemChanged != null)
									{
										OnPlayerInfoItemChanged(pli);
									}
								}
							}
						}
						
						if (actualGuildWar_playerInfos != null)
						{
							for (int i = 0; i < actualGuildWar_playerInfos.Count; i++)
							{
								if (actualGuildWar_playerInfos[i].GuildID == gwID && actualGuildWar_playerInfos[i].ID == id && actualGuildWar_playerInfos[i].BuildingID == buildingID)
								{
									actualGuildWar_playerInfos[i].UpdatePlayerInfoItems(newValues);
									
									if (OnPlayerInfoItemChanged != null)
									{
										OnPlayerInfoItemChanged(actualGuildWar_playerInfos[i]);
									}
								}
							}
						}
					} break;
				case (int)eGuildWarUpdateCommand.NewPlayerInCentralBuilding: 
					{
						if (OnNewPlayerInCentralBuilding != null)
						{
							OnNewPlayerInCentralBuilding();
						}
					} break;
				}
			}
		}


		// Raised once after the whole batch, even when no command changed anything.
		if (OnGuildWarInfoArrived != null)
		{
			OnGuildWarInfoArrived(actualGuildWar_WarInfo, actualGuildWar_guildInfos, actualGuildWar_buildingInfos);
		}
	}

	/// <summary>
	/// Requests one building and its players. For the central building, the user's own guild ID is
	/// sent instead of the given one.
	/// </summary>
	public void GuildWar_GetBuildingInfo(int warID, int guildID, int buildingID)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.GetBuildingInfo);
		ServerCommunication.Instance.AddParams("gid", "" + (buildingID == 0 ? User.Me.GuildID : guildID));
		ServerCommunication.Instance.AddParams("bid", "" + buildingID);
		ServerCommunication.Instance.AddParams("warid", "" + warID);
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_GetBuildingInfoSuccess, OnGuildWar_GetBuildingInfoFailed);
	}

	/// <summary>
	/// Merges the returned players and building into the snapshot. OnBuildingInfoArrived receives
	/// null when the reply has no "bi" section.
	/// </summary>
	public void OnGuildWar_GetBuildingInfoSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;

		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnBuildingInfoFailed != null)
					{
						OnBuildingInfoFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}
				
				isSuccess = true;

				GuildWar_PlayerInfo plInfo = null;
				GuildWar_BuildingInfo biInfo = null;

				if (actualGuildWar_playerInfos == null) actualGuildWar_playerInfos = new List<GuildWar_PlayerInfo>();
				
				Hashtable tempHastTable = null;
				if (hashtableData["pl"] != null)
				{
					tempHastTable = (Hashtable)hashtableData["pl"];
				}
				if (tempHastTable != null)
				{
					// "pl" is a Hashtable whose values are player records. Its keys are not used.
					foreach (object o in tempHastTable.Values)
					{
						plInfo = new GuildWar_PlayerInfo(o as Hashtable);
						AddActualPlayerInfo(plInfo);
					}
				}
				if (hashtableData["bi"] != null)
				{
					biInfo = new GuildWar_BuildingInfo(hashtableData["bi"] as Hashtable);
					AddBuildingInfo(biInfo);
				}

				if (OnBuildingInfoArrived != null)
				{
					OnBuildingInfoArrived(biInfo);
				}				
			}
		}
		
		if (!isSuccess)
		{
			if (OnBuildingInfoFailed != null)
			{
				OnBuildingInfoFailed(-999);
			}
		}
	}

	public void OnGuildWar_GetBuildingInfoFailed(string message)
	{
		Debug.LogError("OnGuildWar_GetBuildingInfoFailed");
		if (OnBuildingInfoFailed != null)
		{
			OnBuildingInfoFailed(-999);
		}
	}

	public void GuildWar_GetPlayerInfo(int playerID, int guildID, int buildingID)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.GetPlayerInfo);
		ServerCommunication.Instance.AddParams("userID2", "" + playerID);
		ServerCommunication.Instance.AddParams("guildID", "" + guildID);
		ServerCommunication.Instance.AddParams("bid", "" + buildingID);
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_GetPlayerInfoSuccess, OnGuildWar_GetPlayerInfoFailed);
	}

	/// <summary>
	/// Success requires a "PlayerInfo" section. Without one, the reply is reported as -999.
	/// </summary>
	public void OnGuildWar_GetPlayerInfoSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;

		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnPlayerInfoFailed != null)
					{
						OnPlayerInfoFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}
				if (hashtableData["PlayerInfo"] != null)
				{
					isSuccess = true;

					GuildWar_PlayerInfo plInfo = new GuildWar_PlayerInfo(hashtableData["PlayerInfo"] as Hashtable);
					AddActualPlayerInfo(plInfo);
					
					if (OnPlayerInfoArrived != null)
					{
						OnPlayerInfoArrived(plInfo);
					}
				}
			}
		}
		
		if (!isSuccess)
		{
			if (OnPlayerInfoFailed != null)
			{
				OnPlayerInfoFailed(-999);
			}
		}
	}

	public void OnGuildWar_GetPlayerInfoFailed(string message)
	{
		Debug.LogError("OnGuildWar_GetPlayerInfoFailed");
		if (OnPlayerInfoFailed != null)
		{
			OnPlayerInfoFailed(-999);
		}
	}

	/// <summary>
	/// Asks the server to simulate a battle against a defender's building. The result is stored in
	/// GuildManager.gameMode.BattleInfo, not in this manager.
	/// </summary>
	public void GuildWar_BattleSim(int userID2, int warID, bool isExtraAttack, int attackerVehicleID, int attackerWeaponID, int defenderBuildingID, int defenderGuildID)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.BattleSim);
		ServerCommunication.Instance.AddParams("uid2", "" + userID2);
		ServerCommunication.Instance.AddParams("warid", "" + warID);
		// The extra-attack flag is sent as "1" or "0".
		ServerCommunication.Instance.AddParams("ex", "" + (isExtraAttack ? "1":"0")); //isExtraAttack
		ServerCommunication.Instance.AddParams("vh", "" + attackerVehicleID);
		ServerCommunication.Instance.AddParams("wp", "" + attackerWeaponID);
		ServerCommunication.Instance.AddParams("bid", "" + defenderBuildingID);
		ServerCommunication.Instance.AddParams("gid", "" + defenderGuildID);
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_BattleSimSuccess, OnGuildWar_BattleSimFailed);
	}

	/// <summary>
	/// Applies any inventory rewards, then hands the result, scenes and start parameters to the
	/// current game mode's battle info before raising OnBattleSimArrived.
	/// </summary>
	public void OnGuildWar_BattleSimSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;

		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnBattleSimFailed != null)
					{
						OnBattleSimFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}

				isSuccess = true;

				if (hashtableData["it"] != null)
				{
					User.Me.Inventory.OnAddRewardSuccess(msg);
				}
				
				if (hashtableData["battleResult"] != null)
				{
					GuildManager.gameMode.BattleInfo.SetResults(hashtableData["battleResult"] as Hashtable);
				}
				
				if (hashtableData["battleInfo"] != null)
				{
					GuildManager.gameMode.BattleInfo.SetScenes(hashtableData["battleInfo"] as ArrayList);
				}
				
				if (hashtableData["playersData"] != null)
				{
					GuildManager.gameMode.BattleInfo.SetStartParams(hashtableData["playersData"] as ArrayList);
				}
				
				if (OnBattleSimArrived != null)
				{
					OnBattleSimArrived();
				}
			}
		}
		
		if (!isSuccess)
		{
			if (OnBattleSimFailed != null)
			{
				// An unusable reply here reports -998, which lets listeners tell it apart from a
				// transport failure (-999).
				OnBattleSimFailed(-998);
			}
		}
	}

	public void OnGuildWar_BattleSimFailed(string message)
	{
		Debug.LogError("OnGuildWar_BattleSimFailed");
		if (OnBattleSimFailed != null)
		{
			OnBattleSimFailed(-999);
		}
	}

	/// <summary>
	/// Sends the consumed items as the string from GetConsumeItemsStr. The handler only applies
	/// rewards and notifies, and leaves the cached building untouched.
	/// </summary>
	public void GuildWar_RepairBuilding(int guildID, int buildingID, DReward items)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.RepairBuilding);
		ServerCommunication.Instance.AddParams("bid", "" + buildingID);
		ServerCommunication.Instance.AddParams("gid", "" + guildID);
		ServerCommunication.Instance.AddParams("items", "" + items.GetConsumeItemsStr());
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_RepairBuildingSuccess, OnGuildWar_RepairBuildingFailed);
	}

	public void OnGuildWar_RepairBuildingSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;
		
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnRepairBuildingFailed != null)
					{
						OnRepairBuildingFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}
				isSuccess = true;

				if (hashtableData["it"] != null)
				{
					User.Me.Inventory.OnAddRewardSuccess(msg);
				}
				
				if (OnRepairBuildingSuccess != null)
				{
					OnRepairBuildingSuccess();
				}
			}
		}

		if (!isSuccess)
		{
			if (OnRepairBuildingFailed != null)
			{
				OnRepairBuildingFailed(-999);
			}
		}
	}

	public void OnGuildWar_RepairBuildingFailed(string message)
	{
		Debug.LogError("OnGuildWar_RepairBuildingFailed");
		if (OnRepairBuildingFailed != null)
		{
			OnRepairBuildingFailed(-999);
		}
	}

	public void GuildWar_RefillEnergy(DReward items)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.RefillEnergy);
		ServerCommunication.Instance.AddParams("items", "" + items.GetConsumeItemsStr());
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_RefillEnergySuccess, OnGuildWar_RefillEnergyFailed);
	}
	
	/// <summary>
	/// Updates the inventory, then writes the returned energy into myPlayerInfos[0] only when "en"
	/// parses as an int.
	/// </summary>
	public void OnGuildWar_RefillEnergySuccess(ResponseMsg msg)
	{
		bool isSuccess = false;

		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnRefillEnergyFailed != null)
					{
						OnRefillEnergyFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}
				isSuccess = true;

				if (hashtableData["it"] != null)
				{
					User.Me.Inventory.OnAddRewardSuccess(msg);
				}
				
				int energy;
				// Requires myPlayerInfos to hold at least one entry for the index-0 read.
				if (myPlayerInfos != null && myPlayerInfos[0] != null && hashtableData["en"] != null && int.TryParse(hashtableData["en"].ToString(), out energy))
				{
					myPlayerInfos[0].Energy = energy;
				}
				
				if (OnRefillEnergySuccess != null)
				{
					OnRefillEnergySuccess();
				}
			}
		}
		
		if (!isSuccess)
		{
			if (OnRefillEnergyFailed != null)
			{
				OnRefillEnergyFailed(-999);
			}
		}
	}

	public void OnGuildWar_RefillEnergyFailed(string message)
	{
		Debug.LogError("OnGuildWar_RefillEnergyFailed");
		if (OnRefillEnergyFailed != null)
		{
			OnRefillEnergyFailed(-999);
		}
	}

	public void GuildWar_ResetAttackTime(int userID2, int guildID, int buildingID, int warID)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.ResetAttackTime);
		ServerCommunication.Instance.AddParams("userID2", "" + userID2);
		ServerCommunication.Instance.AddParams("gid", "" + guildID);
		ServerCommunication.Instance.AddParams("bid", "" + buildingID);
		ServerCommunication.Instance.AddParams("warID", "" + warID);
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_ResetAttackTimeSuccess, OnGuildWar_ResetAttackTimeFailed);
	}

	/// <summary>
	/// On success, the matching cached player's LastAttackTime is set to DateTime.MinValue.
	/// </summary>
	public void OnGuildWar_ResetAttackTimeSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;
		
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnResetAttackTimeFailed != null)
					{
						OnResetAttackTimeFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}
				isSuccess = true;
				
				if (hashtableData["it"] != null)
				{
					User.Me.Inventory.OnAddRewardSuccess(msg);
				}

				if (hashtableData["buildingID"] != null && hashtableData["guildID"] != null && hashtableData["userID2"] != null)
				{
					// The cached player is found by user ID and building ID. "guildID" only has to
					// be present in the reply.
					GuildWar_PlayerInfo plInfo = GetPlayerInfo(Util.Int_TryParse(hashtableData["userID2"].ToString()), Util.Int_TryParse(hashtableData["buildingID"].ToString()));
					if (plInfo != null) plInfo.LastAttackTime = System.DateTime.MinValue;
				}

				if (OnResetAttackTimeSuccess != null)
				{
					OnResetAttackTimeSuccess();
				}
			}
		}
		
		if (!isSuccess)
		{
			if (OnResetAttackTimeFailed != null)
			{
				OnResetAttackTimeFailed(-999);
			}
		}
	}

	public void OnGuildWar_ResetAttackTimeFailed(string message)
	{
		Debug.LogError("OnGuildWar_ResetAttackTimeFailed");
		if (OnResetAttackTimeFailed != null)
		{
			OnResetAttackTimeFailed(-999);
		}
	}

	public void GuildWar_GetBattleLog(long warLogID)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.GetBattleReplay);
		ServerCommunication.Instance.AddParams("wlid", "" + warLogID);
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_GetBattleLogSuccess, OnGuildWar_GetBattleLogFailed);
	}

	/// <summary>
	/// The entire reply Hashtable is handed to GuildWar_BattleReplayData, which reads its own
	/// fields.
	/// </summary>
	public void OnGuildWar_GetBattleLogSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;
		
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnBattleLogFailed != null)
					{
						OnBattleLogFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}

				isSuccess = true;

				GuildWar_BattleReplayData brd = new GuildWar_BattleReplayData(hashtableData);
				if (brd != null && OnBattleLogArrived != null)
				{
					OnBattleLogArrived(brd);
				}
			}
		}

		if (!isSuccess)
		{
			if (OnBattleLogFailed != null)
			{
				OnBattleLogFailed(-999);
			}
		}
	}

	public void OnGuildWar_GetBattleLogFailed(string message)
	{
		Debug.LogError("OnGuildWar_GetBattleLogFailed");
		if (OnBattleLogFailed != null)
		{
			OnBattleLogFailed(-999);
		}
	}

	/// <summary>
	/// Requests log events after lastWarLogEventID. When the cached war differs from the war of the
	/// last merged entry, the cursor restarts at 0 so the new war's log is fetched from the start.
	/// </summary>
	public void GuildWar_GetWarLog()
	{
		if (actualGuildWar_WarInfo != null && actualGuildWar_WarInfo.WarID != lastWarLogWarID) lastWarLogEventID = 0;
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.GetWarLog);
		ServerCommunication.Instance.AddParams("gid", "" + User.Me.GuildID);
		ServerCommunication.Instance.AddParams("maxid", lastWarLogEventID.ToString());
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_GetWarLogSuccess, OnGuildWar_GetWarLogFailed);
	}

	/// <summary>
	/// The reply's data must be an ArrayList of entries. No failure action is raised for a missing
	/// or malformed body, only for transport failures.
	/// </summary>
	public void OnGuildWar_GetWarLogSuccess(ResponseMsg msg)
	{
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			ParseWarLog(msg.data as ArrayList);
		}
	}

	/// <summary>
	/// Merges entries by EventID, skipping any already held, keeps the log sorted by ascending
	/// EventID, and moves both cursors to the newest entry. Example: log [10, 11] plus reply [11,
	/// 12] gives [10, 11, 12], lastWarLogEventID 12.
	/// </summary>
	private void ParseWarLog(ArrayList entries)
	{
		if (warLog == null) warLog = new List<GuildWar_WarLogEntry>();
		if (entries != null)
		{
			GuildWar_WarLogEntry logEntry = null;

			int oldCount = warLog.Count;

			for (int i = 0; i < entries.Count; i++)
			{
				Hashtable hashtableData = entries[i] as Hashtable;
				if (hashtableData != null)
				{
					logEntry = new GuildWar_WarLogEntry(hashtableData);
					// Duplicate check by linear search, so merging grows quadratically with log
					// size.
					if (warLog.Find((GuildWar_WarLogEntry e) => e.EventID == logEntry.EventID) == null)
					{
						warLog.Add(logEntry);
					}
				}
			}

			// Listeners are notified only when at least one new entry was added.
			if (warLog.Count > oldCount)
			{
				warLog.Sort(delegate(GuildWar_WarLogEntry l1, GuildWar_WarLogEntry l2) { return l1.EventID.CompareTo(l2.EventID); });

				if (warLog[warLog.Count - 1] != null)
					lastWarLogWarID = warLog[warLog.Count - 1].WarID;

				if (warLog[warLog.Count - 1] != null)
					lastWarLogEventID = warLog[warLog.Count - 1].EventID;

				if (OnWarLogArrived != null)
				{
					// Listeners receive the live log list itself, so later merges and clears
					// change what they hold.
					OnWarLogArrived(warLog);
				}
			}
		}
	}

	/// <summary>
	/// warID 0 clears the whole log. Otherwise entries are dropped from the front until the first
	/// one belongs to warID. Example: wars [3, 3, 4, 4] with warID 4 give [4, 4]. If warID is
	/// absent, the log is emptied.
	/// </summary>
	public void ClearWarLog(int warID = 0)
	{
		if (warLog != null)
		{
			if (warID == 0)
			{
				warLog.Clear();
			}
			else
			{
				while (warLog.Count != 0 && warLog[0].WarID != warID)
				{
					warLog.RemoveAt(0);
				}
			}
		}
	}

	public void OnGuildWar_GetWarLogFailed(string message)
	{
		Debug.LogError("OnGuildWar_GetWarLogFailed");
		if (OnWarLogFailed != null)
		{
			OnWarLogFailed(-999);
		}
	}

	/// <summary>
	/// Walks the log from newest to oldest within the current war. Among battle entries whose
	/// IntParam1 is the user, it counts those whose IntParam3 is also the user and stops at the
	/// first one that isn't. Other event types are skipped. Example, newest first: match,
	/// non-battle, match, non-match gives 2.
	/// </summary>
	public int GetConsecutiveWins()
	{
		int retVal = 0;
		if (actualGuildWar_WarInfo != null && warLog != null)
		{
			int actualWarID = actualGuildWar_WarInfo.WarID;
			for (int i = warLog.Count - 1; i >= 0 ; i--)
			{
				// Reaching an entry from another war ends the walk, which relies on the log being
				// sorted by event ID.
				if (warLog[i] == null || warLog[i].WarID != actualWarID) break;

				if (warLog[i].EventType == GuildWar_WarLogEntry.eLogType.battle && warLog[i].IntParam1 == User.Me.ID)
				{
					if (warLog[i].IntParam3 == User.Me.ID)
					{
						retVal++;
					}
					else
					{
						break;
					}
				}
			}
		}

		return retVal;
	}

	/// <summary>
	/// Returns the date of the newest battle entry in the current war where IntParam1 is the user,
	/// IntParam2 is userID and IntParam5 is buildingID. Returns DateTime.MinValue when there is
	/// none.
	/// </summary>
	public DateTime GetLastAttackTime(int userID, int buildingID)
	{
		if (actualGuildWar_WarInfo != null && warLog != null)
		{
			int actualWarID = actualGuildWar_WarInfo.WarID;
			for (int i = warLog.Count - 1; i >= 0 ; i--)
			{
				if (warLog[i] == null || warLog[i].WarID != actualWarID) break;

				if (warLog[i].EventType == GuildWar_WarLogEntry.eLogType.battle && 
				    warLog[i].IntParam1 == User.Me.ID && warLog[i].IntParam2 == userID && warLog[i].IntParam5 == buildingID)
				{
					return warLog[i].Date;
				}
			}
		}
		return DateTime.MinValue;
	}

	/// <summary>
	/// The caller's callback travels with the request and comes back as msg.onSuccess in the
	/// success handler.
	/// </summary>
	public void GuildWar_GetMyGuildWarInfo(ResponseMsg.dOnSuccess callback)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.GetMyGuildWarInfo);
		ServerCommunication.Instance.AddParams("gid", User.Me.GuildID.ToString());
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_GetMyGuildWarInfoSuccess, OnGuildWar_GetMyGuildWarInfoFailed, callback);
	}

	/// <summary>
	/// Builds one member record per reply entry, then fills name, rank and guild from the user's
	/// cached guild member list by matching user IDs. Members without a match keep what the reply
	/// gave them.
	/// </summary>
	public void OnGuildWar_GetMyGuildWarInfoSuccess(ResponseMsg msg)
	{
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			List<GuildWar_GuildMember> members = new List<GuildWar_GuildMember>();
			GuildWar_GuildMember member = null;
			ArrayList retArr = msg.data as ArrayList;
			if (retArr != null)
			{
				for (int i = 0; i < retArr.Count; i++)
				{
					Hashtable hashtableData = retArr[i] as Hashtable;
					if (hashtableData != null)
					{
						member = new GuildWar_GuildMember(hashtableData);
						members.Add(member);
					}
				}

				if (members.Count > 0 && User.Me.guildData != null && User.Me.guildData.members != null)
				{
					List<UserInfo> guildMembers = User.Me.guildData.members;
					for (int i = 0; i < members.Count; i++)
					{
						for (int j = 0; j < guildMembers.Count; j++)
						{
							if (members[i].UserID == guildMembers[j].ID)
							{
								members[i].Name = guildMembers[j].Name;
								members[i].GuildRank = guildMembers[j].GuildRank;
								members[i].GuildID = guildMembers[j].GuildID;
								break;
							}
						}
					}
				}

				if (msg.onSuccess != null)
				{
					// The callback is run as a coroutine on GUI_2D and receives the member list as
					// its argument. It is not called when the reply body is not an ArrayList.
					GUI_2D.Instance.StartCoroutine(msg.onSuccess(members));
				}
			}
		}
	}
	
	/// <summary>
	/// Only logs. The caller's callback is never invoked on failure.
	/// </summary>
	public void OnGuildWar_GetMyGuildWarInfoFailed(string message)
	{
		Debug.LogError("OnGuildWar_GetMyGuildWarInfoFailed");
	}

	/// <summary>
	/// Allows only one war-result request at a time. It is set when sending, and every path through
	/// the two handlers clears it, so calls made while it is set are ignored.
	/// </summary>
	bool isGuildwarResultPending = false;

	public void GuildWar_GetWarResult(int warID)
	{
		if (isGuildwarResultPending) return;
		isGuildwarResultPending = true;
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.GetWarResult);
		ServerCommunication.Instance.AddParams("wid", "" + warID);
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_GetWarResultSuccess, OnGuildWar_GetWarResultFailed);
	}

	/// <summary>
	/// On success, the result is stored and announced, then the user's LastWarID is set to -1 and
	/// that user data is queued again with AddGuildWarDataToBulk.
	/// </summary>
	public void OnGuildWar_GetWarResultSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;
		
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnWarResultFailed != null)
					{
						OnWarResultFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					isGuildwarResultPending = false;
					return;
				}
				if (hashtableData["warresult"] != null)
				{
					isSuccess = true;

					lastGuildWar_results = new GuildWar_WarResult(hashtableData["warresult"] as Hashtable);

					if (OnWarResultArrived != null)
					{
						OnWarResultArrived(lastGuildWar_results);
					}

					User.Me.LastWarID = -1;
					User.Me.AddGuildWarDataToBulk();
				}
			}
		}
		
		if (!isSuccess)
		{
			if (OnWarResultFailed != null)
			{
				OnWarResultFailed(-999);
			}
		}

		isGuildwarResultPending = false;
	}

	public void OnGuildWar_GetWarResultFailed(string message)
	{
		Debug.LogError("OnGuildWar_GetWarResultFailed");
		if (OnWarResultFailed != null)
		{
			OnWarResultFailed(-999);
		}
		isGuildwarResultPending = false;
	}

	public void GuildWar_AddGuildItemToGuild(int guildID, DReward items)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.AddGuildItemToGuild);
		ServerCommunication.Instance.AddParams("guildID", "" + guildID);
		ServerCommunication.Instance.AddParams("items", "" + items.GetConsumeItemsStr(false, true));
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_AddGuildItemToGuildSuccess, OnGuildWar_AddGuildItemToGuildFailed);
	}

	/// <summary>
	/// Two error codes also open an info popup for the user before the failure action is raised
	/// with the same code.
	/// </summary>
	public void OnGuildWar_AddGuildItemToGuildSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;
		
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					eErrorCodes errorCodes = (eErrorCodes)int.Parse(hashtableData["error"].ToString());
					if (errorCodes == eErrorCodes.InsufficientResources)
					{
						GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Insufficient resources", "You have no more items from that type."));
					}
					if (errorCodes == eErrorCodes.CantEquipMore)
					{
						GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Item limit reached", "You can use only 3 items from any item type."));
					}

					if (OnAddGuildItemToGuildFailed != null)
					{
						OnAddGuildItemToGuildFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}
				isSuccess = true;

				if (hashtableData["git"] != null)
				{
					// Guild item changes arrive under "git" and go to the guild inventory, not the
					// user's.
					User.Me.guildData.Inventory.OnAddRewardSuccess(msg);
				}

				if (OnAddGuildItemToGuildArrived != null)
				{
					OnAddGuildItemToGuildArrived();
				}
			}
		}
		
		if (!isSuccess)
		{
			if (OnAddGuildItemToGuildFailed != null)
			{
				OnAddGuildItemToGuildFailed(-999);
			}
		}
	}

	public void OnGuildWar_AddGuildItemToGuildFailed(string message)
	{
		Debug.LogError("OnGuildWar_AddGuildItemToGuildFailed");
		if (OnAddGuildItemToGuildFailed != null)
		{
			OnAddGuildItemToGuildFailed(-999);
		}
	}

	public void GuildWar_AddUserItemToBuilding(int guildID, int buildingID, DReward items)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.AddUserItemToBuilding);
		ServerCommunication.Instance.AddParams("guildID", "" + guildID);
		ServerCommunication.Instance.AddParams("buildingID", "" + buildingID);
		ServerCommunication.Instance.AddParams("items", "" + items.GetConsumeItemsStr());
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_AddUserItemToBuildingSuccess, OnGuildWar_AddUserItemToBuildingFailed);
	}

	/// <summary>
	/// The user inventory is updated from "it", then OnAddUserItemToBuildingArrived is raised.
	/// </summary>
	public void OnGuildWar_AddUserItemToBuildingSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;
		
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnAddUserItemToBuildingFailed != null)
					{
						OnAddUserItemToBuildingFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}
				isSuccess = true;

				if (hashtableData["it"] != null)
				{
					User.Me.Inventory.OnAddRewardSuccess(msg);
				}
				
				if (OnAddUserItemToBuildingArrived != null)
				{
					OnAddUserItemToBuildingArrived();
				}
			}
		}
		
		if (!isSuccess)
		{
			if (OnAddUserItemToBuildingFailed != null)
			{
				OnAddUserItemToBuildingFailed(-999);
			}
		}
	}
	
	public void OnGuildWar_AddUserItemToBuildingFailed(string message)
	{
		Debug.LogError("OnGuildWar_AddUserItemToBuildingFailed");
		if (OnAddUserItemToBuildingFailed != null)
		{
			OnAddUserItemToBuildingFailed(-999);
		}
	}

	public void GuildWar_AddGuildItemToBuilding(int guildID, int buildingID, DReward items)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.AddGuildItemToBuilding);
		ServerCommunication.Instance.AddParams("guildID", "" + guildID);
		ServerCommunication.Instance.AddParams("buildingID", "" + buildingID);
		ServerCommunication.Instance.AddParams("items", "" + items.GetConsumeItemsStr(false, true));
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_AddGuildItemToBuildingSuccess, OnGuildWar_AddGuildItemToBuildingFailed);
	}

	/// <summary>
	/// Like AddGuildItemToGuild, the "git" section is applied to the guild inventory.
	/// </summary>
	public void OnGuildWar_AddGuildItemToBuildingSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;
		
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnAddGuildItemToBuildingFailed != null)
					{
						OnAddGuildItemToBuildingFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}
				isSuccess = true;
				
				if (hashtableData["git"] != null)
				{
					User.Me.guildData.Inventory.OnAddRewardSuccess(msg);
				}
				
				if (OnAddGuildItemToBuildingArrived != null)
				{
					OnAddGuildItemToBuildingArrived();
				}
			}
		}
		
		if (!isSuccess)
		{
			if (OnAddGuildItemToBuildingFailed != null)
			{
				OnAddGuildItemToBuildingFailed(-999);
			}
		}
	}
	
	public void OnGuildWar_AddGuildItemToBuildingFailed(string message)
	{
		Debug.LogError("OnGuildWar_AddGuildItemToBuildingFailed");
		if (OnAddGuildItemToBuildingFailed != null)
		{
			OnAddGuildItemToBuildingFailed(-999);
		}
	}

	public void GuildWar_AddUserItemToPlayer(int toUserId, int guildID, DReward items)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.AddUserItemToPlayer);
		ServerCommunication.Instance.AddParams("userID2", "" + toUserId);
		ServerCommunication.Instance.AddParams("guildID", "" + guildID);
		ServerCommunication.Instance.AddParams("items", "" + items.GetConsumeItemsStr());
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_AddUserItemToPlayerSuccess, OnGuildWar_AddUserItemToPlayerFailed);
	}
	
	/// <summary>
	/// Rewards in "it" go to the user's own inventory before OnAddUserItemToPlayerArrived is
	/// raised.
	/// </summary>
	public void OnGuildWar_AddUserItemToPlayerSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;
		
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnAddUserItemToPlayerFailed != null)
					{
						OnAddUserItemToPlayerFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}
				isSuccess = true;

				if (hashtableData["it"] != null)
				{
					User.Me.Inventory.OnAddRewardSuccess(msg);
				}
				if (OnAddUserItemToPlayerArrived != null)
				{
					OnAddUserItemToPlayerArrived();
				}
			}
		}
		
		if (!isSuccess)
		{
			if (OnAddUserItemToPlayerFailed != null)
			{
				OnAddUserItemToPlayerFailed(-999);
			}
		}
	}
	
	public void OnGuildWar_AddUserItemToPlayerFailed(string message)
	{
		Debug.LogError("OnGuildWar_AddUserItemToPlayerFailed");
		if (OnAddUserItemToPlayerFailed != null)
		{
			OnAddUserItemToPlayerFailed(-999);
		}
	}

	/// <summary>
	/// Only the IDs are sent. The success handler then copies the user's Temp... defender IDs into
	/// place, so the caller must set those before calling.
	/// </summary>
	public void GuildWar_SetPlayerDefenders(int buildingID, int vehicleID, int weaponID)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.SetPlayerDefenders);
		ServerCommunication.Instance.AddParams("bid", "" + buildingID);
		ServerCommunication.Instance.AddParams("vid", "" + vehicleID);
		ServerCommunication.Instance.AddParams("wid", "" + weaponID);
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_SetPlayerDefendersSuccess, OnGuildWar_SetPlayerDefendersFailed);
	}
	
	/// <summary>
	/// The returned "bid" decides which pair is committed: 0 commits the central defender IDs, and
	/// any other value commits the regular ones. A reply without "bid" is reported as -999.
	/// </summary>
	public void OnGuildWar_SetPlayerDefendersSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;
		
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnSetPlayerDefendersFailed != null)
					{
						OnSetPlayerDefendersFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}

				if (hashtableData["success"] != null && hashtableData["success"].ToString() == "0")
				{
					if (OnSetPlayerDefendersFailed != null)
					{
						OnSetPlayerDefendersFailed(-1);
					}
					return;
				}

				if (hashtableData["bid"] != null)
				{
					int bid = Util.Int_TryParse(hashtableData["bid"].ToString());
					isSuccess = true;
					
					if (bid == 0)
					{
						User.Me.CentralDefensiveVehicleID = User.Me.TempCentralDefensiveVehicleID;
						User.Me.CentralDefensiveWeaponID = User.Me.TempCentralDefensiveWeaponID;
					}
					else
					{
						User.Me.DefensiveVehicleID = User.Me.TempDefensiveVehicleID;
						User.Me.DefensiveWeaponID = User.Me.TempDefensiveWeaponID;
					}

					if (OnSetPlayerDefendersSuccess != null)
					{
						OnSetPlayerDefendersSuccess();
					}
				}
			}
		}
		
		if (!isSuccess)
		{
			if (OnSetPlayerDefendersFailed != null)
			{
				OnSetPlayerDefendersFailed(-999);
			}
		}
	}
	
	public void OnGuildWar_SetPlayerDefendersFailed(string message)
	{
		Debug.LogError("OnGuildWar_SetPlayerDefendersFailed");
		if (OnSetPlayerDefendersFailed != null)
		{
			OnSetPlayerDefendersFailed(-999);
		}
	}

	public void GuildWar_AttemptConquerCentralBuilding(int warID, int vehicleID, int weaponID)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)eGuildWarCommands.AttemptConquerCentralBuilding);
		ServerCommunication.Instance.AddParams("vid", "" + vehicleID);
		ServerCommunication.Instance.AddParams("gid", "" + User.Me.GuildID);
		ServerCommunication.Instance.AddParams("wid", "" + weaponID);
		ServerCommunication.Instance.AddParams("warid", "" + warID);
		ServerCommunication.Instance.StartGameRequest(OnGuildWar_AttemptConquerCentralBuildingSuccess, OnGuildWar_AttemptConquerCentralBuildingFailed);
	}
	
	/// <summary>
	/// Handles a central-building capture attempt. Errors and success "0" are reported, and
	/// anything else counts as success even when the reply carries no building or player data.
	/// </summary>
	public void OnGuildWar_AttemptConquerCentralBuildingSuccess(ResponseMsg msg)
	{
		bool isSuccess = false;
		
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable hashtableData = msg.data as Hashtable;
			if (hashtableData != null)
			{
				if (hashtableData["error"] != null)
				{
					if (OnConquerCentralBuildingFailed != null)
					{
						OnConquerCentralBuildingFailed(Util.Int_TryParse(hashtableData["error"].ToString()));
					}
					return;
				}

				if (hashtableData["success"] != null && hashtableData["success"].ToString() == "0")
				{
					if (OnConquerCentralBuildingFailed != null)
					{
						OnConquerCentralBuildingFailed(-1);
					}
					return;
				}

				GuildWar_BuildingInfo buildingInfo = null;
				List<GuildWar_PlayerInfo> myDefendersInCenter = new List<GuildWar_PlayerInfo>();

				if (hashtableData["binfo"] != null)
				{
					// Building and player data may be nested under "binfo". When it is, the
					// lookups below read from that inner table.
					hashtableData = (Hashtable)hashtableData["binfo"];
				}

				if (hashtableData["bi"] != null)
				{
					buildingInfo = new GuildWar_BuildingInfo(hashtableData["bi"] as Hashtable);
					AddBuildingInfo(buildingInfo);
				}
				if (hashtableData["pl"] != null)
				{
					Hashtable hashtableDataPlayer = (Hashtable)hashtableData["pl"];
					// Each returned player is merged into the snapshot, collected for the success
					// action, and stored as the user's central entry at myPlayerInfos[1]. With
					// several players, the last one stays there.
					foreach (object o in hashtableDataPlayer.Values)
					{
						GuildWar_PlayerInfo plInfo = new GuildWar_PlayerInfo(o as Hashtable);
						if (plInfo != null)
						{
							AddActualPlayerInfo(plInfo);
							myDefendersInCenter.Add(plInfo);
							if (myPlayerInfos == null) myPlayerInfos = new List<GuildWar_PlayerInfo>();
							// The list is padded with nulls so index 1 exists. An empty list gets
							// a null at index 0.
							if (myPlayerInfos.Count < 1) myPlayerInfos.Add(null);
							if (myPlayerInfos.Count < 2) myPlayerInfos.Add(null);
							myPlayerInfos[1] = plInfo;
							
							if (OnPlayerInfoArrived != null)
							{
								OnPlayerInfoArrived(plInfo);
							}
						}
					}
				}

				isSuccess = true;
				// The Temp central defender IDs are committed here, as in the SetPlayerDefenders
				// success path.
				User.Me.CentralDefensiveVehicleID = User.Me.TempCentralDefensiveVehicleID;
				User.Me.CentralDefensiveWeaponID = User.Me.TempCentralDefensiveWeaponID;
				
				if (OnConquerCentralBuildingSuccess != null)
				{
					OnConquerCentralBuildingSuccess(buildingInfo, myDefendersInCenter);
				}
				// Reports a quest event worth the fixed war points for capturing the middle
				// building.
				QuestSystem.OnEvent(Mission.eType.GW_GetXWarPoint, GameDatas.GUILD_WAR_WARPOINT_FOR_CAPTURING_MIDDLE_BUILDING, true);
			}
		}
		
		if (!isSuccess)
		{
			if (OnConquerCentralBuildingFailed != null)
			{
				OnConquerCentralBuildingFailed(-999);
			}
		}
	}
	
	public void OnGuildWar_AttemptConquerCentralBuildingFailed(string message)
	{
		Debug.LogError("OnGuildWar_AttemptConquerCentralBuildingFailed");
		if (OnConquerCentralBuildingFailed != null)
		{
			OnConquerCentralBuildingFailed(-999);
		}
	}

	/// <summary>
	/// Completion callback for GuildManager.GetGuildData. Only a Guild in the first argument is
	/// stored and announced, and anything else is ignored.
	/// </summary>
	private IEnumerator OnOpponentGuildInfoArrived_IE(params object[] values)
	{
		if (values != null && values.Length > 0 && values[0] != null && values[0] is Guild)
		{
			actualGuildWar_opponentGuildInfo = values[0] as Guild;

			if (OnOpponentGuildInfoArrived != null)
			{
				OnOpponentGuildInfoArrived();
			}
		}
		yield return null;
	}

	/// <summary>
	/// Looks the name up in the user's own guild first, then in the cached opponent guild. An
	/// opponent name gets the guild abbreviation in front, for example "[ABC] Name". Returns an
	/// empty string when the user has no guild data.
	/// </summary>
	public string GetUserNameByID(int userID)
	{
		if (User.Me.guildData != null)
		{
			string name = User.Me.guildData.GetMemberName(userID, true);
			if (string.IsNullOrEmpty(name) && actualGuildWar_opponentGuildInfo != null)
			{
				name = actualGuildWar_opponentGuildInfo.GetMemberName(userID);
				if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(actualGuildWar_opponentGuildInfo.abbrev))
				{
					name = "[" + actualGuildWar_opponentGuildInfo.abbrev + "] " + name;
				}
			}
			return name;
		}

		return string.Empty;
	}

	/// <summary>
	/// Reads the configured leaderboard type from balance data, and any value other than
	/// LEADERBOARD_WINS gives LEADERBOARD_WARPOINTS.
	/// </summary>
	public int GetLeaderboardType()
	{
		int leaderboardType = Balance.Instance.GetGeneralData(217);
		return leaderboardType == LEADERBOARD_WINS ? LEADERBOARD_WINS : LEADERBOARD_WARPOINTS;
	}

	#endregion
}
