using GameResource;
using UnityEngine;

/// <summary>
/// A mission pairs a goal type with a target value (paramReach) and an optional distance window
/// (minDistance..maxDistance, in the same units as MissionSystem.ingameParams.distance). It builds
/// the long and short texts shown to the player and reports whether the run has reached the
/// window's start or end.
/// </summary>
public class Mission
{
    /// <summary>
    /// Members take implicit integer values in declaration order. Inserting or reordering a member
    /// shifts every value after it, so any saved or serialized numeric value would then map to a
    /// different mission. New members are safest appended at the end.
    /// </summary>
    public enum eType
    {
        NoEvent,
        Distance,
        Score,
        Combo,
        Combo15,
        Combo20,
        Combo30,
        Combo40,
        Combo50,
        Combo60,

        Play,
        Die_OutOfFuel,
        Die_OutOfArmor,
        Revive,
        BeastModeXTimes,
        BeastModeTime,
        Jump,
        ConsumeFuel,
        LoseArmor,
        KillZombies,
        HitJumpers,
        KillZombiesInBeast,
        KillZombiesWithExplosives,
        HitFatZombiesInBeastMode,
        HitStrikersInBeastMode,
        HitJumpersInBeastMode,
        HitZombies,
        ScrapeOffZombies,
        SawZombies,
        KillZombiesAfterDie,
        HitBarrelsInBeastMode,


        UseWeapon,
        ShootXExplosives,
        ShootXStriker,
        ShootXZombies,
        ShootXFatZombies,
        ShootXJumpers,
        HitObject,
        PickupSpecialObject,
        PickupPowerUpXTimes,
        PickupArmorsXTimes,
        PickupWeaponXTimes,
        PickupFuelXTimes,
        PickupBeastModeXTimes,
        PickupCoinsXTimes,

        ReachCity,
        GetOutOfCity,
        ReachTunnel,
        GetOutOfTunnel,
        ReachDesert,
        GetOutOfDesert,
        ReachForest,
        GetOutOfForest,
        ReachAlley,

        DontUseWeapon,
        DontLoseArmor,
        DontHitZombie,
        AvoidFatZombies,
        AvoidStrikers,
        AvoidAllFatZombies,
        AvoidAllStrikers,
        BlowUpAllBarrels,
        KillAllZombies,
        KillAllGrabbers,
        KillAllStrikers,
        KillAllFatZombies,
        KillMarkedZombies,
        DestroyMarkedBarrels,
        DestroyMarkedBarriers,

        StayLeftSideForXSeconds,
        StayRightSideForXSeconds,
        KillXzombiesLeftSide,
        KillXzombiesRightSide,
        DontKillZombiesLeftSide,
        DontKillZombiesRightSide,
        DontKillMoreZombiesThan,
        DontHaveBiggerComboThanX,

        ReachTarget,
        HaveXArmor,

        /// <summary>
        /// Has its own long text ("coming soon") but no icon group or short name, so GetIcon gives
        /// none and ToStringShortName gives an empty string.
        /// </summary>
        NoMoreMissions,

        MissZombie,
        ShootXBarriers,
        DontKillGrabberZombies,             // không giết zombie có kỹ năng bắt ngừoi chơi

        KillSomeMarkedZombies,              // giết một số zombie bị đánh dấu
        DestroySomeMarkedBarrels,           // phá hủy một số thùng thuốc nổ bị đánh dấu

        #region Retention modes

        CompleteStoryLevelTier1,            // hoàn thành các cấp độ ở Tier 1
        CompleteStoryLevelCount,            // hoàn thành một số các cấp độ bất kì
        CompleteStoryMission,               // hoàn thành một nhiệm vụ ở chế độ câu chuyện

        UpgradeCar,                         // nâng cấp thành công một chiếc xe
        UpgradeWeapon,                      // nâng cấp thành công một vũ khí
        BuyPart,                            // mua một bộ phận xe

        Scavage,

        EnduranceTop10,                     // kết quả chạy top 10 cấp độ kiên trì
        EnduranceTop5,                      // kết quả chạy top 5 cấp độ kiên trì
        EnduranceTop3,                      // kết quả chạy top 3 cấp độ kiên trì

        CompleteChallenge,                  // hoàn thành một thử thách

        CompleteQuest,

        #endregion

        #region Mystery Boxes


        GetTokenBronze,                     // thu thập đồng xu đồng
        GetTokenSilver,                     // thu thập đồng xu bạc
        GetTokenGold,                       // thu thập đồng xu vàng

        GetTokenVehicleBronze,              // thu thập đồng xu phương tiện đồng
        GetTokenVehicleSilver,              // thu thập đồng xu phương tiện bạc
        GetTokenVehicleGold,                // thu thập đồng xu phương tiện vàng

        GetTokenVehicleUpgradeBronze,       // thu thập đồng xu nâng cấp phương tiện đồng
        GetTokenVehicleUpgradeSilver,       // thu thập đồng xu nâng cấp phương tiện bạc
        GetTokenVehicleUpgradeGold,         // thu thập đồng xu nâng cấp phương tiện vàng

        GetTokenVehiclePartBronze,          // thu thập đồng xu bộ phận phương tiện đồng
        GetTokenVehiclePartSilver,          // thu thập đồng xu bộ phận phương tiện bạc
        GetTokenVehiclePartGold,            // thu thập đồng xu bộ phận phương tiện vàng

        GetTokenWeaponBronze,               // thu thập đồng xu vũ khí đồng
        GetTokenWeaponSilver,               // thu thập đồng xu vũ khí bạc
        GetTokenWeaponGold,                 // thu thập đồng xu vũ khí vàng

        GetTokenWeaponUpgradeBronze,        // thu thập đồng xu nâng cấp vũ khí đồng
        GetTokenWeaponUpgradeSilver,        // thu thập đồng xu nâng cấp vũ khí bạc
        GetTokenWeaponUpgradeGold,          // thu thập đồng xu nâng cấp vũ khí vàng

        SpendGold,
        SpendCoins,

        #endregion

        #region Forge

        ForgeToken,
        ForgeSilverToken,
        ForgeGoldToken,

        #endregion

        #region Daily Quest

        BuyWeaponRifle,
        BuyWeaponMinigun,
        BuyWeaponShotgun,

        EvolveRifle,
        EvolveMinigun,
        EvolveShotgun,

        CompleteEveryOtherDailyQuest,

