/// <summary>
/// The first cars by name, as the older map and start screens refer to them.
/// </summary>
public enum eVehicle
{
    musclecar,
    mustang,
    hotrod,
    pickup,
    camaro,
}
