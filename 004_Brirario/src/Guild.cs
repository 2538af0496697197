using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A guild as the guild commands return it (GUILD_GetGuildData 3020, search 3010, offers 3045):
/// its profile, its members, join requests, token requests and its store (GuildInventory). Lists
/// the record does not carry stay null.
/// </summary>
public class Guild
{
	public int id;
	public string name = string.Empty;
	public string abbrev = string.Empty;
	public string description = string.Empty;
	public string message = string.Empty;
	public int region;
	public long logo;
	public double prestige;
	public int minPrestige;
	public int membersCount;
	public int memberLimit;
	/// <summary>
	/// Place in the guild ranking; int.MaxValue when the guild has none.
	/// </summary>
	public int position = int.MaxValue;
	public int warsWon;
	public int totalWars;
	public int warFrequency;
	public int membershipRequestCount;
	public bool hasApplication;
	/// <summary>
	/// The most coin the guild's store may hold (GuildManager.GetCashLimit).
	/// </summary>
	public int cashLimit;

	public GuildInventory Inventory = new GuildInventory();
	public List<UserInfo> members;
	public List<GuildMembershipRequest> membershipRequests;
	public List<GuildTokenRequest> tokenRequests;

	public Guild(int id, string name, double prestige, int membersCount, int memberLimit, int region, string abbrev, int minPrestige, bool hasApplication, long logo, int position)
	{
		this.id = id;
		this.name = name;
		this.prestige = prestige;
		this.membersCount = membersCount;
		this.memberLimit = memberLimit;
		this.region = region;
		this.abbrev = abbrev;
		this.minPrestige = minPrestige;
		this.hasApplication = hasApplication;
		this.logo = logo;
		this.position = position;
	}

	public Guild(Hashtable ht)
	{
		if (ht == null)
			return;
		id = ht["id"] != null ? Util.Int_TryParse(ht["id"].ToString()) : 0;
		name = ht["n"] != null ? ht["n"].ToString() : string.Empty;
		abbrev = ht["ab"] != null ? ht["ab"].ToString() : string.Empty;
		description = ht["desc"] != null ? ht["desc"].ToString() : string.Empty;
		message = ht["motd"] != null ? ht["motd"].ToString() : string.Empty;
		region = ht["reg"] != null ? Util.Int_TryParse(ht["reg"].ToString()) : 0;
		logo = ht["logo"] != null ? Util.Long_TryParse(ht["logo"].ToString()) : 0;
		prestige = ht["pres"] != null ? Util.Long_TryParse(ht["pres"].ToString()) : 0;
		minPrestige = ht["mp"] != null ? Util.Int_TryParse(ht["mp"].ToString()) : 0;
		membersCount = ht["mc"] != null ? Util.Int_TryParse(ht["mc"].ToString()) : 0;
		memberLimit = ht["ml"] != null ? Util.Int_TryParse(ht["ml"].ToString()) : 0;
		position = ht["pos"] != null ? Util.Int_TryParse(ht["pos"].ToString()) : int.MaxValue;
		warsWon = ht["ww"] != null ? Util.Int_TryParse(ht["ww"].ToString()) : 0;
		totalWars = ht["tw"] != null ? Util.Int_TryParse(ht["tw"].ToString()) : 0;
		warFrequency = ht["wf"] != null ? Util.Int_TryParse(ht["wf"].ToString()) : 0;
		hasApplication = ht["app"] != null && Util.Int_TryParse(ht["app"].ToString()) == 1;
		cashLimit = ht["cl"] != null ? Util.Int_TryParse(ht["cl"].ToString()) : 0;

		if (ht["git"] != null)
			Inventory.FromHashtable(ht["git"] as ArrayList);

		ArrayList al = ht["mem"] as ArrayList;
		if (al != null)
		{
			members = new List<UserInfo>();
			foreach (object o in al)
			{
				Hashtable m = o as Hashtable;
				if (m != null)
					members.Add(new UserInfo(m));
			}
			membersCount = members.Count;
		}
		al = ht["req"] as ArrayList;
		if (al != null)
		{
			membershipRequests = new List<GuildMembershipRequest>();
			foreach (object o in al)
			{
				if (o is Hashtable)
					membershipRequests.Add(new GuildMembershipRequest(o as Hashtable));
			}
			membershipRequestCount = membershipRequests.Count;
		}
		else if (ht["rc"] != null)
		{
			membershipRequestCount = Util.Int_TryParse(ht["rc"].ToString());
		}
		al = ht["tok"] as ArrayList;
		if (al != null)
		{
			tokenRequests = new List<GuildTokenRequest>();
			foreach (object o in al)
			{
				if (o is Hashtable)
					tokenRequests.Add(new GuildTokenRequest(o as Hashtable));
			}
		}
	}

	/// <summary>
	/// True when the player has asked to join this guild and has not been answered yet.
	/// </summary>
	public bool hasMyApplication()
	{
		return hasApplication || GuildManager.myApplications.Contains(id);
	}

	public bool IsUserInGuild(int userID)
	{
		return GetMemberInfo(userID) != null;
	}

	public UserInfo GetMemberInfo(int userID)
	{
		if (members != null)
		{
			for (int i = 0; i < members.Count; i++)
			{
				if (members[i] != null && members[i].ID == userID)
					return members[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The member's name; with includeApplicants also the name of a player asking to join.
	/// </summary>
	public string GetMemberName(int userID, bool includeApplicants = false)
	{
		UserInfo member = GetMemberInfo(userID);
		if (member != null)
			return member.Name;
		if (includeApplicants && membershipRequests != null)
		{
			GuildMembershipRequest request = membershipRequests.Find(r => r != null && r.userID == userID);
			if (request != null)
				return request.name;
		}
		return string.Empty;
	}

	/// <summary>
	/// Wars the guild fights in a week, as the guild record counts them.
	/// </summary>
	public string GetWarFrequencyString()
	{
		return warFrequency > 0 ? warFrequency + " / week" : "-";
	}
}
