/*
 * Popup version of the no-guild choice, with close, create and search buttons. Each button first
 * disables input and closes this popup, then its step runs. Create cross-fades and shows GUI_Guild
 * with 2, while search shows it with 1. Show hides the locked-create hint and stays alive while
 * isShown holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Guild_NoGuildPopup : GUI_Base
{
	#region CONST

    #endregion CONST
    
	#region DELEGATES

	#endregion DELEGATES
    
	#region VARS

	public Transform btn_close;
    public Transform btn_create;
	public Transform btn_search;
	public GameObject go_createLocked;
	public TextMesh lbl_createLocked;
	public GameObject go_anim;

	#endregion VARS

	#region PROPERTIES

	#endregion PROPERTIES

	#region FUNCTIONS

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

		gameObject.SetActive(true);
        
        OnCloseAction = OnClose;
        inputEnabled = false;
		
		go_createLocked.SetActive(false);

		yield return base.Show();
		while (isShown)
		{
			yield return 0;
		}
	}
    
	protected override void Update()
    {
        base.Update();

        // All three actions run as coroutines on GUI_2D. Coroutines stop when their host object is
        // deactivated, so a close that deactivates this popup does not cut them short.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btn_create)
            {
                GUI_2D.Instance.StartCoroutine(OnClreate());
            }
            else if (GUI_2D.Instance.tappedObject == btn_search)
            {
                GUI_2D.Instance.StartCoroutine(OnSearch());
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

	private IEnumerator OnClose()
	{
		if (inputEnabled)
		{
			// Clearing the flag first turns repeated taps on any of the three buttons into no-ops.
			inputEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            yield return GUI_2D.Instance.CloseIE<GUI_Guild_NoGuildPopup>();
        }
    }

    private IEnumerator OnClreate()
    {
        if (inputEnabled)
        {
            inputEnabled = false;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // The close finishes before the cross-fade starts. Search skips the cross-fade and
            // goes straight to GUI_Guild.
            yield return GUI_2D.Instance.CloseIE<GUI_Guild_NoGuildPopup>();
            
			yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.ShowIE<GUI_Guild>(2);
        }
    }

    private IEnumerator OnSearch()
    {
        if (inputEnabled)
        {
            inputEnabled = false;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_2D.Instance.CloseIE<GUI_Guild_NoGuildPopup>();
            
            yield return GUI_2D.Instance.ShowIE<GUI_Guild>(1);
        }
    }
    
	#endregion FUNCTIONS

	#region CORUTINES

	#endregion CORUTINES
}
