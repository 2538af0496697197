using System.Collections;

/// <summary>
/// A player's request to join a guild, as the guild record's request list (3005) carries it: who
/// asks and what they bring.
/// </summary>
public class GuildMembershipRequest
{
	public int id;
	public int userID;
	public string name = string.Empty;
	public int avatarID;
	public int vipPoint;
	public int prestige;
	public int cars;
	public int weapons;

	public GuildMembershipRequest(Hashtable ht)
	{
		if (ht != null)
		{
			id = ht["id"] != null ? Util.Int_TryParse(ht["id"].ToString()) : 0;
			userID = ht["uid"] != null ? Util.Int_TryParse(ht["uid"].ToString()) : 0;
			name = ht["n"] != null ? ht["n"].ToString() : string.Empty;
			avatarID = ht["a"] != null ? Util.Int_TryParse(ht["a"].ToString()) : 0;
			vipPoint = ht["vip"] != null ? Util.Int_TryParse(ht["vip"].ToString()) : 0;
			prestige = ht["pres"] != null ? Util.Int_TryParse(ht["pres"].ToString()) : 0;
			cars = ht["cars"] != null ? Util.Int_TryParse(ht["cars"].ToString()) : 0;
			weapons = ht["weap"] != null ? Util.Int_TryParse(ht["weap"].ToString()) : 0;
		}
	}
}
