/*
 * Shows and drives the info panel for a regular mission level on the map. Refresh fills the
 * header, the recommendation and requirement blocks and the hint from the level and the selected
 * vehicle, then shows the mission data block only for levels in eLevelMode.level. SetStartGame
 * switches the panel to a compact start-game layout and sets a flag, so that later Refresh calls
 * apply that layout again.
 */
using UnityEngine;

public class GUI_Map_InfoPanel_Mission : GUI_Map_InfoPanel_Base
{
    [System.Serializable]
    public class CompHeader
    {
        public GameObject   go;
        public TextMesh     lbl_title;
        public TextMesh     lbl_reward_coins;
        public ZZSprite     zzSprite;

        /// <summary>
        /// Shows "ENDLESS STAGE" when the level id equals the tier's level count, and otherwise
        /// "id/(count - 1)": with 11 levels, level 4 shows 4/10 and level 11 is the endless stage.
        /// </summary>
        public void Refresh(GameMode gm)
        {
            if (gm != null)
            {
                int levelCount = MissionSystem.GetLevelCountInTier(gm.tier);
                if (gm.levelID == levelCount)
                    TextExtensions.SetText(lbl_title, "ENDLESS STAGE", eFont.Font1);
                else
                    TextExtensions.SetText(lbl_title, string.Format(Localization.Localize("LEVELINFO_title").ToUpper(), Util.Colorize(gm.levelID + "/" + (levelCount - 1), 2)), eFont.Font1);

                TextExtensions.SetText(lbl_reward_coins, string.Format(Localization.Localize("LEVELINFO_scoremultiplier"), gm.scoreMultiplier), eFont.Font1);
                TierData td = CGame.Instance.storage.GetTierData(gm.tier);

                if (td != null)
                    zzSprite.Set(td.spriteId);
            }
        }
    }

    [System.Serializable]
    public class CompWhatToDo
    {
        public GameObject   go;
        public TextMesh     lbl_hint;
    }

    #region Sub-Components

    public GameObject                   goInputEater;

    public CompHeader                   compHeader;
    public CompWhatToDo                 compWhatToDo;
    public GUI_Map_InfoPanel_Base.CompRecommendations  compRecommendations;
    public GUI_Map_InfoPanel_Base.CompRequirements     compRequirements;

    // New Mission Data
    public GUI_MissionDatas           guiMissionDatas;

    public GameObject                 go_turret_bg;

    #endregion // Sub-Components

    private bool isStartGame;

    #region Init // --------------------------------

    /// <summary>
    /// Moves the display animation root to x = 400 before the panel is first shown.
    /// </summary>
    private void Awake()
    {
        Vector3 pos = goDisplayAnim.localPosition;
        pos.x = 400;
        goDisplayAnim.localPosition = pos;
    }

    private void Start()
    {

    }

    public override void Refresh(GameMode _gm)
    {
        if (_gm == null)
            return;

        base.Refresh(_gm);

        compHeader.Refresh(gm);
        compRecommendations.Refresh(gm);
        compRequirements.Refresh(gm);

        // Recommendations stay visible only if they were already shown and the selected vehicle
        // can be used on this level; requirements show exactly when it cannot.
        if (compRecommendations.go.activeSelf)
            compRecommendations.go.SetActive(gm.IsVehicleAvailable(VehicleDatas.GetVehicleDatas(User.SelectedVehicle)));

        compRequirements.go.SetActive(!gm.IsVehicleAvailable(VehicleDatas.GetVehicleDatas(User.SelectedVehicle)));
        // The hint appears only while the tier-1 mission level is below 2 and neither the
        // recommendation nor the requirement block is visible.
        compWhatToDo.go.SetActive(User.ActualMissionLevel[eTier.tier1] < 2 && !compRecommendations.go.activeSelf && !compRequirements.go.activeSelf);
        TextExtensions.SetText(compWhatToDo.lbl_hint, string.Format(Localization.Localize("LEVELINFO_hint_2"), Util.Colorize(Localization.Localize("LEVELINFO_hint_1"), 2)), eFont.Font1);

        go_turret_bg.SetActive(_gm.IsTurretMode);

        // Init New Mission Datas
        InitMissionDatasGUI();

        // Once SetStartGame has been called, each later Refresh hides the sub-blocks again,
        // because the lines above have just turned them back on.
        if (isStartGame)
            SetStartGame();
    }

    void InitMissionDatasGUI()
    {
        if(gm.LevelMode == eLevelMode.level)                            
        {
            guiMissionDatas.gameObject.SetActive(true);
            guiMissionDatas.Init();
        }
        else
            guiMissionDatas.gameObject.SetActive(false);
    }

    public override void Refresh()
    {
        base.Refresh();
        
        if(guiMissionDatas != null)
            guiMissionDatas.Refresh();
    }

    #endregion // Init ------------------------------

    #region Update

    protected override void OnUpdate()
    {
        base.OnUpdate();

        compRequirements.OnUpdate();

        // Each tapped recommendation button runs its own handler and plays the button sound.
        compRecommendations.compRecommendations.ForEach(c =>
        {
            if (GUI_2D.Instance.tappedObject == c.btn)
            {
                c.OnBtn();
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            }
        });
    }

    /// <summary>
    /// In turret mode only the base behaviour runs and the blocks stay as they are; otherwise the
    /// blocks and the input eater are hidden, and the mission data is moved to the parent's
    /// position when one is given.
    /// </summary>
    public override void SetStartGame(Transform parent = null)
    {
        base.SetStartGame(parent);

        if (gm.IsTurretMode)
            return;

        compHeader.go.SetActive(false);
        compRecommendations.go.SetActive(false);
        compRequirements.go.SetActive(false);
        compWhatToDo.go.SetActive(false);
        goInputEater.SetActive(false);

        if (parent != null)
            guiMissionDatas.transform.position = parent.position;

        isStartGame = true;
    }
    #endregion // Update
}
