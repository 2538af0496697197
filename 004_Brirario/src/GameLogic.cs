using System.Collections;
using System.Collections.Generic;
using Brirario.Game.ResourceManaging;
using UnityEngine;

/// <summary>
/// The controller of one run, made by CGame from its p_Gamelogic prefab. Init picks the level
/// (CGame.ActualTier / ActualLevelId) and loads the player's car; StartMission lays the road and
/// its objects, equips the weapon, shows the HUD and starts the run. Each frame of a run in
/// progress it counts distance (and the score that goes with it, DISTANCE_MUL per unit), burns
/// fuel, feeds the missions and checks fuel and armour. Out of fuel or armour the car coasts to a
/// stop and the run ends: the level's missions are settled, the cash is paid into the inventory,
/// the ammo fired is used up, and the results screen of the mode shows the Result.
/// </summary>
public class GameLogic : MonoBehaviour
{
    public enum eState
    {
        uninitialized,
        inprogress,
        paused,
        endedFuel,
        endedArmor,
        pvpintro,
        pvpoutro,
        pvpended,
        guildintro,
        guildcinematic,
        guildoutro,
        turretFinished,
    }

    /// <summary>
    /// Cash per point of score, per kill and per coin picked up.
    /// </summary>
    public const float CASH_PER_SCORE = 0.01f; // chosen: cash per point
    public const int CASH_PER_KILL = 5; // chosen: cash per kill
    public const int CASH_PER_COIN = 10; // chosen: cash per coin
    /// <summary>
    /// Seconds a dead car may coast before the revive is offered anyway.
    /// </summary>
    public const float END_DELAY = 3f; // chosen: seconds
    /// <summary>Gold a revive costs (the revive screen's gold option), no balance row giving one.</summary>
    public const int REVIVE_GOLD = 10; // chosen: gold

    public static GameLogic Instance;

    public Vehicle vehicle;
    public Vehicle p2vehicle;
    public GameMode gameMode;
    public GUI_HUD hud;
    public RoadGenerator roadGenerator;
    public RoadObjectGenerator roadObjectGenerator;
    public GUI_GuildWar_BattleScreen battleScreen;

    [HideInInspector]
    public Texture2D ingameMainLUT;
    [HideInInspector]
    public Texture2D explosionLUT;

    [HideInInspector]
    public int _reviveCount = 0;
    [HideInInspector]
    public bool usedWeaponThisRound = false;
    [HideInInspector]
    public bool startPVPAnim = false;

    private eState state = eState.uninitialized;
    private bool reviveOffered;
    private float distance;
    private float distanceReal;
    private float startZ;
    private float startTime;
    private float endTime = -1;
    private float score;
    private int kills;
    private int combo;
    private int maxCombo;
    private float lastComboTime;
    private int coinsCollected;
    private int supplyCrates;
    private int barrelsHit;
    private int barrelsExploded;
    private int shootZombies;
    private bool roadObjectsReady;
    private bool isEnded;
    private float diedAt = -1;

    public eState State
    {
        get { return state; }
    }

    /// <summary>
    /// The farthest the car got in the run.
    /// </summary>
    public float Distance
    {
        get { return distance; }
    }

    /// <summary>
    /// Where the car is now, measured from the start.
    /// </summary>
    public float DistanceReal
    {
        get { return distanceReal; }
    }

    public int Score
    {
        get { return (int)score; }
    }

    public int Kills
    {
        get { return kills; }
    }

    public int CoinsCollected
    {
        get { return coinsCollected; }
    }

