/// <summary>
/// Tab indices of GUI_MyGuild that other screens open it on (3: the guild-war events page).
/// </summary>
public enum eTAB
{
	GUILD_WAR = 3,
}
