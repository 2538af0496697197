/*
 * Tab page for an upcoming guild war event. Show looks up the event's info, and Init shows the
 * event name and local start time, or the empty-state object when there is no data. Init also sets
 * a checkbox from the player's guild-war notification subscription. Tapping the checkbox flips the
 * flag, redraws the box and passes the new state to NotificationSettings.
 */
using Brirario.Game.NotificationManaging;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_GuildWarEvent_UpcomingInfoPage : GUI_TabPage
{
    public TextMesh lbl_warFor;
    public TextMesh lbl_warStartTime;
    public Transform btn_notify;
    public ZZSprite zzs_notify;
    public GameObject goHas;
    public GameObject goHasNot;

    bool notify;
    private int eventID;
    GuildWarEvent_EventInfo eventInfo;

    public override IEnumerator Show(params object[] values)
    {
        eventID = (int)values[0];
        eventInfo = GuildWarEventManager.Instance.GetGuildWarEvent_EventInfo(eventID);
        Init();
        yield return base.Show(values);
    }

    void Init()
    {
        // The checkbox starts from the stored in-game subscription, which is read again each time
        // the page is shown.
        notify = NotificationSettings.IsSubscribedToTopic(eNotificationTopic.GuildWarEvent, eNotificationType.Ingame);
        zzs_notify.Set(notify ? ZZSpriteData.eZZSprite.checkbox_checked : ZZSpriteData.eZZSprite.checkbox_unchecked);
        // Both the info and its Data must exist; if either is null, the empty state is shown.
        var has = eventInfo != null && eventInfo.Data != null;
        goHas.SetActive(has);
        goHasNot.SetActive(!has);
        if (has)
        {
            lbl_warFor.SetText(eventInfo.Data.Name, eFont.Font1, true);
            lbl_warStartTime.SetText(string.Format("event starts {0}", eventInfo.StartDate.ToLocalTime().ToString()), eFont.Font1, true);
        }
        else
        {
            // Only the name is cleared in the empty state; the start-time label keeps whatever
            // text it had.
            lbl_warFor.SetText(string.Empty, eFont.Font1, true);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_notify)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                SetNotify(!notify);
            }
        }
    }

    private void SetNotify(bool needNotify)
    {
        notify = needNotify;
        zzs_notify.Set(notify ? ZZSpriteData.eZZSprite.checkbox_checked : ZZSpriteData.eZZSprite.checkbox_unchecked);
        // The same call both subscribes and unsubscribes, depending on the flag.
        NotificationSettings.SubscribeTopic(eNotificationTopic.GuildWarEvent, notify);
    }
}
