using System;

/// <summary>One news entry of the what's-new screen (a new car, weapon, sale, ...).</summary>
public class WhatsNewData
{
    public enum eType
    {
        new_vehicle,
        new_weapon,
        new_pvp,
        sale,
        multiplier_sale,
        new_guild_war_event,
    }

    public int ID;
    public eType Type;
    public bool IsAvailable;
    public int MinClientVersion;
    public int SpecialID1;
    public DateTime StartDate;
    public int DurationHour;
}
