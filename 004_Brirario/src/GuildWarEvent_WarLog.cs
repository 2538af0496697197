/*
 * Holds one guild war result between two guilds, built from a Hashtable of values. Each field is
 * read by turning its value into text and parsing it, with a fallback used when the key is absent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;



public class GuildWarEvent_WarLog
{
	public int ID;
	public System.DateTime Date;
	public int GuildID1;
	public int GuildID2;
	public int WarPoints1;
	public int WarPoints2;
	public int BuildingsDestoryed1;
	public int BuildingsDestoryed2;
	public eGuildWarEvent_EndReason EndReason;

	public GuildWarEvent_WarLog()
	{

	}

	/// <summary>
	/// A null table leaves every field at its type default, so EndReason is then 0, while a table
	/// without an "EndReason" key gives 1.
	/// </summary>
	public GuildWarEvent_WarLog(System.Collections.Hashtable ht)
	{
		if (ht != null)
		{
			ID = (ht["ID"] != null) ? Util.Int_TryParse(ht["ID"].ToString()) : 0;
			// Parsed with the invariant culture, so the date text reads the same on any device
			// locale; text DateTime.Parse rejects throws here instead of falling back.
			Date = (ht["Date"] != null) ? System.DateTime.Parse(ht["Date"].ToString(), System.Globalization.CultureInfo.InvariantCulture) : System.DateTime.MinValue;
			GuildID1 = (ht["GuildID1"] != null) ? Util.Int_TryParse(ht["GuildID1"].ToString()) : 0;
			GuildID2 = (ht["GuildID2"] != null) ? Util.Int_TryParse(ht["GuildID2"].ToString()) : 0;
			WarPoints1 = (ht["WarPoints1"] != null) ? Util.Int_TryParse(ht["WarPoints1"].ToString()) : 0;
			WarPoints2 = (ht["WarPoints2"] != null) ? Util.Int_TryParse(ht["WarPoints2"].ToString()) : 0;
			BuildingsDestoryed1 = (ht["BuildingsDestoryed1"] != null) ? Util.Int_TryParse(ht["BuildingsDestoryed1"].ToString()) : 0;
			BuildingsDestoryed2 = (ht["BuildingsDestoryed2"] != null) ? Util.Int_TryParse(ht["BuildingsDestoryed2"].ToString()) : 0;
			EndReason = (eGuildWarEvent_EndReason)((ht["EndReason"] != null) ? Util.Int_TryParse(ht["EndReason"].ToString()) : 1);
		}
	}
}
