using System;
using System.Collections;

/// <summary>
/// One building of a war, as GetGuildWarInfo (6001, "bi") and GetBuildingInfo (6002) return it:
/// whose it is, its hit points and the items placed on it. Building 0 is the central building,
/// which changes hands when conquered. A destroyed building (HitPoints 0) stands again at
/// RebuildTime. The socket's BuildingInfoChanged and BuildingInfoItemChanged updates change it.
/// </summary>
public class GuildWar_BuildingInfo
{
	public int WarID;
	public int GuildID;
	public int BuildingID;
	public string Name = string.Empty;
	public int HitPoints;
	public int MaxHitPoints;
	public DateTime DestroyTime = DateTime.MinValue;
	public DateTime RebuildTime = DateTime.MinValue;
	public DReward Items = new DReward();

	public GuildWar_BuildingInfo(Hashtable ht)
	{
		if (ht != null)
		{
			WarID = ht["warid"] != null ? Util.Int_TryParse(ht["warid"].ToString()) : 0;
			GuildID = ht["gid"] != null ? Util.Int_TryParse(ht["gid"].ToString()) : 0;
			BuildingID = ht["bid"] != null ? Util.Int_TryParse(ht["bid"].ToString()) : 0;
			Name = ht["name"] != null ? ht["name"].ToString() : string.Empty;
			HitPoints = ht["hp"] != null ? Util.Int_TryParse(ht["hp"].ToString()) : 0;
			MaxHitPoints = ht["mhp"] != null ? Util.Int_TryParse(ht["mhp"].ToString()) : 0;
			DestroyTime = ParseDate(ht["dt"], DestroyTime);
			RebuildTime = ParseDate(ht["rt"], RebuildTime);
			if (ht["it"] != null)
				UpdateBuildingInfoItem(ht["it"].ToString());
		}
	}

	static DateTime ParseDate(object o, DateTime fallback)
	{
		DateTime d;
		if (o != null && DateTime.TryParse(o.ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d))
			return d;
		return fallback;
	}

	public bool IsDestroyed()
	{
		return HitPoints <= 0 && BuildingID != 0;
	}

	/// <summary>
	/// Hit points left, from 0 to 1.
	/// </summary>
	public float GetProgress()
	{
		return MaxHitPoints > 0 ? UnityEngine.Mathf.Clamp01((float)HitPoints / MaxHitPoints) : 0;
	}

	public int GetHealthPercentage()
	{
		return (int)(GetProgress() * 100);
	}

	/// <summary>
	/// Share of the rebuild time still to wait, from 1 when destroyed down to 0 when it stands again.
	/// </summary>
	public float GetDestroyTimeProgress()
	{
		double total = (RebuildTime - DestroyTime).TotalSeconds;
		if (total <= 0)
			return 0;
		double left = (RebuildTime - ServerCommunication.Instance.GetServerTime()).TotalSeconds;
		return UnityEngine.Mathf.Clamp01((float)(left / total));
	}

	public ZZSpriteData.eZZSprite GetActualSprite()
	{
		return GuildWarManager.Instance.GetBuildingSprite(WarID, GuildID, BuildingID);
	}

	/// <summary>
	/// hitPoints is the new value; values holds "key:value" pairs split by '|' (mhp, dt, rt);
	/// guildID is the owner now, which changes only for the central building.
	/// </summary>
	public void UpdateBuildingInfo(int hitPoints, string values, int guildID)
	{
		HitPoints = hitPoints;
		GuildID = guildID;
		if (string.IsNullOrEmpty(values)) return;
		foreach (string pair in values.Split('|'))
		{
			string[] kv = pair.Split(new char[] { ':' }, 2);
			if (kv.Length < 2) continue;
			switch (kv[0])
			{
				case "mhp": MaxHitPoints = Util.Int_TryParse(kv[1]); break;
				case "dt": DestroyTime = ParseDate(kv[1], DestroyTime); break;
				case "rt": RebuildTime = ParseDate(kv[1], RebuildTime); break;
			}
		}
	}

	/// <summary>
	/// "itemID,sp1,sp2,amount;..." replaces the items; an empty string keeps them.
	/// </summary>
	public void UpdateBuildingInfoItem(string itemStr)
	{
		if (string.IsNullOrEmpty(itemStr)) return;
		Items = GuildWar_GuildInfo.ParseItems(itemStr);
	}
}
