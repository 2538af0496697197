/*
 * Integer codes shared by the game and its server: cutscene kinds for a battle between two sides A
 * and B, command numbers for server requests, and error codes. The three enums hold no logic; what
 * matters is their numbering. Explicit values open ranges grouped by feature. Each member without
 * a value takes the previous member's value plus one, so the order of members inside a range fixes
 * their numbers.
 */
namespace DradeLix{
	namespace Enums{
		
		public enum eCutScene
		{
			/// <summary>
			/// Members pair up as mirrors, A acting on B and then B on A, so each even value from 0
			/// to 12 is the A case and the odd value after it is the B case; IDLE is 14 and
			/// SUDDEN_DEATH 15. A member inserted anywhere shifts every value after it.
			/// </summary>
			A_ATTACK_B = 0,
			B_ATTACK_A,
			
			A_CRITICALHIT_B,
			B_CRITICALHIT_A,
			
			A_ATTACK_B_AND_B_COUNTERATTACK_A,
			B_ATTACK_A_AND_A_COUNTERATTACK_B,
			
			A_ATTACK_B_AND_B_DODGE,
			B_ATTACK_A_AND_A_DODGE,
			
			A_KILL_B,
			B_KILL_A,
			
			A_ATTACK_B_AND_B_COUNTERATTACK_KILL_A,
			B_ATTACK_A_AND_A_COUNTERATTACK_KILL_B,
			
			A_CRITICALHIT_KILL_B,
			B_CRITICALHIT_KILL_A,
			
			IDLE,
			
			SUDDEN_DEATH,
		};
		
		//server commands for php 
		//DO NOT CHANGE NUMBERS
		public enum eServerCommands
		{
			/// <summary>
			/// As 0 this is the enum's default value, so a command field that was never set reads
			/// as GAME_none.
			/// </summary>
			GAME_none = 0,
			GAME_GetServerEndPoints = 100,
			//BOT
			BOT_GetBotID = 500,
			/// <summary>
			/// Takes 501 by increment from BOT_GetBotID, and BOT_LogOut takes 502; a member put
			/// between them would move BOT_LogOut to 503.
			/// </summary>
			BOT_UpdateMSGTime, 
			BOT_LogOut,
			
			//GAME
			GAME_SendPoolStat = 1001,
			GAME_SendLeagueScore = 1002,
			GAME_GetLeagueScores = 1003,
			GAME_Login = 1004,
			GAME_UpdateUser = 1005,
			GAME_GetReward = 1006,
			GAME_AddChallengeCount = 1007,
			GAME_SaveUser = 1008,
			GAME_SaveDeviceToken = 1009,
			GAME_GetFBUser = 1010,
			GAME_ValidateReceiptIOS = 1011,
			GAME_ValidateReceiptAndroid = 1012,
			GAME_Checkconnection = 1013,
			/// <summary>
			/// An alias with the same value as GAME_Checkconnection, 1013; both names are one
			/// constant, so a switch may have a case for only one of them.
			/// </summary>
			TEST_RespondForConnection = GAME_Checkconnection,
			GAME_PVP_LoadOpponents = 1014,
			GAME_GetServerTime = 1015,
			GAME_PVP_SendScore = 1016,
			GAME_GetLastAttention = 1017,
			GAME_GetWhatsNew = 1018,
			GAME_PVP_SendRank = 1019,
			GAME_GetNews = 1020,
			GAME_PVP_GetTopPlayers = 1021,
			GAME_PVP_GetPositions = 1022,
			GAME_PVP_GetPlayerCounts = 1023,
			GAME_SendNotificationSetting = 1024,
			GAME_GetPrestigePoint = 1025,
			GAME_AddPrestigePoint = 1026,
			GAME_SendMyOldGold = 1027,
			GAME_SendMyOldFullInventory = 1028,
			GAME_AddItem = 1029,
			GAME_AddPart = 1030,
			GAME_UpdateVehicle = 1031,
			GAME_UpdateWeapons = 1032,
			GAME_UpdateParts = 1033,
			GAME_GetUserInfo = 1034,
			/// <summary>
			/// No explicit value, yet it lands on 1035, the gap between its neighbours.
			/// </summary>
			GAME_UpdateUserInfo,
			GAME_LoginToFacebook = 1036,
			GAME_GetPrestigeLogInfo = 1037,
			GAME_ClaimReward = 1038,
			GAME_GetBalance = 1039,
			GAME_AddReward = 1040,
			GAME_GetModifiers = 1041,
			GAME_GetAllModifiers = 1042,
			GAME_AddModifierToSlot = 1043,
			Game_DonateToGuild = 1044,
			Game_SellItem = 1045,
			GAME_GetAvailableAssetBundles = 1046,
			
