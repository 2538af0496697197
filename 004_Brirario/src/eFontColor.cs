/// <summary>
/// Indices of the label colours of Util.Colorize(string, int).
/// </summary>
public static class eFontColor
{
	public const int fc5 = 4;
}
