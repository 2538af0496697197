using UnityEngine;

#region weapons

/// <summary>
/// Weapon kinds. Each named value is a small index, while All is 2^23 - 1, so it never collides
/// with one of them and can be tested for on its own.
/// </summary>
public enum eWeapon
{
	Minigun			= 0,
	Shotgun			= 1,
	RocketLauncher	= 2,
	Rifle			= 3,
	Rifle_TurretArena= 4,

	//-----------------------
	All				= 8388607
};

/// <summary>
/// Weapon collection slots. none = 0 is the unset default, and max sits one past the last real
/// entry, so it can size arrays or bound loops over the real values.
/// </summary>
public enum eWeaponCollection
{
	none = 0,
	rifle,
	minigun,
	shotgun,
	rocket,
    /// <summary>
    /// Appended after rocket, which keeps the values of the earlier entries unchanged.
    /// </summary>
    rifle_turret,
	max,
	None = none
};

#endregion

#region particles

/// <summary>
/// Particle effect ids, numbered implicitly from 0 in declaration order. Inserting or reordering
/// entries shifts every later value, so anything that stores or serializes these as integers will
/// then resolve to the wrong effect.
/// </summary>
public enum eParticle
{
    Explosion,
    ZombieHit,
    BarrierHit,
    CarHit,
    CarLanding,
    ZombiHitSmall,
    StrikerExplosion,
    MyCarExplosion,
    BarrelExplosion,
    FireCarAfterDeath,
    FireCarAfterStriker,
    ExplosionRocketLauncher,
    ZombieSlice_left,
    ZombieSlice_right,
    ZombieSawing_left, 
    ZombieSawing_right,
    Zombie_Shot,
    Zombie_Shot_Green,
    ZombieHit_Green,
    ZombiHitSmall_Green,
    StrikerExplosion_Green,
    ZombieSlice_left_Green,
    ZombieSlice_right_Green,
    Zombie_HeadShot,
    Zombie_HeadBlood,
    Zombie_Shot_Turret,
    Zombie_Shot_Turret_Green,
    Turret_BulletGroundHit,
    Zombie_Exploded_Turret,
    Zombie_Exploded_Turret_Green,
    Zombie_HeadShot_Green,
    Crusher_RoadCracks_Desert,
    Crusher_RoadCracks_City,
    Crusher_RoadCracks_Forest,
    CrusherExplode,
    JumperExplode,
    BarrelHit_Turret
}




#endregion



/// <summary>
/// Vehicle stats, numbered 0 to 6. MAX equals 7, the count of stats, and can size a per-stat array.
/// </summary>
public enum eVehicleParameters
{
    resist      = 0,
    handling    ,
    armor       ,
    fuel        ,
    speed       ,
    beastmode   ,
    ammo        ,

    MAX
}

/// <summary>
/// Socket command codes. The CS_ and SC_ prefixes split them by direction. The numbers are
/// explicit, so both ends must agree on each value, and changing one breaks the exchange.
/// </summary>
public enum eServerSocketCommands
{
    CS_Connect              = 1,
    CS_Event_ListenOn       = 2,
    CS_Event_ListenOff      = 3,
    SC_GuildWarUpdate       = 4,
    CS_KeepAlive            = 5,
    SC_GuildWarEventUpdate  = 6,
    CS_GW_ListenOn          = 7,
    CS_GW_ListenOff         = 8
}


/// <summary>
/// Reward sources, implicitly numbered from none = 0. New sources belong at the end so that stored
/// or transmitted values keep their meaning.
/// </summary>
public enum eRewardType
{
    none                            = 0,
    MysteryBox                      ,
    VideoReward                     ,
    IAPPurchasedGeneral             ,
    EnduranceReward                 ,
    StoryTierCompleted              ,
    GarageEvolve                    ,
    Challenge                       ,
    PVP                             ,
    Turret                          ,
    WeaponEvolve                    ,
    GuildBattle                     ,
    GuildPVP                        ,
    Quest                           ,
    CompleteConvertToken            ,
    GenerateInitialPrestige         ,
    AddWeapon                       ,
    AddVehicle                      ,
    UpdateVehicle                   ,
    UpdateWeapon                    ,
    AddPart                         ,
    GuildDonate                     ,
    GamelogicReward                 ,
    RoadCrate                       ,
    SkipMission                     ,
    RankUp                          ,
    AddModifierToVehicle            ,
    AddModifierToWeapon             ,
    BuyGuildItem                    ,
    OpenWarBox                      ,
    BuyAmmo                         ,
    FacebookLike                    ,
    BattleCrate                     ,
    ReadMessage                     ,
    ReadMessageEventEnded           ,
    BuyBounty                       ,
    DailyBonus                      ,
    AchievementClaimReward          ,
    GuildRedeemResource             ,
    ScavangeCompleted               ,
    DailyReward                     ,
    StarterReward                   ,
    InstantBuy                      ,
}


