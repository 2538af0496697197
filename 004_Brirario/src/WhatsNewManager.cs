using System;
using System.Collections.Generic;

/// <summary>The news list of the what's-new screen and which entries the player has seen.</summary>
public static class WhatsNewManager
{
    public static List<WhatsNewData> datas = new List<WhatsNewData>();

    /// <summary>
    /// Rows are ';'-separated, fields '#'-separated: ID, WhatsNewData.eType, available (1/0),
    /// minimum client version, special ID, start (UNIX seconds), duration in hours.
    /// </summary>
    public static bool LoadBalance(string balanceString)
    {
        datas.Clear();
        foreach (string row in balanceString.Trim().Split(';'))
        {
            string[] f = row.Trim().Split('#');
            if (f.Length < 2)
                continue;
            if (f.Length != 7)
                return false;
            datas.Add(new WhatsNewData
            {
                ID = Util.Int_TryParse(f[0]),
                Type = (WhatsNewData.eType)Util.Int_TryParse(f[1]),
                IsAvailable = Util.Int_TryParse(f[2]) == 1,
                MinClientVersion = Util.Int_TryParse(f[3]),
                SpecialID1 = Util.Int_TryParse(f[4]),
                StartDate = new DateTime(1970, 1, 1).AddSeconds(Util.Long_TryParse(f[5])),
                DurationHour = Util.Int_TryParse(f[6]),
            });
        }
        return true;
    }

    private static bool IsShowable(WhatsNewData data)
    {
        return data != null && data.IsAvailable && ServerCommunication.CLIENT_VERSION >= data.MinClientVersion;
    }

    /// <summary>The entries that can be shown; withShown counts the seen ones too.</summary>
    public static int GetNewsCount(bool withShown)
    {
        int count = 0;
        foreach (WhatsNewData data in datas)
            if (IsShowable(data) && (withShown || !User.IsWhatsNewShowed(data.ID)))
                count++;
        return count;
    }

    public static void SetAllNewsShown()
    {
        foreach (WhatsNewData data in datas)
            if (data != null)
                User.AddShowedWhatsNew(data.ID);
    }
}
