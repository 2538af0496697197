/// <summary>
/// Gets a vehicle's localized name using a key built from its vehicleID.
/// </summary>
public static class VehicleDatasExtensions
{
	public static string Name(this VehicleDatas vd)
	{
		return Localization.Localize("VEHICLE_" + vd.vehicleID + "_name");
	}
}