/// <summary>
/// Quality levels from 0 to 3. max equals 4, the count of levels.
/// </summary>
public enum eQuality
{
    low = 0,
    medium,
    high,
    ultra,
    max
}

/// <summary>
/// Price tiers run from stock = 0 through ultra3 = 12. Three steps per quality band give low1 = 1,
/// medium1 = 4, high1 = 7 and ultra1 = 10.
/// </summary>
public enum ePriceTier
{
	stock = 0,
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
	ultra3,
}

public enum eTriggerType
{
    building_smash = 0
}

/// <summary>
/// Pairs a tier with a level id.
/// </summary>
public struct sUnlockTier
{
	public eTier	tier;
	public int		levelID;
}


/// <summary>
/// tier_MAX equals 5 and sits before tier5, which equals 6. An upper bound taken from tier_MAX
/// therefore excludes tier5. The game-mode values start at 101 and vehicle at 201, which keeps them
/// apart from the numbered tiers.
/// </summary>
public enum eTier
{
	none = 0,
	tier1,
	tier2,
	tier3,
	tier4,
	tier_MAX,
	tier5,

	gm_endurance = 101,
	gm_challenge = 102,
	gm_explore = 103,
	gm_pvp = 104,
	gm_turret = 105,
	gm_guild = 106,

	vehicle = 201,

	// Other names the client code gives these tiers.
	None = none,
	eTier201 = vehicle,
	veh_1 = vehicle,
	SPECIAL_VEHICLE_1 = vehicle,
	guild = gm_guild,
	tierBeast = tier_MAX,
	// Base of the hot-sale modes (vehicle id = tier - hotsale); not in the code, picked above the vehicle range.
	hotsale = 301,
};



public enum eSocialAdapter
{
	Editor,
	Facebook,
	GooglePlayServices,
	GameCenter,
	GameCircle,
}


public enum eStore
{
	AppStore,
	GooglePlay,
	Amazon,
	WindowsPhone,
	Mac,
	Steam,
	Samsung,
	SlideMe,
	Yandex,
	GetJar,
	PlayStation,
	XBox
}

/// <summary>
/// Starts at 1, so a default 0 matches no named reason.
/// </summary>
public enum eWarEndREsason
{
    timelimit       = 1,
    elimination     
}

/// <summary>
/// Numbering starts at car_part = 5, so explore = 6 and so on up to hot_sale = 18. Values 1 to 4
/// are not named.
/// </summary>
public enum eTimerType
{
    none    = 0,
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
}

public enum eUserInfoDepth
{
    localUser,
    guildMember,
    guildMemberList,
    otherGuildMember,
    otherGuildMemberList,
    common
}

/// <summary>
/// Token categories, with none = 0 as the unset value.
/// </summary>
public enum eTokenType
{
    none =0,
    vehicle,
    vehicleUpgrade,
    vehiclePart,
    weapon,
    weaponUpgrade
}

/// <summary>
/// Each convert type moves one token category up a single grade, bronze to silver or silver to
/// gold. max equals 11, the count including none.
/// </summary>
public enum eTokenConvertType
{
    none = 0,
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
    max
}

public enum eWeaponSoundMode
{
	Loop,
    Shots
}

