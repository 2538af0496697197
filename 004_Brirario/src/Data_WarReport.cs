/*
 * Builds guild war event reports from server Hashtables. GuildWarEvent_WarReport reads an event id
 * and a "wars" list, builds a GuildWarEvent_WarReportEntry from each list element, looks up the
 * event name, and then sorts the entries by war id. Each entry reads its fields from short keys
 * and falls back to zero, an empty string or DateTime.MinValue when a key is absent. GuildRankInfo
 * holds a guild's ranking and maps its rank to a tier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class GuildWarEvent_WarReport
{
    public int EventID;
    public string EventName;

    public List<GuildWarEvent_WarReportEntry> warList = new List<GuildWarEvent_WarReportEntry>();
    
	public GuildWarEvent_WarReport(Hashtable ht)
	{
		if (ht != null)
		{
			EventID = ht["eid"] != null ? Util.Int_TryParse(ht["eid"].ToString()) : 0;
            if (ht["wars"] != null)
            {
                ArrayList al = ht["wars"] as ArrayList;
                for (int i = 0; i < al.Count; i++)
                {
                    // An element that is not a Hashtable becomes null here, so the entry keeps
                    // default field values.
                    GuildWarEvent_WarReportEntry wr = new GuildWarEvent_WarReportEntry(al[i] as Hashtable);
                    warList.Add(wr);
                }
            }

            // The lookup also runs when "eid" was absent and EventID is 0. EventName stays empty
            // when no event data comes back.
            GuildWarEvent_Data eventData = GuildWarEventDatas.GetDatas(EventID);
            EventName = (eventData != null) ? eventData.Name : string.Empty;

            // Sorts in descending order of WarID. For example, ids 5, 9 and 7 end up as 9, 7, 5.
            warList.Sort(delegate (GuildWarEvent_WarReportEntry w1, GuildWarEvent_WarReportEntry w2)
            {
                return w2.WarID.CompareTo(w1.WarID);
            });           
		}
	}
}

public class GuildWarEvent_WarReportEntry
{
    public long WarID;
    public DateTime Date;
    public int WinnerID;

    public int Guild1_ID;
    public int Guild2_ID;

    public string Guild1_Name;
    public string Guild2_Name;

    public string Guild1_Tag;
    public string Guild2_Tag;
    
    public long Guild1_WarPoints;
    public long Guild2_WarPoints;

    public int Guild1_BuildingsDestoryed;
    public int Guild2_BuildingsDestoryed;

    public eGuildWarEvent_EndReason EndReason;

    public GuildWarEvent_WarReportEntry(Hashtable ht)
    {
        if(ht != null)
        {
            WarID = ht["warid"] != null ? Util.Long_TryParse(ht["warid"].ToString()) : 0;
            // DateTime.Parse throws on a malformed date and parses with the invariant culture, so
            // the server's date format must match it.
            Date = ht["dt"] != null ? DateTime.Parse(ht["dt"].ToString(), CultureInfo.InvariantCulture) : DateTime.MinValue;
            WinnerID = ht["wiid"] != null ? Util.Int_TryParse(ht["wiid"].ToString()) : 0;

            Guild1_ID = ht["gid1"] != null ? Util.Int_TryParse(ht["gid1"].ToString()) : 0;
            Guild2_ID = ht["gid2"] != null ? Util.Int_TryParse(ht["gid2"].ToString()) : 0;

            Guild1_Name = ht["gn1"] != null ? ht["gn1"].ToString() : string.Empty;
            Guild2_Name = ht["gn2"] != null ? ht["gn2"].ToString() : string.Empty;

            Guild1_Tag = ht["gt1"] != null ? ht["gt1"].ToString() : string.Empty;
            Guild2_Tag = ht["gt2"] != null ? ht["gt2"].ToString() : string.Empty;

            Guild1_WarPoints = ht["wp1"] != null ? Util.Long_TryParse(ht["wp1"].ToString()) : 0;
            Guild2_WarPoints = ht["wp2"] != null ? Util.Long_TryParse(ht["wp2"].ToString()) : 0;
            
            Guild1_BuildingsDestoryed = ht["bd1"] != null ? Util.Int_TryParse(ht["bd1"].ToString()) : 0;
            Guild2_BuildingsDestoryed = ht["bd2"] != null ? Util.Int_TryParse(ht["bd2"].ToString()) : 0;

            // A missing "er" defaults to 1, not 0. The parsed number is cast to the enum without
            // checking that it names a defined member.
            EndReason = (eGuildWarEvent_EndReason)(ht["er"] != null ? Util.Int_TryParse(ht["er"].ToString()) : 1);
        }
    }
}

public class GuildRankInfo
{
    public readonly int GuildID;

    public readonly string Name;

    /// <summary>
    /// Rank is the only field that can change after construction, and GetTier reads its current
    /// value.
    /// </summary>
    public int Rank;
    public readonly long Points;

    public readonly string Tag;

    public readonly int PrestigePoint;

    public GuildRankInfo(string tag, string name, int rank, long points, int guildID)
    {
        Name = name;
        Rank = rank;
        Tag = tag;
        Points = points;
        GuildID = guildID;
    }

    /// <summary>
    /// Ranks 1, 2 and 3 each get their own tier. Ranks 4–10 give tier 4, 11–50 give 5, 51–100 give
    /// 6, 101–500 give 7, and anything above 500 gives 8. For example, rank 37 gives tier 5, and
    /// rank 0 or a negative rank gives tier 4.
    /// </summary>
    public int GetTier()
    {
        if (Rank == 1) return 1;
        if (Rank == 2) return 2;
        if (Rank == 3) return 3;

        if (Rank <= 10)
            return 4;
        else if (Rank <= 50)
            return 5;
        else if (Rank <= 100)
            return 6;
        else if (Rank <= 500)
            return 7;

        return 8;
    }
}
