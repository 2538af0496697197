//item category
public enum eItemCategory
{
    /// <summary>
    /// As 0 this is the enum's default; unknow is an alias with the same value, so both names mean
    /// one category.
    /// </summary>
    none,
    unknow = none,
    
    //user items
    general,
    cash,
    gold,
    token,
    ammo,
    socketableGeneralItem, //socketable into weapon/vehicle
    bundle,
    mysteryBox,
    weapon,
    vehicle,
    skull,
    vipPoint,
    prestigePoint,
    userGuildWarItem,
    userGuildWarBuildingActiveItem,
    socketableWarItem,
    userGuildWarBuildingRepairItem,
    userGuildWarEnergyItem,
    
    /// <summary>
    /// At 19, one past the last user category, this serves as an upper bound: the user categories
    /// are the values 1 to 18, and a new one must go above this line to stay under it.
    /// </summary>
    userItems_MAX,
    
    //guild items
    guildItems_MIN = 500,
    
    guildBannerItem,
    guildWarItem,
    guildGeneralItem,
    guildBadge,
    guildWarBuildingActiveItem,
    
    guildItems_MAX, 
    
    //special items
    tokenConvert = 1001,
    bountySystem,
    guild,
    tier,
    forge,
    iap,
    video,
    energy,
    energyRefill,
    energyUnlimited,
    bountyReward,
    car_series,
    
    /// <summary>
    /// These run from 2001 to 2005 in the order challenge, endurance, explore, turret, pvp. eItemID
    /// orders the same modes differently, so a mode's number in one enum does not cast to the same
    /// mode in the other.
    /// </summary>
    gameMode_challenge = 2001,
    gameMode_endurance,
    gameMode_explore,
    gameMode_turret,
    gameMode_pvp
};

//item ids
public enum eItemID
{
    /// <summary>
    /// At -1, unlike eItemCategory.none; the default value 0 of this enum is coin, not none.
    /// </summary>
    none = -1,
    //general
    coin = 0,
    gold,
    vehicle,
    weapon,
    challengeTicket,
    noAds,
    doubleCoin,
    enduranceTicket,
    timerTicket0,
    timerTicket1,
    timerTicket2,
    timerTicket3,
    doubleCoinTime,
    specialVehicle,
    mysteryBox,
    vipPoint,
    prestigePoint,
    warPoint,
    nameChanger,
    /// <summary>
    /// Takes 19 by increment from coin at 0; an insertion anywhere above moves every later general
    /// id.
    /// </summary>
    bundle,
    
    //ammo
    ammo_minigun = 100,
    ammo_shotgun,
    ammo_rocket,
    ammo_rifle,
    /// <summary>
    /// At 104, one past ammo_rifle, so the ammo ids are 100 to 103.
    /// </summary>
    ammo_max,
    
    //token
    token_vehicle_bronze = 201,
    token_vehicle_silver, 
    token_vehicle_gold,
    
    token_vehicle_upgrade_bronze = 221,
    token_vehicle_upgrade_silver, 
    token_vehicle_upgrade_gold,
    
    token_weapon_bronze = 241,
    token_weapon_silver,
    token_weapon_gold,
    
    token_weapon_upgrade_bronze = 261,
    token_weapon_upgrade_silver,
    token_weapon_upgrade_gold,
    
    token_vehicle_parts_bronze = 281,
    token_vehicle_parts_silver,
    token_vehicle_parts_gold,
    
    //battle items
    user_guild_war_defense_repair_kit = 301,
    user_guild_war_defense_trap,
    user_guild_war_sabotage_kit,
    user_guild_war_battle_energy_kit,
    
    //vehicle/weapon items
    vehiclePart = 401,
    vehicleEvolveLevel,
    vehicleFuelLevel,
    vehicleArmorLevel,
    weaponEvolveLevel,
    weaponDamageLevel,
    weaponReloadLevel,
    
    //skull
    bounty_skull_1 = 501,
    bounty_skull_2,
    
    //guild items
    guild_banner_color = 601,
    guild_banner_pattern,
    guild_banner_frame,
    guild_banner_frame_color,
    guild_banner_logo,
    guild_banner_logo_color,
    guild_name_changer = 651,
    guild_badge_warevent = 652,
    
