using System;
using System.Collections;

/// <summary>
/// A guild cooldown of the player (leaving, token request, battle), as GUILD_GetUserTimers (3027)
/// returns it: the kind and when it runs out, in server time.
/// </summary>
public class GuildTimer
{
	public eGuildTimer type;
	public DateTime expire = DateTime.MinValue;

	public GuildTimer(eGuildTimer type, DateTime expire)
	{
		this.type = type;
		this.expire = expire;
	}

	public GuildTimer(Hashtable ht)
	{
		if (ht != null)
		{
			type = ht["t"] != null ? (eGuildTimer)Util.Int_TryParse(ht["t"].ToString()) : eGuildTimer.leave;
			if (ht["e"] != null)
				DateTime.TryParse(ht["e"].ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out expire);
		}
	}

	public bool Expired()
	{
		return expire <= ServerCommunication.Instance.GetServerTime();
	}
}
