/*
 * Pre-game screen for one turret level. Show takes a tier and a level id, looks up the GMTurret
 * through MissionSystem, and fills the labels, background texture, energy cost and mission rows.
 * It may show a video interstitial before input is enabled. Update turns button taps into
 * coroutines run on GUI_2D. OnStart checks the connection, vehicle, weapon and energy, pays the
 * energy cost, reports play events and starts the game. The isStarted flag, set before the game
 * starts, tells OnDestroy whether to keep or destroy the GameLogic object.
 */
using UnityEngine;
using System.Collections;

public class GUI_StartGame_Turret : GUI_TabPage
{
    #region ATTRIBUTES
    [Header("Navigation")]
    public Transform btn_back;
    public TextMesh lblNavigation;

    public Transform go_start;

    public Transform btn_start;
    public TextMesh lblEnergy;
    public GameObject goEnergyParticle;

    [Header("Turret")]
    public TextMesh lblName;
    public MeshRenderer bgr_image;
    /// <summary>
    /// Fixed pool of mission rows. Only as many are shown as the level has missions.
    /// </summary>
    public MissionElementTurret[] missions;

    [Header("Debug")]
    public Transform btn_debugWin1;
    public Transform btn_debugWin2;
    public Transform btn_debugWin3;
    #endregion

    private eTier _tier;
    private int _gmId;
    private GMTurret _gm;
    /// <summary>
    /// True once a start has gone through. It blocks a second OnStart and keeps OnDestroy from
    /// removing GameLogic.
    /// </summary>
    private bool isStarted;

    public GameMode GetGameMode()
    {
        return _gm;
    }

    #region GUI_TabPage
    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        // Input stays off for the whole setup and any ad. It is switched on only after the
        // interstitial call.
        inputEnabled = false;
        OnCloseAction = OnBack;

        // values[0] must be an eTier and values[1] a boxed int. Otherwise the casts throw, as does
        // the lookup cast if the level is not a GMTurret.
        _tier = (eTier)values[0];
        _gmId = (int)values[1];
        _gm = (GMTurret)MissionSystem.GetLevel(_tier, _gmId);

        lblNavigation.SetText(RC4.Localize("MAINMENU_turret") + " / " + _gm.Name);
        goEnergyParticle.SetActive(false);

        lblName.SetText(_gm.Name);
        bgr_image.material.mainTexture = Resources.Load<Texture2D>(_gm.GetTexturePath());

        RefreshEnergy();
        RefreshMissions();

        yield return base.Show(values);

        inputEnabled = false;
        // Input is cleared again after base.Show, so nothing can be tapped between the page
        // appearing and the ad decision.
        if (PluginManager.ads.NeedToShowVideoInterstitial())
        {
            PluginManager.ads.ShowVideoInterstitial();
        }

        inputEnabled = true;

        MenuTutorial.Show(MenuTutorial.eID.playAfterTurret, 0);
        MenuTutorial.Show(MenuTutorial.eID.showGameModeTurret, 3);

