/*
 * Fills the gold store page from data each time it is shown or refreshed. Every IAP pack and video
 * pack under the page, inactive ones included, is looked up by its type and skipped when no data
 * exists. IAP packs are marked owned from the user's purchases and get gold_pack_1 as the baseline
 * for their value badge.
 */
using System.Collections;
using Brirario.Game;
using UnityEngine;

public class GUI_Store_GoldPage : GUI_TabPage
{
    public override IEnumerator Show(params object[] values)
    {
        Refresh();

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
        GUI_Store_IAP_Pack[] iaps = transform.GetComponentsInChildren<GUI_Store_IAP_Pack>(true);
        bool isActive;
        // Baseline that each IAP pack's price and reward are compared with.
        DIAP gold_pack_1 = IAPDatas.GetIAPData(eIAP.gold_pack_1);
        foreach (GUI_Store_IAP_Pack pack in iaps)
        {
            DIAP iap = IAPDatas.GetIAPData(pack.type);
            if (iap == null)
                continue;

            // For an owned pack, GUI_Store_IAP_Pack.Set switches on its badge.
            isActive = User.Me.HasIAP(pack.type);
            pack.Set(iap, isActive, gold_pack_1);
        }

        GUI_Store_Video_Pack[] videos = transform.GetComponentsInChildren<GUI_Store_Video_Pack>(true);
        foreach (GUI_Store_Video_Pack pack in videos)
        {
            DVideo video = IAPDatas.GetVideo(pack.type);
            if (video == null)
                continue;

            pack.Set(video, false);
        }
    }
}
