/*
 * Builds a horizontal store strip of bundle packs whose rewards match a list of item IDs. Show
 * stores the IDs and rebuilds the strip, and the parameterless Refresh rebuilds from the stored
 * IDs. Each rebuild moves the current packs into a temporary pool and then creates or reuses one
 * pack per qualifying bundle. Pooled packs that no bundle claimed are destroyed, so a bundle that
 * stays listed keeps its game object across refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Store_CarsPage : GUI_TabPage
{
    public GUI_ScrollList_Simple bundleScrollList;
    public GUI_Store_Bundle_Pack bundle_go_scrollListItem;

    /// <summary>
    /// Packs currently laid out, in display order. SetBundleItemsInputEnabled walks this list.
    /// </summary>
    private List<GUI_Store_Bundle_Pack> goScrollListBundleItems = new List<GUI_Store_Bundle_Pack>();

    private List<eItemID> itemIDs;

    /// <summary>
    /// Pool used during a rebuild. HideBundlePack fills it, ReuseBundlePack takes from it, and
    /// ClearTempBundlePacks destroys what is left and empties it.
    /// </summary>
    private List<GUI_Store_Bundle_Pack> tmp_goScrollListBundleItems = new List<GUI_Store_Bundle_Pack>();

    public override IEnumerator Show(params object[] values)
    {
        // values[0] must be a List<eItemID>. Any other type throws InvalidCastException before the
        // page is shown.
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

    public override void Refresh()
    {
        base.Refresh();

        Refresh(itemIDs);
    }


    public void Refresh(List<eItemID> itemIDs)
    {
        this.itemIDs = itemIDs;

        List<DBundle> bundleDatas = BundleDatasExtensions.GetBundleDatasByReward(itemIDs, ServerCommunication.Instance.GetServerTime());

        RefreshBundleScrollList(bundleDatas, bundleScrollList, bundle_go_scrollListItem, 380);
    }

    private void RefreshBundleScrollList(List<DBundle> datas, GUI_ScrollList_Simple scrollList, GUI_Store_Bundle_Pack go_scrollListItem, float offset)
    {
        for(int i = 0; i < goScrollListBundleItems.Count; i++)
        {
            HideBundlePack(goScrollListBundleItems[i]);
        }
        goScrollListBundleItems.Clear();

        // Sorts the caller's list in place by ascending DisplayOrder.
        datas.Sort(
        delegate (DBundle d1, DBundle d2)
        {
            return d1.DisplayOrder.CompareTo(d2.DisplayOrder);
        });

        int index = 0;
        GUI_Store_Bundle_Pack newItem;
        for (int i = 0; i < datas.Count; i++)
        {
            if (!datas[i].IsAvailableInStoreClient(ServerCommunication.Instance.GetServerTime()))
                continue;

            // Bundles with neither a vehicle nor a weapon item are left off this page.
            if (datas[i].GetItem(eItemID.vehicle) == null && datas[i].GetItem(eItemID.weapon) == null)
                continue;

            // A reused pack keeps the state from its earlier Set and its active flag. Only new
            // clones are activated and Set here.
            newItem = ReuseBundlePack(datas[i]);
            if (newItem == null)
            {
                newItem = UnityEngine.Object.Instantiate(go_scrollListItem, scrollList.container);
                newItem.gameObject.SetActive(true);
                newItem.Set(datas[i], false);
            }

            // Packs are spaced offset apart with centres on half-steps: with 380, index 0 sits at
            // x 190 and index 1 at 570. Index counts only shown packs, so skipped bundles leave no
            // gaps.
            newItem.transform.localPosition = new Vector3(offset * (index + 0.5f), 0, 0);

            goScrollListBundleItems.Add(newItem);

            index++;
        }

        // The template is hidden after cloning so it does not appear as an extra item. Each clone
        // was activated on its own.
        go_scrollListItem.gameObject.SetActive(false);

        // The lowest scroll position lets the last pack reach the screen edge, capped at
        // maxContainerPos. A 1000-wide screen with 3 packs gives 1000 - 1140 = -140.
        scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth(true) - index * offset, scrollList.maxContainerPos);

        // Must follow the loop, because anything still pooled belongs to a bundle that is no
        // longer shown.
        ClearTempBundlePacks();
    }

    public void SetBundleItemsInputEnabled(bool enabled)
    {
        foreach(GUI_Store_Bundle_Pack item in goScrollListBundleItems)
        {
            // Destroyed Unity objects compare equal to null, so they are passed over.
            if(item != null)
            {
                item.SetInputEnabled(enabled);
            }
        }
    }

    /// <summary>
    /// Does not hide or deactivate the pack. It stays visible until it is reused or destroyed in
    /// the same rebuild.
    /// </summary>
    void HideBundlePack(GUI_Store_Bundle_Pack pack)
    {        
        if(tmp_goScrollListBundleItems == null)
        {
            tmp_goScrollListBundleItems = new List<GUI_Store_Bundle_Pack>();
        }

        tmp_goScrollListBundleItems.Add(pack);
    }

    GUI_Store_Bundle_Pack ReuseBundlePack(DBundle bundle)
    {
        GUI_Store_Bundle_Pack result = null;        
        if(tmp_goScrollListBundleItems != null)
        {
            for(int i = 0; i < tmp_goScrollListBundleItems.Count; i++)
            {
                // The first pooled pack holding the same bundle is taken and removed, so one pack
                // cannot serve two bundles.
                if(tmp_goScrollListBundleItems[i].GetBundle() == bundle)
                {
                    result = tmp_goScrollListBundleItems[i];
                    tmp_goScrollListBundleItems.RemoveAt(i);
                    break;
                }
            }
        }

        return result;        
    }

    void ClearTempBundlePacks()
    {
        if(tmp_goScrollListBundleItems != null)
        {
            for(int i = 0; i < tmp_goScrollListBundleItems.Count; i++)
            {
                UnityEngine.Object.Destroy(tmp_goScrollListBundleItems[i].gameObject);            
            }

            tmp_goScrollListBundleItems.Clear();
        }
    }
}