/// <summary>
/// Part ids are grouped in explicit ranges: paints from 1, wheels from 401, front bumpers from 801,
/// back bumpers from 1001, roofs from 1201, tops from 1401, sides from 1601, windows from 1801 and
/// weapons above 2000. Entries inside a range are numbered implicitly, so new ones go at the end of
/// their range. Inserting in the middle shifts every later value, and a range that grows past the
/// next base would overlap it.
/// </summary>
public enum ePartType
{
    none = 0,
    paint_mustang_01_stock,
    paint_mustang_02,
    paint_mustang_03,
    paint_mustang_04,
    paint_mustang_05,
    paint_mustang_06,
    paint_mustang_07,
    paint_mustang_08,
    paint_mustang_09,

    paint_musclecar_01_stock,
    paint_musclecar_02,
    paint_musclecar_03,
    paint_musclecar_04,
    paint_musclecar_05,
    paint_musclecar_06,
    paint_musclecar_07,
    paint_musclecar_08,

    paint_hotrod_01_stock,
    paint_hotrod_02,
    paint_hotrod_03,
    paint_hotrod_04,
    paint_hotrod_05,
    paint_hotrod_06,
    paint_hotrod_07,
    paint_hotrod_08,

    paint_pickup_01_stock,
    paint_pickup_02,
    paint_pickup_03,
    paint_pickup_04,
    paint_pickup_05,
    paint_pickup_06,
    paint_pickup_07,
    paint_pickup_08,

    paint_camaro_01_stock,
    paint_camaro_02,
    paint_camaro_03,
    paint_camaro_04,
    paint_camaro_05,
    paint_camaro_06,
    paint_camaro_07,
    paint_camaro_08,

    /// <summary>
    /// Added after the camaro block, so these values do not follow the per-car order above.
    /// </summary>
    paint_hotrod_09,
    paint_pickup_09,
    paint_pickup_10,

    paint_musclecar_09,
    paint_musclecar_10,

    paint_stock,

    paint_ratrod_01_stock,
    paint_ratrod_02,
    paint_ratrod_03,
    paint_ratrod_04,
    paint_ratrod_05,
    paint_ratrod_06,
    
    paint_ferrari_01_stock,
    paint_ferrari_02,
    paint_ferrari_03,
    paint_ferrari_04,
    paint_ferrari_05,
    paint_ferrari_06,

    paint_powerwagon_01_stock,
    paint_powerwagon_02,
    paint_powerwagon_03,
    paint_powerwagon_04,
    paint_powerwagon_05,
    paint_powerwagon_06,

    paint_delorean_01_stock,
    paint_delorean_02,
    paint_delorean_03,
    paint_delorean_04,
    paint_delorean_05,
    paint_delorean_06,

    paint_dodge_01_stock,
    paint_dodge_02,
    paint_dodge_03,
    paint_dodge_04,
    paint_dodge_05,
    paint_dodge_06,

    paint_buggy_01_stock,
    paint_buggy_02,
    paint_buggy_03,
    paint_buggy_04,
    paint_buggy_05,
    paint_buggy_06,

    paint_shelby_01_stock,
    paint_shelby_02,
    paint_shelby_03,
    paint_shelby_04,
    paint_shelby_05,
    paint_shelby_06,
    paint_shelby_07,

    paint_oldpickup_01_stock,
    paint_oldpickup_02,
    paint_oldpickup_03,
    paint_oldpickup_04,
    paint_oldpickup_05,
    paint_oldpickup_06,
    
    paint_hotrod_xmas,

    //-------------------------
    wheel_stock = 401,
    wheel_1,
    wheel_2,
    wheel_3,
    wheel_4,
    wheel_5,

    //-------------------------
    front_bumper_1 = 801,
    front_bumper_2,
    front_bumper_3,

    front_bumper_mustang_stock,
    front_bumper_mustang_snowplow,
    front_bumper_mustang_bighorns,
    front_bumper_mustang_smallhorns,

    //-------------------------
    front_bumper_gat,
    front_bumper_camaro_blades,
    front_bumper_musclecar1,
    front_bumper_musclecar2,
    front_bumper_musclecar3,
    front_bumper_pickup_1,
    front_bumper_pickup_2,
    front_bumper_pickup_3,
    front_bumper_hotrod_1,
    front_bumper_hotrod_2,
    front_bumper_hotrod_3,

    front_bumper_stock,
    front_bumper_mustang_5,

