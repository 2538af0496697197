using System;

/// <summary>
/// Members are implicitly numbered from 0 in groups of three levels, so inserting one shifts every
/// later value.
/// </summary>
public enum eAchievement
{
  Kill_Zombie_Level1,
  Kill_Zombie_Level2,
  Kill_Zombie_Level3,
  Shoot_Zombie_Level1,
  Shoot_Zombie_Level2,
  Shoot_Zombie_Level3,
  UseTimerCards_Level1,
  UseTimerCards_Level2,
  UseTimerCards_Level3,
  Reach_Combo_Level1,
  Reach_Combo_Level2,
  Reach_Combo_Level3,
  Revive_Level1,
  Revive_Level2,
  Revive_Level3,
  ScrapeOffGrabber_Level1,
  ScrapeOffGrabber_Level2,
  ScrapeOffGrabber_Level3,
  Saw_Zombie_Level1,
  Saw_Zombie_Level2,
  Saw_Zombie_Level3,
  Jump_Level1,
  Jump_Level2,
  Jump_Level3,
  Overburst_Level1,
  Overburst_Level2,
  Overburst_Level3,
  ShootBarrels_Level1,
  ShootBarrels_Level2,
  ShootBarrels_Level3,
  KillCrusher_Level1,
  KillCrusher_Level2,
  KillCrusher_Level3,
  KillStriker_Level1,
  KillStriker_Level2,
  KillStriker_Level3,
  KillZombiesAfterDeath_Level1,
  KillZombiesAfterDeath_Level2,
  KillZombiesAfterDeath_Level3,
  BeastMode_Level1,
  BeastMode_Level2,
  BeastMode_Level3,
  JumpToZombies_Level1,
  JumpToZombies_Level2,
  JumpToZombies_Level3,
  Challenge_Level1,
  Challenge_Level2,
  Challenge_Level3,
  Endurance_Level1,
  Endurance_Level2,
  Endurance_Level3,
  MultiKill_Level1,
  MultiKill_Level2,
  MultiKill_Level3,
  HeadShot_Level1,
  HeadShot_Level2,
  HeadShot_Level3,
  LuckyRide_Level1,
  LuckyRide_Level2,
  LuckyRide_Level3,
  DestroyBarriers_Level1,
  DestroyBarriers_Level2,
  DestroyBarriers_Level3,
  BuyCustomParts_Level1,
  BuyCustomParts_Level2,
  BuyCustomParts_Level3,
  BuyAmmo_Level1,
  BuyAmmo_Level2,
  BuyAmmo_Level3,
  Explorer_Level1,
  Explorer_Level2,
  Explorer_Level3,
  DestroyBuses_Level1,
  DestroyBuses_Level2,
  DestroyBuses_Level3,

  /// <summary>
  /// Set far above the real range so it never collides with a new achievement.
  /// </summary>
  None = 10000
}

public enum eAdNetwork
{
  Editor,
  UnityAds,
  Chartboost,
  AdColony,
  AppLovin,
  Vungle
}

public enum eAmbientSound
{
  desert,
  city,
  forest,
  night,
  forest_fog,
  tunnel
}

public enum eAnalytics
{
  Editor,
  Flurry,
  AppsFlyer,
  Amazon
}

public enum eChatChannel
{
  global,
  guild,
  guildwar,
  guildwarCommon
}

/// <summary>
/// Values are pinned explicitly; zero marks an unset type.
/// </summary>
public enum eChatMessageType
{
  undefined = 0,
  normal = 1,
  tokenRequest = 2,
  tokenSent = 3,

  memberJoin = 4,
  memberKick = 5,
  memberLeave = 6,
  memberPromote = 7,
  memberDemote = 8,

  battleWon = 9,
  battleLost = 10,

  donate = 11,
  guildItemBuy = 12,
}

public enum eCharacter3DType
{
  garage,
  mission1,
  mission2,
  missionDialog
}

public enum eCharacterId
{
  me,
  character1,
  character2,
  character3,
  max
}

public enum eControl
{
  touch,
  tilt,
  touch2,
  max
}

public enum eFont
{
  None,
  Font1,
  Font2
}

/// <summary>
/// Each right is one bit so several combine into a single mask, e.g. kickMember | editBanner = 64 +
/// 256 = 320.
/// </summary>
[Flags]
public enum eGuildRights
{
  editMOTD = 1 << 0,
  respondRequests = 1 << 1,
  promoteToOfficer = 1 << 2,
  promoteToLeader = 1 << 3,
  demoteLeader = 1 << 4,
  demoteOfficer = 1 << 5,
  kickMember = 1 << 6,
  editGuildInfo = 1 << 7,
  editBanner = 1 << 8,
  declareWar = 1 << 9,
  itemModifying = 1 << 10,
}

public enum eGuildTimer
{
  leave,
  token,
  battle,
}

