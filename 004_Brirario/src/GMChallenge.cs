using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Challenge level: one run with up to three missions; each finished mission is a star. The
/// stars reached so far (ActualLevel) are kept per level; a run that beats them is "just
/// completed" and pays the rewards of all its stars. Fuel runs as in a story level.
/// </summary>
public class GMChallenge : GameMode
{
    public const int LEVELID_OFFSET = 30000;

    public static string[] levelNames = new string[] { "EASY", "MEDIUM", "HARD" };

    /// <summary>
    /// What the challenge asks: the texts shown before the run and the prestige points per star.
    /// </summary>
    public class Task
    {
        public string Description = string.Empty;
        public string SpecialText = string.Empty;
        public List<int> prestigePoints = new List<int>();
    }

    public int difficulty = 0;
    public int displayOrder = 0;
    public Task task = new Task();
    public List<DReward> rewards = new List<DReward>();
    private bool isAvailable = true;

    public GMChallenge(eTier tier, int levelID) : base(tier, levelID, LEVELID_OFFSET, 0, null, null, null, null, null, false)
    {
        this.LevelMode = eLevelMode.challenge;
        this.IsBeastModeEnabled = true;
        this.missions = new List<Mission>();
        // Every car tier may play (an empty list is widened to tiers 1-4), as in GMGuild.
        this.AvailableCarTier = new List<eTier>();
    }

    /// <summary>
    /// Stars earned so far (0 to 3).
    /// </summary>
    public int ActualLevel
    {
        get { return PlayerPrefs.GetInt("gm_cl_" + this.levelID, 0); }
        set { PlayerPrefs.SetInt("gm_cl_" + this.levelID, value); PlayerPrefs.Save(); }
    }

    public bool IsMaxed()
    {
        return missions != null && missions.Count > 0 && ActualLevel >= missions.Count;
    }

    /// <summary>
    /// The task while stars are left to earn; null once maxed.
    /// </summary>
    public Task GetActualTask()
    {
        return IsMaxed() ? null : task;
    }

    /// <summary>
    /// The reward of one star, numbered from 1; null past the last.
    /// </summary>
    public DReward GetRewardAt(int star)
    {
        return star >= 1 && star <= rewards.Count ? rewards[star - 1] : null;
    }

    public List<DReward> GetRewards()
    {
        return rewards;
    }

    /// <summary>
    /// The rewards of stars 1 to stars together.
    /// </summary>
    public DReward GetReward(int stars)
    {
        DReward reward = new DReward();
        for (int i = 1; i <= stars && i <= rewards.Count; i++)
        {
            reward += rewards[i - 1];
        }
        return reward;
    }

    public override DReward GetReward()
    {
        return GetReward(GetStars());
    }

    public int GetPrestigePointReward(int stars)
    {
        int points = 0;
        for (int i = 0; i < stars && i < task.prestigePoints.Count; i++)
        {
            points += task.prestigePoints[i];
        }
        return points;
    }

    public override int GetPrestigePointReward()
    {
        return GetPrestigePointReward(GetStars());
    }

    /// <summary>
    /// Stars of the current run: its finished missions.
    /// </summary>
    public int GetStars()
    {
        int stars = 0;
        if (missions != null)
        {
            for (int i = 0; i < missions.Count; i++)
            {
                if (IsMissionFinished(i)) stars++;
            }
        }
        return stars;
    }

    public override bool IsAvailable()
    {
        return isAvailable;
    }

    public override string GetTexturePath()
    {
        return "challengeCardBackgrounds/Challenge_card_background_" + (this.levelID - LEVELID_GAMEMODE_OFFSET);
    }

    /// <summary>
    /// A stars result better than the stored one is kept and marks the run just completed.
    /// </summary>
    public override void OnEndGame()
    {
        if (isEnded)
            return;

        base.OnEndGame();

        int stars = GetStars();
        isJustCompleted = stars > ActualLevel;
        if (isJustCompleted)
        {
            ActualLevel = stars;
        }
        isEnded = true;
    }

    /// <summary>
    /// Reads the row whose ID plus the offset is this levelID. A row is 25 '#' fields:
    /// id, name, required tier, required level, difficulty, energy, display order, zombie HP
    /// percent, three (mission type, target) pairs, three (reward item, amount, prestige) triples,
    /// task text, special text; rows are separated by ';'.
    /// </summary>
    public override bool LoadLevelBalance(string balanceString)
    {
        foreach (string str in balanceString.Replace("%", string.Empty).Trim().Split(';'))
        {
            string[] values = str.Trim().Split('#');
            if (values.Length != 25 || values[0].Trim() == string.Empty)
                continue;

            int i = 0;
            if (Util.Int_TryParse(values[i++]) + LEVELID_GAMEMODE_OFFSET != levelID)
                continue;

            name = values[i++];
            RequiredTier = (eTier)Util.Int_TryParse(values[i++]);
            RequiredLevel = Util.Int_TryParse(values[i++]);
            difficulty = Mathf.Clamp(Util.Int_TryParse(values[i++]), 0, levelNames.Length - 1);
            Energy = Util.Int_TryParse(values[i++]);
            displayOrder = Util.Int_TryParse(values[i++]);
            zombieHP = Util.Int_TryParse(values[i++]) / 100f;

            missions = new List<Mission>();
            for (int m = 0; m < 3; m++)
            {
                Mission.eType type = (Mission.eType)Util.Int_TryParse(values[i++]);
                float paramReach = Util.Float_TryParse(values[i++]);
                if (type != Mission.eType.NoEvent)
                {
                    missions.Add(new Mission(type, paramReach, true, 0, 0, false));
                }
            }

            rewards = new List<DReward>();
            task = new Task();
            for (int r = 0; r < 3; r++)
            {
                eItemID item = (eItemID)Util.Int_TryParse(values[i++]);
                int amount = Util.Int_TryParse(values[i++]);
                int points = Util.Int_TryParse(values[i++]);
                DReward reward = new DReward();
                reward.AddItem(new DItem(item, 0), amount);
                rewards.Add(reward);
                task.prestigePoints.Add(points);
            }
            task.Description = values[i++];
            task.SpecialText = values[i++];
            isAvailable = true;
            return true;
        }
        return true;
    }
}
