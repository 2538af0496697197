/*
 * Base model for one inbox message. It parses the server's hashtable into typed fields, builds its
 * reward list, formats its age for display and sends the read request through MessageSystem.
 * Subclasses extend the constructor for their extra p-fields and override OnReadButton or
 * GetSprite, several of them finishing with Read so the server marks the message and the client
 * drops it.
 */
using System;
using System.Collections;
using UnityEngine;

public class ServerMessage
{
	public enum eCategory
	{
		system,
		events
	}
	
	/// <summary>
	/// Values are cast from server integers by position, so reordering the members changes which
	/// message types are created.
	/// </summary>
	public enum eType
	{
		restore,
		news,
		gifts,
		guild_war_ended,
		pvp_end,
		daily_showdown_end,
		guild_war_event_ended
	}
	
	public int ID;
	public int UserID;
	public string Title;
	public string Message;
	public eCategory Category;
	public eType Type;
	public DateTime ArriveDate;
	public DateTime ReadDate;
	public eRewardType RewardType;
	
	public bool IsRead;
	public DReward Reward;
	public bool IsShowAble;

	//private variables
	private ZZSpriteData.eZZSprite Sprite;

	public ServerMessage()
	{
		
	}
	public ServerMessage(Hashtable ht, ZZSpriteData.eZZSprite sprite, bool isShowable = false)
	{
		this.Sprite = sprite;
		IsShowAble = isShowable;
		RewardType = eRewardType.ReadMessage;
		if(ht != null)
		{
			// Missing fields fall back to 0, empty text or DateTime.MinValue, and IsRead is true
			// exactly when a read_date was sent.
			ID = ht["msgid"] != null ? ht["msgid"].ToString().Int_TryParse() : 0;
			UserID = ht["uid"] != null ? ht["uid"].ToString().Int_TryParse() : 0;
			Category = ht["category"] != null ? (eCategory)ht["category"].ToString().Int_TryParse() : 0;
			Type = ht["type"] != null ? (eType)ht["type"].ToString().Int_TryParse() : 0;
			Title = ht["title"] != null ? ht["title"].ToString() : string.Empty;
			Message = ht["message"] != null ? ht["message"].ToString() : string.Empty;
			ArriveDate = ht["arrive_date"] != null ? DateTime.Parse(ht["arrive_date"].ToString(), System.Globalization.CultureInfo.InvariantCulture) : DateTime.MinValue;
			ReadDate = ht["read_date"] != null ? DateTime.Parse(ht["read_date"].ToString(), System.Globalization.CultureInfo.InvariantCulture) : DateTime.MinValue;
			IsRead = ReadDate != DateTime.MinValue;
		}
		else
		{
			Debug.LogError("Wrong server messge from server");
		}
	}

	public virtual ZZSpriteData.eZZSprite GetSprite()
	{
		return Sprite;
	}
	
	public void SetReward(ArrayList al_rewards)
	{
		// Reward is replaced even for a null list, which leaves an empty DReward; an entry without
		// itemID becomes item -1.
		Reward = new DReward();
		if (al_rewards != null)
		{
			foreach (object objReward in al_rewards)
			{
				Hashtable rewardHT = objReward as Hashtable;
				if (rewardHT != null)
				{
					eItemID itemID = (eItemID)(rewardHT["itemID"] != null ? rewardHT["itemID"].ToString().Int_TryParse() : -1);
					int p1 = rewardHT["p1"] != null ? rewardHT["p1"].ToString().Int_TryParse() : 0;
					int p2 = rewardHT["p2"] != null ? rewardHT["p2"].ToString().Int_TryParse() : 0;
					int amount = rewardHT["amount"] != null ? rewardHT["amount"].ToString().Int_TryParse() : 0;
					int ep = rewardHT["ep"] != null ? rewardHT["ep"].ToString().Int_TryParse() : 0;
					DItem item = DItem.Create(itemID, p1, p2, ep);
					Reward.AddItem(item, amount);
				}
			}
		}
	}

	public string GetActiveDateToString()
	{
		// Whole units truncate: 5 minutes gives "Just Now", 45 minutes "45 mins ago", 3 hours
		// "Today" and 30 hours "Yesterday". "Today" therefore means within 24 hours, not the
		// calendar day.
		TimeSpan span = DateTime.Now - ArriveDate.ToLocalTime();
		int days = (int)span.TotalDays;
		int hours = (int)span.TotalHours;
		int minutes = (int)span.TotalMinutes;

		if (days == 0)
		{
			if (hours == 0)
			{
				if (minutes < 10)
				{
					return "Just Now";
				}
				else
				{
					return string.Format("{0} mins ago", minutes);
				}
			}
			return "Today";
		}
		else if (days == 1)
		{
			return "Yesterday";
		}
		return string.Format("{0} days ago", days);
	}
	
	public virtual IEnumerator OnReadButton()
	{
		yield return Read(true);	
	}
	
	/// <summary>
	/// The validating screen is awaited before the request is sent, and MessageSystem's read
	/// callbacks then handle the reply.
	/// </summary>
	public IEnumerator Read(bool needServerValidating = true)
	{
		if (needServerValidating)
		{
			yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
		}
		MessageSystem.Instance.MessageSystem_ReadMessage(ID, RewardType);
	}
}
