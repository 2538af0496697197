/*
 * Explore badge on the map. Init binds compExplore as currentComp, initializes and refreshes it,
 * and sets the scale to one. Update forwards taps on this transform to OnBgr and ticks the
 * component every frame, which keeps its timer label current.
 */
using UnityEngine;

public class GUI_MapButton_Explorer : GUI_MapButton
{
    #region Vars
    public CompButton_Explore compExplore;

    /// <summary>
    /// Local copy of the mode, since the base class field is private.
    /// </summary>
    private GameMode gameMode;
    #endregion Vars

    #region Public_Functions
    public override void Init(GameMode gm)
    {
        base.Init(gm);

        this.gameMode = gm;

        currentComp = compExplore;

        compExplore.Init(gm);

        Refresh();

        transform.localScale = Vector3.one;
    }
    #endregion Public_Functions

    #region Update
    private void Update()
    {
        var tapObj = GUI_2D.Instance.tappedObject;

        if (tapObj == transform)
        {
            OnBgr();
        }

        if (compExplore != null)
        {
            compExplore.OnUpdate();
        }
    }
    #endregion Update

    #region Public_Functions
    public override void Refresh()
    {
        compExplore.Refresh();
    }

    /// <summary>
    /// Uses the same selection rules as the other badges, checked against explore mode. The sound
    /// plays on every tap, but the map selection changes only when the mode is unlocked, no mode
    /// change is running, the level is not already shown, and the info panel is not displaying.
    /// </summary>
    public void OnBgr()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

        if (gameMode != null &&
            gameMode.LevelMode == eLevelMode.explore &&
            ((GMExplore)gameMode).IsUnlocked())
        {
            if (GUI_2D.Instance.guiMap != null &&
                !GUI_Map.isGMChangeInProgress)
            {
                if (User.LastSelectedLevelId == gameMode.levelID &&
                    GUI_2D.Instance.guiMap.currentInfoGUI.IsDisplayed())
                {
                    return;
                }

                if (!GUI_2D.Instance.guiMap.currentInfoGUI.IsDisplaying())
                {
                    GUI_2D.Instance.guiMap.SetSelectedMission(gameMode.tier, gameMode.levelID, true);
                }
            }
        }
    }
    #endregion Public_Functions
}
