/*
 * Displays one bounty card and handles its purchase. Refresh binds a bounty, picks the card's
 * frame style, sets the lock and highlight state and fills in the reward. A tap on the buy button
 * first re-checks affordability. It then consumes the price, plays the buy effect and adds the
 * reward. When the reward is added, the card reports the quest event, refreshes the owning panel,
 * tracks analytics and shows tutorial step 2. Every failure path re-enables input and closes the
 * validating overlay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Bounty_Item : MonoBehaviour 
{
    public GUI_BuyButton btn_buy;

    public GameObject goFirst;
    public GameObject goSilver;
    public GameObject goGold;
    public GameObject goLocked;

    public ZZSprite zzChestIcon;

    public TextMesh[] lblTitles;
    public TextMesh[] lblCounts;

    public GameObject goSmallHighlinght;
    public GameObject goBigHighlinght;

    /// <summary>
    /// Holds the last non-null bounty passed to Refresh; a null argument leaves it unchanged.
    /// </summary>
    DBounty bounty;

    /// <summary>
    /// A 1-based slot index set by GUI_Bounty, which uses it to look up the bounty again on each
    /// refresh.
    /// </summary>
    public int displayOrder = 1;

    bool inputEnabled = true;

    public void Refresh(DBounty bounty)
    {
        if (bounty == null)
            return;

        this.bounty = bounty;

        btn_buy.Refresh(null, bounty.Price);

        var firstPrice = bounty.Price.GetFirstItem();

        // Display order 1 is always the first style. Later orders are silver when the first price
        // amount is below 300 and gold otherwise; for example, order 3 priced 250 is silver. The
        // chosen type indexes lblTitles and lblCounts, so each of those arrays needs at least
        // three entries.
        int type = 0; // First
        if (bounty.DisplayOrder == 1)
            type = 0; //First
        else if (bounty.DisplayOrder > 1 && firstPrice.Value < 300) //2nd and '1 skull'
            type = 1; //Silver
        else if (bounty.DisplayOrder > 1 && firstPrice.Value >= 300) // 2nd, '2 skull'
            type = 2; //Gold

        goFirst.SetActive(type == 0);
        goSilver.SetActive(type == 1);
        goGold.SetActive(type == 2);

        // The card is locked when the price cannot be afforded. The highlight shows only when it
        // can be afforded: the big highlight for the gold style and the small one otherwise.
        var check = User.Me.Inventory.HasEnoughResources(bounty.Price);
        goLocked.SetActive(!check);

        goSmallHighlinght.SetActive(type != 2 && check);
        goBigHighlinght.SetActive(type == 2 && check);

        var firstReward = bounty.Reward.GetFirstItem();
        GUI_2D.Instance.SetRewardGUI(firstReward.Key, firstReward.Value, zzChestIcon, lblCounts[type], lblTitles[type], false);

        // Rewrites the title that SetRewardGUI produced, this time through SetText with Font1.
        lblTitles[type].SetText(lblTitles [type].text, eFont.Font1, true, true);
    }

    void Update()
    {
        if (inputEnabled && GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_buy.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnBuy());
            }
        }
    }

    IEnumerator OnBuy()
    {
        // Affordability is checked again at tap time, because the inventory may have changed since
        // the last Refresh.
        if (bounty != null && User.Me.Inventory.HasEnoughResources(bounty.Price))
        {
            inputEnabled = false;

            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);

            yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

            User.Me.Inventory.ConsumeItem(bounty.Price,
                OnBuySuccess,
                OnBuyFailed, "Buy a bounty (" + bounty.ID + ")");
        }

        yield return 0;
    }

    IEnumerator OnBuySuccess(params object[] p)
    {
        yield return btn_buy.PlayBuyFx();
        // The reward is added only after the price has been consumed and the buy effect has
        // finished.
        User.Me.Inventory.AddReward(bounty.Reward, 0, 0, OnAddItemSuccess, OnAddItemFailed, eRewardType.BuyBounty);
    }

    void OnBuyFailed(string error)
    {
        inputEnabled = true;
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    IEnumerator OnAddItemSuccess(params object[] p)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

        QuestSystem.OnEvent(Mission.eType.BountyCollect, 1, evenInMoment: true);

        if (GUI_2D.Instance.Get<GUI_Bounty>() != null)
        {
            // Refresh(false) rebinds every card and the skull counts after the inventory change
            // without rebuilding the grid.
            GUI_2D.Instance.Get<GUI_Bounty>().Refresh(false);
        }

        inputEnabled = true;

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("BountyItemID", bounty.ItemID.ToString());
        data.Add("BountyID", bounty.ID.ToString());
        data.Add("TierID", ((int)User.LastSelectedTier).ToString());
        data.Add("LevelID", User.LastSelectedLevelId.ToString());
        PluginManager.analytics.TrackEvent(eEvent.CollectBounty, data);

        MenuTutorial.Show(MenuTutorial.eID.bountySystem, 2);
    }

    void OnAddItemFailed(string error)
    {
        inputEnabled = true;
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

}
