/*
 * Parses the outcome of one war from a server Hashtable. Paired "1" and "2" keys hold each side's
 * war points, destroyed buildings and basic guild fields, which are wrapped in Guild objects. An
 * optional list of per-player statistics can then be searched by user ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildWar_WarResult
{
    public int WarID;
    public long WarPoints1;
    public long WarPoints2;
    public int BuildingsDestroyed1;
    public int BuildingsDestroyed2;

    public eWarEndREsason EndResaon;
    public Guild Guild1;
    public Guild Guild2;
    public List<GuildWarEvent_PlayerLog> Players;

    public GuildWar_WarResult(Hashtable ht)
    {
        if (ht != null)
        {
            WarID = ht["WarID"] != null ? Util.Int_TryParse(ht["WarID"].ToString()) : 0;
            WarPoints1 = ht["war_points_1"] != null ? Util.Long_TryParse(ht["war_points_1"].ToString()) : 0;
            WarPoints2 = ht["war_points_2"] != null ? Util.Long_TryParse(ht["war_points_2"].ToString()) : 0;
            BuildingsDestroyed1 = ht["buildings_desrtoyed_1"] != null ? Util.Int_TryParse(ht["buildings_desrtoyed_1"].ToString()) : 0;
            BuildingsDestroyed2 = ht["buildings_desrtoyed_2"] != null ? Util.Int_TryParse(ht["buildings_desrtoyed_2"].ToString()) : 0;

            // Each side's guild is built from its own suffixed keys, falling back to ID 0 and the
            // name "Unknown guild"; remaining Guild arguments are fixed values, and the pres value
            // is passed as a double.
            int guildID = ht["gid1"] != null ? Util.Int_TryParse(ht["gid1"].ToString()) : 0;
            string name = ht["name1"] != null ? ht["name1"].ToString() : "Unknown guild";
            int presID = ht["pres1"] != null ? Util.Int_TryParse(ht["pres1"].ToString()) : 0;
            int regBase = ht["reg1"] != null ? Util.Int_TryParse(ht["reg1"].ToString()) : 0;
            long logoID = ht["logo1"] != null ? Util.Long_TryParse(ht["logo1"].ToString()) : 0;
            Guild1 = new Guild(guildID, name, (double)presID, 0, 0, regBase, string.Empty, 0, false, logoID, 0);

            guildID = ht["gid2"] != null ? Util.Int_TryParse(ht["gid2"].ToString()) : 0;
            name = ht["name2"] != null ? ht["name2"].ToString() : "Unknown guild";
            presID = ht["pres2"] != null ? Util.Int_TryParse(ht["pres2"].ToString()) : 0;
            regBase = ht["reg2"] != null ? Util.Int_TryParse(ht["reg2"].ToString()) : 0;
            logoID = ht["logo2"] != null ? Util.Long_TryParse(ht["logo2"].ToString()) : 0;
            Guild2 = new Guild(guildID, name, (double)presID, 0, 0, regBase, string.Empty, 0, false, logoID, 0);

            // Players stays null when the key is absent, but is an empty list when the key is
            // present and not an ArrayList; non-Hashtable entries are skipped.
            if (ht["Players"] != null)
            {
                Players = new List<GuildWarEvent_PlayerLog>();
                ArrayList al = ht["Players"] as ArrayList;
                if (al != null)
                {
                    foreach (object o in al)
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
    /// Safe to call when Players is null; returns the first player with the ID, or null.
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
