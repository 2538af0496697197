/*
 * Turns guild-war server data into typed log entries, then into UI notifications. The
 * GuildWar_WarLogEntry constructor reads a Hashtable of string-convertible values into typed
 * fields and enum codes. GuildWar_Notification.ParseWarLogEntry maps an entry's generic integer
 * and string parameters onto named notification fields, with a different mapping for each log
 * type. Unsupported types and uninteresting battle results produce null. User names and opponent
 * guild IDs are resolved through GuildWarManager.Instance, and User.Me.ID decides how battles are
 * classified, so both must be available before parsing.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One raw war-log record; the meaning of IntParam1–IntParam5 and StrParam2 depends on EventType
/// and is interpreted only in GuildWar_Notification.ParseWarLogEntry.
/// </summary>
public class GuildWar_WarLogEntry
{
    //a filterekhez
    public const int FILTER_ME = 1;   
    public const int FILTER_GUILD = 3;
    /// <summary>
    /// These values line up with eFilterFlag: FILTER_ME is Me, FILTER_GUILD (3) is Me | MyGuild,
    /// and FILTER_ALL (7) is All.
    /// </summary>
    public const int FILTER_ALL = 7;

    public long EventID;
    public int WarID;
    public System.DateTime Date;
    public eLogType EventType;
    public int GuildID;
    //paraméterek
    public int IntParam1;
    public int IntParam2;
    public int IntParam3;
    public int IntParam4;
    public int IntParam5;
    public string StrParam2;

    /// <summary>
    /// Every key is optional; a missing key leaves 0, an empty string or the none type, and a null
    /// table leaves every field at its default.
    /// </summary>
    public GuildWar_WarLogEntry(Hashtable ht)
    {
        if (ht != null)
        {
            EventID = ht["id"] != null ? Util.Long_TryParse(ht["id"].ToString()) : 0;
            WarID = ht["warid"] != null ? Util.Int_TryParse(ht["warid"].ToString()) : 0;
            // Date is reset first so a missing "date" key yields MinValue; DateTime.TryParse also
            // writes MinValue into Date when the text cannot be parsed.
            Date = System.DateTime.MinValue;
            if (ht["date"] != null)
                System.DateTime.TryParse(ht["date"].ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out Date);
            // A missing "evid" becomes eLogType.none (-1), which ParseWarLogEntry turns into a
            // null notification.
            EventType = (eLogType)(ht["evid"] != null ? Util.Int_TryParse(ht["evid"].ToString()) : (int)eLogType.none);
            GuildID = ht["gid"] != null ? Util.Int_TryParse(ht["gid"].ToString()) : 0;
            IntParam1 = ht["ip1"] != null ? Util.Int_TryParse(ht["ip1"].ToString()) : 0;
            IntParam2 = ht["ip2"] != null ? Util.Int_TryParse(ht["ip2"].ToString()) : 0;
            IntParam3 = ht["ip3"] != null ? Util.Int_TryParse(ht["ip3"].ToString()) : 0;
            IntParam4 = ht["ip4"] != null ? Util.Int_TryParse(ht["ip4"].ToString()) : 0;
            IntParam5 = ht["ip5"] != null ? Util.Int_TryParse(ht["ip5"].ToString()) : 0;
            StrParam2 = ht["sp2"] != null ? ht["sp2"].ToString() : string.Empty;
        }
    }

    /// <summary>
    /// Bit flags meant to be OR-ed together, e.g. Me | OpponentGuild = 5; All is 7.
    /// </summary>
    [Flags]
    public enum eFilterFlag
    {
        None = 0,
        Me = 1,
        MyGuild = 2,
        OpponentGuild = 4,
        All = Me | MyGuild | OpponentGuild
    }

    /// <summary>
    /// Numeric values are the server's "evid" codes and are cast directly, so they must not be
    /// renumbered.
    /// </summary>
    public enum eLogType
    {
        none = -1,
        battle = 0, 
        building_destroyed = 1,
        building_captured = 2,
        win = 3,
        add_item = 4,
        set_defenders = 5,
        reset_attack_timer = 6,
        repair_building = 7,
    }
}


/// <summary>
/// A display-ready event built from a log entry; fields that a given event type does not use keep
/// the placeholder values set in ParseWarLogEntry or their defaults.
/// </summary>
public class GuildWar_Notification
{
    public enum eNotification
    {
        building_destroyed = 0,
        building_captured = 1,
        repair_building = 2,
        building_damage = 3,
        user_attacked = 4,
        add_guild_item = 5,
        add_defender_item = 6
    }

    public int warID;
    public System.DateTime date;

    public eNotification type;
    public int guildID;
    public int buildingID;

    public int userID;
    public string userName;
    public int hpChange;
    public int hp;
    public int maxHp;
    public bool isSpecialAttack;
    public bool isSuccesful;
    public int itemID;
    public int itemAmount;
    public int itemSpecialID;

    public int targetUserID;
    public string targetUserName;

    public GuildWar_Notification()
    {

    }

    /// <summary>
    /// Returns null for a null entry, for the none, win, set_defenders and reset_attack_timer
    /// types, and for battles that do not cross a health threshold; callers must check for null.
    /// </summary>
    public static GuildWar_Notification ParseWarLogEntry(GuildWar_WarLogEntry entry)
    {
        GuildWar_Notification notification = null;

        if (entry != null)
        {
            switch (entry.EventType)
            {
                // Item additions read the user from IntParam1 and the item ID, amount and special
                // ID from IntParam3–IntParam5; this is the only branch that sets itemSpecialID.
                case GuildWar_WarLogEntry.eLogType.add_item:

                    notification = new GuildWar_Notification();
                    notification.warID = entry.WarID;
                    notification.date = entry.Date;
                    notification.type = eNotification.add_guild_item;
                    notification.guildID = entry.GuildID;
                    notification.buildingID = -1;
                    notification.userID = entry.IntParam1;
                    notification.userName = GuildWarManager.Instance.GetUserNameByID(notification.userID);
                    notification.hpChange = 0;
                    notification.hp = 100;
                    notification.maxHp = 1000;
                    notification.isSpecialAttack = false;
                    notification.itemID = entry.IntParam3;
                    notification.itemAmount = entry.IntParam4;
                    notification.itemSpecialID = entry.IntParam5;
                    notification.targetUserID = 0;
                    notification.targetUserName = string.Empty;

                    break;
                // Captures carry only the actor in IntParam1; the building ID is fixed at 0 here.
                case GuildWar_WarLogEntry.eLogType.building_captured:

                    notification = new GuildWar_Notification();
                    notification.warID = entry.WarID;
                    notification.date = entry.Date;
                    notification.type = eNotification.building_captured;
                    notification.guildID = entry.GuildID;
                    notification.buildingID = 0;
                    notification.userID = entry.IntParam1;
                    notification.userName = GuildWarManager.Instance.GetUserNameByID(notification.userID);
                    notification.hpChange = 0;
                    notification.hp = 100;
                    notification.maxHp = 1000;
                    notification.isSpecialAttack = false;
                    notification.itemID = 0;
                    notification.targetUserID = 0;
                    notification.targetUserName = string.Empty;

                    break;
                // Destroyed buildings take the building ID from IntParam5.
                case GuildWar_WarLogEntry.eLogType.building_destroyed:

                    notification = new GuildWar_Notification();
                    notification.warID = entry.WarID;
                    notification.date = entry.Date;
                    notification.type = eNotification.building_destroyed;
                    notification.guildID = entry.GuildID;
                    notification.buildingID = entry.IntParam5;
                    notification.userID = entry.IntParam1;
                    notification.userName = GuildWarManager.Instance.GetUserNameByID(notification.userID);
                    notification.hpChange = 0;
                    notification.hp = 100;
                    notification.maxHp = 1000;
                    notification.isSpecialAttack = false;
                    notification.itemID = 0;
                    notification.targetUserID = 0;
                    notification.targetUserName = string.Empty;

                    break;
                // A battle whose defender (IntParam2) is the local user becomes a personal
                // user_attacked notice; any other battle is treated as building damage and may be
                // dropped below.
                case GuildWar_WarLogEntry.eLogType.battle:

                    if (entry.IntParam2 == User.Me.ID)
                    {
                        notification = new GuildWar_Notification();
                        notification.warID = entry.WarID;
                        notification.date = entry.Date;
                        notification.type = eNotification.user_attacked;
                        // The notification is attributed to the guild returned by
                        // GetActualOpponentGuildID for the entry's guild, not to the entry's own
                        // guild ID.
                        notification.guildID = GuildWarManager.Instance.GetActualOpponentGuildID(entry.GuildID);
                        notification.buildingID = entry.IntParam5;
                        notification.userID = entry.IntParam1;
                        notification.userName = GuildWarManager.Instance.GetUserNameByID(notification.userID);
                        // StrParam2 holds "hpChange;hp;maxHp;special", e.g. "100;200;1000;1". With
                        // fewer than four fields, the health values stay 0 and isSpecialAttack
                        // stays false.
                        if (!string.IsNullOrEmpty(entry.StrParam2))
                        {
                            string[] detailStr = entry.StrParam2.Split(';');
                            if (detailStr.Length > 3)
                            {
                                notification.hpChange = Util.Int_TryParse(detailStr[0]);
                                notification.hp = Util.Int_TryParse(detailStr[1]);
                                notification.maxHp = Util.Int_TryParse(detailStr[2]);
                                notification.isSpecialAttack = Util.Int_TryParse(detailStr[3]) > 0;
                            }
                        }

                        // Success is true only when the attacker in IntParam1 matches IntParam3.
                        notification.isSuccesful = (entry.IntParam1 == entry.IntParam3);

                        notification.itemID = 0;
                        notification.targetUserID = entry.IntParam2;
                        notification.targetUserName = GuildWarManager.Instance.GetUserNameByID(notification.targetUserID);
                    }
                    else
                    {
                        notification = new GuildWar_Notification();
                        notification.warID = entry.WarID;
                        notification.date = entry.Date;
                        notification.type = eNotification.building_damage;
                        notification.guildID = GuildWarManager.Instance.GetActualOpponentGuildID(entry.GuildID);
                        notification.buildingID = entry.IntParam5;
                        notification.userID = entry.IntParam1;
                        notification.userName = GuildWarManager.Instance.GetUserNameByID(notification.userID);
                        if (!string.IsNullOrEmpty(entry.StrParam2))
                        {
                            string[] detailStr = entry.StrParam2.Split(';');
                            if (detailStr.Length > 3)
                            {
                                notification.hpChange = Util.Int_TryParse(detailStr[0]);
                                notification.hp = Util.Int_TryParse(detailStr[1]);
                                notification.maxHp = Util.Int_TryParse(detailStr[2]);
                                notification.isSpecialAttack = Util.Int_TryParse(detailStr[3]) > 0;
                            }
                        }

                        notification.itemID = 0;
                        notification.targetUserID = entry.IntParam2;
                        notification.targetUserName = GuildWarManager.Instance.GetUserNameByID(notification.targetUserID);
                        // Reports only when the hit moves health below 50%, 25% or 10%, and
                        // replaces hpChange with that percentage. Example: hp 200, hpChange 100,
                        // maxHp 1000 gives old 0.30 and new 0.20, which crosses 25%, so hpChange
                        // becomes 25. A drop from 0.6 to 0.05 reports 10, because the lowest
                        // crossed threshold is checked first. A non-positive hp or maxHp,
                        // including a missing detail string, yields null.
                        if (notification.hp > 0 && notification.maxHp > 0)
                        {
                            float oldHp = (float)(notification.hp + notification.hpChange) / (float)notification.maxHp;
                            float newHp = (float)notification.hp / (float)notification.maxHp;
                            if (newHp < 0.1f && oldHp >= 0.1f)
                                notification.hpChange = 10;
                            else if (newHp < 0.25f && oldHp >= 0.25f)
                                notification.hpChange = 25;
                            else if (newHp < 0.5f && oldHp >= 0.5f)
                                notification.hpChange = 50;
                            else
                                notification = null;
                        }
                        else
                            notification = null;
                    }

                    break;
                // For repairs, IntParam2 is the building and IntParam3 the amount restored, which
                // is stored in hpChange; hp and maxHp are left at 0.
                case GuildWar_WarLogEntry.eLogType.repair_building:

                    notification = new GuildWar_Notification();
                    notification.warID = entry.WarID;
                    notification.date = entry.Date;
                    notification.type = eNotification.repair_building;
                    notification.guildID = entry.GuildID;
                    notification.buildingID = entry.IntParam2;
                    notification.userID = entry.IntParam1;
                    notification.userName = GuildWarManager.Instance.GetUserNameByID(notification.userID);
                    notification.hpChange = entry.IntParam3;
                    notification.hp = 0;
                    notification.maxHp = 0;
                    notification.isSpecialAttack = false;
                    notification.itemID = 0;
                    notification.targetUserID = 0;
                    notification.targetUserName = string.Empty;

                    break;

                // Any log type without a case leaves the notification null.
                default:
                    break;
            }
        }
        

        return notification;
    }
}
