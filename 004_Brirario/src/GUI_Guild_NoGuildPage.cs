/*
 * Tab page offered to a player with no guild, with create and search buttons. Each button turns
 * input off, plays a click and hands control to GUI_Guild. Create asks GUI_Guild for its create
 * page, and search shows it with the value 1. The locked-create hint is hidden on every Show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Guild_NoGuildPage : GUI_TabPage
{
    public Transform btn_create;
    public Transform btn_search;
	public GameObject go_createLocked;
	public TextMesh lbl_createLocked;
	public GameObject go_anim;

	public override IEnumerator Show(params object[] values)
	{
        gameObject.SetActive(true);

        inputEnabled    = false;
		
		go_createLocked.SetActive(false);

		yield return base.Show();
	}
    
	protected override void Update()
    {
        base.Update();

        // Show sets inputEnabled false before base.Show; taps count only once the flag is true.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_create)
            {
                OnClreate();
            } else if (GUI_2D.Instance.tappedObject == btn_search)
            {
                GUI_2D.Instance.StartCoroutine(OnSearch());
            }
        }
    }

    private void OnClreate()
    {
        if (inputEnabled)
        {
            inputEnabled = false;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            GUI_2D.Instance.Get<GUI_Guild>().ShowCreatePage();
        }
    }

    private IEnumerator OnSearch()
    {
        if (inputEnabled)
        {
            inputEnabled = false;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			
            yield return GUI_2D.Instance.ShowIE<GUI_Guild>(1);
        }
    }
}