        OpenMysteryBox,
        OpenMysteryBoxForGold,
        BuyIAP,
        GetAmmo,
        GetAmmoForRifle,
        GetAmmoForShotgun,
        GetAmmoForMinigun,
        GetGold,
        GetCoins,

        #endregion

        #region Spend Mysterybox stat

        SpendTokenBronze,                     // spend thu thập đồng xu đồng
        SpendTokenSilver,                     // spend thu thập đồng xu bạc
        SpendTokenGold,                       // spend thu thập đồng xu vàng

        SpendTokenVehicleBronze,              // spend thu thập đồng xu phương tiện đồng
        SpendTokenVehicleSilver,              // spend thu thập đồng xu phương tiện bạc
        SpendTokenVehicleGold,                // spend thu thập đồng xu phương tiện vàng

        SpendTokenVehicleUpgradeBronze,       // spend thu thập đồng xu nâng cấp phương tiện đồng
        SpendTokenVehicleUpgradeSilver,       // spend thu thập đồng xu nâng cấp phương tiện bạc
        SpendTokenVehicleUpgradeGold,         // spend thu thập đồng xu nâng cấp phương tiện vàng

        SpendTokenVehiclePartBronze,          // spend thu thập đồng xu bộ phận phương tiện đồng
        SpendTokenVehiclePartSilver,          // spend thu thập đồng xu bộ phận phương tiện bạc
        SpendTokenVehiclePartGold,            // spend thu thập đồng xu bộ phận phương tiện vàng

        SpendTokenWeaponBronze,               // spend thu thập đồng xu vũ khí đồng
        SpendTokenWeaponSilver,               // spend thu thập đồng xu vũ khí bạc
        SpendTokenWeaponGold,                 // spend thu thập đồng xu vũ khí vàng

        SpendTokenWeaponUpgradeBronze,        // spend thu thập đồng xu nâng cấp vũ khí đồng
        SpendTokenWeaponUpgradeSilver,        // spend thu thập đồng xu nâng cấp vũ khí bạc
        SpendTokenWeaponUpgradeGold,          // spend thu thập đồng xu nâng cấp vũ khí vàng

        #endregion

        #region Game Modes

        CompleteStoryLevelTier2,
        CompleteStoryLevelTier3,
        CompleteStoryLevelTier4,

        HeadShot,
        PlayTurret,

        /// <summary>
        /// Several members on one line still take consecutive values, the same as one per line.
        /// </summary>
        WinChallenge, WinChallenge2Stars, WinChallenge3Stars,

        #endregion

        BuyCar,

        BountyCollect,
        HitBarrels,

        PlayXPVP,
        WinXPVP,

        RankUpX, ReachSilver, ReachGold, ReachDiamond,

        CollectAllItems,

        //guild weekly
        WinXGuildBattle,
        GW_MemberGuildXDays,
        GW_DonateXCash,
        GW_GetXWarPoint,
        GW_PlayXBattles,
    }

    /// <summary>
    /// These are the icon groups GetIcon picks from. The value none covers every type GetIcon does
    /// not list.
    /// </summary>
    public enum eIcon
    {
        none,
        distance,
        score,
        general,
        zombies,
        zombies_shoot,
        objects,
        location,
        special,
    };

    /// <summary>
    /// Set once by the constructor from type. Assigning type later does not refresh this field.
    /// </summary>
    public eIcon iconType;
    public eType type;

    /// <summary>
    /// Target count or amount. Most texts show it cast to int, so a fractional value such as 2.7
    /// displays as 2. The values 1 and 2 also choose fixed "once" or "twice" wording for some
    /// types.
    /// </summary>
    public float paramReach = 0;        // giá trị Mission

    /// <summary>
    /// GetDescription adds the one-ride text only in endurance mode, even when this is true.
    /// </summary>
    public bool isOneMatch = false;     // nếu là true, chỉ hoàn thành trong 1 trận, nếu false mặc định

    public bool inBeastMode = false;    // nếu là true trong chế độ xe, nếu false không

    /// <summary>
    /// Zero means the mission has no start point and counts from the beginning of the run (see
    /// IsStarted).
    /// </summary>
    public int minDistance = 0;         
    /// <summary>
    /// Zero means the mission has no end point. IsEnded then reports true at any distance.
    /// </summary>
    public int maxDistance = 0;

    /// <summary>
    /// p becomes paramReach, and minDist and maxDist become the distance window, where 0 leaves
    /// that side open. The icon is derived here, so it matches the type only as of construction.
    /// </summary>
    public Mission(eType type, float p, bool isOne, int minDist = 0, int maxDist = 0 , bool inBeast= false)
    {
        this.type = type;
        this.paramReach = p;
        this.isOneMatch = isOne;

        this.minDistance = minDist;
        this.maxDistance = maxDist;
        this.inBeastMode = inBeast;

        iconType = GetIcon();
    }

