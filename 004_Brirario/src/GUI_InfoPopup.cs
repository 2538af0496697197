/*
 * Shows a one-button message popup. Show plays a slide sound, writes the uppercased title and the
 * body text from values, stores an optional callback, runs the base show, then keeps its coroutine
 * alive while isShown. Update starts OnOk when GUI_2D reports a tap on the OK button. OnOk is also
 * the close action, so both paths close the popup before calling the callback, and inputEnabled
 * keeps it from running twice.
 */
using System.Collections;
using UnityEngine;

public class GUI_InfoPopup : GUI_Base
{
    public Transform btn_ok;
    public TextMesh lbl_title;
    public TextMesh lbl_text;

    public GameObject go_anim;

    System.Action _onOk;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

        gameObject.SetActive(true);
        OnCloseAction = OnOk;
        inputEnabled = false;
        // The callback is the optional third value; with only title and text, _onOk is left as it
        // was.
        if (values.Length > 2) _onOk = (System.Action)values[2];

        lbl_title.SetText(((string)values[0]).ToUpper(), eFont.Font1);
        lbl_text.SetText((string)values[1], eFont.Font1);

        yield return base.Show();
        // Taps are ignored until the base show has finished.
        inputEnabled = true;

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
            // Cleared before the close so a second tap, or the close action during the hide, skips
            // the body and cannot call the callback again.
            inputEnabled = false;
            yield return GUI_2D.Instance.CloseIE(this);
            if (_onOk != null) _onOk();
        }
    }
}
