using System.Collections;

/// <summary>
/// One guild of a war, as GetGuildWarInfo (6001, "gi") returns it: name, logo, war points and the
/// guild items in use (Items). The socket's GuildInfoChanged and GuildInfoItemChanged updates
/// change the points and the items.
/// </summary>
public class GuildWar_GuildInfo
{
	public int WarID;
	public int GuildID;
	public string GuildName = string.Empty;
	public long GuildLogo;
	public long WarPoints;
	public DReward Items = new DReward();

	public GuildWar_GuildInfo(Hashtable ht)
	{
		if (ht != null)
		{
			WarID = ht["warid"] != null ? Util.Int_TryParse(ht["warid"].ToString()) : 0;
			GuildID = ht["gid"] != null ? Util.Int_TryParse(ht["gid"].ToString()) : 0;
			GuildName = ht["name"] != null ? ht["name"].ToString() : string.Empty;
			GuildLogo = ht["logo"] != null ? Util.Long_TryParse(ht["logo"].ToString()) : 0;
			WarPoints = ht["wp"] != null ? Util.Long_TryParse(ht["wp"].ToString()) : 0;
			if (ht["it"] != null)
				UpdateGuildInfoItems(ht["it"].ToString());
		}
	}

	public void UpdateGuildInfo(int warPoints)
	{
		WarPoints = warPoints;
	}

	/// <summary>
	/// "itemID,sp1,sp2,amount;..." replaces the items; an empty string keeps them.
	/// </summary>
	public void UpdateGuildInfoItems(string itemStr)
	{
		if (string.IsNullOrEmpty(itemStr)) return;
		Items = ParseItems(itemStr);
	}

	public static DReward ParseItems(string itemStr)
	{
		DReward items = new DReward();
		foreach (string i in itemStr.Split(';'))
		{
			string[] item = i.Split(',');
			if (item.Length > 3)
				items.AddItem(new DItem((eItemID)Util.Int_TryParse(item[0]), Util.Int_TryParse(item[1]), Util.Int_TryParse(item[2])), Util.Int_TryParse(item[3]));
		}
		return items;
	}
}
