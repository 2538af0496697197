/*
 * Sends the player to story mode from a shortage popup. After closing it, it opens the story
 * overview if tier 2, 3 or 4 is available, otherwise tier 1 directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_NotEnoughStory : GUI_NotEnoughPopupItem
{
    public void Init(eItemID itemID)
    {
        this.itemID = itemID;
    }

    protected override IEnumerator OnGoThere()
    {
        var gui = GUI_2D.Instance.Get<GUI_NotEnoughPopup>();
        if (gui == null || !gui.inputEnabled)
            yield break;

        yield return base.OnGoThere();

        if (User.Me.IsTierAvalilable(eTier.tier2) || User.Me.IsTierAvalilable(eTier.tier3) || User.Me.IsTierAvalilable(eTier.tier4))
        {
            yield return GUI_2D.Instance.OnStory();
        }
        else
        {
            yield return GUI_2D.Instance.OnStoryTier(eTier.tier1);
        }
    }
}
