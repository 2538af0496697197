/// <summary>
/// The "icmd" of a guild-war-event socket update (SC_GuildWarEventUpdate), read by
/// GuildWarEventManager.UpdateGuildWarEventInfo.
/// </summary>
public enum GuildWarEvent_Message
{
	WarEvent = 1,
	Start = 2,
	Matchmaking = 3,
	MatchmakingCancelled = 4,
	WarStart = 5,
	WarFinished = 6,
}
