// dotnet 
using UnityEngine;

public class GUI_PVP : GUI_TabBase {

    /// <summary>
    /// Tab 0 gets the arena list page and tab 1 the history page, after the base defaults.
    /// </summary>
    protected override void SetDefaultTabs() {
        base.SetDefaultTabs();
        GetManager.GetTab(0).Set<GUI_PVP_ArenaListPage>();
        GetManager.GetTab(1).Set<GUI_PVP_HistoryPage>();
    }

    /// <summary>
    /// Switches to the history tab, index 1.
    /// </summary>
    public void ShowHistory() {
        GetManager.SelectTab(1, false);
    }
}
