/*
 * A notifications tab with one toggle button per notification topic. The template button is used
 * for Scavenge, and clones are made for other enum values. Taps on any listed button are forwarded
 * to it, and the options are saved when the page is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Brirario.Game.NotificationManaging;
using System;

public class GUI_Settings_NotificationsPage : GUI_TabPage {

	public GUI_Notification_Button btn_Button;
	public GUI_ScrollList_Simple scr_lst;

	private List<GUI_Notification_Button> buttons = new List<GUI_Notification_Button>();
	public void InitButtons ()
	{
		btn_Button.Init(eNotificationTopic.Scavenge);
		buttons.Add(btn_Button);
		btn_Button.transform.localPosition = new Vector3(153, 100, 0);

		int i = 1;
		// The index is cast straight to the enum, so the topics must be numbered from 0 onward.
		// Index 0 and index 3 get no clone. i counts only the placed clones, so their y values are
		// 25, -50, -125 and so on, with no gap where 3 is skipped.
		for (int x = 1; x < Enum.GetValues (typeof(eNotificationTopic)).Length; x++) 
		{
			if (x == 3)
				continue;

			GUI_Notification_Button btn = Instantiate(btn_Button, scr_lst.container);
			btn.Init ((eNotificationTopic)x);
			btn.transform.localPosition = new Vector3(153, 100 - 75 * i, 0);

			buttons.Add(btn);

			i++;
		}
	}

    public override IEnumerator Show(params object[] values)
    {
		InitButtons ();
        yield return base.Show(values);
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
			Debug.Log (GUI_2D.Instance.tappedObject.name);
			foreach (GUI_Notification_Button btn in buttons) {
				if (GUI_2D.Instance.tappedObject == btn.transform) {
					SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_01);
					btn.OnTap ();
				}
			}
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The options are queued and then saved, so toggles made on this page are kept after it
        // closes.
        User.Me.AddOptionsToBulk();
        User.SaveData();
    }
}
