/// <summary>
/// A member's GuildRank: 0 leads, 1 is an officer, 2 an ordinary member (UserInfo.HasRight).
/// </summary>
public enum eGuildRank
{
	Leader = 0,
	Officer = 1,
	Member = 2,
}