    front_bumper_camaro_2,
    front_bumper_camaro_3,
    front_bumper_camaro_4,
    front_bumper_camaro_5,
    front_bumper_pickup_4,
    front_bumper_pickup_5,
    front_bumper_musclecar4,
    front_bumper_musclecar5,
    front_bumper_hotrod_4,
    front_bumper_hotrod_5,

    front_bumper_ratrod_1,
    front_bumper_ratrod_2,
    front_bumper_ratrod_3,
    front_bumper_ratrod_4,
    front_bumper_ratrod_5,

    front_bumper_ferrari_1,
    front_bumper_ferrari_2,
    front_bumper_ferrari_3,
    front_bumper_ferrari_4,
    front_bumper_ferrari_5,

    front_bumper_powerwagon_1,
    front_bumper_powerwagon_2,
    front_bumper_powerwagon_3,
    front_bumper_powerwagon_4,
    front_bumper_powerwagon_5,

    front_bumper_delorean_1,
    front_bumper_delorean_2,
    front_bumper_delorean_3,
    front_bumper_delorean_4,
    front_bumper_delorean_5,

    front_bumper_dodge_1,
    front_bumper_dodge_2,
    front_bumper_dodge_3,
    front_bumper_dodge_4,
    front_bumper_dodge_5,

    front_bumper_buggy_1,
    front_bumper_buggy_2,
    front_bumper_buggy_3,
    front_bumper_buggy_4,
    front_bumper_buggy_5,

    front_bumper_shelby_1,
    front_bumper_shelby_2,
    front_bumper_shelby_3,
    front_bumper_shelby_4,
    front_bumper_shelby_5,

    front_bumper_oldpickup_1,
    front_bumper_oldpickup_2,
    front_bumper_oldpickup_3,
    front_bumper_oldpickup_4,
    front_bumper_oldpickup_5,

    front_bumper_hotrod_xmas,

    //-------------------------
    back_bumper_1 = 1001,
    back_bumper_2,

    back_bumper_mustang_stock,
    back_bumper_mustang_01,
    back_bumper_mustang_02,
    back_bumper_mustang_03,
    back_bumper_mustang_04,
    back_bumper_camaro_01,
    back_bumper_camaro_02,
    back_bumper_camaro_03,
    back_bumper_musclecar_01,
    back_bumper_musclecar_02,
    back_bumper_musclecar_03,
    back_bumper_pickup_01,
    back_bumper_pickup_02,
    back_bumper_hotrod_01,
    back_bumper_hotrod_02,
    back_bumper_hotrod_03,

    back_bumper_stock,
    
    back_bumper_camaro_04,
    back_bumper_camaro_05,
    back_bumper_pickup_03,
    back_bumper_pickup_04,
    back_bumper_pickup_05,
    back_bumper_musclecar_04,
    back_bumper_musclecar_05,
    back_bumper_mustang_05,
    back_bumper_hotrod_04,
    back_bumper_hotrod_05,

    back_bumper_ratrod_stock,
    back_bumper_ratrod_01,
    back_bumper_ratrod_02,
    back_bumper_ratrod_03,
    back_bumper_ratrod_04,
    back_bumper_ratrod_05,
    
    back_bumper_ferrari_01,
    back_bumper_ferrari_02,
    back_bumper_ferrari_03,
    back_bumper_ferrari_04,
    back_bumper_ferrari_05,
    
    back_bumper_powerwagon_01,
    back_bumper_powerwagon_02,
    back_bumper_powerwagon_03,
    back_bumper_powerwagon_04,
    back_bumper_powerwagon_05,

    back_bumper_delorean_01,
    back_bumper_delorean_02,
    back_bumper_delorean_03,
    back_bumper_delorean_04,
    back_bumper_delorean_05,

    back_bumper_dodge_01,
    back_bumper_dodge_02,
    back_bumper_dodge_03,
    back_bumper_dodge_04,
    back_bumper_dodge_05,

    back_bumper_buggy_stock,
    back_bumper_buggy_01,
    back_bumper_buggy_02,
    back_bumper_buggy_03,
    back_bumper_buggy_04,
    back_bumper_buggy_05,

