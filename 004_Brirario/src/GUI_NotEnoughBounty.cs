/*
 * Fills a shortage-popup row with a bounty's first reward and its formatted price. Tapping its
 * button closes the popup through the base class, then opens the bounty screen.
 */
using System.Collections;
using UnityEngine;

public class GUI_NotEnoughBounty : GUI_NotEnoughPopupItem
{
    public TextMesh lblPrice;

    public TextMesh lblReward;
    public ZZSprite zzReward;

    public void Init(eItemID itemID, DBounty bounty)
    {
        this.itemID = itemID;

        GUI_2D.Instance.SetRewardGUI(bounty.Reward.GetFirstItem().Key, bounty.Reward.GetFirstItem().Value, zzReward, lblReward);
        lblPrice.SetText(Util.FormatCash(bounty.Price.GetFirstItem().Value));
    }

    protected override IEnumerator OnGoThere()
    {
        var gui = GUI_2D.Instance.Get<GUI_NotEnoughPopup>();
        // Repeats the base check so that a closed or locked popup does not still open the bounty
        // screen.
        if (gui == null || !gui.inputEnabled)
            yield break;

        yield return base.OnGoThere();

        yield return GUI_2D.Instance.ShowIE<GUI_Bounty>();
    }
}
