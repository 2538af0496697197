/// <summary>
/// Colour indices of Util.Colorize(string, int) for the scavenge chances, the same ones the map's
/// explore panel uses.
/// </summary>
public static class eColor
{
	public const int blue = 2;
	public const int violet = 7;
}
