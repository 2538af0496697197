/*
 * Plain data holders for a tournament: its time window, missions, distance, zombie HP bounds,
 * pattern settings and a list of named rank ranges with thresholds.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Pairs a range name with a rank threshold; the constructor overwrites the field initializer for
/// Name.
/// </summary>
public class TournamentRange
{
    public int RankTreshold;

    public string Name = "Silver_2";

    public TournamentRange(string name, int rankTreshold)
    {
        Name = name;
        RankTreshold = rankTreshold;
    }
}
public class TournamentData
{
    public int ID;

    public string Name = "tour1";

    public eTier Tier;

    public List<Mission_PVP> Missions;

    public DateTime StartTime;

    public DateTime EndTime;

    public List<TournamentRange> Ranges;

    public eTier PatternTier;

    public int PatternLevel;

    public int Distance;

    public int MinZombieHP;

    public int MaxZombieHP;

    /// <summary>
    /// Keeps the given list references as they are; PatternTier is not a parameter here and keeps
    /// its default unless it is assigned afterwards.
    /// </summary>
    public TournamentData(int id, string name, eTier tier, List<Mission_PVP> missions, DateTime startTime, DateTime endTime, List<TournamentRange> ranges, int patternLevel, int distance, int minZombieHP, int maxZombieHP)
    {
        ID = id;
        Name = name;
        Tier = tier;
        Missions = missions;
        StartTime = startTime;
        EndTime = endTime;
        Ranges = ranges;
        PatternLevel = patternLevel;
        Distance = distance;
        MinZombieHP = minZombieHP;
        MaxZombieHP = maxZombieHP;
    }
}
