/*
 * Runs a rate-the-app popup with a rate button and a close button, sharing the show and hide
 * animation hooks of the other panels. Both actions clear inputEnabled first, so only one of them
 * can run. Rating closes the popup, then stores and saves the rated flag, and then asks the
 * platform plugin for a review.
 */
using System.Collections;
using UnityEngine;

public class GUI_RateNowPopup : GUI_Base
{
    public Transform btn_rate;
    public Transform btn_close;

    public GameObject go_anim;
    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        this.gameObject.SetActive(true);
        OnCloseAction = OnClose;
        // Input is turned off before the show sequence. This class never sets it back to true, so
        // taps are ignored until something outside it does.
        inputEnabled = false;
        yield return base.Show();
    }
    protected override void Update()
    {
        base.Update();
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_rate)
            {
                GUI_2D.Instance.StartCoroutine(OnRate());
            }
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
        }
    }
    #region SHOW/HIDE ANIMATIONS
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
        // Shows slide in from the top and hides slide out at the bottom.
        yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
    }
    #endregion

    IEnumerator OnRate()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // The popup is closed before the rated flag is saved and the review is requested.
            yield return GUI_2D.Instance.CloseIE(this);
            User.IsRated = true;
            User.SaveData();
            PluginManager.core.ReviewNow();
        }
    }
    IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_2D.Instance.CloseIE(this);
        }
    }
}
