/*
 * Shows a panel of six bounty cards in a three-column grid inside a scroll list. It also shows
 * skull counts, a refresh countdown and two tabs. Show builds the cards, plays the show animation
 * and runs the tutorial checks, and only then enables input. Update polls GUI_2D's tapped object
 * to route taps and redraws the countdown every frame from the cached bounty timer. InitBounties
 * destroys and rebuilds the cards, while Refresh(false) only rebinds the existing ones. A gold
 * refresh removes the bounty timer so that the next InitBounties creates a new timer and new
 * bounties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GUI_Bounty : GUI_Base
{
    /// <summary>
    /// Grid layout in the container's local units: column x = 200 + 300 * column, row y = 0 - 250 *
    /// row.
    /// </summary>
    private const float FIRST_CARD_POS = 200.0f;
    private const float CARD_DIST = 300.0f;
    private const float FIRST_CARD_POS_Y = 0.0f;
    private const float CARD_DIST_Y = 250.0f;


    public GameObject go_anim;

    public Transform btnClose;
    public Animation anim;

    public Transform btnRewards;
    public Transform btnHints;

    //selection order menu selected
    public GameObject goRewards;
    public GameObject goRewardsSelected;
    public GameObject goHints;
    public GameObject goHintsSelected;

    [Header("Skulls")]
    public TextMesh lblSkull1Count;
    public TextMesh lblSkull2Count;

    [Header("Bounty")]
    public GUI_ScrollList_Simple scrollList;

    public GUI_Bounty_Item pBountyItem;

    public TextMesh lbl_description;
    [System.NonSerialized] public List<GUI_Bounty_Item> guiBounties = new List<GUI_Bounty_Item>();

    [Header("Timer")]
    public TextMesh lblTimer;
    public TextMesh lblTimerRefreshPrice;
    public Transform btnTimerRefresh;
    /// <summary>
    /// Cached by InitBounties; while it is null, Update skips the countdown.
    /// </summary>
    private TimerSaveData bountyTimer = null;

    /// <summary>
    /// Selected tab: 0 shows the rewards pair of objects and 1 shows the hints pair; Refresh reads
    /// it.
    /// </summary>
    int btnIdx = 0;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

        gameObject.SetActive(true);

        OnCloseAction = OnClose;

        lbl_description.SetText(RC4.Localize("BOUNTY_desc_1") + "\n\n" + RC4.Localize("BOUNTY_desc_2") + "\n\n" + RC4.Localize("BOUNTY_desc_3"), eFont.Font1, true, true);
        
        // The cards are built before base.Show runs, so the panel never appears empty.
        Refresh(true);
        yield return base.Show(values);

        // Input stays off through the show clip, the new-menu tutorial check and tutorial step 1.
        inputEnabled = false;

        float len = anim.GetClip("GUI_Bounty_Show").length;
        anim.Play();
        yield return new WaitForSeconds(len);

        yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.bounty);

        MenuTutorial.Show(MenuTutorial.eID.bountySystem, 1);

        inputEnabled = true;
    }

    protected override void Update()
    {
        base.Update();

        if (inputEnabled && GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btnClose)
            {
                // The coroutine is started on GUI_2D rather than on this panel, so it keeps
                // running after this panel is closed or deactivated.
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btnTimerRefresh)
            {
                GUI_2D.Instance.StartCoroutine(RefreshBountiesForGold());
            }
            else if (GUI_2D.Instance.tappedObject == btnRewards)
            {
                OnTabSelected(0);
            }
            else if (GUI_2D.Instance.tappedObject == btnHints)
            {
                OnTabSelected(1);
            }
        }

        //Timer update
        if (bountyTimer != null)
        {
            if (!bountyTimer.isJustCompleted)
            {
                // Remaining time is EndDate minus server time, and any negative component is shown
                // as 0; for example, 1 h 5 min 3 s remaining gives "01:05:03". Only the Hours,
                // Minutes and Seconds components are formatted.
                TimeSpan remainingSpan = bountyTimer.EndDate.Subtract(ServerCommunication.Instance.GetServerTime());
                lblTimer.SetText(string.Format("{0:00}:{1:00}:{2:00}", (remainingSpan.Hours > 0) ? remainingSpan.Hours : 0, (remainingSpan.Minutes > 0) ? remainingSpan.Minutes : 0, (remainingSpan.Seconds > 0) ? remainingSpan.Seconds : 0), eFont.Font1, true, true);
            }
            else if (!lblTimer.text.Equals("00:00:00"))
            {
                lblTimer.SetText("00:00:00", eFont.Font1, true, true);
            }
        }
    }

    public override void OnReactivate()
    {
        base.OnReactivate();
        // Reactivation only rebinds the existing cards and labels; it does not rebuild them.
        Refresh(false);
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
        yield return GUIAnimation.PlayHideAnim_TOP(go_anim);
    }

    void OnTabSelected(int idx)
    {
        if (inputEnabled)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            btnIdx = idx;
            // A tab switch calls Refresh(true), which also destroys and recreates all six cards.
            Refresh(true);
        }
    }

    void InitBounties(bool needAnim = true)
    {
        //Remove previous bounties
        for (int i = 0; i < guiBounties.Count; i++)
        {
            GameObject.Destroy(guiBounties[i].gameObject);
        }

        guiBounties.Clear();

        // The timer is missing on first use and after a gold refresh. In both cases a timer ending
        // BOUNTY_SHOP_REFRESH_TIME seconds after server time is created and a new set of bounties
        // is randomized.
        if (User.Me.GetTimerSaveData(eTimerType.bounty) == null)
        {
            TimerSaveData newBountyTimer = new TimerSaveData(eTimerType.bounty, 0, 0, 0, ServerCommunication.Instance.GetServerTime().AddSeconds(GameDatas.BOUNTY_SHOP_REFRESH_TIME).Ticks, true);
            User.Me.AddTimer(newBountyTimer);

            BountySystem.RandomizeNewActualBounties();
        }
        bountyTimer = User.Me.GetTimerSaveData(eTimerType.bounty);

        int count = 0;
        // Display orders run from 1 to 6, and count is the 0-based slot. For example, count 4
        // gives column 1 and row 1, so x = 500 and y = -250; z is kept from the template.
        for (int i = 1; i <= 6; i++)
        {
            GUI_Bounty_Item newItem = null;

            newItem = GameObject.Instantiate(pBountyItem, scrollList.container).GetComponent<GUI_Bounty_Item>();
            newItem.gameObject.SetActive(true);
            newItem.displayOrder = i;
            // If the bounty lookup returns null, GUI_Bounty_Item.Refresh returns early and that
            // card keeps its template visuals.
            newItem.Refresh(BountySystem.GetBountyByIndex(i));

            Vector3 pos = pBountyItem.transform.localPosition;
            pos.x = FIRST_CARD_POS + CARD_DIST * (count % 3);
            pos.y = FIRST_CARD_POS_Y - CARD_DIST_Y * (count / 3);
            newItem.transform.localPosition = pos;

            guiBounties.Add(newItem);
            count++;
        }

        // The template is hidden after cloning, which is why each clone is activated explicitly.
        pBountyItem.gameObject.SetActive(false);

        // With six cards the result is 1000 - (5 * 300 + 400) = -900, capped so that it never
        // exceeds maxContainerPos.
        scrollList.minContainerPos = Mathf.Min(1000.0f - ((count - 1) * CARD_DIST + (400.0f)), scrollList.maxContainerPos);

        lblTimerRefreshPrice.SetText(GameDatas.BOUNTY_SHOP_REFRESH_GOLD.ToString(), eFont.Font1, true, true);
    }

    /// <summary>
    /// Activates the object after the delay, but only if it has not been destroyed in the meantime.
    /// </summary>
    IEnumerator ShowLater(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (go != null)
        {
            go.SetActive(true);
        }
    }

    public void Refresh(bool needAnim = true)
    {
        if (needAnim) 
		{
			InitBounties(needAnim);
		}

        // The list is scrolled back to maxContainerPos on every refresh.
        Vector3 listPos = scrollList.container.localPosition;
        listPos.x = scrollList.maxContainerPos;
        scrollList.container.localPosition = listPos;

        // All four tab objects are hidden first, so a btnIdx other than 0 or 1 leaves every one of
        // them hidden.
        goRewards.SetActive(false);
        goRewardsSelected.SetActive(false);
        goHints.SetActive(false);
        goHintsSelected.SetActive(false);

        switch (btnIdx)
        {
            case 0:
                goRewards.SetActive(true);
                goRewardsSelected.SetActive(true);
                break;
            case 1:
                goHints.SetActive(true);
                goHintsSelected.SetActive(true);
                break;
        }

        // Each card is rebound by its displayOrder, which updates its lock and highlight for the
        // current inventory.
        foreach (GUI_Bounty_Item item in guiBounties)
        {
            item.Refresh(BountySystem.GetBountyByIndex(item.displayOrder));
        }

        lblSkull1Count.SetText("x" + Util.FormatCash(User.Me.Inventory.Get(eItemID.bounty_skull_1)), eFont.Font1, true, true);
        lblSkull2Count.SetText("x" + Util.FormatCash(User.Me.Inventory.Get(eItemID.bounty_skull_2)), eFont.Font1, true, true);
    }

    public IEnumerator OnClose()
    {
        // Guards against a repeated tap; input stays off for the rest of the close sequence.
        if(inputEnabled)
        {
            inputEnabled = false;

            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_2D.Instance.CloseIE(this);

            // If no main menu is open, the close continues to the map.
            if (GUI_2D.Instance.Get<GUI_MainMenu>() == null)//not yet in menu
            {
                yield return GUI_2D.Instance.OnMap();
            }
        }
    }

    public IEnumerator RefreshBountiesForGold()
    {
        // When the player lacks gold, the popup receives the shortfall; for example, a price of 50
        // with 30 gold shows 20.
        if (User.Me.Inventory.Get(eItemID.gold) >= GameDatas.BOUNTY_SHOP_REFRESH_GOLD)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);

            // The validating overlay is closed by both the success callback and the failure
            // callback.
            yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

            User.Me.Inventory.ConsumeItem(new DReward(new Dictionary<DItem, int>() { { new DItem(eItemID.gold), GameDatas.BOUNTY_SHOP_REFRESH_GOLD } }),
                                          OnRefreshBountyForGoldSuccess,
                                          OnRefreshBountyForGoldFailed, "Refresh bounty");
        }
        else
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup>(new DItem(eItemID.gold), GameDatas.BOUNTY_SHOP_REFRESH_GOLD - User.Me.Inventory.Get(eItemID.gold));
        }
    }

    private IEnumerator OnRefreshBountyForGoldSuccess(params object[] p)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("Placement", "BountyRefresh");
        data.Add("Gold", GameDatas.BOUNTY_SHOP_REFRESH_GOLD);
        PluginManager.analytics.TrackEvent(eEvent.RefreshBounty, data);

        // Removing the timer makes InitBounties treat it as missing, so a new timer is created and
        // new bounties are randomized.
        User.Me.RemoveTimer(eTimerType.bounty);
        InitBounties(true);

        if (GUI_2D.Instance.guiTopBar != null)
        {
            // Refreshes the top bar so the gold shown there reflects what was spent.
            GUI_2D.Instance.guiTopBar.RefreshParams();
        }
    }

    private void OnRefreshBountyForGoldFailed(string message)
    {
        inputEnabled = true;
        // This is a plain callback, not a coroutine, so the overlay close is started on GUI_2D.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }
}
