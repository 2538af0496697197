/*
 * Fills an event header panel from one GuildWarEvent_EventInfo: the name, the icon, the local end
 * date and the duration in whole days, with the guild limit label fixed to a dash.
 */
using UnityEngine;

public class GUI_GuildWarEventResults_Event : MonoBehaviour
{
    [Header("Event")]
    public TextMesh lbl_name;
    public TextMesh lbl_duration;
    public ZZSprite zz_war_icon;
    public TextMesh lbl_endtime;
    public TextMesh lbl_guildLimit;

    public void Init(GuildWarEvent_EventInfo eventInfo)
    {
        lbl_name.SetText(eventInfo.Data.Name, eFont.Font1, true);
        zz_war_icon.Set(eventInfo.Data.zzBuildingSpriteID);
        lbl_endtime.SetText(eventInfo.EndDate.ToLocalTime().ToShortDateString(), eFont.Font1, true);
        // TimeSpan.Days counts whole days only, so a start at 10:00 and an end three days later at
        // 09:00 shows 2.
        lbl_duration.SetText(string.Format("Duration: {0} days", (eventInfo.EndDate - eventInfo.StartDate).Days), eFont.Font1, true);
        lbl_guildLimit.SetText("-", eFont.Font1, true);
    }
}
