/*
 * Shows one bundle reward in an item slot, passing its count to the slot and hiding the separate
 * value label.
 */
using UnityEngine;

public class GUI_NotEnoughSpecialOfferItem : MonoBehaviour
{
    public GUI_ItemDisplaySlot itemSlot;
    public TextMesh lblValue;

    public void Init(DItem item, int value)
    {
        itemSlot.SetItem(item, value, false, true, false, true);
        lblValue.gameObject.SetActive(false);
    }
}