    //guild war
    guild_war_defensePercentage = 701,
    guild_war_attackPercentage,
    guild_war_hitpointPercentage,
    guild_war_dodge_chance,
    guild_war_critical_chance,
    guild_war_counter_chance,
    
    /// <summary>
    /// Continues the block after guild_war_counter_chance at 706 by taking 707, with
    /// guild_war_sabotage_kit at 708.
    /// </summary>
    guid_war_defense_trap,
    guild_war_sabotage_kit,
    
    //special items
    tier = 801,
    forge,
    /// <summary>
    /// At 803; without it, iap and every id after it up to car_series would drop by one.
    /// </summary>
    notUsed,
    iap,
    tokenConvert,
    video,
    bountySystem,
    bountyReward,
    car_series,
    
    /// <summary>
    /// Here endurance is 1001 and challenge is 1002; gameMode_pvp's explicit 1005 equals what
    /// increment would give, and guild follows at 1006.
    /// </summary>
    gameMode_endurance = 1001,
    gameMode_challenge,
    gameMode_explore,
    gameMode_turret,
    
    gameMode_pvp = 1005,
    guild,
    
    /// <summary>
    /// The members up to modifier_battle_counterChance_whenEnemyCrits take 2001 to 2017 by
    /// increment, so a member inserted in this block before debuff_0 would make one of them take
    /// 2018 as well; C# allows duplicate values in an enum, so the build would not fail.
    /// </summary>
    modifier_battle_hitPointAdd = 2001,
    modifier_battle_hitPointPercentage,
    
    modifier_battle_attackAdd,
    modifier_battle_attackPercentage,
    
    modifier_battle_damageAdd,
    modifier_battle_damagePercentage,
    
    modifier_battle_criticalChance,
    modifier_battle_dodgeChance,
    modifier_battle_counterChance,
    
    modifier_battle_criticalChance_increasePerTurn,
    modifier_battle_dodgeChance_increasePerTurn,
    modifier_battle_counterChance_increasePerTurn,
    
    modifier_battle_armorPercentage,
    modifier_battle_rage,
    
    modifier_battle_criticalChance_afterDodge,
    modifier_battle_hitPointsAdd_afterEnemyDodge,
    modifier_battle_counterChance_whenEnemyCrits,
    // chosen: the fighter's immediate dodge / critical / counter chance items; the server's ids are
    // not in the code, so these take the next free values of this range.
    debuff_0 = 2018,
    debuff_1 = 2019,
    debuff_2 = 2020,
    
    //PVP
    modifier_PVP_winPointsAdd= 2201,
    modifier_PVP_prestigeAdd,
    
    //driver
    modifier_vhc_speedAdd = 2401,
    modifier_vhc_beastModeTimeAdd,
    modifier_vhc_beastModeSpeedMultiplier,
    modifier_vhc_cashMultiplier,
    modifier_vhc_scoreMultiplier,
    modifier_vhc_hitResistMultiplier,
    modifier_vhc_comboTimeAdd,
    modifier_vhc_fuelAdd,
    modifier_vhc_armorAdd,
    
    //weapon
    modifier_wp_damageAdd = 2601,
    modifier_wp_reloadAdd,
    
    /// <summary>
    /// Each energy kind has its own block: energy_ at 4001, unlimited at 4101 and refill at 4201.
    /// The modes come in a different order in the first block than in the other two, so
    /// energy_challenge is 4002 but unlimitedChallengeEnergy is 4103, and adding 100 does not map
    /// one block onto another.
    /// </summary>
    energy_story = 4001,
    energy_challenge,
    energy_endurance,
    energy_pvp,
    energy_turret,
    energy_guild,
    
    unlimitedStoryEnergy = 4101,
    unlimitedTurretEnergy,
    unlimitedChallengeEnergy,
    unlimitedEnduranceEnergy,
    unlimitedPVPEnergy,
    unlimitedGuildEnergy,
    
    refillStoryEnergy = 4201,
    refillTurretEnergy,
    refillChallengeEnergy,
    refillEnduranceEnergy,
    refillPVPEnergy,
    refillGuildEnergy,
};
