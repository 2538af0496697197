/*
 * Parses one war's ID, start and end dates, and the two guild IDs from a server Hashtable, with
 * missing keys left at 0 or MinValue and present dates read by DateTime.Parse in the invariant
 * culture.
 */
using System.Collections;
using System;

public class GuildWar_WarInfo
{
    public int WarID;
    public DateTime StartDate;
    public DateTime EndDate;
    public int GuildID1;
    public int GuildID2;

    public GuildWar_WarInfo(Hashtable ht)
    {
        if (ht != null)
        {
            WarID = ht["warid"] != null ? Util.Int_TryParse(ht["warid"].ToString()) : 0;
            StartDate = ht["startdate"] != null ? System.DateTime.Parse(ht["startdate"].ToString(), System.Globalization.CultureInfo.InvariantCulture) : System.DateTime.MinValue;
            EndDate = ht["enddate"] != null ? System.DateTime.Parse(ht["enddate"].ToString(), System.Globalization.CultureInfo.InvariantCulture) : System.DateTime.MinValue;
            GuildID1 = ht["gid1"] != null ? Util.Int_TryParse(ht["gid1"].ToString()) : 0;
            GuildID2 = ht["gid2"] != null ? Util.Int_TryParse(ht["gid2"].ToString()) : 0;
        }
    }
}