    /// <summary>
    /// Maps the type to its icon group. Every type not listed falls through to none, including
    /// ShootXBarriers, KillSomeMarkedZombies, DestroySomeMarkedBarrels, NoEvent, and all retention,
    /// token, forge, daily-quest and guild types.
    /// </summary>
    public Mission.eIcon GetIcon()
    {
        switch (type)
        {
            case Mission.eType.Distance:
                {
                    return Mission.eIcon.distance;
                }
            case Mission.eType.Score:
            case Mission.eType.Combo:
            case Mission.eType.Combo15:
            case Mission.eType.Combo20:
            case Mission.eType.Combo30:
            case Mission.eType.Combo40:
            case Mission.eType.Combo50:
            case Mission.eType.Combo60:
            case Mission.eType.DontHaveBiggerComboThanX:
                {
                    return Mission.eIcon.score;
                }
            case Mission.eType.Play:
            case Mission.eType.Revive:
            case Mission.eType.BeastModeXTimes:
            case Mission.eType.BeastModeTime:
            case Mission.eType.Jump:
            case Mission.eType.ConsumeFuel:
                {
                    return Mission.eIcon.general;
                }
            // KillZombiesWithExplosives is grouped here for its icon, yet IsShootingMission
            // reports true for it. The icon group and the shooting flag are decided independently.
            case Mission.eType.KillZombies:
            case Mission.eType.HitJumpers:
            case Mission.eType.KillZombiesInBeast:
            case Mission.eType.KillZombiesWithExplosives:
            case Mission.eType.HitFatZombiesInBeastMode:
            case Mission.eType.HitStrikersInBeastMode:
            case Mission.eType.HitJumpersInBeastMode:
            case Mission.eType.HitZombies:
            case Mission.eType.ScrapeOffZombies:
            case Mission.eType.SawZombies:
            case Mission.eType.KillZombiesAfterDie:
            case Mission.eType.KillAllZombies:
            case Mission.eType.KillAllGrabbers:
            case Mission.eType.KillAllStrikers:
            case Mission.eType.KillAllFatZombies:
            case Mission.eType.KillMarkedZombies:
            case Mission.eType.KillXzombiesLeftSide:
            case Mission.eType.KillXzombiesRightSide:
            case Mission.eType.DontKillZombiesLeftSide:
            case Mission.eType.DontKillZombiesRightSide:
            case Mission.eType.DontKillMoreZombiesThan:
            case Mission.eType.MissZombie:
            case Mission.eType.DontKillGrabberZombies:
            case Mission.eType.HeadShot:
                {
                    return Mission.eIcon.zombies;
                }
            case Mission.eType.UseWeapon:
            case Mission.eType.ShootXStriker:
            case Mission.eType.ShootXZombies:
            case Mission.eType.ShootXFatZombies:
            case Mission.eType.ShootXJumpers:
                {
                    return Mission.eIcon.zombies_shoot;
                }
            // DestroyMarkedBarrels, DestroyMarkedBarriers and ShootXExplosives take the objects
            // icon, even though IsShootingMission counts them as shooting missions.
            case Mission.eType.HitBarrelsInBeastMode:
            case Mission.eType.ShootXExplosives:
            case Mission.eType.HitObject:
            case Mission.eType.PickupSpecialObject:
            case Mission.eType.PickupPowerUpXTimes:
            case Mission.eType.PickupArmorsXTimes:
            case Mission.eType.PickupWeaponXTimes:
            case Mission.eType.PickupFuelXTimes:
            case Mission.eType.PickupBeastModeXTimes:
            case Mission.eType.PickupCoinsXTimes:
            case Mission.eType.BlowUpAllBarrels:
            case Mission.eType.DestroyMarkedBarrels:
            case Mission.eType.DestroyMarkedBarriers:
                {
                    return Mission.eIcon.objects;
                }
            case Mission.eType.ReachCity:
            case Mission.eType.GetOutOfCity:
            case Mission.eType.ReachTunnel:
            case Mission.eType.GetOutOfTunnel:
            case Mission.eType.ReachDesert:
            case Mission.eType.GetOutOfDesert:
            case Mission.eType.ReachForest:
            case Mission.eType.GetOutOfForest:
            case Mission.eType.ReachAlley:
            case Mission.eType.ReachTarget:
                {
                    return Mission.eIcon.location;
                }
            case Mission.eType.Die_OutOfFuel:
            case Mission.eType.Die_OutOfArmor:
            case Mission.eType.LoseArmor:
            case Mission.eType.DontUseWeapon:
            case Mission.eType.DontLoseArmor:
            case Mission.eType.DontHitZombie:
            case Mission.eType.AvoidFatZombies:
            case Mission.eType.AvoidStrikers:
            case Mission.eType.AvoidAllFatZombies:
            case Mission.eType.AvoidAllStrikers:
            case Mission.eType.StayLeftSideForXSeconds:
            case Mission.eType.StayRightSideForXSeconds:
            case Mission.eType.HaveXArmor:
                {
                    return Mission.eIcon.special;
                }
        }
        return Mission.eIcon.none;
    }

    /// <summary>
    /// True for the types listed here only. The set differs from the zombies_shoot icon group: it
    /// also covers barrel, barrier and explosive missions, so the two lists must be kept in step by
    /// hand when types are added.
    /// </summary>
    public bool IsShootingMission()
    {
        switch (type)
        {
            case Mission.eType.UseWeapon:
            case Mission.eType.ShootXExplosives:
            case Mission.eType.ShootXStriker:
            case Mission.eType.ShootXZombies:
            case Mission.eType.ShootXFatZombies:
            case Mission.eType.ShootXJumpers:
            case Mission.eType.DestroyMarkedBarrels:
            case Mission.eType.DestroyMarkedBarriers:
            case Mission.eType.ShootXBarriers:
            case Mission.eType.DestroySomeMarkedBarrels:
            case Mission.eType.KillZombiesWithExplosives:
                {
                    return true;
                }
        }
        return false;
    }



