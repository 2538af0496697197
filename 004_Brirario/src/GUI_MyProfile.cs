/*
 * Profile window with four tabs (profile, achievements, prestige, VIP) that marks the profile
 * entry in the top bar on show and on reactivation. An optional first argument to Show picks the
 * starting tab index, and Refresh puts a count badge on the achievements tab.
 */
using System.Collections;

using UnityEngine;

public class GUI_MyProfile : GUI_TabBase
{
    public override IEnumerator Show(params object[] values)
    {
        if (values.Length > 0)
            FirstSelectedTab = (int)values[0];

        yield return base.Show(values);

        GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.profile);
    }

    protected override void SetDefaultTabs()
    {
        base.SetDefaultTabs();

        GetManager.GetTab(0).Set<GUI_MyProfile_ProfilePage>();
        GetManager.GetTab(1).Set<GUI_MyProfile_AchievementsPage>();
        GetManager.GetTab(2).Set<GUI_MyProfile_PrestigePage>();
        GetManager.GetTab(3).Set<GUI_MyProfile_VIPPage>();
    }

    public override void OnReactivate()
    {
        base.OnReactivate();
        GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.profile);
    }

    public override void Refresh()
    {
        base.Refresh();

        GUI_Tab tab = GetManager.GetTab(1);
        int badge = AchievementSystem.GetCompletedAchievements(true);

        // A count of zero hides the badge and leaves its label text as it was.
        tab.goBadge.SetActive(badge > 0);

        if (badge > 0)
            tab.lblBadge.SetText(badge.ToString(), eFont.Font1, true, true);
    }
}
