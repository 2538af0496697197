/*
 * Guild requests are sent and their replies handled here. Each public call goes through Send,
 * which resets the shared ServerCommunication parameters, adds the command number and key/value
 * pairs, and names a handler. Each handler filters the reply through Data, writes the player's
 * guild into User.Me through SetUsersGuild, fires any static Action callbacks, and then runs the
 * caller's dOnSuccess as a coroutine on GUI_2D through Done. State shared across calls lives in
 * static fields: searchGuilds, guildTimers, myApplications and IsUsersGuildInited. A handler can
 * run only after its request's reply arrives, so screens must read these fields from a callback
 * rather than right after calling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DradeLix.Enums;
using UnityEngine;

/// <summary>
/// The player's guild and the guild commands (GUILD_* 3001-3045): reading the player's guild and
/// other guilds, search and offers, creating, joining and leaving, ranks, the profile edits, token
/// requests and the player's guild timers. Replies update User.Me.guildData and tell the screens
/// through the callbacks below; a dOnSuccess gets the Guild (or the list, or the guild ID) as its
/// first value.
/// </summary>
public static class GuildManager
{
	public static GMGuild gameMode;
	public static Brirario.Game.GuildWar.CutSceneManager cutSceneManager;

	/// <summary>
	/// Set to true after the first successful read of the player's own guild. It stays true when
	/// that read shows the player has no guild.
	/// </summary>
	public static bool IsUsersGuildInited = false;
	/// <summary>
	/// Replaced whole on every search reply. A failed reply leaves it an empty list, not null,
	/// because Guilds returns an empty list for a null table.
	/// </summary>
	public static List<Guild> searchGuilds;
	/// <summary>
	/// Null until the first timer reply arrives; each later reply builds a new list.
	/// </summary>
	public static List<GuildTimer> guildTimers;
	/// <summary>
	/// Guilds the player asked to join in this session and did not cancel.
	/// </summary>
	public static HashSet<int> myApplications = new HashSet<int>();

	/// <summary>
	/// Fired after the player's guild is read and after a guild is created, once User.Me.guildData
	/// is set.
	/// </summary>
	public static Action GerUserGuildCallback;
	public static Action SearchGuildFinishedCallback;
	public static Action CreateGuildSuccessCallback;
	public static Action CreateGuildFailedCallback;
	public static Action MessageUpdatedCallback;
	public static Action LeaveGuildCallback;
	public static Action EditGuildCallback;

	/// <summary>
	/// Any value outside the three ranks gives an empty string.
	/// </summary>
	public static string GetRankName(int rank)
	{
		switch ((eGuildRank)rank)
		{
			case eGuildRank.Leader: return "Leader";
			case eGuildRank.Officer: return "Officer";
			case eGuildRank.Member: return "Member";
		}
		return string.Empty;
	}

	/// <summary>
	/// The most coin the player's guild may hold; 0 without a guild.
	/// </summary>
	public static int GetCashLimit()
	{
		return User.Me.guildData != null ? User.Me.guildData.cashLimit : 0;
	}

	/// <summary>
	/// keyValues holds alternating keys and values. A trailing key with no value is dropped because
	/// the loop needs i + 1 to be in range: ("gid", "5", "v") sends only gid=5. ClearParams must
	/// come first because the parameters live on the shared singleton, so values from the previous
	/// request would otherwise be sent again.
	/// </summary>
	static void Send(eServerCommands cmd, RequestFinished req, ResponseMsg.dOnSuccess onSuccess, params string[] keyValues)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", ((int)cmd).ToString());
		for (int i = 0; i + 1 < keyValues.Length; i += 2)
			ServerCommunication.Instance.AddParams(keyValues[i], keyValues[i + 1]);
		ServerCommunication.Instance.StartGameRequest(req, OnRequestFailed, onSuccess);
	}

	/// <summary>
	/// Shared by every request. It closes the loading popup whether or not it was shown, and
	/// neither the handler nor dOnSuccess runs.
	/// </summary>
	static void OnRequestFailed(string error)
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// The reply's data as a table; null when it is missing or carries an error (logged).
	/// </summary>
	static Hashtable Data(ResponseMsg msg)
	{
		// A userID of -1 in the reply counts as a failed reply, just like missing data.
		if (msg == null || msg.userID == -1 || msg.data == null)
			return null;
		Hashtable ht = msg.data as Hashtable;
		if (ht != null && ht["error"] != null)
		{
			Debug.LogError("Guild command failed: " + ht["error"]);
			return null;
		}
		return ht;
	}

	/// <summary>
	/// The values arrive at onSuccess as one object array; the IEnumerator it returns is run on the
	/// GUI_2D instance. Without an onSuccess, nothing happens.
	/// </summary>
	static void Done(ResponseMsg msg, params object[] values)
	{
		if (msg.onSuccess != null)
			GUI_2D.Instance.StartCoroutine(msg.onSuccess(values));
	}

	/// <summary>
	/// Entries that are not tables are skipped. The result is never null, even when ht is null or
	/// has no "guilds" list.
	/// </summary>
	static List<Guild> Guilds(Hashtable ht)
	{
		List<Guild> guilds = new List<Guild>();
		ArrayList al = ht != null ? ht["guilds"] as ArrayList : null;
		if (al != null)
		{
			foreach (object o in al)
			{
				if (o is Hashtable)
					guilds.Add(new Guild(o as Hashtable));
			}
		}
		return guilds;
	}

	#region The player's guild
	public static void GetUsersGuildID(ResponseMsg.dOnSuccess onSuccess)
	{
		Send(eServerCommands.GUILD_UsersGuildID, OnUsersGuildIDArrived, onSuccess);
	}

	/// <summary>
	/// The caller gets 0 when the reply has no "gid". When Data rejects the reply, onSuccess is not
	/// called at all.
	/// </summary>
	static void OnUsersGuildIDArrived(ResponseMsg msg)
	{
		Hashtable ht = Data(msg);
		if (ht != null)
			Done(msg, ht["gid"] != null ? Util.Int_TryParse(ht["gid"].ToString()) : 0);
	}

	/// <summary>
	/// Reads the player's own guild (whichever the server has them in) with the lists asked for.
	/// addTimer also reads the player's guild timers.
	/// </summary>
	public static void GetUsersGuild(bool addMembers, bool addGuests = false, bool addToken = false, bool addTimer = false, bool showLoader = false, ResponseMsg.dOnSuccess onSuccess = null)
	{
		// OnUsersGuildArrived closes this popup unconditionally, so closing does not depend on
		// showLoader.
		if (showLoader)
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Validating>());
		// "my" asks the server for the player's own guild, so no guild ID is sent. The timer read
		// below is a separate request, and its reply may arrive before or after this one.
		Send(eServerCommands.GUILD_GetGuildData, OnUsersGuildArrived, onSuccess, "my", "1",
			"mem", addMembers ? "1" : "0", "req", addGuests ? "1" : "0", "tok", addToken ? "1" : "0");
		if (addTimer)
			GetUserTimers();
	}

	static void OnUsersGuildArrived(ResponseMsg msg)
	{
		// The popup is closed before the reply is checked, so it also closes for an error reply.
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
		Hashtable ht = Data(msg);
		if (ht == null)
			return;
		// A reply without "id" means the player is in no guild, and the player's guild fields are
		// cleared. "myr" is the player's rank in the guild.
		SetUsersGuild(ht["id"] != null ? new Guild(ht) : null, ht["myr"]);
		IsUsersGuildInited = true;
		if (GerUserGuildCallback != null)
			GerUserGuildCallback();
		// dOnSuccess gets the new guildData, which is null when the player has no guild.
		Done(msg, User.Me.guildData);
	}

	/// <summary>
	/// Keeps the lists of the old record that the new one does not carry, so a token-only read
	/// does not drop the members.
	/// </summary>
	static void SetUsersGuild(Guild guild, object myRank)
	{
		Guild old = User.Me.guildData;
		if (guild != null)
		{
			// Lists are carried over only when the guild ID is the same. For example, old record 7
			// has 20 members and a token-only read of guild 7 returns members as null, so the new
			// record keeps the 20 members.
			if (old != null && old.id == guild.id)
			{
				if (guild.members == null) guild.members = old.members;
				if (guild.membershipRequests == null) guild.membershipRequests = old.membershipRequests;
				if (guild.tokenRequests == null) guild.tokenRequests = old.tokenRequests;
			}
			User.Me.guildData = guild;
			User.Me.GuildID = guild.id;
			User.Me.GuildName = guild.name;
			User.Me.GuildTag = guild.abbrev;
			User.Me.GuildLogo = guild.logo;
			// The rank is changed only when the reply carries one. The clearing branch below
			// leaves GuildRank as it was.
			if (myRank != null)
				User.Me.GuildRank = Util.Int_TryParse(myRank.ToString());
			// Once the player is in a guild, their join requests to other guilds no longer count
			// as pending.
			myApplications.Clear();
		}
		else
		{
			User.Me.guildData = null;
			User.Me.GuildID = 0;
			User.Me.GuildName = string.Empty;
			User.Me.GuildTag = string.Empty;
			User.Me.GuildLogo = 0;
		}
	}

	public static void GetUsersGuildInventory(ResponseMsg.dOnSuccess onSuccess)
	{
		// No lists are asked for. The store comes with the guild record itself ("git"), and
		// SetUsersGuild keeps the lists already held.
		GetUsersGuild(false, false, false, false, false, onSuccess);
	}

	public static void GetUserTimers(ResponseMsg.dOnSuccess onSuccess = null)
	{
		Send(eServerCommands.GUILD_GetUserTimers, OnUserTimersArrived, onSuccess);
	}

	static void OnUserTimersArrived(ResponseMsg msg)
	{
		Hashtable ht = Data(msg);
		if (ht == null)
			return;
		guildTimers = new List<GuildTimer>();
		ArrayList al = ht["timers"] as ArrayList;
		if (al != null)
		{
			foreach (object o in al)
			{
				if (o is Hashtable)
					guildTimers.Add(new GuildTimer(o as Hashtable));
			}
		}
		Done(msg, guildTimers);
	}
	#endregion

	#region Other guilds
	public static void GetGuildData(int guildID, bool addMembers, bool addGuests = false, bool addToken = false, ResponseMsg.dOnSuccess onSuccess = null)
	{
		Send(eServerCommands.GUILD_GetGuildData, OnGuildDataArrived, onSuccess, "gid", guildID.ToString(),
			"mem", addMembers ? "1" : "0", "req", addGuests ? "1" : "0", "tok", addToken ? "1" : "0");
	}

	static void OnGuildDataArrived(ResponseMsg msg)
	{
		Hashtable ht = Data(msg);
		if (ht == null || ht["id"] == null)
			return;
		Guild guild = new Guild(ht);
		// Reading the player's own guild by ID also refreshes User.Me, with the same list merge as
		// the own-guild read.
		if (User.Me.guildData != null && User.Me.guildData.id == guild.id)
			SetUsersGuild(guild, ht["myr"]);
		Done(msg, guild);
	}

	/// <summary>
	/// Guilds whose name or tag holds searchString, ordered by orderBy (ascending when orderDir is
	/// 1), count of them from startIdx. The result is in searchGuilds.
	/// </summary>
	public static void SearchForGuild(string searchString, int startIdx, int count, int offset, string orderBy, int orderDir)
	{
		// No dOnSuccess is passed. Screens get the result through searchGuilds and
		// SearchGuildFinishedCallback.
		Send(eServerCommands.GUILD_SearchGuilds, OnSearchGuildArrived, null, "s", searchString, "st", startIdx.ToString(),
			"c", count.ToString(), "off", offset.ToString(), "ob", orderBy, "od", orderDir.ToString());
	}

	static void OnSearchGuildArrived(ResponseMsg msg)
	{
		Hashtable ht = Data(msg);
		searchGuilds = Guilds(ht);
		// This callback fires even when the reply failed, with searchGuilds empty.
		if (SearchGuildFinishedCallback != null)
			SearchGuildFinishedCallback();
	}

	public static void GetOfferedGuilds(ResponseMsg.dOnSuccess onSuccess)
	{
		Send(eServerCommands.GUILD_OfferGuilds, OnOfferedGuildsArrived, onSuccess);
	}

	static void OnOfferedGuildsArrived(ResponseMsg msg)
	{
		Hashtable ht = Data(msg);
		if (ht != null)
			Done(msg, Guilds(ht));
	}
	#endregion

	#region Membership
	public static void CreateGuild(string name, string abbrev, string description, int region, int minPrestige, ResponseMsg.dOnSuccess onSuccess)
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Validating>());
		Send(eServerCommands.GUILD_Create, OnCreateGuildArrived, onSuccess, "n", name, "ab", abbrev, "desc", description,
			"reg", region.ToString(), "mp", minPrestige.ToString());
	}

	static void OnCreateGuildArrived(ResponseMsg msg)
	{
		Hashtable ht = Data(msg);
		if (ht == null || ht["id"] == null)
		{
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
			if (CreateGuildFailedCallback != null)
				CreateGuildFailedCallback();
			return;
		}
		// The creator is given the Leader rank locally. It is passed as an int and read back
		// through ToString in SetUsersGuild.
		SetUsersGuild(new Guild(ht), (int)eGuildRank.Leader);
		User.Me.LastGuildID = User.Me.GuildID;
		User.Me.AddLastGuildIDToBulk();
		if (CreateGuildSuccessCallback != null)
			CreateGuildSuccessCallback();
		if (GerUserGuildCallback != null)
			GerUserGuildCallback();
		Done(msg, User.Me.guildData);
	}

	public static void RequestGuildMembership(int guildID)
	{
		// The ID is added before the reply, so hasMyApplication shows the request as pending at
		// once. OnMembershipRequestArrived removes it again if the server refuses.
		myApplications.Add(guildID);
		Send(eServerCommands.GUILD_RequestMembership, OnMembershipRequestArrived, null, "gid", guildID.ToString());
	}

	public static void CancelRequestGuildMembership(int guildID)
	{
		myApplications.Remove(guildID);
		Send(eServerCommands.GUILD_CancelRequest, OnMembershipRequestArrived, null, "gid", guildID.ToString());
	}

	/// <summary>
	/// A refused request (guild full, prestige too low) is no longer pending.
	/// </summary>
	static void OnMembershipRequestArrived(ResponseMsg msg)
	{
		// The reply is read directly instead of through Data, because Data returns null for error
		// replies, and this handler needs the error reply's "gid".
		Hashtable ht = msg != null ? msg.data as Hashtable : null;
		if (ht != null && ht["error"] != null && ht["gid"] != null)
			myApplications.Remove(Util.Int_TryParse(ht["gid"].ToString()));
	}

	public static void RespondToGuildMembershipRequest(int userID, bool accept)
	{
		// Without a guild record the player has nothing to answer, so nothing is sent.
		if (User.Me.guildData == null)
			return;
		Send(eServerCommands.GUILD_RespondToRequest, OnGuildChanged, null, "gid", User.Me.guildData.id.ToString(),
			"uid", userID.ToString(), "acc", accept ? "1" : "0");
	}

	/// <summary>
	/// Leaves the guild when userID is the player, else removes (kicks) that member.
	/// </summary>
	public static void LeaveGuild(int guildID, int userID)
	{
		// The handler depends on whose ID is given. The player leaving clears their guild state;
		// removing someone else reloads the guild. The cast gives the conditional expression a
		// common delegate type for the two method groups.
		Send(eServerCommands.GUILD_LeaveGuild, userID == User.ID ? (RequestFinished)OnLeaveGuildArrived : OnGuildChanged, null,
			"gid", guildID.ToString(), "uid", userID.ToString());
	}

	static void OnLeaveGuildArrived(ResponseMsg msg)
	{
		if (Data(msg) == null)
			return;
		// Clears the guild fields, sets LastGuildID to -1 and clears the guild chat channels
		// before LeaveGuildCallback runs.
		SetUsersGuild(null, null);
		User.Me.LastGuildID = -1;
		User.Me.AddLastGuildIDToBulk();
		ChatManager.ClearGuildChannels();
		if (LeaveGuildCallback != null)
			LeaveGuildCallback();
	}

	public static void PromoteGuildMember(int rank, int guildID, int userID, int oldRank, string name)
	{
		Send(eServerCommands.GUILD_PromoteMember, OnGuildChanged, null, "gid", guildID.ToString(), "uid", userID.ToString(),
			"rank", rank.ToString(), "orank", oldRank.ToString(), "n", name);
	}

	/// <summary>
	/// After a change to the members, the guild is read again with its members and requests.
	/// </summary>
	static void OnGuildChanged(ResponseMsg msg)
	{
		// Tokens are not asked for. Because the guild ID is unchanged, SetUsersGuild keeps the
		// token list already held.
		if (Data(msg) != null)
			GetUsersGuild(true, true, false, false, false, null);
	}
	#endregion

	#region Profile
	public static void UpdateMOTD(int guildID, string message)
	{
		Send(eServerCommands.GUILD_UpdateMOTD, OnMOTDUpdated, null, "gid", guildID.ToString(), "v", message);
	}

	static void OnMOTDUpdated(ResponseMsg msg)
	{
		Hashtable ht = Data(msg);
		if (ht == null)
			return;
		// The message stored is the one the server echoes back in "v", not the text that was sent.
		if (User.Me.guildData != null && ht["v"] != null)
			User.Me.guildData.message = ht["v"].ToString();
		if (MessageUpdatedCallback != null)
			MessageUpdatedCallback();
	}

	/// <summary>
	/// Each edit sends its value as a string under "v". Numbers such as region, minimum prestige
	/// and logo are converted with ToString first.
	/// </summary>
	public static void UpdateName(int guildID, string name) { Edit(eServerCommands.GUILD_UpdateName, guildID, name); }
	public static void UpdateAbbrevation(int guildID, string abbrev) { Edit(eServerCommands.GUILD_UpdateAbbrev, guildID, abbrev); }
	public static void UpdateDescription(int guildID, string description) { Edit(eServerCommands.GUILD_UpdateDescription, guildID, description); }
	public static void UpdateRegion(int guildID, int region) { Edit(eServerCommands.GUILD_UpdateRegion, guildID, region.ToString()); }
	public static void UpdateMinPrestige(int guildID, int minPrestige) { Edit(eServerCommands.GUILD_UpdateMinPrestige, guildID, minPrestige.ToString()); }
	public static void UpdateBanner(int guildID, long logo) { Edit(eServerCommands.GUILD_UpdateBanner, guildID, logo.ToString()); }

	/// <summary>
	/// Each edit answers with the changed guild record.
	/// </summary>
	static void Edit(eServerCommands cmd, int guildID, string value)
	{
		Send(cmd, OnGuildEdited, null, "gid", guildID.ToString(), "v", value);
	}

	static void OnGuildEdited(ResponseMsg msg)
	{
		Hashtable ht = Data(msg);
		if (ht != null && ht["id"] != null)
			SetUsersGuild(new Guild(ht), ht["myr"]);
		// EditGuildCallback fires whether or not the reply carried a guild record.
		if (EditGuildCallback != null)
			EditGuildCallback();
	}
	#endregion

	#region Token requests
	public static void RequestResource(eItemID itemID, int guildID, int amount)
	{
		Send(eServerCommands.GUILD_RequestResource, OnTokenRequestChanged, null, "gid", guildID.ToString(),
			"itemID", ((int)itemID).ToString(), "am", amount.ToString());
	}

	static void OnTokenRequestChanged(ResponseMsg msg)
	{
		if (Data(msg) != null)
		{
			// A successful token request re-reads the timers, because requests have their own
			// cooldown. It also reloads guild chat.
			GetUserTimers();
			ChatManager.GetChatMessages(eChatChannel.guild);
		}
	}

	/// <summary>
	/// Sends amount of the requested tokens from the player's items to the requester.
	/// </summary>
	public static void SendResource(int guildID, int requestID, int amount)
	{
		Send(eServerCommands.GUILD_SendResource, OnResourceSent, null, "gid", guildID.ToString(),
			"rid", requestID.ToString(), "am", amount.ToString());
	}

	static void OnResourceSent(ResponseMsg msg)
	{
		Hashtable ht = Data(msg);
		if (ht == null)
			return;
		// The player's inventory is updated only when the reply lists items under "it".
		if (ht["it"] != null)
			User.Me.Inventory.OnAddRewardSuccess(msg);
		ChatManager.GetChatMessages(eChatChannel.guild);
	}

	/// <summary>
	/// Takes the tokens a member sent for the player's request; the popup names the sender.
	/// </summary>
	public static void RedeemResource(int guildID, GuildTokenRequest request)
	{
		// The request is marked redeemed before the reply arrives, and the flag is not reset here
		// if the call fails.
		request.redeemed = true;
		// This request is built by hand instead of through Send, because StartGameRequest also
		// gets the request and a reward type. The handler reads the reply's first returned
		// parameter for the popup.
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", ((int)eServerCommands.GUILD_RedeemResource).ToString());
		ServerCommunication.Instance.AddParams("gid", guildID.ToString());
		ServerCommunication.Instance.AddParams("rid", request.id.ToString());
		ServerCommunication.Instance.AddParams("am", request.amount.ToString());
		ServerCommunication.Instance.StartGameRequest(OnResourceRedeemed, OnRequestFailed, null, request, eRewardType.GuildRedeemResource);
	}

	static void OnResourceRedeemed(ResponseMsg msg)
	{
		Hashtable ht = Data(msg);
		if (ht == null)
			return;
		if (ht["it"] != null)
			User.Me.Inventory.OnAddRewardSuccess(msg);
		// The donated-items popup opens only when the reply carries returned parameters.
		if (msg.retParams != null && msg.retParams.Length > 0)
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_MyGuild_ItemsDonatedPopup>(msg.retParams[0]));
	}
	#endregion
}