			//SERVER
			SERVER_PingGameServer = 2001,
			SERVER_ResetWeeklyLeaderboard = 2002,
			
			//MESSAGESYSTEM
			MESSAGESYSTEM_GetMessages = 2501,
			MESSAGESYSTEM_ReadMessage,
			
			//GUILD 
			GUILD_UsersGuildID = 3001,
			GUILD_Create = 3002,
			GUILD_RequestMembership = 3003,
			GUILD_CancelRequest = 3004,
			GUILD_ViewMembershipRequests = 3005,
			GUILD_ViewMyRequests = 3006,
			GUILD_RespondToRequest = 3007,
			GUILD_LeaveGuild = 3008,
			/// <summary>
			/// Increments to 3009; likewise GUILD_UpdateDescription is 3031 and
			/// GUILD_GetUserWeapons is 3035. The block leaves 3013, 3015, 3040 and 3041 with no
			/// member.
			/// </summary>
			GUILD_PromoteMember,
			GUILD_SearchGuilds = 3010,
			GUILD_ListMembers = 3011,
			GUILD_ListTopGuilds = 3012,
			GUILD_GetRandomOpponent = 3014,
			GUILD_Attack = 3016,
			GUILD_SendResource = 3017,
			GUILD_RequestResource = 3018,
			GUILD_ViewResourceRequests = 3019,
			GUILD_GetGuildData = 3020,
			GUILD_GuildGetPlayersStuff = 3021,
			GUILD_GuildSetPlayersStuff = 3022,
			GUILD_SendScoreFromPVP = 3023,
			GUILD_RedeemResource = 3024,
			GUILD_ChatSendMessage = 3025,
			GUILD_ChatGetMessages = 3026,
			GUILD_GetUserTimers = 3027,
			GUILD_SetUserTimer = 3028,
			GUILD_GetDefenders = 3029,
			GUILD_UpdateMOTD = 3030,
			GUILD_UpdateDescription,
			GUILD_UpdateAbbrev = 3032,
			GUILD_UpdateMinPrestige = 3033,
			GUILD_GetUserVehicles = 3034,
			GUILD_GetUserWeapons,
			GUILD_UpdateName = 3036,
			GUILD_UpdateRegion = 3037,
			GUILD_UpdateBanner = 3038,
			GUILD_GetGuildPosition = 3039,
			GUILD_AddItem = 3042,
			GUILD_AddReward = 3043,
			GUILD_BuyGuildItem = 3044,
			GUILD_OfferGuilds = 3045,
			
			
			//IAP
			IAP_StartPurchase = 4001,
			IAP_FinishedPurchase = 4002,
			IAP_GetPendingPurchases = 4003,
			
			//GUILD WAR <!--5000-5100
			GUILD_Matchmaking = 5000,
			GUILDWAR_EVENT_GetGuildWarEventGuildInfo = 5001,
			GUILDWAR_EVENT_GetGuildWarStatus = 5002,
			GUILDWAR_EVENT_GetActualEventInfo = 5003,
			GUILDWAR_EVENT_GetLastEventInfo = 5004,
			GUILDWAR_EVENT_GetNextEventInfo = 5005,
			GUILDWAR_EVENT_GetAllEventInfo = 5006,
			GUILDWAR_EVENT_GetLog = 5007,
			GUILDWAR_EVENT_SetGuildWarEventGuildInfoStatus = 5008,
			GUILDWAR_EVENT_GetResults = 5009,
			GUILDWAR_EVENT_GetLeaderboard = 5010,
			//GUILD WAR --!>5000-5100
			