/// <summary>
/// Values start at 1, so a zero value means no end reason.
/// </summary>
public enum eGuildWarEvent_EndReason
{
  timeLimit = 1,
  elimination = 2,
}

public enum eGuildWarEvent_GuildStatus
{
  ready = 1,
  maching = 2,
  in_war = 3,
}

public enum eGuildWarEvent_Status
{
  inactive = 0,
  running = 1,
  waiting_to_finish = 2,
  finished = 3,
}

public enum eGuildWarEvent_UpdateCommand
{
  GuildWarEventStarted = 1,
  GuildWarEventEnded = 2,
  MatchMakingCanceled = 3,

  MatchMakingStarted = 4,
  GuildWarStarted = 5,
  GuildWarEnded = 6,
}

/// <summary>
/// Members are pinned to fixed integers, so reordering them leaves stored or sent values unchanged.
/// </summary>
public enum eGuildWarUpdateCommand
{
  GuildInfoChanged = 1,
  GuildInfoItemChanged = 2,
  BuildingInfoChanged = 3,
  BuildingInfoItemChanged = 4,
  PlayerInfoChanged = 5,
  PlayerInfoItemChanged = 6,
  NewPlayerInCentralBuilding = 7,
  WarLogArrived = 8,
}

/// <summary>
/// Purchasable products number implicitly from 0, so new products go before none, never mid-list.
/// </summary>
public enum eIAP
{
  gold_pack_1,
  gold_pack_2,
  gold_pack_3,
  gold_pack_4,
  coin_pack_1,
  coin_pack_2,
  coin_pack_3,
  coin_pack_4,
  noAds,
  offer_mix_pack_1,
  offer_mix_pack_2,
  offer_mix_pack_3,
  offer_vehicle_pack_mustang,
  offer_vehicle_pack_hotrod,
  offer_vehicle_pack_pickup,
  offer_vehicle_pack_camaro,
  offer_vehicle_pack_pickup_early,
  doubleCash_timer_1,
  doubleCash_timer_2,
  permanent_pack,
  bundle_tier_10,
  bundle_tier_20,
  bundle_tier_25,
  bundle_tier_35,
  bundle_tier_50,
  bundle_tier_100,
  unlimitedStoryEnergy,
  unlimitedTurretEnergy,
  unlimitedChallengeEnergy,
  unlimitedEnduranceEnergy,
  unlimitedPVPEnergy,
  bundle_tier_1,
  bundle_tier_2,
  bundle_tier_3,
  bundle_tier_4,
  bundle_tier_5,
  bundle_tier_6,
  bundle_tier_7,
  bundle_tier_8,
  bundle_tier_9,
  bundle_tier_15,
  bundle_tier_30,
  bundle_tier_40,
  bundle_tier_45,
  bundle_tier_60,
  bundle_tier_75,
  bundle_tier_80,
  bundle_tier_90,

  /// <summary>
  /// Pinned at 100 so entries after it stay out of the product range.
  /// </summary>
  none = 100,
  watch_video_coin,
  watch_video_gold,
  watch_video_challenge_ticket,
  watch_video_endurance_ticket
}

public enum eLayer
{
  Road,
  RoadObject
}

public enum eLeaderboard
{
  SurvivalHighscore,
  SurvivalBestDistance,
  SurvivalBestKills,
  SurvivalBestCombo
}

/// <summary>
/// Leagues start at 1; max sits one past the last real league as a bound.
/// </summary>
public enum eLeagueID
{
  bronze = 1,
  silver = 2,
  gold = 3,
  ruby = 4,
  diamond = 5,

  max = 6
}

public enum eLevel
{
  Splash,
  Garage,
  Mission
}

public enum eLevelMode
{
  level,
  challenge,
  endurance,
  explore,
  pvp,
  turret,
  guild
}

public enum eLootSize
{
  tiny,
  small,
  average,
  big,
  epic
}

public enum eMenuTutorialId
{
  none = 0
}

public enum eMetascore
{
  Tier_1_levelup,
  Tier_2_levelup,
  Tier_3_levelup,
  Tier_4_levelup,
  Tier_5_levelup,
  Achievement_lvl_1,
  Achievement_lvl_2,
  Achievement_lvl_3,
  Challenge_lvl_1,
  Challenge_lvl_2,
  Challenge_lvl_3,
  Endurance_pos_1,
  Endurance_pos_2,
  Endurance_pos_3,
  Scavenge_complete,
  Buy_part
}

public enum eModifierDurationType
{
  none,
  permanent,
  timer,
  war
}

/// <summary>
/// Value 3 is skipped, so placements cannot be treated as a contiguous index.
/// </summary>
public enum ePartPlacement
{
  Paint = 0,
  Vinyl = 1,
  Wheel = 2,
  FrontBumper = 4,
  BackBumper = 5,
  Roof = 6,
  Top = 7,
  Side = 8,
  Window = 9,
  Weapon = 10
}
