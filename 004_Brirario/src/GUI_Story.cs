/*
 * Runs a two-tab story screen with tier chapters and car chapters. The car tab stays locked until
 * the user unlocks car series. Tapping it while locked shows a popup naming the chapter and stage
 * that unlock it.
 */
using System;
using System.Collections;

public class GUI_Story : GUI_TabBase
{
    private Type[] pages = new Type[2]
    {
    typeof (GUI_Story_TierChaptersPage),
    typeof (GUI_Story_CarChaptersPage)
    };


    /// <summary>
    /// The caller waits on the base tab display, which is reached through BaseShow.
    /// </summary>
    public override IEnumerator Show(params object[] values)
    {
        yield return BaseShow(values);
    }

    private IEnumerator BaseShow(object[] values)
    {
        return base.Show(values);
    }

    /// <summary>
    /// The lock state and the locked-tap handler are read once, so they reflect the user's progress
    /// at the time the tabs are set.
    /// </summary>
    protected override void SetDefaultTabs()
    {
        GetManager.GetTab(0).Set(pages[0], new object[0]);
        GetManager.GetTab(1).Set(pages[1], new object[0]);
        GetManager.GetTab(1).Lock(!User.Me.IsCarSeriesUnlocked());
        dOnIEnumerator onLocked = new dOnIEnumerator(OnCarSeries);
        // Once car series is unlocked, the handler is cleared, so tapping the tab shows nothing.
        GetManager.GetTab(1).OnLocked =  ((!User.Me.IsCarSeriesUnlocked()) ? onLocked : null);
    }

    private IEnumerator OnCarSeries()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        // The required chapter is the tier of GameDatas.CARSERIES_UNLOCK_LEVEL, and the stage is
        // its levelID.
        yield return (object)GUI_2D.Instance.ShowIE<GUI_InfoPopup>(new object[2]
        {
      (object) "LOCKED",
      (object) string.Format("You have to complete Chapter-{0} Stage {1} to unlock Car Series!", (object) (int) GameDatas.CARSERIES_UNLOCK_LEVEL.tier, (object) GameDatas.CARSERIES_UNLOCK_LEVEL.levelID)
        });
    }
}
