/// <summary>
/// Named colour indices of Util.Colorize(string, int).
/// </summary>
public static class eColors
{
	public const int grinchGreen = 2;
}
