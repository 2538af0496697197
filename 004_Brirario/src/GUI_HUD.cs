/*
 * Drives the in-game heads-up display. Start keeps only the group for the current mode (level,
 * challenge, endurance or PvP), destroys the others, resets every gauge and then calls
 * RefreshMissions every half second. Game code pushes values through the Set methods. Many of them
 * cache the last shown value and a time stamp, so labels and materials are rewritten only on
 * change and at most every 0.07 to 0.15 s. Update polls touches on the pause, turret and weapon
 * buttons, blinks the low fuel and armor warnings and animates the combo label. Mission and
 * extra-score pop-ups and the PvP intro run as coroutines, and in PvP the periodic refresh
 * advances a recorded or simulated opponent score instead of the mission rows. InitLevel must be
 * called before Start, because Start reads the stored game mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_HUD : MonoBehaviour
{
    [Header("Scores")]
    public GameObject go_score;

    public TextMesh lbl_score;

    public TextMesh lbl_distance;

    /// <summary>
    /// SetupPVPHUD repoints this, lbl_combo and pb_combo_time at the PvP combo widgets for combo
    /// and score missions, so SetCombo and SetComboProgress then draw into the PvP HUD.
    /// </summary>
    public GameObject go_combo;

    public TextMesh lbl_combo;

    public GameObject go_combo_reward;

    public TextMesh lbl_combo_reward;

    public Progressbar pb_combo_time;

    [Header("Avatar")]
    public GameObject go_avatar;

    /// <summary>
    /// Prefab that is instantiated for the HUD avatar in Start and for both PvP avatars in
    /// SetupPVPHUD.
    /// </summary>
    public GUI_Avatar p_avatar_pic;

    /// <summary>
    /// Instance created in Start. SetArmor and SetArmor_IE feed it the armor ratio as its damage
    /// level.
    /// </summary>
    private GUI_Avatar avatar_pic;

    [Header("Fuel")]
    public GameObject go_fuel;

    public TextMesh lbl_fuel;

    public TextMesh lbl_low_fuel;

    /// <summary>
    /// Needs an Animation component: PlayFuelPickupAnim plays it and keeps the object active for
    /// exactly the clip length.
    /// </summary>
    public GameObject anim_fuel_pickup;

    public TextMesh lbl_fuel_pickup_value;

    public Progressbar pb_fuel;

    public MeshRenderer mr_fuel_scale;

    [Header("Armor")]
    public GameObject go_armor;

    public TextMesh lbl_armor;

    public TextMesh lbl_low_armor;

    public GameObject anim_armor_pickup;

    public TextMesh lbl_armor_pickup_value;

    public Progressbar pb_armor;

    public MeshRenderer mr_armor_scale;

    [Header("Pause")]
    public GameObject go_pause;

    public Transform btn_pause;

    [Header("Beast mode")]
    public GameObject go_beastmode;

    public GameObject go_beastmode_lock;

    public GameObject go_beastmode_active;

    public GameObject go_beastmode_passive;

    public MeshRenderer mesh_beastmode;

    public ParticleSystem ps_beastmode_active;

    public ParticleSystem ps_beastmode_collect;

    public GUI_RewardEffect pGUIRewardEffect;

    public GameObject go_beastModeActivated;

    public Animation anim_beastModeActivated;

    public ParticleSystem ps_beastmode_bigfill;

    [Header("Weapon")]
    public GameObject go_weapon;

    public Transform btn_weapon;

    public GameObject go_weapon_active;

    public GameObject go_weapon_passive;

    public MeshRenderer mesh_weapon;

    public ParticleSystem ps_weapon_push;

    public ParticleSystem ps_weapon_active;

    public TextMesh lbl_magazines;

    /// <summary>
    /// Indexed by the integer value of eWeaponCollection. Start shows only the icon whose index
    /// equals the equipped weapon's collection.
    /// </summary>
    public GameObject[] ammos;

    [Header("Mission completed")]
    public GameObject go_mission_completed;

    public Animation anim_mission_completed;

    [Header("Extra score")]
    public GameObject go_extrascore;

    public TextMesh lbl_extrascore_title;

    public TextMesh lbl_extrascore_value;

    public TextMesh lbl_extrascore_score;

    public Animation anim_extrascore;

    [Header("Missions")]
    public GameObject go_missions;

    /// <summary>
    /// This array and the title, value, completed, failed and progress-bar arrays below run in
    /// parallel and are indexed by the mission's position in the game mode's list.
    /// </summary>
    public GameObject[] goMissionParams;

    public TextMesh[] txt_missionTitles;

    public TextMesh[] txt_missionValues;

    public GameObject[] goMissionCompleted;

    public GameObject[] goMissionFailed;

    public Progressbar[] progressBars;

    [Header("Control")]
    public GameObject go_controls;

    public GameObject go_control_touch_1;

    public GameObject go_control_touch_2;

    public GameObject go_control_touch_2_left;

    public GameObject go_control_touch_2_right;

    [Header("General")]
    public GameObject go_general;

    public GameObject go_end_of_fuel;

    public GameObject go_end_of_armor;

    public GameObject go_hide_during_gameover_general;

    public ParticleSystem ps_striker_warning;

    [Header("Turret")]
    public GameObject go_turret;

    public MeshRenderer mesh_turret;

    public Transform btn_turret_fire;

    public Transform btn_turret_reload;

    public Animation anim_turret_reload;

    public TextMesh txt_turret_ammo;

    public GameObject go_killcount;

    public TextMesh lbl_killcount;

    public GameObject go_end_of_turret_completed;

    public GameObject go_end_of_turret_failed;

    public MeshRenderer pb_reload;

    public GameObject go_tt_swipe;

    public GameObject go_tt_shoot;

    public GameObject go_tt_reload;

    [Header("Level")]
    public GameObject go_level;

    public GameObject go_hide_during_gameover_level;

    [Header("Challenge")]
    public GameObject go_challenge;

    public TextMesh lbl_challenge_parameter;

    public GameObject go_end_of_challenge_completed;

    public GameObject go_hide_during_gameover_challenge;

    /// <summary>
    /// Only the first three entries are used, as challenge stars. Each is paired with the particle
    /// system at the same index in r_stars_particle.
    /// </summary>
    public List<Renderer> r_stars;

    public List<ParticleSystem> r_stars_particle;

    [Header("Endurance")]
    public GameObject go_endurance;

    public TextMesh lbl_endurance_parameter;

    public GameObject go_end_of_endurance;

    public TextMesh lbl_end_of_endurance_title;

    public GameObject go_hide_during_gameover_endurance;

    public ZZSprite spr_enduranceScore;

    [Header("PVP")]
    public GameObject go_pvp;

    public GameObject go_hide_during_gameover_pvp;

    public Transform tr_pvpMissionTitleBG;

    public TextMesh lbl_pvpMissionTitle;

    public GameObject go_pvpComboHUD;

    public GameObject go_pvpCombo;

    public TextMesh lbl_pvpCombo;

    public Progressbar pb_pvpComboTime;

    public GameObject go_pvpRanking;

    public GameObject go_pvpPlayerInfo;

    public Transform tr_pvpPlayerAvatarParent;

    public TextMesh lbl_pvpPlayerName;

    public TextMesh lbl_pvpPlayerScore;

    public TextMesh lbl_pvpPlayerScoreType;

    public TextMesh lbl_pvpPlayerRank;

    public GameObject go_pvpOpponentInfo;

    public Transform tr_pvpOpponentAvatarParent;

    public TextMesh lbl_pvpOpponentName;

    public TextMesh lbl_pvpOpponentScore;

    public TextMesh lbl_pvpOpponentScoreType;

    public TextMesh lbl_pvpOpponentRank;

    private GUI_Avatar _pvpPlayerAvatar;

    private GUI_Avatar _pvpOpponentAvatar;

    private bool _isHidedControlComponents;

    private bool _isAvatarPositionSet;

    /// <summary>
    /// The four tutorial flags are computed once in Start and cleared as soon as their tutorial is
    /// shown, so each tutorial is triggered at most once per HUD.
    /// </summary>
    private bool needWeaponTutorial;

    private bool needBeastModeTutorial;

    private bool needComboTutorial;

    private bool needTurretTutorial;

    /// <summary>
    /// Stored by InitLevel. Start, SetChallengeParameter and SetArmor read it, so it must be set
    /// before any of them runs.
    /// </summary>
    private GameMode _gm;

    private const float MAX_FUEL = 1000f;

    private const float MAX_ARMOR = 600f;

    /// <summary>
    /// The -1 sentinels in these cached values never match a real reading, so the first call of
    /// each setter always writes its label or material.
    /// </summary>
    private int _lastScore = -1;

    private int _lastDistance = -1;

    private float _lastFuel = -1f;

    private float _lastArmor = -1f;

    private int _lastCombo = -1;

    private float _lastWeaponProgress = -1f;

    private float _lastBeastmodeProgress = -1f;

    private int _lastChallengeParameter = -1;

    private int _lastEnduranceParameter = -1;

    /// <summary>
    /// Time stamps of the last accepted call. A call that comes sooner than the setter's interval
    /// is dropped, not queued.
    /// </summary>
    private float lastScoreTime;

    private float lastDistanceTime;

    private float lastEnduranceParameter;

    private float lastWeaponTime;

    private float lastComboLoseTime;

    /// <summary>
    /// A combo reward that has been shown but not yet added to the game score. It is added when the
    /// next combo loss arrives or when HideComboLose runs.
    /// </summary>
    private int scoreToAddAfterCombo;

    private bool lowFuelVisible;

    private bool lowArmorVisible;

    /// <summary>
    /// Earliest Time.time at which SetBeastModeProgress accepts another non-forced update below
    /// full.
    /// </summary>
    private float nextBeastModeTime;

    /// <summary>
    /// Phase of the combo label pop: -1 means idle, 0 to 1 is grow, 1 to 2 is shrink. SetCombo
    /// resets it to 0.
    /// </summary>
    private float comboAnimT = -1f;

    /// <summary>
    /// Localized format string filled with the remaining kilometres in RefreshMissions. It is
    /// loaded in Start.
    /// </summary>
    private string strInKM = string.Empty;

    /// <summary>
    /// Index in Input.touches of the touch that began on the turret fire button. -1 means no fire
    /// touch has begun yet.
    /// </summary>
    private int fireFingerID = -1;

    private float nextFuelTime = -1f;

    private float nextArmorTime = -1f;

    /// <summary>
    /// Number of ShowExtraScore pop-ups currently on screen. Each call waits until it drops to 0,
    /// so pop-ups play one after another.
    /// </summary>
    private int extrascore_stack;

    /// <summary>
    /// FIFO queue of mission descriptions. Its head is the pop-up currently playing in
    /// ShowMissionCompleted.
    /// </summary>
    private List<string> completedMissions = new List<string>();

    private float actualMissionCompletedTime;

    private Mission_PVP _pvpMission;

    private float _opponentPlayTime;

    private float _opponentBeastTime;

    /// <summary>
    /// Opponent simulation timings, in seconds: beast mode comes after every 25 s of cooldown, and
    /// the weapon cycle is 6 s shooting followed by 8 s reloading.
    /// </summary>
    private float _opponentBeastCooldown = 25f;

    private int _opponentBeastCount;

    private float _opponentShootTime = 6f;

    private float _opponentReloadTime = 8f;

    private float _playerScore;

    private float _opponentScore;

    private float _lastPlayerScore = -1f;

    private float _lastOpponentScore = -1f;

    /// <summary>
    /// The player starts in second place, so the first refresh with a score at least equal to the
    /// opponent's sets the colours for first.
    /// </summary>
    private int _lastPlayerRank = 2;

    /// <summary>
    /// Score colours: colorFirst marks the leader and colorSecond the trailing side in
    /// RefreshPVPHUD.
    /// </summary>
    private Color32 colorFirst = new Color32(160, 192, 96, 0xFF);

    private Color32 colorSecond = new Color32(208, 128, 128, 0xFF);

    private const string SCORE_FORMAT_INT = "0.";

    private const string SCORE_FORMAT_FLOAT = "F1";

    /// <summary>
    /// Numeric format for the stay-side scores. InitOpponentProgress sets it to one decimal for
    /// those types and to a whole number for most other types.
    /// </summary>
    private string currentScoreFormat;

    private bool _isFirstPlay;

    /// <summary>
    /// Remaining seconds the simulated opponent may spend off the scoring side in stay-side
    /// missions. It is set in InitOpponentProgress.
    /// </summary>
    private float _opponentOnWrongSideTime;

    private float _pvpTime;

    /// <summary>
    /// Candidate opponent score for this tick. CalculateOpponentProgress clamps it into the current
    /// score, and FakeOpponentProgress accumulates it separately in its default case.
    /// </summary>
    private float _opponentTempScore;

    /// <summary>
    /// Times of the last simulated kill and of the last burst of 3 or 4 kills. They space further
    /// kills in CalculateOpponentProgress.
    /// </summary>
    private float _opponentScoreTime;

    private float _opponentExplosionTime;

    /// <summary>
    /// Seconds of match time since the previous opponent update, roughly the 0.5 s RefreshMissions
    /// interval.
    /// </summary>
    private float _opponentProgressDeltaTime = 0.5f;

    private float _lastOpponentProgressTime;

    public void Start()
    {
        // The HUD object may be inactive in the scene, and it must be active for Update and
        // InvokeRepeating to run.
        base.gameObject.SetActive(true);
        this._isHidedControlComponents = false;
        Weapon equipedWeapon = GameLogic.Instance.vehicle.GetEquipedWeapon();
        // The weapon tutorial applies only in level mode, with a weapon that has magazines, when
        // its tutorial is not yet done.
        this.needWeaponTutorial = (GameLogic.Instance.gameMode.LevelMode == eLevelMode.level && equipedWeapon != null && equipedWeapon.magazines > 0 && !User.Me.IsCompletedTutorial(MenuTutorial.eID.weaponHelp));
        // Requires needWeaponTutorial to be false, so at most one of the weapon and beast mode
        // tutorials is queued per run.
        this.needBeastModeTutorial = (!this.needWeaponTutorial && GameLogic.Instance.gameMode.LevelMode == eLevelMode.level && GameLogic.Instance.vehicle.vehiclePhysics.IsBeastModeEnabled && !User.Me.IsCompletedTutorial(MenuTutorial.eID.beastmodeHelp) && !User.IsBeastmodeWatched);
        // The combo tutorial unlocks once the player's mission level in the combo tutorial tier
        // reaches the configured level id.
        this.needComboTutorial = (User.Me.GetActualmissionLevel(GameDatas.COMBO_TUTORIAL_LEVEL.tier) >= GameDatas.COMBO_TUTORIAL_LEVEL.levelID && GameLogic.Instance.gameMode.LevelMode == eLevelMode.level && !User.Me.IsCompletedTutorial(MenuTutorial.eID.combo));
        this.needTurretTutorial = (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret && !User.Me.IsCompletedTutorial(MenuTutorial.eID.turretMode));
        // The weapon button stays hidden until the weapon tutorial has been shown.
        // SetWeaponVisible also checks needWeaponTutorial.
        if (this.needWeaponTutorial)
        {
            this.SetWeaponVisible(false);
        }
        // With no weapon or no weapon data the collection is none, and the icon at that enum's
        // index, if any, is the one shown.
        eWeaponCollection eWeaponCollection = (!(equipedWeapon != null) || equipedWeapon.Datas == null) ? eWeaponCollection.none : equipedWeapon.Datas.collection;
        for (int i = 0; i < this.ammos.Length; i++)
        {
            if (this.ammos[i] != null)
            {
                this.ammos[i].SetActive(i == (int)eWeaponCollection);
            }
        }
        this.lbl_fuel.gameObject.SetActive(false);
        this.lbl_armor.gameObject.SetActive(false);
        this.go_level.SetActive(GameLogic.Instance.gameMode.LevelMode == eLevelMode.level);
        this.go_challenge.SetActive(GameLogic.Instance.gameMode.LevelMode == eLevelMode.challenge);
        this.go_endurance.SetActive(GameLogic.Instance.gameMode.LevelMode == eLevelMode.endurance);
        this.go_pvp.SetActive(GameLogic.Instance.gameMode.LevelMode == eLevelMode.pvp);
        // The score group is shown in level mode, and in endurance mode only when the run has a
        // score mission.
        this.go_score.SetActive(this._gm.LevelMode == eLevelMode.level || (this._gm.LevelMode == eLevelMode.endurance && this._gm.GetMission(Mission.eType.Score) != null));
        // Inactive mode groups are destroyed rather than kept hidden. Their fields then compare
        // equal to null, which is why HideEndOfGameComponents checks each object.
        if (!this.go_level.activeSelf)
        {
            UnityEngine.Object.Destroy(this.go_level);
        }
        if (!this.go_challenge.activeSelf)
        {
            UnityEngine.Object.Destroy(this.go_challenge);
        }
        if (!this.go_endurance.activeSelf)
        {
            UnityEngine.Object.Destroy(this.go_endurance);
        }
        if (!this.go_pvp.activeSelf)
        {
            UnityEngine.Object.Destroy(this.go_pvp);
        }
        if (this._gm.LevelMode == eLevelMode.endurance)
        {
            this.lbl_endurance_parameter.gameObject.SetActive(true);
            this.spr_enduranceScore.gameObject.SetActive(true);
            // Sprite frame 0 stands for a distance target and frame 1 for zombie kills. With
            // neither mission the icon is hidden, while the numeric label stays.
            if (this._gm.GetMission(Mission.eType.Distance) != null)
            {
                this.spr_enduranceScore.SetFrame(0);
            }
            else if (this._gm.GetMission(Mission.eType.KillZombies) != null)
            {
                this.spr_enduranceScore.SetFrame(1);
            }
            else
            {
                this.spr_enduranceScore.gameObject.SetActive(false);
            }
        }
        if (this._gm.LevelMode == eLevelMode.pvp)
        {
            this.SetupPVPHUD();
        }
        this.InitControls();
        // Resets run through the normal setters so the cached values start from real readings.
        // SetFuel and SetArmor get max 1, so their ratio is 0.
        this.SetScore(0f);
        this.SetDistance(0f);
        this.SetChallengeParameter(0f);
        this.SetFuel(0f, 1f);
        this.anim_fuel_pickup.SetActive(false);
        this.SetArmor(0f, 1f);
        this.anim_armor_pickup.SetActive(false);
        this.SetCombo(0);
        // With a weapon, the button starts full (progress 1) with its magazine count. force
        // bypasses the rate limit.
        this.SetWeaponProgress((!(equipedWeapon != null)) ? 0f : 1f, false, (!(equipedWeapon != null)) ? 0 : equipedWeapon.magazines, true);
        this.SetBeastModeProgress(0f, false, false);
        this.SetLowFuelVisible(false, true);
        this.SetLowArmorVisible(false, true);
        this.go_mission_completed.gameObject.SetActive(false);
        this.go_extrascore.SetActive(false);
        this.go_end_of_fuel.SetActive(false);
        this.go_end_of_armor.SetActive(false);
        this.go_end_of_endurance.SetActive(false);
        this.go_end_of_challenge_completed.SetActive(false);
        this.go_end_of_turret_completed.SetActive(false);
        this.go_end_of_turret_failed.SetActive(false);
        this.go_general.SetActive(true);
        // Mission rows show in level mode unless the game reports no more missions, and always in
        // turret mode.
        this.go_missions.SetActive((GameLogic.Instance.gameMode.LevelMode == eLevelMode.level && !MissionSystem.HasMissionType(Mission.eType.NoMoreMissions, -1f, -1f)) || GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret);
        this.lbl_end_of_endurance_title.SetText(GameLogic.Instance.gameMode.FailedText, eFont.Font1, true, true);
        this.go_fuel.SetActive(GameLogic.Instance.gameMode.FuelEnabled);
        // The avatar is parented under go_avatar and pushed to local z -0.2 at 95% scale.
        this.avatar_pic = UnityEngine.Object.Instantiate<GUI_Avatar>(this.p_avatar_pic, this.go_avatar.transform);
        this.avatar_pic.transform.localPosition = new Vector3(0f, 0f, -0.2f);
        this.avatar_pic.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
        this.avatar_pic.Init(User.Me.AvatarID);
        // All three rows are hidden first, and then one row per mission of the last selected level
        // is re-enabled. The loop indexes the arrays directly, so the mission count must not
        // exceed their length.
        this.goMissionParams[0].SetActive(false);
        this.goMissionParams[1].SetActive(false);
        this.goMissionParams[2].SetActive(false);
        GameMode level = MissionSystem.GetLevel(User.LastSelectedTier, User.LastSelectedLevelId);
        if (level != null && level.missions != null)
        {
            for (int j = 0; j < level.missions.Count; j++)
            {
                this.goMissionParams[j].gameObject.SetActive(true);
                this.txt_missionTitles[j].SetText(level.missions[j].ToStringShortName(), eFont.Font1, true, true);
            }
        }
        this.SetAvatarPosition();
        this.strInKM = Localization.Localize("HUD_distance_start");
        this.RefreshMissions();
        // RefreshMissions has just run once, so rows are correct immediately. After that it
        // repeats every 0.5 s from 1 s on, and in PvP it also drives the opponent score.
        base.InvokeRepeating("RefreshMissions", 1f, 0.5f);
    }

    /// <summary>
    /// Scripted turret tutorial with the arena slowed to speed 1.5: the swipe hint shows from 0 to
    /// 6 s, shoot from 7 to 10 s and reload from 15 to 21 s. Then the previous speed is restored,
    /// the tutorial is marked complete and pause returns.
    /// </summary>
    public IEnumerator TurretTutorial()
    {
        this.SetPauseButtonVisible(false);
        float ospeed = TurretArena.instance.GetSpeed();
        TurretArena.instance.SetSpeed(1.5f);
        this.go_tt_swipe.SetActive(true);
        yield return new WaitForSeconds(6f);
        this.go_tt_swipe.SetActive(false);
        yield return new WaitForSeconds(1f);
        this.go_tt_shoot.SetActive(true);
        yield return new WaitForSeconds(3f);
        this.go_tt_shoot.SetActive(false);
        yield return new WaitForSeconds(5f);
        this.go_tt_reload.SetActive(true);
        yield return new WaitForSeconds(6f);
        this.go_tt_reload.SetActive(false);
        TurretArena.instance.SetSpeed(ospeed);
        MenuTutorial.Complete(MenuTutorial.eID.turretMode, true);
        this.SetPauseButtonVisible(true);
        yield break;
    }

    protected void Update()
    {
        // tappedDownObject is compared with the pause button's Transform, so it pauses on the
        // frame the button is pressed.
        if (GUI_2D.Instance.tappedDownObject == this.btn_pause)
        {
            this.OnPause();
        }
        RaycastHit2D hit;
        for (int i = 0; i < Input.touchCount; i++)
        {
            // Each touch is converted through the GUI camera and tested with a zero-length 2D
            // raycast, so hit.transform is the collider under the finger, or null.
            hit = Physics2D.Raycast(GUI_2D.Instance.GUICamera.ScreenToWorldPoint(Input.touches[i].position), Vector2.zero);
            // If the touch at the stored fire index is no longer over any collider (the finger
            // slid off the HUD), weapons stop. i is compared as a position in Input.touches, not
            // as a finger id.
            if (hit.transform == null && i == this.fireFingerID)
            {
                GUI_2D.Instance.StartCoroutine(this.OnTurretRelease());
            }
            if (hit.transform == this.btn_turret_reload && Input.touches[i].phase == TouchPhase.Began)
            {
                GUI_2D.Instance.StartCoroutine(this.OnReloadTurret());
            }
            if (hit.transform == this.btn_turret_fire)
            {
                if (Input.touches[i].phase == TouchPhase.Began)
                {
                    GUI_2D.Instance.StartCoroutine(this.OnTurretFire());
                    this.fireFingerID = i;
                }
                // Lifting or cancelling a touch that is still on the fire button also stops the
                // weapons. A touch that ends over another collider is not caught by either check.
                if (Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled)
                {
                    GUI_2D.Instance.StartCoroutine(this.OnTurretRelease());
                }
            }
            if (hit.transform == this.btn_weapon && Input.touches[i].phase == TouchPhase.Began)
            {
                GUI_2D.Instance.StartCoroutine(this.OnWeapon());
            }
        }
        // Sine at 15 rad/s gives a blink period of about 0.42 s, visible for half of it.
        if (this.lowFuelVisible)
        {
            this.lbl_low_fuel.gameObject.SetActive(Mathf.Sin(Time.time * 15f) > 0f);
        }
        else
        {
            this.lbl_low_fuel.gameObject.SetActive(false);
        }
        if (this.lowArmorVisible)
        {
            this.lbl_low_armor.gameObject.SetActive(Mathf.Sin(Time.time * 15f) > 0f);
        }
        else
        {
            this.lbl_low_armor.gameObject.SetActive(false);
        }
        // Grow phase: comboAnimT rises 5 per second (0.2 s), and scale is 1 + asin(t) * 0.3,
        // ending near 1.47 at t=1. The clamp keeps asin in range when t overshoots.
        if (this.comboAnimT >= 0f)
        {
            if (this.comboAnimT < 1f)
            {
                this.comboAnimT += Time.deltaTime * 5f;
                float d = 1f + Mathf.Asin(Mathf.Clamp(this.comboAnimT, -1f, 1f)) * 0.3f;
                this.lbl_combo.transform.localScale = new Vector3(d, d, d);
            }
            else if (this.comboAnimT < 2f)
            {
                this.comboAnimT += Time.deltaTime * 10f;
                float d2 = 1f + Mathf.Acos(Mathf.Clamp(this.comboAnimT - 1f, -1f, 1f)) * 0.3f;
                this.lbl_combo.transform.localScale = new Vector3(d2, d2, d2);
            }
            else
            {
                this.comboAnimT = -1f;
            }
        }
        if (Input.GetKeyUp(KeyCode.C))
        {
            this.SetBeastModeProgress(1f, false, true);
        }
        if (this.needTurretTutorial)
        {
            // The turret tutorial waits until 0.5 s of game time has passed and no other tutorial
            // is active. The flag is then cleared so it shows only once.
            if (GameLogic.Instance.ElapsedTime() >= 0.5f && User.Me.ActualTutorialId == MenuTutorial.eID.NONE)
            {
                User.Me.ActualTutorialId = MenuTutorial.eID.turretMode;
                MenuTutorial.ActualTutorialIdx = 0;
                MenuTutorial.Show(MenuTutorial.eID.turretMode, 0, false);
                this.needTurretTutorial = false;
            }
        }
    }

    public void InitLevel(GameMode gm)
    {
        this._gm = gm;
    }

    /// <summary>
    /// Invoked repeatedly from Start, so it returns quietly if the game logic is gone. In PvP mode
    /// it only refreshes the versus panel.
    /// </summary>
    private void RefreshMissions()
    {
        if (GameLogic.Instance == null)
        {
            return;
        }
        GameMode gameMode = GameLogic.Instance.gameMode;
        if (gameMode.LevelMode == eLevelMode.pvp)
        {
            this.RefreshPVPHUD();
            return;
        }
        if (gameMode.missions != null)
        {
            for (int i = 0; i < gameMode.missions.Count; i++)
            {
                bool flag = gameMode.IsMissionFailed(i);
                // A level completed before shows every mission as completed, failures included.
                if (gameMode.IsCompletedBefore())
                {
                    flag = false;
                }
                if (gameMode.IsMissionFinished(i) || flag || gameMode.IsCompletedBefore())
                {
                    this.goMissionCompleted[i].SetActive(!flag);
                    this.goMissionFailed[i].SetActive(flag);
                    this.txt_missionTitles[i].gameObject.SetActive(false);
                    this.txt_missionValues[i].gameObject.SetActive(false);
                    this.progressBars[i].gameObject.SetActive(false);
                }
                else
                {
                    this.goMissionCompleted[i].SetActive(false);
                    this.goMissionFailed[i].SetActive(false);
                    this.txt_missionTitles[i].gameObject.SetActive(true);
                    this.txt_missionValues[i].gameObject.SetActive(true);
                    // Missions with a distance window (maxDistance > 0) that has not started yet
                    // show the kilometres left. For example minDistance 1500 at distance 300 gives
                    // (1500 - 300) / 1000 = 1.2 in the localized format.
                    if (gameMode.missions[i].maxDistance > 0f && gameMode.missions[i].minDistance > MissionSystem.ingameParams.distance)
                    {
                        this.txt_missionValues[i].SetText((string.Format(this.strInKM, Util.FormatFloat((gameMode.missions[i].minDistance - MissionSystem.ingameParams.distance) / 1000f))), eFont.Font1, true, true);
                    }
                    else
                    {
                        this.txt_missionValues[i].SetText(MissionSystem.ToStringParamProgress(i), eFont.Font1, true, true);
                    }
                    // The bar appears only after the window's start is passed. The fill counts
                    // down: min 1000, max 3000, distance 1500 gives 1 - 0.25 = 0.75.
                    if (gameMode.missions[i].maxDistance > 0f)
                    {
                        this.progressBars[i].gameObject.SetActive(MissionSystem.ingameParams.distance > gameMode.missions[i].minDistance);
                    }
                    if (gameMode.missions[i].maxDistance <= 0f)
                    {
                        this.progressBars[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        this.progressBars[i].SetProgress(1f - Mathf.Clamp01((MissionSystem.ingameParams.distance - gameMode.missions[i].minDistance) / (gameMode.missions[i].maxDistance - gameMode.missions[i].minDistance)));
                    }
                }
            }
        }
    }

    public void InitControls()
    {
        // Both touch layouts are hidden first, so at most one matches the selected control, and
        // tilt shows neither.
        this.go_control_touch_1.SetActive(false);
        this.go_control_touch_2.SetActive(false);
        Debug.Log("User.Control = " + User.Me.Control, null);
        Vector3 localPosition = Vector3.zero;
        switch (User.Me.Control)
        {
            case eControl.touch:
                this.go_control_touch_1.SetActive(true);
                localPosition = this.go_weapon.transform.localPosition;
                // Touch layout moves the weapon button horizontally to a quarter of the screen
                // width and keeps its y and z.
                localPosition.x = CGame.GetScreenWidth(true) / 4f;
                this.go_weapon.transform.localPosition = localPosition;
                break;
            case eControl.touch2:
                this.go_control_touch_2.SetActive(true);
                // Touch-two pads are placed at viewport x 0.07 and 0.25, y 0.1, converted to world
                // space with z forced to 0. The weapon button moves to a third of the width, y
                // -230.
                localPosition = GUI_2D.Instance.GUICamera.ViewportToWorldPoint(new Vector3(0.07f, 0.1f, 1f));
                localPosition.z = 0f;
                this.go_control_touch_2_left.transform.localPosition = localPosition;
                localPosition = GUI_2D.Instance.GUICamera.ViewportToWorldPoint(new Vector3(0.25f, 0.1f, 1f));
                localPosition.z = 0f;
                this.go_control_touch_2_right.transform.localPosition = localPosition;
                this.go_weapon.transform.localPosition = new Vector3(CGame.GetScreenWidth(true) / 3f, -230f, -1f);
                break;
            case eControl.tilt:
                localPosition = this.go_weapon.transform.localPosition;
                localPosition.x = CGame.GetScreenWidth(true) / 4f;
                this.go_weapon.transform.localPosition = localPosition;
                break;
        }
    }

    public void SetControlsVisible(bool visible)
    {
        this.go_controls.SetActive(visible);
    }

    public void SetScore(float score)
    {
        // Drops calls within 0.12 s of the last accepted one. The label shows the integer part,
        // formatted as cash, and is rewritten only when that integer changes.
        if (Time.time - this.lastScoreTime < 0.12f)
        {
            return;
        }
        this.lastScoreTime = Time.time;
        if (this._lastScore != (int)score)
        {
            this._lastScore = (int)score;
            this.lbl_score.SetText(Util.FormatCash(this._lastScore, false), eFont.Font1, true, true);
        }
    }

    public void SetDistance(float distance)
    {
        if (Time.time - this.lastDistanceTime < 0.15f)
        {
            return;
        }
        this.lastDistanceTime = Time.time;
        if (this._lastDistance != (int)distance)
        {
            this._lastDistance = (int)distance;
            this.lbl_distance.SetText(Util.ToDistance((float)this._lastDistance), eFont.Font1, true, true);
            // From 20 distance units on, the first pending tutorial between weapon and beast mode
            // is shown, and only while no other tutorial is open and the game is in progress. If
            // it is not shown, it is retried on a later distance change.
            if (this._lastDistance >= 20)
            {
                if (this.needWeaponTutorial && User.Me.ActualTutorialId == MenuTutorial.eID.NONE && GameLogic.Instance.State == GameLogic.eState.inprogress)
                {
                    MenuTutorial.Show(MenuTutorial.eID.weaponHelp, 0, false);
                    this.needWeaponTutorial = false;
                }
                else if (this.needBeastModeTutorial && User.Me.ActualTutorialId == MenuTutorial.eID.NONE && GameLogic.Instance.State == GameLogic.eState.inprogress)
                {
                    MenuTutorial.Show(MenuTutorial.eID.beastmodeHelp, 0, false);
                    this.needBeastModeTutorial = false;
                }
            }
        }
    }

    public void SetChallengeParameter(float actual)
    {
        // In challenge mode the armor group is hidden on the first call, because SetArmor draws
        // challenge lives as stars.
        if (this._gm != null && this._gm.LevelMode == eLevelMode.challenge && this.go_armor != null && this.go_armor.activeSelf)
        {
            this.go_armor.SetActive(false);
        }
        if (this._lastChallengeParameter != (int)actual)
        {
            this._lastChallengeParameter = (int)actual;
            // The integer part is shown with a percent sign. There is no rate limit, only the
            // change check.
            this.lbl_challenge_parameter.SetText(this._lastChallengeParameter + "%", eFont.Font1, true, true);
        }
    }

    public void SetEnduranceParameter(string metric, float actual)
    {
        if (Time.time - this.lastEnduranceParameter < 0.15f)
        {
            return;
        }
        this.lastEnduranceParameter = Time.time;
        // metric is a format string, and its {0} receives the integer part of actual. Calls within
        // 0.15 s of the last accepted one are dropped.
        if (this._lastEnduranceParameter != (int)actual)
        {
            this._lastEnduranceParameter = (int)actual;
            this.lbl_endurance_parameter.SetText(string.Format(metric, this._lastEnduranceParameter.ToString()), eFont.Font1, true, true);
        }
    }

    public void SetKillcount(int count)
    {
        this.lbl_killcount.SetText(count.ToString(), eFont.Font1, true, true);
    }

    public void SetFuel(float fuel, float maxFuel)
    {
        // Updates are rate-limited to one per 0.1 s, but a rise in fuel always passes so pickups
        // show at once.
        if (this._lastFuel != fuel && (Time.time >= this.nextFuelTime || fuel > this._lastFuel))
        {
            this.nextFuelTime = Time.time + 0.1f;
            this._lastFuel = fuel;
            this.pb_fuel.SetProgress(Mathf.Clamp01(fuel / maxFuel));
            // The scale texture tiles once per 165 fuel units: maxFuel 1000 gives 1000 / 33 / 5,
            // about 6.06 repeats across the gauge.
            float x = maxFuel / 33f / 5f;
            this.mr_fuel_scale.material.mainTextureScale = new Vector2(x, 1f);
            this.mr_fuel_scale.material.mainTextureOffset = V2.one;
        }
    }

    private IEnumerator SetFuel_IE(float fuel, int add)
    {
        yield return this.PlayFuelPickupAnim(add);
        this._lastFuel = fuel;
        this.pb_fuel.SetProgress(Mathf.Clamp01(fuel / 1000f));
        yield break;
    }

    private IEnumerator PlayFuelPickupAnim(int fuel)
    {
        this.anim_fuel_pickup.SetActive(true);
        this.lbl_fuel_pickup_value.SetText("+" + fuel, eFont.Font1, true, true);
        this.anim_fuel_pickup.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(this.anim_fuel_pickup.GetComponent<Animation>().clip.length);
        this.anim_fuel_pickup.SetActive(false);
        yield break;
    }

    public void SetArmor(float armor, float maxArmor)
    {
        // The damage level and bar are rate-limited by nextArmorTime, unless armor rises. The
        // scale texture and challenge stars below are updated on every changed value.
        if (this._lastArmor != armor)
        {
            if (Time.time >= this.nextArmorTime || armor > this._lastArmor)
            {
                if (this.avatar_pic != null && armor > 0f)
                {
                    this.avatar_pic.SetDamageLevel(armor / maxArmor);
                }
                this._lastArmor = armor;
                this.pb_armor.SetProgress(Mathf.Clamp01(armor / maxArmor));
            }
            // One tile per 100 armor. The offset subtracts the fractional part: maxArmor 600 gives
            // scale 6 and offset 2, and 650 gives scale 6.5 and offset 1.5.
            float x = maxArmor / 10f / 10f;
            this.mr_armor_scale.material.mainTextureScale = new Vector2(x, 1f);
            this.mr_armor_scale.material.mainTextureOffset = new Vector2(2f - (x - (float)((int)x)), 1f);
            if (this._gm.LevelMode == eLevelMode.challenge)
            {
                // In challenge mode armor counts lives out of three. Any value under 3 plays the
                // star-lost sound 0.347 s later, except when maxArmor is 1, as in the reset call
                // from Start.
                if (armor < 3f && maxArmor != 1f)
                {
                    Debug.Log("armor:" + armor, null);
                    Util.CallWithDelay(0.347f, delegate
                    {
                        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.Game_Challenge_Star_Lost_01);
                    });
                }
                // Star i stays visible while i < armor, so armor 2 shows stars 0 and 1. A hidden
                // star's particle is restarted only on the call where it turns from inactive to
                // active.
                for (int i = 0; i < 3; i++)
                {
                    this.r_stars[i].gameObject.SetActive((float)i < armor);
                    bool activeSelf = this.r_stars_particle[i].gameObject.activeSelf;
                    this.r_stars_particle[i].gameObject.SetActive(!this.r_stars[i].gameObject.activeSelf);
                    if (!activeSelf && this.r_stars_particle[i].gameObject.activeSelf)
                    {
                        this.r_stars_particle[i].Stop(true);
                        this.r_stars_particle[i].Play(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless add is positive. Otherwise it waits for the "+add" pickup animation
    /// before applying the new armor, so the bar fills after the popup.
    /// </summary>
    public IEnumerator SetArmor_IE(float armor, float maxArmor, int add)
    {
        if (add > 0)
        {
            yield return this.PlayArmorPickupAnim(add);
            if (this.avatar_pic != null && armor > 0f)
            {
                this.avatar_pic.SetDamageLevel(armor / maxArmor);
            }
            this._lastArmor = armor;
            this.pb_armor.SetProgress(Mathf.Clamp01(armor / 600f));
        }
        yield break;
    }

    private IEnumerator PlayArmorPickupAnim(int armor)
    {
        this.anim_armor_pickup.SetActive(true);
        this.lbl_armor_pickup_value.SetText("+" + armor, eFont.Font1, true, true);
        this.anim_armor_pickup.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(this.anim_armor_pickup.GetComponent<Animation>().clip.length);
        this.anim_armor_pickup.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Clears the cached progress so the next SetWeaponProgress call passes the change check and
    /// redraws the button and magazine label.
    /// </summary>
    public void ResetWeaponProgress()
    {
        this._lastWeaponProgress = -1f;
    }

    public void SetWeaponProgress(float weaponProgress, bool isShooting, int magazines, bool force = false)
    {
        // Throttled to one call per 0.07 s, except forced calls or a full weapon, so reaching full
        // is never dropped.
        if (Time.time - this.lastWeaponTime < 0.07f && !force && weaponProgress < 1f)
        {
            return;
        }
        this.lastWeaponTime = Time.time;
        if (weaponProgress < 1f || magazines <= 0)
        {
            this.ps_weapon_push.Stop(true);
        }
        // The push effect runs only on a full weapon with magazines while the last selected level
        // id is 4.
        if (weaponProgress == 1f && magazines > 0 && User.LastSelectedLevelId == 4)
        {
            this.ps_weapon_push.Play(true);
        }
        if (!isShooting)
        {
            this.ps_weapon_active.Stop(true);
        }
        if (isShooting)
        {
            this.ps_weapon_active.Play(true);
        }
        // The icon and magazine label refresh only when progress differs from the cached value, so
        // a magazine change with equal progress is not redrawn.
        if (this._lastWeaponProgress != weaponProgress)
        {
            // The cover alpha is 1 - progress: 0.25 charged leaves alpha 0.75, and full clears it.
            this.mesh_weapon.material.SetFloat(ShProperties._Alpha, 1f - weaponProgress);
            this.go_weapon_active.gameObject.SetActive(weaponProgress == 1f && magazines > 0);
            this.go_weapon_passive.gameObject.SetActive(weaponProgress < 1f || magazines <= 0);
            this._lastWeaponProgress = weaponProgress;
            this.lbl_magazines.SetText(string.Empty + magazines, eFont.Font1, true, true);
        }
    }

    public void SetTurretProgress(float progress)
    {
        this.mesh_turret.material.SetFloat(ShProperties._Alpha, 1f - progress);
    }

    public void SetTurretAmmo(int numAmmo)
    {
        this.txt_turret_ammo.SetText(numAmmo.ToString(), eFont.Font1, true, true);
    }

    public void SetTurretVisible(bool visible)
    {
        this.go_turret.SetActive(visible);
    }

    public void SetWeaponVisible(bool visible)
    {
        bool flag = false;
        if (GameLogic.Instance.gameMode != null)
        {
            flag = (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret);
        }
        // The weapon button never shows in turret mode or while the weapon tutorial is still
        // pending, whatever visible is.
        this.go_weapon.gameObject.SetActive(visible && !this.needWeaponTutorial && !flag);
    }

    public void SetCombo(int combo)
    {
        if (this._lastCombo != combo)
        {
            this._lastCombo = combo;
            this.lbl_combo.SetText("x" + combo, eFont.Font1, true, true);
            // The font grows from 50 to 65 as combo goes from 0 to 100: combo 20 gives 53. Larger
            // combos extrapolate past 65.
            this.lbl_combo.fontSize = (int)Mathf.Lerp(50f, 65f, (float)combo * 0.01f);
            // For 2 s after a combo loss the container is left alone, so the reward label shown by
            // SetComboLose is not covered. A value of 0 means no loss has happened yet.
            if (this.lastComboLoseTime == 0f || Time.time - this.lastComboLoseTime > 2f)
            {
                this.go_combo.SetActive(combo > 0);
            }
            this.comboAnimT = 0f;
            // The combo tutorial fires once, at the first combo of 2 or more, when no other
            // tutorial is open and the game is in progress.
            if (combo >= 2 && this.needComboTutorial && User.Me.ActualTutorialId == MenuTutorial.eID.NONE && GameLogic.Instance.State == GameLogic.eState.inprogress)
            {
                MenuTutorial.Show(MenuTutorial.eID.combo, 0, false);
                this.needComboTutorial = false;
            }
        }
    }

    public void SetComboProgress(float pr)
    {
        this.pb_combo_time.SetProgress(Mathf.Clamp01(pr));
    }

    /// <summary>
    /// A zero score is ignored. Otherwise the reward replaces the combo for 2 s and its points are
    /// held back. Loss A (100) followed a second later by loss B (50) adds 100 immediately, and the
    /// first HideComboLose then adds 50.
    /// </summary>
    public void SetComboLose(int combo, int score, bool addScore)
    {
        if (score == 0)
        {
            return;
        }
        this.go_combo.SetActive(false);
        this.go_combo_reward.SetActive(true);
        this.lbl_combo_reward.SetText("+" + Util.FormatCash(score, false), eFont.Font1, false, true);
        this.lastComboLoseTime = Time.time;
        if (addScore)
        {
            if (this.scoreToAddAfterCombo > 0)
            {
                GameLogic.Instance.AddScore(this.scoreToAddAfterCombo);
            }
            this.scoreToAddAfterCombo = score;
        }
        else
        {
            this.scoreToAddAfterCombo = 0;
            this.lbl_score.SetText(Util.FormatCash(score, false), eFont.Font1, true, true);
        }
        base.Invoke("HideComboLose", 2f);
    }

    private void HideComboLose()
    {
        this.go_combo_reward.SetActive(false);
        // The cached combo is zeroed before SetCombo is called again with the saved value, so the
        // change check passes and the label and container are redrawn.
        int lastCombo = this._lastCombo;
        this._lastCombo = 0;
        this.SetCombo(lastCombo);
        GameLogic.Instance.AddScore(this.scoreToAddAfterCombo);
        this.scoreToAddAfterCombo = 0;
    }

    public void SetLowFuelVisible(bool visible, bool force = false)
    {
        // These only set the flag. Update does the blinking.
        if (visible != this.lowFuelVisible || force)
        {
            this.lowFuelVisible = visible;
        }
    }

    public void SetLowArmorVisible(bool visible, bool force = false)
    {
        if (visible != this.lowArmorVisible || force)
        {
            this.lowArmorVisible = visible;
        }
    }

    public void PlayBeastModeAddEffect(float beastModeProgress, Vector3 pos)
    {
    }

    /// <summary>
    /// Progress runs from 0 to 100 here, unlike the weapon's 0 to 1. Non-forced updates below full
    /// are limited to one per 0.07 s.
    /// </summary>
    public void SetBeastModeProgress(float beastModeProgress, bool isInBeastmode, bool force = false)
    {
        if (Time.time < this.nextBeastModeTime && !force && beastModeProgress < 1f)
        {
            return;
        }
        this.nextBeastModeTime = Time.time + 0.07f;
        // The active particle object is toggled only on a change of state, so the looping effect
        // is not restarted every call.
        if (!isInBeastmode && this.ps_beastmode_active.gameObject.activeSelf)
        {
            this.ps_beastmode_active.Stop(true);
            this.ps_beastmode_active.gameObject.SetActive(false);
        }
        else if (isInBeastmode && !this.ps_beastmode_active.gameObject.activeSelf)
        {
            this.ps_beastmode_active.gameObject.SetActive(true);
            this.ps_beastmode_active.Play(true);
        }
        if (this._lastBeastmodeProgress != beastModeProgress)
        {
            // The cover alpha is 1 - progress / 100: 40 gives 0.6. The active icon shows only at
            // exactly 100.
            this.mesh_beastmode.material.SetFloat(ShProperties._Alpha, 1f - beastModeProgress * 0.01f);
            this.go_beastmode_active.gameObject.SetActive(beastModeProgress == 100f);
            this.go_beastmode_passive.gameObject.SetActive(beastModeProgress < 100f);
            // The fill burst plays on any increase, including the first call from the -1 sentinel
            // to 0.
            if (beastModeProgress - this._lastBeastmodeProgress > 0f)
            {
                this.ps_beastmode_bigfill.Play(true);
            }
            this._lastBeastmodeProgress = beastModeProgress;
        }
    }

    public void SetBeastModeVisible(bool visible)
    {
        this.go_beastmode.SetActive(visible);
    }

    public void EnableBeastMode(bool enable)
    {
        this.go_beastmode_lock.SetActive(!enable);
    }

    public IEnumerator ShowBeastModeActivated()
    {
        this.go_beastModeActivated.SetActive(true);
        this.anim_beastModeActivated.Play();
        yield return new WaitForSeconds(this.anim_beastModeActivated.clip.length);
        this.go_beastModeActivated.SetActive(false);
        yield break;
    }

    public void PlayStrikerWarning()
    {
        if (!this.ps_striker_warning.isPlaying)
        {
            this.ps_striker_warning.Play();
        }
    }

    public void HideControlComponents()
    {
        if (!this._isHidedControlComponents)
        {
            this._isHidedControlComponents = true;
        }
    }

    public void SetPauseButtonVisible(bool visible)
    {
        this.btn_pause.gameObject.SetActive(visible);
    }

    public void AddCompletedMission(string desc)
    {
        // Only the call that makes the queue length 1 starts the pop-up. Later entries wait and
        // are chained by ShowMissionCompleted. The coroutine runs on GUI_2D's instance.
        this.completedMissions.Add(desc);
        if (this.completedMissions.Count == 1)
        {
            GUI_2D.Instance.StartCoroutine(this.ShowMissionCompleted(desc));
        }
    }

    public IEnumerator ShowExtraScore(string title, int value, int score)
    {
        // This waits in 0.2 s steps while another extra-score pop-up is running, so they play one
        // after another.
        while (this.extrascore_stack > 0)
        {
            yield return new WaitForSeconds(0.2f);
        }
        this.extrascore_stack++;
        if (this.go_extrascore != null)
        {
            this.go_extrascore.SetActive(true);
        }
        if (this.lbl_extrascore_title != null)
        {
            this.lbl_extrascore_title.transform.localScale = V3.one;
            this.lbl_extrascore_title.SetText(title, eFont.Font1, true, true);
        }
        if (this.lbl_extrascore_value)
        {
            this.lbl_extrascore_value.SetText((value > 0) ? ("x" + value) : string.Empty, eFont.Font1, false, true);
        }
        if (this.lbl_extrascore_score)
        {
            this.lbl_extrascore_score.SetText(Util.FormatCash(score, false), eFont.Font1, false, true);
        }
        // If no animation is assigned the wait is zero, and the pop-up is hidden on the next
        // frame.
        float animLength = 0f;
        if (this.anim_extrascore != null)
        {
            animLength = this.anim_extrascore.clip.length;
            this.anim_extrascore.Play();
        }
        yield return new WaitForSeconds(animLength);
        if (this.go_extrascore != null)
        {
            this.go_extrascore.SetActive(false);
        }
        this.extrascore_stack--;
        yield break;
    }

    private IEnumerator ShowMissionCompleted(string desc)
    {
        this.actualMissionCompletedTime = 0f;
        this.go_mission_completed.gameObject.SetActive(true);
        this.anim_mission_completed.Play();
        float length = this.anim_mission_completed.clip.length;
        yield return new WaitForSeconds(length);
        this.go_mission_completed.gameObject.SetActive(false);
        // This removes only the first matching entry, so a duplicate description produces a second
        // pop-up.
        if (this.completedMissions.Contains(desc))
        {
            this.completedMissions.Remove(desc);
        }
        // The this != null check uses Unity's destroyed-object equality, which stops the chain
        // once the HUD is destroyed, because the coroutine runs on GUI_2D's instance.
        if (this.completedMissions.Count > 0 && this != null)
        {
            GUI_2D.Instance.StartCoroutine(this.ShowMissionCompleted(this.completedMissions[0]));
        }
        yield break;
    }

    /// <summary>
    /// b hides or shows the in-game groups. x picks the end panel: 0 fuel, 1 armor, 2 endurance, 3
    /// challenge completed, 5 turret failed. Other values, including the default -1, hide them all.
    /// </summary>
    public void HideEndOfGameComponents(bool b, int x = -1)
    {
        if (this.go_hide_during_gameover_general != null)
        {
            this.go_hide_during_gameover_general.SetActive(!b);
        }
        if (this.go_hide_during_gameover_level != null)
        {
            this.go_hide_during_gameover_level.SetActive(!b);
        }
        if (this.go_hide_during_gameover_endurance != null)
        {
            this.go_hide_during_gameover_endurance.SetActive(!b);
        }
        if (this.go_hide_during_gameover_challenge != null)
        {
            this.go_hide_during_gameover_challenge.SetActive(!b);
        }
        if (this.go_end_of_fuel != null)
        {
            this.go_end_of_fuel.SetActive(x == 0);
        }
        if (this.go_end_of_armor != null)
        {
            this.go_end_of_armor.SetActive(x == 1);
        }
        if (this.go_end_of_endurance != null)
        {
            this.go_end_of_endurance.SetActive(x == 2);
        }
        if (this.go_end_of_challenge_completed != null)
        {
            this.go_end_of_challenge_completed.SetActive(x == 3);
        }
        if (this.go_end_of_turret_failed != null)
        {
            this.go_end_of_turret_failed.SetActive(x == 5);
        }
    }

    /// <summary>
    /// In modes other than level and turret, the avatar and pause button are moved up 100 units.
    /// Resume calls this again, but the shift is applied only once.
    /// </summary>
    private void SetAvatarPosition()
    {
        if (!this._isAvatarPositionSet && GameLogic.Instance.gameMode.LevelMode != eLevelMode.level && GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret)
        {
            this._isAvatarPositionSet = true;
            Vector3 position = this.go_avatar.transform.position;
            position.y += 100f;
            this.go_avatar.transform.position = position;
            position = this.go_pause.transform.position;
            position.y += 100f;
            this.go_pause.transform.position = position;
        }
    }

    public void Resume()
    {
        // Reactivates the HUD after a pause. SetAvatarPosition will not shift the avatar a second
        // time.
        base.gameObject.SetActive(true);
        this.SetAvatarPosition();
    }

    public void OnPause()
    {
        // Pausing is ignored while an in-game tutorial panel is open.
        if (GUI_2D.Instance.Get<GUI_TutorialIngame>() != null)
        {
            return;
        }
        GameLogic.Instance.ChangeState(GameLogic.eState.paused);
    }

    public IEnumerator OnBeastMode(bool forceMode = false)
    {
        // Beast mode may start when no tutorial panel is open, or when the open panel is the beast
        // mode tutorial itself.
        bool flag = (GUI_2D.Instance.Get<GUI_TutorialIngame>() != null && User.Me.ActualTutorialId == MenuTutorial.eID.beastmodeHelp) || GUI_2D.Instance.Get<GUI_TutorialIngame>() == null;
        if (flag)
        {
            // It needs a full bar (cached progress of 100 or more) unless forceMode is set.
            // Starting it also completes the beast mode tutorial and turns off its vehicle-side
            // flag.
            if (this._lastBeastmodeProgress >= 100f || forceMode)
            {
                GameLogic.Instance.vehicle.vehiclePhysics.StartBeastMode(true);
                this.needBeastModeTutorial = false;
                MenuTutorial.Complete(MenuTutorial.eID.beastmodeHelp, true);
                GameLogic.Instance.vehicle.vehiclePhysics.SetBestmodeTutorial(false);
            }
        }
        yield break;
    }

    public IEnumerator OnWeapon()
    {
        if (!GameLogic.Instance.vehicle.IsWeaponEnabledToShoot())
        {
            yield break;
        }
        // Same gating as OnBeastMode: shooting is allowed with no tutorial panel open, or with the
        // weapon tutorial's own panel open.
        bool enableShooting = (GUI_2D.Instance.Get<GUI_TutorialIngame>() != null && User.Me.ActualTutorialId == MenuTutorial.eID.weaponHelp) || GUI_2D.Instance.Get<GUI_TutorialIngame>() == null;
        if (enableShooting)
        {
            MissionSystem.OnEvent(Mission.eType.DontUseWeapon, -1f, true, false);
            // With the weapon tutorial panel open, this waits for its OnOk coroutine to finish
            // before firing, so the panel closes first.
            if (GUI_2D.Instance.Get<GUI_TutorialIngame>() != null && User.Me.ActualTutorialId == MenuTutorial.eID.weaponHelp)
            {
                yield return GUI_2D.Instance.Get<GUI_TutorialIngame>().OnOk();
            }
            GameLogic.Instance.vehicle.FireWeapons();
            GameLogic.Instance.usedWeaponThisRound = true;
            this.needWeaponTutorial = false;
            MenuTutorial.Complete(MenuTutorial.eID.weaponHelp, true);
        }
        yield break;
    }

    private IEnumerator OnTurretFire()
    {
        // Firing reports the DontUseWeapon mission event and hides the shoot hint of the turret
        // tutorial.
        MissionSystem.OnEvent(Mission.eType.DontUseWeapon, -1f, true, false);
        GameLogic.Instance.vehicle.FireWeapons();
        GameLogic.Instance.usedWeaponThisRound = true;
        if (this.go_tt_shoot != null)
        {
            this.go_tt_shoot.SetActive(false);
        }
        yield break;
    }

    private IEnumerator OnTurretRelease()
    {
        GameLogic.Instance.vehicle.StopWeapons();
        yield break;
    }

    private IEnumerator OnReloadTurret()
    {
        GameLogic.Instance.vehicle.ReloadWeapons();
        if (this.go_tt_reload != null)
        {
            this.go_tt_reload.SetActive(false);
        }
        yield break;
    }

    public void StartReloadingAnim()
    {
        // The reload bar cover starts at alpha 0. SetReloadCooldown then sets alpha to 1 -
        // coolDown, so 0.3 gives 0.7.
        this.anim_turret_reload.Play();
        this.pb_reload.enabled = true;
        this.pb_reload.material.SetFloat(ShProperties._Alpha, 0f);
    }

    public void StopReloadingAnim()
    {
        this.anim_turret_reload.Stop();
        // Stopping the animation leaves its last pose, so the animated object's first child is
        // hidden explicitly.
        this.anim_turret_reload.transform.GetChild(0).gameObject.SetActive(false);
        this.pb_reload.enabled = false;
    }

    public void SetReloadCooldown(float coolDown)
    {
        this.pb_reload.material.SetFloat(ShProperties._Alpha, 1f - coolDown);
    }

    private void SetupPVPHUD()
    {
        this.lbl_pvpPlayerName.SetText(User.Me.GetFullName(), eFont.Font1, true, true);
        this.lbl_pvpPlayerScore.SetText("0", eFont.Font1, true, true);
        this._pvpPlayerAvatar = UnityEngine.Object.Instantiate<GUI_Avatar>(this.p_avatar_pic, this.tr_pvpPlayerAvatarParent);
        this._pvpPlayerAvatar.transform.localPosition = V3.zero;
        this._pvpPlayerAvatar.transform.localScale = new Vector3(1.35f, 1.35f, 1f);
        this._pvpPlayerAvatar.Init(User.Me.AvatarID);
        this.lbl_pvpOpponentName.SetText(PvPManager.selectedOpponent.GetFullName(), eFont.Font1, true, true);
        this.lbl_pvpOpponentScore.SetText("0", eFont.Font1, true, true);
        this._pvpOpponentAvatar = UnityEngine.Object.Instantiate<GUI_Avatar>(this.p_avatar_pic, this.tr_pvpOpponentAvatarParent);
        this._pvpOpponentAvatar.transform.localPosition = V3.zero;
        this._pvpOpponentAvatar.transform.localScale = new Vector3(1.35f, 1.35f, 1f);
        this._pvpOpponentAvatar.Init(PvPManager.selectedOpponent.AvatarID);
        Mission_PVP.eType type = PvPManager.gameMode.mission.type;
        this.go_pvpComboHUD.SetActive(type == Mission_PVP.eType.Combo || type == Mission_PVP.eType.Score);
        // For combo and score missions the main combo fields are repointed at the PvP widgets, so
        // the combo setters update the versus HUD from then on.
        if (type == Mission_PVP.eType.Combo || type == Mission_PVP.eType.Score)
        {
            this.go_combo = this.go_pvpCombo;
            this.lbl_combo = this.lbl_pvpCombo;
            this.pb_combo_time = this.pb_pvpComboTime;
        }
        this.lbl_pvpPlayerScoreType.SetText(PvPManager.gameMode.mission.GetParamString(), eFont.Font1, true, true);
        this.lbl_pvpOpponentScoreType.SetText(PvPManager.gameMode.mission.GetParamString(), eFont.Font1, true, true);
        this._pvpMission = PvPManager.gameMode.mission;
        if (GameLogic.Instance.p2vehicle != null)
        {
            Vehicle p2vehicle = GameLogic.Instance.p2vehicle;
            // With a second vehicle, the opponent's play time is its fuel divided by fuel use per
            // second. Otherwise it is a random 30 to 74 whole seconds, with 5 to 7 s of beast
            // mode.
            this._opponentPlayTime = p2vehicle.maxFuel / GameDatas.FUEL_CONSUMPTION_PER_SEC;
            this._opponentBeastTime = p2vehicle._extraBeastModeTime;
        }
        else
        {
            this._opponentPlayTime = (float)UnityEngine.Random.Range(30, 75);
            this._opponentBeastTime = UnityEngine.Random.Range(5f, 7f);
        }
        // Each full 25 s cooldown grants one beast period that adds to play time: 60 s with 6 s
        // beast gives 2 periods and 72 s in total.
        this._opponentBeastCount = (int)(this._opponentPlayTime / this._opponentBeastCooldown);
        this._opponentPlayTime += this._opponentBeastTime * (float)this._opponentBeastCount;
        this.InitOpponentProgress();
        this.go_pause.SetActive(false);
        this._isFirstPlay = PvPManager.gameMode.tournamentData.IsFirstPlay;
    }

    private void RefreshPVPHUD()
    {
        // On the first play of a tournament the opponent score follows the player's own. Otherwise
        // it comes from a recorded timeline or from the simulation.
        if (this._isFirstPlay)
        {
            this.FakeOpponentProgress();
        }
        else
        {
            this.CalculateOpponentProgress();
        }
        if (this._lastPlayerScore != this._pvpMission.current)
        {
            this.SetFormattedScore(this.lbl_pvpPlayerScore, this._pvpMission.current);
            this._lastPlayerScore = this._pvpMission.current;
        }
        if (this._lastOpponentScore != this._opponentScore)
        {
            this.SetFormattedScore(this.lbl_pvpOpponentScore, this._opponentScore);
            this._lastOpponentScore = this._opponentScore;
        }
        // The ranks swap colours only on a change of lead. Ties go to the player, because the
        // opponent must be strictly ahead to take first.
        if (this._lastPlayerRank == 1 && this._opponentScore > this._lastPlayerScore)
        {
            this._lastPlayerRank = 2;
            this.lbl_pvpPlayerScore.color = this.colorSecond;
            this.lbl_pvpOpponentScore.color = this.colorFirst;
        }
        if (this._lastPlayerRank == 2 && this._opponentScore <= this._lastPlayerScore)
        {
            this._lastPlayerRank = 1;
            this.lbl_pvpPlayerScore.color = this.colorFirst;
            this.lbl_pvpOpponentScore.color = this.colorSecond;
        }
    }

    private void SetFormattedScore(TextMesh textMesh, float score)
    {
        switch (this._pvpMission.type)
        {
            case Mission_PVP.eType.Distance:
                textMesh.SetText(Util.ToDistance(score), eFont.Font1, true, true);
                break;
            case Mission_PVP.eType.StayRightLongest:
            case Mission_PVP.eType.StayLeftLongest:
                textMesh.SetText(score.ToString(this.currentScoreFormat), eFont.Font1, true, true);
                break;
            default:
                textMesh.SetText(Util.FormatCash((int)score, false), eFont.Font1, true, true);
                break;
        }
    }

    public IEnumerator ShowPVPMission()
    {
        Vector3 pvpPosMe = this.go_pvpPlayerInfo.transform.position;
        Vector3 pvpPosOpp = this.go_pvpOpponentInfo.transform.position;
        this.go_pvpPlayerInfo.transform.position = new Vector3(-10000f, 0f, 0f);
        this.go_pvpOpponentInfo.transform.position = new Vector3(10000f, 0f, 0f);
        this.go_pvpRanking.SetActive(false);
        this.go_hide_during_gameover_general.SetActive(false);
        this.lbl_pvpMissionTitle.SetText(PvPManager.gameMode.mission.GetName(true), eFont.Font1, true, true);
        yield return new WaitForSeconds(2.5f);
        GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayAnim(this.tr_pvpMissionTitleBG.gameObject, this.tr_pvpMissionTitleBG.position, new Vector3(0f, CGame.GetScreenHeight() * 0.5f + 200f, 0f), 10f, Space.World));
        yield return GUIAnimation.PlayScale(this.tr_pvpMissionTitleBG.gameObject, V3.one, new Vector3(0.75f, 0.75f, 1f), 10f);
        GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShake(this.tr_pvpMissionTitleBG.gameObject, 5f, 10f));
        this.go_hide_during_gameover_general.SetActive(true);
        this.go_pvpRanking.SetActive(true);
        GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayAnim(this.go_pvpPlayerInfo, pvpPosMe + V3.left * 200f, pvpPosMe, 5f, Space.World));
        yield return GUIAnimation.PlayAnim(this.go_pvpOpponentInfo, pvpPosOpp + V3.right * 200f, pvpPosOpp, 5f, Space.World);
        GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShake(this.go_pvpPlayerInfo, 5f, 10f));
        GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShake(this.go_pvpOpponentInfo, 5f, 10f));
        yield break;
    }

    /// <summary>
    /// Repeating cycle of 25 s cooldown followed by beast time. With 6 s of beast, times 25 to 31
    /// and 56 to 62 return true, and 40 returns false.
    /// </summary>
    private bool IsOpponentInBeastMode(float time)
    {
        while (time > 0f)
        {
            time -= this._opponentBeastCooldown;
            if (time >= 0f && time <= this._opponentBeastTime)
            {
                return true;
            }
            time -= this._opponentBeastTime;
        }
        return false;
    }

    /// <summary>
    /// After a 4 s start delay, cycles of 6 s shooting and 8 s reloading repeat every 14 s:
    /// shooting just after 4 up to 10 s, then just after 18 up to 24 s.
    /// </summary>
    private bool IsOpponentShooting(float time)
    {
        time -= 4f;
        while (time > 0f)
        {
            if (time >= 0f && time <= this._opponentShootTime)
            {
                return true;
            }
            time -= this._opponentShootTime + this._opponentReloadTime;
        }
        return false;
    }

    private void InitOpponentProgress()
    {
        float missionScore = PvPManager.selectedOpponent.MissionScore;
        switch (this._pvpMission.type)
        {
            case Mission_PVP.eType.Combo:
                this.currentScoreFormat = "0.";
                break;
            case Mission_PVP.eType.Distance:
                this.currentScoreFormat = "F1";
                break;
            case Mission_PVP.eType.Jump:
                this.currentScoreFormat = "0.";
                break;
            case Mission_PVP.eType.KillLeftSide:
                this.currentScoreFormat = "0.";
                break;
            case Mission_PVP.eType.KillRightSide:
                this.currentScoreFormat = "0.";
                break;
            case Mission_PVP.eType.KillZombies:
                this.currentScoreFormat = "0.";
                break;
            case Mission_PVP.eType.Score:
                this.currentScoreFormat = "0.";
                break;
            case Mission_PVP.eType.DestroyExplosives:
                this.currentScoreFormat = "0.";
                break;
            case Mission_PVP.eType.ShootZombies:
                this.currentScoreFormat = "0.";
                break;
            case Mission_PVP.eType.StayRightLongest:
            case Mission_PVP.eType.StayLeftLongest:
                // Play time is raised to at least 1.15 times the target, and the surplus is the
                // time allowed off side: target 40 gives at least 46 s and 6 s off side.
                if (this._opponentPlayTime < missionScore * 1.15f)
                {
                    this._opponentPlayTime = missionScore * 1.15f;
                }
                this._opponentOnWrongSideTime = this._opponentPlayTime - missionScore;
                this.currentScoreFormat = "F1";
                break;
        }
    }

    private void CalculateOpponentProgress()
    {
        // Match time excludes the first 4.5 s of elapsed time and never goes below 0. The delta
        // since the previous refresh scales the rate-based cases.
        this._pvpTime = Mathf.Max(GameLogic.Instance.ElapsedTime() - 4.5f, 0f);
        this._opponentProgressDeltaTime = this._pvpTime - this._lastOpponentProgressTime;
        this._lastOpponentProgressTime = this._pvpTime;
        if (PvPManager.selectedOpponent.timeline != null)
        {
            // A recorded timeline is replayed at the current match time, scaled by WinningHelper.
            // This branch skips the clamp applied to the simulated cases.
            this._opponentScore = PvPManager.selectedOpponent.timeline.GetScoreByTime(this._pvpTime) * PvPManager.selectedOpponent.WinningHelper;
        }
        else
        {
            switch (this._pvpMission.type)
            {
                case Mission_PVP.eType.Combo:
                    // This uses the target score as the duration in seconds, so a target of 30 is
                    // reached after 30 s at one point per second.
                    this._opponentTempScore = (float)((int)Mathf.Lerp(0f, PvPManager.selectedOpponent.MissionScore, Mathf.Clamp01(this._pvpTime / PvPManager.selectedOpponent.MissionScore)));
                    break;
                case Mission_PVP.eType.Distance:
                    // Rate is target / play time, times 0.9 or 1.2 in beast mode, clamped to 55 to
                    // 125 per second. For 4000 over 60 s that gives 60, so a 0.5 s tick adds 30.
                    this._opponentTempScore = this._opponentScore + this._opponentProgressDeltaTime * Mathf.Clamp(PvPManager.selectedOpponent.MissionScore / this._opponentPlayTime * ((!this.IsOpponentInBeastMode(this._pvpTime)) ? 0.9f : 1.2f), 55f, 125f);
                    break;
                case Mission_PVP.eType.Score:
                    this._opponentTempScore = this._opponentScore + this._opponentProgressDeltaTime * Mathf.Clamp(PvPManager.selectedOpponent.MissionScore / this._opponentPlayTime * ((!this.IsOpponentInBeastMode(this._pvpTime)) ? 0.9f : 1.2f), 900f, 2250f);
                    break;
                case Mission_PVP.eType.Jump:
                    this._opponentTempScore = (float)((int)Mathf.Lerp(0f, PvPManager.selectedOpponent.MissionScore, Mathf.Clamp01(this._pvpTime / this._opponentPlayTime)));
                    break;
                case Mission_PVP.eType.KillZombies:
                case Mission_PVP.eType.KillLeftSide:
                case Mission_PVP.eType.KillRightSide:
                    // A kill every 1 s in beast mode and every 1.5 s otherwise. When 5 s (beast)
                    // or 15 s have passed since the last burst, that kill becomes a burst of 3 or
                    // 4.
                    if (this.IsOpponentInBeastMode(this._pvpTime))
                    {
                        if (this._pvpTime > this._opponentScoreTime + 1f)
                        {
                            if (this._pvpTime > this._opponentExplosionTime + 5f)
                            {
                                this._opponentTempScore = this._opponentScore + (float)UnityEngine.Random.Range(3, 5);
                                this._opponentExplosionTime = this._pvpTime;
                            }
                            else
                            {
                                this._opponentTempScore = this._opponentScore + 1f;
                            }
                            this._opponentScoreTime = this._pvpTime;
                        }
                    }
                    else if (this._pvpTime > this._opponentScoreTime + 1.5f)
                    {
                        if (this._pvpTime > this._opponentExplosionTime + 15f)
                        {
                            this._opponentTempScore = this._opponentScore + (float)UnityEngine.Random.Range(3, 5);
                            this._opponentExplosionTime = this._pvpTime;
                        }
                        else
                        {
                            this._opponentTempScore = this._opponentScore + 1f;
                        }
                        this._opponentScoreTime = this._pvpTime;
                    }
                    break;
                case Mission_PVP.eType.DestroyExplosives:
                    if (this._pvpTime > this._opponentScoreTime + 0.6f && this.IsOpponentShooting(this._pvpTime))
                    {
                        this._opponentTempScore = (float)((int)(this._opponentScore + 1f));
                        this._opponentScoreTime = this._pvpTime;
                    }
                    this._opponentTempScore = (float)((int)Mathf.Lerp(0f, PvPManager.selectedOpponent.MissionScore, Mathf.Clamp01(this._pvpTime / this._opponentPlayTime)));
                    break;
                case Mission_PVP.eType.ShootZombies:
                    if (this._pvpTime > this._opponentScoreTime + 0.6f && this.IsOpponentShooting(this._pvpTime))
                    {
                        this._opponentTempScore = this._opponentScore + 1f;
                        this._opponentScoreTime = this._pvpTime;
                    }
                    break;
                case Mission_PVP.eType.StayRightLongest:
                case Mission_PVP.eType.StayLeftLongest:
                    // While off-side time remains, each tick has a 15% chance to spend its delta
                    // off side with no gain. Otherwise the delta is added as score.
                    if (this._opponentOnWrongSideTime > this._opponentProgressDeltaTime && UnityEngine.Random.Range(0f, 100f) < 15f)
                    {
                        this._opponentTempScore = this._opponentScore;
                        this._opponentOnWrongSideTime -= this._opponentProgressDeltaTime;
                    }
                    else
                    {
                        this._opponentTempScore = this._opponentScore + this._opponentProgressDeltaTime;
                    }
                    break;
            }
            // The clamp keeps the simulated score from ever decreasing or exceeding the target. A
            // tick that leaves the temp unchanged keeps the current score.
            this._opponentScore = Mathf.Clamp(this._opponentTempScore, this._opponentScore, PvPManager.selectedOpponent.MissionScore);
        }
    }

    private void FakeOpponentProgress()
    {
        this._pvpTime = Mathf.Max(GameLogic.Instance.ElapsedTime() - 4.5f, 0f);
        this._opponentProgressDeltaTime = this._pvpTime - this._lastOpponentProgressTime;
        this._lastOpponentProgressTime = this._pvpTime;
        switch (this._pvpMission.type)
        {
            case Mission_PVP.eType.Distance:
            case Mission_PVP.eType.Score:
                // The opponent trails the player by a ratio that rises from 0.85 to 0.95 over play
                // time: a player at 1000 halfway through shows 900.
                this._opponentScore = (float)((int)(this._pvpMission.current * Mathf.Lerp(0.85f, 0.95f, Mathf.Clamp01(this._pvpTime / this._opponentPlayTime))));
                break;
            case Mission_PVP.eType.StayRightLongest:
            case Mission_PVP.eType.StayLeftLongest:
                // It gains the delta only while the player is ahead by more than the delta, and
                // then on 85% of ticks, so it stays behind.
                if (this._pvpMission.current > this._opponentScore + this._opponentProgressDeltaTime)
                {
                    if (UnityEngine.Random.Range(0f, 100f) > 15f)
                    {
                        this._opponentScore += this._opponentProgressDeltaTime;
                    }
                }
                break;
            default:
                // The temp closes 5% of the gap to the player each tick, and the shown score is
                // capped at 85% of the player's: player 100 from 0 gives 5.
                this._opponentTempScore += (this._pvpMission.current - this._opponentScore) * 0.05f;
                this._opponentScore = (float)((int)Mathf.Min(this._opponentTempScore, this._pvpMission.current * 0.85f));
                break;
        }
    }

    /// <summary>
    /// Returns the current opponent score, from whichever progress path ran last.
    /// </summary>
    public float GetOpponentFakeScore()
    {
        return this._opponentScore;
    }
}
