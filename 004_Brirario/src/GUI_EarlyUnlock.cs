/*
 * Popup offering to unlock a car or a weapon early for gold. Show reads the buy action, the gold
 * price and the open type from its arguments, and InitLabels writes the texts. Update then sends
 * taps on the buy or close button to OnBuyEarly or OnClose while input is enabled.
 */
using UnityEngine;
using System.Collections;

public class GUI_EarlyUnlock : GUI_Base
{
    public TextMesh lbl_title;
    public TextMesh lbl_desc;
    public Transform btn_buy;
    public TextMesh lbl_buy_title;
    public TextMesh lbl_price;
    public Transform btn_close;
    public GameObject go_anim;

    public ParticleSystem ps_buy_gold;
    /// <summary>
    /// Coroutine supplied by the caller and run when buy is tapped; this class itself spends no
    /// gold and unlocks nothing.
    /// </summary>
    private dOnIEnumerator _action;
    private int _earlyUnlockGold;
    public enum eOpenType { buyCar, buyWeapon }
    eOpenType openType;

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        OnCloseAction = OnClose;
        // values must hold, in order, the action, an int price and an eOpenType; a missing entry
        // or a wrong type throws before the popup shows.
        _action = (dOnIEnumerator)values[0];
        _earlyUnlockGold = (int)values[1];
        openType = (eOpenType)values[2];

        InitLabels();

        yield return GUI_2D.Instance.StartCoroutine(base.Show());
    }

    protected override void Update()
    {
        base.Update();
        if ((GUI_2D.Instance.tappedObject != null) && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
                GUI_2D.Instance.StartCoroutine(OnClose());
            else if (GUI_2D.Instance.tappedObject == btn_buy)
                GUI_2D.Instance.StartCoroutine(OnBuyEarly());
        }
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    public override IEnumerator PlayShowAnim()
    {
        yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShowAnim_TOP(go_anim));
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayHideAnim_TOP(go_anim));
    }

    private void InitLabels()
    {
        // Both types share the title and button text; only the description key differs.
        if (openType == eOpenType.buyCar)
        {
            lbl_title.SetText(Localization.Localize("EARLYUNLOCK_buy"));
            lbl_desc.SetText(Localization.Localize("EARLYUNLOCK_car"));
            lbl_buy_title.SetText(Localization.Localize("BUTTON_buy_it"));
        }
        else if (openType == eOpenType.buyWeapon)
        {
            lbl_title.SetText(Localization.Localize("EARLYUNLOCK_buy"));
            lbl_desc.SetText(Localization.Localize("EARLYUNLOCK_weapon"));
            lbl_buy_title.SetText(Localization.Localize("BUTTON_buy_it"));
        }
        lbl_price.SetText("" + Util.FormatCash(_earlyUnlockGold));
    }

    public IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_EarlyUnlock>());
        }
    }

    public IEnumerator OnBuyEarly()
    {
        if (_action != null)
            yield return GUI_2D.Instance.StartCoroutine(_action());
    }
}
