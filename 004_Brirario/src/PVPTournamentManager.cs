/*
 * Holds the data for PVP tournaments: schedule, entry energy, prize figures, missions, the
 * player's standing, and cached top players. Score bands (PVPTournamentRange) map a score to a
 * rank, sub-rank, reward, zombie HP multiplier and pattern tier. Rank prizes
 * (PVPTournamentWinPrize) are looked up by exact rank. Ranges and Rewards start as null after
 * construction and are filled in later, so every lookup returns null until then. Start and end
 * checks compare against server time, not the device clock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PVPTournamentRange
{
	public int Rank;
	public int SubRank;
	public int ScoreLimit;
	public int ZombieHPMultiplier;
	public DReward Reward;
	public eTier PatternTier;
	public int PatternLevel;
	/// <summary>
	/// Not set by the constructor, so it stays 0 until assigned.
	/// </summary>
	public int UserCount;
	public int PrestigePoint;

	public PVPTournamentRange(int rank, int subrank, int scoreLimit, int zombieHPMultiplier, DReward reward, eTier patternTier, int patternLevel, int prestigePoints)
	{
		Rank = rank;
		SubRank = subrank;
		ScoreLimit = scoreLimit;
		ZombieHPMultiplier = zombieHPMultiplier;
		PatternTier = patternTier;
		PatternLevel = patternLevel;
		Reward = reward;
		PrestigePoint = prestigePoints;
	}

	/// <summary>
	/// Compares (Rank, SubRank) in order: for example (2,1) against last (2,3) gives true, and
	/// (3,0) against (2,3) gives false.
	/// </summary>
	public bool IsRewarded(int lastRank, int lastSubRank)
	{
		return Rank < lastRank || (Rank == lastRank && SubRank <= lastSubRank);
	}
}

public class PVPTournamentWinPrize
{
	public int Rank;
	public DReward Reward;

	public PVPTournamentWinPrize(int rank, DReward reward)
	{
		Rank = rank;
		Reward = reward;
	}
}

public class PVPTournamentData
{
	public int ID;
	public string Name = "tour1";
	public string Description = "Description here";
	public List<eTier> Tiers;
	public List<Mission_PVP> Missions;
	public DateTime StartTime;
	public DateTime EndTime;
	public int StartScore;
	public int PricePool;
	public int BigPrize;
	public int Energy;

	public List<PVPTournamentRange> Ranges;
	public List<PVPTournamentWinPrize> Rewards;

	public int UserCurrentPosition;
	public int PlayerCount;
	public float LastScore;
	public int LastPosition;

	public bool IsFirstPlay;
	public bool IsTopPlayerArrived;

	/// <summary>
	/// Replaced by reference in SetTopPlayers; lastTopPlayersTime is only reset here, back to its
	/// initial DateTime.MinValue.
	/// </summary>
	List<PvPPlayer> topPlayers = new List<PvPPlayer>();
	public DateTime lastTopPlayersTime = DateTime.MinValue;


	public PVPTournamentData(int id, string name, string description, List<eTier> tiers, List<Mission_PVP> missions, int startScore, int pricePool, int bigPrize, int energy, DateTime startTime, DateTime endTime)
	{
		ID = id;
		Name = name;
		Description = description;
		Tiers = tiers;
		Missions = missions;
		StartTime = startTime;
		EndTime = endTime;
		StartScore = startScore;
		PricePool = pricePool;
		BigPrize = bigPrize;
		Energy = energy;
		Ranges = null;
		Rewards = null;
	}

	public bool IsEnded()
	{
		// Both this check and IsStarted are inclusive, so a tournament counts as started or ended
		// at the exact boundary time.
		return EndTime <= ServerCommunication.Instance.GetServerTime();
	}

	public bool IsStarted()
	{
		return StartTime <= ServerCommunication.Instance.GetServerTime();
	}

	public int GetSortValue()
	{
		// Start time in whole minutes fits in an int, so the order follows start time.
		return (int)(StartTime.Ticks / TimeSpan.TicksPerMinute) + ID;
	}

	public void ResetTournamentScores()
	{
		PVPSaveData data = User.Me.GetPVPSaveData(ID);
		// Copies the saved score for this tournament ID into LastScore.
		LastScore = data.Score;
	}

	public string GetUserCurrentPositionStr()
	{
		// Zero or a negative position shows the localized unranked label instead of "#n".
		if(UserCurrentPosition <= 0)
			return RC4.Localize("LBL_unranked");
		
		return "#" + Util.FormatCash(UserCurrentPosition, false);
	}

	public void SetTopPlayers(List<PvPPlayer> players)
	{
		topPlayers = players;
	}

	public List<PvPPlayer> GetTopPlayers()
	{
		return topPlayers;
	}

	public void ResetTopPlayersTime()
	{
		lastTopPlayersTime = DateTime.MinValue;
	}

	/// <summary>
	/// Walking backwards returns the highest-index band whose ScoreLimit is at or below score. For
	/// example, with limits 0, 100 and 250, a score of 120 returns the 100 band. A score below
	/// every limit returns null.
	/// </summary>
	public PVPTournamentRange GetTournamentRange(float score)
	{
		if(Ranges != null)
		{
			for(int i = Ranges.Count-1; i >= 0; i--)
			{
				if(Ranges[i].ScoreLimit <= score)
					return Ranges[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the same band as GetTournamentRange and returns the band after it. With limits 0, 100
	/// and 250, a score of 120 returns the 250 band, and a score of 300 returns null because it is
	/// already at the top.
	/// </summary>
	public PVPTournamentRange GetNextTournamentRange(float score)
	{
		if(Ranges != null)
		{
			for(int i = Ranges.Count-1; i >= 0; i--)
			{
				if(Ranges[i].ScoreLimit <= score)
					return (i < Ranges.Count-1)? Ranges[i+1] : null;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the band before the matched one, but at index 0 it returns that band itself, so a
	/// score of 50 with limits 0 and 100 returns the 0 band.
	/// </summary>
	public PVPTournamentRange GetPreviousTournamentRange(float score)
	{
		if(Ranges != null)
		{
			for(int i = Ranges.Count-1; i >= 0; i--)
			{
				if(Ranges[i].ScoreLimit <= score)
					return (i > 0)? Ranges[i-1] : Ranges[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Linear search for an exact rank match, where the first match wins; a rank with no entry
	/// returns null.
	/// </summary>
	public DReward GetReward(int rank)
	{
		if (Rewards == null)
			return null;

		for(int i=0; i<Rewards.Count; ++i)
		{
			if (Rewards[i].Rank == rank)
			{
				return Rewards[i].Reward;
			}
		}

		return null;
	}
}
