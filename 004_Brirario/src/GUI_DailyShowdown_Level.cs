/*
 * Tab screen whose three pages, race, ranking and overview, each get the gameMode field. Closing
 * hides the menu highlight, plays the close sound and cross-fades. It then closes this screen and
 * opens GUI_DailyShowdown if that screen is not already present.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GUI_DailyShowdown_Level : GUI_TabBase
{
    private GMPvP gameMode;
    private PvPPlayer opponent;

    public override IEnumerator Show(params object[] values)
    {
        // Passes gameMode to the base instead of the values it received.
        yield return base.Show(gameMode);
    }

    protected override void SetDefaultTabs()
    {
        GetManager.GetTab(0).Set<GUI_DailyShowdown_Level_RacePage>(gameMode);
        GetManager.GetTab(1).Set<GUI_DailyShowdown_Level_RankingPage>(gameMode);
        GetManager.GetTab(2).Set<GUI_DailyShowdown_Level_OverviewPage>(gameMode);
    }

    protected override IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            // Blocks further close taps while this coroutine runs.
            inputEnabled = false;
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.CloseIE(this);
            if (GUI_2D.Instance.Get<GUI_DailyShowdown>() == null)
            {
                yield return GUI_2D.Instance.ShowIE<GUI_DailyShowdown>();
            }
        }
    }
}
