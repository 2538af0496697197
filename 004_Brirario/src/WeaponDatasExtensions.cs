/// <summary>
/// Builds localization keys from a weapon's partID to get its name and its description text.
/// </summary>
public static class WeaponDatasExtensions
{
	public static string Name(this WeaponDatas wd)
	{
		return Localization.Localize("WEAPON_" + wd.partID + "_name");
	}

	public static string Description(this WeaponDatas wd)
	{
		return Localization.Localize("WEAPON_" + wd.partID + "_desc");
	}
}
