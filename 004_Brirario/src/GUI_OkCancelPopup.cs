/*
 * Shows a two-button confirmation popup. Show writes the uppercased title and the text, optionally
 * stores OK and cancel callbacks and button captions from values, runs the base show, then waits
 * while isShown. Update starts OnOk or OnCancel when GUI_2D reports a tap on the matching button.
 * OnCancel is also the close action, so dismissing the popup counts as cancel. Each handler clears
 * inputEnabled, waits for the close, then calls its callback.
 */
using System.Collections;
using UnityEngine;

public class GUI_OkCancelPopup : GUI_Base
{
    public Transform btn_ok;
    public Transform btn_cancel;
    public TextMesh lbl_title;
    public TextMesh lbl_text;

    public TextMesh lbl_ok;
    public TextMesh lbl_cancel;
    public GameObject go_anim;

    System.Action _onOk;
    System.Action _onCancel;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

        gameObject.SetActive(true);
        inputEnabled = false;
        OnCloseAction = OnCancel;

        lbl_title.SetText(((string)values[0]).ToUpper(), eFont.Font1);
        lbl_text.SetText((string)values[1], eFont.Font1);

        // Both callbacks are read only when there are at least four values; with three values,
        // neither is set.
        if (values.Length > 3)
        {
            _onOk = (System.Action)values[2];
            _onCancel = (System.Action)values[3];
        }

        // Captions change only when all six values are given; otherwise the buttons keep their
        // current text.
        if (values.Length > 5)
        {
            lbl_ok.SetText((string)values[4], eFont.Font1);
            lbl_cancel.SetText((string)values[5], eFont.Font1);
        }

        yield return base.Show();

        while (isShown) yield return 0;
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
            if (_onOk != null) _onOk();
        }
    }

    IEnumerator OnCancel()
    {
        if (inputEnabled)
        {
            // Clearing the flag first means whichever of OK, cancel or the close action runs first
            // is the only one that acts.
            inputEnabled = false;
            yield return GUI_2D.Instance.CloseIE(this);
            if (_onCancel != null) _onCancel();
        }
    }
}
