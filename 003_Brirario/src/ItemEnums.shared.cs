
/// <summary>
/// Plain enums and one struct shared by item, modifier, price, tier, timer, token, vehicle and
/// weapon code. Most values count up from zero, but some set explicit numbers to start separate
/// ranges.
/// </summary>
public enum eModifierDurationType
{
    none,
    
    permanent,
    timer,
    war
};

public enum ePriceTier {
    stock,
    
    low1,
    low2,
    low3,
    
    medium1,
    medium2,
    medium3,
    
    high1,
    high2,
    high3,
    
    ultra1,
    ultra2,
    ultra3
};

public enum eTier
{
    none,
    tier1,
    tier2,
    tier3,
    tier4,
    /// <summary>
    /// tier_MAX is 5 and sits before tier5, which is therefore 6.
    /// </summary>
    tier_MAX,
    tier5,
    
    /// <summary>
    /// Starts a separate range: gm_challenge is 102 and gm_guild is 106.
    /// </summary>
    gm_endurance = 101,
    gm_challenge,
    gm_explore,
    gm_pvp,
    gm_turret,
    gm_guild,
    
    vehicle = 201,
};

public struct sUnlockTier {
    
    public eTier tier;
    public int levelID;
};

public enum eTimerType
{
    none,
    
    /// <summary>
    /// Explicit start: explore is 6 and hot_sale is 18.
    /// </summary>
    car_part = 5,
    explore,
    car,
    weapon,
    special_offer,
    double_cash,
    forge,
    daily_reward_box,
    forge2,
    forge3,
    vipLevelUp,
    bounty,
    flash_sale,
    hot_sale
};

public enum eTokenConvertType
{
    none,
    
    vehicle_bronze_to_silver,
    vehicle_silver_to_gold,
    vehicle_upgrade_bronze_to_silver,
    vehicle_upgrade_silver_to_gold,
    
    vehicle_part_bronze_to_silver,
    vehicle_part_silver_to_gold,
    
    weapon_bronze_to_silver,
    weapon_silver_to_gold,
    weapon_upgrade_bronze_to_silver,
    weapon_upgrade_silver_to_gold,
    
    /// <summary>
    /// max is 11, one past the last conversion.
    /// </summary>
    max
};

public enum eTokenType
{
    none,
    
    vehicle,
    vehicleUpgrade,
    vehiclePart,
    weapon,
    weaponUpgrade,
};

public enum eVehicleParameters
{
    resist = 0,
    handling,
    armor,
    fuel,
    
    speed,
    beastmode,
    ammo,

    /// <summary>
    /// MAX is 7, one past ammo.
    /// </summary>
    MAX,
};

public enum eWeaponCollection
{
    none,
    
    rifle,
    minigun,
    shotgun,
    rocket,
    
    rifle_turret,
    max
}
