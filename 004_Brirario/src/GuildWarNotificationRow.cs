/*
 * Displays one guild war event as a list row. Init stores the notification and an optional
 * callback, writes a message picked by event type plus the player names, and sets the elapsed
 * time. UpdateTime can be called later to refresh that time, Update turns taps into the callback,
 * and Clear hides the labels and the row.
 */
using System;
using UnityEngine;

public class GuildWarNotificationRow : MonoBehaviour
{
    public TextMesh lbl_time;
    public TextMesh lbl_message;
    public TextMesh lbl_player1;
    public TextMesh lbl_player2;
    public TextMesh lbl_win;
    public TextMesh lbl_lose;
    public TextMesh lbl_destroyed;
    public TextMesh lbl_destroyed2;
    public TextMesh lbl_captured;
    public TextMesh lbl_captured2;
    public Transform btn_action;

    /// <summary>
    /// Kept after Init for the tap callback and for later time refreshes.
    /// </summary>
    GuildWar_Notification noti = null;
    Action<int, int> onAction = null;

    public void Init(GuildWar_Notification noti, Action<int, int> onAction = null)
    {
        this.noti = noti;
        this.onAction = onAction;

        this.gameObject.SetActive(true);
        // The action button starts hidden on every Init.
        btn_action.gameObject.SetActive(false);

        switch (noti.type)
        {
            case GuildWar_Notification.eNotification.building_destroyed:
                lbl_message.SetText(String.Format("{0} has destroyed a building!", noti.userName));
                break;
            case GuildWar_Notification.eNotification.building_captured:
                lbl_message.SetText(String.Format("{0} has captured a building!", noti.userName));
                break;

            case GuildWar_Notification.eNotification.add_guild_item:
                // The item name is appended only when it is non-empty, giving "... has activated
                // an item! (Name)".
                DItem item = new DItem((eItemID)noti.itemID, noti.itemSpecialID);
                if (item != null && !String.IsNullOrEmpty(item.Name))
                    lbl_message.SetText(String.Format("{0} has activated an item! ({1})", noti.userName, item.Name));
                else
                    lbl_message.SetText(String.Format("{0} has activated an item!", noti.userName));
                break;

            case GuildWar_Notification.eNotification.add_defender_item:
                lbl_message.SetText(String.Format("{0} has activated an item!", noti.userName));
                break;
            case GuildWar_Notification.eNotification.building_damage:
                // hpChange is printed as a percentage; for example, 25 gives "A building went
                // under 25% HP".
                lbl_message.SetText(String.Format("A building went under {0}% HP", noti.hpChange));
                break;

            case GuildWar_Notification.eNotification.repair_building:
                lbl_message.SetText(String.Format("{0} has repaired a building!", noti.userName));
                break;
            case GuildWar_Notification.eNotification.user_attacked:
                lbl_message.SetText(String.Format("{0} has attacked You!", noti.userName));
                break;
            default:
                lbl_message.SetText(String.Empty);
                break;
        }

        // These labels are optional here: each is null-checked and skipped if unassigned.
        if (lbl_player1 != null)
            lbl_player1.SetText(noti.userName);
        if (lbl_player2 != null)
            lbl_player2.SetText(noti.targetUserName);
        if (lbl_win != null)
            lbl_win.gameObject.SetActive(false);
        if (lbl_lose != null)
            lbl_lose.gameObject.SetActive(false);

        UpdateTime(ServerCommunication.Instance.GetServerTime());
    }

    public void Update()
    {

        // Taps only count while GUI input is enabled. Tapping either the action button or the row
        // itself calls the callback with the guild and building IDs, and nothing happens without a
        // callback or a notification.
        if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.IsInputEnabled())
        {
            if (GUI_2D.Instance.tappedObject == btn_action)
            {
                if (onAction != null && noti != null)
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    onAction(noti.guildID, noti.buildingID);
                }
            }
            else if (GUI_2D.Instance.tappedObject == this.transform)
            {
                if (onAction != null && noti != null)
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    onAction(noti.guildID, noti.buildingID);
                }
            }
        }
    }


    public void UpdateTime(DateTime now)
    {
        // Rows without a time label ignore refreshes; a row with no notification shows empty time
        // text.
        if (lbl_time == null)
        {
            return;
        }

        string newText = string.Empty;
        if (noti != null)
        {
            newText = Util.GetTimeAgoString(noti.date, now);
        }

        lbl_time.SetText(newText);
    }

    /// <summary>
    /// Unlike Init, this touches every label without null checks, so all of them must be assigned
    /// before it is called. The row is deactivated last and stays hidden until the next Init
    /// reactivates it.
    /// </summary>
    public void Clear()
    {
        lbl_player1.gameObject.SetActive(false);
        lbl_player2.gameObject.SetActive(false);
        lbl_win.gameObject.SetActive(false);
        lbl_lose.gameObject.SetActive(false);
        lbl_destroyed.gameObject.SetActive(false);
        lbl_destroyed2.gameObject.SetActive(false);
        lbl_captured.gameObject.SetActive(false);
        lbl_captured2.gameObject.SetActive(false);

        this.gameObject.SetActive(false);
    }
}
