/// <summary>A weapon's saved upgrade levels.</summary>
public class WeaponSaveData
{
    public int damageLevel;
    public int cooldownLevel;
}
