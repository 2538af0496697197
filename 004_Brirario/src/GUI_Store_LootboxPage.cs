/*
 * Builds the store's mystery box strip from boxes whose rewards match a list of item IDs. Show
 * takes the IDs and the owning GUI_Store, rebuilds the strip, and then runs the chest tutorial
 * check followed by the mystery box and free chest tutorials. Each rebuild destroys the existing
 * box packs and clones fresh ones from the template. The static isRefreshEnabled flag is shared by
 * all instances and can make refreshes return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Store_LootboxPage : GUI_TabPage
{
    public GUI_ScrollList_Simple mysteryScrollList;
    public GUI_Store_MysteryBox_Pack mystery_go_scrollListItem;

    /// <summary>
    /// Unity does not serialize this list. It holds the clones from the latest rebuild.
    /// </summary>
    [NonSerialized]
    public List<GUI_Store_MysteryBox_Pack> goScrollListMysteryItems = new List<GUI_Store_MysteryBox_Pack>();

    private GUI_Store guiStore;
    private List<eItemID> itemIDs;

    /// <summary>
    /// Because it is static, clearing it blocks refreshes on every instance until the next Show
    /// sets it again.
    /// </summary>
    public static bool isRefreshEnabled = true;

    public override IEnumerator Show(params object[] values)
    {
        itemIDs = (List<eItemID>)values[0];
        // values[1] must be the GUI_Store. It is passed on to each pack's Set.
        guiStore = (GUI_Store)values[1];

        isRefreshEnabled = true;

        Refresh(itemIDs, guiStore);

        yield return base.Show(values);

        yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.chests);

        MenuTutorial.Show(MenuTutorial.eID.mysterybox);

        MenuTutorial.Show(MenuTutorial.eID.freeChest);

        yield break;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnReactivate()
    {
        base.OnReactivate();
    }

    public override void Refresh()
    {
        base.Refresh();

        Refresh(itemIDs, guiStore);
    }

    public void Refresh(List<eItemID> itemIDs)
    {
        // Uses the GUI_Store kept from the last Show or refresh.
        Refresh(itemIDs, guiStore);
    }

    public void Refresh(List<eItemID> itemIDs, GUI_Store guiStore)
    {
        // While refreshes are disabled the arguments are not stored either, so a later
        // parameterless Refresh uses the older ones.
        if (!isRefreshEnabled)
            return;

        this.itemIDs = itemIDs;
        this.guiStore = guiStore;

        List<DMysteryBox> mysteryData = MysteryBoxDatas.GetMysteryBoxDatasByReward(itemIDs);

        RefreshMysteryScrollList(mysteryData, mysteryScrollList, mystery_go_scrollListItem, 380);
    }

    private void RefreshMysteryScrollList(List<DMysteryBox> datas, GUI_ScrollList_Simple scrollList, GUI_Store_MysteryBox_Pack go_scrollListItem, float offset)
    {
        // On null input the previous packs stay as they are.
        if (datas == null || scrollList == null)
            return;

        for (int i = 0; i < goScrollListMysteryItems.Count; i++)
        {
            if (goScrollListMysteryItems[i] != null)
            {
                UnityEngine.Object.Destroy(goScrollListMysteryItems[i].gameObject);
            }
        }

        goScrollListMysteryItems.Clear();

        // During the mystery box tutorial the order follows SortValue. Null entries and null
        // prices compare as equal.
        if (User.Me.ActualTutorialId == MenuTutorial.eID.mysterybox)
        {
            datas.Sort(
            delegate (DMysteryBox p1, DMysteryBox p2)
            {
                if (p1 == null || p2 == null)
                {
                    return 0;
                }

                if (p1.Price == null || p2.Price == null)
                {
                    return 0;
                }

                return p1.SortValue.CompareTo(p2.SortValue);
            });
        }
        else
        {
            datas.Sort(
            delegate (DMysteryBox d1, DMysteryBox d2)
            {
                // Otherwise GetDisplayOrder is passed a flag for whether the user owns at least
                // one of that box.
                return d1.GetDisplayOrder(User.Me.Inventory.GetMysteryBoxCount(d1.SpecialID) > 0).CompareTo(d2.GetDisplayOrder(User.Me.Inventory.GetMysteryBoxCount(d2.SpecialID) > 0));
            });
        }

        int index = 0;
        for (int i = 0; i < datas.Count; i++)
        {
            // A box is listed if it is available now or the user still owns one, so an owned box
            // stays visible after it stops being available.
            if (!datas[i].IsAvailable(ServerCommunication.Instance.GetServerTime()) && User.Me.Inventory.GetMysteryBoxCount(datas[i].SpecialID) <= 0)
                continue;

            GUI_Store_MysteryBox_Pack item = UnityEngine.Object.Instantiate(go_scrollListItem, scrollList.container);
            item.gameObject.SetActive(true);
            item.SpecialID = datas[i].SpecialID;
            item.Set(datas[i], false, guiStore);
            // With offset 380, centres fall at x 190, 570 and so on, at y 50, keeping the
            // template's z.
            item.transform.localPosition = new Vector3(offset / 2 + offset * index, 50, go_scrollListItem.transform.localPosition.z);

            goScrollListMysteryItems.Add(item);

            index++;
        }

        go_scrollListItem.gameObject.SetActive(false);

        // Lets the last box reach the screen edge. Four boxes on a 1000-wide screen give 1000 -
        // 1520 = -520, capped at maxContainerPos.
        scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth(true) - index * offset, scrollList.maxContainerPos);
    }
}
