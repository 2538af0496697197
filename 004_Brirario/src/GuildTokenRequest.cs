using System.Collections;

/// <summary>
/// A member's request for tokens from the guild (3018), as the guild record's token list (3019)
/// carries it. granterID stays 0 until a member sends the tokens (3017); redeemed turns true once
/// the requester has taken them (3024). name and avatarID are the sender's once sent, the
/// requester's until then.
/// </summary>
public class GuildTokenRequest
{
	public int id;
	public eItemID type;
	public int amount;
	public int requesterID;
	public string name = string.Empty;
	public int avatarID;
	public int granterID;
	public bool redeemed;

	public GuildTokenRequest(Hashtable ht)
	{
		if (ht != null)
		{
			id = ht["id"] != null ? Util.Int_TryParse(ht["id"].ToString()) : 0;
			type = ht["itemID"] != null ? (eItemID)Util.Int_TryParse(ht["itemID"].ToString()) : eItemID.none;
			amount = ht["am"] != null ? Util.Int_TryParse(ht["am"].ToString()) : 0;
			requesterID = ht["rid"] != null ? Util.Int_TryParse(ht["rid"].ToString()) : 0;
			name = ht["n"] != null ? ht["n"].ToString() : string.Empty;
			avatarID = ht["a"] != null ? Util.Int_TryParse(ht["a"].ToString()) : 0;
			granterID = ht["gr"] != null ? Util.Int_TryParse(ht["gr"].ToString()) : 0;
			redeemed = ht["red"] != null && Util.Int_TryParse(ht["red"].ToString()) == 1;
		}
	}
}
