// AvatarDatasExtensions: the avatar's localized description, which the profile and chat screens show.
public static class AvatarDatasExtensions
{
	public static string Description(this AvatarDatas avatar)
	{
		return Localization.Localize(avatar.description);
	}
}
