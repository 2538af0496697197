/*
 * Popup that shows one guild token donation: the donor's name and avatar and the token's icon,
 * name and amount. Show takes a GuildTokenRequest as its first argument, builds the view, runs the
 * base show and then keeps the coroutine alive while isShown. Update routes taps to OnClose or
 * OnUserInfo. Each of those clears inputEnabled before acting, so a second tap is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * Received Items Popup in Guild
 * */
public class GUI_MyGuild_ItemsDonatedPopup : GUI_Base
{
    #region COMPONENTS
    public Transform btn_close;
    public Transform btn_userInfo;

    public Transform avatarParent;
    public GUI_Avatar p_avatar_pic;
    GUI_Avatar avatar_pic;

    public TextMesh lbl_userName;
    public ZZSprite zzs_token;
    public TextMesh lbl_tokenName;
    public TextMesh lbl_tokenAmount;

    public GameObject go_anim;
    #endregion

    /// <summary>
    /// Kept between calls: a Show without a GuildTokenRequest leaves the earlier request in place.
    /// </summary>
    GuildTokenRequest gtr;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

        gameObject.SetActive(true);
        OnCloseAction = OnClose;
        inputEnabled = false;

        if (values.Length > 0 && null != values[0] && values[0] is GuildTokenRequest)
        {
            this.gtr = values[0] as GuildTokenRequest;
        }
        Init();

        yield return base.Show();
        // Callers that yield on Show resume only after the popup is no longer shown.
        while (isShown)
        {
            yield return null;
        }
    }

    void Init()
    {
        if (null != gtr)
        {
            GUI_2D.Instance.SetRewardGUI(new DItem(gtr.type), gtr.amount, zzs_token, lbl_tokenAmount, lbl_tokenName);
            lbl_userName.SetText(gtr.name);

            // Each Init with a request instantiates a new avatar under avatarParent, centred and
            // scaled to 0.6 in x and y.
            avatar_pic = Instantiate(p_avatar_pic, avatarParent);
            avatar_pic.transform.localPosition = V3.zero;
            avatar_pic.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
            avatar_pic.Init(gtr.avatarID);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (null != GUI_2D.Instance.tappedObject && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btn_userInfo)
            {
                GUI_2D.Instance.StartCoroutine(OnUserInfo());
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

    /// <summary>
    /// The user-info view for the donor's granterID is started on GUI_2D only after this popup has
    /// finished closing.
    /// </summary>
    IEnumerator OnUserInfo()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.CloseIE(this);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowUserInfo(gtr.granterID, eUserInfoDepth.guildMember));
        }
    }
    #endregion
}
