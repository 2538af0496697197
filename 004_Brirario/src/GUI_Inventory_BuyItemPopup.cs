/*
 * Popup for buying a chosen quantity of one item. Show takes the item, caps the slider's maximum
 * from the item's buy price, and then loops until the popup is hidden, so a caller waiting on Show
 * resumes only after it closes. Update handles the close, buy and enter-amount buttons and calls
 * Refresh every frame. Refresh copies the slider value into amount and redraws the total price and
 * label when the value changes. User items are bought through the ammo upgrade logic; guild items
 * go through the guild inventory after a cash check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using static GUI_Upgrade_Component;

public class GUI_Inventory_BuyItemPopup : GUI_Base
{
    public GameObject go_anim;
    public Transform btn_close;
    public Transform btn_enter_amount;
    public GUI_BuyButton btn_buy;
    public TextMesh lbl_buy_value;
    public GUI_ItemDisplaySlot slot;
    public TextMesh lbl_item_amount;
    public GUI_Slider slider_ItemAmount;

    private DItem item;
    private TouchScreenKeyboard tskb;
    /// <summary>
    /// amount holds the quantity last drawn by Refresh, which can differ from the slider's current
    /// value until the next Refresh.
    /// </summary>
    private int amount = 1;

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        gameObject.SetActive(true);

        OnCloseAction = OnClose;

        item = (DItem)values[0];
        amount = 1;

        // The cap starts at 100 and is lowered so that the quantity times any single cost item
        // stays within int.MaxValue, then rounded down to a multiple of ten. E.g. a cost of
        // 50,000,000 gives 2147483647 / 50000000 = 42, which rounds to 40.
        int maxCount = 100;
        DReward buyPrice = item.GetBuyPrice();
        if (buyPrice != null && buyPrice.Items != null)
        {
            foreach (var kp in buyPrice.Items)
            {
                int m = int.MaxValue / kp.Value;
                if (m < maxCount)
                {
                    maxCount = m;
                }
            }
            maxCount = maxCount / 10 * 10;
        }

        slider_ItemAmount.SetMinValue(1);
        slider_ItemAmount.SetMaxValue(maxCount);
        slider_ItemAmount.SetPrefix("x");
        slider_ItemAmount.SetPostfix(string.Empty);
        slider_ItemAmount.SetValue(amount);
        slot.SetItem(item, 0, false, false, false, true);
        // amount is set to 0 after the slider holds 1, so the Refresh below sees a change and
        // draws the price and label for one item.
        amount = 0;
        Refresh();

        yield return base.Show();
        while (isShown)
        {
            yield return 0;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnCloseAction());
            }
            else if (GUI_2D.Instance.tappedObject == btn_buy.btn)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnBuyItem());
            }
            else if (GUI_2D.Instance.tappedObject == btn_enter_amount)
            {
                GUI_2D.Instance.StartCoroutine(OnEnterAmount());
            }
        }

        // Called every frame, so both slider drags and typed amounts reach amount and the price on
        // the next Update.
        Refresh();
    }

    private void Refresh()
    {
        int value = slider_ItemAmount.GetValueInt();
        if (value != amount)
        {
            amount = value;
            // The button shows the unit buy price multiplied by the quantity.
            btn_buy.Refresh(string.Empty, item.GetBuyPrice() * amount, item.IsGuildItem());
            lbl_item_amount.SetText("x" + Util.FormatCash(amount), eFont.Font1, true);
            slider_ItemAmount.SetValue(amount);
        }
    }

    /// <summary>
    /// Prepare anim by setting all to hiden state
    /// </summary>
    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    /// <summary>
    /// Plays anim - separate so can run in parallel
    /// </summary>
    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayHideAnim_TOP(go_anim);
    }

    public IEnumerator OnClose()
    {
        // Clearing inputEnabled stops a second tap from starting a second close while this one
        // runs.
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return GUI_2D.Instance.CloseIE<GUI_Inventory_BuyItemPopup>();
        }
    }

    public IEnumerator OnBuyItem()
    {
        // The user-item check comes first; an item that is neither a user item nor a guild item
        // does nothing when bought.
        if (item.IsUserItem())
        {
            GUI_Upgrade_Component.UpgradeLogic_Ammo ammoLogic = GUI_Upgrade_Component.UpgradeLogic.Get(eUpgradeType.ammo) as GUI_Upgrade_Component.UpgradeLogic_Ammo;
            if (ammoLogic != null)
            {
                // The ammo logic is told which item to buy before Upgrade receives a reward of
                // amount items and their total price.
                ammoLogic.whichAmmoPatch = item.ItemID;
                DReward reward = new DReward() { Items = new Dictionary<DItem, int>() { { item, amount } } };
                yield return ammoLogic.Upgrade(reward, item.GetBuyPrice() * amount);
                Refresh();
            }
        }
        else if (item.IsGuildItem())
        {
            // The guild's cash is checked against the full price before the validating popup is
            // shown and the purchase is sent.
            if (User.Me.guildData.Inventory.HasEnoughResources(item.GetBuyPrice() * amount))
            {
                DReward reward = new DReward() { Items = new Dictionary<DItem, int>() { { item, amount } } };
                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                User.Me.guildData.Inventory.BuyGuildItem(User.Me.guildData.id, item.GetBuyPrice() * amount, reward, OnBuyGuildItemFailed, OnBuyGuildItemSuccess);
            }
            else
            {
                yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("INFO", "Your guild doesn't have enough cash.");
            }
        }
    }

    /// <summary>
    /// On success both the validating popup and this popup are closed.
    /// </summary>
    private IEnumerator OnBuyGuildItemSuccess(params object[] p)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.CloseIE<GUI_Inventory_BuyItemPopup>();
    }

    /// <summary>
    /// On failure only the validating popup closes, so the player can change the amount and try
    /// again.
    /// </summary>
    private void OnBuyGuildItemFailed(string message)
    {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    private IEnumerator OnEnterAmount()
    {
        // The touch fix stays off while the system keyboard is open and is turned back on after it
        // closes; the one-frame wait comes before the keyboard opens.
        InputFixHandler.DisableTouchFix();
        yield return 0;
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        tskb = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.ASCIICapable);
        while (tskb.active)
        {
            yield return 0;
        }

        InputFixHandler.EnableTouchFix();
        if (!tskb.wasCanceled)
        {
            // The typed text is trimmed and parsed, and any parsed value below 1 becomes 1. It
            // goes to the slider, and the next Refresh copies it into amount.
            int input = Mathf.Max(1, Util.Int_TryParse(tskb.text.Trim()));
            slider_ItemAmount.SetValue(input);
        }
    }
}