        btn_debugWin1.gameObject.SetActive(false);
        btn_debugWin2.gameObject.SetActive(false);
        btn_debugWin3.gameObject.SetActive(false);
    }

    public override void OnReactivate()
    {
        base.OnReactivate();

        // CheckVehicle is started on GUI_2D without being awaited. RefreshAfterUpgrade therefore
        // runs while that coroutine may still be in progress.
        if (_gm != null)
        {
            GUI_2D.Instance.StartCoroutine(User.Me.CheckVehicle(_gm));
        }

        User.Me.CheckWeapon();

        RefreshAfterUpgrade();
    }
    public override void Refresh()
    {
        base.Refresh();

        // A pending level-up abandons this screen: it closes the events screen, destroys the game
        // logic, shows loading and switches to the garage level. The labels are still refreshed
        // afterwards.
        if (MissionSystem.needToHandleLevelUp)
        {
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Events>());
            CGame.Instance.DestroyGamelogic();
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Loading>());
            CGame.SetLevel(eLevel.Garage);
        }

        RefreshEnergy();
        RefreshMissions();
    }

    public void RefreshEnergy()
    {
        if (_gm != null)
        {
            // The label is "x" followed by the formatted turret energy cost, coloured through
            // EnergySystem for the turret tier.
            lblEnergy.SetText(EnergySystem.Colorize("x" + Util.FormatCash(_gm.Energy), eTier.gm_turret));
        }
    }

    public void RefreshAfterUpgrade()
    {
        Refresh();

        if (GameLogic.Instance != null)
        {
            GameLogic.Instance.RefreshVehicle();
        }
    }

    public void RefreshMissions()
    {
        if (_gm != null)
        {
            // Example: with 3 rows and 2 missions, rows 0 and 1 are shown and refreshed with their
            // index, and row 2 is hidden. A null mission list hides every row.
            for (int i = 0; i < missions.Length; ++i)
            {
                if (_gm.missions != null && i < _gm.missions.Count)
                {
                    missions[i].gameObject.SetActive(true);
                    missions[i].Refresh(_gm, i);
                }
                else
                {
                    missions[i].gameObject.SetActive(false);
                }
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        // Taps only count while input is enabled. Each action runs as a coroutine on GUI_2D rather
        // than on this page.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_start)
            {
                GUI_2D.Instance.StartCoroutine(OnStart());
            }
            else if (GUI_2D.Instance.tappedObject == btn_back)
            {
                GUI_2D.Instance.StartCoroutine(OnBack());
            }
            else if (GUI_2D.Instance.tappedObject == btn_debugWin1)
            {
                GUI_2D.Instance.StartCoroutine(OnDebugWin(1));
            }
            else if (GUI_2D.Instance.tappedObject == btn_debugWin2)
            {
                GUI_2D.Instance.StartCoroutine(OnDebugWin(2));
            }
            else if (GUI_2D.Instance.tappedObject == btn_debugWin3)
            {
                GUI_2D.Instance.StartCoroutine(OnDebugWin(3));
            }
        }
    }
    #endregion
 

    #region ACTIONS
    public IEnumerator OnStart()
    {
        // Guards against double taps. Input is cleared immediately, and isStarted blocks any later
        // call once a start succeeds.
        if (!isStarted && inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_TimerTicket_Use_01);

            if (GUI_2D.Instance.NeedToCheckConnection())
            {
                yield return GUI_2D.Instance.CheckConnection();
            }
            if (_gm != null)
            {
                yield return User.Me.CheckVehicle(_gm);
            }
            User.Me.CheckWeapon();

            // Paying requires the turret energy to exist, a loaded level, and a balance of at
            // least the cost. If any of these fails, the out-of-energy branch runs.
            if (User.Energy_Turret != null && _gm != null && User.Energy_Turret.GetEnergies() >= _gm.Energy)
            {
                inputEnabled = false;
				var dict = new System.Collections.Generic.Dictionary<string, object>{
					{"Turret", "" + _gm.levelID},
					{"TierID", "" + (int) User.LastSelectedTier},
					{"LevelID", "" + User.LastSelectedLevelId},
				};
				PluginManager.analytics.TrackEvent(eEvent.PlayTurret, dict);
                // With the unlimited turret energy purchase, no energy is consumed, no particle
                // effect plays and no PlayTurret quest event is sent, but the game still starts
                // below.
                if (!User.Me.HasIAP_UnlimitedTurretEnergy)
                {
                    goEnergyParticle.SetActive(true);
                    User.Energy_Turret.ConsumeEnergy(_gm.Energy);
                    isStarted = true;
                    QuestSystem.OnEvent(Mission.eType.PlayTurret, 1);

                    if (GUI_2D.Instance.guiTopBar != null)
                    {
                        GUI_2D.Instance.guiTopBar.RefreshEnergy();
                        // The start waits until the top bar's energy-consuming animation finishes.
                        yield return GUI_2D.Instance.guiTopBar.PlayEnergyConsuming(User.Energy_Turret.Type);
                    }
                }
            }
            else
            {
                // Input is restored before the popup so the player can try again. isStarted stays
                // false, so leaving this page still destroys GameLogic.
                inputEnabled = true;
                yield return GUI_2D.Instance.ShowIE<GUI_OutOfEnergy_Popup>(_gm, User.Energy_Turret);
                yield break;
            }

            MenuTutorial.Complete(MenuTutorial.eID.showGameModeTurret);
            // The generic Play event goes to MissionSystem while an event is enabled, and to
            // QuestSystem otherwise.
            if (MissionSystem.eventEnabled)
            {
                MissionSystem.OnEvent(Mission.eType.Play, 1);
            }
            else
            {
                QuestSystem.OnEvent(Mission.eType.Play, 1);
            }
            // Set before StartGame is awaited, so if this page is destroyed while the game starts,
            // OnDestroy leaves the GameLogic object in place.
            isStarted = true;
            yield return GUI_2D.Instance.StartGame(_gm);
            isStarted = true;
        }
    }

    /// <summary>
    /// Also registered as the close action in Show. Input is cleared first, so it runs at most once
    /// per enabled period.
    /// </summary>
    public IEnumerator OnBack()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            MissionSystem.OnMatchCanceled();

            yield return GUI_CrossFader.Show();
            if (GUI_2D.Instance.Get<GUI_Events>() != null)
            {
                GUI_2D.Instance.Get<GUI_Events>().OnTurretBack();
            }

            // During the play-after-turret tutorial, backing out completes that step and opens the
            // map. Otherwise the events screen is shown only when no other GUI remains open.
            if (User.Me.ActualTutorialId == MenuTutorial.eID.playAfterTurret)
            {
                MenuTutorial.Complete(MenuTutorial.eID.playAfterTurret);
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnMap());
            }
            else if (GUI_2D.Instance.GetGUICount() == 0)
            {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Events>(0));
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Leaving without having started a game removes the GameLogic object, which would
        // otherwise outlive this page.
        if (!isStarted)
        {
            if (GameLogic.Instance != null)
            {
                Destroy(GameLogic.Instance.gameObject);
            }
        }
    }

    public IEnumerator OnDebugWin(int stars)
    {
        yield return null;
    }

    /// <summary>
    /// Builds a Result in which every reward, stat and best value is zero, the turret and debug
    /// completion flags are set, and armor is 1. It then re-enables input, clears isStarted and
    /// shows the turret results screen.
    /// </summary>
    IEnumerator EndTurret(GMTurret gamMode)
    {
		MissionSystem.OnEvent(Mission.eType.ReachTarget, 1);

        Result results = new Result();

        results.CashReward = 0;
        results.CashRewardVIP = 0;
        results.DoubleCashBonus = 0;
        results.CashRewardWithDoubleCoins = 0;

        results.CashReward_score = 0;
        results.CashReward_kills = 0;
        results.CashReward_collected = 0;
        results.CashReward_vehicle = 0;
        results.VehicleCashBonus = 0;

        results.GameMode = _gm;
        results.Distance = 0;
        results.Combo = 0;
        results.Kills = 0;
        results.Time = 0;
        results.Score = 0;
        results.CoinsCollected = 0;

        results.State = GameLogic.eState.turretFinished;
        results.IsJustCompleted = _gm.IsJustCompleted;
        results.IsTurretCompleted = true;
        results.IsDebugCompleted = true;
        results.ElapsedTime = 0;
        results.Armor = 1;

        results.BestScore = 0;
        results.BestDistance = 0;
        results.BestKills = 0;
        results.BestCombo = 0;

        inputEnabled = true;
        isStarted = false;

        yield return GUI_2D.Instance.ShowIE<GUI_Results_Turret>(new object[] { results });
    }
    #endregion
}
