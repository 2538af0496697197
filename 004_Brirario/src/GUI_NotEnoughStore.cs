/*
 * Shows the first store pack matching a currency and a needed amount, with its count and price.
 * When tapped, it closes the popup and opens the store tab for gold or coins.
 */
using System.Collections;
using UnityEngine;

public class GUI_NotEnoughStore : GUI_NotEnoughPopupItem
{
    public TextMesh lblCount;
    public TextMesh lblPrice;

    public void Init(eItemID itemID, int value)
    {
        this.itemID = itemID;

        // Both labels show "-" when no pack matches or the store has no product for it.
        lblCount.SetText("-");
        lblPrice.SetText("-");

        var IAPInfo = IAPDatas.GetIAPDataByValue(itemID, value);
        if (IAPInfo != null)
        {
            lblCount.SetText(Util.FormatCash(IAPInfo.Reward.GetFirstItem().Value));
            IAPProduct _info = PluginManager.iap.GetIAPProduct(IAPInfo.IapID);
            if (_info != null)
            {
                lblPrice.SetText(_info.formattedPrice);
            }
        }
    }

    protected override IEnumerator OnGoThere()
    {
        var gui = GUI_2D.Instance.Get<GUI_NotEnoughPopup>();
        if (gui == null || !gui.inputEnabled)
            yield break;

        yield return base.OnGoThere();

        // Checked after the popup has closed, so these reflect the screens still open at that
        // point.
        bool storeIsOpen = GUI_2D.Instance.Get<GUI_Store>() != null;
        bool getRewardOpen = GUI_2D.Instance.Get<GUI_GetReward>() != null;

        switch (itemID)
        {
            case eItemID.gold:
                // Only for gold, an open reward screen over the store is closed first. Other item
                // IDs open nothing.
                if(storeIsOpen && getRewardOpen)
                    yield return GUI_2D.Instance.Get<GUI_GetReward>().OnCloseAction();
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.golds, null);
                break;
            case eItemID.coin:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.coins, null);
                break;
        }
    }
}
