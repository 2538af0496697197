using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Endurance level: one long run whose single one-match mission (distance or kills) is the score
/// entered in the league ranking. Which zombie kinds appear and the distance bands of the easy,
/// medium and hard patterns come from the level; Rewards hold, per league, the rewards of the
/// ranks from first place on.
/// </summary>
public class GMEndurance : GameMode
{
    public const int LEVELID_OFFSET = 20000;

    public int displayOrder = 0;
    public string Metric = "LBL_endurance_metric";
    public string Task_Text = string.Empty;
    public string Task_GameOverText = string.Empty;

    public bool IsStrikerAllowed = true;
    public bool IsCrusherAllowed = true;
    public bool IsJumperAllowed = true;

    public float EasyPatternMinDistance = 0;
    public float EasyPatternMaxDistance = 1000;
    public float MediumPatternMinDistance = 1000;
    public float MediumPatternMaxDistnace = 3000;
    public float HardPatternMinDistance = 3000;
    public float HardPatternMaxDistnace = 100000;

    public Dictionary<int, List<DReward>> Rewards = new Dictionary<int, List<DReward>>();

    /// <summary>
    /// The score of the last run.
    /// </summary>
    public float FinalScore = 0;

    private bool isAvailable = true;

    public GMEndurance(eTier tier, int levelID) : base(tier, levelID, LEVELID_OFFSET, 0, null, null, null, null, null, false)
    {
        this.LevelMode = eLevelMode.endurance;
        this.missions = new List<Mission>();
        // Every car tier may play (an empty list is widened to tiers 1-4), as in GMGuild.
        this.AvailableCarTier = new List<eTier>();
    }

    public override bool IsAvailable()
    {
        return isAvailable;
    }

    public override string GetTexturePath()
    {
        return "enduranceCardBackgrounds/Endurance_card_background_" + (this.levelID - LEVELID_GAMEMODE_OFFSET);
    }

    public override void OnStart()
    {
        base.OnStart();
        FinalScore = 0;
    }

    /// <summary>
    /// The score is the first mission's value of the run; it goes to the league once.
    /// </summary>
    public override void OnEndGame()
    {
        if (isEnded)
            return;

        base.OnEndGame();

        FinalScore = missionParams[0];
        if (FinalScore > BestScore)
        {
            BestScore = FinalScore;
        }
        EnduranceManager.Instance.SendScore(levelID, (int)FinalScore);
        isEnded = true;
    }

    /// <summary>
    /// Reads the row whose ID plus the offset is this levelID. A row is 22 '#' fields: id, name,
    /// description, required tier, required level, energy, display order, zombie HP percent,
    /// metric text key, mission type, striker / crusher / jumper allowed (1 = yes), easy, medium
    /// and hard pattern distances (min, max each), task text, game-over text, rewards. Rewards are
    /// "league:rank:itemID:amount" entries separated by '|'. Rows are separated by ';'.
    /// </summary>
    public override bool LoadLevelBalance(string balanceString)
    {
        foreach (string str in balanceString.Replace("%", string.Empty).Trim().Split(';'))
        {
            string[] values = str.Trim().Split('#');
            if (values.Length != 22 || values[0].Trim() == string.Empty)
                continue;

            int i = 0;
            if (Util.Int_TryParse(values[i++]) + LEVELID_GAMEMODE_OFFSET != levelID)
                continue;

            name = values[i++];
            description = values[i++];
            RequiredTier = (eTier)Util.Int_TryParse(values[i++]);
            RequiredLevel = Util.Int_TryParse(values[i++]);
            Energy = Util.Int_TryParse(values[i++]);
            displayOrder = Util.Int_TryParse(values[i++]);
            zombieHP = Util.Int_TryParse(values[i++]) / 100f;
            Metric = values[i++];
            Mission.eType type = (Mission.eType)Util.Int_TryParse(values[i++]);
            missions = new List<Mission>() { new Mission(type, 0, true, 0, 0, false) };
            IsStrikerAllowed = Util.Int_TryParse(values[i++]) == 1;
            IsCrusherAllowed = Util.Int_TryParse(values[i++]) == 1;
            IsJumperAllowed = Util.Int_TryParse(values[i++]) == 1;
            EasyPatternMinDistance = Util.Float_TryParse(values[i++]);
            EasyPatternMaxDistance = Util.Float_TryParse(values[i++]);
            MediumPatternMinDistance = Util.Float_TryParse(values[i++]);
            MediumPatternMaxDistnace = Util.Float_TryParse(values[i++]);
            HardPatternMinDistance = Util.Float_TryParse(values[i++]);
            HardPatternMaxDistnace = Util.Float_TryParse(values[i++]);
            Task_Text = values[i++];
            Task_GameOverText = values[i++];

            Rewards = new Dictionary<int, List<DReward>>();
            foreach (string entry in values[i++].Split('|'))
            {
                string[] p = entry.Split(':');
                if (p.Length != 4)
                    continue;

                int league = Util.Int_TryParse(p[0]);
                int rank = Util.Int_TryParse(p[1]);
                if (rank < 1)
                    continue;

                if (!Rewards.ContainsKey(league))
                    Rewards.Add(league, new List<DReward>());
                while (Rewards[league].Count < rank)
                    Rewards[league].Add(new DReward());

                Rewards[league][rank - 1].AddItem(new DItem((eItemID)Util.Int_TryParse(p[2]), 0), Util.Int_TryParse(p[3]));
            }
            isAvailable = true;
            return true;
        }
        return true;
    }
}
