/*
 * Runs the guild hub menu screen built on GUI_Base. Show activates the object, registers OnClose
 * as the close action, refreshes the guild-wars button's energy and lock state, and runs the base
 * Show. It then keeps yielding while isShown is true, so a caller that yields on Show waits until
 * the menu has closed. Update sends taps on the close button and the menu buttons to their
 * coroutines, but only while inputEnabled is true. Of the button coroutines, only the guild-wars
 * one opens another screen.
 */
using UnityEngine;
using System.Collections;

public class GUI_GuildMenu : GUI_Base
{
    public Transform btnClose;
    public GUI_MainMenu_Button btnGuildRaids;
    public GUI_MainMenu_Button btnGuildWars;
    public GUI_MainMenu_Button btnGuildPractice;
    public GUI_MainMenu_Button btnGuildItems;

    public GUI_MainMenu_Button btnGuildStore;
    public GUI_Menu_Button btnGuildChat;
    public GUI_Menu_Button btnGuildInfo;

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);

        // Hands OnClose to the GUI_Base close mechanism, so closing by other means uses the same
        // sequence as the close button.
        OnCloseAction = OnClose;

        Refresh();

        yield return base.Show(values);

        // Yielding 0 waits one frame per loop, keeping the Show coroutine alive for as long as the
        // menu stays open.
        while (isShown == true)
        {
            yield return 0;
        }
    }

    protected override void Update()
    {
        base.Update();

        // OnClose clears inputEnabled first, so taps that arrive while the menu is closing are
        // ignored.
        if (GUI_2D.Instance.tappedObject != null && this.inputEnabled == true)
        {
            if (GUI_2D.Instance.tappedObject == btnClose)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btnGuildRaids.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnGuildRaids());
            }
            else if (GUI_2D.Instance.tappedObject == btnGuildWars.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnGuildWars());
            }
            else if (GUI_2D.Instance.tappedObject == btnGuildPractice.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnGuildPractice());
            }
            else if (GUI_2D.Instance.tappedObject == btnGuildItems.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnGuildItems());
            }
            else if (GUI_2D.Instance.tappedObject == btnGuildStore.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnGuildStore());
            }
            else if (GUI_2D.Instance.tappedObject == btnGuildChat.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnGuildChat());
            }
            else if (GUI_2D.Instance.tappedObject == btnGuildInfo.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnGuildInfo());
            }
        }
    }

    public void Refresh()
    {
        RefreshEnergy();
        RefreshLocking();
    }

    public void RefreshEnergy()
    {
        // Skipped when the button is not assigned or the guild energy object does not exist yet.
        if (btnGuildWars != null && User.Energy_Guild != null)
        {
            btnGuildWars.SetEnergy(eTier.gm_guild, User.Energy_Guild.GetEnergies());
        }
    }

    public void RefreshLocking()
    {
        // The lock state comes from the tier and level pair stored in GUILD_UNLOCK_LEVEL.
        btnGuildWars.SetLocked(GameDatas.GUILD_UNLOCK_LEVEL.tier, GameDatas.GUILD_UNLOCK_LEVEL.levelID);
    }

#region [Buttons]
    IEnumerator OnGuildRaids()
    {
        yield break;
    }

    IEnumerator OnGuildWars()
    {
        // Passes the current war event's ID to the war screen, or 0 when no war event is active.
        int startGuidWarID = GuildWarEventManager.Instance.actualGuildWarEvent != null ? GuildWarEventManager.Instance.actualGuildWarEvent.ID : 0;
        // Started on GUI_2D rather than yielded, so this coroutine ends at once while the war
        // screen opens.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_GuildWarEvent>(startGuidWarID));

        yield break;
    }

    IEnumerator OnGuildPractice()
    {
        yield break;
    }

    IEnumerator OnGuildItems()
    {
        yield break;
    }

    IEnumerator OnGuildStore()
    {
        yield break;
    }

    IEnumerator OnGuildChat()
    {
        yield break;
    }

    IEnumerator OnGuildInfo()
    {
        yield break;
    }
#endregion

#region [Close]
    IEnumerator OnClose()
    {
        // Clearing inputEnabled before yielding makes a second close request a no-op. The close
        // then runs in order: the highlight closes, the cross-fader shows, and finally the menu
        // itself closes.
        if (this.inputEnabled == true)
        {
            this.inputEnabled = false;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return GUI_CrossFader.Show();

            yield return GUI_2D.Instance.CloseIE<GUI_GuildMenu>();
        }
    }
#endregion
}
