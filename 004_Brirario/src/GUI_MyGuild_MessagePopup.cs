/*
 * Popup for editing the guild's message. Show loads the current message, or an empty one outside a
 * guild, into a working copy and the label. Edit opens the on-screen keyboard and, unless
 * cancelled, replaces the working copy. Save sends the copy through GuildManager.UpdateMOTD and
 * closes, while Cancel closes without sending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_MyGuild_MessagePopup : GUI_Base
{
    #region COMPONENTS
    public Transform btn_edit;
    public Transform btn_cancel;
    public Transform btn_save;

    public TextMesh lbl_message;

    public GameObject go_anim;
    #endregion

    private TouchScreenKeyboard tskb;
    /// <summary>
    /// Working copy of the message; keyboard edits stay here until OnSave sends them.
    /// </summary>
    string message;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

        gameObject.SetActive(true);
        OnCloseAction = OnClose;
        inputEnabled = false;

        message = User.IsInGuild ? User.Me.guildData.message : string.Empty;
        lbl_message.SetText(message);

        yield return base.Show();
        while (isShown)
        {
            yield return null;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (null != GUI_2D.Instance.tappedObject && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_cancel)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btn_save)
            {
                GUI_2D.Instance.StartCoroutine(OnSave());
            }
            else if (GUI_2D.Instance.tappedObject == btn_edit)
            {
                GUI_2D.Instance.StartCoroutine(OnEdit());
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

    #region EVENTS: GUESTURE
    IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_2D.Instance.CloseIE(this);
        }
    }

    IEnumerator OnSave()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            // Outside a guild nothing is sent, but the popup still closes.
            if (User.IsInGuild)
            {
                GuildManager.UpdateMOTD(User.Me.guildData.id, message);
            }
            yield return GUI_2D.Instance.CloseIE(this);
        }
    }

    /// <summary>
    /// The touch fix is off while the keyboard is open. The keyboard opens one frame after the tap,
    /// starting with the current text, ASCII-capable, without autocorrection and multiline. It is
    /// then polled each frame until it closes.
    /// </summary>
    IEnumerator OnEdit()
    {
        InputFixHandler.DisableTouchFix();

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return null;

        tskb = TouchScreenKeyboard.Open(message, TouchScreenKeyboardType.ASCIICapable, false, true);
        while (tskb.active)
        {
            yield return null;
        }
        // A cancelled keyboard leaves the message and the label unchanged.
        if (!tskb.wasCanceled)
        {
            message = tskb.text;
            lbl_message.SetText(message);
        }

        InputFixHandler.EnableTouchFix();
    }
    #endregion
}