    /// <summary>
    /// Builds the full player-facing text. First it picks a base sentence from the type; then, in
    /// order, it adds the distance-window suffix, the one-ride suffix (endurance mode only), and
    /// the beast-mode suffix, each preceded by a space. gm must be non-null whenever isOneMatch is
    /// true, because its LevelMode is read then.
    /// </summary>
    public string GetDescription(GameMode gm)
    {
        string text = string.Empty;

        // paramReach is truncated to int, formatted as a cash-style number and colorized. Most
        // counted missions show this string.
        string param_strV1 = Util.Colorize(Util.FormatCash((int)this.paramReach, false), 2);

        // This variant clamps the value first (to at least 1, or to at least 100 for Distance),
        // unlike param_strV1.
        string param_strV2 = this.ToStringParam((float)this.paramReach);

        switch (this.type)
        {
            case Mission.eType.Distance:
                {
                    // Distance uses the distance formatter on the raw value instead of the cash
                    // formatter.
                    text += string.Format(Localization.Localize("MISSION_distance"), Util.Colorize(Util.FormatDistance((int)this.paramReach), 2));
                    break;
                }
            case Mission.eType.Score:
                {
                    text += string.Format(Localization.Localize("MISSION_score"), param_strV1);
                    break;
                }
            case Mission.eType.Combo:
                {
                    // The "x" is appended before colorizing, so a value of 25 shows as a colored
                    // "25x".
                    text += string.Format(Localization.Localize("MISSION_combo"), Util.Colorize(Util.FormatCash((int)this.paramReach, false) + "x", 2));
                    break;
                }
            case Mission.eType.Combo15:
                // This is an exact float comparison. A target of exactly 1 reads as a single 15x
                // combo, while any other value, including 0, uses the "x times" wording with the
                // count.
                if (this.paramReach == 1)
                {
                    text += string.Format(Localization.Localize("MISSION_combo"), Util.Colorize("15x", 2));
                }
                else
                {
                    text += string.Format(Localization.Localize("MISSION_combo_x_times"), Util.Colorize("15x", 2), param_strV1);
                }
                break;
            case Mission.eType.Combo20:
                if (this.paramReach == 1)
                {
                    text += string.Format(Localization.Localize("MISSION_combo"), Util.Colorize("20x", 2));
                }
                else
                {
                    text += string.Format(Localization.Localize("MISSION_combo_x_times"), Util.Colorize("20x", 2), param_strV1);
                }
                break;
            case Mission.eType.Combo30:
                if (this.paramReach == 1)
                {
                    text += string.Format(Localization.Localize("MISSION_combo"), Util.Colorize("30x", 2));
                }
                else
                {
                    text += string.Format(Localization.Localize("MISSION_combo_x_times"), Util.Colorize("30x", 2), param_strV1);
                }
                break;
            case Mission.eType.Combo40:
                if (this.paramReach == 1)
                {
                    text += string.Format(Localization.Localize("MISSION_combo"), Util.Colorize("40x", 2));
                }
                else
                {
                    text += string.Format(Localization.Localize("MISSION_combo_x_times"), Util.Colorize("40x", 2), param_strV1);
                }
                break;
            case Mission.eType.Combo50:
                if (this.paramReach == 1)
                {
                    text += string.Format(Localization.Localize("MISSION_combo"), Util.Colorize("50x", 2));
                }
                else
                {
                    text += string.Format(Localization.Localize("MISSION_combo_x_times"), Util.Colorize("50x", 2), param_strV1);
                }
                break;
            case Mission.eType.Combo60:
                if (this.paramReach == 1)
                {
                    text += string.Format(Localization.Localize("MISSION_combo"), Util.Colorize("60x", 2));
                }
                else
                {
                    text += string.Format(Localization.Localize("MISSION_combo_x_times"), Util.Colorize("60x", 2), param_strV1);
                }
                break;
            case Mission.eType.ConsumeFuel:
                {
                    text += string.Format(Localization.Localize("MISSION_consume_fuel"), param_strV1);
                    break;
                }
            case Mission.eType.LoseArmor:
                {
                    text += string.Format(Localization.Localize("MISSION_lose_armor"), param_strV1);
                    break;
                }
            case Mission.eType.KillZombies:
                {
                    text += string.Format(Localization.Localize("MISSION_kill_zombies"), param_strV1);
                    break;
                }
            case Mission.eType.KillSomeMarkedZombies:
                {
                    text += string.Format(Localization.Localize("MISSION_kill_some_marked"), param_strV1);
                    break;
                }
            case Mission.eType.KillAllZombies:
                {
                    text += Localization.Localize("MISSION_kill_all_zombies");
                    break;
                }
            case Mission.eType.HitJumpers:
                {
                    text += string.Format(Localization.Localize("MISSION_hit_grabbers"), param_strV1);
                    break;
                }
            case Mission.eType.KillAllGrabbers:
                {
                    text += Localization.Localize("MISSION_kill_all_grabbers");
                    break;
                }
            case Mission.eType.HitJumpersInBeastMode:
                {
                    text += string.Format(Localization.Localize("MISSION_hit_grabbers_in_beastmode"), param_strV1);
                    break;
                }
            case Mission.eType.KillZombiesInBeast:
                {
                    text += string.Format(Localization.Localize("MISSION_kill_in_beast"), param_strV1);
                    break;
                }
            case Mission.eType.HitStrikersInBeastMode:
                {
                    text += string.Format(Localization.Localize("MISSION_hit_strikers_in_beast"), param_strV1);
                    break;
                }
            case Mission.eType.KillAllStrikers:
                {
                    text += Localization.Localize("MISSION_kill_all_strikers");
                    break;
                }
            case Mission.eType.HitFatZombiesInBeastMode:
                {
                    text += string.Format(Localization.Localize("MISSION_hit_crusher_in_beast"), param_strV1);
                    break;
                }
            case Mission.eType.KillAllFatZombies:
                {
                    text += Localization.Localize("MISSION_kill_all_crusher");
                    break;
                }
            case Mission.eType.KillMarkedZombies:
                {
                    text += Localization.Localize("MISSION_kill_marked");
                    break;
                }
            case Mission.eType.DestroyMarkedBarrels:
                {
                    text += Localization.Localize("MISSION_destroy_marked_barrels");
                    break;
                }
            case Mission.eType.DestroySomeMarkedBarrels:
                {
                    text += Localization.Localize("MISSION_destroy_some_marked_barrels");
                    break;
                }
            case Mission.eType.DestroyMarkedBarriers:
                {
                    text += Localization.Localize("MISSION_destroy_marked_barriers");
                    break;
                }
            case Mission.eType.StayLeftSideForXSeconds:
                {
                    text += string.Format(Localization.Localize("MISSION_stay_left"), param_strV1);
                    break;
                }
            case Mission.eType.StayRightSideForXSeconds:
                {
                    text += string.Format(Localization.Localize("MISSION_stay_right"), param_strV1);
                    break;
                }
            case Mission.eType.KillXzombiesLeftSide:
                {
                    text += string.Format(Localization.Localize("MISSION_kill_left"), param_strV1);
                    break;
                }
            case Mission.eType.KillXzombiesRightSide:
                {
                    text += string.Format(Localization.Localize("MISSION_kill_right"), param_strV1);
                    break;
                }
            case Mission.eType.DontHaveBiggerComboThanX:
                {
                    text += string.Format(Localization.Localize("MISSION_dont_have_combo"), Util.Colorize(Util.FormatCash((int)this.paramReach, false) + "x", 2));
                    break;
                }
            case Mission.eType.ReachTarget:
                {
                    text += Localization.Localize("MISSION_reach_target");
                    break;
                }
            case Mission.eType.DontKillMoreZombiesThan:
                {
                    text += string.Format(Localization.Localize("MISSION_dont_kill_more"), param_strV1);
                    break;
                }
            case Mission.eType.DontKillZombiesLeftSide:
                {
                    text += Localization.Localize("MISSION_dont_kill_left");
                    break;
                }
            case Mission.eType.DontKillZombiesRightSide:
                {
                    text += Localization.Localize("MISSION_dont_kill_right");
                    break;
                }
            case Mission.eType.DontKillGrabberZombies:
                {
                    text += Localization.Localize("MISSION_dont_kill_grabber");
                    break;
                }
            case Mission.eType.HaveXArmor:
                {
                    text += string.Format(Localization.Localize("MISSION_have_armor"), param_strV1);
                    break;
                }
            case Mission.eType.KillZombiesAfterDie:
                {
                    text += string.Format(Localization.Localize("MISSION_kill_after_die"), param_strV1);
                    break;
                }
            case Mission.eType.ShootXZombies:
                {
                    text += string.Format(Localization.Localize("MISSION_shoot_zombies"), param_strV1);
                    break;
                }
            case Mission.eType.ShootXBarriers:
                {
                    text += string.Format(Localization.Localize("MISSION_shoot_barriers"), param_strV1);
                    break;
                }
            case Mission.eType.ShootXFatZombies:
                {
                    text += string.Format(Localization.Localize("MISSION_shoot_crushers"), param_strV1);
                    break;
                }
            case Mission.eType.ShootXJumpers:
                {
                    text += string.Format(Localization.Localize("MISSION_shoot_grabbers"), param_strV1);
                    break;
                }
            case Mission.eType.KillZombiesWithExplosives:
                {
                    text += string.Format(Localization.Localize("MISSION_blow_up"), param_strV1);
                    break;
                }
            case Mission.eType.HitZombies:
                {
                    text += string.Format(Localization.Localize("MISSION_hit_zombies"), param_strV1);
                    break;
                }
            case Mission.eType.HitBarrelsInBeastMode:
                {
                    text += string.Format(Localization.Localize("MISSION_hit_barrels_in_beast"), param_strV1);
                    break;
                }
            case Mission.eType.ScrapeOffZombies:
                {
                    text += string.Format(Localization.Localize("MISSION_scrape"), param_strV1);
                    break;
                }
            // Values 1 and 2 select fixed once and twice sentences with no number. Every other
            // value, including 0, goes to the formatted "x times" text. The same pattern repeats
            // for the fuel, armor, weapon, revive, lose-armor and jump cases below.
            case Mission.eType.Play:
                {
                    if (this.paramReach == 1)
                    {
                        text += Localization.Localize("MISSION_play_once");
                    }
                    else if (this.paramReach == 2)
                    {
                        text += Localization.Localize("MISSION_play_twice");
                    }
                    else
                    {
                        text += string.Format(Localization.Localize("MISSION_play_x_times"), param_strV1);
                    }
                    break;
                }
            case Mission.eType.Die_OutOfFuel:
                {
                    if (this.paramReach == 1)
                    {
                        text += Localization.Localize("MISSION_run_out_of_fuel_once");
                    }
                    else if (this.paramReach == 2)
                    {
                        text += Localization.Localize("MISSION_run_out_of_fuel_twice");
                    }
                    else
                    {
                        text += string.Format(Localization.Localize("MISSION_run_out_of_fuel_x_times"), param_strV1);
                    }
                    break;
                }
            case Mission.eType.Die_OutOfArmor:
                {
                    if (this.paramReach == 1)
                    {
                        text += Localization.Localize("MISSION_run_out_of_armor_once");
                    }
                    else if (this.paramReach == 2)
                    {
                        text += Localization.Localize("MISSION_run_out_of_armor_twice");
                    }
                    else
                    {
                        text += string.Format(Localization.Localize("MISSION_run_out_of_armor_x_times"), param_strV1);
                    }
                    break;
                }
            case Mission.eType.UseWeapon:
                {
                    if (this.paramReach == 1)
                    {
                        text += Localization.Localize("MISSION_use_weapon_once");
                    }
                    else if (this.paramReach == 2)
                    {
                        text += Localization.Localize("MISSION_use_weapon_twice");
                    }
                    else
                    {
                        text += string.Format(Localization.Localize("MISSION_use_weapon_x_times"), param_strV1);
                    }
                    break;
                }
            case Mission.eType.Revive:
                {
                    if (this.paramReach == 1)
                    {
                        text += Localization.Localize("MISSION_revive_once");
                    }
                    else if (this.paramReach == 2)
                    {
                        text += Localization.Localize("MISSION_revive_twice");
                    }
                    else
                    {
                        text += string.Format(Localization.Localize("MISSION_revive_x_times"), param_strV1);
                    }
                    break;
                }
            case Mission.eType.DontUseWeapon:
                {
                    text += Localization.Localize("MISSION_dont_use_weapon");
                    break;
                }
            case Mission.eType.DontLoseArmor:
                {
                    if (this.paramReach == 1)
                    {
                        text += Localization.Localize("MISSION_dont_lose_armor_once");
                    }
                    else if (this.paramReach == 2)
                    {
                        text += Localization.Localize("MISSION_dont_lose_armor_twice");
                    }
                    else
                    {
                        text += string.Format(Localization.Localize("MISSION_dont_lose_armor_x_times"), param_strV1);
                    }
                    break;
                }
            case Mission.eType.ShootXExplosives:
                {
                    text += string.Format(Localization.Localize("MISSION_shoot_barrels"), param_strV1);
                    break;
                }
            case Mission.eType.BlowUpAllBarrels:
                {
                    text += Localization.Localize("MISSION_blow_up_barrels");
                    break;
                }
            case Mission.eType.BeastModeTime:
                {
                    text += string.Format(Localization.Localize("MISSION_drive_in_beast"), param_strV1);
                    break;
                }
            case Mission.eType.HitObject:
                {
                    text += string.Format(Localization.Localize("MISSION_hit_object"), param_strV1);
                    break;
                }
            case Mission.eType.Jump:
                {
                    if (this.paramReach == 1)
                    {
                        text += Localization.Localize("MISSION_jump_once");
                    }
                    else if (this.paramReach == 2)
                    {
                        text += Localization.Localize("MISSION_jump_twice");
                    }
                    else
                    {
                        text += string.Format(Localization.Localize("MISSION_jump_x_times"), param_strV1);
                    }
                    break;
                }
            case Mission.eType.PickupSpecialObject:
                {
                    text += string.Format(Localization.Localize("MISSION_pick_up_special"), param_strV1);
                    break;
                }
            case Mission.eType.ReachCity:
                {
                    text += Localization.Localize("MISSION_reach_city");
                    break;
                }
            case Mission.eType.GetOutOfCity:
                {
                    text += Localization.Localize("MISSION_out_of_city");
                    break;
                }
            case Mission.eType.ReachTunnel:
                {
                    text += Localization.Localize("MISSION_reach_tunnel");
                    break;
                }
            case Mission.eType.GetOutOfTunnel:
                {
                    text += Localization.Localize("MISSION_out_of_tunnel");
                    break;
                }
            case Mission.eType.ReachDesert:
                {
                    text += Localization.Localize("MISSION_reach_desert");
                    break;
                }
            case Mission.eType.GetOutOfDesert:
                {
                    text += Localization.Localize("MISSION_out_of_desert");
                    break;
                }
            case Mission.eType.ReachForest:
                {
                    text += Localization.Localize("MISSION_reach_forest");
                    break;
                }
            case Mission.eType.GetOutOfForest:
                {
                    text += Localization.Localize("MISSION_out_of_forest");
                    break;
                }
            case Mission.eType.PickupPowerUpXTimes:
                {
                    text += string.Format(Localization.Localize("MISSION_pick_up_powerup"), param_strV1);
                    break;
                }
            case Mission.eType.PickupWeaponXTimes:
                {
                    text += string.Format(Localization.Localize("MISSION_pick_up_ammo_powerup"), param_strV1);
                    break;
                }
            case Mission.eType.PickupArmorsXTimes:
                {
                    text += string.Format(Localization.Localize("MISSION_pick_up_armor_powerup"), param_strV1);
                    break;
                }
            case Mission.eType.PickupFuelXTimes:
                {
                    text += string.Format(Localization.Localize("MISSION_pick_up_fuel_powerup"), param_strV1);
                    break;
                }
            case Mission.eType.PickupBeastModeXTimes:
                {
                    text += string.Format(Localization.Localize("MISSION_pick_up_beast_powerup"), param_strV1);
                    break;
                }
            case Mission.eType.PickupCoinsXTimes:
                {
                    text += string.Format(Localization.Localize("MISSION_pick_up_coins"), param_strV1);
                    break;
                }
            case Mission.eType.SawZombies:
                {
                    text += string.Format(Localization.Localize("MISSION_saw"), param_strV1);
                    break;
                }
            case Mission.eType.ShootXStriker:
                {
                    text += string.Format(Localization.Localize("MISSION_shoot_strikers"), param_strV1);
                    break;
                }
            case Mission.eType.DontHitZombie:
                {
                    text += string.Format(Localization.Localize("MISSION_dont_hit_zombies"), param_strV1);
                    break;
                }
            case Mission.eType.AvoidFatZombies:
                {
                    text += string.Format(Localization.Localize("MISSION_avoid_crushers"), param_strV1);
                    break;
                }
            case Mission.eType.AvoidStrikers:
                {
                    text += string.Format(Localization.Localize("MISSION_avoid_strikers"), param_strV1);
                    break;
                }
            case Mission.eType.AvoidAllFatZombies:
                {
                    text += Localization.Localize("MISSION_avoid_all_crushers");
                    break;
                }
            case Mission.eType.AvoidAllStrikers:
                {
                    text += Localization.Localize("MISSION_avoid_all_strikers");
                    break;
                }
            case Mission.eType.BeastModeXTimes:
                {
                    // Only a value of exactly 1 uses the numberless sentence. There is no separate
                    // "twice" form here.
                    text += this.paramReach == 1 ? Localization.Localize("MISSION_use_beast") : string.Format(Localization.Localize("MISSION_use_beast_x_times"), param_strV1);
                    break;
                }
            case Mission.eType.HeadShot:
                {
                    // This text is built from a fixed English sentence rather than a localization
                    // key, so it does not change with the game language.
                    text += "Kill " + param_strV1 + " zombies with headshot";
                    break;
                }

            case Mission.eType.NoMoreMissions:
                {
                    text += Localization.Localize("MISSION_coming_soon");
                    break;
                }
            // NoEvent shares the collect-all-items text.
            case Mission.eType.NoEvent:
            case Mission.eType.CollectAllItems:
                {
                    text += Localization.Localize("MISSION_collect_all_items");
                    break;
                }
            // Any type without a case returns this fixed text immediately. That skips the
            // distance, one-ride and beast suffixes below.
            default:
                {
                    return "Please write description here";
                }
        }
        // Only a start is set, so the text reads "after X". Distances are divided by 1000 for
        // display; for example, a minDistance of 2500 is passed as 2.5.
        if (this.minDistance > 0 && this.maxDistance <= 0) // from X m
        {
            text += " " + string.Format(Localization.Localize("MISSION_after"), Util.FormatFloat(this.minDistance / 1000f));
        }
        else if (this.maxDistance > 0)
        {
            // Both ends are set, so the text reads "between X1 and X2". For example, 1000 and 3000
            // are passed as 1 and 3.
            if (this.minDistance > 0) // from X1 m to X2 m
            {
                text += " " + string.Format(Localization.Localize("MISSION_between"), Util.FormatFloat(this.minDistance / 1000f), Util.FormatFloat(this.maxDistance / 1000f));
            }
            else // from begin to X2 m
            {
                // For HaveXArmor with only an end set, the end distance is shown with the "after"
                // wording. The armor amount is checked at that point rather than within the span.
                if (this.type == Mission.eType.HaveXArmor)
                {
                    text += " " + string.Format(Localization.Localize("MISSION_after"), Util.FormatFloat(this.maxDistance / 1000f));
                }
                else
                {
                    // Other types with only an end set read "within X2"; for example, a
                    // maxDistance of 500 is passed as 0.5.
                    text += " " + string.Format(Localization.Localize("MISSION_within"), Util.FormatFloat(this.maxDistance / 1000f));
                }
            }
        }
        // The one-ride suffix is shown only in endurance mode. In other modes a single-match
        // mission gets no extra text.
        if (this.isOneMatch && gm.LevelMode == eLevelMode.endurance)
        {
            text += " " + Localization.Localize("MISSION_one_ride");
        }
        // The beast-mode suffix comes last, after any distance and one-ride text.
        if (this.inBeastMode)
        {
            text += " " + Localization.Localize("MISSION_in_beast");
        }
        return text;
    }

