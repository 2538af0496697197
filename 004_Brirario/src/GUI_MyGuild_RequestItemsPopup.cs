/*
 * Popup where the player picks one of five bronze token types and requests
 * GameDatas.GUILD_DONATE_AMOUNT of it from the guild. Show fills each row's icon, name and amount
 * from the items array. Tapping a token button calls OnSelect, which stores the token and moves
 * the selection marker onto that button. Send passes the stored token to
 * GuildManager.RequestResource and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_MyGuild_RequestItemsPopup : GUI_Base
{
    #region COMPONENTS
    public Transform btn_close;
    public Transform selection;
    public Transform[] btn_tokens;
    public TextMesh[] tokenNames;
    public TextMesh[] tokenAmounts;
    public ZZSprite[] tokenIcons;
    public Transform btn_send;

    public GameObject go_anim;
    #endregion

    /// <summary>
    /// Order matches btn_tokens and the OnSelect cases, so row i shows and requests items[i]. Show
    /// reads items by index over tokenAmounts, so tokenAmounts may have at most five entries, and
    /// tokenIcons and tokenNames need at least as many as tokenAmounts.
    /// </summary>
    eItemID[] items = new eItemID[] { eItemID.token_vehicle_bronze, eItemID.token_vehicle_upgrade_bronze, eItemID.token_vehicle_parts_bronze, eItemID.token_weapon_bronze, eItemID.token_weapon_upgrade_bronze };
    /// <summary>
    /// This token is sent if no token button is tapped before Send.
    /// </summary>
    eItemID token = eItemID.token_vehicle_bronze;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

        gameObject.SetActive(true);
        OnCloseAction = OnClose;
        inputEnabled = false;

        for (int i = 0; i < tokenAmounts.Length; i++)
        {
            // Every row shows the same amount, GUILD_DONATE_AMOUNT, which OnSend then requests.
            GUI_2D.Instance.SetRewardGUI(new DItem(items[i]), GameDatas.GUILD_DONATE_AMOUNT, tokenIcons[i], tokenAmounts[i], tokenNames[i], false, true);
        }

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
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btn_tokens[0])
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnSelect(0);
            }
            else if (GUI_2D.Instance.tappedObject == btn_tokens[1])
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnSelect(1);
            }
            else if (GUI_2D.Instance.tappedObject == btn_tokens[2])
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnSelect(2);
            }
            else if (GUI_2D.Instance.tappedObject == btn_tokens[3])
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnSelect(3);
            }
            else if (GUI_2D.Instance.tappedObject == btn_tokens[4])
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnSelect(4);
            }
            else if (GUI_2D.Instance.tappedObject == btn_send)
            {
                GUI_2D.Instance.StartCoroutine(OnSend());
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
            // Closes by popup type rather than by this instance.
            yield return GUI_2D.Instance.CloseIE<GUI_MyGuild_RequestItemsPopup>();
        }
    }

    /// <summary>
    /// Indexes outside 0 to 4 leave token unchanged. The marker moves to the button's local
    /// position only when that button exists.
    /// </summary>
    void OnSelect(int index)
    {
        switch (index)
        {
            case 0:
                this.token = eItemID.token_vehicle_bronze;
                break;
            case 1:
                this.token = eItemID.token_vehicle_upgrade_bronze;
                break;
            case 2:
                this.token = eItemID.token_vehicle_parts_bronze;
                break;
            case 3:
                this.token = eItemID.token_weapon_bronze;
                break;
            case 4:
                this.token = eItemID.token_weapon_upgrade_bronze;
                break;
        }
        if (btn_tokens.Length > index && null != btn_tokens[index])
        {
            selection.localPosition = btn_tokens[index].localPosition;
        }
    }

    /// <summary>
    /// The popup closes right after RequestResource is called, without waiting for any result.
    /// </summary>
    IEnumerator OnSend()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            GuildManager.RequestResource(token, User.Me.GuildID, GameDatas.GUILD_DONATE_AMOUNT);
            yield return GUI_2D.Instance.CloseIE<GUI_MyGuild_RequestItemsPopup>();
        }
    }
    #endregion
}
