/*
 * Shows a forge conversion: the first input item and count, and the first output item and count.
 * When tapped, it sends the player to the inventory with the input item preselected for forging.
 */
using System.Collections;
using UnityEngine;

public class GUI_NotEnoughForge : GUI_NotEnoughPopupItem
{
    public GUI_ItemDisplaySlot itemSlotFrom;
    public TextMesh lblCountFrom;

    public GUI_ItemDisplaySlot itemSlotTo;
    public TextMesh lblCountTo;

    IForgeableItem tokenConvert;

    public void Init(eItemID itemID, IForgeableItem tokenConvert)
    {
        this.itemID = itemID;
        this.tokenConvert = tokenConvert;

        itemSlotFrom.SetItem(tokenConvert.GetConvertFrom().GetFirstItem().Key, 0, false, false, false, true);
        lblCountFrom.SetText("x" + Util.FormatCash(tokenConvert.GetConvertFrom().GetFirstItem().Value));

        itemSlotTo.SetItem(tokenConvert.GetConvertTo().GetFirstItem().Key, 0, false, false, false, true);
        lblCountTo.SetText("x" + Util.FormatCash(tokenConvert.GetConvertTo().GetFirstItem().Value));
    }

    protected override IEnumerator OnGoThere()
    {
        var gui = GUI_2D.Instance.Get<GUI_NotEnoughPopup>();
        if (gui == null || !gui.inputEnabled)
            yield break;

        // Set before the popup closes and the inventory opens at the end, so the items page can
        // read which item to forge when it opens.
        GUI_Inventory_ItemsPage.forgeItem = tokenConvert.GetConvertFrom().GetFirstItem().Key;

        yield return base.OnGoThere();

        yield return GUI_2D.Instance.OnInventory();
    }
}