    /// <summary>
    /// Formats a target value for display. Distance is shown in kilometres with a floor of 100 (0.1
    /// km), so 50 displays as 0.1 km and 2500 as 2.5 km. Every other type is floored at 1 and
    /// truncated to int, so 0 shows as 1 and 3.9 shows as 3.
    /// </summary>
    public string ToStringParam(float param)
    {
        Mission.eType eType = this.type;
        if (eType == Mission.eType.Distance)
        {
            if (param < 100f)
            {
                param = 100f;
            }
            return Util.FormatFloat(param / 1000f) + " km";
        }
        if (param < 1f)
        {
            param = 1f;
        }
        return Util.FormatCash((int)param, false);
    }

    /// <summary>
    /// Returns the short localized label for the type. Types without a case return an empty string,
    /// so callers should expect an empty label rather than null.
    /// </summary>
    public string ToStringShortName()
    {
        switch (this.type)
        {
            case Mission.eType.Distance:
                {
                    return Localization.Localize("MISSION_SHORT_distance");
                }
            case Mission.eType.Score:
                {
                    return Localization.Localize("MISSION_SHORT_score");
                }
            case Mission.eType.Combo:
                {
                    return Localization.Localize("MISSION_SHORT_combo");
                }
            case Mission.eType.Combo15:
                {
                    // The combo size is passed as an int argument into a shared format key. The
                    // key's text must contain a {0} placeholder to show it.
                    return string.Format(Localization.Localize("MISSION_SHORT_x_combo"), 15);
                }
            case Mission.eType.Combo20:
                {
                    return string.Format(Localization.Localize("MISSION_SHORT_x_combo"), 20);
                }
            case Mission.eType.Combo30:
                {
                    return string.Format(Localization.Localize("MISSION_SHORT_x_combo"), 30);
                }
            case Mission.eType.Combo40:
                {
                    return string.Format(Localization.Localize("MISSION_SHORT_x_combo"), 40);
                }
            case Mission.eType.Combo50:
                {
                    return string.Format(Localization.Localize("MISSION_SHORT_x_combo"), 50);
                }
            case Mission.eType.Combo60:
                {
                    return string.Format(Localization.Localize("MISSION_SHORT_x_combo"), 60);
                }
            case Mission.eType.Play:
                {
                    return Localization.Localize("MISSION_SHORT_play");
                }
            case Mission.eType.Die_OutOfFuel:
                {
                    return Localization.Localize("MISSION_SHORT_die_fuel");
                }
            case Mission.eType.Die_OutOfArmor:
                {
                    return Localization.Localize("MISSION_SHORT_die_armor");
                }
            case Mission.eType.ConsumeFuel:
                {
                    return Localization.Localize("MISSION_SHORT_consume_fuel");
                }
            case Mission.eType.LoseArmor:
                {
                    return Localization.Localize("MISSION_SHORT_lose_armor");
                }
            case Mission.eType.Revive:
                {
                    return Localization.Localize("MISSION_SHORT_revive");
                }
            case Mission.eType.BeastModeXTimes:
                {
                    return Localization.Localize("MISSION_SHORT_beastmode_x_times");
                }
            case Mission.eType.BeastModeTime:
                {
                    return Localization.Localize("MISSION_SHORT_beastmode_time");
                }
            case Mission.eType.Jump:
                {
                    return Localization.Localize("MISSION_SHORT_jump");
                }
            case Mission.eType.KillZombies:
                {
                    return Localization.Localize("MISSION_SHORT_kill");
                }
            case Mission.eType.KillAllZombies:
                {
                    return Localization.Localize("MISSION_SHORT_kill_all");
                }
            case Mission.eType.KillZombiesInBeast:
                {
                    return Localization.Localize("MISSION_SHORT_kill_in_beast");
                }
            case Mission.eType.KillZombiesAfterDie:
                {
                    return Localization.Localize("MISSION_SHORT_kill_after_die");
                }
            case Mission.eType.KillZombiesWithExplosives:
                {
                    return Localization.Localize("MISSION_SHORT_explode_zombies");
                }
            case Mission.eType.HitZombies:
                {
                    return Localization.Localize("MISSION_SHORT_hit_zombies");
                }
            case Mission.eType.ScrapeOffZombies:
                {
                    return Localization.Localize("MISSION_SHORT_scrape");
                }
            case Mission.eType.SawZombies:
                {
                    return Localization.Localize("MISSION_SHORT_saw");
                }
            case Mission.eType.AvoidFatZombies:
                {
                    return Localization.Localize("MISSION_SHORT_avoid_crushers");
                }
            case Mission.eType.AvoidStrikers:
                {
                    return Localization.Localize("MISSION_SHORT_avoid_strikers");
                }
            case Mission.eType.AvoidAllFatZombies:
                {
                    return Localization.Localize("MISSION_SHORT_avoid_all_crushers");
                }
            case Mission.eType.AvoidAllStrikers:
                {
                    return Localization.Localize("MISSION_SHORT_avoid_all_strikers");
                }
            case Mission.eType.HitFatZombiesInBeastMode:
                {
                    return Localization.Localize("MISSION_SHORT_hit_crushers_in_beast");
                }
            case Mission.eType.KillAllFatZombies:
                {
                    return Localization.Localize("MISSION_SHORT_kill_all_crushers");
                }
            case Mission.eType.KillAllStrikers:
                {
                    return Localization.Localize("MISSION_SHORT_kill_all_strikers");
                }
            case Mission.eType.HitStrikersInBeastMode:
                {
                    return Localization.Localize("MISSION_SHORT_hit_strikers_in_beast");
                }
            case Mission.eType.KillAllGrabbers:
                {
                    return Localization.Localize("MISSION_SHORT_kill_all_grabbers");
                }
            case Mission.eType.HitJumpers:
                {
                    return Localization.Localize("MISSION_SHORT_hit_grabbers");
                }
            case Mission.eType.HitJumpersInBeastMode:
                {
                    return Localization.Localize("MISSION_SHORT_hit_grabbers_in_beast");
                }

            // The all-marked and some-marked variants share one short label. The same holds for
            // the two marked-barrel types below.
            case Mission.eType.KillMarkedZombies:
            case Mission.eType.KillSomeMarkedZombies:
                {
                    return Localization.Localize("MISSION_SHORT_kill_marked");
                }
            case Mission.eType.HeadShot:
                {
                    return Localization.Localize("MISSION_SHORT_headshot");
                }
            case Mission.eType.UseWeapon:
                {
                    return Localization.Localize("MISSION_SHORT_use_weapon");
                }
            case Mission.eType.ShootXExplosives:
                {
                    return Localization.Localize("MISSION_SHORT_shoot_explosive");
                }
            case Mission.eType.ShootXStriker:
                {
                    return Localization.Localize("MISSION_SHORT_shoot_strikers");
                }
            case Mission.eType.ShootXFatZombies:
                {
                    return Localization.Localize("MISSION_SHORT_shoot_crushers");
                }
            case Mission.eType.ShootXZombies:
                {
                    return Localization.Localize("MISSION_SHORT_shoot_zombies");
                }
            case Mission.eType.ShootXJumpers:
                {
                    return Localization.Localize("MISSION_SHORT_shoot_grabbers");
                }
            case Mission.eType.ShootXBarriers:
                {
                    return Localization.Localize("MISSION_SHORT_shoot_barriers");
                }
            case Mission.eType.BlowUpAllBarrels:
                {
                    return Localization.Localize("MISSION_SHORT_blow_up_barrels");
                }
            case Mission.eType.HitObject:
                {
                    return Localization.Localize("MISSION_SHORT_hit_object");
                }
            case Mission.eType.PickupSpecialObject:
                {
                    return Localization.Localize("MISSION_SHORT_pickup_special");
                }
            case Mission.eType.PickupPowerUpXTimes:
                {
                    return Localization.Localize("MISSION_SHORT_pickup_powerup");
                }
            case Mission.eType.PickupArmorsXTimes:
                {
                    return Localization.Localize("MISSION_SHORT_pickup_armors");
                }
            case Mission.eType.PickupWeaponXTimes:
                {
                    return Localization.Localize("MISSION_SHORT_pickup_weapon");
                }
            case Mission.eType.PickupFuelXTimes:
                {
                    return Localization.Localize("MISSION_SHORT_pickup_fuel");
                }
            case Mission.eType.PickupBeastModeXTimes:
                {
                    return Localization.Localize("MISSION_SHORT_pickup_beast");
                }
            case Mission.eType.PickupCoinsXTimes:
                {
                    return Localization.Localize("MISSION_SHORT_pickup_coins");
                }
            case Mission.eType.HitBarrelsInBeastMode:
                {
                    return Localization.Localize("MISSION_SHORT_hit_barrels_in_beast");
                }
            case Mission.eType.DestroyMarkedBarrels:
            case Mission.eType.DestroySomeMarkedBarrels:
                {
                    return Localization.Localize("MISSION_SHORT_destroy_marked_barrels");
                }
            case Mission.eType.DestroyMarkedBarriers:
                {
                    return Localization.Localize("MISSION_SHORT_destroy_marked_barriers");
                }
            case Mission.eType.ReachCity:
                {
                    return Localization.Localize("MISSION_SHORT_reach_city");
                }
            case Mission.eType.GetOutOfCity:
                {
                    return Localization.Localize("MISSION_SHORT_out_of_city");
                }
            case Mission.eType.ReachTunnel:
                {
                    return Localization.Localize("MISSION_SHORT_reach_tunnel");
                }
            case Mission.eType.GetOutOfTunnel:
                {
                    return Localization.Localize("MISSION_SHORT_out_of_tunnel");
                }
            case Mission.eType.ReachDesert:
                {
                    return Localization.Localize("MISSION_SHORT_reach_desert");
                }
            case Mission.eType.GetOutOfDesert:
                {
                    return Localization.Localize("MISSION_SHORT_out_of_desert");
                }
            case Mission.eType.ReachForest:
                {
                    return Localization.Localize("MISSION_SHORT_reach_forest");
                }
            case Mission.eType.GetOutOfForest:
                {
                    return Localization.Localize("MISSION_SHORT_out_of_forest");
                }
            case Mission.eType.DontUseWeapon:
                {
                    return Localization.Localize("MISSION_SHORT_dont_use_weapon");
                }
            case Mission.eType.DontLoseArmor:
                {
                    return Localization.Localize("MISSION_SHORT_dont_lose_armor");
                }
            case Mission.eType.DontHitZombie:
                {
                    return Localization.Localize("MISSION_SHORT_dont_hit_zombies");
                }
            case Mission.eType.StayLeftSideForXSeconds:
                {
                    return Localization.Localize("MISSION_SHORT_stay_left");
                }
            case Mission.eType.StayRightSideForXSeconds:
                {
                    return Localization.Localize("MISSION_SHORT_stay_right");
                }
            case Mission.eType.DontHaveBiggerComboThanX:
                {
                    return Localization.Localize("MISSION_SHORT_dont_have_bigger_combo");
                }
            case Mission.eType.DontKillMoreZombiesThan:
                {
                    return Localization.Localize("MISSION_SHORT_dont_kill_more");
                }
            case Mission.eType.DontKillZombiesLeftSide:
                {
                    return Localization.Localize("MISSION_SHORT_dont_kill_left");
                }
            case Mission.eType.DontKillZombiesRightSide:
                {
                    return Localization.Localize("MISSION_SHORT_dont_kill_right");
                }
            case Mission.eType.KillXzombiesLeftSide:
                {
                    return Localization.Localize("MISSION_SHORT_kill_on_left");
                }
            case Mission.eType.KillXzombiesRightSide:
                {
                    return Localization.Localize("MISSION_SHORT_kill_on_right");
                }
            case Mission.eType.HaveXArmor:
                {
                    return Localization.Localize("MISSION_SHORT_have_armor");
                }
            case Mission.eType.ReachTarget:
                {
                    return Localization.Localize("MISSION_SHORT_reach_target");
                }
            case Mission.eType.CollectAllItems:
                {
                    return Localization.Localize("MISSION_SHORT_collect_all_items");
                }
        }
        return string.Empty;
    }


    /// <summary>
    /// A minDistance of 0 always counts as started. Otherwise the mission starts once the run
    /// distance reaches it, inclusive: with a minDistance of 1000, it has started at 1000.
    /// </summary>
    public bool IsStarted()
    {
        // This reads the shared MissionSystem.ingameParams, which must already be set when this is
        // called.
        return this.minDistance == 0 || this.minDistance <= MissionSystem.ingameParams.distance;
    }

    /// <summary>
    /// A maxDistance of 0 always reports ended, so a caller using this to close a window must check
    /// for an open end itself. Otherwise the mission ends once the run distance reaches
    /// maxDistance, inclusive: with a maxDistance of 1500, it has ended at 1500.
    /// </summary>
    public bool IsEnded()
    {
        return this.maxDistance == 0 || this.maxDistance <= MissionSystem.ingameParams.distance;
    }
}
