/// <summary>A vehicle's saved evolve and upgrade levels.</summary>
public class VehicleSaveData
{
    public int evolveLevel;
    public int fuelLevel;
    public int armorLevel;
}
