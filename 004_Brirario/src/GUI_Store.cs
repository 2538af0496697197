/*
 * Store screen with five tabs. Show can take a starting tab index and a list of item ids.
 * SetDefaultTabs passes that list to the chest, car and bundle pages; the gold and coin pages get
 * none. Switching tabs drops the list. OnClose completes the store tutorials, unloads unused
 * assets, closes the highlight and this screen, and refreshes an open weapon select popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Store : GUI_TabBase
{
    /// <summary>
    /// The declaration order is the tab index: SetDefaultTabs casts each value to int to pick its
    /// tab, from chests as 0 to coins as 4.
    /// </summary>
    public enum eOpenType
    {
        chests,
        cars,
        bundles,
        golds,
        coins
    }

    List<eItemID> itemIDs;

    public override IEnumerator Show(params object[] values)
    {        
        if (values.Length > 0)
        {
            // values[0] must be a boxed int and values[1] a List<eItemID>. Either is optional, by
            // array length.
            FirstSelectedTab = (int)values[0];
        }
        if (values.Length > 1)
        {
            itemIDs = (List<eItemID>)values[1];
        }

        yield return base.Show(values);
        
    }

	public void SetBackButtonVisible(bool visible)
	{
		if (btnClose != null) btnClose.gameObject.SetActive(visible);
	}

	protected override void OnTabChange(int idx)
	{
		// With itemIDs cleared, any SetDefaultTabs run after a user tab switch hands the pages
		// null.
		itemIDs = null;
		base.OnTabChange (idx);
	}

    protected override void SetDefaultTabs()
    {
        GetManager.GetTab((int)eOpenType.chests).Set<GUI_Store_LootboxPage>(itemIDs, this);
        GetManager.GetTab((int)eOpenType.cars).Set<GUI_Store_CarsPage>(itemIDs);
        GetManager.GetTab((int)eOpenType.bundles).Set<GUI_Store_BundlePage>(itemIDs);
        GetManager.GetTab((int)eOpenType.golds).Set<GUI_Store_GoldPage>();
        GetManager.GetTab((int)eOpenType.coins).Set<GUI_Store_CoinPage>();
    }

    protected override IEnumerator OnClose()
    {
        // Input is disabled first, so repeated close taps do nothing while the fade and closing
        // run.
        if (inputEnabled)
        {
			inputEnabled = false;
			SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_Close_01);

        yield return GUI_CrossFader.Show();
            
            MenuTutorial.Complete (MenuTutorial.eID.forge);
            MenuTutorial.Complete(MenuTutorial.eID.mysterybox);
            MenuTutorial.Complete(MenuTutorial.eID.freeChest);

            // Unloading waits until the cross-fade has covered the screen.
            Resources.UnloadUnusedAssets();

            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();

            GUI_2D.Instance.Close<GUI_Store>();

            // The weapon select popup may still be open under the store, so it is refreshed to
            // reflect purchases.
            var p = GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>();
            if (p != null)
            {
                p.Refresh();
            }
	}
    }
}