			//GUILDWAR//
			
			GUILDWAR_GetWarInfo = 6001,
			/// <summary>
			/// From here to GUILDWAR_GetBattleReplay the values come only from increment. The
			/// trailing numbers are plain comments, so inserting or moving a member changes the
			/// real values while the comments stay as written.
			/// </summary>
			GUILDWAR_GetBuildingInfo, //6002
			GUILDWAR_BattleSim, //6003
			GUILDWAR_RepairBuilding, //6004
			GUILDWAR_UseGuildItem, //6005
			GUILDWAR_GetWarLog, //6006
			GUILDWAR_AddGuildItemToGuild, //6007
			GUILDWAR_AddUserItemToBuilding, //6008
			GUILDWAR_AddUserItemToPlayer, //6009
			GUILDWAR_GetPlayerInfo, //6010
			GUILDWAR_SetPlayerDefenders, //6011
			GUILDWAR_GetWarResult, //6012
			GUILDWAR_ResetAttackTime, //6013
			GUILDWAR_RefillEnergy, //6014
			GUILDWAR_CancelMatchMaking, //6015
			GUILDWAR_GetMyGuildWarInfo, //6016
			GUILDWAR_GetBattleCardInfo, //6017
			GUILDWAR_ConquerCentralBuilding, //6018
			GUILDWAR_AddGuildItemToBuilding, //6019
			GUILDWAR_GetBattleChance, //6020
			GUILDWAR_GetBattleLog, //6021
			GUILDWAR_GetBattleReplay, //6022
			
			/// <summary>
			/// Stands alone at 9999, outside every feature range.
			/// </summary>
			LOG_ERROR = 9999,
		};
		
		/// <summary>
		/// Every member has an explicit value, so the order of lines does not set any number; the
		/// guild codes at 100-110 are listed after the codes in the 200s.
		/// </summary>
		public enum eErrorCodes
		{
			/// <summary>
			/// Transport and client errors take values from -10000 down to -10007.
			/// </summary>
			ERROR_HasNewVersion = -10000,
			ERROR_WWW = -10001,
			ERROR_Server_maintenance = -10002,
			ERROR_DB = -10003,
			// chosen: the client's own failures below are named by the client code only; their
			// values are the next in this range.
			ERROR_Connection = -10004,
			ERROR_MISSING_CLIENT_TIME = -10005,
			ERROR_WRONG_CLIENT_TIME = -10006,
			InvalidToken = -10007,
			/// <summary>
			/// Sits apart at -1, outside the -10000 block.
			/// </summary>
			ERROR_Banned = -1,
			
			None = 0,
			/// <summary>
			/// An alias of None, so both names are 0, the enum's default.
			/// </summary>
			NO_ERROR = None,
			
	
			//User.php
			invalidDbUser = 9,
			connectionError = 10,
			collectionNotFound = 11,
			userNotFound = 12,
			duplicateUser = 13,
			userDataCannotUpdate = 14,
			commandNotFound = 17,
			invalidGamecenterID = 18,
			gameDataCannotUpdate = 19,
			cannotInsertUser = 20,
			groupNotFound = 21,
			invalidCheckSum = 22,
			eventInfoNotFound = 23,
			
			//ProfaneCheck
			ProfanityCheckFailed = 201,
			PermissionDenied = 202,
			InvalidChars = 203,
			
			//guild error codes
			NotInGuild = 100,
			CreateGuildInvalidCharactersInName = 101,
			GuildAbbrevLength = 102,
			UnknownGuild = 103,
			GuildMemberLimitReached = 104,
			AlreadyAMemberOfAGuild = 105,
			GuildMembershipRequestExpired = 106,
			GuildNameTaken = 107,
			// chosen: named by the client code only; values the next in this range.
			CantEquipMore = 108,
			InsufficientResources = 109,
			GuildCashLimitReached = 110,
			
			//guild war
			GuildWar_InMatchmakingAlready = 301,
			GuildWar_InWarAlready = 302,
			GuildWar_CantLeaveGuildDuringWar = 303,
			GuildWar_BattleLogNotFound = 304,
		};
	}
}