    back_bumper_shelby_01,
    back_bumper_shelby_02,
    back_bumper_shelby_03,
    back_bumper_shelby_04,
    back_bumper_shelby_05,

    back_bumper_oldpickup_01,
    back_bumper_oldpickup_02,
    /// <summary>
    /// The back bumper range starts at 1001 and has about 100 entries, which stays below the roof
    /// base of 1201.
    /// </summary>
    back_bumper_oldpickup_03,
    back_bumper_oldpickup_04,
    back_bumper_oldpickup_05,

    back_bumper_hotrod_xmas,
    
    //-------------------------
    roof_1 = 1201,
    roof_2 ,

    roof_mustang_01,
    roof_mustang_02,
    roof_mustang_bigengine,
    roof_mustang_smallengine,
    roof_mustang_tubes,
    roof_pickup_01,
    roof_camaro_01,
    roof_camaro_02,
    roof_camaro_03,
    roof_musclecar_smallengine,
    roof_musclecar_bigengine,
    roof_musclecar_tubes,
    roof_pickup_02,

    roof_stock,

    roof_pickup_03,
    roof_pickup_04,
    roof_pickup_05,

    roof_camaro_04,
    roof_camaro_05,

    roof_musclecar_04,
    roof_musclecar_05,

    roof_hotrod_stock,
    roof_hotrod_01,
    roof_hotrod_02,
    roof_hotrod_03,
    roof_hotrod_04,
    roof_hotrod_05,

    roof_ratrod_stock,
    roof_ratrod_01,
    roof_ratrod_02,
    roof_ratrod_03,
    roof_ratrod_04,
    roof_ratrod_05,
    
    roof_ferrari_01,
    roof_ferrari_02,
    roof_ferrari_03,
    roof_ferrari_04,
    roof_ferrari_05,
    
    roof_powerwagon_01,
    roof_powerwagon_02,
    roof_powerwagon_03,
    roof_powerwagon_04,
    roof_powerwagon_05,

    roof_delorean_01,
    roof_delorean_02,
    roof_delorean_03,
    roof_delorean_04,
    roof_delorean_05,

    roof_dodge_01,
    roof_dodge_02,
    roof_dodge_03,
    roof_dodge_04,
    roof_dodge_05,

    roof_buggy_01,
    roof_buggy_02,
    roof_buggy_03,
    roof_buggy_04,
    roof_buggy_05,

    roof_shelby_01,
    roof_shelby_02,
    roof_shelby_03,
    roof_shelby_04,
    roof_shelby_05,

    roof_delorean_06,
    roof_delorean_07,

    roof_oldpickup_stock,
    roof_oldpickup_01,
    roof_oldpickup_02,
    roof_oldpickup_03,
    roof_oldpickup_04,
    roof_oldpickup_05,

    roof_mustang_xmas,
    roof_camaro_xmas,
    roof_musclecar_xmas,
    roof_pickup_xmas,
    roof_hotrod_xmas,
    roof_hotrod_xmas2,
    roof_ratrod_xmas,
    roof_ferrari_xmas,
    roof_powerwagon_xmas,
    roof_delorean_xmas,
    roof_dodge_xmas,
    roof_buggy_xmas,
    roof_shelby_xmas,
    roof_oldpickup_xmas,
    
    //-------------------------
    top_1 = 1401,
    top_2,
    top_stock,

    //-------------------------
    side_mustang_1 = 1601,
    side_mustang_2,
    side_mustang_3,
    side_mustang_4,
    side_mustang_5,
    side_apc_1,
    side_apc_2,
    side_musclecar_1,
    side_musclecar_2,
    side_musclecar_3,
    side_musclecar_4,
    side_musclecar_5,
    side_pickup_1,
    side_pickup_2,
    side_pickup_3,
    side_pickup_4,
    side_pickup_5,
    side_hotrod_1,
    side_hotrod_2,
    side_hotrod_3,
    side_hotrod_4,
    side_musclecar_6,

    side_stock,

    side_camaro_06,
    side_hotrod_5,

    side_camaro_01,
    side_camaro_02,
    side_camaro_03,
    side_camaro_04,
    side_camaro_05,

    side_ratrod_01,
    side_ratrod_02,
    side_ratrod_03,
    side_ratrod_04,
    side_ratrod_05,

