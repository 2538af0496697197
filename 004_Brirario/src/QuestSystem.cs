using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's quests: the definitions come from the balance (LoadBalance), the progress from
/// User.Me.Quests (Load/Save, uploaded with AddQuestsToBulk). Mission events reach every active
/// quest through OnEvent. Daily quests start over on each new day.
/// </summary>
public static class QuestSystem
{
    /// <summary>How many tutorial quests are offered at a time, in ID order.</summary>
    public const int ACTIVE_TUTORIAL_QUEST_COUNT = 3; // chosen: tutorial quests at a time

    public static Action<Quest> OnQuestCompleted;
    public static bool isQuestLoaded;

    private static string balance = string.Empty;
    private static List<Quest> quests = new List<Quest>();
    private static List<Quest> activeQuests = new List<Quest>();

    /// <summary>
    /// Rows are ';'-separated, fields '#'-separated: ID, Quest.eType, Mission.eType, goal,
    /// prestige points, end (UNIX seconds, limited quests only, else 0), then one or more rewards
    /// as itemID, specialID, amount.
    /// </summary>
    public static bool LoadBalance(string balanceString)
    {
        balance = balanceString;
        return Build(balanceString) != null;
    }

    private static List<Quest> Build(string balanceString)
    {
        List<Quest> list = new List<Quest>();
        foreach (string row in balanceString.Trim().Split(';'))
        {
            string[] f = row.Trim().Split('#');
            if (f.Length < 2)
                continue;
            if (f.Length < 6 || (f.Length - 6) % 3 != 0)
                return null;
            DReward reward = new DReward();
            for (int i = 6; i < f.Length; i += 3)
                reward.AddItem(new DItem((eItemID)Util.Int_TryParse(f[i]), Util.Int_TryParse(f[i + 1])), Util.Int_TryParse(f[i + 2]));
            int id = Util.Int_TryParse(f[0]);
            Quest.eType type = (Quest.eType)Util.Int_TryParse(f[1]);
            Mission.eType mission = (Mission.eType)Util.Int_TryParse(f[2]);
            int goal = Util.Int_TryParse(f[3]);
            int prestige = Util.Int_TryParse(f[4]);
            if (type == Quest.eType.limited)
                list.Add(new QuestLimitedTime(id, mission, goal, reward, prestige, new DateTime(1970, 1, 1).AddSeconds(Util.Long_TryParse(f[5]))));
            else
                list.Add(new Quest(id, type, mission, goal, reward, prestige));
        }
        list.Sort((a, b) => a.ID.CompareTo(b.ID));
        return list;
    }

    /// <summary>Builds the quests anew from the balance and puts the player's progress on them.</summary>
    public static void LoadQuests(Action onLoaded = null)
    {
        quests = Build(balance) ?? new List<Quest>();
        Load();
        isQuestLoaded = true;
        SetActiveQuests();
        if (onLoaded != null)
            onLoaded();
    }

    public static void Load()
    {
        ArrayList saved = User.Me.Quests;
        if (saved == null)
            return;
        foreach (object o in saved)
        {
            Hashtable ht = o as Hashtable;
            if (ht == null || ht["id"] == null)
                continue;
            int id = Util.Int_TryParse(ht["id"].ToString());
            Quest quest = quests.Find(q => q.ID == id);
            if (quest != null)
                quest.FromHashtable(ht);
        }
    }

    /// <summary>Writes the quests' progress to the profile; before LoadQuests the profile keeps its own.</summary>
    public static void Save()
    {
        if (!isQuestLoaded)
            return;
        ArrayList saved = new ArrayList();
        foreach (Quest quest in quests)
            saved.Add(quest.ToHastable());
        User.Me.Quests = saved;
        User.Me.AddQuestsToBulk();
    }

    /// <summary>
    /// Daily quests start over when the day has changed since they last did; then the active set
    /// is picked: the first unclaimed tutorial quests, the daily quests and the limited quests in
    /// their time.
    /// </summary>
    public static void SetActiveQuests()
    {
        string today = DailyBonus.GetNow().Date.Ticks.ToString();
        if (isQuestLoaded && PlayerPrefs.GetString("QuestDay", string.Empty) != today)
        {
            foreach (Quest quest in quests)
                if (quest.Type == Quest.eType.daily)
                    quest.Reset();
            PlayerPrefs.SetString("QuestDay", today);
            UserInfo.hasQuestChange = true;
        }

        activeQuests = new List<Quest>();
        int tutorials = 0;
        foreach (Quest quest in quests)
        {
            if (!quest.IsActive())
                continue;
            if (quest.Type == Quest.eType.tutorial)
            {
                if (tutorials++ >= ACTIVE_TUTORIAL_QUEST_COUNT)
                    continue;
            }
            activeQuests.Add(quest);
        }
    }

    /// <summary>
    /// A mission event for every active quest. Events reach the quests at once, so evenInMoment
    /// (asked by callers that need it at once) changes nothing.
    /// </summary>
    public static void OnEvent(Mission.eType mission, float value = 1f, bool additive = true, bool evenInMoment = false)
    {
        foreach (Quest quest in activeQuests.ToArray())
            quest.OnEvent(mission, value, additive);
    }

    public static List<Quest> GetAllActiveQuests()
    {
        return new List<Quest>(activeQuests);
    }

    private static List<Quest> GetActiveQuests(Quest.eType type)
    {
        return activeQuests.FindAll(q => q.Type == type);
    }

    public static List<Quest> GetTutorialQuests()
    {
        return GetActiveQuests(Quest.eType.tutorial);
    }

    public static List<Quest> GetDailyQuests()
    {
        return GetActiveQuests(Quest.eType.daily);
    }

    public static List<Quest> GetLimitedTimeQuests()
    {
        return GetActiveQuests(Quest.eType.limited);
    }

    /// <summary>Completed quests whose reward waits to be claimed.</summary>
    public static List<Quest> GetAllNotClaimedQuests()
    {
        return activeQuests.FindAll(q => q.IsCompleted() && !q.IsClaimed());
    }

    public static List<Quest> GetAllNotClaimedQuests(Quest.eType type)
    {
        return activeQuests.FindAll(q => q.Type == type && q.IsCompleted() && !q.IsClaimed());
    }
}
