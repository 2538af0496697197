/*
 * Tab screen with turret (0), challenge (1) and scavenge (2) tabs. Show reads optional arguments:
 * the first selected tab and, when that tab is 1, a tier and level ID that open a challenge start
 * page directly. SetDefaultTabs picks each tab's page from those arguments and the explore timer,
 * then resets the challenge arguments so they apply only once. Each On* method swaps one tab's
 * page and reloads it only if that tab is the one selected.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GUI_Events : GUI_TabBase
{
    private eTier challengeTier = eTier.none;
    private int challengeLevelID = 0;

    public override IEnumerator Show(params object[] values)
    {
        // Unboxing casts: values[0] and values[2] must be boxed ints and values[1] a boxed eTier,
        // or the cast throws.
        if (values.Length > 0)
            FirstSelectedTab = (int)values[0];

        if (values.Length > 1 && FirstSelectedTab == 1)
            challengeTier = (eTier)values[1];

        if (values.Length > 2 && FirstSelectedTab == 1)
            challengeLevelID = (int)values[2];

        yield return base.Show(values);
    }

    protected override void SetDefaultTabs()
    {
        base.SetDefaultTabs();
        GetManager.GetTab(0).Set<GUI_Turret>();

        // With no explore timer the scavenge list is shown; with one, the progress page is shown.
        if (User.Me.GetTimerSaveData(eTimerType.explore) == null)
            GetManager.GetTab(2).Set<GUI_Scavenge>();
        else
            GetManager.GetTab(2).Set<GUI_Scavenge_Progress>();

        var scavengeTimer = User.Me.GetTimerSaveData(eTimerType.explore);
        // The badge shows only when a timer exists and its countdown has reached zero or less.
        if (scavengeTimer != null && scavengeTimer.GetRechargeCountdown() <= 0)
            GetManager.GetTab(2).SetBadgeVisible(1);
        else
            GetManager.GetTab(2).SetBadgeVisible(0);

        // Both arguments must be set; a level ID of 0 counts as unset and falls back to the
        // challenge list.
        if (challengeTier != eTier.none && challengeLevelID != 0)
            GetManager.GetTab(1).Set<GUI_StartGame_Challenge>(challengeTier, challengeLevelID);
        else
            GetManager.GetTab(1).Set<GUI_Challenge>();
        // Reset so later rebuilds, such as the one in OnScavengeShow, show the challenge list.
        challengeTier = eTier.none;
        challengeLevelID = 0;
    }

    public void OnChallengeStart(eTier tier, int levelID)
    {
        GetManager.GetTab(1).Set<GUI_StartGame_Challenge>(tier, levelID);
        if (GetManager.SelectedTabIdx == 1)
            GetManager.ReloadSelectedTab();
    }

    public void OnChallengeBack()
    {
        GetManager.GetTab(1).Set<GUI_Challenge>();
        if (GetManager.SelectedTabIdx == 1)
            GetManager.ReloadSelectedTab();
        challengeTier = eTier.none;
        challengeLevelID = 0;
    }

    public void OnTurretStart(eTier tier, int levelID)
    {
        GetManager.GetTab(0).Set<GUI_StartGame_Turret>(tier, levelID);
        if (GetManager.SelectedTabIdx == 0)
            GetManager.ReloadSelectedTab();
    }

    public void OnTurretBack()
    {
        GetManager.GetTab(0).Set<GUI_Turret>();
        if (GetManager.SelectedTabIdx == 0)
            GetManager.ReloadSelectedTab();
    }

    public void OnScavengeStart(GMExplore gmExplore)
    {
        GetManager.GetTab(2).Set<GUI_ScavengeStart_Popup>(gmExplore);
        if (GetManager.SelectedTabIdx == 2)
            GetManager.ReloadSelectedTab();
    }

    public void OnScavengeClose()
    {
        GetManager.GetTab(2).Set<GUI_Scavenge>();
        if (GetManager.SelectedTabIdx == 2)
            GetManager.ReloadSelectedTab();
    }

    public void OnScavengeShow()
    {
        // Rebuilds every tab from the current timer state, then selects the scavenge tab.
        SetDefaultTabs();
        GetManager.SelectTab(2, true);
    }
}
