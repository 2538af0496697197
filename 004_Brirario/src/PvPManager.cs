using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DradeLix.Enums;
using UnityEngine;

/// <summary>
/// PvP tournaments: the tournament list (balance section "pvp"), the opponent raced and the mode,
/// rank names and looks, and the PvP commands (GAME_PVP_* 1014-1023): opponents to race, the
/// player's run and its score, top players and positions. The player's score and best rank live
/// in their PVPSaveData; a run's score is added there when it is sent.
/// </summary>
public static class PvPManager
{
	/// <summary>
	/// Top players and positions are read again at most this often unless reset.
	/// </summary>
	public const float REFRESH_SECONDS = 60f; // chosen: seconds

	public static List<PVPTournamentData> tournaments = new List<PVPTournamentData>();
	public static PvPPlayer selectedOpponent;
	public static GMPvP gameMode;

	public static bool NeedToShowScoreChange;
	/// <summary>
	/// The score that reached a new best rank (0 when none waits to be shown); with it, whether
	/// that rank's reward is still to be given.
	/// </summary>
	public static int NeedToHandleLevelUpScore;
	public static bool NeedToHandleLevelUpAddReward;

	public static Action<PVPTournamentData> OnPVPEndSuccess;
	public static Action<int> OnPVPEndFailed;

	static DateTime lastPositionTime = DateTime.MinValue;

	static readonly string[] RANK_NAMES = { "Bronze", "Silver", "Gold", "Platinum", "Diamond", "Champion" };
	static readonly Color[] RANK_COLORS = {
		new Color(0.80f, 0.50f, 0.20f), new Color(0.75f, 0.75f, 0.75f), new Color(1.00f, 0.84f, 0.00f),
		new Color(0.60f, 0.90f, 0.90f), new Color(0.70f, 0.85f, 1.00f), new Color(1.00f, 0.30f, 0.30f) };

