/*
 * Counts calls to ShowIfNeeded in PlayerPrefs and opens this popup when the limit is reached. The
 * popup has a close button and a settings button. Either one plays a sound, disables input and
 * waits for the popup to close, and settings then opens the settings screen through GUI_2D.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Popup shown once, on the fifth request, offering to open the notification settings
/// </summary>
public class GUI_NotificationTutorialPopup : GUI_Base
{
    public Transform			btn_close;
    public Transform			btn_settings;
    public GameObject			go_anim;

    public static void ShowIfNeeded()
    {
        // With no stored key the count starts at 0, and -1 marks the popup as already shown, so
        // later calls return at once.
        int showCount = PlayerPrefs.GetInt("noti_tut_cnt", 0);
        if (showCount == -1)
            return;

        showCount++;
        PlayerPrefs.SetInt("noti_tut_cnt", showCount);

        // Example: the fifth call reads 4 and stores 5, then overwrites it with -1 before showing.
        if (showCount >= 5)
        {
            PlayerPrefs.SetInt("noti_tut_cnt", -1);

            GUI_2D.Instance.Show<GUI_NotificationTutorialPopup>();
        }
    }

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(false);

        inputEnabled = false;
        OnCloseAction = OnClose;

        // Any values passed in are dropped; base.Show always gets an empty array.
        yield return base.Show(new object[0]);
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }

            if (GUI_2D.Instance.tappedObject == btn_settings)
            {
                GUI_2D.Instance.StartCoroutine(OnSettings());
            }
        }
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_BOTTOM(go_anim);
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
    }

    IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            // Clearing inputEnabled first makes repeat taps during the hide animation fall through
            // the guard.
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            yield return GUI_2D.Instance.CloseIE(this);
        }
    }

    IEnumerator OnSettings()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.CloseIE(this);
            // The settings screen opens only after CloseIE has finished, and is given 1.
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnSettings(1));
        }
    }
}
