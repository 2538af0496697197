using UnityEngine;
using System;

/// <summary>
/// One energy pool ("keys") of a game mode. A start costs energy; one energy comes back every
/// RECHARGE_SECONDS up to the pool's maximum (its base plus the VIP level's extra). The unlimited
/// purchase of the pool makes it infinite. The count and the time of the next recharge are kept in
/// PlayerPrefs per pool.
/// </summary>
public class EnergySystem
{
    public enum eType
    {
        story,
        challenge,
        endurance,
        pvp,
        turret,
        guild,
    }

    public static Action OnGetEnergy;

    // Base maximum, recharge seconds and refill price per pool, indexed by eType.
    private static readonly int[] BASE_MAX_ENERGY = new int[] { 10, 5, 5, 5, 5, 5 }; // chosen: pool sizes
    private static readonly int[] RECHARGE_SECONDS = new int[] { 600, 1800, 1800, 1200, 1800, 1200 }; // chosen: recharge times
    private static readonly int[] REFILL_GOLD_PRICE = new int[] { 20, 20, 20, 20, 20, 20 }; // chosen: refill prices

    public readonly eType Type;
    private int energies;
    private DateTime nextEnergyTime;

    public EnergySystem(eType type)
    {
        Type = type;
        energies = PlayerPrefs.GetInt("Energy_" + type, MaxEnergy);
        nextEnergyTime = new DateTime(Util.Long_TryParse(PlayerPrefs.GetString("EnergyTime_" + type, "0")));
        Update();
    }

    public int MaxEnergy
    {
        get
        {
            VIPSystem.VIPLevel vip = VIPSystem.GetVIPLevelInfoByPoint(User.Me.Inventory.Get(eItemID.vipPoint));
            int extra = 0;
            if (vip != null)
            {
                switch (Type)
                {
                    case eType.story: extra = vip.extraMaxEnergyStory; break;
                    case eType.challenge: extra = vip.extraMaxEnergyChallenge; break;
                    case eType.endurance: extra = vip.extraMaxEnergyEndurance; break;
                    case eType.pvp: extra = vip.extraMaxEnergyPVP; break;
                    case eType.turret: extra = vip.extraMaxEnergyTurret; break;
                    case eType.guild: extra = vip.extraMaxEnergyGuild; break;
                }
            }
            return BASE_MAX_ENERGY[(int)Type] + extra;
        }
    }

    public int RefillGoldPrice
    {
        get { return REFILL_GOLD_PRICE[(int)Type]; }
    }

    public eItemID RefillItemID
    {
        get
        {
            switch (Type)
            {
                case eType.challenge: return eItemID.refillChallengeEnergy;
                case eType.endurance: return eItemID.refillEnduranceEnergy;
                case eType.pvp: return eItemID.refillPVPEnergy;
                case eType.turret: return eItemID.refillTurretEnergy;
                case eType.guild: return eItemID.refillGuildEnergy;
                default: return eItemID.refillStoryEnergy;
            }
        }
    }

    public eIAP UnlimitedIAPID
    {
        get
        {
            switch (Type)
            {
                case eType.challenge: return eIAP.unlimitedChallengeEnergy;
                case eType.endurance: return eIAP.unlimitedEnduranceEnergy;
                case eType.pvp: return eIAP.unlimitedPVPEnergy;
                case eType.turret: return eIAP.unlimitedTurretEnergy;
                // No purchase makes guild energy unlimited: an id no product has.
                case eType.guild: return (eIAP)(-1);
                default: return eIAP.unlimitedStoryEnergy;
            }
        }
    }

    public ZZSpriteData.eZZSprite Sprite
    {
        get
        {
            switch (Type)
            {
                case eType.challenge: return ZZSpriteData.eZZSprite.icon_energy_challenge_big;
                case eType.endurance: return ZZSpriteData.eZZSprite.icon_energy_endurance_big;
                case eType.pvp: return ZZSpriteData.eZZSprite.icon_energy_pvp_big;
                case eType.turret: return ZZSpriteData.eZZSprite.icon_energy_turret_big;
                case eType.guild: return ZZSpriteData.eZZSprite.icon_guildwar;
                default: return ZZSpriteData.eZZSprite.icon_energy_story_big;
            }
        }
    }

    public bool IsInfinty()
    {
        UserInfo me = User.Me;
        switch (Type)
        {
            case eType.challenge: return me.HasIAP_UnlimitedChallengeEnergy;
            case eType.endurance: return me.HasIAP_UnlimitedEnduranceEnergy;
            case eType.pvp: return me.HasIAP_UnlimitedPVPEnergy;
            case eType.turret: return me.HasIAP_UnlimitedTurretEnergy;
            case eType.guild: return me.HasIAP_UnlimitedGuildEnergy;
            default: return me.HasIAP_UnlimitedStoryEnergy;
        }
    }

    public int GetEnergies()
    {
        Update();
        return IsInfinty() ? Mathf.Max(energies, MaxEnergy) : energies;
    }

    public bool IsMaxEnergy()
    {
        return GetEnergies() >= MaxEnergy;
    }

    /// <summary>Seconds until the next energy comes back (0 when full).</summary>
    public float GetTimer()
    {
        if (IsMaxEnergy())
            return 0f;
        return Mathf.Max(0f, (float)(nextEnergyTime - DailyBonus.GetNow()).TotalSeconds);
    }

    public void ConsumeEnergy(int amount)
    {
        if (IsInfinty())
            return;
        Update();
        // A full pool starts its recharge clock when it is first spent.
        if (energies >= MaxEnergy)
            nextEnergyTime = DailyBonus.GetNow().AddSeconds(RECHARGE_SECONDS[(int)Type]);
        energies = Mathf.Max(0, energies - amount);
        Save();
    }

    public void RefillEnergies()
    {
        energies = Mathf.Max(energies, MaxEnergy);
        Save();
        if (OnGetEnergy != null)
            OnGetEnergy();
    }

    /// <summary>Energy given as an item: it may go past the maximum.</summary>
    public void ReceiveGift(int amount)
    {
        Update();
        energies += amount;
        Save();
        if (OnGetEnergy != null)
            OnGetEnergy();
    }

    public void DEBUG_TimeTravel(TimeSpan shift)
    {
        nextEnergyTime -= shift;
        Update();
    }

    /// <summary>Adds the energies recharged since the last look.</summary>
    public void Update()
    {
        int max = MaxEnergy;
        if (energies >= max)
            return;
        DateTime now = DailyBonus.GetNow();
        int got = 0;
        while (energies < max && nextEnergyTime <= now)
        {
            energies++;
            got++;
            nextEnergyTime = nextEnergyTime.AddSeconds(RECHARGE_SECONDS[(int)Type]);
        }
        if (got > 0)
        {
            Save();
            if (OnGetEnergy != null)
                OnGetEnergy();
        }
    }

    private void Save()
    {
        PlayerPrefs.SetInt("Energy_" + Type, energies);
        PlayerPrefs.SetString("EnergyTime_" + Type, nextEnergyTime.Ticks.ToString());
    }

    /// <summary>Colours an energy text in the colour of the game mode.</summary>
    public static string Colorize(string text, eTier tier)
    {
        switch (tier)
        {
            case eTier.gm_challenge: return Util.Colorize(text, 4);
            case eTier.gm_endurance: return Util.Colorize(text, 2);
            case eTier.gm_pvp: return Util.Colorize(text, 6);
            case eTier.gm_turret: return Util.Colorize(text, 3);
            case eTier.gm_guild: return Util.Colorize(text, 7);
            default: return Util.Colorize(text, 0);
        }
    }
}
