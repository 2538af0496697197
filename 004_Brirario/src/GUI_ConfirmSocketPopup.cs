/*
 * A confirmation popup that shows two items side by side. OK closes it and then runs a
 * caller-supplied coroutine with the second item and a slot index; Cancel only closes it. Show
 * reads four positional values into fields, and OnOk reads those fields later. Update polls
 * GUI_2D's tapped object only while inputEnabled is true. Each handler clears that flag before it
 * does anything, so a repeated tap during the close does not start a second close.
 */
using System.Collections;
using UnityEngine;

public class GUI_ConfirmSocketPopup : GUI_Base
{
    public Transform btn_ok;
    public Transform btn_cancel;
    public GUI_ItemDisplaySlot slot1;
    public GUI_ItemDisplaySlot slot2;

    public GameObject go_anim;

    /// <summary>
    /// Callback supplied through Show; when it is null, OK only closes the popup.
    /// </summary>
    private dUseItem onUseItem = null;
    private DItem item1;
    private DItem item2;
    private int slot;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        gameObject.SetActive(true);

        OnCloseAction = OnClose;
        inputEnabled = false;

        // The values must arrive in this order: callback, first item, second item, slot index. A
        // missing value or a different type makes the cast or index throw.
        onUseItem = (dUseItem)values[0];
        item1 = (DItem)values[1];
        item2 = (DItem)values[2];
        slot = (int)values[3];

        // item1 fills the left slot and item2 the right. Only item2 and the slot index are passed
        // on when OK is tapped.
        slot1.SetItem(item1, 0, false, false, true, true);
        slot2.SetItem(item2, 0, false, false, true, true);

        yield return base.Show();
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_ok)
                GUI_2D.Instance.StartCoroutine(OnOk());

            else if (GUI_2D.Instance.tappedObject == btn_cancel)
                GUI_2D.Instance.StartCoroutine(OnClose());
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

    private IEnumerator OnOk()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // The callback starts only after the close coroutine has finished. It is started on
            // GUI_2D, not on this panel, so it does not depend on this popup staying active.
            yield return GUI_2D.Instance.CloseIE(this);

            if (onUseItem != null)
                GUI_2D.Instance.StartCoroutine(onUseItem(item2, slot));
        }
    }
    private IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_2D.Instance.CloseIE(this);
        }
    }
}
