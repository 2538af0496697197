/*
 * Hold guild-war event state parsed from server Hashtables: the event's dates and status, a
 * guild's standing with per-player statistics, a rank-sorted leaderboard, and a pair of
 * leaderboard and guild info. Every constructor treats missing keys as defaults. The event info
 * also registers its dates with GuildWarEventDatas and later loads its data object from there by
 * ID. The time checks compare against ServerCommunication.Instance.GetServerTime(), so they follow
 * server time, not the device clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildWarEvent_EventInfo
{
    public int ID;
    public System.DateTime StartDate;
    public System.DateTime EndDate;
    public eGuildWarEvent_Status Status;
    public int CurrentGuildCount;

    private GuildWarEvent_Data data;

    public GuildWarEvent_EventInfo()
    {

    }
        
    /// <summary>
    /// Besides parsing, this registers the dates under ID with GuildWarEventDatas.SetDates, so
    /// constructing from a table has a side effect. DateTime.Parse throws on text it cannot read,
    /// whereas a missing key gives MinValue.
    /// </summary>
    public GuildWarEvent_EventInfo(Hashtable ht)
    {
        if (ht != null)
        {
            ID = ht["ID"] != null ? Util.Int_TryParse(ht["ID"].ToString()) : 0;
            StartDate = ht["StartDate"] != null ? System.DateTime.Parse(ht["StartDate"].ToString(), System.Globalization.CultureInfo.InvariantCulture) : System.DateTime.MinValue;
            EndDate = ht["EndDate"] != null ? System.DateTime.Parse(ht["EndDate"].ToString(), System.Globalization.CultureInfo.InvariantCulture) : System.DateTime.MinValue;
            Status = (eGuildWarEvent_Status)(ht["Status"] != null ? Util.Int_TryParse(ht["Status"].ToString()) : 0);
            CurrentGuildCount = ht["gidcount"] != null ? Util.Int_TryParse(ht["gidcount"].ToString()) : 0;
            GuildWarEventDatas.SetDates(ID, StartDate, EndDate);
        }
    }

    /// <summary>
    /// Loaded lazily by ID on first access and cached; if GetDatas returns null, it is asked again
    /// on the next access.
    /// </summary>
    public GuildWarEvent_Data Data
    {
        get
        {
            if (data == null)
            {
                data = GuildWarEventDatas.GetDatas(ID);
            }

            return data;
        }
    }

    /// <summary>
    /// Active over the half-open interval [StartDate, EndDate): true exactly at StartDate, false
    /// exactly at EndDate.
    /// </summary>
    public bool IsActive()
    {
        return ServerCommunication.Instance.GetServerTime() < EndDate && ServerCommunication.Instance.GetServerTime() >= StartDate;
    }

    /// <summary>
    /// Finished when the status says so, or once server time is past EndDate, unless the status is
    /// waiting_to_finish, which keeps the event unfinished until the server changes it.
    /// </summary>
    public bool IsFinished()
    {
        return Status == eGuildWarEvent_Status.finished || (ServerCommunication.Instance.GetServerTime() > EndDate && Status != eGuildWarEvent_Status.waiting_to_finish);
    }
}

public class GuildWarEvent_GuildInfo
{
    public int GuildID;
    public int WarsPlayed;
    public int WarsWon;
    public long WarsPoints;
    public int GlobalRank;
    public eGuildWarEvent_GuildStatus Status = eGuildWarEvent_GuildStatus.ready;
    public System.DateTime StatusChangedTime;
    public int WarServer;
    public int CurrentRank;

    public List<GuildWarEvent_PlayerLog> Players = new List<GuildWarEvent_PlayerLog>();

    public System.DateTime LastCheckTime = System.DateTime.MinValue;

    public GuildWarEvent_GuildInfo()
    {

    }

    public GuildWarEvent_GuildInfo(Hashtable ht)
    {
        if (ht != null)
        {
            GuildID = ht["GuildID"] != null ? Util.Int_TryParse(ht["GuildID"].ToString()) : 0;
            WarsPlayed = ht["WarsPlayed"] != null ? Util.Int_TryParse(ht["WarsPlayed"].ToString()) : 0;
            WarsWon = ht["WarsWon"] != null ? Util.Int_TryParse(ht["WarsWon"].ToString()) : 0;
            WarsPoints = ht["WarsPoints"] != null ? Util.Long_TryParse(ht["WarsPoints"].ToString()) : 0;
            GlobalRank = ht["GlobalRank"] != null ? Util.Int_TryParse(ht["GlobalRank"].ToString()) : 0;
            // A missing Status key casts the value 1 rather than keeping the field initializer.
            Status = (eGuildWarEvent_GuildStatus)(ht["Status"] != null ? Util.Int_TryParse(ht["Status"].ToString()) : 1);
            StatusChangedTime = ht["StatusChangedTime"] != null ? System.DateTime.Parse(ht["StatusChangedTime"].ToString(), System.Globalization.CultureInfo.InvariantCulture) : System.DateTime.MinValue;
            WarServer = ht["WarServer"] != null ? Util.Int_TryParse(ht["WarServer"].ToString()) : 0;
            CurrentRank = ht["CurrentRank"] != null ? Util.Int_TryParse(ht["CurrentRank"].ToString()) : 0;

            // Entries that are not Hashtables are skipped, so Players can be shorter than the
            // server list.
            if (ht["Players"] != null)
            {
                ArrayList al = ht["Players"] as ArrayList;
                if (al != null)
                {
                    foreach(object o in al)
                    {
                        Hashtable data = o as Hashtable;
                        if (data != null)
                            Players.Add(new GuildWarEvent_PlayerLog(data));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Throttles status polling: false until a caller has set LastCheckTime. After that it is true
    /// once more than 10 s have passed in ready, or more than 5 s in maching or in_war, and always
    /// false for other statuses. This method does not update LastCheckTime.
    /// </summary>
    public bool NeedToCheck()
    {
        if (LastCheckTime != System.DateTime.MinValue)
        {
            switch(Status)
            {
                case eGuildWarEvent_GuildStatus.ready:
                    return (ServerCommunication.Instance.GetServerTime() - LastCheckTime).TotalSeconds > 10;
                case eGuildWarEvent_GuildStatus.maching:
                    return (ServerCommunication.Instance.GetServerTime() - LastCheckTime).TotalSeconds > 5;
                case eGuildWarEvent_GuildStatus.in_war:
                    return (ServerCommunication.Instance.GetServerTime() - LastCheckTime).TotalSeconds > 5;
            }
        }

        return false;
    }

    /// <summary>
    /// Linear search returning the first matching player, or null.
    /// </summary>
    public GuildWarEvent_PlayerLog GetPlayer(int playerID)
    {
        if (Players != null)
        {
            foreach (GuildWarEvent_PlayerLog pl in Players)
            {
                if (pl != null && pl.UserID == playerID)
                {
                    return pl;
                }
            }
        }

        return null;
    }
}

public class GuildWarEvent_Leaderboard
{
    public List<GuildRankInfo> guildInfos = new List<GuildRankInfo>();

    /// <summary>
    /// Each element is cast to Hashtable and its name, tag, guildid, rank and warpoints keys are
    /// read without null checks. The list is then sorted by ascending Rank, so rank 1 comes first.
    /// A null list leaves it empty.
    /// </summary>
    public GuildWarEvent_Leaderboard(ArrayList al)
    {
        guildInfos = new List<GuildRankInfo>();
        if (al != null)
        {
            foreach (object o in al)
            {
                Hashtable data = (Hashtable)o;
                string guildName = data["name"].ToString();
                string guildTag = data["tag"].ToString();
                int guildId = Util.Int_TryParse(data["guildid"].ToString());
                int guildRank = Util.Int_TryParse(data["rank"].ToString());
                long warPoints = Util.Long_TryParse(data["warpoints"].ToString());
                guildInfos.Add(new GuildRankInfo(guildTag, guildName, guildRank, warPoints, guildId));
            }

            guildInfos.Sort(delegate (GuildRankInfo g1, GuildRankInfo g2) { return g1.Rank.CompareTo(g2.Rank); });
        }
    }

    /// <summary>
    /// Returns the first entry with the guild ID, or null.
    /// </summary>
    public GuildRankInfo GetGuildRankInfo(int guildID)
    {
        foreach (GuildRankInfo rank in guildInfos)
        {
            if (rank.GuildID == guildID)
            {
                return rank;
            }
        }

        return null;
    }
}

public class GuildWarEvent_PlayerLog
{
    public int UserID;
    public long WarPoints;
    public int AttackCount;
    public int AttackWon;
    public int DefenseCount;
    public int DefenseWon;
    public int RepairCount;

    public GuildWarEvent_PlayerLog()
    {

    }

    /// <summary>
    /// Any missing key leaves its counter at 0.
    /// </summary>
    public GuildWarEvent_PlayerLog(Hashtable ht)
    {
        if (ht != null)
        {
            UserID = ht["UserID"] != null ? Util.Int_TryParse(ht["UserID"].ToString()) : 0;
            WarPoints = ht["WarPoints"] != null ? Util.Long_TryParse(ht["WarPoints"].ToString()) : 0;
            AttackCount = ht["AttackCount"] != null ? Util.Int_TryParse(ht["AttackCount"].ToString()) : 0;
            AttackWon = ht["AttackWon"] != null ? Util.Int_TryParse(ht["AttackWon"].ToString()) : 0;
            DefenseCount = ht["DefenseCount"] != null ? Util.Int_TryParse(ht["DefenseCount"].ToString()) : 0;
            DefenseWon = ht["DefenseWon"] != null ? Util.Int_TryParse(ht["DefenseWon"].ToString()) : 0;
            RepairCount = ht["RepairCount"] != null ? Util.Int_TryParse(ht["RepairCount"].ToString()) : 0;
        }
    }
}

/// <summary>
/// Groups the global leaderboard with the requesting guild's own standing.
/// </summary>
public class GuildWarEvent_Results
{
    public GuildWarEvent_Leaderboard LeaderBoard;
    public GuildWarEvent_GuildInfo GuildInfo;
}
