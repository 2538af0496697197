using System;
using System.Collections.Generic;

/// <summary>
/// The daily login bonus. DailyBonuses is the balance table (one entry a day, ID = day index); the
/// player's day and whether today's bonus is claimed live in User.Me (ActualDailyBonusDay,
/// IsActualBonusClaimed, LastDailyBonusSavedTimeTicks) and go up with AddDailyBonusToBulk.
/// </summary>
public class DailyBonus
{
    public static List<DailyBonus> DailyBonuses = new List<DailyBonus>();

    /// <summary>Counts the times the daily bonus screen was shown this session.</summary>
    public static int actDay;

    public readonly int ID;
    public readonly bool IsSpecialDay;
    public readonly DReward Reward;

    public DailyBonus(int id, bool isSpecialDay, DReward reward)
    {
        ID = id;
        IsSpecialDay = isSpecialDay;
        Reward = reward;
    }

    public DReward GetReward()
    {
        return Reward;
    }

    /// <summary>
    /// Rows are ';'-separated, fields '#'-separated: ID, special day (1/0), then one or more
    /// rewards as itemID, specialID, amount.
    /// </summary>
    public static bool LoadBalance(string balanceString)
    {
        DailyBonuses.Clear();
        foreach (string row in balanceString.Trim().Split(';'))
        {
            string[] fields = row.Trim().Split('#');
            if (fields.Length < 2)
                continue;
            if ((fields.Length - 2) % 3 != 0)
                return false;
            DReward reward = new DReward();
            for (int i = 2; i < fields.Length; i += 3)
                reward.AddItem(new DItem((eItemID)Util.Int_TryParse(fields[i]), Util.Int_TryParse(fields[i + 1])), Util.Int_TryParse(fields[i + 2]));
            DailyBonuses.Add(new DailyBonus(Util.Int_TryParse(fields[0]), Util.Int_TryParse(fields[1]) == 1, reward));
        }
        DailyBonuses.Sort((a, b) => a.ID.CompareTo(b.ID));
        return true;
    }

    public static DailyBonus GetDailyBonus(int day)
    {
        return DailyBonuses.Find(db => db.ID == day);
    }

    public static DailyBonus GetNextSpecialDailyBonus(int day)
    {
        return DailyBonuses.Find(db => db.ID >= day && db.IsSpecialDay);
    }

    public static int GetActualDay()
    {
        return User.Me.ActualDailyBonusDay;
    }

    public static bool isActualBonusClaimed
    {
        get { return User.Me.IsActualBonusClaimed; }
        set
        {
            User.Me.IsActualBonusClaimed = value;
            User.Me.AddDailyBonusToBulk();
            CGame.needToSaveUserData = true;
        }
    }

    /// <summary>Moves the player on to the next day's bonus.</summary>
    public static void ChangeActualDailyBonus()
    {
        User.Me.ActualDailyBonusDay++;
        User.Me.LastDailyBonusSavedTimeTicks = GetNow().Ticks;
        User.Me.AddDailyBonusToBulk();
        CGame.needToSaveUserData = true;
    }

    /// <summary>On a new calendar day since the last claim, the next bonus can be claimed.</summary>
    public static void CheckActualBonus()
    {
        UserInfo me = User.Me;
        if (me.IsActualBonusClaimed && new DateTime(me.LastDailyBonusSavedTimeTicks).Date < GetNow().Date)
        {
            me.IsActualBonusClaimed = false;
            me.AddDailyBonusToBulk();
            CGame.needToSaveUserData = true;
        }
    }

    /// <summary>The current time, by the server's clock once it is known.</summary>
    public static DateTime GetNow()
    {
        return DateTime.Now.Add(ServerCommunication.Instance.GetServerTimeDiff());
    }
}
