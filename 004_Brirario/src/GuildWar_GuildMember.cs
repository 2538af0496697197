using System.Collections;

/// <summary>
/// A guild member's war statistics, as GetMyGuildWarInfo (6016) returns them: the player info of
/// the war plus the attacks and defences fought and the place in the team (Rank, 1 is top). The
/// reply holds IDs and war data only; GuildWarManager fills name, guild and rank from the guild.
/// </summary>
public class GuildWar_GuildMember : GuildWar_PlayerInfo
{
	public int Rank;
	public int Attacks;
	public int Defends;

	public int UserID
	{
		get { return ID; }
		set { ID = value; }
	}

	public GuildWar_GuildMember()
	{
	}

	public GuildWar_GuildMember(Hashtable ht)
	{
		if (ht != null)
		{
			ID = ht["uid"] != null ? Util.Int_TryParse(ht["uid"].ToString()) : 0;
			WarID = ht["warid"] != null ? Util.Int_TryParse(ht["warid"].ToString()) : 0;
			WarPoints = ht["wp"] != null ? Util.Long_TryParse(ht["wp"].ToString()) : 0;
			Attacks = ht["att"] != null ? Util.Int_TryParse(ht["att"].ToString()) : 0;
			Defends = ht["def"] != null ? Util.Int_TryParse(ht["def"].ToString()) : 0;
			VIPPoints = ht["vip"] != null ? Util.Int_TryParse(ht["vip"].ToString()) : 0;
		}
	}
}
