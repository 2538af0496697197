/*
 * Holds the VIP level table and point constants loaded from a balance string, and resolves the
 * logged-in user's level from their vipPoint inventory count. LoadVipSystemDatas fills the static
 * table, then asks the lazily built singleton to recompute its level. UpdateLevel also runs on
 * first Instance access and fires OnLevelUp when the level rises. The getters expose the resolved
 * level's bonuses and fall back to 1 while no level is resolved, and VIPLevel.ToString turns a
 * level's bonuses into display lines.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VIPSystem
{
	private static VIPSystem instance;
	/// <summary>
	/// Invoked with the new level number only when UpdateLevel raises an already resolved level;
	/// the first resolution and any drop in level do not fire it.
	/// </summary>
	public static Action<int> OnLevelUp;
    /// <summary>
    /// Defaults, replaced by the four '#' fields of the second section in LoadVipSystemDatas.
    /// </summary>
    public static float VIP_POINTS_PER_GOLD = 10.0f;
    public static float VIP_POINTS_TIER_1 = 300.0f;
    public static float VIP_POINTS_TIER_100 = 500000.0f;
    public static float VIP_POINTS_REWARDED_VIDEO = 30.0f;
	
    public class VIPLevel
    {
		public int level;
		public float pointRequirement;
		public int armorBonus;
		public float fuelBonus;
		public float cashBonus;
		public float collisionReductionBonus;
		public float rageDurationBonus;
		public float rageFillBonus;
		public float comboTimeBonus;
		public float maxSpeedBonus;
		public float explorerMissionTimeBonus;
		public float explorerSuccessChanceBonus;
        public int extraMaxEnergyStory = 0;
        public int extraMaxEnergyChallenge = 0;
        public int extraMaxEnergyEndurance = 0;
        public int extraMaxEnergyPVP = 0;
        public int extraMaxEnergyTurret = 0;
        public int extraMaxEnergyGuild = 0;

        public VIPLevel()
		{
		}
        
        /// <summary>
        /// Positional constructor; the beastModeTimeBonus argument is stored in rageDurationBonus.
        /// </summary>
        public VIPLevel(int level, float pointrequirement,int armorBonus, float fuelBonus, float cashBonus, float collisionReductionBonus, float beastModeTimeBonus, float rageFillBonus, float comboTimeBonus, float maxSpeedBonus, float explorerMissionTimeBonus, float explorerSuccessChanceBonus, int extraMaxEnergyStory, int extraMaxEnergyChallenge, int extraMaxEnergyEndurance, int extraMaxEnergyPVP, int extraMaxEnergyTurret, int extraMaxEnergyGuild)
		{
			this.level = level;
			this.pointRequirement = pointrequirement;
			this.armorBonus = armorBonus;
			this.fuelBonus = fuelBonus;
			this.cashBonus = cashBonus;
			this.collisionReductionBonus = collisionReductionBonus;
			this.rageDurationBonus = beastModeTimeBonus;
			this.rageFillBonus = rageFillBonus;
			this.comboTimeBonus = comboTimeBonus;
			this.maxSpeedBonus = maxSpeedBonus;
			this.explorerMissionTimeBonus = explorerMissionTimeBonus;
            this.explorerSuccessChanceBonus = explorerSuccessChanceBonus;
            this.extraMaxEnergyStory = extraMaxEnergyStory;
            this.extraMaxEnergyChallenge = extraMaxEnergyChallenge;
            this.extraMaxEnergyEndurance = extraMaxEnergyEndurance;
            this.extraMaxEnergyPVP = extraMaxEnergyPVP;
            this.extraMaxEnergyTurret = extraMaxEnergyTurret;
            this.extraMaxEnergyGuild = extraMaxEnergyGuild;
        }
        
        /// <summary>
        /// Builds one newline-terminated line per bonus worth showing and returns an empty string
        /// when none qualifies. Cash, max speed and both scavenge fields must exceed 1 and print
        /// (value-1)*100 rounded, so cashBonus 1.25 shows +25% cash. Collision reduction must also
        /// exceed 1 but prints its raw value, and the remaining fields print when above 0.
        /// </summary>
        public override string ToString()
        {
            string s = string.Empty;
            
            if (armorBonus > 0)
            {
                s += string.Format("+{0} armor in PVP mode", Util.Colorize(armorBonus)) + "\n";
            }
            
            if (fuelBonus > 0)
            {
                s += string.Format("+{0} fuel in PVP mode", Util.Colorize(fuelBonus)) + "\n";
            }
            
            if (cashBonus > 1)
            {
                s += string.Format("+{0}% cash", Util.Colorize(Mathf.RoundToInt((cashBonus-1)*100))) + "\n";
            }
            
            if (collisionReductionBonus > 1)
            {
                s += string.Format("-{0}% hit slowdown", Util.Colorize(collisionReductionBonus)) + "\n";
            }
            
            if (rageDurationBonus > 0)
            {
                s += string.Format("+{0} s rage duration", Util.Colorize(rageDurationBonus.ToString("0.##"))) + "\n";
            }
            
            if (rageFillBonus > 0)
            {
                s += string.Format("+{0}% rage fill speed", Util.Colorize(rageFillBonus)) + "\n";
            }
            
            if (comboTimeBonus > 0)
            {
                s += string.Format("+{0} s combo duration", Util.Colorize(comboTimeBonus.ToString("0.##"))) + "\n";
            }
            
            if (maxSpeedBonus > 1)
            {
                s += string.Format("+{0}% max speed", Util.Colorize(Mathf.RoundToInt((maxSpeedBonus-1)*100))) + "\n";
            }
            
            if (explorerMissionTimeBonus > 1)
            {
                s += string.Format("-{0}% scavenge duration", Util.Colorize(Mathf.RoundToInt((explorerMissionTimeBonus-1)*100))) + "\n";
            }
            
            if (explorerSuccessChanceBonus > 1)
            {
                s += string.Format("+{0}% scavenge success chance", Util.Colorize(Mathf.RoundToInt((explorerSuccessChanceBonus-1)*100))) + "\n";
            }

            if (extraMaxEnergyStory > 0)
            {
                s += string.Format("+{0} key(s) for Story mode", Util.Colorize(extraMaxEnergyStory)) + "\n";
            }

            if (extraMaxEnergyChallenge > 0)
            {
                s += string.Format("+{0} key(s) for Challenge mode", Util.Colorize(extraMaxEnergyChallenge)) + "\n";
            }

            if (extraMaxEnergyEndurance > 0)
            {
                s += string.Format("+{0} key(s) for Daily Showdown mode", Util.Colorize(extraMaxEnergyEndurance)) + "\n";
            }

            if (extraMaxEnergyPVP > 0)
            {
                s += string.Format("+{0} key(s) for PVP mode", Util.Colorize(extraMaxEnergyPVP)) + "\n";
            }

            if (extraMaxEnergyTurret > 0)
            {
                s += string.Format("+{0} key(s) for Turret mode", Util.Colorize(extraMaxEnergyTurret)) + "\n";
            }

            if (extraMaxEnergyGuild > 0)
            {
                s += string.Format("+{0} key(s) for Guild wars", Util.Colorize(extraMaxEnergyGuild)) + "\n";
            }

            return s;
        }
    }

    /// <summary>
    /// Loaded table shared by every caller; null until LoadVipSystemDatas runs.
    /// </summary>
    private static List<VIPLevel> levels;
    /// <summary>
    /// The singleton's resolved level; null until UpdateLevel succeeds, which makes every getter
    /// return 1.
    /// </summary>
    private VIPLevel level;
    
    /// <summary>
    /// Linear search by level number that skips null entries; returns null when the table is
    /// unloaded or no row has that number.
    /// </summary>
    public static VIPLevel GetVIPLevelInfo(int level)
    {
        if (levels != null)
        {
            for (int i = 0; i < levels.Count; ++i)
            {
                if (levels[i] != null)
                {
                    if (levels[i].level == level)
                    {
                        return levels[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Scans from the last row backwards and returns the first row whose requirement is at most
    /// point, falling back to the first row. Example: requirements 0, 300, 1000 and point 500
    /// return the 300 row.
    /// </summary>
    public static VIPLevel GetVIPLevelInfoByPoint(int point) 
    {
        if (levels != null)
        {
            for (int i = levels.Count-1; i >= 0; --i)
            {
                if (point >= levels[i].pointRequirement)
                {
                    return levels[i];
                }
            }
            return levels[0];
        }
        return null;
    }

    public static VIPSystem Instance
	{
		get
		{
			// Creation runs Init, so the first access tries to resolve the level; if the table or
			// login is missing, level stays null until a later UpdateLevel call.
			if(instance == null)
			{
				instance = new VIPSystem();
				instance.Init();
			}
			return instance;
		}
	}

    /// <summary>
    /// Expects 'levels|constants'. Levels are ';'-separated records of '#'-separated fields: a
    /// record with 0 or 1 field, such as the empty piece after a trailing ';', is skipped, one with
    /// exactly 17 is parsed, and any other count returns false. Constants must be exactly four '#'
    /// fields, otherwise false. Without a '|' reading values[1] throws, and int.Parse and
    /// float.Parse throw on malformed numbers.
    /// </summary>
    public static bool LoadVipSystemDatas(string balanceString)
    {
        string[] values = balanceString.Trim().Split(new[] { '|' });
        string[] records = values[0].Trim().Split(new[] { ';' });
        if (records != null)
        {
            // The table is replaced before parsing, so a false return can leave it holding only
            // the rows read so far.
            levels = new List<VIPLevel>();

            foreach (string record in records)
            {
                string[] values2 = record.Trim().Split(new[] { '#' });
                if (values2 != null && values2.Length > 1)
                {
                    if (values2.Length == 17)
                    {
                        int index = 0;
                        VIPLevel level = new VIPLevel();
                        // Field order: level, point requirement, armor, fuel, cash, collision
                        // reduction, rage duration, rage fill, combo time, max speed, scavenge
                        // time, scavenge success, then story, challenge, endurance, PVP and turret
                        // energy; 17 in all.
                        level.level = int.Parse(values2[index++]);
                        level.pointRequirement = float.Parse(values2[index++]);
                        level.armorBonus = int.Parse(values2[index++]);
                        level.fuelBonus = float.Parse(values2[index++]);
                        level.cashBonus = float.Parse(values2[index++]);
                        level.collisionReductionBonus = float.Parse(values2[index++]);
                        level.rageDurationBonus = float.Parse(values2[index++]);
                        level.rageFillBonus = float.Parse(values2[index++]);
                        level.comboTimeBonus = float.Parse(values2[index++]);
                        level.maxSpeedBonus = float.Parse(values2[index++]);
                        level.explorerMissionTimeBonus = float.Parse(values2[index++]);
                        level.explorerSuccessChanceBonus = float.Parse(values2[index++]);
                        level.extraMaxEnergyStory = int.Parse(values2[index++]);
                        level.extraMaxEnergyChallenge = int.Parse(values2[index++]);
                        level.extraMaxEnergyEndurance = int.Parse(values2[index++]);
                        level.extraMaxEnergyPVP = int.Parse(values2[index++]);
                        level.extraMaxEnergyTurret = int.Parse(values2[index++]);
                        // The record carries no guild field, so every loaded level gets 0 extra
                        // guild keys.
                        level.extraMaxEnergyGuild = 0;

                        levels.Add(level);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        records = values[1].Trim().Split(new[] { '#' });
        if (records != null)
        {
            if (records.Length == 4)
            {
                VIP_POINTS_PER_GOLD = float.Parse(records[0]);
                VIP_POINTS_TIER_1 = float.Parse(records[1]);
                VIP_POINTS_TIER_100 = float.Parse(records[2]);
                VIP_POINTS_REWARDED_VIDEO = float.Parse(records[3]);
            }
            else
            {
                return false;
            }
        }

        // Recomputes the current level against the new table, creating the singleton if needed;
        // this can fire OnLevelUp.
        Instance.UpdateLevel();

        return true;
    }

	public void Init()
	{
		UpdateLevel();
	}

	/// <summary>
	/// Does nothing until the table is loaded and the user is logged in.
	/// </summary>
	public void UpdateLevel()
	{
		if(levels == null || !User.IsloggedIn)
		{
			return;
		}

		// -1 marks that no level was resolved before, which suppresses OnLevelUp on the first
		// resolution.
		int oldLevel = -1;
        if (level != null)
        {
            oldLevel = level.level;
        }

        // Starts at the first row regardless of points, then walks upward while each next row's
        // requirement is within the user's vipPoint count and stops at the first that is not, so
        // rows must be sorted by ascending requirement. Example: requirements 0, 300, 1000 with
        // 450 points stop at the 300 row.
        level = levels[0];

        for(int i = 1;i < levels.Count; i++)
        {
            if(levels[i].pointRequirement <= User.Me.Inventory.Get(eItemID.vipPoint))
            {
                level = levels[i];
            }
            else
            {
                break;
            }
        }

        if(oldLevel != -1 && level.level > oldLevel)
		{
			if(VIPSystem.OnLevelUp != null)
			{
				VIPSystem.OnLevelUp(level.level);
			}
			Debug.Log ("VIP System level up " + level.level);
		}
	}

	/// <summary>
	/// Like every getter below, returns the resolved level's field, or 1 when no level is resolved;
	/// before login Level reads 1 and CashBonus reads 1, which ToString treats as no bonus.
	/// </summary>
	public int Level
	{
		get
		{
            return this.level == null ? 1 : this.level.level;
		}
	}

	public float PointRequirement
	{
        get
        {
            return this.level == null ? 1 : this.level.pointRequirement;
        }
    }

    public int ArmorBonus
	{
		get
		{
            return this.level == null ? 1 : this.level.armorBonus;
        }
	}

	public float FuelBonus
	{
		get
		{
            return this.level == null ? 1 : this.level.fuelBonus;
        }
	}

	public float CashBonus
	{
		get
		{
            return this.level == null ? 1 : this.level.cashBonus;
        }
	}

	public float CollisionReductionBonus
	{
		get
		{
            return this.level == null ? 1 : this.level.collisionReductionBonus;
        }
	}

	public float RageDurationBonus
	{
		get
		{
			return this.level == null ? 1 : this.level.rageDurationBonus;
		}
	}

	public float RageFillBonus
	{
		get
		{
            return this.level == null ? 1 : this.level.rageFillBonus;
        }
	}

	public float ComboTimeBonus
	{
		get
		{
            return this.level == null ? 1 : this.level.comboTimeBonus;
        }
	}

	public float MaxSpeedBonus
	{
		get
		{
            return this.level == null ? 1 : this.level.maxSpeedBonus;
        }
	}

	public float ExplorerMissionTimeBonus
	{
		get
		{
            return this.level == null ? 1 : this.level.explorerMissionTimeBonus;
        }
	}

	public float ExplorerSuccessChance 
	{
		get
		{
            return this.level == null ? 1 : this.level.explorerSuccessChanceBonus;
        }
	}

    /// <summary>
    /// The null fallback of 1 grants one extra key in each mode before a level is resolved, while a
    /// resolved level with 0 grants none.
    /// </summary>
    public int ExtraMaxEnergyStory
    {
        get
        {
            return this.level == null ? 1 : this.level.extraMaxEnergyStory;
        }
    }

    public int ExtraMaxEnergyChallenge
    {
        get
        {
            return this.level == null ? 1 : this.level.extraMaxEnergyChallenge;
        }
    }

    public int ExtraMaxEnergyEndurance
    {
        get
        {
            return this.level == null ? 1 : this.level.extraMaxEnergyEndurance;
        }
    }

    public int ExtraMaxEnergyPVP
    {
        get
        {
            return this.level == null ? 1 : this.level.extraMaxEnergyPVP;
        }
    }

    public int ExtraMaxEnergyTurret
    {
        get
        {
            return this.level == null ? 1 : this.level.extraMaxEnergyTurret;
        }
    }

    /// <summary>
    /// Loaded levels carry 0 here, so this reads 0 once a level is resolved and 1 before.
    /// </summary>
    public int ExtraMaxEnergyGuild
    {
        get
        {
            return this.level == null ? 1 : this.level.extraMaxEnergyGuild;
        }
    }
}
