/*
 * Keeps three caches keyed by endurance level ID: the player's league, the ranked group list and
 * the time of the last group request. LoadGroup skips a level asked for within RELOAD_TIME and
 * counts requests in flight, which IsGroupLoading reports. The success callback fills the league
 * and ranks, and the failure callback forgets the request time. After a sent score succeeds, the
 * next LoadGroup of that level fetches again at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DradeLix.Enums;
using UnityEngine;

/// <summary>
/// Endurance ("daily showdown") leagues: per endurance level the player's league and the ranking
/// of the player's group, loaded from the server (GAME_GetLeagueScores) at most once a minute per
/// level; a run's score is sent with GAME_SendLeagueScore.
/// </summary>
public class EnduranceManager
{
    /// <summary>
    /// Compared with Time.realtimeSinceStartup, which keeps counting while the game is paused or
    /// timeScale is zero.
    /// </summary>
    public const float RELOAD_TIME = 60f; // chosen: seconds

    private static EnduranceManager _instance = null;

    public static EnduranceManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EnduranceManager();
            }
            return _instance;
        }
    }

    private readonly Dictionary<int, List<RankData>> ranks = new Dictionary<int, List<RankData>>();
    private readonly Dictionary<int, eLeagueID> leagues = new Dictionary<int, eLeagueID>();
    /// <summary>
    /// Start time of the last request per level; a missing entry lets the next LoadGroup go to the
    /// server.
    /// </summary>
    private readonly Dictionary<int, float> loadTimes = new Dictionary<int, float>();
    /// <summary>
    /// Several levels can load at once, so this is a count rather than a flag.
    /// </summary>
    private int loading = 0;

    public bool IsGroupLoading
    {
        get { return loading > 0; }
    }

    public static string GetLeagueName(eLeagueID league)
    {
        string key = "LBL_league_" + league;
        string localized = Localization.Localize(key);
        // With no translation, for example when Localize hands back "LBL_league_bronze" itself,
        // the enum name in capitals, "BRONZE", is shown.
        return string.IsNullOrEmpty(localized) || localized == key ? league.ToString().ToUpper() : localized;
    }

    public static ZZSpriteData.eZZSprite GetLeagueIcon(eLeagueID league)
    {
        ZZSpriteData.eZZSprite sprite;
        // The parse ignores case; when no sprite matches, the enum's default value is returned.
        Enum.TryParse("league_" + league, true, out sprite);
        return sprite;
    }

    public List<RankData> GetRanks(int levelID)
    {
        List<RankData> list;
        // An unloaded level gets a new empty list that is not stored, so adding to it changes
        // nothing.
        return ranks.TryGetValue(levelID, out list) ? list : new List<RankData>();
    }

    public RankData GetMyRank(int levelID)
    {
        foreach (RankData rd in GetRanks(levelID))
        {
            if (rd.isMe)
                return rd;
        }
        // Null until the level is loaded, or when the player is not in the group.
        return null;
    }

    public eLeagueID GetLeagueID(int levelID)
    {
        eLeagueID league;
        return leagues.TryGetValue(levelID, out league) ? league : eLeagueID.bronze;
    }

    public void ResetLoadGroupTimes()
    {
        loadTimes.Clear();
    }

    public void LoadGroup(int levelID)
    {
        float last;
        // For example, a request at 100 s blocks calls at 130 s (30 < 60), and a call at 161 s
        // sends again.
        if (loadTimes.TryGetValue(levelID, out last) && Time.realtimeSinceStartup - last < RELOAD_TIME)
            return;

        // Stamped before sending, so calls made while the request is in flight are skipped too.
        loadTimes[levelID] = Time.realtimeSinceStartup;
        loading++;

        ServerCommunication.Instance.AddParams("cmd", "" + (int)eServerCommands.GAME_GetLeagueScores);
        ServerCommunication.Instance.AddParams("l", levelID + "");
        ServerCommunication.Instance.StartGameRequest(msg => OnGroupLoaded(levelID, msg), error => OnGroupFailed(levelID, error));
    }

    /// <summary>
    /// The reply's data holds "league" and "ranks", a list of {uid, name, av, score}; the list is
    /// in rank order.
    /// </summary>
    private void OnGroupLoaded(int levelID, ResponseMsg msg)
    {
        // Clamped so a count already at zero does not go negative.
        loading = Mathf.Max(0, loading - 1);

        Hashtable ht = msg.data as Hashtable;
        if (ht == null)
            return;

        if (ht["league"] != null)
        {
            // Set before the rows are read, because each RankData takes its league from
            // GetLeagueID for this level.
            leagues[levelID] = (eLeagueID)Util.Int_TryParse(ht["league"].ToString());
        }

        List<RankData> list = new List<RankData>();
        ArrayList rows = ht["ranks"] as ArrayList;
        if (rows != null)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row = rows[i] as Hashtable;
                if (row == null)
                    continue;

                // A missing uid becomes -1. The rank is i + 1, the position in the reply, so a
                // skipped non-table row leaves a gap in the numbering.
                int userID = row["uid"] != null ? Util.Int_TryParse(row["uid"].ToString()) : -1;
                int avatarID = row["av"] != null ? Util.Int_TryParse(row["av"].ToString()) : 0;
                string name = row["name"] != null ? row["name"].ToString() : string.Empty;
                int score = row["score"] != null ? Util.Int_TryParse(row["score"].ToString()) : 0;
                list.Add(new RankData(userID, avatarID, userID == User.ID, i + 1, name, (int)GetLeagueID(levelID), score));
            }
        }
        // Replaces the whole list; the previous one is dropped.
        ranks[levelID] = list;
    }

    private void OnGroupFailed(int levelID, string error)
    {
        loading = Mathf.Max(0, loading - 1);
        // Forgetting the stamp lets the next LoadGroup retry at once instead of waiting out
        // RELOAD_TIME.
        loadTimes.Remove(levelID);
    }

    public void SendScore(int levelID, int score)
    {
        ServerCommunication.Instance.AddParams("cmd", "" + (int)eServerCommands.GAME_SendLeagueScore);
        ServerCommunication.Instance.AddParams("l", levelID + "");
        ServerCommunication.Instance.AddParams("s", score + "");
        // On success the stamp is cleared so the ranking with the new score is fetched; an error
        // is ignored.
        ServerCommunication.Instance.StartGameRequest(msg => { loadTimes.Remove(levelID); }, error => { });
    }
}
