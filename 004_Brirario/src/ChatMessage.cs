using System;
using System.Collections;

/// <summary>
/// One chat line of a channel, as the chat commands (3025/3026) return it and as the local history
/// file keeps it: id, type, text, sender and the sender's guild.
/// </summary>
public class ChatMessage
{
	public long id;
	public eChatMessageType type = eChatMessageType.normal;
	public string message = string.Empty;
	public int userID;
	public string userName = string.Empty;
	public int avatarID;
	public int guildID;
	public DateTime date = DateTime.MinValue;

	public ChatMessage()
	{
	}

	/// <summary>
	/// Reads a server record or a saved one; a missing key keeps its default.
	/// </summary>
	public ChatMessage(Hashtable ht)
	{
		if (ht != null)
		{
			id = ht["id"] != null ? Util.Long_TryParse(ht["id"].ToString()) : 0;
			type = ht["t"] != null ? (eChatMessageType)Util.Int_TryParse(ht["t"].ToString()) : eChatMessageType.normal;
			message = ht["m"] != null ? ht["m"].ToString() : string.Empty;
			userID = ht["uid"] != null ? Util.Int_TryParse(ht["uid"].ToString()) : 0;
			userName = ht["n"] != null ? ht["n"].ToString() : string.Empty;
			avatarID = ht["a"] != null ? Util.Int_TryParse(ht["a"].ToString()) : 0;
			guildID = ht["gid"] != null ? Util.Int_TryParse(ht["gid"].ToString()) : 0;
			if (ht["d"] != null)
				DateTime.TryParse(ht["d"].ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date);
		}
	}

	/// <summary>
	/// The same keys the constructor reads, so a saved history loads back unchanged.
	/// </summary>
	public Hashtable ToHashtable()
	{
		Hashtable ht = new Hashtable();
		ht["id"] = id.ToString();
		ht["t"] = ((int)type).ToString();
		ht["m"] = message;
		ht["uid"] = userID.ToString();
		ht["n"] = userName;
		ht["a"] = avatarID.ToString();
		ht["gid"] = guildID.ToString();
		ht["d"] = date.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		return ht;
	}
}
