/*
 * Confirms quitting the app. Show picks one of two variants and runs the base show. OK closes the
 * popup, adds the session time to the user's play time, saves and quits. Cancel and the close
 * action only close the popup, and inputEnabled keeps either handler from running twice.
 */
using System.Collections;
using UnityEngine;

public class GUI_QuitPopup : GUI_Base
{
	public Transform btn_ok;
	public Transform btn_cancel;
    public GameObject go_anim;

    public GameObject goNoAttention;
    public GameObject goHasAttention;

    System.Action _onOk;

	public override IEnumerator Show(params object[] values)
	{
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

		gameObject.SetActive(true);
		OnCloseAction = OnCancel;
		inputEnabled = false;
        
        bool available = false;
        GameMode gm = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.explore);
        if (gm != null)
        {
            available = gm.IsUnlocked();
        }

        TimerSaveData tsd = User.Me.GetTimerSaveData(eTimerType.explore);
        // The attention variant shows only when an unlocked explore mode exists and there is no
        // explore timer data. For example, if gm is null, available stays false and the plain
        // variant shows.
        bool hasAttention = (tsd == null) && available;

        goHasAttention.SetActive(hasAttention);
        goNoAttention.SetActive(!hasAttention);

        OnCloseAction = OnCancel;

		// Unlike the other popups, Show returns after the base show instead of waiting while
		// isShown.
		yield return base.Show();
	}

	protected override void Update()
	{
		base.Update();
						
		if (GUI_2D.Instance.tappedObject != null && inputEnabled)
		{			
			if (GUI_2D.Instance.tappedObject == btn_ok)
			{
				GUI_2D.Instance.StartCoroutine(OnOk());
			}
			else if (GUI_2D.Instance.tappedObject == btn_cancel)
			{
				GUI_2D.Instance.StartCoroutine(OnCancel());
			}
		}
	}

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    public override IEnumerator PlayShowAnim()
    {        
        yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
    }

    public override IEnumerator PlayHideAnim()
    {        
        yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
    }
    	
	IEnumerator OnOk()
	{
		if (inputEnabled)
		{			
			inputEnabled = false;
			yield return GUI_2D.Instance.CloseIE(this);

            // Adds real time since the last mark, so a mark at 120 s and a current time of 420 s
            // adds 300 s. The mark is then reset so the same span is not counted twice.
            User.Me.PlayTime += (Time.realtimeSinceStartup - CGame.lastPlayTime);
            User.Me.AddPlayTimeToBulk();
            CGame.lastPlayTime = Time.realtimeSinceStartup;

            // Saving comes before Application.Quit so the updated play time is stored.
            User.SaveData();

            Application.Quit();
		}	
	}

	IEnumerator OnCancel()
	{
		if (inputEnabled)
		{			
			inputEnabled = false;
			yield return GUI_2D.Instance.CloseIE(this);	
		}	
	}
}
