/*
 * Store tab that lists bundles in a horizontal scroll list. Show takes an item-id filter in
 * values[0], and Refresh rebuilds the cards from the bundles matching that filter at the current
 * server time. Cards are cloned from a template, ordered by DisplayOrder and spaced at fixed
 * steps. The scroll limit is then set from the card count. SetBundleItemsInputEnabled lets a
 * card's purchase flow lock all cards on this page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class GUI_Store_BundlePage : GUI_TabPage
{
    public GUI_ScrollList_Simple bundleScrollList;
    public GUI_Store_Bundle_Pack bundle_go_scrollListItem;
    [NonSerialized]
    public List<GUI_Store_Bundle_Pack> goScrollListBundleItems = new List<GUI_Store_Bundle_Pack>();
    List<eItemID> itemIDs;

    public override IEnumerator Show(params object[] values)
    {
        // values[0] is required. A missing entry throws, and a non-list value makes the cast
        // throw.
        itemIDs = (List<eItemID>)values[0];
        Refresh(itemIDs);

        yield return base.Show(values);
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

    /// <summary>
    /// The parameterless refresh reuses the filter stored by the last Show or Refresh call.
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();
        Refresh(itemIDs);
    }

    public void Refresh(List<eItemID> itemIDs)
    {
        this.itemIDs = itemIDs;
        var bundledatas = BundleDatasExtensions.GetBundleDatasByReward(itemIDs, ServerCommunication.Instance.GetServerTime());
        RefreshBundleScrollList(bundledatas, bundleScrollList, bundle_go_scrollListItem, 410);
    }

    private void RefreshBundleScrollList(List<DBundle> datas, GUI_ScrollList_Simple scrollList, GUI_Store_Bundle_Pack go_scrollListItem, float offset)
    {
        // Previous cards are destroyed on every rebuild, so refreshing never stacks duplicate
        // cards.
        for (int i = 0; i < goScrollListBundleItems.Count; ++i)
        {
            Destroy(goScrollListBundleItems[i].gameObject);
        }
        goScrollListBundleItems.Clear();

        // Sorts the returned list in place by DisplayOrder before cards are placed.
        datas.Sort((DBundle d1, DBundle d2) => d1.DisplayOrder.CompareTo(d2.DisplayOrder));

        int j = 0;
        for (int i = 0; i < datas.Count; ++i)
        {
            // Bundles that are not available in the store client, or that contain a vehicle or
            // weapon, are skipped. Only placed cards advance j.
            if (datas[i].IsAvailableInStoreClient(ServerCommunication.Instance.GetServerTime())
                && datas[i].GetItem(eItemID.vehicle) == null
                && datas[i].GetItem(eItemID.weapon) == null)
            {
                var go = Instantiate(go_scrollListItem, scrollList.container);
                go.gameObject.SetActive(true);
                // Each card sits at the centre of its slot. With the offset of 410, cards 0, 1 and
                // 2 land at x = 205, 615 and 1025.
                go.transform.localPosition = new Vector3((float)(offset / 2f) + (offset * j), 0, 0);
                go.Set(datas[i], false);
                goScrollListBundleItems.Add(go);
                ++j;
            }
        }

        go_scrollListItem.gameObject.SetActive(false);
        // The scroll limit is the screen width minus the total card width, capped at
        // maxContainerPos. Example with maxContainerPos 0 and width 1280: five cards give min(1280
        // - 2050, 0) = -770, so the list can scroll 770 units; two cards give min(460, 0) = 0, so
        // it cannot scroll.
        scrollList.minContainerPos = Mathf.Min((float)(CGame.GetScreenWidth(true) - (j * offset)), scrollList.maxContainerPos);
    }

    public void SetBundleItemsInputEnabled(bool enabled)
    {
        foreach (var item in goScrollListBundleItems)
        {
            if (item != null)
            {
                item.SetInputEnabled(enabled);
            }
        }
    }
}
