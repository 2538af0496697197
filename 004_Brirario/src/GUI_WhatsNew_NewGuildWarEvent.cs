/*
 * Fills a What's New card for a guild war event with its name, icons and duration in whole days.
 * It also shows a timer labelled "Ends in" once the event has started, or "Starts" before that.
 */
using UnityEngine;

public class GUI_WhatsNew_NewGuildWarEvent : MonoBehaviour
{
    public TextMesh lbl_name;

    public ZZSprite zz_war_icon;
    public ZZSprite zz_building_icon;

    public TextMesh lbl_timerName;
    public TextMesh lbl_timer;
    public TextMesh lbl_duration;

	
	public Transform tr_background;
	
	public float Width{get{return tr_background.localScale.x;}}
	public float Height{get{return tr_background.localScale.y;}}
	
	private GuildWarEvent_Data eventData;
	
	public void Init(GuildWarEvent_Data eventData)
    {
        this.eventData = eventData;

        // The start is compared with server time, not device time, so the label choice follows the
        // server clock.
        bool isStartedNow = eventData.StartDate < ServerCommunication.Instance.GetServerTime();

        lbl_name.SetText(eventData.Name, eFont.Font1);

        // Either icon may be left unassigned; it is then skipped.
        if (zz_war_icon != null)
        {
            zz_war_icon.Set(eventData.zzWarSpriteID);
        }
        if (zz_building_icon != null)
        {
            zz_building_icon.Set(eventData.zzBuildingSpriteID);
            zz_building_icon.UpdateColor(GuildWarManager.centerColor);
        }

        // TimeSpan.Days truncates, so an event of 6.5 days shows 6 days.
        lbl_duration.SetText(string.Format("Duration: {0} days", (eventData.EndDate - eventData.StartDate).Days), eFont.Font1);

        lbl_timerName.SetText(isStartedNow ? "Ends in" : "Starts", eFont.Font1);
        lbl_timer.SetText(isStartedNow ? Util.GetFormattedTime5(eventData.EndDate - ServerCommunication.Instance.GetServerTime()) : (eventData.StartDate - ServerCommunication.Instance.GetServerTimeDiff()).ToString(), eFont.Font1);
    }
}
