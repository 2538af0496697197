/*
 * Keeps scheduled live-operation entries grouped by type in a static dictionary loaded from a
 * delimited string. LoadBalance rebuilds the dictionary and keeps only available entries whose
 * window covers the given server time. It then sets a series of GameDatas.holidayContentsEnabled
 * flags from these entries. The lookup, activity and duration methods query the filtered
 * dictionary, and an entry is active only strictly inside its start and end times.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class LiveOpsDatas
{
    /// <summary>
    /// Uses a comparer that equates and hashes type keys by their enum value.
    /// </summary>
    public static Dictionary<eType, List<LiveOpsDatas>> Datas = new Dictionary<eType, List<LiveOpsDatas>>(new eTypeComparer());

    public eType Type;
    public int SpecialID;
    public int SpecialID2;
    /// <summary>
    /// MinValue stands for a "0" date. A MinValue start passes the start check, but a MinValue end
    /// is below any later time, so an entry without an end date is dropped at load.
    /// </summary>
    public DateTime StartDate = DateTime.MinValue;
    public DateTime EndDate = DateTime.MinValue;
    public int ExtraParam;
    public int ExtraParam2;
    public int ExtraParam3;
    public bool IsAvailable = false;

    public LiveOpsDatas() { }

    /// <summary>
    /// Throws on a null string. A row with fewer than nine fields is skipped, and no catch surrounds
    /// the loop.
    /// </summary>
    public static bool LoadBalance(string balanceString, DateTime serverTimeNow)
    {
        // Datas is cleared before the rows are parsed. A bad date string throws out of this method
        // after Datas has been emptied and partly refilled.
        string[] strArray = balanceString.Trim().Split(';');
        if (strArray != null)
        {
            Datas.Clear();

            foreach (string a in strArray)
            {
                string[] strArray1 = a.Trim().Split('#');
                // Nine columns in order: type, special ID, special ID 2, three extra parameters,
                // start date, end date and availability.
                if (strArray1 != null && strArray1.Length > 8)
                {
                    int num = 0;
                    LiveOpsDatas data = new LiveOpsDatas();
                    data.Type = (eType)Util_Server.Int_TryParse(strArray1[num++]);
                    data.SpecialID = Util_Server.Int_TryParse(strArray1[num++]);
                    data.SpecialID2 = Util_Server.Int_TryParse(strArray1[num++]);
                    data.ExtraParam = Util_Server.Int_TryParse(strArray1[num++]);
                    data.ExtraParam2 = Util_Server.Int_TryParse(strArray1[num++]);
                    data.ExtraParam3 = Util_Server.Int_TryParse(strArray1[num++]);

                    string dateTime = strArray1[num++];
                    // "0" means no date, so that bound stays DateTime.MinValue; Convert.ToDateTime
                    // parses with the invariant culture.
                    if (dateTime != null && dateTime != "0")
                        data.StartDate = Convert.ToDateTime(dateTime, CultureInfo.InvariantCulture);

                    dateTime = strArray1[num++];
                    if (dateTime != null && dateTime != "0")
                        data.EndDate = Convert.ToDateTime(dateTime, CultureInfo.InvariantCulture);

                    // Any positive value marks the entry available; zero or negative values drop
                    // it below.
                    data.IsAvailable = (Util_Server.Int_TryParse(strArray1[num++]) > 0);

                    if (data.IsAvailable)
                    {
                        // Entries are grouped per type and kept in row order, so Get returns the
                        // earliest row that matches.
                        if (!Datas.ContainsKey(data.Type))
                            Datas.Add(data.Type, new List<LiveOpsDatas>());

                        Datas[data.Type].Add(data);
                    }
                }
            }
        }

        // The first pass removes entries that ended before the given time, the second removes
        // entries that have not started. Only list contents change, so a type can stay as a key
        // with an empty list. With now at 10:00, an end of 09:59 or a start of 10:30 is removed.
        foreach (var key in Datas)
        {
            Datas[key.Key].RemoveAll(item => item.EndDate < serverTimeNow);
        }

        foreach (var key in Datas)
        {
            Datas[key.Key].RemoveAll(item => item.StartDate > serverTimeNow);
        }

        // Each flag checks only the entry with SpecialID 0, because IsActiveNow defaults id to 0.
        // A type whose rows all have other special IDs leaves its flag false, and types without a
        // line here set no flag.
        GameDatas.holidayContentsEnabled.isHalloween = Datas.ContainsKey(eType.event_halloween) && IsActiveNow(eType.event_halloween, serverTimeNow);
        GameDatas.holidayContentsEnabled.isThanksGiving = Datas.ContainsKey(eType.event_thanksgiving) && IsActiveNow(eType.event_thanksgiving, serverTimeNow);
        GameDatas.holidayContentsEnabled.isChristmas = Datas.ContainsKey(eType.event_christmas) && IsActiveNow(eType.event_christmas, serverTimeNow);
        GameDatas.holidayContentsEnabled.isNewYear = Datas.ContainsKey(eType.event_new_years_eve) && IsActiveNow(eType.event_new_years_eve, serverTimeNow);
        GameDatas.holidayContentsEnabled.isChineseNewYear = Datas.ContainsKey(eType.event_chinese_new_year) && IsActiveNow(eType.event_chinese_new_year, serverTimeNow);
        GameDatas.holidayContentsEnabled.isEaster = Datas.ContainsKey(eType.event_easter) && IsActiveNow(eType.event_easter, serverTimeNow);
        GameDatas.holidayContentsEnabled.isIndependenceDay = Datas.ContainsKey(eType.event_independece_day) && IsActiveNow(eType.event_independece_day, serverTimeNow);
        GameDatas.holidayContentsEnabled.isValentinesDay = Datas.ContainsKey(eType.event_valentines_day) && IsActiveNow(eType.event_valentines_day, serverTimeNow);
        GameDatas.holidayContentsEnabled.isStPatricksDay = Datas.ContainsKey(eType.event_saint_patricks_day) && IsActiveNow(eType.event_saint_patricks_day, serverTimeNow);
        GameDatas.holidayContentsEnabled.isBlackFriday = Datas.ContainsKey(eType.event_blackfriday) && IsActiveNow(eType.event_blackfriday, serverTimeNow);

        GameDatas.holidayContentsEnabled.isSeasonFall = Datas.ContainsKey(eType.season_fall) && IsActiveNow(eType.season_fall, serverTimeNow);
        GameDatas.holidayContentsEnabled.isSeasonSpring = Datas.ContainsKey(eType.season_spring) && IsActiveNow(eType.season_spring, serverTimeNow);
        GameDatas.holidayContentsEnabled.isSeasonSummer = Datas.ContainsKey(eType.season_summer) && IsActiveNow(eType.season_summer, serverTimeNow);
        GameDatas.holidayContentsEnabled.isSeasonWinter = Datas.ContainsKey(eType.season_winter) && IsActiveNow(eType.season_winter, serverTimeNow);

        GameDatas.holidayContentsEnabled.isSale10 = Datas.ContainsKey(eType.sale_10) && IsActiveNow(eType.sale_10, serverTimeNow);
        GameDatas.holidayContentsEnabled.isSale20 = Datas.ContainsKey(eType.sale_20) && IsActiveNow(eType.sale_20, serverTimeNow);
        GameDatas.holidayContentsEnabled.isSale30 = Datas.ContainsKey(eType.sale_30) && IsActiveNow(eType.sale_30, serverTimeNow);
        GameDatas.holidayContentsEnabled.isSale40 = Datas.ContainsKey(eType.sale_40) && IsActiveNow(eType.sale_40, serverTimeNow);
        GameDatas.holidayContentsEnabled.isSale50 = Datas.ContainsKey(eType.sale_50) && IsActiveNow(eType.sale_50, serverTimeNow);

        GameDatas.holidayContentsEnabled.isCoinMultiplier = Datas.ContainsKey(eType.coinMultiplier) && IsActiveNow(eType.coinMultiplier, serverTimeNow);
        GameDatas.holidayContentsEnabled.isGoldMultiplier = Datas.ContainsKey(eType.goldMultiplier) && IsActiveNow(eType.goldMultiplier, serverTimeNow);
        GameDatas.holidayContentsEnabled.isLaborDay = Datas.ContainsKey(eType.event_laborday) && IsActiveNow(eType.event_laborday, serverTimeNow);
        GameDatas.holidayContentsEnabled.isBuyOneGetOneEvent = Datas.ContainsKey(eType.event_buyonegetone) && IsActiveNow(eType.event_buyonegetone, serverTimeNow);

        // Every path that does not throw returns true.
        return true;
    }

    /// <summary>
    /// Returns the first entry of the type with that SpecialID, or null when the type has no list.
    /// </summary>
    public static LiveOpsDatas Get(eType type, int id)
    {
        return Datas.ContainsKey(type) ? Datas[type].Find(item => item.SpecialID == id) : null;
    }

    /// <summary>
    /// Matches both special IDs, skips null items and returns null when the type is absent.
    /// </summary>
    public static LiveOpsDatas Get(eType type, int id, int id2)
    {
        return Datas != null && Datas.ContainsKey(type) ? Datas[type].Find((item) => item != null && item.SpecialID == id && item.SpecialID2 == id2) : null;
    }

    /// <summary>
    /// Reads only the static dictionary. The type must be a key, because an absent key throws
    /// KeyNotFoundException, and the entries are filtered again against the given time.
    /// </summary>
    public List<int> GetAllActive(eType type, DateTime serverTimeNow)
    {
        List<int> ids = new List<int>();

        foreach (var data in Datas[type])
        {
            if (IsActiveNow(data, serverTimeNow))
            {
                ids.Add(data.SpecialID);
            }
        }

        return ids;
    }

    /// <summary>
    /// Uses the first entry with SpecialID id (0 by default), so other entries of the same type are
    /// not checked.
    /// </summary>
    public static bool IsActiveNow(eType type, DateTime serverTimeNow, int id = 0)
    {
        return IsActiveNow(Get(type, id), serverTimeNow);
    }

    public static bool IsActiveNow(LiveOpsDatas item, DateTime serverTimeNow)
    {
        if (item == null)
        {
            return false;
        }

        // Both comparisons are strict. An entry kept at load because it starts exactly at the load
        // time reports inactive at that same instant.
        return item.StartDate < serverTimeNow && item.EndDate > serverTimeNow;
    }
    /// <summary>
    /// The lookup is repeated after the activity check, so it returns the same first entry. With an
    /// end of 12:00 and a time of 11:30, it formats 1800 seconds.
    /// </summary>
    public static string GetDuration(eType type, DateTime serverTimeNow, int id = 0)
    {
        if (!IsActiveNow(type, serverTimeNow, id))
        {
            return string.Empty;
        }

        LiveOpsDatas data = Get(type, id);
        return Util_Server.ToTimeString_SERVER((data.EndDate - serverTimeNow).TotalSeconds, true);
    }

    /// <summary>
    /// Returns an empty string for a null or inactive entry; otherwise it formats the seconds left
    /// until EndDate.
    /// </summary>
    public static string GetDuration(LiveOpsDatas item, DateTime serverTimeNow)
    {
        if (!IsActiveNow(item, serverTimeNow))
        {
            return string.Empty;
        }

        return Util_Server.ToTimeString_SERVER((item.EndDate - serverTimeNow).TotalSeconds, true);
    }

    /// <summary>
    /// A struct comparer whose hash is the enum's int value, so keys are found by numeric identity.
    /// </summary>
    public struct eTypeComparer : IEqualityComparer<LiveOpsDatas.eType>
    {
        public bool Equals(LiveOpsDatas.eType x, LiveOpsDatas.eType y)
        {
            return x == y;
        }

        public int GetHashCode(LiveOpsDatas.eType obj)
        {
            return (int)obj;
        }
    }

    /// <summary>
    /// Values are explicit because the first column of each row is parsed as an int and cast to
    /// this enum.
    /// </summary>
    public enum eType
    {
        challenge = 1,

        daily_showdown = 2,
        turret_level = 3,
        bundle = 4,
        lootbox = 5,
        vehicle = 6,
        weapon = 7,
        part = 8,

        event_halloween = 9,
        event_thanksgiving = 10,
        event_christmas = 11,
        event_new_years_eve = 12,
        event_chinese_new_year = 13,
        event_easter = 14,
        event_independece_day = 15,
        event_valentines_day = 16,
        event_saint_patricks_day = 17,
        event_blackfriday = 18,
        event_cybermonday = 19,

        season_winter = 20,
        season_fall = 21,
        season_summer = 22,
        season_spring = 23,

        sale_10 = 24,
        sale_20 = 25,
        sale_30 = 26,
        sale_40 = 27,
        sale_50 = 28,

        guildwar_event = 29,
        coinMultiplier = 30,
        goldMultiplier = 31,
        event_laborday = 32,

        event_buyonegetone = 33,
    }
}
