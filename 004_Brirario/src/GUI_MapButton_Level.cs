/*
 * Mission level badge on the map. Init binds compLevel and refreshes it, then picks the badge
 * icons: fixed turret sprites for turret mode, otherwise the tier's own sprites. Unlike the other
 * mode buttons, it forwards the prepare and play steps of the completion and unlock sequence to
 * compLevel, running the coroutines on GUI_2D. A tap on this transform selects the mission through
 * OnBgr.
 */
using System.Collections;
using UnityEngine;

public class GUI_MapButton_Level : GUI_MapButton
{
    #region Vars
    public CompButton_Level compLevel;
    public ZZSprite zzIconActive;
    public ZZSprite zzIconSelected;
    public ZZSprite zzIconLocked;
    public ZZSprite zzIconCompleted;

    private GameMode gameMode;
    #endregion Vars

    #region Public_Functions
    public override void Init(GameMode gm)
    {
        base.Init(gm);

        this.gameMode = gm;

        currentComp = compLevel;

        compLevel.Init(gm);

        Refresh();

        // Icons are set after Refresh. The completed icon reuses the active sprite, and missing
        // tier data leaves all four icons unchanged.
        if (gm.IsTurretMode)
        {
            zzIconActive.Set(ZZSpriteData.eZZSprite.MapBadge_Turret_Active);
            zzIconSelected.Set(ZZSpriteData.eZZSprite.MapBadge_Turret_Selected);
            zzIconLocked.Set(ZZSpriteData.eZZSprite.MapBadge_Turret_Locked);
            zzIconCompleted.Set(ZZSpriteData.eZZSprite.MapBadge_Turret_Active);
        }
        else
        {
            var data = CGame.Instance.storage.GetTierData(gm.tier);
            if (data != null)
            {
                zzIconActive.Set(data.map_sprite_active);
                zzIconSelected.Set(data.map_sprite_selected);
                zzIconLocked.Set(data.map_sprite_locked);
                zzIconCompleted.Set(data.map_sprite_active);
            }
        }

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

        if (compLevel != null)
        {
            compLevel.OnUpdate();
        }
    }
    #endregion Update

    #region Public_Functions
    public override void Refresh()
    {
        compLevel.Refresh();
    }

    public override void PrepareForCompleted()
    {
        if (compLevel != null)
        {
            compLevel.PrepareForCompleted();
        }
    }

    public override void PrepareForJustUnlocked()
    {
        if (compLevel != null)
        {
            compLevel.PrepareForJustUnlocked();
        }
    }

    /// <summary>
    /// Started on GUI_2D, so the inner coroutine is hosted there. A caller that yields on this
    /// waits until it ends.
    /// </summary>
    public override IEnumerator PlayCompleted()
    {
        if (compLevel != null)
        {
            yield return GUI_2D.Instance.StartCoroutine(compLevel.PlayCompleted());
        }
    }

    public override IEnumerator PlayJustUnlocked()
    {
        if (compLevel != null)
        {
            yield return GUI_2D.Instance.StartCoroutine(compLevel.PlayJustUnlocked());
        }
    }

    /// <summary>
    /// Only the tier's current level can be selected: with current level 5, tapping completed level
    /// 4 or locked level 6 just plays the sound.
    /// </summary>
    public void OnBgr()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

        if (gameMode != null &&
            gameMode.LevelMode == eLevelMode.level &&
            gameMode.IsUnlocked() &&
            gameMode.levelID == User.ActualMissionLevel[gameMode.tier])
        {
            if (GUI_2D.Instance.guiMap != null &&
                !GUI_Map.isGMChangeInProgress)
            {
                // Tapping the level that is already selected, while its info is shown, does
                // nothing further.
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
