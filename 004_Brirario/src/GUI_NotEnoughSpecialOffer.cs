/*
 * Shows a bundle's rewards, store price and title in a shortage-popup row. When tapped, it closes
 * the popup and opens the special-offer screen that matches the bundle's contents.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_NotEnoughSpecialOffer : GUI_NotEnoughPopupItem
{
    public List<GUI_NotEnoughSpecialOfferItem> items;
    public TextMesh lbl_price;
    public TextMesh lbl_title;

    DBundle specialOffer;

    public void Init(eItemID itemID, DBundle specialOffer, bool isFlashSaleOffer = false)
    {
        this.itemID = itemID;
        this.specialOffer = specialOffer;

        int i = 0;
        // Rewards fill the last slots: with 5 slots and 3 rewards, slots 0 and 1 are hidden and
        // slots 2 to 4 are filled. With more rewards than slots this loop does nothing, and
        // rewards beyond the last slot are skipped.
        for (; i < items.Count - specialOffer.Reward.Items.Count; ++i)
        {
            items[i].gameObject.SetActive(false);
        }

        foreach (var row in specialOffer.Reward.Items)
        {
            if (items.Count > i)
            {
                items[i].gameObject.SetActive(true);
                items[i].Init(row.Key, row.Value);
                ++i;
            }
        }

        IAPProduct IAPInfo = PluginManager.iap.GetIAPProduct(specialOffer.IAP);
        // The price stays empty when the store has no product for the bundle's IAP ID.
        if (IAPInfo != null)
        {
            lbl_price.SetText(IAPInfo.formattedPrice);
        }
        else
        {
            lbl_price.SetText(string.Empty);
        }

        lbl_title.SetText(isFlashSaleOffer ? RC4.Localize("NOTENOUGH_flash_sale") : RC4.Localize("NOTENOUGH_special_offer"));
    }

    protected override IEnumerator OnGoThere()
    {
        var gui = GUI_2D.Instance.Get<GUI_NotEnoughPopup>();
        if (gui == null || !gui.inputEnabled)
            yield break;

        yield return base.OnGoThere();

        if (specialOffer != null)
        {
            DItem iVehicle = specialOffer.GetItem(eItemID.vehicle);
            DItem iWeapon = specialOffer.GetItem(eItemID.weapon);

            // A vehicle in the bundle takes precedence over a weapon; with neither, the mixed
            // offer screen opens.
            if (iVehicle != null)
            {
                yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Vehicle>(specialOffer, false);
            }
            else if (iWeapon != null)
            {
                yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Weapon>(specialOffer, false);
            }
            else
            {
                yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Mix>(specialOffer, false);
            }
        }
    }
}
