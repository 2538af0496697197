/*
 * Runs the guild war attack popup, which sets the player's attacking battle card against one
 * defender's card before a battle. Show reads the defender's player, guild and building IDs,
 * builds both cards, shows the estimates and subscribes to GuildWarManager events. Update sends
 * button taps to coroutines and counts down the penalty for attacking the same opponent again.
 * Attack, extra attack, skip and estimate purchases show GUI_Validating and disable input, and the
 * manager's success or failure events then re-enable input or refresh the cards. A successful
 * battle simulation closes the map and this popup and starts the game with GuildManager.gameMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GUI_GuildWar_AttackPopup : GUI_Base
{
    public GameObject go_anim;

    [Header("Buttons")]
    public Transform btn_close;
    public Transform btn_change_battle_card;
    public Transform btn_sabotage;
    public Transform btn_attack;
    public Transform btn_extraattack;
    public TextMesh lbl_extraattack_value;
    public TextMesh lbl_extraattack_price;

    [Header("Infos")]
    public TextMesh lbl_player_energy;
    public TextMesh lbl_player_1_name;
    public TextMesh lbl_player_2_name;

    [Header("Battle Cards")]
    public GameObject go_player_1_battle_card_parent;
    public GameObject go_player_2_battle_card_parent;

    /// <summary>
    /// Prefab cloned once per side into the two battle card parents. The clones are kept in
    /// player1_battleCard and player2_battleCard and reused on every later refresh.
    /// </summary>
    public GUI_BattleCard_Combined pBattleCardCombined;
    GUI_BattleCard_Combined player1_battleCard;

    GUI_BattleCard_Combined player2_battleCard;

    public GUI_BattleCard_Combined Player1_battleCard {  get { return player1_battleCard; } }

    public GameObject goPlayer1_not_has_valide_vehicle;

    public GameObject goPlayer2_incognito;
    public Animation animPlayer2;

    [Header("Penalty Timer")]
    public GameObject go_penaltyTimer;
    public Transform btn_skip;
    public TextMesh lbl_penaltyTimer;
    public TextMesh lbl_skip_penalty_price;

    [Header("Estimates")]
    public TextMesh lbl_estimate_building_damage;
    public TextMesh lbl_estimate_warpoints;
    public GameObject go_estiamte_winning_change;
    public TextMesh lbl_estimate_winning_chance;
    public Transform btn_estimate_winning_chance;
    public TextMesh lbl_estimate_winning_chance_price;

    /// <summary>
    /// The local player's attacking info, refreshed from GuildWarManager.GetMyAttackingPlayerInfo
    /// each time the first card is rebuilt.
    /// </summary>
    GuildWar_PlayerInfo playerInfo;
    /// <summary>
    /// Defender identity, set only by Show when it receives at least three values, and reused by
    /// the refresh, skip and battle start code.
    /// </summary>
    int player2ID;
    int player2GuildID;
    int player2BuildingID;
    GuildWar_PlayerInfo player2Info;
    /// <summary>
    /// Local-clock moment when the same-opponent penalty ends. DateTime.MinValue means no countdown
    /// is running, and Update only ticks while it is later than that.
    /// </summary>
    DateTime nextAttackTime = DateTime.MinValue;
    TimeSpan remainingTime = TimeSpan.Zero;
    /// <summary>
    /// Seconds component last written to the timer label, so the label changes about once per
    /// second rather than every frame.
    /// </summary>
    int _lastTime = -1;

    /// <summary>
    /// True only after an estimate purchase has filled the five Battle fields below. A battle card
    /// change sets it back to false, so the labels return to question marks.
    /// </summary>
    bool isEstimateOk = false;
    int BattleBuildingDamageMin;
    int BattleBuildingDamageMax;
    long BattleWarPointsMin;
    long BattleWarPointsMax;
    int BattleChance;


    public override System.Collections.IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

        gameObject.SetActive(true);

        OnCloseAction = new dOnIEnumerator(OnClose);

        // With fewer than three values the previous defender IDs are kept. Entries 0, 1 and 2 must
        // be boxed ints, or the casts throw.
        if (values.Length > 2)
        {
            player2ID = (int)values[0];
            player2GuildID = (int)values[1];
            player2BuildingID = (int)values[2];
        }

        // Player 1 is refreshed before player2Info is reloaded, so its battle points are computed
        // against the previous defender. The block below recomputes them once both are loaded.
        RefreshPlayer1BattleCard();
        RefreshPlayer2BattleCard();

        RefreshEstimate();

        // Every show plays the highlight animation on the enemy card.
        animPlayer2.Play("GUI_Battlecard_Highlight_Enemy");

        lbl_extraattack_value.SetText(string.Format("+{0}% damage", GameDatas.GUILD_WAR_BATTLE_EXTRA_ATTACK_HP_VALUE));
        lbl_extraattack_price.SetText(Util.FormatCash(GameDatas.GUILD_WAR_BATTLE_EXTRA_ATTACK_PRICE.GetFirstItem().Value, false));

        lbl_skip_penalty_price.SetText(Util.FormatCash(GameDatas.GUILD_WAR_ATTACKING_SAME_OPPONENT_SKIP_PRICE.GetFirstItem().Value, false));

        if (playerInfo != null && player1_battleCard != null)
        {
            // The attacker's points depend on the defender and on whether the defender is
            // incognito. Only the first entry of the returned array is used on both sides.
            HPAndAPData hpAndApData1 = UserInfo.GetBattlePoints(playerInfo.BuildingID, playerInfo, player2Info, player2Info != null && player2Info.Incognito)[0];

            player1_battleCard.HpAndApData = hpAndApData1;
            player1_battleCard.SetHp(hpAndApData1.HP);
            player1_battleCard.SetAp(hpAndApData1.AP);
        }

        if (player2Info != null && player2_battleCard != null)
        {
            HPAndAPData hpAndApData2 = UserInfo.GetBattlePoints(player2Info.BuildingID, player2Info, playerInfo, false)[0];

            player2_battleCard.HpAndApData = hpAndApData2;
            player2_battleCard.SetHp(hpAndApData2.HP);
            player2_battleCard.SetAp(hpAndApData2.AP);
        }
        // Vehicles are rendered only after the base show has finished. The defender's vehicle is
        // skipped when no defender info was found.
        yield return base.Show();

        player1_battleCard.RenderVehicle();
        if (player2Info != null) player2_battleCard.RenderVehicle();


        // Each handler is removed before it is added, so showing the popup again never leaves a
        // handler subscribed twice.
        GuildWarManager.Instance.OnBattleSimArrived -= OnBattleSimArrived;
        GuildWarManager.Instance.OnBattleSimArrived += OnBattleSimArrived;

        GuildWarManager.Instance.OnBattleSimFailed -= OnBattleSimFailed;
        GuildWarManager.Instance.OnBattleSimFailed += OnBattleSimFailed;


        GuildWarManager.Instance.OnMyBattleCardChangeSuccess -= OnMyBattleCardChangeSuccess;
        GuildWarManager.Instance.OnMyBattleCardChangeSuccess += OnMyBattleCardChangeSuccess;

        GuildWarManager.Instance.OnMyBattleCardChangeFailed -= OnMyBattleCardChangeFailed;
        GuildWarManager.Instance.OnMyBattleCardChangeFailed += OnMyBattleCardChangeFailed;

        GuildWarManager.Instance.OnPlayerInfoChanged -= OnPlayerInfoChanged;
        GuildWarManager.Instance.OnPlayerInfoChanged += OnPlayerInfoChanged;

        GuildWarManager.Instance.OnRefillEnergySuccess -= OnRefillEnergySuccess;
        GuildWarManager.Instance.OnRefillEnergySuccess += OnRefillEnergySuccess;

        GuildWarManager.Instance.OnRefillEnergyFailed -= OnRefillEnergyFailed;
        GuildWarManager.Instance.OnRefillEnergyFailed += OnRefillEnergyFailed;

        GuildWarManager.Instance.OnResetAttackTimeFailed -= OnResetAttackTimeFailed;
        GuildWarManager.Instance.OnResetAttackTimeFailed += OnResetAttackTimeFailed;

        GuildWarManager.Instance.OnResetAttackTimeSuccess -= OnResetAttackTimeSuccess;
        GuildWarManager.Instance.OnResetAttackTimeSuccess += OnResetAttackTimeSuccess;

        User.Me.CheckAttackerVehicleAndWeapon(false);
        
        // Tutorial step pointing at the change card button. OnChangeBattleCard completes it.
        MenuTutorial.Show(MenuTutorial.eID.guildwar_change_attacking_vehicle, 0, false);

        // Keeps the Show coroutine alive for as long as the popup is shown.
        while (isShown)
        {
            yield return 0;
        }
    }

    protected override void Update()
    {
        base.Update();

        // Only one tapped button is handled per frame, and nothing is handled while inputEnabled
        // is false, for example during a pending server request.
        if (GUI_2D.Instance.tappedObject && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnCloseAction());
            }
            else if (GUI_2D.Instance.tappedObject == btn_attack)
            {
                GUI_2D.Instance.StartCoroutine(OnAttack());
            }
            else if (GUI_2D.Instance.tappedObject == btn_extraattack)
            {
                GUI_2D.Instance.StartCoroutine(OnExtraAttack());
            }
            else if (GUI_2D.Instance.tappedObject == btn_change_battle_card)
            {
                GUI_2D.Instance.StartCoroutine(OnChangeBattleCard());
            }
            else if (GUI_2D.Instance.tappedObject == btn_sabotage)
            {
                GUI_2D.Instance.StartCoroutine(OnSabotage());
            }
            else if (GUI_2D.Instance.tappedObject == btn_skip)
            {
                GUI_2D.Instance.StartCoroutine(OnSkip());
            }
            else if (GUI_2D.Instance.tappedObject == btn_estimate_winning_chance)
            {
                GUI_2D.Instance.StartCoroutine(OnEstimateWinningChance());
            }
        }

        if (nextAttackTime > DateTime.MinValue)
        {
            // Compared against the local DateTime.Now because RefreshPenaltyTimer has already
            // moved nextAttackTime from server time onto the local clock.
            remainingTime = nextAttackTime - DateTime.Now;
            // Seconds is the 0 to 59 component, so a change of second triggers a label update. For
            // example, 4 min 10.3 s left gives Seconds 10, and the label is rewritten when it
            // becomes 9.
            if (_lastTime != remainingTime.Seconds)
            {
                lbl_penaltyTimer.SetText(Util.ToTimeString(remainingTime.TotalSeconds));
                _lastTime = remainingTime.Seconds;

                // The end check runs only inside the once-per-second branch. Once the time is up,
                // the countdown is cleared and the attack buttons return.
                if (remainingTime.TotalSeconds <= 0)
                {
                    nextAttackTime = DateTime.MinValue;

                    go_penaltyTimer.SetActive(false);
                    btn_attack.gameObject.SetActive(true);
                    btn_extraattack.gameObject.SetActive(true);
                }
            }
        }
    }

    #region GUI_Anim
    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    public override System.Collections.IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
    }

    public override System.Collections.IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayHideAnim_TOP(go_anim);
    }
    #endregion

    /// <summary>
    /// GuildWarManager.Instance outlives the popup. Its event delegates hold references to these
    /// handlers, so they are removed here to stop calls into a destroyed popup.
    /// </summary>
    protected override void OnDestroy()
    {
        GuildWarManager.Instance.OnBattleSimArrived -= OnBattleSimArrived;
        GuildWarManager.Instance.OnBattleSimFailed -= OnBattleSimFailed;

        GuildWarManager.Instance.OnMyBattleCardChangeSuccess -= OnMyBattleCardChangeSuccess;
        GuildWarManager.Instance.OnMyBattleCardChangeFailed -= OnMyBattleCardChangeFailed;

        GuildWarManager.Instance.OnPlayerInfoChanged -= OnPlayerInfoChanged;

        GuildWarManager.Instance.OnRefillEnergySuccess -= OnRefillEnergySuccess;
        GuildWarManager.Instance.OnRefillEnergyFailed -= OnRefillEnergyFailed;

        GuildWarManager.Instance.OnResetAttackTimeSuccess -= OnResetAttackTimeSuccess;
        GuildWarManager.Instance.OnResetAttackTimeFailed -= OnResetAttackTimeFailed;


        base.OnDestroy();
    }

    private void RefreshPlayer1BattleCard()
    {
        // Can return null, in which case the card data, name and energy are left as they were.
        playerInfo = GuildWarManager.Instance.GetMyAttackingPlayerInfo();

        // Created lazily on first refresh and reused afterwards. The slight negative z places the
        // card in front of its parent.
        if (player1_battleCard == null)
        {
            player1_battleCard = Instantiate<GUI_BattleCard_Combined>(pBattleCardCombined, go_player_1_battle_card_parent.transform);

            player1_battleCard.transform.localPosition = new Vector3(0, 0, -0.1f);
            player1_battleCard.transform.localScale = V3.one;
        }

        player1_battleCard.gameObject.SetActive(playerInfo != null);

        if (playerInfo != null)
        {
            // The shared game mode records the attacker, so the battle started later uses this
            // player.
            GuildManager.gameMode.BattleInfo.AttackerPlayerInfo = playerInfo;
            lbl_player_energy.SetText("x" + Util.FormatCash(playerInfo.Energy));

            player1_battleCard.Init(playerInfo, false);
            lbl_player_1_name.SetText(playerInfo.Name);

            HPAndAPData hpAndApData1 = UserInfo.GetBattlePoints(playerInfo.BuildingID, playerInfo, player2Info, player2Info != null && player2Info.Incognito)[0];

            player1_battleCard.HpAndApData = hpAndApData1;
            player1_battleCard.SetHp(hpAndApData1.HP);
            player1_battleCard.SetAp(hpAndApData1.AP);
        }

        // This final visibility overrides the null check above. The card shows only with an owned,
        // non-defensive vehicle and weapon, and otherwise the "no valid vehicle" object takes its
        // place.
        bool valide = HasValideAttackingVehicle() && HasValideAttackingWeapon();
        goPlayer1_not_has_valide_vehicle.SetActive(!valide);
        player1_battleCard.gameObject.SetActive(valide);
    }

    private void RefreshPlayer2BattleCard()
    {
        // Looked up by player ID and building ID. A null result hides the card and shows the
        // incognito placeholder instead.
        player2Info = GuildWarManager.Instance.GetPlayerInfo(player2ID, player2BuildingID);

        if (player2_battleCard == null)
        {
            player2_battleCard = Instantiate<GUI_BattleCard_Combined>(pBattleCardCombined, go_player_2_battle_card_parent.transform);

            player2_battleCard.transform.localPosition = new Vector3(0, 0, -0.1f);
            player2_battleCard.transform.localScale = V3.one;
        }

        if (player2Info != null)
        {
            // The shared game mode records the defender for the battle.
            GuildManager.gameMode.BattleInfo.DefenderPlayerInfo = player2Info;

            player2_battleCard.Init(player2Info, false);
            lbl_player_2_name.SetText(player2Info.Name);

            HPAndAPData hpAndApData2 = UserInfo.GetBattlePoints(player2Info.BuildingID, player2Info, playerInfo, false)[0];

            player2_battleCard.HpAndApData = hpAndApData2;
            player2_battleCard.SetHp(hpAndApData2.HP);
            player2_battleCard.SetAp(hpAndApData2.AP);

            // The penalty timer is recomputed only when defender info exists, because it reads
            // that defender's LastAttackTime.
            RefreshPenaltyTimer();
        }

        // An incognito defender is hidden just like a missing one. The placeholder's visibility is
        // always the opposite of the card's.
        player2_battleCard.gameObject.SetActive(player2Info != null && !player2Info.Incognito);
        goPlayer2_incognito.SetActive(!player2_battleCard.gameObject.activeSelf);
    }

    private void RefreshPenaltyTimer()
    {
        // DateTime.MinValue means this defender has never been attacked, so no penalty applies.
        if (player2Info.LastAttackTime > DateTime.MinValue)
        {
            // Example: a last attack at 10:00:00 with a 600 s penalty gives 10:10:00. If the
            // server time is 10:04:00, the penalty is active and both attack buttons are hidden.
            nextAttackTime = player2Info.LastAttackTime.AddSeconds(GameDatas.GUILD_WAR_ATTACKING_SAME_OPPONENT_PENALTY_SEC);

            bool isPenaltyActive = nextAttackTime > ServerCommunication.Instance.GetServerTime();

            go_penaltyTimer.SetActive(isPenaltyActive);
            btn_attack.gameObject.SetActive(!isPenaltyActive);
            btn_extraattack.gameObject.SetActive(!isPenaltyActive);

            // While the penalty is active, the end time is shifted by the server time difference
            // so Update can compare it with DateTime.Now. When inactive, the countdown is cleared.
            nextAttackTime = isPenaltyActive ? nextAttackTime - ServerCommunication.Instance.GetServerTimeDiff() : DateTime.MinValue;
        }
        else
        {
            go_penaltyTimer.SetActive(false);
            btn_attack.gameObject.SetActive(true);
            btn_extraattack.gameObject.SetActive(true);
        }
    }

    private void RefreshEstimate()
    {
        // The whole estimate area is shown only for a known, non-incognito defender.
        go_estiamte_winning_change.SetActive(player2Info != null && !player2Info.Incognito);

        // Until an estimate has been bought for the current cards, every value shows as a question
        // mark and the purchase button stays visible. The price is shown in both branches.
        if(!isEstimateOk || player2Info == null || player2Info.Incognito)
        {
            lbl_estimate_building_damage.SetText("? - ?");
            lbl_estimate_warpoints.SetText("? - ?");
            lbl_estimate_winning_chance.SetText("?%");
            lbl_estimate_winning_chance_price.SetText(Util.FormatCash(GameDatas.GUILD_WAR_BATTLE_SHOW_WINNING_CHANCE_PRICE.GetFirstItem().Value, false));

            btn_estimate_winning_chance.gameObject.SetActive(true);
        }
        else
        {
            // Damage and war points are shown as min to max ranges from the last GetBattleChance
            // call, and the chance as a whole percent.
            lbl_estimate_building_damage.SetText(string.Format("{0} - {1}", Util.FormatCash(BattleBuildingDamageMin, false), Util.FormatCash(BattleBuildingDamageMax, false)));
            lbl_estimate_warpoints.SetText(string.Format("{0} - {1}", Util.FormatCash(BattleWarPointsMin, false), Util.FormatCash(BattleWarPointsMax, false)));
            lbl_estimate_winning_chance.SetText(string.Format("{0}%", BattleChance));
            lbl_estimate_winning_chance_price.SetText(Util.FormatCash(GameDatas.GUILD_WAR_BATTLE_SHOW_WINNING_CHANCE_PRICE.GetFirstItem().Value, false));

            btn_estimate_winning_chance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reads playerInfo without a null check, so callers rely on it being set. A vehicle counts
    /// only if it is present, owned in the inventory and not the defensive vehicle.
    /// </summary>
    private bool HasValideAttackingVehicle()
    {
        if (playerInfo.Vehicle == null || !User.Me.Inventory.HasVehicle(playerInfo.Vehicle.VehicleID) || playerInfo.Vehicle.VehicleID == User.Me.DefensiveVehicleID)
        {
            return false;
        }

        // When the player sits in the central building, the attacking vehicle must also differ
        // from the central defensive one. That check uses User.Me.AttackingVehicleID rather than
        // playerInfo.Vehicle.
        if (GuildWarManager.Instance.IsMyPlayerInCentralBuilding())
        {
            return User.Me.AttackingVehicleID != User.Me.CentralDefensiveVehicleID;
        }

        return true;
    }

    /// <summary>
    /// Same rules as the vehicle check, applied to the weapon part ID and the defensive and central
    /// defensive weapons.
    /// </summary>
    private bool HasValideAttackingWeapon()
    {
        if (playerInfo.Weapon == null || !User.Me.Inventory.HasWeapon(playerInfo.Weapon.PartID) || playerInfo.Weapon.PartID == User.Me.DefensiveWeaponID)
        {
            return false;
        }

        if (GuildWarManager.Instance.IsMyPlayerInCentralBuilding())
        {
            return User.Me.AttackingWeaponID != User.Me.CentralDefensiveWeaponID;
        }

        return true;
    }

    public void CheckAttackerVehicleAndWeapon()
    {
        User.Me.CheckAttackerVehicleAndWeapon(false);
    }

    public IEnumerator OnClose()
    {
        // The inputEnabled guard makes repeated taps close only once. OnBattleSimArrived_IE sets
        // it back to true before it calls this method.
        if (inputEnabled == true)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            // Any pending validating overlay and menu highlight are closed before the popup
            // itself.
            yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return GUI_2D.Instance.CloseIE<GUI_GuildWar_AttackPopup>();
        }
    }

    public IEnumerator OnAttack()
    {
        if (inputEnabled)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // The checks run in order: defender building destroyed, own building destroyed (only
            // when the attacker penalty is enabled), energy, then vehicle, then weapon. The first
            // failing check shows its message.
            if (player2Info != null && GuildWarManager.Instance.IsPlayerBuildingDestroyed(player2Info))
            {
                yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Building destroyed", "The building has been destroyed.\nIt can't be attacked now.");
            }
            else if (GameDatas.GUILD_WAR_USE_ATTACKER_PENALTY && GuildWarManager.Instance.IsMyPlayerBuildingDestroyed())
            {
                yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("INFO", "You can't attack now!\n\nYour defensive building has been destroyed and it is being rebuilt.");
            }
            else if (playerInfo.Energy > 0)
            {
                if (!HasValideAttackingVehicle())
                {
                    yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("INFO", "You can't attack without a car!\n\nDefender cars can't be selected.");
                }
                else if (!HasValideAttackingWeapon())
                {
                    yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("INFO", "You can't attack without a gun!\n\nDefender guns can't be selected.");
                }
                else
                {
                    // Input stays disabled until OnBattleSimArrived or OnBattleSimFailed
                    // re-enables it.
                    inputEnabled = false;

                    yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

                    if (player2Info != null)
                    {
                        // A normal attack passes false as the third argument. The result arrives
                        // through the OnBattleSimArrived or OnBattleSimFailed events.
                        GuildWarManager.Instance.GuildWar_BattleSim(player2Info.ID, player2Info.WarID, false, playerInfo.Vehicle.VehicleID, playerInfo.Weapon.PartID, player2Info.BuildingID, player2Info.GuildID);
                    }
                }
            }
            else
            {
                yield return GUI_2D.Instance.ShowIE<GUI_OutOfBattleEnergy_Popup>();
            }
        }
    }

    /// <summary>
    /// Checks the same things as OnAttack, except that energy is required only when the sudden
    /// attack setting consumes energy. The extra attack price must also be affordable.
    /// </summary>
    public IEnumerator OnExtraAttack()
    {
        if (inputEnabled)
        {
            if (player2Info != null && GuildWarManager.Instance.IsPlayerBuildingDestroyed(player2Info))
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Building destroyed", "The building has been destroyed.\nIt can't be attacked now.");
            }
            else if (GameDatas.GUILD_WAR_USE_ATTACKER_PENALTY && GuildWarManager.Instance.IsMyPlayerBuildingDestroyed())
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("INFO", "You can't attack now!\n\nYour defensive building had been destroyed and is under reconstruction.");
            }
            else if (!HasValideAttackingVehicle())
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("INFO", "Select an available car to attack with!");
            }
            else if (!HasValideAttackingWeapon())
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("INFO", "Select an available gun to attack with!");
            }
            else if (GameDatas.GUILD_WAR_IS_SUDDEN_ATTACK_CONSUMES_ENERGY && playerInfo.Energy <= 0)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                yield return GUI_2D.Instance.ShowIE<GUI_OutOfBattleEnergy_Popup>();
            }
            else if (User.Me.Inventory.HasEnoughResources(GameDatas.GUILD_WAR_BATTLE_EXTRA_ATTACK_PRICE))
            {
                // The purchase sound plays only once every check has passed.
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                inputEnabled = false;

                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

                if (player2Info != null)
                {
                    // Passes true as the third argument, unlike OnAttack. Any price deduction is
                    // left to the manager and server.
                    GuildWarManager.Instance.GuildWar_BattleSim(player2Info.ID, player2Info.WarID, true, playerInfo.Vehicle.VehicleID, playerInfo.Weapon.PartID, player2Info.BuildingID, player2Info.GuildID);
                }
            }
            else
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                // Shown when the player cannot pay the extra attack price.
                yield return GUI_2D.Instance.ShowWarining(GameDatas.GUILD_WAR_BATTLE_EXTRA_ATTACK_PRICE);
            }
        }
    }

    /// <summary>
    /// Event handler that starts the coroutine on GUI_2D, so it keeps running after this popup
    /// closes.
    /// </summary>
    private void OnBattleSimArrived()
    {
        GUI_2D.Instance.StartCoroutine(OnBattleSimArrived_IE());
    }

    private IEnumerator OnBattleSimArrived_IE()
    {
        // Must be re-enabled before OnCloseAction runs, because OnClose does nothing while input
        // is disabled.
        inputEnabled = true;

        //send user to fight
        yield return GUI_2D.Instance.ShowIE<GUI_Loading>();
        yield return GUI_2D.Instance.CloseIE<GUI_GuildWar_Map>();

        yield return OnCloseAction();

        // Closes every remaining GUI immediately except the loading screen, which stays up while
        // the game starts.
        GUI_2D.Instance.CloseAllImmediateExcept<GUI_Loading>();
        CGame.needToLoadNewScreen = false;

        User.LastSelectedTier = GuildManager.gameMode.tier;
        User.LastSelectedLevelId = GuildManager.gameMode.levelID;
        // Records the attacked building using the defender guild and building IDs captured in
        // Show.
        GuildWarManager.Instance.lastAttackedBuildingInfo = GuildWarManager.Instance.GetActualBuildingInfo(player2GuildID, player2BuildingID);

        yield return GUI_2D.Instance.StartGame(GuildManager.gameMode);
    }

    private void OnBattleSimFailed(int errorCode)
    {
        GUI_2D.Instance.StartCoroutine(OnBattleSimFailed_IE(errorCode));
    }

    /// <summary>
    /// Re-enables input and removes the validating overlay before reporting the error. Code -3
    /// means the building is destroyed, -4 means the war has ended, and anything else shows a
    /// generic error.
    /// </summary>
    private IEnumerator OnBattleSimFailed_IE(int errorCode)
    {
        inputEnabled = true;

        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

        if (errorCode == -3)
        {
            // building destroyed
            yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Building destroyed", "The building has been destroyed.\nIt can't be attacked now.");
        }
        else if (errorCode == -4)
        {
            yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("War Ended", "You can't attack because the war has been ended. Please wait to see the results.");
        }
        else
        {
            yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Error", "Unknown error. Please try again later.");
        }
    }

    /// <summary>
    /// Completes the tutorial step started in Show and opens the car selection popup for the guild
    /// war game mode. The resulting change comes back through OnMyBattleCardChangeSuccess or
    /// OnMyBattleCardChangeFailed.
    /// </summary>
    private IEnumerator OnChangeBattleCard()
    {
        MenuTutorial.Complete(MenuTutorial.eID.guildwar_change_attacking_vehicle, true);

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(GuildManager.gameMode, false, true);
    }

    private void OnMyBattleCardChangeSuccess()
    {
        GUI_2D.Instance.CloseImmediate<GUI_Validating>();

        // Both cards are refreshed because each side's battle points depend on the other player's
        // info.
        RefreshPlayer1BattleCard();
        RefreshPlayer2BattleCard();

        player1_battleCard.RenderVehicle();

        // A bought estimate belongs to the old card, so it is reset and the question marks return.
        isEstimateOk = false;
        RefreshEstimate();
    }

    private void OnMyBattleCardChangeFailed(int errorCode)
    {
        GUI_2D.Instance.CloseImmediate<GUI_Validating>();
    }

    private void OnRefillEnergySuccess()
    {
        // A refill changes the energy shown by the first card's refresh.
        RefreshPlayer1BattleCard();
    }

    private void OnRefillEnergyFailed(int errorCode)
    {

    }

    private IEnumerator OnSabotage()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        yield return 0;
    }

    /// <summary>
    /// Unlike the attack buttons, this is not gated on inputEnabled. The reset request's outcome
    /// returns through the OnResetAttackTimeSuccess or OnResetAttackTimeFailed events.
    /// </summary>
    private IEnumerator OnSkip()
    {
        if (User.Me.Inventory.HasEnoughResources(GameDatas.GUILD_WAR_ATTACKING_SAME_OPPONENT_SKIP_PRICE))
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
            yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

            // Uses the defender IDs from Show and the manager's current war ID.
            GuildWarManager.Instance.GuildWar_ResetAttackTime(player2ID, player2GuildID, player2BuildingID, GuildWarManager.Instance.actualGuildWar_WarInfo.WarID);
        }
        else
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.ShowWarining(GameDatas.GUILD_WAR_ATTACKING_SAME_OPPONENT_SKIP_PRICE);
        }
    }

    /// <summary>
    /// Only updates that match the attacker's or the defender's player ID are acted on. A match
    /// also closes any validating overlay left open by a pending request.
    /// </summary>
    private void OnPlayerInfoChanged(GuildWar_PlayerInfo _playerInfo)
    {
        if (_playerInfo != null)
        {
            if (playerInfo != null && playerInfo.ID == _playerInfo.ID)
            {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());

                RefreshPlayer1BattleCard();
                player1_battleCard.RenderVehicle();
            }

            if (player2Info != null && player2Info.ID == _playerInfo.ID)
            {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());

                RefreshPlayer2BattleCard();
                player2_battleCard.RenderVehicle();
            }
        }
    }

    private void OnResetAttackTimeSuccess()
    {
        GUI_2D.Instance.StartCoroutine(OnResetAttackTimeSuccess_IE());
    }

    /// <summary>
    /// Refreshing the defender reruns RefreshPenaltyTimer, which hides the countdown and brings
    /// back the attack buttons once the reset time is no longer in the penalty window.
    /// </summary>
    private IEnumerator OnResetAttackTimeSuccess_IE()
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

        RefreshPlayer2BattleCard();
    }

    private void OnResetAttackTimeFailed(int errorCode)
    {
        GUI_2D.Instance.StartCoroutine(OnResetAttackTimeFailed_IE(errorCode));
    }

    private IEnumerator OnResetAttackTimeFailed_IE(int errorCode)
    {
        // The defender is refreshed first so the timer reflects the server's state, and then the
        // error is shown. Error code 13 is reported as not enough gold.
        RefreshPlayer2BattleCard();

        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

        string errormsg;
        if (errorCode == 13)
        {
            errormsg = "Not enough gold for reset attack time!";
        }
        else
        {
            errormsg = "Reset attack time failed!";
        }

        yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("ERROR", errormsg);
    }

    private void OnPlayerInfoAttackTimeChanged(GuildWar_PlayerInfo playerInfo)
    {
        RefreshPlayer2BattleCard();
    }

    /// <summary>
    /// The estimate is bought by consuming the configured price through the inventory. The result
    /// arrives at OnBattleChanceSuccess or OnBattleChanceFailed.
    /// </summary>
    private IEnumerator OnEstimateWinningChance()
    {
        if (player2Info != null && GuildWarManager.Instance.IsPlayerBuildingDestroyed(player2Info))
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Building destroyed", "The building has been destroyed.");
        }
        else if (User.Me.Inventory.HasEnoughResources(GameDatas.GUILD_WAR_BATTLE_SHOW_WINNING_CHANCE_PRICE))
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
            yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

            User.Me.Inventory.ConsumeItem(GameDatas.GUILD_WAR_BATTLE_SHOW_WINNING_CHANCE_PRICE, OnBattleChanceSuccess, OnBattleChanceFailed, "Estimate Battle Chance");
        }
        else
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.ShowWarining(GameDatas.GUILD_WAR_BATTLE_SHOW_WINNING_CHANCE_PRICE);
        }
    }

    private IEnumerator OnBattleChanceSuccess(params object[] p)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();


        // The five estimate fields are filled as out parameters from the current attacker and
        // defender infos.
        GuildWarManager.Instance.GetBattleChance(playerInfo,
            player2Info,
            out BattleBuildingDamageMin,
            out BattleBuildingDamageMax,
            out BattleWarPointsMin,
            out BattleWarPointsMax,
            out BattleChance
            );

        // Marks the estimate as valid so RefreshEstimate shows the numbers and hides the purchase
        // button.
        isEstimateOk = true;
        RefreshEstimate();

        yield return 0;
    }

    /// <summary>
    /// On a failed purchase only the overlay is closed, and the estimate stays hidden behind
    /// question marks.
    /// </summary>
    void OnBattleChanceFailed(string error)
    {
        GUI_2D.Instance.Close<GUI_Validating>();
    }
}
