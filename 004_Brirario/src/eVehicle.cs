/// <summary>
/// The first cars by name, as the older map and start screens refer to them. Each value is the
/// car's vehicle id: part 810 (ePartType.front_bumper_musclecar1) belongs to vehicle 2, the
/// default car, and the cars follow the order of ePartType's paint range.
/// </summary>
public enum eVehicle
{
    mustang = 1,
    musclecar = 2,
    hotrod = 3,
    pickup = 4,
    camaro = 5,
}
