/*
 * Popup that tells the player guilds unlock at a prestige threshold and shows their current
 * prestige against it. It slides in from the top and out to the bottom, and it closes through its
 * close button or the base class's close action. Show does not finish until isShown turns false,
 * so a caller that yields on it waits until the popup is closed.
 */
using System.Collections;
using UnityEngine;

public class GUI_Guild_LockedPopup : GUI_Base
{
    public GameObject goAnim;
    public TextMesh lbl_desc;
    public TextMesh lbl_presitge;
    public Transform btn_close;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

        // Makes the base class's close path go through the same guarded OnClose as the button.
        OnCloseAction = OnClose;

        lbl_desc.SetText(string.Format("Guilds are available after reaching {0} Prestige Points!", Util.FormatCash(GameDatas.GUILD_UNLOCK_MINPRESTIGE)));
        lbl_presitge.SetText(string.Format("{0} / {1}", Util.FormatCash(User.Me.Inventory.Get(eItemID.prestigePoint)), Util.FormatCash(GameDatas.GUILD_UNLOCK_MINPRESTIGE)));

        yield return base.Show(values);
        while (isShown)
            yield return 0;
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
        }
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(goAnim);
    }

    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(goAnim);
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayHideAnim_BOTTOM(goAnim);
    }

    private IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            // Clearing inputEnabled first means repeated taps during the close animation start
            // only one close.
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            yield return GUI_2D.Instance.CloseIE((GUI_Base)this);
        }
    }
}
