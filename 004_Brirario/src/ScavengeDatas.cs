/*
 * Builds a diary for a timed scavenging run from static tables of localization keys. GetDiary
 * reads the run's total and remaining time from TimerSaveData and seeds Unity's random generator
 * with a seed kept in PlayerPrefs. It then fills a dictionary keyed by elapsed time with a start
 * entry, exploring entries spread over roughly the first 75%, a loot or no-loot entry at 75%,
 * return entries in the last quarter and a back entry at the end. A phase's entries appear only
 * once the run's progress has reached that phase.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScavengeDatas
{
    /// <summary>
    /// One line of a diary entry; Text is the key handed to Localization.Localize.
    /// </summary>
    public class ExploreDiaryText
    {
        // time in index of the diary (finished gives maxTime)
        public int Time { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Resolves the key on each call rather than caching the result.
        /// </summary>
        public string GetText()
        {
            return Localization.Localize(Text);
        }
    }

    public class ExploreDiaryEntry
    {
        public List<int> LevelIDs { get; set; }

        public List<ExploreDiaryText> Texts { get; set; }
    }

    /// <summary>
    /// -1 means not loaded yet. The getter then reads LastDiarySeed from PlayerPrefs, falling back
    /// to the tick count truncated to int, and caches it without writing it back, so only the
    /// setter persists a seed.
    /// </summary>
    private static int _diarySeed = -1;
    public static int DiarySeed
    {
        get
        {
            if (_diarySeed == -1)
            {
                _diarySeed = PlayerPrefs.GetInt("LastDiarySeed", (int)System.DateTime.Now.Ticks);
            }

            return _diarySeed;
        }
        set
        {
            _diarySeed = value;
            PlayerPrefs.SetInt("LastDiarySeed", _diarySeed);
        }
    }

    /// <summary>
    /// Keys are elapsed times in the unit of maxTime. Values are the same objects held in the
    /// static tables, so editing a returned entry edits the table.
    /// </summary>
    public static Dictionary<int, ExploreDiaryEntry> GetDiary(TimerSaveData timerSaveData, int levelID)
    {
        // Seeding from the stored seed makes the picks below repeat for the same seed, progress
        // and level.
        UnityEngine.Random.InitState(DiarySeed);

        // Declarations
        float maxTime = timerSaveData.maxTime;
        float rechargeTime = (float)timerSaveData.GetRechargeCountdown();
        // Fraction of the run elapsed: maxTime 7200 with 1800 left gives 1 - 1800/7200 = 0.75.
        float currentFinishedPercent = 1.0f - (rechargeTime / maxTime);

        Dictionary<int, ExploreDiaryEntry> diary = new Dictionary<int, ExploreDiaryEntry>();

        // Start of explore
        diary.Add(0, DiaryTexts_start[UnityEngine.Random.Range(0, DiaryTexts_start.Count)]);

        // Exploring. Always calculated with 75% of the time to have a common peak time
        float timeMax = maxTime * Mathf.Min(currentFinishedPercent, 0.75f);
        float diaryMaxEntriesMax = 1800; // Always tweak the amount of diary entries while tweaking this number
        // At full progress with maxTime 7200, timeMax is 5400 and 5400/1800 rounds to 3, which is
        // raised to the floor of 5. The next line gives round(5 * 0.75) = 4 entries, later capped
        // by the number of matching entries.
        int diaryMaxEntries = Mathf.Max(Mathf.RoundToInt(timeMax / diaryMaxEntriesMax), 5);
        int diaryEntries = Mathf.RoundToInt(diaryMaxEntries * Mathf.Min(currentFinishedPercent, 0.75f));

        // FindAll returns a new list, so removing picks below avoids repeats without touching
        // DiaryTexts_exploring.
        List<ExploreDiaryEntry> exploringEntries = DiaryTexts_exploring.FindAll(entry => entry.LevelIDs.Contains(levelID));

        diaryEntries = Mathf.Min(diaryEntries, exploringEntries.Count);

        // The full maxTime is split into diaryMaxEntries slots, and entry i lands between 0.2 and
        // 0.8 of slot i. With 7200 and 5 slots each slot is 1440, so slot 3 spans 4608 to 5472.
        float exploreCalculatedSegmentSize = maxTime / diaryMaxEntries;

        for (int i = 0; i < diaryEntries; i++)
        {
            int index = UnityEngine.Random.Range(0, exploringEntries.Count);
            int time = (int)((i + UnityEngine.Random.Range(0.2f, 0.8f)) * exploreCalculatedSegmentSize);

            // On a time collision the pick is skipped and stays in the pool, so fewer entries than
            // diaryEntries can result.
            if (!diary.ContainsKey(time))
            {
                diary.Add(time, exploringEntries[index]);
                exploringEntries.RemoveAt(index);
            }
        }

        // Loot or No Loot
        if (currentFinishedPercent > 0.75f)
        {
            // Past 75% the outcome entry goes at ceil(0.75 * maxTime), which is 5400 for 7200.
            // Successful runs prefer loot entries listing this level and fall back to the whole
            // loot table; failed runs use the unfiltered no-loot table.
            int time = Mathf.CeilToInt(maxTime * 0.75f);
            ExploreDiaryEntry entry;
            if (timerSaveData.isSuccessful)
            {
                List<ExploreDiaryEntry> lootEntries = DiaryTexts_foundLoot.FindAll(loot => loot.LevelIDs.Contains(levelID));
                if (lootEntries.Count == 0)
                {
                    lootEntries = DiaryTexts_foundLoot;
                }
                entry = lootEntries[UnityEngine.Random.Range(0, lootEntries.Count)];
            }
            else
            {
                entry = DiaryTexts_noLoot[UnityEngine.Random.Range(0, DiaryTexts_noLoot.Count)];
            }

            // Unlike the other phases, the outcome replaces an exploring entry already at that
            // time.
            if (!diary.ContainsKey(time))
            {
                diary.Add(time, entry);
            }
            else
            {
                diary[time] = entry;
            }
        }

        // Comming back. Always compensated with 75% of the time
        float returnTimeMax = maxTime * Mathf.Min(currentFinishedPercent, 0.25f);
        float returnDiaryMaxEntriesMax = 2700; // Always tweak the amount of diary entries while tweaking this number
        // At full progress with maxTime 7200, 1800/2700 rounds to 1, and the scale (1 - 0.75) /
        // 0.25 = 1 keeps it at 1. Below 75% the scale is negative, so the loop does not run.
        int returnDiaryMaxEntries = Mathf.RoundToInt(returnTimeMax / returnDiaryMaxEntriesMax);
        int returnDiaryEntries = Mathf.RoundToInt(returnDiaryMaxEntries * ((currentFinishedPercent - 0.75f) / 0.25f));

        List<ExploreDiaryEntry> returningEntries = DiaryTexts_return.FindAll(entry => entry.LevelIDs.Contains(levelID));
        
        // Past 85% at least one return entry is wanted even when rounding gave zero, as with
        // maxTime 3600, where 900/2700 rounds to 0.
        if (currentFinishedPercent > 0.85f)
        {
            returnDiaryEntries = Mathf.Max(returnDiaryEntries, 1);
        }

        returnDiaryEntries = Mathf.Min(returnDiaryEntries, returningEntries.Count);

        for (int i = 0; i < returnDiaryEntries; i++)
        {
            int index = UnityEngine.Random.Range(0, returningEntries.Count);
            // Entry i falls in the i-th equal slice of the last quarter; with maxTime 7200 and one
            // entry, that is between 5400 and 7200.
            int time = (int)((maxTime * 0.75f) + UnityEngine.Random.Range((float)i / (float)returnDiaryEntries, (float)(i + 1) / (float)returnDiaryEntries) * maxTime * 0.25f);

            if (!diary.ContainsKey(time))
            {
                diary.Add(time, returningEntries[index]);
                returningEntries.RemoveAt(index);
            }
        }

        // Explorer back!
        if (currentFinishedPercent >= 1.0f)
        {
            if (!diary.ContainsKey((int)maxTime))
            {
                diary.Add((int)maxTime, DiaryTexts_back[UnityEngine.Random.Range(0, DiaryTexts_back.Count)]);
            }
        }

        // Reseeding from the clock keeps later users of UnityEngine.Random from repeating the
        // diary sequence.
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);

        return diary;
    }

    /// <summary>
    /// Start, no-loot and back entries are picked without a level filter, so these tables must stay
    /// non-empty because they are indexed through Random.Range(0, Count). Exploring, loot and
    /// return entries are filtered by level ID.
    /// </summary>
    public static List<ExploreDiaryEntry> DiaryTexts_start = new List<ExploreDiaryEntry>
        {
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_start_1_1" },
                } },
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_start_2_1" },
                } }
        };

    public static List<ExploreDiaryEntry> DiaryTexts_exploring = new List<ExploreDiaryEntry>
        {
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_exploring_1_1" },
                } },
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_exploring_2_1" },
                    new ExploreDiaryText { Time = 1, Text = "EXPLORER_exploring_2_2" },
                    new ExploreDiaryText { Time = 7, Text = "EXPLORER_exploring_2_3" },
                } },
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_exploring_3_1" },
                    new ExploreDiaryText { Time = 1, Text = "EXPLORER_exploring_3_2" },
                } },
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_exploring_4_1" },
                    new ExploreDiaryText { Time = 1, Text = "EXPLORER_exploring_4_2" },
                } },
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_exploring_5_1" },
                } }
        };

    public static List<ExploreDiaryEntry> DiaryTexts_foundLoot = new List<ExploreDiaryEntry>
        {
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_foundloot_1_1" },
                    new ExploreDiaryText { Time = 3, Text = "EXPLORER_foundloot_1_2" },
                    new ExploreDiaryText { Time = 5, Text = "EXPLORER_foundloot_1_3" },
                    new ExploreDiaryText { Time = 7, Text = "EXPLORER_foundloot_1_4" },
                    new ExploreDiaryText { Time = 10, Text = "EXPLORER_foundloot_1_5" },
                    new ExploreDiaryText { Time = 13, Text = "EXPLORER_foundloot_1_6" },
                } },
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_foundloot_2_1" },
                } }
        };

    public static List<ExploreDiaryEntry> DiaryTexts_noLoot = new List<ExploreDiaryEntry>
        {
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_noloot_1_1" },
                    new ExploreDiaryText { Time = 5, Text = "EXPLORER_noloot_1_2" },
                } }
        };

    public static List<ExploreDiaryEntry> DiaryTexts_return = new List<ExploreDiaryEntry>
        {
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_return_1_1" },
                    new ExploreDiaryText { Time = 1, Text = "EXPLORER_return_1_2" },
                    new ExploreDiaryText { Time = 5, Text = "EXPLORER_return_1_3" },
                } },
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_return_2_1" },
                } },
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_return_3_1" },
                    new ExploreDiaryText { Time = 5, Text = "EXPLORER_return_3_2" },
                    new ExploreDiaryText { Time = 8, Text = "EXPLORER_return_3_3" },
                } }
        };

    public static List<ExploreDiaryEntry> DiaryTexts_back = new List<ExploreDiaryEntry>
        {
            new ExploreDiaryEntry { LevelIDs = new List<int>{ 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30009, 30010 },
                Texts = new List<ExploreDiaryText>
                {
                    new ExploreDiaryText { Time = 0, Text = "EXPLORER_back_1_1" },
                } }
        };
}