    side_ferrari_01,
    side_ferrari_02,
    side_ferrari_03,
    side_ferrari_04,
    side_ferrari_05,

    side_powerwagon_01,
    side_powerwagon_02,
    side_powerwagon_03,
    side_powerwagon_04,
    side_powerwagon_05,

    side_delorean_01,
    side_delorean_02,
    side_delorean_03,
    side_delorean_04,
    side_delorean_05,

    side_dodge_01,
    side_dodge_02,
    side_dodge_03,
    side_dodge_04,
    side_dodge_05,

    side_buggy_01,
    side_buggy_02,
    side_buggy_03,
    side_buggy_04,
    side_buggy_05,

    side_shelby_01,
    side_shelby_02,
    side_shelby_03,
    side_shelby_04,
    side_shelby_05,

    side_oldpickup_01,
    side_oldpickup_02,
    side_oldpickup_03,
    side_oldpickup_04,
    side_oldpickup_05,

    side_hotrod_xmas,
    //-------------------------
    window_mustang_01 = 1801,
    window_mustang_02,
    window_mustang_03,
    window_mustang_04,

    window_camaro_01,
    window_camaro_02,
    window_camaro_03,

    windows_musclecar_01,
    windows_musclecar_02,
    windows_musclecar_03,

    windows_pickup_01,
    windows_pickup_02,
    windows_pickup_03,

    window_stock,

    windows_hotrod_01,
    windows_hotrod_02,
    windows_hotrod_03,
    windows_hotrod_04,

    windows_camaro_04,
    windows_camaro_05,
    windows_pickup_04,
    windows_pickup_05,
    windows_musclecar_04,
    windows_musclecar_05,
    window_mustang_05,
    
    windows_hotrod_05,

    windows_ratrod_01,
    windows_ratrod_02,
    windows_ratrod_03,
    windows_ratrod_04,
    windows_ratrod_05,

    windows_ferrari_01,
    windows_ferrari_02,
    windows_ferrari_03,
    windows_ferrari_04,
    windows_ferrari_05,

    windows_powerwagon_01,
    windows_powerwagon_02,
    windows_powerwagon_03,
    windows_powerwagon_04,
    windows_powerwagon_05,

    windows_delorean_01,
    windows_delorean_02,
    windows_delorean_03,
    windows_delorean_04,
    windows_delorean_05,

    windows_dodge_01,
    windows_dodge_02,
    windows_dodge_03,
    windows_dodge_04,
    windows_dodge_05,

    windows_buggy_01,
    windows_buggy_02,
    windows_buggy_03,
    windows_buggy_04,
    windows_buggy_05,

    windows_shelby_01,
    windows_shelby_02,
    windows_shelby_03,
    windows_shelby_04,
    windows_shelby_05,

    windows_oldpickup_01,
    windows_oldpickup_02,
    windows_oldpickup_03,
    windows_oldpickup_04,
    windows_oldpickup_05,

    windows_mustang_xmas,
    windows_camaro_xmas,
    windows_musclecar_xmas,
    windows_pickup_xmas,
    windows_hotrod_xmas,
    windows_ratrod_xmas,
    windows_ferrari_xmas,
    windows_powerwagon_xmas,
    windows_delorean_xmas,
    windows_dodge_xmas,
    windows_buggy_xmas,
    windows_shelby_xmas,
    windows_oldpickup_xmas,
    //-------------------------
    //weapons:
    MIN_WEAPON		= 2000,
    //--------------------
    weapon_rifle = 2001,
    weapon_shotgun,
    weapon_minigun,
    weapon_rocket,

    weapon_rifle_02,
    weapon_rifle_03,
    weapon_shotgun_02,
    weapon_shotgun_03,
    weapon_minigun_02,
    weapon_minigun_03,
    /// <summary>
    /// Placed inside the weapon range, so a check of the form MIN_WEAPON &lt; x &lt; MAX_WEAPON
    /// counts it as a weapon.
    /// </summary>
    weapon_rifle_turret,

    weapon_rifle_04,
    weapon_shotgun_04,
    weapon_minigun_04,

    weapon_shotgun_05_xmas,
    //--------------------
    
    MAX_WEAPON
}
