/*
 * Keeps a local chat history for each chat channel, fetches and posts messages through
 * ServerCommunication, and saves both messages and per-channel message IDs. All state is static
 * and held in arrays indexed by the integer value of eChatChannel. Requests from GetChatMessages
 * and SendChatMessage both end in OnGetChatMessagesSuccess, which merges new messages, sorts every
 * channel by ID and raises OnMessageArrived for the channels that gained messages. InitChatHistory
 * loads saved history and older saved data. SaveChannelHistory writes the newest messages of a
 * channel to its own JSON file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ChatManager
{
	public const float CHAT_UPDATE_INTERVAL = 5.0f;
	public const float CHAT_UPDATE_BADGE_INTERVAL = 30.0f;
	public const int LOCAL_CHAT_HISTORY_LENGTH = 100;
	public const int CHAT_MESSAGE_LENGTH = 128;
	public const int SINGLE_LINE_MAX_LENGTH = 42;//text length in single line
	/// <summary>
	/// One callback slot per channel. It fires once per server reply in which that channel received
	/// at least one new message.
	/// </summary>
	public static System.Action[] OnMessageArrived;
	
	/// <summary>
	/// Message lists per channel, resorted by message ID after each server reply.
	/// </summary>
	private static List<ChatMessage>[] channels;
	private static int[] ChannelHistoryLength;
	
	public static float _lastChatUpdateTime = -1.0f;
	
	/// <summary>
	/// Cached per-channel IDs that are also stored in PlayerPrefs. A value of -1 means not yet
	/// read, and the matching getter then loads the stored value, which defaults to 0.
	/// </summary>
	private static long[] lastChatMessageIDs;
	private static long[] lastSeenChatMessageIDs;
	private static long[] lastSavedChatMessageIDs;
	private static int[] lastSavedChatChannelIDs;
	
	static ChatManager()
	{
		// Arrays are sized by the count of eChatChannel values and indexed by casting a channel to
		// int, so the enum values are expected to run from 0 upward without gaps.
		int len = System.Enum.GetValues(typeof(eChatChannel)).Length;
		channels = new List<ChatMessage>[len];
		OnMessageArrived = new System.Action[len];
		ChannelHistoryLength = new int[len];
		lastChatMessageIDs = new long[len];
		lastSeenChatMessageIDs = new long[len];
		lastSavedChatMessageIDs = new long[len];
		lastSavedChatChannelIDs = new int[len];
		for(int i=0; i<len; ++i)
		{
			channels[i] = new List<ChatMessage>();
			ChannelHistoryLength[i] = LOCAL_CHAT_HISTORY_LENGTH;
			lastChatMessageIDs[i] = -1;
			lastSeenChatMessageIDs[i] = -1;
			lastSavedChatMessageIDs[i] = -1;
			lastSavedChatChannelIDs[i] = -1;
		}
	}

	public static void InitChatHistory()
	{
		foreach (eChatChannel channel in System.Enum.GetValues(typeof(eChatChannel)))
		{
			LoadChannelHistory(channel);
		}
		// Per-channel files load first so the migration can see whether the guild channel already
		// has history.
		LoadOldData();
	}

	/// <summary>
	/// Moves the older per-guild history file and the older PlayerPrefs keys into the per-channel
	/// format. This only happens once, because the older file is deleted and the per-channel keys
	/// then exist.
	/// </summary>
	private static void LoadOldData()
	{
		// load old guild history
		if((channels[(int)eChatChannel.guild].Count == 0) && User.Me.guildData != null)
		{
			// Runs only when the guild channel loaded nothing and the user is in a guild. The
			// older file is named after the guild ID.
			string oldPath = Application.persistentDataPath+"/chathistory_"+User.Me.guildData.id+".txt";
			LoadChannelHistory(eChatChannel.guild, oldPath);
			SaveChannelHistory(eChatChannel.guild);
			// delete old file
			if (File.Exists(oldPath))
			{
				File.Delete(oldPath);
			}
		}
		// load old play pref chat IDs
		if(!PlayerPrefs.HasKey("lastChatMessageID_"+eChatChannel.guild.ToString()))
		{
			// Each older value is copied only when its per-channel key is missing. The older keys
			// themselves stay in PlayerPrefs.
			SetLastChatMessageID(eChatChannel.guild, long.Parse(PlayerPrefs.GetString("lastChatID", "0")));
		}
		if(!PlayerPrefs.HasKey("lastSeenChatMessageID_"+eChatChannel.guild.ToString()))
		{
			SetLastSeenChatMessageID(eChatChannel.guild, long.Parse(PlayerPrefs.GetString("lastSeenChatID", "0")));
		}
		// SaveChannelHistory above sets this key whenever it wrote the guild file, and in that
		// case the older saved ID is not copied.
		if(!PlayerPrefs.HasKey("lastSavedChatMessageID_"+eChatChannel.guild.ToString()))
		{
			SetLastSavedChatMessageID(eChatChannel.guild, long.Parse(PlayerPrefs.GetString("LastSavedGuildChatMessageID", "0")));
		}
		if(!PlayerPrefs.HasKey("lastSavedChatChannelID_"+eChatChannel.guild.ToString()))
		{
			SetLastSavedChatChannelID(eChatChannel.guild, User.Me.LastGuildID);
		}
	}
	
	public static List<ChatMessage> GetChannel(eChatChannel channel)
	{
		if(channel == eChatChannel.guildwar || channel == eChatChannel.guildwarCommon)
		{
			if (GuildWarManager.Instance.actualGuildWar_WarInfo != null)
			{
				// A new war ID wipes this channel's stored history and IDs and records the new
				// war, so messages from different wars are never mixed.
				if(GuildWarManager.Instance.actualGuildWar_WarInfo.WarID != GetLastSavedChatChannelID(channel))
				{
					ClearChannel(channel);
					SetLastSavedChatChannelID(channel, GuildWarManager.Instance.actualGuildWar_WarInfo.WarID);
				}
			}
			else
			{
				// With no active war a fresh empty list is returned. It is not stored, so anything
				// added to it is lost.
				return new List<ChatMessage>();
			}
		}
		return channels[(int)channel];
	}
	
	public static void ClearChannel(eChatChannel channel)
	{
		// clear channel
		channels[(int)channel].Clear();
		
		// reset IDs
		SetLastChatMessageID(channel, 0);
		// IDs are set to 0 rather than -1, so the getters return 0 from memory instead of reading
		// PlayerPrefs again.
		SetLastSeenChatMessageID(channel, 0);
		SetLastSavedChatMessageID(channel, 0);
		SetLastSavedChatChannelID(channel, 0);
		// delete file
		string path = GetChannelSavePath(channel);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}
	
	public static void ClearGuildChannels()
	{
		ClearChannel(eChatChannel.guild);
		ClearChannel(eChatChannel.guildwar);
		ClearChannel(eChatChannel.guildwarCommon);
	}

	public static long GetLastChatMessageID(eChatChannel channel)
	{
		if(lastChatMessageIDs[(int)channel] < 0)
		{
			// Only the first call per channel reads PlayerPrefs. A stored value that fails to
			// parse leaves 0 in the cache.
			long.TryParse(PlayerPrefs.GetString("lastChatMessageID_"+channel.ToString(), "0"), out lastChatMessageIDs[(int)channel]);
		}
		List<ChatMessage> cl = channels[(int)channel];
		// The stored ID is raised to the newest message in memory, so a stored 40 with a last
		// message of 45 becomes 45 and is saved. It never moves down here.
		if(cl != null && cl.Count > 0 && lastChatMessageIDs[(int)channel] < cl[cl.Count-1].id)
		{
			SetLastChatMessageID(channel, cl[cl.Count-1].id);
		}
		return lastChatMessageIDs[(int)channel];
	}

	private static void SetLastChatMessageID(eChatChannel channel, long value)
	{
		lastChatMessageIDs[(int)channel] = value;
		PlayerPrefs.SetString("lastChatMessageID_"+channel.ToString(), value.ToString());
	}

	public static long GetLastSeenChatMessageID(eChatChannel channel)
	{
		if(lastSeenChatMessageIDs[(int)channel] < 0)
		{
			long.TryParse(PlayerPrefs.GetString("lastSeenChatMessageID_"+channel.ToString(), "0"), out lastSeenChatMessageIDs[(int)channel]);
		}
		return lastSeenChatMessageIDs[(int)channel];
	}

	public static void SetLastSeenChatMessageID(eChatChannel channel, long value)
	{
		lastSeenChatMessageIDs[(int)channel] = value;
		PlayerPrefs.SetString("lastSeenChatMessageID_"+channel.ToString(), value.ToString());
	}

	public static long GetLastSavedChatMessageID(eChatChannel channel)
	{
		if(lastSavedChatMessageIDs[(int)channel] < 0)
		{
			long.TryParse(PlayerPrefs.GetString("lastSavedChatMessageID_"+channel.ToString(), "0"), out lastSavedChatMessageIDs[(int)channel]);
		}
		return lastSavedChatMessageIDs[(int)channel];
	}

	private static void SetLastSavedChatMessageID(eChatChannel channel, long value)
	{
		lastSavedChatMessageIDs[(int)channel] = value;
		PlayerPrefs.SetString("lastSavedChatMessageID_"+channel.ToString(), value.ToString());
	}

	public static int GetLastSavedChatChannelID(eChatChannel channel)
	{
		if(lastSavedChatChannelIDs[(int)channel] < 0)
		{
			// For war channels this holds the war ID. For the guild channel it is set from
			// User.Me.LastGuildID during migration.
			lastSavedChatChannelIDs[(int)channel] = PlayerPrefs.GetInt("lastSavedChatChannelID_"+channel.ToString(), 0);
		}
		return lastSavedChatChannelIDs[(int)channel];
	}

	private static void SetLastSavedChatChannelID(eChatChannel channel, int value)
	{
		lastSavedChatChannelIDs[(int)channel] = value;
		PlayerPrefs.SetInt("lastSavedChatChannelID_"+channel.ToString(), value);
	}
	
	public static void SendChatMessage(string message, eChatMessageType type=eChatMessageType.normal, bool bot=false, eChatChannel channel=eChatChannel.guild, int warID=0)
	{
		// War channels need a war ID, and 0 means use the current war. Without an active war
		// nothing is sent and the empty failure handler runs.
		if(warID == 0 && (channel == eChatChannel.guildwar || channel == eChatChannel.guildwarCommon))
		{
			if (GuildWarManager.Instance == null || GuildWarManager.Instance.actualGuildWar_WarInfo == null)
			{
				OnGetChatMessagesFailed(null);
				return;
			}
			warID = GuildWarManager.Instance.actualGuildWar_WarInfo.WarID;
		}
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", (int)ServerCommunication.eCommands.AddGuildMessage + "");
		// The guild ID is sent only when the user has a guild.
		if (User.Me.guildData != null)
			ServerCommunication.Instance.AddParams("gid", User.Me.guildData.id + ""); // senderGuildID
		ServerCommunication.Instance.AddParams("t", ((int)type).ToString()); // messageType
		ServerCommunication.Instance.AddParams("s", (int)channel + ""); // channel
		ServerCommunication.Instance.AddParams("w", warID.ToString()); // warID
		// The last known ID is sent with the new message, and the reply goes to the same merge
		// handler as a fetch.
		ServerCommunication.Instance.AddParams("l", GetLastChatMessageID(channel).ToString()); // lastMessageID
		ServerCommunication.Instance.AddParams("m", message); // message
		ServerCommunication.Instance.AddParams("n", User.Me.Name); // senderUserName
		ServerCommunication.Instance.AddParams("a", User.Me.AvatarID.ToString()); // senderAvatarID
		ServerCommunication.Instance.AddParams("bot", (bot ? "1" : "0")); // senderIsBot
		ServerCommunication.Instance.StartGameRequest(OnGetChatMessagesSuccess, OnGetChatMessagesFailed, null);
	}

	// request new chat messages from server
	public static void GetChatMessages(eChatChannel channel=eChatChannel.guild, int warID=0)
	{
		if(warID == 0 && (channel == eChatChannel.guildwar || channel == eChatChannel.guildwarCommon))
		{
			if (GuildWarManager.Instance == null || GuildWarManager.Instance.actualGuildWar_WarInfo == null)
			{
				OnGetChatMessagesFailed(null);
				return;
			}
			warID = GuildWarManager.Instance.actualGuildWar_WarInfo.WarID;
		}
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.eCommands.GetGuildMessages)+"");
		ServerCommunication.Instance.AddParams("s", (int)channel + ""); // channel
		ServerCommunication.Instance.AddParams("l", GetLastChatMessageID(channel).ToString()); // lastMessageID
		// Global sends no extra parameters. Guild and war channels add the user's guild ID, and
		// war channels also add the war ID.
		switch(channel)
		{
			case eChatChannel.global:
			break;
			case eChatChannel.guild:
				ServerCommunication.Instance.AddParams("gid", User.Me.GuildID.ToString()); // senderGuildID
				break;
			case eChatChannel.guildwar:
				ServerCommunication.Instance.AddParams("gid", User.Me.GuildID.ToString()); // senderGuildID
				ServerCommunication.Instance.AddParams("w", warID.ToString()); // warID
				break;
			case eChatChannel.guildwarCommon:
				ServerCommunication.Instance.AddParams("gid", User.Me.GuildID.ToString()); // senderGuildID
				ServerCommunication.Instance.AddParams("w", warID.ToString()); // warID
				break;
			default:
				// Unknown channels discard the parameters already added and send nothing.
				ServerCommunication.Instance.ClearParams();
				OnGetChatMessagesFailed(null);
				return;
		}
		ServerCommunication.Instance.StartGameRequest(OnGetChatMessagesSuccess, OnGetChatMessagesFailed, null);
	}
	
	private static void OnGetChatMessagesFailed(string obj)
	{
	}
	
	// server response for GetChatMessages and SendChatMessage
	private static void OnGetChatMessagesSuccess(ResponseMsg msg)
	{
		if (msg.data != null)
		{
			Hashtable h = msg.data as Hashtable;
			if (h != null)
			{
	            // A reply with an error field ends after its reaction, and no messages from it are
	            // merged.
	            if (h["error"] != null)
	            {
					int error = int.Parse(h["error"].ToString());
					if(error == (int)DradeLix.Enums.eErrorCodes.PermissionDenied)
					{
						// player lost his guild membership
						if(User.Me.guildData != null)
						{
							GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>(User.Me.guildData.name, "You are no longer a member of "+ ((User.Me.guildData != null) ? User.Me.guildData.name : "your lasst") +" guild."));
						}
						// Permission denied is taken as lost guild membership. Local guild data is
						// dropped, the guild window closes, and LastGuildID is set to -1 and
						// queued through AddLastGuildIDToBulk.
						User.Me.guildData = null;
						GUI_2D.Instance.Close<GUI_MyGuild>();
						User.Me.LastGuildID = -1;
						User.Me.AddLastGuildIDToBulk();
					}else if(error == (int)DradeLix.Enums.eErrorCodes.ProfanityCheckFailed)
					{
						GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Profanity check", "Please enter text without using bad laguage."));
					}
	                else
	                {
	                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());
	                }
	                return;
	            }
				
	            // Messages are merged only when "c" equals 1.
	            if (h.ContainsKey("c") 
	                && int.Parse(h["c"].ToString()) == 1) // success
	            {
					ArrayList arrReceivers = h["ms"] as ArrayList;
					if (arrReceivers != null)
					{
						int len = System.Enum.GetValues(typeof(eChatChannel)).Length;
						int[] messageCounter = new int[len];
						for (int i = 0; i < arrReceivers.Count; ++i)
						{
							Hashtable item = arrReceivers[i] as Hashtable;
							if (item != null)
							{
								// Items without a channel field go to the guild channel.
								eChatChannel channel = eChatChannel.guild;
								if (item.ContainsKey("s") && item["s"] != null)
								{
									channel = (eChatChannel)int.Parse(item["s"].ToString());
								}
								// clear war channel
								if(channel == eChatChannel.guildwar || channel == eChatChannel.guildwarCommon)
								{
									// The same per-war reset as in GetChannel runs before a war
									// message is stored.
									if (GuildWarManager.Instance.actualGuildWar_WarInfo != null)
									{
										if(GuildWarManager.Instance.actualGuildWar_WarInfo.WarID != GetLastSavedChatChannelID(channel))
										{
											ClearChannel(channel);
											SetLastSavedChatChannelID(channel, GuildWarManager.Instance.actualGuildWar_WarInfo.WarID);
										}
									}
								}
								ChatMessage chatMessage = new ChatMessage(item);
								// Duplicates are found by ID with a linear search per incoming
								// message. A repeated ID is logged and skipped.
								if(channels[(int)channel].Find(elem => elem.id == chatMessage.id) == null)
								{
									channels[(int)channel].Add(chatMessage);
									messageCounter[(int)channel]++;
									// Shared war chat marks each new message with its sender's
									// guild ID and a bracketed abbreviation, checking the user's
									// own guild first and then the current opponent. Senders in
									// neither guild stay unchanged. The list holds this same
									// object, so the change shows in the stored message.
									if(channel == eChatChannel.guildwarCommon)
									{
										if(User.Me.guildData != null && User.Me.guildData.IsUserInGuild(chatMessage.userID))
										{
											//own guild member
											chatMessage.guildID = User.Me.GuildID;
											chatMessage.userName = "["+User.Me.guildData.abbrev+"] "+chatMessage.userName;
										}
										else if(GuildWarManager.Instance.actualGuildWar_opponentGuildInfo != null && GuildWarManager.Instance.actualGuildWar_opponentGuildInfo.IsUserInGuild(chatMessage.userID))
										{
											//opponent (guildwar) guild member
											chatMessage.guildID = GuildWarManager.Instance.actualGuildWar_opponentGuildInfo.id;
											chatMessage.userName = "["+GuildWarManager.Instance.actualGuildWar_opponentGuildInfo.abbrev+"] "+chatMessage.userName;
										}
									}
								}
								else
								{
									Debug.Log("chat duplicate");
								}
							}
						}
						// sort messages
						for(int i=0; i<len; ++i)
						{
							// Every channel is resorted by ascending ID, so the last element is
							// the newest, which GetLastChatMessageID and SaveChannelHistory rely
							// on.
							channels[i].Sort((ChatMessage a, ChatMessage b)=>{ return (a.id.CompareTo(b.id));});
							// call delegate
							if(messageCounter[i] > 0 && ChatManager.OnMessageArrived[i] != null)
							{
								ChatManager.OnMessageArrived[i]();
							}
						}
	                }
	            }
			}
		}
	}

	/// <summary>
	/// One file per channel, named after the enum value's name.
	/// </summary>
	private static string GetChannelSavePath(eChatChannel channel)
	{
		return Application.persistentDataPath+"/chathistory_"+channel.ToString()+".txt";
	}

	public static void SaveChannelHistory(eChatChannel channel)
	{
		List<ChatMessage> cl = channels[(int)channel];
		if(cl != null && cl.Count > 0)
		{
			// Nothing is written unless the newest ID in memory is above the last saved ID, and an
			// empty channel writes nothing either.
			long newLastSavedMsgID = cl[cl.Count-1].id;
			if(newLastSavedMsgID > GetLastSavedChatMessageID(channel))
			{
				string path = GetChannelSavePath(channel);
				ArrayList ja = new ArrayList();
				// Only the newest ChannelHistoryLength messages are written: with 130 messages and
				// a length of 100, that is indices 30 to 129.
				for (int i = Mathf.Max(0, cl.Count-ChannelHistoryLength[(int)channel]); i < cl.Count; i++)
				{
					ja.Add(cl[i].ToHashtable());
				}
				if (ja != null && ja.Count > 0)
				{
					string json = Prime31.Json.encode(ja);
					if(File.Exists(path))
					{
						File.Delete(path);
					}
					// The file is rewritten in full on each save, not appended to.
					File.Create(path).Dispose();
					File.WriteAllText(path, json, System.Text.Encoding.UTF8);
				}
				// Recorded after the write, so later saves are skipped until a newer message
				// arrives.
				SetLastSavedChatMessageID(channel, newLastSavedMsgID);
			}
		}
	}
	
	public static void LoadChannelHistory(eChatChannel channel, string pathPatch=null)
	{
		List<ChatMessage> cl = channels[(int)channel];
		// Loading only fills an empty channel, so it never replaces messages that were already
		// fetched.
		if(cl == null || cl.Count == 0)
		{
			string path = (pathPatch != null) ? pathPatch : GetChannelSavePath(channel);
			if (File.Exists(path))
			{
				ArrayList json = null;
				string text = File.ReadAllText(path, System.Text.Encoding.UTF8);
				try
				{
					json = MiniJSON.JsonDecode(text) as ArrayList;
				}
				catch (System.Exception)
				{
					// Content that cannot be parsed leaves the channel as it was, and the file
					// stays on disk.
					return; // disable loading bad files
				}
				if (json != null)
				{
					List<ChatMessage> messages = new List<ChatMessage>();
					for (int i = 0; i < json.Count; ++i)
					{
						Hashtable item = json[i] as Hashtable;
						if (item != null)
						{
							messages.Add(new ChatMessage(item));
						}
					}
					// The channel gets a new list object, so a list obtained earlier through
					// GetChannel no longer reflects this channel. Loaded messages are neither
					// trimmed nor resorted.
					channels[(int)channel] = messages;
				}
			}
		}
	}

	public static void SaveAllChannelHistory()
	{
		foreach (eChatChannel channel in System.Enum.GetValues(typeof(eChatChannel)))
		{
			SaveChannelHistory(channel);
		}
	}
}
