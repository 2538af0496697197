/*
 * Keeps the client's list of server messages in a lazily created singleton and drives the two
 * server commands behind it. MessageSystem_GetMessages sends command 2501. Its success callback
 * builds a typed ServerMessage subclass for each entry, merges each into the list by ID and raises
 * OnServerMessagesArrived. MessageSystem_ReadMessage sends command 2502, and its callback drops
 * the read message from the list, raises OnReadMessageSuccess and hands any item payload to the
 * inventory. Server-side failures carry the server's error code, while malformed replies and
 * failed requests report -999.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MessageSystem
{
	private static MessageSystem _instance = null;
	public static MessageSystem Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new MessageSystem();
			}
			return _instance;
		}
	}
	
	//==============================================
	// public variables
	//==============================================
	
	public Action<List<ServerMessage>> OnServerMessagesArrived;
	/// <summary>
	/// Receives the server's error code, or -999 when the reply is missing or malformed or the
	/// request itself failed.
	/// </summary>
	public Action<int> OnServerMessagesFailed;
	
	public Action OnReadMessageSuccess;
	public Action<int> OnReadMessageFailed;

	private List<ServerMessage> messages = new List<ServerMessage>();
	public List<ServerMessage> Messages
	{
		get
		{
			return messages;
		}
	}

	//==============================================
	// main functions
	//==============================================

	public ServerMessage GetMessage(int id)
	{
		// Linear search by ID that returns the first match, or null when none is found.
		if(messages != null)
		{
			foreach(ServerMessage msg in messages)
			{
				if(msg != null)
				{
					if(msg.ID == id)
					{
						return msg;
					}
				}
			}
		}
		return null;
	}

	public List<T> GetMessages<T>()
	{
		// Stays null when nothing matches, so callers get null rather than an empty list.
		List<T> returnList = null;
		if(messages != null)
		{
			foreach(ServerMessage msg in messages)
			{
				if(msg != null)
				{
					if(msg is T)
					{//ok type match
						if(returnList == null)
 						{
 							returnList = new List<T>();
 						}
 						// Cast through object because the compiler cannot convert ServerMessage to
 						// an unconstrained T directly.
 						returnList.Add((T)(object)msg);
					}
				}
			}
		}
		return returnList;
	}

	public void AddMessage(ServerMessage message)
	{
		if(message == null)
		{
			return;
		}
		if(messages == null)
		{
			messages = new List<ServerMessage>();
		}

		//check if its already exist
		bool isExist = false;
		// Every entry with the same ID is overwritten, so a refreshed message replaces the stale
		// copy in place and keeps its position instead of being appended.
		for(int i = 0; i < messages.Count; i++)
		{
			if(messages[i].ID == message.ID)
			{
				messages[i] = message;
				isExist = true;
			}
		}
		if(!isExist)
		{
			messages.Add(message);
		}
	}

	public void RemoveMessage(ServerMessage message)
	{
		messages.Remove(message);
	}
	
	//==============================================
	// Get The Messages
	//==============================================
	
	public void MessageSystem_GetMessages(int messageCount)
	{
		// Params are cleared first because ServerCommunication holds them as shared state for the
		// next request.
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + 2501);
		ServerCommunication.Instance.AddParams("msgCount", "" + messageCount);
		ServerCommunication.Instance.StartGameRequest(OnMessageSystem_GetMessagesSuccess, OnMessageSystem_GetMessagesFailed);
	}
	
	void OnMessageSystem_GetMessagesSuccess(ResponseMsg msg)
	{
		bool isOK = false;
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable ht = msg.data as Hashtable;
			if(ht != null)
			{
				if(ht["error"] != null)
				{
					if (OnServerMessagesFailed != null)
					{
						OnServerMessagesFailed(ht["error"].ToString().Int_TryParse());
					}
					return;
				}

				// messages
				foreach (object key in ht.Keys)
				{
					// Entries are keyed by their index, and any key that parses to 0 is skipped.
					int msgIndex = key.ToString().Int_TryParse();
					if (msgIndex == 0)
					{
						continue;
					}

					Hashtable msgHT = ht[key] as Hashtable;
					ServerMessage newMessage = null;
					if (msgHT["msg"] != null)
					{
						Hashtable messageHT = msgHT["msg"] as Hashtable;
						if(messageHT != null)
						{
							// isOK turns true once any entry holds a message table, so a reply
							// with no such entries still raises OnServerMessagesArrived and then
							// also OnServerMessagesFailed(-999).
							isOK = true;
							ServerMessage.eType messageType = (ServerMessage.eType)messageHT["type"].ToString().Int_TryParse();
							// The type number picks the subclass, the sprite and the showable
							// flag; unknown numbers fall back to a plain ServerMessage.
							switch(messageType)
							{
								case ServerMessage.eType.news:
								newMessage = new ServerMessage_News(messageHT, ZZSpriteData.eZZSprite.icon_daily, false);
								break;
								
								case ServerMessage.eType.restore:
								newMessage = new ServerMessage_Restore(messageHT, ZZSpriteData.eZZSprite.icon_daily, false);
								break;
								
								case ServerMessage.eType.gifts:
								newMessage = new ServerMessage_Gifts(messageHT, ZZSpriteData.eZZSprite.icon_daily, false);
								break;

								case ServerMessage.eType.daily_showdown_end:
								newMessage = new ServerMessage_DailyShowdownEnded(messageHT, ZZSpriteData.eZZSprite.icon_Tournament_badge, true);
								break;
								
								case ServerMessage.eType.guild_war_ended:
								newMessage = new ServerMessage_GuildWarEnded(messageHT, ZZSpriteData.eZZSprite.icon_guildwar, true);
								break;

								case ServerMessage.eType.guild_war_event_ended:
								newMessage = new ServerMessage_GuildWarEventEnded(messageHT, ZZSpriteData.eZZSprite.icon_guildwar, true);
								break;

								case ServerMessage.eType.pvp_end:
								newMessage = new ServerMessage_PVPEnded(messageHT, ZZSpriteData.eZZSprite.icon_guildwar, true);
								break;

								default:
								newMessage = new ServerMessage(messageHT, ZZSpriteData.eZZSprite.icon_guildwar, false);
								break;
							}
							// Rewards sit beside the msg table in the entry, not inside it.
							if (msgHT["rwds"] != null && newMessage != null)
							{
								newMessage.SetReward(msgHT["rwds"] as ArrayList);
							}

							// AddMessage merges by ID, so fetching again keeps one copy of each
							// message.
							AddMessage(newMessage);
						}
					}
				}
				if (OnServerMessagesArrived != null)
				{
					// The whole shared list is passed, including messages kept from earlier
					// fetches, not only the ones in this reply.
					OnServerMessagesArrived(messages);
				}
			}
		}
		if(!isOK)
		{
			if(OnServerMessagesFailed!=null)
			{
				OnServerMessagesFailed(-999);
			}
		}
	}
	
	void OnMessageSystem_GetMessagesFailed(string message)
	{
		Debug.LogError("OnMessageSystem_GetMessagesFailed");
		if (OnServerMessagesFailed != null)
		{
			OnServerMessagesFailed(-999);
		}
	}
	
	//==============================================
	// Read The Messages
	//==============================================
	
	public void MessageSystem_ReadMessage(int messageID, eRewardType rewardType)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + 2502);
		ServerCommunication.Instance.AddParams("msgID", "" + messageID);
		ServerCommunication.Instance.StartGameRequest(OnMessageSystem_ReadMessageSuccess, OnMessageSystem_ReadMessageFailed, null, rewardType);
	}
	
	void OnMessageSystem_ReadMessageSuccess(ResponseMsg msg)
	{
		bool isOK = false;
		if (msg != null && msg.userID != -1 && msg.data != null)
		{
			Hashtable ht = msg.data as Hashtable;
			if (ht != null)
			{
				if (ht["error"] != null)
				{
					if (OnReadMessageFailed != null)
					{
						OnReadMessageFailed(ht["error"].ToString().Int_TryParse());
					}
					return;
				}
				if(ht["msgID"] != null)
				{
					isOK = true;
					// The message is looked up by the ID the server echoes back; if it is no
					// longer in the list, GetMessage returns null and RemoveMessage removes
					// nothing.
					ServerMessage msg2 = GetMessage(ht["msgID"].ToString().Int_TryParse());
					RemoveMessage(msg2);
					if (OnReadMessageSuccess != null)
					{
						OnReadMessageSuccess();
					}
				}
				// Item rewards are applied from the whole response whether or not msgID is
				// present, so they are granted even when the reply then reports -999 for a missing
				// msgID.
				if (ht["it"] != null)
				{
					User.Me.Inventory.OnAddRewardSuccess(msg);
				}
			}
		}
		
		if(!isOK)
		{
			if(OnReadMessageFailed!=null)
			{
				OnReadMessageFailed(-999);
			}
		}
	}
	
	void OnMessageSystem_ReadMessageFailed(string message)
	{
		Debug.LogError("OnMessageSystem_ReadMessageFailed");
		if (OnReadMessageFailed != null)
		{
			OnReadMessageFailed(-999);
		}
	}
}
