/*
 * Guild war event result message whose icon comes from the event's data. Its read flow fetches the
 * event results for the player's guild, shows them and then marks the message read. Success and
 * failure each unsubscribe both handlers before continuing, and failure still marks the message
 * read after closing the validating screen.
 */
using System.Collections;

public class ServerMessage_GuildWarEventEnded : ServerMessage
{
	public int EventID;

	public ServerMessage_GuildWarEventEnded()
	{}

	public ServerMessage_GuildWarEventEnded(Hashtable ht, ZZSpriteData.eZZSprite sprite, bool isShowable = false) : base(ht, sprite, isShowable)
	{
		RewardType = eRewardType.ReadMessageEventEnded;
		if (ht != null)
		{
			EventID = ht["p1"] != null ? (ht["p1"].ToString()).Int_TryParse() : 0;
		}
	}
	
	public override ZZSpriteData.eZZSprite GetSprite()
	{
		// Without data for EventID, the generic guild war icon is used.
		GuildWarEvent_Data datas = GuildWarEventDatas.GetDatas(EventID);
		if (datas != null)
		{
			return (ZZSpriteData.eZZSprite)datas.zzWarSpriteID;
		}
		return ZZSpriteData.eZZSprite.icon_guildwar;
	}

	/// <summary>
	/// Collects the reward items whose SpecialID3 equals p, keeping their amounts. It returns null,
	/// not an empty reward, when none match or Reward is unset.
	/// </summary>
	public DReward GetReward(int p)
	{
		DReward reward = null;
		if (Reward != null)
		{
			foreach (System.Collections.Generic.KeyValuePair<DItem, int> entry in Reward.Items)
			{
				if (entry.Key.SpecialID3 == p)
				{
					if (reward == null)
					{
						reward = new DReward();
					}
					reward.AddItem(entry.Key, entry.Value);
				}
			}
		}
		return reward;
	}

	public override IEnumerator OnReadButton()
	{
		// Removing before adding avoids a double subscription on repeated presses.
		GuildWarEventManager.Instance.OnResultsArrived -= OnResultsArrived;
		GuildWarEventManager.Instance.OnResultsArrived += OnResultsArrived;

		GuildWarEventManager.Instance.OnResultsFailed -= OnResultsFailed;
		GuildWarEventManager.Instance.OnResultsFailed += OnResultsFailed;

		yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
		GuildWarEventManager.Instance.GuildWarEvent_GetResults(EventID, User.Me.GuildID);
	}

	void OnResultsArrived(GuildWarEvent_Results result)
	{
		GuildWarEventManager.Instance.OnResultsArrived -= OnResultsArrived;
		GuildWarEventManager.Instance.OnResultsFailed -= OnResultsFailed;
		GUI_2D.Instance.StartCoroutine(OnResultsArrived_IE(result));
	}

	IEnumerator OnResultsArrived_IE(GuildWarEvent_Results result)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return GUI_2D.Instance.ShowIE<GUI_GuildWarEvent_Finished>(this, EventID, result);
		yield return Read();
	}

	void OnResultsFailed(int errorCode)
	{
		GuildWarEventManager.Instance.OnResultsArrived -= OnResultsArrived;
		GuildWarEventManager.Instance.OnResultsFailed -= OnResultsFailed;
		GUI_2D.Instance.StartCoroutine(OnResultsFailed_IE(errorCode));
	}

	IEnumerator OnResultsFailed_IE(int errorCode)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return Read();
	}
}
