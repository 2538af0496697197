/// <summary>
/// Holds the profile commands UserInfo sends, with the numbers of the matching eServerCommands names.
/// </summary>
public class CommandLine
{
    public enum COMMAND_ID
    {
        CMD_UPDATE_USER = 1005, // GAME_UpdateUser
        CMD_GET_USER_INFO = 1034, // GAME_GetUserInfo
        CMD_LOGIN_TO_FACEBOOK = 1036, // GAME_LoginToFacebook
    }
}