    public bool IsPlayingIntro
    {
        get { return state == eState.pvpintro || state == eState.guildintro || state == eState.guildcinematic || StartCinematic.Instance.IsPlaying; }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public IEnumerator Init()
    {
        Instance = this;
        state = eState.uninitialized;

        if (roadGenerator == null)
            roadGenerator = gameObject.AddComponent<RoadGenerator>();
        if (roadObjectGenerator == null)
            roadObjectGenerator = gameObject.AddComponent<RoadObjectGenerator>();
        if (roadObjectGenerator.patternsParent == null)
            roadObjectGenerator.patternsParent = roadObjectGenerator.transform;

        gameMode = SelectGameMode();

        yield return InitVehicle();
        RefreshVehicle();
    }

    /// <summary>
    /// The level chosen for this scene; a story level missing from the table (the first tutorial
    /// run asks for level 0) falls back to the tier's first level.
    /// </summary>
    private GameMode SelectGameMode()
    {
        GameMode gm = MissionSystem.GetLevel(CGame.ActualTier, CGame.ActualLevelId);
        if (gm == null)
            gm = MissionSystem.GetLevel(CGame.ActualTier, 1);
        if (gm == null)
        {
            Level level = new Level(CGame.ActualTier == eTier.none ? eTier.tier1 : CGame.ActualTier);
            level.levelID = CGame.ActualLevelId;
            level.missions = new List<Mission>();
            gm = level;
        }
        return gm;
    }

    /// <summary>
    /// Loads the selected car as GarageLogic does, for driving.
    /// </summary>
    public IEnumerator InitVehicle()
    {
        int vID = User.Me.SelectedVehicle;
        VehicleResourceData vehicleInfo = VehicleResourceData.GetVehicleResourceDataByVehicleID(vID);
        if (vehicleInfo != null)
        {
            Vehicle loaded = null;
            yield return AssetBundleManager.LoadResourceAsync<Vehicle>(vehicleInfo.PrefabName, vehicleInfo.AssetBundleName, (Vehicle _v) => { loaded = _v; }, false);
        }

        Vehicle sample = CGame.Instance.storage.GetVehicle(vID);
        if (sample == null)
        {
            Debug.LogError("Missing vehicle: " + vID);
            yield break;
        }

        if (vehicle != null)
            Destroy(vehicle.gameObject);

        vehicle = Instantiate(sample, transform);
        vehicle.transform.position = Vector3.zero;
        vehicle.transform.rotation = Quaternion.identity;
        vehicle.Init(false, User.Me.Inventory.GetVehicle(vID), User.Me.Inventory.GetParts(vID), false, User.Me.SelectedWeapon);
    }

    /// <summary>
    /// After a change in the garage or the start screens: weapons, fuel and armour again.
    /// </summary>
    public void RefreshVehicle()
    {
        if (vehicle == null)
            return;

        vehicle.RefreshWeaponDatas();
        VehicleParameters vp = vehicle.Parameters;
        if (vp != null && state == eState.uninitialized)
        {
            vehicle._actualFuel = vehicle.maxFuel = vp.getFuel() + vehicle.GetVipFuelBonus();
            vehicle._actualArmor = vehicle.maxArmor = vp.getArmor() + vehicle.GetVipArmorBonus();
        }
        RefreshWeaponAndBeastMode();
    }

    public void RefreshWeaponAndBeastMode()
    {
        if (hud == null || vehicle == null || gameMode == null)
            return;

        hud.SetWeaponVisible(gameMode.IsWeaponEnabled && vehicle.GetEquipedWeapon() != null);
        hud.SetBeastModeVisible(gameMode.IsBeastModeEnabled);
        if (vehicle.vehiclePhysics != null)
            hud.EnableBeastMode(vehicle.vehiclePhysics.IsBeastModeEnabled);
    }

    public IEnumerator StartMission()
    {
        gameMode = SelectGameMode();
        if (vehicle == null)
        {
            yield return InitVehicle();
            RefreshVehicle();
        }
        if (vehicle == null)
            yield break;

        gameMode.OnStart();
        Weather.Instance.Init(gameMode);
        MissionSystem.ingameParams = new MissionSystem.IngameParams();

        isEnded = false;
        endTime = -1;
        diedAt = -1;
        score = 0;
        kills = 0;
        combo = 0;
        maxCombo = 0;
        coinsCollected = 0;
        supplyCrates = 0;
        barrelsHit = 0;
        barrelsExploded = 0;
        shootZombies = 0;
        distance = 0;
        distanceReal = 0;
        _reviveCount = 0;
        reviveOffered = false;
        usedWeaponThisRound = false;

        float startPoint = gameMode is Level ? ((Level)gameMode).startPoint : gameMode is GMTurret ? ((GMTurret)gameMode).startPoint : 0;
        vehicle.transform.position = new Vector3(0, 0, startPoint);
        startZ = startPoint;
        vehicle.vehiclePhysics.Init(vehicle, false);
        vehicle.vehiclePhysics.enabled = true;

        roadGenerator.Init(gameMode);
        roadGenerator.UpdateRoads(startZ);

        // A guild battle plays on the mission scene's cut-scene rig, whose pattern lays the road objects.
        if (gameMode.LevelMode == eLevelMode.guild)
        {
            GuildManager.cutSceneManager = FindObjectOfType<Brirario.Game.GuildWar.CutSceneManager>();
            GuildManager.cutSceneManager.Init();
        }

        // Road objects come from the pattern prefabs; when they cannot be built, the run goes on
        // without them.
        roadObjectsReady = false;
        try
        {
            roadObjectGenerator.InitPool();
            roadObjectGenerator.Init();
            roadObjectsReady = true;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Road objects could not be generated: " + e.Message);
        }

        if (gameMode.LevelMode == eLevelMode.turret)
        {
            new GameObject("FloatingDamageIndicatorPool").AddComponent<FloatingDamageIndicatorPool>().transform.parent = transform;
            new GameObject("HeadshotIndicatorPool").AddComponent<HeadshotIndicatorPool>().transform.parent = transform;
            TurretArena arena = new GameObject("TurretArena").AddComponent<TurretArena>();
            arena.transform.parent = transform;
            arena.SetTurretModeData(gameMode.turretModeData != null ? gameMode.turretModeData : new TurretModeData());
            arena.StartGame();
        }

        if (hud == null)
        {
            hud = new GameObject("GUI_HUD").AddComponent<GUI_HUD>();
            hud.transform.parent = transform;
        }
        hud.InitLevel(gameMode);
        hud.gameObject.SetActive(true);
        RefreshWeaponAndBeastMode();

        LoadLUTs();
        RoadControll.Instance.ResetDirection();

        startTime = Time.time;
        if (gameMode.LevelMode == eLevelMode.guild)
        {
            battleScreen.Init(GuildManager.gameMode.BattleInfo);
            ChangeState(eState.guildintro);
        }
        else
            ChangeState(eState.inprogress);

        User.Me.PlayCount++;
        if (gameMode.LevelMode == eLevelMode.turret)
            User.Me.PlayCountInTurret++;
        PlayerPrefs.SetInt("LastPlayedLevel", gameMode.levelID);
        PlayerPrefs.SetInt("LastPlayedTier", (int)gameMode.tier);

        yield break;
    }

    public void ChangeState(eState newState)
    {
        if (state == newState)
            return;

        eState old = state;
        state = newState;

        switch (newState)
        {
            case eState.paused:
                Time.timeScale = 0;
                if (vehicle != null) vehicle.StopWeapons();
                GUI_2D.Instance.Show<GUI_Pause>();
                break;

            case eState.inprogress:
                Time.timeScale = 1;
                break;

            case eState.endedFuel:
            case eState.endedArmor:
                diedAt = Time.time;
                endTime = Time.time;
                MissionSystem.OnEvent(newState == eState.endedFuel ? Mission.eType.Die_OutOfFuel : Mission.eType.Die_OutOfArmor, 1);
                if (vehicle != null) vehicle.StopWeapons();
                if (roadObjectsReady) roadObjectGenerator.OnDie();
                LoseCombo(true);
                break;

            // The rig idles behind the battle screen until its fight button starts the cut scenes.
            case eState.guildintro:
                StartCoroutine(GuildManager.cutSceneManager.PlayIdle());
                StartCoroutine(battleScreen.ShowGuildInfos());
                break;

            case eState.guildcinematic:
                StartCoroutine(PlayGuildBattle());
                break;

            case eState.turretFinished:
            case eState.pvpended:
                endTime = Time.time;
                if (vehicle != null) vehicle.StopWeapons();
                OnEndGame();
                break;
        }
    }

    /// <summary>
    /// The battle's cut scenes in order, each shown on the battle screen's cards; then the screen
    /// hides and the run ends with the battle's results.
    /// </summary>
    private IEnumerator PlayGuildBattle()
    {
        yield return GuildManager.cutSceneManager.PlayAnimations(battleScreen.PlayCardAnim);
        ChangeState(eState.guildoutro);
        yield return battleScreen.PlayHideAnim();
        OnEndGame();
    }

    void Update()
    {
        if (vehicle == null)
            return;

        if (state == eState.inprogress)
        {
            float z = vehicle.transform.position.z;
            float previous = distanceReal;
            distanceReal = z - startZ;
            if (distanceReal > distance)
            {
                score += (distanceReal - distance) * ScoreManager.DISTANCE_MUL * vehicle._extraScoreMultiplier;
                distance = distanceReal;
            }

            roadGenerator.UpdateRoads(z);
            if (roadObjectsReady)
                roadObjectGenerator.SetDistanceTaken(z);

            FeedPvPMission();
            MissionSystem.ingameParams.distance = distance;
            MissionSystem.OnEvent(Mission.eType.Distance, distance, false);
            MissionSystem.OnEvent(Mission.eType.Score, score, false);
            gameMode.OnDistanceTaken(distance);
            if (distanceReal > previous)
                ScoreManager.Instance.OnDistanceTaken(distanceReal - previous);
            ScoreManager.Instance.Update();

            if (gameMode.FuelEnabled)
            {
                float used = Mathf.Min(vehicle._actualFuel, GameDatas.FUEL_CONSUMPTION_PER_SEC * Time.deltaTime);
                vehicle._actualFuel -= used;
                if (used > 0)
                    MissionSystem.OnEvent(Mission.eType.ConsumeFuel, used);
            }

            if (combo > 0 && Time.time - lastComboTime > Mathf.Max(1f, vehicle._comboTimer))
            {
                LoseCombo(true);
            }

            if (hud != null)
            {
                hud.SetDistance(distance);
                hud.SetScore(score);
                hud.SetFuel(vehicle._actualFuel, vehicle.maxFuel);
                hud.SetArmor(vehicle._actualArmor, vehicle.maxArmor);
            }

            if (vehicle._actualArmor <= 0)
            {
                ChangeState(eState.endedArmor);
            }
            else if (gameMode.FuelEnabled && vehicle._actualFuel <= 0)
            {
                ChangeState(eState.endedFuel);
            }
        }
        else if ((state == eState.endedFuel || state == eState.endedArmor) && !isEnded && !reviveOffered)
        {
            // The dead car coasts to a stop first; then a revive is offered, and the run ends when
            // the revive screen's countdown runs out (GUI_Revive).
            if (vehicle.vehiclePhysics.currentSpeed <= 0.2f || Time.time - diedAt > END_DELAY)
            {
                reviveOffered = true;
                GUI_2D.Instance.Show<GUI_Revive>(gameMode, REVIVE_GOLD, state);
            }
        }
    }

    /// <summary>
    /// An arena race's mission counts what its type names, of what the run counts here (the HUD
    /// shows it and GMPvP reports it).
    /// </summary>
    private void FeedPvPMission()
    {
        GMPvP pvp = gameMode as GMPvP;
        if (pvp == null || pvp.mission == null)
            return;

        switch (pvp.mission.type)
        {
            case Mission_PVP.eType.KillZombies: pvp.mission.current = kills; break;
            case Mission_PVP.eType.ShootZombies: pvp.mission.current = shootZombies; break;
            case Mission_PVP.eType.DestroyExplosives: pvp.mission.current = barrelsExploded; break;
            case Mission_PVP.eType.Combo: pvp.mission.current = maxCombo; break;
            case Mission_PVP.eType.Distance: pvp.mission.current = distance; break;
            case Mission_PVP.eType.Score: pvp.mission.current = score; break;
        }
    }

    public Vector3 GetVehiclPosition()
    {
        return vehicle != null ? vehicle.transform.position : Vector3.zero;
    }

    public float ElapsedTime()
    {
        return (endTime >= 0 ? endTime : Time.time) - startTime;
    }

    public void AddScore(int value)
    {
        score += value * (vehicle != null ? vehicle._extraScoreMultiplier : 1f);
        if (hud != null)
            hud.SetScore(score);
    }

    public void AddKill(int count)
    {
        kills += count;
        combo += count;
        maxCombo = Mathf.Max(maxCombo, combo);
        lastComboTime = Time.time;

        MissionSystem.OnEvent(Mission.eType.KillZombies, count);
        MissionSystem.OnEvent(Mission.eType.Combo, combo, false);
        if (vehicle != null && vehicle.vehiclePhysics != null && vehicle.vehiclePhysics.IsInBeastMode)
            MissionSystem.OnEvent(Mission.eType.KillZombiesInBeast, count);
        gameMode.OnZombieKilled(kills);
        gameMode.OnCombo(combo);

        if (hud != null)
        {
            hud.SetKillcount(kills);
            hud.SetCombo(combo);
        }
    }

    /// <summary>
    /// The combo ends; its score (COMBO_MUL per kill) is added through the HUD when addScore is
    /// set.
    /// </summary>
    public void LoseCombo(bool addScore)
    {
        if (combo <= 0)
            return;

        int comboScore = (int)(combo * ScoreManager.COMBO_MUL);
        if (hud != null)
            hud.SetComboLose(combo, comboScore, addScore);
        else if (addScore)
            AddScore(comboScore);
        ScoreManager.Instance.OnComboLost(combo, comboScore);
        combo = 0;
    }

    public void AddShootZombies()
    {
        shootZombies++;
        gameMode.OnZombieShoot(shootZombies);
    }

    public void AddBarrelsHit()
    {
        barrelsHit++;
        MissionSystem.OnEvent(Mission.eType.HitBarrels, 1);
        gameMode.OnBarrelsHit(barrelsHit);
    }

    public void AddBarrelsExploded()
    {
        barrelsExploded++;
        gameMode.OnBarrelsExplode(barrelsExploded);
    }

    public void AddCoinCollected()
    {
        coinsCollected++;
    }

    public void PickupSupplyCrate()
    {
        supplyCrates++;
    }

    public bool HasSupplyCrate()
    {
        return supplyCrates > 0;
    }

    public int GetSupplyCrates()
    {
        return supplyCrates;
    }

    /// <summary>
    /// Armour up to its maximum; a loss breaks the no-damage missions and the no-collision bonus.
    /// </summary>
    public void AddArmor(float amount)
    {
        if (vehicle == null)
            return;

        vehicle._actualArmor = Mathf.Min(vehicle._actualArmor + amount, vehicle.maxArmor);
        if (amount < 0)
        {
            MissionSystem.OnEvent(Mission.eType.LoseArmor, -amount);
            MissionSystem.OnEvent(Mission.eType.DontLoseArmor, -1f, true, false);
            ScoreManager.Instance.OnCollided();
        }
        if (hud != null)
            hud.SetArmor(vehicle._actualArmor, vehicle.maxArmor);
    }

    public void AddFuel(float amount)
    {
        if (vehicle == null)
            return;

        vehicle._actualFuel = Mathf.Min(vehicle._actualFuel + amount, vehicle.maxFuel);
        if (hud != null)
            hud.SetFuel(vehicle._actualFuel, vehicle.maxFuel);
    }

    public void AddAchievementProgress(eAchievement achievement, float value)
    {
        AchievementSystem.IncreaseValue(achievement, value);
    }

    public void AddAchievementProgress(eAchievement achievement, int value)
    {
        AchievementSystem.IncreaseValue(achievement, value);
    }

    /// <summary>
    /// Zombies that a mission asks to mark get the marker.
    /// </summary>
    public void SetupZombieMarkersForMissions()
    {
        if (ZombieMarkerPool.instance == null)
        {
            new GameObject("ZombieMarkerPool").AddComponent<ZombieMarkerPool>().transform.parent = transform;
        }
    }

    public void LoadLUTs()
    {
        if (ZZPostEffect.instance != null && ingameMainLUT != null)
        {
            ZZPostEffect.instance.ChangeLUTTexture(ingameMainLUT, 1.0f, 0f);
        }
    }

    /// <summary>
    /// Back into the run after a death, with extra fuel and armour.
    /// </summary>
    public IEnumerator Revive(eState deathType, int fuel, int armor)
    {
        _reviveCount++;
        reviveOffered = false;
        GUI_2D.Instance.Close<GUI_Revive>();
        isEnded = false;
        diedAt = -1;
        endTime = -1;
        vehicle.Revive(deathType, fuel, armor);
        MissionSystem.OnEvent(Mission.eType.Revive, 1);
        if (roadObjectsReady)
            roadObjectGenerator.OnRevive();
        if (hud != null)
            hud.HideEndOfGameComponents(false);
        ChangeState(eState.inprogress);
        yield break;
    }

    /// <summary>
    /// A nitro picked up with an empty tank: the run goes on.
    /// </summary>
    public void ReviveAfterDie()
    {
        if (state == eState.endedFuel || state == eState.endedArmor)
        {
            isEnded = false;
            diedAt = -1;
            endTime = -1;
            vehicle.vehiclePhysics.Revive();
            ChangeState(eState.inprogress);
        }
    }

    public void OnEndGame()
    {
        if (isEnded)
            return;
        isEnded = true;
        if (endTime < 0)
            endTime = Time.time;

        if (vehicle != null)
            vehicle.StopWeapons();

        gameMode.OnEndGame();
        if (gameMode.LevelMode == eLevelMode.level)
            MissionSystem.OnLevelEnded(gameMode);

        Result result = CreateResult();
        PayReward(result);
        UseFiredAmmo();

        if (result.Score > User.Me.BestScore)
            User.Me.BestScore = result.Score;
        if (result.Distance > User.Me.BestDistance)
            User.Me.BestDistance = result.Distance;
        User.Me.BestKills = Mathf.Max(User.Me.BestKills, result.Kills);
        User.Me.BestCombo = Mathf.Max(User.Me.BestCombo, result.Combo);
        User.Me.TotalKills += result.Kills;
        User.Me.TotalDistance += result.Distance;
        // The server keeps what the next start reads back (s1-s6).
        User.Me.AddBestScoreToBulk();
        User.Me.AddBestDistaceToBulk();
        User.Me.AddBestKillsToBulk();
        User.Me.AddBestComboToBulk();
        User.Me.AddTotalKillsToBulk();
        User.Me.AddTotalDistanceToBulk();
        CGame.needToSaveUserData = true;

        if (hud != null)
            hud.HideEndOfGameComponents(true);

        GUI_2D.Instance.StartCoroutine(ShowResults(result));
    }

    /// <summary>
    /// Cash: CASH_PER_SCORE per score, CASH_PER_KILL per kill (a turret level's cashPerZombie) and CASH_PER_COIN per coin, plus the
    /// vehicle's cash bonus, times the mode's cash multiplier; VIP adds its cash bonus on top.
    /// </summary>
    public Result CreateResult()
    {
        Result r = new Result();
        r.GameMode = gameMode;
        r.State = state;
        r.Score = Score;
        r.Kills = kills;
        r.Distance = (int)distance;
        r.Combo = maxCombo;
        r.Time = (int)ElapsedTime();
        r.ElapsedTime = r.Time;
        r.CoinsCollected = coinsCollected;
        r.Armor = vehicle != null ? (int)vehicle._actualArmor : 0;

        r.BestScore = User.Me.BestScore;
        r.BestDistance = (int)User.Me.BestDistance;
        r.IsBestScore = r.Score > User.Me.BestScore;

        float mul = gameMode.GetCashMultiplier();
        r.CashReward_score = (int)(r.Score * CASH_PER_SCORE * mul);
        // A turret level names its own cash per zombie.
        int cashPerKill = gameMode is GMTurret ? ((GMTurret)gameMode).cashPerZombie : CASH_PER_KILL;
        r.CashReward_kills = (int)(r.Kills * cashPerKill * mul);
        r.CashReward_collected = (int)(r.CoinsCollected * CASH_PER_COIN * mul);
        int baseCash = r.CashReward_score + r.CashReward_kills + r.CashReward_collected;
        float vehicleBonus = vehicle != null ? vehicle._extraCashMultiplier - 1f : 0f;
        r.VehicleCashBonus = Mathf.RoundToInt(vehicleBonus * 100f);
        r.CashReward_vehicle = (int)(baseCash * vehicleBonus);
        r.CashReward = baseCash + r.CashReward_vehicle;
        r.CashRewardVIP = (int)(r.CashReward * (VIPSystem.Instance.CashBonus - 1f));
        r.CashRewardWithDoubleCoins = r.CashReward * 2;

        r.IsJustCompleted = gameMode.IsJustCompleted;
        r.IsTurretCompleted = state == eState.turretFinished;

        if (gameMode is GMChallenge)
        {
            // A challenge reports its stars in Armor.
            r.Armor = ((GMChallenge)gameMode).GetStars();
        }
        return r;
    }

    private void PayReward(Result r)
    {
        int cash = r.CashReward + r.CashRewardVIP;
        if (cash <= 0 && gameMode.skullCount <= 0)
            return;

        DReward reward = new DReward();
        if (cash > 0)
            reward.AddItem(new DItem(eItemID.coin, 0), cash);
        // The skulls the mode added (a PvP race's, GameMode.AddSkull) come with the cash.
        if (gameMode.skullCount > 0)
            reward.AddItem(new DItem(eItemID.bounty_skull_1, 0), gameMode.skullCount);
        User.Me.Inventory.AddReward(reward, 0, 0, User.Me.Inventory.OnAddRewardSuccess, User.Me.Inventory.OnAddRewardFailed, eRewardType.GamelogicReward);
    }

    /// <summary>
    /// The magazines emptied in the run leave the inventory.
    /// </summary>
    private void UseFiredAmmo()
    {
        Weapon w = vehicle != null ? vehicle.GetEquipedWeapon() : null;
        if (w == null || w.Datas == null)
            return;

        int used = w.starterMagazines - w.magazines;
        if (used <= 0)
            return;

        DReward ammo = new DReward();
        ammo.AddItem(new DItem(w.Datas.ammoID, 0), used);
        User.Me.Inventory.ConsumeItem(ammo, null, error => Debug.LogError("Ammo use failed: " + error), "Ammo");
        w.starterMagazines = w.magazines;
    }

    private IEnumerator ShowResults(Result result)
    {
        switch (gameMode.LevelMode)
        {
            case eLevelMode.challenge:
                yield return GUI_2D.Instance.ShowIE<GUI_Results_Challenge>(result);
                break;
            case eLevelMode.endurance:
                yield return GUI_2D.Instance.ShowIE<GUI_Results_Endurance>(result);
                break;
            case eLevelMode.turret:
                yield return GUI_2D.Instance.ShowIE<GUI_Results_Turret>(result);
                break;
            case eLevelMode.pvp:
                yield return GUI_2D.Instance.ShowIE<GUI_Results_Pvp>(result);
                break;
            case eLevelMode.guild:
                yield return GUI_2D.Instance.ShowIE<GUI_Results_Battle>(result);
                break;
            default:
                yield return GUI_2D.Instance.ShowIE<GUI_Results>(result);
                break;
        }
    }

    public static Dictionary<string, object> GetLevelAnalytics(int levelID, int tier)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("Level", levelID);
        dict.Add("Tier", tier);
        GameMode gm = MissionSystem.GetLevel((eTier)tier, levelID);
        if (gm != null)
        {
            dict.Add("Progress", gm.GetProgress());
        }
        return dict;
    }
}