	#region Tournaments
	/// <summary>
	/// Reads the balance's pvp section: "tournaments|ranges|prizes", each a ';' list of '#' fields.
	/// A tournament is id#name#description#tiers#missions#startScore#pricePool#bigPrize#energy#start#end
	/// (tiers and mission types ','-separated, times "yyyy-MM-dd HH:mm:ss"); a range is
	/// tournamentID#rank#subRank#scoreLimit#zombieHPMultiplier#patternTier#patternLevel#prestige#itemID#amount;
	/// a prize is tournamentID#rank#itemID#amount. Ranges are kept in ascending score order.
	/// </summary>
	public static bool LoadBalance(string section)
	{
		List<PVPTournamentData> loaded = new List<PVPTournamentData>();
		string[] parts = section.Split('|');
		foreach (string record in parts[0].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] f = record.Split('#');
			if (f.Length < 11)
				continue;
			List<eTier> tiers = new List<eTier>();
			foreach (string t in f[3].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				tiers.Add((eTier)Util.Int_TryParse(t));
			List<Mission_PVP> missions = new List<Mission_PVP>();
			foreach (string m in f[4].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				missions.Add(new Mission_PVP((Mission_PVP.eType)Util.Int_TryParse(m)));
			PVPTournamentData td = new PVPTournamentData(Util.Int_TryParse(f[0]), f[1], f[2], tiers, missions,
				Util.Int_TryParse(f[5]), Util.Int_TryParse(f[6]), Util.Int_TryParse(f[7]), Util.Int_TryParse(f[8]),
				ParseDate(f[9]), ParseDate(f[10]));
			td.Ranges = new List<PVPTournamentRange>();
			td.Rewards = new List<PVPTournamentWinPrize>();
			loaded.Add(td);
		}
		if (parts.Length > 1)
		{
			foreach (string record in parts[1].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] f = record.Split('#');
				PVPTournamentData td = f.Length >= 10 ? loaded.Find(t => t.ID == Util.Int_TryParse(f[0])) : null;
				if (td != null)
					td.Ranges.Add(new PVPTournamentRange(Util.Int_TryParse(f[1]), Util.Int_TryParse(f[2]), Util.Int_TryParse(f[3]),
						Util.Int_TryParse(f[4]), Reward(f[8], f[9]), (eTier)Util.Int_TryParse(f[5]), Util.Int_TryParse(f[6]), Util.Int_TryParse(f[7])));
			}
		}
		if (parts.Length > 2)
		{
			foreach (string record in parts[2].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] f = record.Split('#');
				PVPTournamentData td = f.Length >= 4 ? loaded.Find(t => t.ID == Util.Int_TryParse(f[0])) : null;
				if (td != null)
					td.Rewards.Add(new PVPTournamentWinPrize(Util.Int_TryParse(f[1]), Reward(f[2], f[3])));
			}
		}
		foreach (PVPTournamentData td in loaded)
			td.Ranges.Sort((a, b) => a.ScoreLimit.CompareTo(b.ScoreLimit));
		tournaments = loaded;
		return loaded.Count > 0;
	}

	static DateTime ParseDate(string s)
	{
		DateTime d;
		return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
	}

	static DReward Reward(string itemID, string amount)
	{
		int am = Util.Int_TryParse(amount);
		if (am <= 0)
			return null;
		return new DReward(new Dictionary<DItem, int> { { new DItem((eItemID)Util.Int_TryParse(itemID)), am } });
	}

	public static PVPTournamentData GetTournamentData(int id)
	{
		return tournaments != null ? tournaments.Find(t => t.ID == id) : null;
	}

	public static Material GetTournamentImage(int id)
	{
		return Resources.Load<Material>("pvp_tournament_" + id);
	}

	public static DateTime GetServerTime()
	{
		return ServerCommunication.Instance.GetServerTime();
	}

	/// <summary>
	/// Any reply brings the server time; this asks for one.
	/// </summary>
	public static void UpdateServerTime()
	{
		Send(eServerCommands.GAME_GetServerTime, OnNothing);
	}
	#endregion

	#region Ranks
	public static string GetRankName(int rank, int subRank)
	{
		return RANK_NAMES[Mathf.Clamp(rank, 0, RANK_NAMES.Length - 1)] + " " + GetSubRankName(subRank);
	}

	public static string GetSubRankName(int subRank)
	{
		return Util.FormatRomanNumber(subRank);
	}

	public static Color GetRankColor(int rank)
	{
		return RANK_COLORS[Mathf.Clamp(rank, 0, RANK_COLORS.Length - 1)];
	}

	public static ZZSpriteData.eZZSprite GetRankSprite(int rank)
	{
		return ZZSpriteData.eZZSprite.icon_pvp_badge;
	}
	#endregion

	#region Opponents
	static void Send(eServerCommands cmd, RequestFinished req, params string[] keyValues)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", ((int)cmd).ToString());
		for (int i = 0; i + 1 < keyValues.Length; i += 2)
			ServerCommunication.Instance.AddParams(keyValues[i], keyValues[i + 1]);
		ServerCommunication.Instance.StartGameRequest(req, OnFailed);
	}

	static void OnFailed(string error)
	{
		Debug.LogError("PvP command failed: " + error);
	}

	static void OnNothing(ResponseMsg msg)
	{
	}

	static List<PvPPlayer> Players(ResponseMsg msg, string key, PVPTournamentData td)
	{
		List<PvPPlayer> players = new List<PvPPlayer>();
		Hashtable ht = msg != null ? msg.data as Hashtable : null;
		ArrayList al = ht != null ? ht[key] as ArrayList : null;
		if (al != null)
		{
			foreach (object o in al)
			{
				if (!(o is Hashtable))
					continue;
				PvPPlayer p = new PvPPlayer(o as Hashtable);
				PVPTournamentRange range = td != null ? td.GetTournamentRange(p.Score) : null;
				if (range != null)
				{
					p.Rank = range.Rank;
					p.SubRank = range.SubRank;
				}
				players.Add(p);
			}
		}
		return players;
	}

	/// <summary>
	/// Asks for recorded runs of this tournament's mission type to race; the open arena screens
	/// get them.
	/// </summary>
	public static void LoadOpponents(int tournamentID, Mission_PVP.eType missionType)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", ((int)eServerCommands.GAME_PVP_LoadOpponents).ToString());
		ServerCommunication.Instance.AddParams("t", tournamentID.ToString());
		ServerCommunication.Instance.AddParams("mt", ((int)missionType).ToString());
		ServerCommunication.Instance.StartGameRequest(OnOpponentsArrived, OnFailed, null, tournamentID);
	}

	static void OnOpponentsArrived(ResponseMsg msg)
	{
		PVPTournamentData td = GetTournamentData(msg.GetIntParam(0));
		List<PvPPlayer> players = Players(msg, "op", td);
		if (players.Count == 0)
			return;
		GUI_PVP_ChooseOpponent choose = GUI_2D.Instance.Get<GUI_PVP_ChooseOpponent>();
		if (choose != null && players.Count >= 3)
			choose.SetOpponents(players);
		GUI_PVP_ArenaInfo arena = GUI_2D.Instance.Get<GUI_PVP_ArenaInfo>();
		if (arena != null)
			arena.SetOpponents(players[UnityEngine.Random.Range(0, players.Count)]);
		GUI_PVP_ArenaInfo_Race race = UnityEngine.Object.FindObjectOfType<GUI_PVP_ArenaInfo_Race>();
		if (race != null)
			race.SetOpponents(players);
	}

	public static PvPPlayer GetRandomPlayerForUser(GMPvP gm, List<PvPPlayer> players)
	{
		if (players == null || players.Count == 0)
			return null;
		PvPPlayer player = players[UnityEngine.Random.Range(0, players.Count)];
		SetUpPlayerForUser(gm, player);
		return player;
	}

	/// <summary>
	/// Readies the race against player: the road of the player's own rank band and the winning
	/// helper of their save.
	/// </summary>
	public static void SetUpPlayerForUser(GMPvP gm, PvPPlayer player)
	{
		if (gm == null || player == null)
			return;
		PVPSaveData save = User.Me.GetPVPSaveData(gm.tournamentData.ID);
		player.WinningHelper = save.WinningHelper;
		PVPTournamentRange range = gm.tournamentData.GetTournamentRange(save.Score);
		if (range != null)
			gm.SetPattern(range.PatternTier, range.PatternLevel);
	}
	#endregion

	#region Score
	/// <summary>
	/// Adds the run's points to the player's tournament score (never below zero), notes a new best
	/// rank, stores the save and sends the run with its timeline for others to race.
	/// </summary>
	public static void SendMyLastScore(int tournamentID, Mission_PVP.eType missionType, float missionScore, DVehicle vehicle, DWeapon weapon, List<DPart> parts, int avatarID, int pvpScore, string timelineJson)
	{
		PVPTournamentData td = GetTournamentData(tournamentID);
		PVPSaveData save = User.Me.GetPVPSaveData(tournamentID);
		save.Score = Mathf.Max(0f, save.Score + pvpScore);
		save.IsPlayed = true;
		if (td != null)
		{
			PVPTournamentRange range = td.GetTournamentRange(save.Score);
			if (range != null && !range.IsRewarded(save.MaxRank, save.MaxSubRank))
			{
				save.MaxRank = range.Rank;
				save.MaxSubRank = range.SubRank;
				NeedToHandleLevelUpScore = (int)save.Score;
				NeedToHandleLevelUpAddReward = true;
			}
		}
		NeedToShowScoreChange = true;
		User.Me.SetPVPSaveData(tournamentID, save);

		string partStr = string.Empty;
		if (parts != null)
		{
			foreach (DPart p in parts)
				partStr += (partStr.Length > 0 ? "#" : string.Empty) + p.PartID;
		}
		Send(eServerCommands.GAME_PVP_SendScore, OnNothing, "t", tournamentID.ToString(), "mt", ((int)missionType).ToString(),
			"ms", missionScore.ToString(), "sc", save.Score.ToString(), "a", avatarID.ToString(), "n", User.Me.Name,
			"gt", User.Me.GuildTag ?? string.Empty, "vip", User.Me.Inventory.Get(eItemID.vipPoint).ToString(),
			"vd", vehicle != null ? vehicle.VehicleID + "#" + vehicle.evolveLevel + "#" + vehicle.fuelLevel + "#" + vehicle.armorLevel : string.Empty,
			"wd", weapon != null ? weapon.PartID + "#" + weapon.evolveLevel + "#" + weapon.damageLevel + "#" + weapon.reloadLevel : string.Empty,
			"vp", partStr, "tl", timelineJson);
	}
	#endregion

	#region Standings
	public static void ResetLastPositionTime()
	{
		lastPositionTime = DateTime.MinValue;
	}

	/// <summary>
	/// The player's place and the player count in each tournament (UserCurrentPosition,
	/// PlayerCount).
	/// </summary>
	public static void GetPVPPositions()
	{
		if ((DateTime.Now - lastPositionTime).TotalSeconds < REFRESH_SECONDS)
			return;
		lastPositionTime = DateTime.Now;
		Send(eServerCommands.GAME_PVP_GetPositions, OnPositionsArrived);
	}

	static void OnPositionsArrived(ResponseMsg msg)
	{
		Hashtable ht = msg != null ? msg.data as Hashtable : null;
		ArrayList al = ht != null ? ht["pos"] as ArrayList : null;
		if (al == null)
			return;
		foreach (object o in al)
		{
			Hashtable p = o as Hashtable;
			PVPTournamentData td = p != null && p["t"] != null ? GetTournamentData(Util.Int_TryParse(p["t"].ToString())) : null;
			if (td == null)
				continue;
			td.UserCurrentPosition = p["pos"] != null ? Util.Int_TryParse(p["pos"].ToString()) : 0;
			td.PlayerCount = p["pc"] != null ? Util.Int_TryParse(p["pc"].ToString()) : 0;
		}
		GUI_PVP pvp = GUI_2D.Instance.Get<GUI_PVP>();
		GUI_PVP_ArenaListPage list = pvp != null ? pvp.GetManager.GetTab(0).Page as GUI_PVP_ArenaListPage : null;
		if (list != null)
		{
			list.RefreshPositions();
			list.RefreshPlayerCount();
		}
		GUI_PVP_ArenaInfo arena = GUI_2D.Instance.Get<GUI_PVP_ArenaInfo>();
		GUI_PVP_ArenaInfo_RacePage race = arena != null ? arena.GetManager.GetTab(0).Page as GUI_PVP_ArenaInfo_RacePage : null;
		if (race != null)
		{
			race.RefreshPositions();
			race.RefreshPlayerCount();
		}
	}

	/// <summary>
	/// Reads the top players of every tournament whose list is older than REFRESH_SECONDS.
	/// </summary>
	public static void UpdateTopPlayers()
	{
		foreach (PVPTournamentData td in tournaments)
			GetTopPlayers(td, td.Rewards != null ? Mathf.Max(10, td.Rewards.Count) : 10);
	}

	public static void GetTopPlayers(PVPTournamentData td, int count)
	{
		if (td == null || (DateTime.Now - td.lastTopPlayersTime).TotalSeconds < REFRESH_SECONDS)
			return;
		td.lastTopPlayersTime = DateTime.Now;
		RequestTopPlayers(td, count, false);
	}

	/// <summary>
	/// The final standings of an ended tournament; OnPVPEndSuccess or OnPVPEndFailed tells the
	/// result.
	/// </summary>
	public static void GetTopPlayersPVPEnded(PVPTournamentData td, int count)
	{
		RequestTopPlayers(td, count, true);
	}

	static void RequestTopPlayers(PVPTournamentData td, int count, bool ended)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", ((int)eServerCommands.GAME_PVP_GetTopPlayers).ToString());
		ServerCommunication.Instance.AddParams("t", td.ID.ToString());
		ServerCommunication.Instance.AddParams("c", count.ToString());
		ServerCommunication.Instance.StartGameRequest(OnTopPlayersArrived, ended ? (Action<string>)OnTopPlayersEndedFailed : OnFailed, null, td.ID, ended ? 1 : 0);
	}

	static void OnTopPlayersArrived(ResponseMsg msg)
	{
		PVPTournamentData td = GetTournamentData(msg.GetIntParam(0));
		bool ended = msg.GetIntParam(1) == 1;
		if (td == null)
			return;
		Hashtable ht = msg.data as Hashtable;
		if (ht == null || ht["error"] != null)
		{
			if (ended && OnPVPEndFailed != null)
				OnPVPEndFailed(ht != null ? Util.Int_TryParse(ht["error"].ToString()) : -1);
			return;
		}
		td.SetTopPlayers(Players(msg, "tp", td));
		td.IsTopPlayerArrived = true;
		if (ended)
		{
			if (OnPVPEndSuccess != null)
				OnPVPEndSuccess(td);
			return;
		}
		GUI_PVP_ArenaInfo arena = GUI_2D.Instance.Get<GUI_PVP_ArenaInfo>();
		GUI_PVP_ArenaInfo_TopPlayersPage page = arena != null ? arena.GetManager.GetTab(1).Page as GUI_PVP_ArenaInfo_TopPlayersPage : null;
		if (page != null)
			page.RefreshPlayers();
	}

	static void OnTopPlayersEndedFailed(string error)
	{
		if (OnPVPEndFailed != null)
			OnPVPEndFailed(-1);
	}
	#endregion
}
