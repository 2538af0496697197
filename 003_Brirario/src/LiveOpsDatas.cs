/*
 * Keeps a static table of timed entries grouped by type and answers whether an entry is running at
 * a given server time. LoadBalance fills the table. It clears it, parses ';'-separated records of
 * '#'-separated fields, keeps the available ones and prunes those that have ended or not yet
 * started. It then sets the holiday, season and sale flags on GameDatas.holidayContentsEnabled.
 * Get, IsActiveNow, GetAllActive and GetDuration all read that shared table, so their answers
 * reflect the last load.
 */
using System;
using System.Collections.Generic;

public class LiveOpsDatas
{
    public enum eType
    {
        challenge           = 1,
        daily_showdown      = 2,
        turret_level        = 3,
        bundle              = 4,
        lootbox             = 5,
        vehicle             = 6,
        weapon              = 7,
        part                = 8,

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
    }

    /// <summary>
    /// Each type maps to its entries in load order, and Get returns the first one that matches.
    /// </summary>
    public static Dictionary<eType, List<LiveOpsDatas>> Datas = 
        new Dictionary<eType, List<LiveOpsDatas>>(new eTypeComparer());

    /// <summary>
    /// Hashes each type by its integer value, so every enum value gets its own hash.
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

    public eType Type;
    public int SpecialID;
    public int SpecialID2;
    public int ExtraParam;
    public int ExtraParam2;
    public int ExtraParam3;

    /// <summary>
    /// A date field of "0" leaves MinValue. As a start this means already started, but as an end it
    /// makes the entry count as ended, so LoadBalance prunes it.
    /// </summary>
    public DateTime StartDate  = DateTime.MinValue;
    public DateTime EndDate    = DateTime.MinValue;

    public bool IsAvailable;

    public static bool LoadBalance(string balanceString, DateTime serverTimeNow)
    {
        // Split never returns null, so the table is cleared before every refill.
        string[] split = balanceString.Trim().Split(';');

        if (split != null)
        {
            Datas.Clear();

            foreach (string da in split)
            {
                string[] data = da.Trim().Split('#');

                // A trailing ';' yields an empty record with one field, which this check skips.
                if (data != null && data.Length > 1)
                {
                    int index = 0;

                    LiveOpsDatas item = new LiveOpsDatas();

                    // Fields are read in this order: type, SpecialID, SpecialID2, three extra
                    // params, start, end, availability.
                    item.Type = (eType)Util_Server.Int_TryParse(data[index++]);
                    item.SpecialID = Util_Server.Int_TryParse(data[index++]);
                    item.SpecialID2 = Util_Server.Int_TryParse(data[index++]);
                    item.ExtraParam = Util_Server.Int_TryParse(data[index++]);
                    item.ExtraParam2 = Util_Server.Int_TryParse(data[index++]);
                    item.ExtraParam3 = Util_Server.Int_TryParse(data[index++]);

                    string timeStr = data[index++];
                    if (timeStr != null && timeStr != "0")
                    {
                        // Convert.ToDateTime parses with the current culture's date format.
                        item.StartDate = Convert.ToDateTime(timeStr);
                    }

                    timeStr = data[index++];
                    if (timeStr != null && timeStr != "0")
                    {
                        item.EndDate = Convert.ToDateTime(timeStr);
                    }

                    // Records whose availability field is not positive are dropped entirely.
                    item.IsAvailable = Util_Server.Int_TryParse(data[index++]) > 0;

                    if (item.IsAvailable)
                    {
                        if (!Datas.ContainsKey(item.Type))
                        {
                            Datas.Add(item.Type, new List<LiveOpsDatas>());
                        }

                        Datas[item.Type].Add(item);
                    }
                }
            }
        }

        // With now at 10:00, an entry ending at 9:00 or starting at 11:00 is removed. Emptied
        // lists stay in Datas, so ContainsKey can be true while IsActiveNow is false. An entry
        // ending exactly at now survives pruning, but IsActiveNow reports false for it.
        foreach (KeyValuePair<eType, List<LiveOpsDatas>> pair in Datas)
        {
            Datas[pair.Key].RemoveAll(delegate (LiveOpsDatas item) { return item.EndDate < serverTimeNow; });
        }

        foreach (KeyValuePair<eType, List<LiveOpsDatas>> pair in Datas)
        {
            Datas[pair.Key].RemoveAll(delegate (LiveOpsDatas item) { return item.StartDate > serverTimeNow; });
        }

        // Each flag needs an active entry with SpecialID 0, since IsActiveNow(type, now) looks up
        // id 0; a holiday loaded under another SpecialID leaves its flag false.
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
        return true;
    }

    /// <summary>
    /// Returns null when the type is absent or no entry has this SpecialID.
    /// </summary>
    public static LiveOpsDatas Get(eType type, int id)
    {
        if (!Datas.ContainsKey(type))
            return null;

        return Datas[type].Find(delegate (LiveOpsDatas item) { return item.SpecialID == id; });
    }

    public static LiveOpsDatas Get(eType type, int id, int id2)
    {
        if (Datas == null || !Datas.ContainsKey(type))
            return null;

        return Datas[type].Find(delegate (LiveOpsDatas item) { return item != null && item.SpecialID == id && item.SpecialID2 == id2; });
    }

    /// <summary>
    /// Reads the static table even though it is an instance method, and entries sharing a SpecialID
    /// give repeated IDs.
    /// </summary>
    public List<int> GetAllActive(eType type, DateTime serverTimeNow)
    {
        List<int> ids = new List<int>();

        // Returns an empty list when the type was never loaded.
        if (!Datas.ContainsKey(type))
            return ids;

        foreach (LiveOpsDatas item in Datas[type])
        {
            if (IsActiveNow(item, serverTimeNow))
            {
                ids.Add(item.SpecialID);
            }
        }

        return ids;
    }

    public static bool IsActiveNow(eType type, DateTime serverTimeNow, int id = 0)
    {
        return IsActiveNow(Get(type, id), serverTimeNow);
    }

    /// <summary>
    /// Both bounds are strict: for an entry from 9:00 to 17:00, both 9:00 and 17:00 count as
    /// inactive.
    /// </summary>
    public static bool IsActiveNow(LiveOpsDatas item, DateTime serverTimeNow)
    {
        if (item == null)
            return false;

        return item.StartDate < serverTimeNow && item.EndDate > serverTimeNow;
    }

    /// <summary>
    /// The IsActiveNow guard ensures Get finds an entry; an end two hours after now passes 7200
    /// seconds to ToTimeString_SERVER.
    /// </summary>
    public static string GetDuration(eType type, DateTime serverTimeNow, int id = 0)
    {
        if (!IsActiveNow(type, serverTimeNow, id))
            return "";

        double endTime = (Get(type, id).EndDate - serverTimeNow).TotalSeconds;
        return Util_Server.ToTimeString_SERVER(endTime, true);
    }

    public static string GetDuration(LiveOpsDatas item, DateTime serverTimeNow)
    {
        if (!IsActiveNow(item, serverTimeNow))
            return "";

        double endTime = (item.EndDate - serverTimeNow).TotalSeconds;
        return Util_Server.ToTimeString_SERVER(endTime, true);
    }
}
