/*
 * Shows a mystery box icon and name in a shortage-popup row. When tapped, it closes the popup, may
 * seed a tutorial reward, then opens the store on the chests tab filtered to this item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_NotEnoughChest : GUI_NotEnoughPopupItem
{
    public ZZSprite zzIcon;
    public TextMesh lblName;

    DMysteryBox mystery;
    int needValue;

    public void Init(eItemID itemID, DMysteryBox mystery, int value)
    {
        this.itemID = itemID;
        this.mystery = mystery;
        this.needValue = value;

        zzIcon.Set(ItemDatasClient.GetSpriteData(mystery));
        lblName.SetText("\\ " + mystery.Name);
    }

    protected override IEnumerator OnGoThere()
    {
        var gui = GUI_2D.Instance.Get<GUI_NotEnoughPopup>();
        if (gui == null || !gui.inputEnabled)
            yield break;

        yield return base.OnGoThere();

        // Only while the mystery box tutorial is both active and unfinished, this records the
        // missing amount of this item as that tutorial's reward.
        if (!User.Me.IsCompletedTutorial(MenuTutorial.eID.mysterybox) && User.Me.ActualTutorialId == MenuTutorial.eID.mysterybox)
        {
            MenuTutorial.MysteryBoxTutorialReward = new DReward();
            DItem item = new DItem(this.itemID, 0);
            MenuTutorial.MysteryBoxTutorialReward.AddItem(item, needValue);
        }

        yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID>() { itemID });
    }
}
