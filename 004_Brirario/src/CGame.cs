/*
 * Coordinates a scene's game flow: on Awake the component stores itself in the static Instance,
 * picks the tier and level to play, sets shadow quality for the loaded scene and may start a
 * mission. Start subscribes handlers to purchase, ad, social, VIP and energy events, which
 * OnDestroy removes, and then runs StartIE to drive the startup screens for the garage or mission
 * scene until _started is set. The pause, focus and quit callbacks add up play time and save user
 * data. On pause a session-end record is also written to PlayerPrefs, and HandleSession later
 * turns it into session-end and session-start analytics events. Purchase results travel from the
 * IAP plugin through OnIAPPurchasedGeneral into the inventory reward call, whose callbacks close
 * the purchase windows and refresh any open screens.
 */
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics;
using Amazon.Runtime;
using Brirario.Game.ChatChannel;
using Brirario.Game.ResourceManaging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class CGame : MonoBehaviour
{
    /// <summary>
    /// Members take implicit int values from 0 in declaration order, so inserting a member anywhere
    /// but the end shifts the value of every member after it.
    /// </summary>
    public enum eBalanceType : int
    {
        vehicle,
        weapon,
        level,
        general,
        offers,
        parts,
        bundles,
        mysteryboxes,
        vipSystem,
        metascore,
        pvp,
        endurance,
        challange,
        quests,
        dailyreward,
        turret,
        retentionReward,
        bounty,
        whatsNew,
        items,
        liveops,
        guildWar,
    }

    /// <summary>
    /// The scene currently running. Awake resets it from the loaded scene index and SetLevel
    /// changes it before a scene load.
    /// </summary>
    public static eLevel Level = eLevel.Mission;
    /// <summary>
    /// -1 means no level has been chosen yet, and Awake then fills it from debug settings, the last
    /// selection or tier 1 level 1.
    /// </summary>
    public static int ActualLevelId = -1;
    /// <summary>
    /// Backing field for SessionID. -1 means "not assigned yet", and SendSessionEndEvent puts it
    /// back to -1 so the next read starts a new session number.
    /// </summary>
    private static int sessionID = -1;

    /// <summary>
    /// Lazily assigns a session number that goes up by one per session and survives restarts: with
    /// 4 stored in PlayerPrefs, the first read returns 5 and writes 5 back, and later reads return
    /// 5 until the field is reset to -1.
    /// </summary>
    public static int SessionID
    {
        get
        {
            if (sessionID == -1)
            {
                sessionID = PlayerPrefs.GetInt("SessionID", 0) + 1;
                PlayerPrefs.SetInt("SessionID", sessionID);
            }

            return sessionID;
        }
    }

    public static CGame Instance;

    public Storage storage;
    public Texture GarageCubemap;
    public Texture WorldCubemap;
    public GameLogic p_Gamelogic;

    public static eTier ActualTier;

    public static bool isFirstLogin;    
    public static bool isWinter;

    /// <summary>
    /// Set to true only at the end of StartIE, after the startup screens, quest update and cubemap
    /// setup have finished.
    /// </summary>
    public bool _started;

    public bool isRestarting;

    public static bool connectionCheckEnabled = false;

    /// <summary>
    /// Set when a new scene or mission is started, and cleared by RestartGame so a restart reuses
    /// the current screen.
    /// </summary>
    public static bool needToLoadNewScreen = true;
    /// <summary>
    /// Value of Time.realtimeSinceStartup at the last play-time update; the pause, focus and quit
    /// handlers add the time since then to User.Me.PlayTime.
    /// </summary>
    public static float lastPlayTime = 0f;

	/// <summary>
	/// Static, so it survives scene reloads: only the first Start after the process launches
	/// reports startup time.
	/// </summary>
	private static bool isJustLaunched = true;

    /// <summary>
    /// IsPoorConnection compares ServerCommunication latency against this threshold.
    /// </summary>
    public static readonly int healthyLatency = 700;

    /// <summary>
    /// Set wherever user data changed; LateUpdate saves once and clears it, so several requests
    /// within one frame cause a single save.
    /// </summary>
    public static bool needToSaveUserData = false;
    public static bool needToRefreshGameMode = false;
    
    public static float TELEPORT_DISTANCE = 10000f;

    /// <summary>
    /// Cache for GetScreenWidth: the widths are only recomputed when Screen.width or Screen.height
    /// differ from these stored values.
    /// </summary>
    private static int _lastWidth = -1;
    private static int _lastHeight = -1;
    private static int _safeWidth = -1;
    private static int _fullWidth = -1;

    void Awake()
    {
        // Static handlers and coroutines later in this class reach the component through Instance,
        // so it has to be set before anything else runs.
        Instance = this;

        MainCamera = Camera.main;
        // A zero event mask stops this camera from sending mouse events to scene objects.
        MainCamera.eventMask = 0;

        PushNotificationHandler.RegisterForRemoteNotifications();

        Application.targetFrameRate = 60;

        Weather.Instance.Reset();

        GUI_Base.actualZ = 0;

        PluginManager pm = PluginManager.Instance; //make sure all plugins got inited

        // Read before the key is written, so this is true only on the very first run on the
        // device; every later run reads 1.
        isFirstLogin = PlayerPrefs.GetInt("zzflogin", 0) != 1;
        PlayerPrefs.SetInt("zzflogin", 1);

        // A debug tier and level override the saved selection, but only when both of them are set.
        if (DEBUG_Game.ActualLevelId != -1 && DEBUG_Game.ActualTier != eTier.none)
        {
            ActualTier = DEBUG_Game.ActualTier;
            ActualLevelId = DEBUG_Game.ActualLevelId;
        }

        // Fallback order when no debug override applies: last saved selection, otherwise tier 1
        // level 1.
        if (ActualLevelId == -1)
        {
            if (User.LastSelectedLevelId != -1)
            {
                ActualTier = User.LastSelectedTier;
                ActualLevelId = User.LastSelectedLevelId;
            }
            else
            {
                ActualTier = eTier.tier1;
                ActualLevelId = 1;
            }
        }

        Level = eLevel.Splash;
        // The build index of the loaded scene is cast to eLevel, so the scene order in the build
        // must match the enum values. SetLevel relies on the same mapping when it loads a scene by
        // (int)level.
        switch ((eLevel)Application.loadedLevel)
        {
            case eLevel.Splash:
                {
                    Level = eLevel.Splash;
                    break;
                }
            case eLevel.Garage:
                {
                    // Makes sure the current tier has a mission level of at least 1 and asks
                    // LateUpdate to save the change.
                    if (User.Me.GetActualmissionLevel(ActualTier) < 1)
                    {
                        User.Me.SetActualMissionLevel(ActualTier, 1, true);
                        needToSaveUserData = true;
                    }

                    Level = eLevel.Garage;
                    Shader.SetGlobalTexture("_Cube", Instance.GarageCubemap);
                    QualitySettings.shadowResolution = ShadowResolution.Medium;
                    QualitySettings.shadowDistance = 15;
                    break;
                }
            case eLevel.Mission:
                {
                    QualitySettings.shadowResolution = ShadowResolution.Medium;
                    QualitySettings.shadowDistance = 130;

                    // Remembers the mission being entered so it can be restored the next time
                    // Awake runs.
                    User.LastSelectedTier = ActualTier;
                    User.LastSelectedLevelId = ActualLevelId;
                    Level = eLevel.Mission;

                    // Arriving from the guild war map skips the automatic mission start, and
                    // StartIE opens the guild war map there instead.
                    switch (GUI_TopBar.lastSelected)
                    {
                        case GUI_TopBar.eIndex.guildWarMap:
                            {
                                break;
                            }

                        default:
                            {
                                // In debug mode the mission is started from StartIE after the
                                // server connection is up, so it is not started here.
                                if (!DEBUG_Game.IsDebugEnabled()) 
                                {
                                    StartCoroutine(StartMission(User.LastSelectedTier, User.LastSelectedLevelId));
                                };
                                break;
                            }
                    }

                    break;
                }
        }

        // Caps how much game time a single frame can advance, which limits large simulation jumps
        // after a hitch.
        Time.maximumDeltaTime = 0.055f;

        IAPDatas.UpdateVideos(User.Me.PlayCount);

        ThreadHandler.InitThreadHandler();
    }

    /// <summary>
    /// Replaces any running GameLogic with a fresh one and starts the mission on it. The old
    /// instance is destroyed first because InitGamelogic creates a new one and works with
    /// GameLogic.Instance. The tier and level parameters are not read in the body.
    /// </summary>
    public IEnumerator StartMission(eTier tier, int levelId)
    {
        MissionSystem.OnResetLastMatchData();
        GUI_2D.Instance.HideTopBar();

        DestroyGamelogic();
        yield return InitGamelogic();
        // Initialization may leave GameLogic.Instance null, in which case the mission start is
        // skipped but the UI cleanup below still runs.
        if (GameLogic.Instance != null) yield return GameLogic.Instance.StartMission();

        GUI_2D.Instance.HideBackgrounds();
        GUI_2D.Instance.HideTopBar();
        
        // The controls tutorial is shown three seconds after the mission has begun.
        Util.CallWithDelay(3.0f, () =>
        {
            MenuTutorial.Show(MenuTutorial.eID.controls);
        });

        needToLoadNewScreen = true;
        yield return 0;
    }

    void Start()
    {
        // The field is static, so startup time (Time.time at the first Start) is reported once per
        // process launch and not on later scene loads.
        if (isJustLaunched)
        {
            isJustLaunched = false;
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            Dictionary<string, float> metrics = new Dictionary<string, float>();
            metrics.Add("startupTime", Time.time);
            PluginManager.analytics.TrackEvent(eEvent.AMA_StartupTime, attributes, metrics);
        }

        // Each handler is removed before it is added, so this instance's handler is registered
        // once even when Start runs again after a scene reload. The same pattern is used for every
        // event below.
        PluginManager.iap.OnPurchaseSuccess -= OnIAPPurchasedGeneral;
        PluginManager.iap.OnPurchaseSuccess += OnIAPPurchasedGeneral;

        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelledGeneral;
        PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelledGeneral;

        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailedGeneral;
        PluginManager.iap.OnPurchaseFailed += OnPurchaseFailedGeneral;

        PluginManager.iap.OnProductsSet -= OnIAPProductsSet;
        PluginManager.iap.OnProductsSet += OnIAPProductsSet;

        // Init runs after the handlers are attached, so product and purchase callbacks raised
        // during initialization reach this class.
        PluginManager.iap.Init();




        PluginManager.ads.OnVideoStart -= OnVideoAdStarted;
        PluginManager.ads.OnVideoStart += OnVideoAdStarted;

        PluginManager.ads.OnVideoFinished -= OnVideoFinished;
        PluginManager.ads.OnVideoFinished += OnVideoFinished;

        PluginManager.ads.OnVideoCancelled -= OnVideoCancelled;
        PluginManager.ads.OnVideoCancelled += OnVideoCancelled;

        PluginManager.ads.OnVirtualCurrencyEarned -= OnVideoAdRewardEarned;
        PluginManager.ads.OnVirtualCurrencyEarned += OnVideoAdRewardEarned;




        PluginManager.social.OnLoggedIn -= OnLoggedIn;
        PluginManager.social.OnLoggedIn += OnLoggedIn;

        PluginManager.social.OnShared -= OnShared;
        PluginManager.social.OnShared += OnShared;

        PluginManager.social.OnShareFailed -= OnShareFailed;
        PluginManager.social.OnShareFailed += OnShareFailed;

        PluginManager.social.OnLoadedFriends -= OnLoadedFriends;
        PluginManager.social.OnLoadedFriends += OnLoadedFriends;

        PluginManager.social.OnLoadFriendsFailed -= OnLoadFriendsFailed;
        PluginManager.social.OnLoadFriendsFailed += OnLoadFriendsFailed;



        VIPSystem.OnLevelUp -= OnVIPLevelUp;
        VIPSystem.OnLevelUp += OnVIPLevelUp;

        EnergySystem.OnGetEnergy -= OnGetEnergy;
        EnergySystem.OnGetEnergy += OnGetEnergy;

        // The startup sequence runs on GUI_2D's coroutine runner, not on this component.
        GUI_2D.Instance.StartCoroutine(StartIE());
        // Called on every Start, so a session-end record left by an earlier pause is processed
        // when the game starts again.
        HandleSession();
    }

    /// <summary>
    /// Runs the startup sequence for the current scene. In the garage it shows age verification,
    /// connects to the server, checks the daily bonus, sets up the garage and may redirect to the
    /// Benchmark or Intro scene. Otherwise it opens the screen stored in GUI_TopBar.lastSelected.
    /// In a mission it connects and starts the mission only in debug mode. Both paths end with
    /// quests being updated and the scene's reflection cubemap being bound.
    /// </summary>
    IEnumerator StartIE()
    {
        switch (Level)
        {
            case eLevel.Garage:
                {
                    yield return GUI_2D.Instance.CloseAll();
                    GUI_2D.Instance.HideMap();
                    // An Age of -1 means the user has not given an age yet; the verification
                    // screen is awaited before anything else opens.
                    if (User.Me.Age == -1) yield return GUI_2D.Instance.ShowIE<GUI_AgeVerification>();
                    if (GUI_TopBar.lastSelected == GUI_TopBar.eIndex.map) GUI_2D.Instance.ShowMap();

                    // Connection checking is turned on before the first connect so the check
                    // coroutine can watch it.
                    connectionCheckEnabled = true;
                    if (GUI_2D.Instance.NeedToCheckConnection())
                    {
                        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());
                    }

                    yield return ServerCommunication.Instance.Connect();
                    DailyBonus.CheckActualBonus();
                    MissionSystem.OnMatchFinished();

                    GarageLogic.Instance.Init();
                    if (!User.IsAvatarSet)
                    {
                        yield return GUI_2D.Instance.ShowIE<GUI_AvatarSelection>();
                    }

                    // When benchmark settings can't be loaded, the Benchmark scene is loaded
                    // except on iPhone and in the macOS editor. yield break stops the sequence, so
                    // _started is not set in this scene.
                    if (Benchmark.LoadSettings() == false && Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.OSXEditor)
                    {
                        yield return GUI_2D.Instance.ShowIE<GUI_Loading>();
                        yield return new WaitForSeconds(1);
                        SceneManager.LoadScene("Benchmark");

                        yield break;
                    }

                    // The first launch goes to the Intro scene with ActualLevelId set to 0, and
                    // this sequence stops here.
                    if (PlayerPrefs.GetInt("WasIntroPlayed", 0) == 0)
                    {
                        yield return GUI_2D.Instance.ShowIE<GUI_Loading>();
                        yield return new WaitForSeconds(1);
                        ActualLevelId = 0;
                        SceneManager.LoadScene("Intro");

                        yield break;

                    }                                        

                    User.Me.ActualTutorialId = MenuTutorial.eID.welcome; //end end game tutorial 
                    
                    // lastSelected records the screen the user left from; it is reopened here and
                    // then set back to none. Inventory, garage and weapon all open GUI_Inventory2
                    // with different page indexes (2, 0 and 1).
                    switch (GUI_TopBar.lastSelected)
                    {
                        case GUI_TopBar.eIndex.inventory:
                            {
                                yield return GUI_2D.Instance.ShowIE<GUI_Inventory2>(2);
                                break;
                            }
                        case GUI_TopBar.eIndex.garage:
                            {
                                yield return GUI_2D.Instance.ShowIE<GUI_Inventory2>(0);
                                break;
                            }
                        case GUI_TopBar.eIndex.map:
                            {
                                GUI_2D.Instance.ShowTopBar();
                                yield return GUI_2D.Instance.OnMap();
                                break;
                            }
                        case GUI_TopBar.eIndex.more:
                            {
                                GUI_2D.Instance.ShowMap(false);
                                yield return GUI_2D.Instance.ShowIE<GUI_Settings>();                                
                                break;
                            }
                        case GUI_TopBar.eIndex.profile:
                            {
                                GUI_2D.Instance.ShowMap(false);
                                yield return GUI_2D.Instance.ShowIE<GUI_Profile>();
                                break;
                            }
                        case GUI_TopBar.eIndex.storeCoin:
                            {
                                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.coins);
                                break;
                            }
                        case GUI_TopBar.eIndex.storeGold:
                            {
                                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.golds);
                                break;
                            }
                        case GUI_TopBar.eIndex.weapon:
                            {
                                GUI_2D.Instance.ShowMap(false);
                                yield return GUI_2D.Instance.ShowIE<GUI_Inventory2>(1);
                                break;                                
                            }
                        default:
                            {
                                GUI_2D.Instance.ShowTopBar();
                                GUI_2D.Instance.ShowMap();
                                yield return GUI_2D.Instance.OnMap();                                
                                break;
                            }
                    }

                    // Cleared once it has been used, so a later garage load falls back to the
                    // default map view.
                    GUI_TopBar.lastSelected = GUI_TopBar.eIndex.none;
                    if (GUI_2D.Instance.guiTopBar != null)
                    {
                        GUI_2D.Instance.guiTopBar.RefreshBadges();
                    }                    
                    break;
                }
            case eLevel.Mission:
                {
                    if (DEBUG_Game.IsDebugEnabled())
                    {
                        connectionCheckEnabled = true;
                        if (GUI_2D.Instance.NeedToCheckConnection())
                        {
                            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());
                        }

                        yield return ServerCommunication.Instance.Connect();
                        DailyBonus.CheckActualBonus();
                        StartCoroutine(StartMission(User.LastSelectedTier, User.LastSelectedLevelId));
                    }
                    else
                    {
                        // Asset bundles are loaded only when the server is not logged in yet, as
                        // on a cold start into the mission scene.
                        if(!ServerCommunication.Instance.IsLoggedIn) yield return AssetBundleManager.LoadAssetBundles();
                        DailyBonus.CheckActualBonus();
                        switch (GUI_TopBar.lastSelected)
                        {
                            case GUI_TopBar.eIndex.guildWarMap:
                                {
                                    yield return GUI_2D.Instance.ShowIE<GUI_GuildWar_Map>();
                                    if (GUI_2D.Instance.guiTopBar != null)
                                    {
                                        GUI_2D.Instance.guiTopBar.RefreshBadges();
                                    }
                                    break;
                                }
                        }

                        GUI_TopBar.lastSelected = GUI_TopBar.eIndex.none;
                    }
                    break;
                }
        }

        // Runs after either branch of the switch, once the UI and server work has finished.
        User.UpdateQuests();

        // The global _Cube texture is chosen per scene: the garage cubemap for the garage, the
        // world cubemap for missions.
        switch (Level)
        {
            case eLevel.Garage:
                {
                    Shader.SetGlobalTexture("_Cube", Instance.GarageCubemap);
                    break;
                }
            case eLevel.Mission:
                {
                    Shader.SetGlobalTexture("_Cube", Instance.WorldCubemap);
                    break;
                }
        }

        _started = true;
        yield return 0;
    }

    /// <summary>
    /// Removes every handler that Start added, so an event that fires after this component is
    /// destroyed does not call into it.
    /// </summary>
    void OnDestroy()
    {
        PluginManager.iap.OnPurchaseSuccess -= OnIAPPurchasedGeneral;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelledGeneral;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailedGeneral;
        PluginManager.iap.OnProductsSet -= OnIAPProductsSet;

        PluginManager.ads.OnVideoStart -= OnVideoAdStarted;
        PluginManager.ads.OnVideoFinished -= OnVideoFinished;
        PluginManager.ads.OnVideoCancelled -= OnVideoCancelled;

        PluginManager.ads.OnVirtualCurrencyEarned -= OnVideoAdRewardEarned;

        PluginManager.social.OnLoggedIn -= OnLoggedIn;
        PluginManager.social.OnShared -= OnShared;
        PluginManager.social.OnShareFailed -= OnShareFailed;
        PluginManager.social.OnLoadedFriends -= OnLoadedFriends;
        PluginManager.social.OnLoadFriendsFailed -= OnLoadFriendsFailed;

        VIPSystem.OnLevelUp -= OnVIPLevelUp;

        EnergySystem.OnGetEnergy -= OnGetEnergy;
    }

    void Update()
    {
        // Timers are checked and input is read every frame.
        User.CheckTimers();

		ControlManager.UpdateInput();
    }

    /// <summary>
    /// Saving in LateUpdate means all changes made during the frame's Update calls go into one
    /// save.
    /// </summary>
    void LateUpdate()
    {
        if(needToSaveUserData)
        {
            User.SaveData();
            needToSaveUserData = false;
        }
    }

    /// <summary>
    /// On pause the method records play time, saves data (no more than once a second), sends
    /// progress to AdminTool and stores a session-end record with the time of closing. On resume it
    /// reopens connections, restarts the game after more than 300 seconds away, reloads quests and
    /// calls HandleSession.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {            
            // Server time is marked invalid while the app is in the background; the
            // ServerCommunication code is expected to fetch it again.
            ServerCommunication.Instance.hasValidServerTime = false;
            Debug.Log("ccc - OnApplicationPause");
            // Exceptions from closing sockets are swallowed so the saving below still runs.
            try
            {
                ServerSocketCommunication.Instance.CloseAllConnections();
            }
            catch
            {

            }

            User.SetLastActiveTime(DateTime.Now);
            // Adds the time since the last update to play time and moves the mark forward. For
            // example, a mark of 100 s and a current value of 160 s add 60 s. Because the mark
            // moves, a focus loss and pause right after each other don't count the same span
            // twice.
            User.Me.PlayTime += Time.realtimeSinceStartup - lastPlayTime;
            lastPlayTime = Time.realtimeSinceStartup;

            // Play time goes to the bulk upload only when more than
            // GameDatas.SAVEDATA_PLAYTIME_SEC seconds have passed since the last time.
            if ((DateTime.Now - User.GetLastPlayTimeSaveDataTime()).TotalSeconds > GameDatas.SAVEDATA_PLAYTIME_SEC)
            {
                User.SetLastPlayTimeSaveDataTime(DateTime.Now);
                User.Me.AddPlayTimeToBulk();
            }

            // The one-second gap keeps a focus loss and pause arriving together from saving twice.
            if ((DateTime.Now - User.GetLastLocalSaveDataTime()).TotalSeconds > 1)
            {
                User.SetLastLocalSaveDataTime(DateTime.Now);
                User.SaveData();
            }

            EnduranceManager.Instance.ResetLoadGroupTimes();

            AdminTool.Instance.Send_UpdateUserInfo();
            AdminTool.Instance.Send_Progress();
            AdminTool.Instance.Send_VehicleSaveData();
            AdminTool.Instance.Send_WeaponSaveData();
            AdminTool.Instance.Send_BulkTransactions();

            // These attributes describe the session that is ending. They are stored now and only
            // sent by SendSessionEndEvent when a later HandleSession decides the session is really
            // over.
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("eventID", ((int)eEvent.TRAIL_Session_End).ToString());
            attributes.Add("userID", User.Me.ID.ToString());
            attributes.Add("deviceType", SystemInfo.deviceModel.ToString());
            attributes.Add("dateTime", ServerCommunication.Instance.GetServerTime().ToString());
            attributes.Add("sessionID", SessionID.ToString());
            attributes.Add("systemLanguage", Application.systemLanguage.ToString());
            attributes.Add("gameLanguage", Localization.Instance.CurrentLanguageId.ToString());
            attributes.Add("gameVersion", Application.version);
            attributes.Add("balanceVersion", User.LastBalanceVersion.ToString());
            attributes.Add("platform", SystemInfo.operatingSystem);
            attributes.Add("isPayer", User.Me.HasIAP_Any.ToString());


            // The dictionary is copied into an array of key/value objects inside a wrapper,
            // because JsonUtility can't serialize a Dictionary.
            TempDict[] tempDict = new TempDict[attributes.Count];
            int i = 0;
            foreach (string key in attributes.Keys)
            {
                TempDict temp = new TempDict();
                temp.key = key;
                temp.value = attributes[key];
                tempDict[i++] = temp;
            }

            var tempArrayWrapper = new TempDictArrayWrapper { objects = tempDict };
            string json = JsonUtility.ToJson(tempArrayWrapper);
            PlayerPrefs.SetString("SessionEndString", json);

            DateTime closingTime = DateTime.Now;
            // The close time stored here is what HandleSession compares with the current time to
            // decide whether a new session begins.
            PlayerPrefs.SetString("SessionEndTime", closingTime.ToString());
        }
        else
        {
            try
            {
                ServerSocketCommunication.Instance.OpenAllConnections();
            }
            catch
            {

            }

            bool needToReconnect = true;
            if (needToReconnect && User.IsloggedIn && GUI_MainMenu.isMainMenuReached)
            {
                // Mathf.Abs makes a clock moved backwards count the same as one moved forward.
                // With the last active time at 300 s or more in the past, the user is restarted
                // from scene 0; this happens only when logged in and after the main menu has been
                // reached.
                if (Mathf.Abs((float)(DateTime.Now - User.GetLastActiveTime()).TotalSeconds) > 300f)
                {
                    User.SetLastActiveTime(DateTime.MaxValue);
                    RestartAll();
                }
            }

            if (User.IsloggedIn)
            {
                QuestSystem.LoadQuests();
            }

            // After resuming, the last active time is set to DateTime.MaxValue until the next
            // pause records a real time.
            User.SetLastActiveTime(DateTime.MaxValue);
            HandleSession();

            // Latency samples gathered before the pause are dropped so IsPoorConnection judges
            // only fresh measurements.
            ServerCommunication.Instance.ClearLatencyLogs();
        }

    }

    /// <summary>
    /// Returns the game to scene 0 with everything logged out: time scale back to 1, game logic and
    /// all windows removed, login, quest and guild-war state reset. Scene loading takes effect on
    /// the next frame, so the flags set after LoadScene are still in place before the new scene
    /// runs.
    /// </summary>
    public void RestartAll()
    {
        Time.timeScale = 1; 
        DestroyGamelogic();
        GUI_2D.Instance.CloseAllImmediate();
        User.IsloggedIn = false;
        ServerCommunication.Instance.IsLoggedIn = false;
        ServerCommunication.Instance.IsGameplayEnabled = false;
        QuestSystem.isQuestLoaded = false;
        GuildWarManager.Reset();
        GuildWarEventManager.Reset();
        SceneManager.LoadScene(0);
        AssetBundleManager.initied = false;
        GuildManager.IsUsersGuildInited = false;
    }

    /// <summary>
    /// On focus loss it pauses a running mission and records play time and saves under the same
    /// rules as OnApplicationPause, without the session-end record or the AdminTool uploads.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            ServerCommunication.Instance.hasValidServerTime = false;
            // A mission is paused only while it is in progress, no tutorial is active and the
            // pause window isn't already open, so focus loss never stacks a second pause.
            if (GameLogic.Instance != null && GameLogic.Instance.State == GameLogic.eState.inprogress && User.Me.ActualTutorialId == MenuTutorial.eID.disabled && GUI_2D.Instance.Get<GUI_Pause>() == null)
            {
                GameLogic.Instance.ChangeState(GameLogic.eState.paused);
            }

            User.Me.PlayTime += Time.realtimeSinceStartup - lastPlayTime;
            lastPlayTime = Time.realtimeSinceStartup;

            if ((DateTime.Now - User.GetLastPlayTimeSaveDataTime()).TotalSeconds > GameDatas.SAVEDATA_PLAYTIME_SEC)
            {
                User.SetLastPlayTimeSaveDataTime(DateTime.Now);
                User.Me.AddPlayTimeToBulk();
            }

            if ((DateTime.Now - User.GetLastLocalSaveDataTime()).TotalSeconds > 1)
            {
                User.SetLastLocalSaveDataTime(DateTime.Now);
                User.SaveData();
            }

            EnduranceManager.Instance.ResetLoadGroupTimes();
        }
    }

    /// <summary>
    /// Quitting always saves user data and chat history, with no one-second throttle; play time
    /// still goes to the bulk upload only after the SAVEDATA_PLAYTIME_SEC gap.
    /// </summary>
    void OnApplicationQuit()
    {
        ServerSocketCommunication.Instance.CloseAllConnections();
        
        if (RoadControll.Instance != null)
        {
            RoadControll.Instance.ResetDirection();
        }
        User.Me.PlayTime += Time.realtimeSinceStartup - lastPlayTime;
        lastPlayTime = Time.realtimeSinceStartup;

        if ((DateTime.Now - User.GetLastPlayTimeSaveDataTime()).TotalSeconds > GameDatas.SAVEDATA_PLAYTIME_SEC)
        {
            User.SetLastPlayTimeSaveDataTime(DateTime.Now);
            User.Me.AddPlayTimeToBulk();
        }
        User.SaveData();
        ChatManager.SaveAllChannelHistory();
    }

    public bool IsPoorConnection()
    {
        // True at or above the threshold. For example, a latency of 700 counts as poor and 699
        // does not.
        return ServerCommunication.Instance.GetLatency() >= healthyLatency;
    }	

	/// <summary>
	/// Creates the GameLogic prefab and waits for its Init. The next line reads GameLogic.Instance,
	/// so the new object is expected to have registered itself there by then.
	/// </summary>
	public IEnumerator InitGamelogic()
    {
        GameObject.Instantiate(p_Gamelogic);
        yield return GameLogic.Instance.Init();
    }

    /// <summary>
    /// DestroyImmediate removes the object at once, and clearing the static reference lets
    /// InitGamelogic and GetVehicle see that no game logic exists.
    /// </summary>
    public void DestroyGamelogic()
    {
        if (GameLogic.Instance != null)
        {
            GameObject.DestroyImmediate(GameLogic.Instance.gameObject);
            GameLogic.Instance = null;
        }
    }
    
    /// <summary>
    /// Restarts the current mission in place. The road generators are told before GameLogic is
    /// destroyed, the start cinematic is reset, and a new GameLogic is built. isRestarting stays
    /// true until the start-game screen has finished.
    /// </summary>
    public IEnumerator RestartGame()
    {
        isRestarting = true;

        if (GameLogic.Instance != null)
        {
            if (GameLogic.Instance.roadGenerator != null) GameLogic.Instance.roadGenerator.OnRestartGame();
            if (GameLogic.Instance.roadObjectGenerator != null) GameLogic.Instance.roadObjectGenerator.OnRestartGame();
        }

        DestroyGamelogic();
        MissionSystem.OnResetLastMatchData();

        StartCinematic.Instance.InitNew();    

        // InitGamelogic is started but not awaited, so game logic setup runs alongside the
        // start-game screen below.
        Instance.StartCoroutine(InitGamelogic());
        
        // Cleared so the restart keeps the current screen instead of loading a new one.
        needToLoadNewScreen = false;
        
        yield return GUI_2D.Instance.ShowStartGame(ActualTier, ActualLevelId);

        isRestarting = false;


    }

    /// <summary>
    /// Switches scenes through the static Instance, so a CGame must exist. Level is set at once,
    /// but the scene changes only a frame later in LoadLevelCo. Trigger objects are cleared right
    /// away, before that load.
    /// </summary>
    public static void SetLevel(eLevel level)
    {
        Level = level;        
        Weather.Instance.Reset();    
        needToLoadNewScreen = true;
        Instance.StartCoroutine(Instance.LoadLevelCo((int)level));
        TriggerObject.triggerObjects.Clear();
    }


    /// <summary>
    /// Unloads the active scene and frees unused assets, waits one frame, then loads the scene
    /// whose build index is the eLevel value.
    /// </summary>
    private IEnumerator LoadLevelCo(int level)
    {
        Debug.Log("Unloading current scene...");
        Debug.Log(SceneManager.sceneCount);
        Debug.Log(SceneManager.GetActiveScene().name);
        SceneManager.UnloadScene(SceneManager.GetActiveScene().name);
        Resources.UnloadUnusedAssets();
        yield return 0;

        Debug.Log("Loading new scene");
        SceneManager.LoadScene(level);
    }

    [NonSerialized]
    public Camera MainCamera;

    /// <summary>
    /// Returns the screen width in a layout space that is always 768 units high. With a ratio below
    /// 1.8 both widths are width*768/height, so 1920x1080 gives 1365. On wider screens the safe
    /// width takes 0.15 off the ratio first: 2436x1125 (ratio about 2.165) gives a safe width of
    /// 768*2.015 = 1547 and a full width of 1662. Results are cached until the screen size changes.
    /// </summary>
    public static int GetScreenWidth(bool safeArea = true)
    {
        if (_lastWidth != Screen.width || _lastHeight != Screen.height)
        {
            _lastWidth = Screen.width;
            _lastHeight = Screen.height;

            if (Screen.width < Screen.height * 1.8f)
            {
                _safeWidth = _fullWidth = (int)(Screen.width * 768f / Screen.height);
            }
            else
            {
                _safeWidth = (int)(768 * ((float)Screen.width / Screen.height - 0.15f));
                _fullWidth = (int)(Screen.width * 768f / Screen.height);
            }
        }

        return safeArea ? _safeWidth : _fullWidth;
    }

    public static int GetScreenHeight()
    {
        // Fixed layout height that matches the 768 used in GetScreenWidth.
        return 768;
    }

    /// <summary>
    /// Uses the safe width. 1920x1080 gives 1365/768, about 1.78, which counts as wide; 1024x768
    /// gives 1.33, which does not.
    /// </summary>
    public static bool IsWideScreen()
    {
        return ((float)GetScreenWidth() / (float)GetScreenHeight()) > 1.7f;
    }

    /// <summary>
    /// Compares the layout aspect with 4:3 (1024x768). For example, a 1365-wide layout gives
    /// 1.777/1.333, about 1.33.
    /// </summary>
    public static float GetScreenAspectScale()
    {
        return ((float)GetScreenWidth() / (float)GetScreenHeight()) / (1024.0f / 768.0f);
    }

    public static float GetWidthAspectScale()
    {
        // Scale against a 1024-unit reference width; 1365 gives about 1.33.
        return GetScreenWidth() / 1024f;
    }

    public static float GetWidthAspectScale_WildScreen()
    {
        // Scale against a 1136-unit reference width; like the other helpers it uses the safe
        // width.
        return GetScreenWidth() / 1136f;
    }

    /// <summary>
    /// Boolean kept in PlayerPrefs as 0 or 1; a missing key reads as false.
    /// </summary>
    public bool WasPermanentPoppedUp
    {
        get
        {
            return PlayerPrefs.GetInt("Popup_01", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("Popup_01", value ? 1 : 0);
        }
    }

    public bool WasNoAdsPoppedUp
    {
        get
        {
            return PlayerPrefs.GetInt("Popup_02", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("Popup_02", value ? 1 : 0);
        }
    }

    /// <summary>
    /// Asks the server for purchases that are still pending, sending command 4003 with the user ID.
    /// The result comes back in OnGetPendingPurchasesSuccessful or, on failure,
    /// OnGetPendingPurchasesFailed.
    /// </summary>
    public void GetPendingPurchases()
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", "" + 4003);
        ServerCommunication.Instance.AddParams("userID", User.Me.ID.ToString());
        ServerCommunication.Instance.StartGameRequest(OnGetPendingPurchasesSuccessful, OnGetPendingPurchasesFailed);
    }

    private void OnGetPendingPurchasesFailed(string error)
    {
        Debug.Log("PENDING FAILED");
    }

    /// <summary>
    /// For each pending purchase whose "sts" is 1, the purchase-success event is raised with the
    /// "iapid" and "bid" values, and command 4002 is sent with that purchase's "trid".
    /// Acknowledgement only happens when a success handler is attached. Each field is read with
    /// ToString and int.Parse, so a missing or non-numeric value throws.
    /// </summary>
    private void OnGetPendingPurchasesSuccessful(ResponseMsg msg)
    {
        if (msg.data != null)
        {
            Hashtable data = (Hashtable)msg.data;
            if (data != null && data["purchases"] != null)
            {
                ArrayList purchases = (ArrayList)data["purchases"];
                foreach(object obj in purchases)
                {
                    Hashtable item = (Hashtable)obj;
                    if(int.Parse(item["sts"].ToString()) == 1)
                    {
                        if (PluginManager.iap.OnPurchaseSuccess != null)
                        {
                            PluginManager.iap.OnPurchaseSuccess((eIAP)int.Parse(item["iapid"].ToString()), int.Parse(item["bid"].ToString()));
                            ServerCommunication.Instance.ClearParams();
                            ServerCommunication.Instance.AddParams("cmd", "" + 4002);
                            ServerCommunication.Instance.AddParams("transactionID", item["trid"].ToString());                            
                            ServerCommunication.Instance.StartGameRequest();
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// -1 means no bundle purchase is in progress; every purchase outcome handler sets it back to
    /// -1 after reporting it.
    /// </summary>
    public static int LastBundleID
    {        
        get
        {
            return PlayerPrefs.GetInt("lbui", -1);
        }
        set
        {
            PlayerPrefs.SetInt("lbui", value);
        }            
    }
    
    /// <summary>
    /// Event handler that runs the reward flow as a coroutine on this component.
    /// </summary>
    public void OnIAPPurchasedGeneral(eIAP iapId, int bundleID)
    {
        StartCoroutine(OnIAPPurchasedGeneralIE(iapId, bundleID));
    }

    /// <summary>
    /// Before the user is logged in and has reached the main menu, the purchase is only added to
    /// User.earlyIAPs and nothing is granted here. After that, rewards come from the IAP data (with
    /// the holiday multiplier) or, when there is none, from the bundle with the given ID. Once the
    /// validating window is up, the reward goes to the inventory, and the inventory reports back
    /// through OnAddRewardSuccess or OnAddRewardFailed.
    /// </summary>
    public IEnumerator OnIAPPurchasedGeneralIE(eIAP iapId, int bundleID)
    {
        if (!User.IsloggedIn || !GUI_MainMenu.isMainMenuReached)
        {
            User.earlyIAPs.Add(iapId);
            yield break;
        }

        DReward reward = null;
        DBundle bundle = null;
        float vipPoint = 0;

        DIAP data = IAPDatas.GetIAPData(iapId);
        if (data != null)
        {
            // IAP data has priority over the bundle. bundle stays null on this path, so
            // OnAddRewardSuccess later reports and completes offers only for bundle purchases.
            reward = data.GetRewardByMul(GameDatas.GetHolidayContentIAPMul(iapId));
            vipPoint = data.GetVipPoint(VIPSystem.VIP_POINTS_TIER_1, VIPSystem.VIP_POINTS_TIER_100);
        }
        else
        {
            bundle = BundleDatas.GetBundleData(bundleID);
            if (bundle != null)
            {
                reward = bundle.Reward;
                vipPoint = bundle.GetVipPoint(VIPSystem.VIP_POINTS_TIER_1, VIPSystem.VIP_POINTS_TIER_100);
            }
        }

        yield return GUI_2D.Instance.CloseIE<GUI_PurchaseLoading>();
        yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

        // With no IAP data and no bundle for the ID, the failure path closes the purchase windows
        // and enables bundle input again.
        if (reward == null)
        {
            OnAddRewardFailed("no reward data");
            yield break;
        }

        // Items the user already owns are swapped for token-based replacements before the reward
        // is added.
        reward = User.Me.Inventory.ReplaceOwnedItemsWithTokenRequirement(reward, false);
        // The five trailing arguments are handed to OnAddRewardSuccess as p[0]..p[4] in this
        // order: bundle, iapId, data, bundleID, reward. Changing the order here requires the same
        // change in the casts there.
        User.Me.Inventory.AddReward(reward, (int)vipPoint, reward.GetPrestigePointToGet(), OnAddRewardSuccess, OnAddRewardFailed, eRewardType.IAPPurchasedGeneral, bundle, iapId, data, bundleID, reward);
    }

    /// <summary>
    /// Runs once the inventory has accepted the reward. The user is marked as a payer, ads are
    /// switched off, purchase and offer windows are closed, the inventory's own success handling
    /// runs, and then the method waits for vehicle and weapon buy windows to close. After that it
    /// advances the matching special offer or sale timer, refreshes open screens and reports the
    /// purchase.
    /// </summary>
    private IEnumerator OnAddRewardSuccess(params object[] p)
    {
        DBundle bundle = (DBundle)p[0];
        eIAP iapId = (eIAP)p[1];
        DIAP data = (DIAP)p[2];
        int bundleID = (int)p[3];
        DReward reward = (DReward)p[4];

        QuestSystem.OnEvent(Mission.eType.BuyIAP, 1, true);
        User.Me.HasIAP_Any = true;
        AdManager.AdsEnabled = false;
        LastBundleID = -1;

        if (PluginManager.Support != null)
        {
            if (data != null)
            {
                PluginManager.Support.leaveBreadCrumb("Purchase Success: " + iapId.ToString() + " - data.ItemID: " + data.ItemID);
            }
            else if (bundle != null)
            {
                PluginManager.Support.leaveBreadCrumb("Purchase Success: " + iapId.ToString() + " - bundle.ItemID: " + bundle.ItemID);
            }
        }
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.CloseIE<GUI_PurchaseLoading>();
        yield return GUI_2D.Instance.CloseIE<GUI_SpecialOffer_Mix>();
        yield return GUI_2D.Instance.CloseIE<GUI_SpecialOffer_Vehicle>();
        yield return GUI_2D.Instance.CloseIE<GUI_SpecialOffer_Weapon>();
        yield return GUI_2D.Instance.CloseIE<GUI_OutOfEnergy_Popup>();

        yield return User.Me.Inventory.OnAddRewardSuccess(p);

        // Waits frame by frame while a vehicle or weapon buy window is still open, so the
        // refreshes below see the final state.
        while (GUI_2D.Instance.Get<GUI_Buy_Car>() != null || GUI_2D.Instance.Get<GUI_Buy_Weapon>() != null)
        {
            yield return 0;
        }

        if (GUI_2D.Instance.Get<GUI_Store_BundlePage>() != null)
        {
            GUI_2D.Instance.Get<GUI_Store_BundlePage>().SetBundleItemsInputEnabled(true);
        }

        // Only the first matching offer type is completed: special offer, then flash sale, then
        // hot sale.
        if (bundle != null)
        {
            if (GameDatas.USE_SPECIAL_OFFER && bundle.SpecialID == SpecialOfferDatas.CurrentSpecialOfferID)
            {
                SpecialOfferDatas.SetNextSpecialOffer(bundle as DBundleSpecialOffer);
            }
            else if (GameDatas.USE_FLASH_SALE && FlashSaleManager.Instance.SpecialID == bundle.SpecialID)
            {
                FlashSaleManager.Instance.CompleteTimer();
            }
            else if (HotSaleManager.Instance.SpecialID == bundle.SpecialID)
            {
                HotSaleManager.Instance.CompleteTimer();
            }
        }

        if (GUI_2D.Instance.Get<GUI_Store_BundlePage>() != null)
        {
            GUI_2D.Instance.Get<GUI_Store_BundlePage>().Refresh();
            GUI_2D.Instance.Get<GUI_Store_BundlePage>().SetBundleItemsInputEnabled(true);
        }
        if (GUI_2D.Instance.Get<GUI_Inventory_ItemsPage>() != null) GUI_2D.Instance.Get<GUI_Inventory_ItemsPage>().Refresh();
        if (GUI_2D.Instance.Get<GUI_Inventory_ForgePage>() != null) GUI_2D.Instance.Get<GUI_Inventory_ForgePage>().Refresh();
        GUI_2D.Instance.RefreshStartGame();
        if (GUI_2D.Instance.Get<GUI_Garage>() != null) GUI_2D.Instance.Get<GUI_Garage>().RefreshVehicleInfos();
        if (GUI_2D.Instance.Get<GUI_Weapons>() != null) GUI_2D.Instance.Get<GUI_Weapons>().RefreshWeapon(false);
        if (GUI_CarCustomization.Instance != null) GUI_CarCustomization.Instance.Refresh();

        Dictionary<string, object> a_data = new Dictionary<string, object>();
        a_data.Add("Tier", ((int)User.GetMaxLevel().tier).ToString());
        a_data.Add("Level", User.GetMaxLevel().levelID.ToString());
        a_data.Add("Cash", User.Me.Inventory.Get(eItemID.coin));
        a_data.Add("Gold", User.Me.Inventory.Get(eItemID.gold));
        a_data.Add("IAP", iapId);
        a_data.Add("Validated", true);
        a_data.Add("FromStore", (GUI_2D.Instance.Get<GUI_Store>() != null).ToString());
        a_data.Add("ID", IAPManager.LastIAPName);
        a_data.Add("FlashSale", IAPManager.isFlashSale.ToString());

        PluginManager.analytics.TrackEvent(eEvent.BuyIAP, a_data, false);
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("iapID", ((int)iapId).ToString());
        attributes.Add("bundleID", bundleID.ToString());
        attributes.Add("outcome", "Successful");
        Dictionary<string, float> metrics = new Dictionary<string, float>();
        PluginManager.analytics.TrackEvent(eEvent.AMA_IAPEnd, attributes, metrics);
        // Status 1 reports success to AdminTool; the failed and cancelled handlers send 2 and 3.
        AdminTool.Instance.Send_Purchase(iapId, bundleID, 1, "purchase successful");
        User.Me.AddIAPToBulk();
    }

    /// <summary>
    /// Failure callback for the reward: the in-progress bundle is cleared, the validating and
    /// loading windows close at once, and bundle input is enabled again.
    /// </summary>
    private void OnAddRewardFailed(string message)
    {
        LastBundleID = -1;
        GUI_2D.Instance.CloseImmediate<GUI_Validating>();
        GUI_2D.Instance.CloseImmediate<GUI_PurchaseLoading>();
        if (GUI_2D.Instance.Get<GUI_Store_BundlePage>() != null)
            GUI_2D.Instance.Get<GUI_Store_BundlePage>().SetBundleItemsInputEnabled(true);
    }

    /// <summary>
    /// Logs and reports the failure with the bundle ID before resetting it, closes the loading
    /// window, then shows a localized message chosen by the failure reason.
    /// </summary>
    public void OnPurchaseFailedGeneral(eIAP iapId, PurchaseFailureReason error)
    {
        if (PluginManager.Support != null)
        {
            PluginManager.Support.leaveBreadCrumb("Purchase Failed: " + iapId.ToString() + " - " + error);
        }

        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("iapID", ((int)iapId).ToString());
        attributes.Add("bundleID", LastBundleID.ToString());
        attributes.Add("outcome", "Failed " + error.ToString());
        Dictionary<string, float> metrics = new Dictionary<string, float>();
        PluginManager.analytics.TrackEvent(eEvent.AMA_IAPEnd, attributes, metrics);
        AdminTool.Instance.Send_Purchase(iapId, LastBundleID, 2, error.ToString());
        LastBundleID = -1;
        if (GUI_2D.Instance.Get<GUI_Store_BundlePage>() != null)
            GUI_2D.Instance.Get<GUI_Store_BundlePage>().SetBundleItemsInputEnabled(true);
        GUI_2D.Instance.CloseImmediate<GUI_PurchaseLoading>();


        string errorMessage;

        // Each known reason has its own localization key; Unknown and any other value share the
        // generic key.
        switch (error)
        {
            case PurchaseFailureReason.DuplicateTransaction:
                errorMessage = "PURCHASE_failed_duplicate";
                break;
            case PurchaseFailureReason.PaymentDeclined:
                errorMessage = "PURCHASE_failed_payment_declined";
                break;
            case PurchaseFailureReason.UserCancelled:
                errorMessage = "PURCHASE_failed_cancelled_by_user";
                break;
            case PurchaseFailureReason.SignatureInvalid:
                errorMessage = "PURCHASE_failed_invalid_signature";
                break;
            case PurchaseFailureReason.ProductUnavailable:
                errorMessage = "PURCHASE_failed_item_unavailable";
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                errorMessage = "PURCHASE_failed_can_not_connect";
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                errorMessage = "PURCHASE_failed_pending";
                break;
            case PurchaseFailureReason.Unknown:
                errorMessage = "PURCHASE_failed_unknown_error";
                break;
            default:
                errorMessage = "PURCHASE_failed_unknown_error";
                break;
        }

        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>( RC4.Localize("PURCHASE_failed"), RC4.Localize(errorMessage)));
    }

    /// <summary>
    /// Reports the cancellation with status 3 and the current bundle ID, clears that ID, enables
    /// bundle input again and closes the loading window.
    /// </summary>
    public void OnPurchaseCancelledGeneral(eIAP iapId)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("iapID", ((int)iapId).ToString());
        attributes.Add("bundleID", LastBundleID.ToString());
        attributes.Add("outcome", "Cancelled");
        Dictionary<string, float> metrics = new Dictionary<string, float>();
        PluginManager.analytics.TrackEvent(eEvent.AMA_IAPEnd, attributes, metrics);
        AdminTool.Instance.Send_Purchase(iapId, LastBundleID, 3, "purchase cancelled");
        LastBundleID = -1;
        if (GUI_2D.Instance.Get<GUI_Store_BundlePage>() != null)
            GUI_2D.Instance.Get<GUI_Store_BundlePage>().SetBundleItemsInputEnabled(true);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_PurchaseLoading>());
    }

    /// <summary>
    /// Once product information arrives, the store and inventory pages that are open are refreshed.
    /// </summary>
    private void OnIAPProductsSet()
    {
        if (GUI_2D.Instance.Get<GUI_Store>() != null) GUI_2D.Instance.Get<GUI_Store>().Refresh();

        if (GUI_2D.Instance.Get<GUI_Inventory_ItemsPage>() != null) GUI_2D.Instance.Get<GUI_Inventory_ItemsPage>().Refresh();
        if (GUI_2D.Instance.Get<GUI_Inventory_ForgePage>() != null) GUI_2D.Instance.Get<GUI_Inventory_ForgePage>().Refresh();
    }
        
    /// <summary>
    /// Set by whoever requests a video ad; the start, cancel and reward analytics events attach it
    /// as the ad location.
    /// </summary>
    public static string lastVideoAdLocation = "";
    private void OnVideoAdStarted(eAdNetwork network)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("adNetwork", "" + network.ToString());
        attributes.Add("location", lastVideoAdLocation);
        Dictionary<string, float> metrics = new Dictionary<string, float>();
        PluginManager.analytics.TrackEvent(eEvent.AMA_AdStart, attributes, metrics);
    }

    /// <summary>
    /// One-shot callbacks for the next video ad. Finishing runs LastVideoAction, cancelling runs
    /// LastVideoFailedAction, and both are cleared in either case so a later ad can't run stale
    /// actions.
    /// </summary>
    public static dOnIEnumerator LastVideoAction = null;
    public static dOnIEnumerator LastVideoFailedAction = null;
    private void OnVideoFinished(eAdNetwork network)
    {
        if (LastVideoAction != null)
        {
            GUI_2D.Instance.StartCoroutine(LastVideoAction());
        }
        LastVideoAction = null;
        LastVideoFailedAction = null;
    }
    private void OnVideoCancelled(eAdNetwork network)
    {
        if (LastVideoFailedAction != null)
        {
            GUI_2D.Instance.StartCoroutine(LastVideoFailedAction());
        }
        LastVideoAction = null;
        LastVideoFailedAction = null;
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("adNetwork", "" + network.ToString());
        attributes.Add("location", lastVideoAdLocation);
        Dictionary<string, float> metrics = new Dictionary<string, float>();
        PluginManager.analytics.TrackEvent(eEvent.AMA_AdFail, attributes, metrics);
    }

    /// <summary>
    /// Only reports the reward to analytics; any reward granting happens through LastVideoAction.
    /// </summary>
    private void OnVideoAdRewardEarned(eAdNetwork network, int amount)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("adNetwork", "" + network.ToString());
        attributes.Add("location", lastVideoAdLocation);
        Dictionary<string, float> metrics = new Dictionary<string, float>();
        PluginManager.analytics.TrackEvent(eEvent.AMA_AdEnd, attributes, metrics);
    }

    private void OnLoggedIn(eSocialAdapter adapter)
    {
        Debug.Log("cGame.OnLoggedIn1");
        User.SetSocialUserName();
        // The Facebook user is fetched from the server only when this adapter logged in and the
        // social plugin reports its client as not logged in.
        if (adapter == eSocialAdapter.Facebook && !PluginManager.social.IsClientLoggedIn(eSocialAdapter.Facebook))
        {
            Debug.Log("cGame.OnLoggedIn2");
            User.SERVER_GetFBUser(PluginManager.social.GetID(eSocialAdapter.Facebook));
        }
    }

    /// <summary>
    /// One-shot action run after a successful share; failure or completion clears it.
    /// </summary>
    public static dOnIEnumerator LastShareAction = null;
    private void OnShared(eSocialAdapter adapter)
    {
        GUI_2D.Instance.StartCoroutine(OnSharedIE());
    }

    /// <summary>
    /// Waits for the share action before clearing it, so an action that sets a new LastShareAction
    /// while it runs has that value cleared too.
    /// </summary>
    private IEnumerator OnSharedIE()
    {
        if (LastShareAction != null)
        {
            yield return LastShareAction();
        }
        LastShareAction = null;
    }

    private void OnShareFailed(eSocialAdapter adapter, string message)
    {
        LastShareAction = null;
    }
    
    private void OnLoadedFriends(eSocialAdapter adapter)
    {

    }
    private void OnLoadFriendsFailed(eSocialAdapter adapter, string message)
    {

    }

    private void OnVIPLevelUp(int newLevel)
    {
        GUI_2D.Instance.StartCoroutine(OnVIPLevelUp_IE(newLevel));
    }

    /// <summary>
    /// Waits until no reward window is open, then replaces any existing VIP level-up timer with one
    /// that starts at the current server time, so at most one such timer is kept.
    /// </summary>
    private IEnumerator OnVIPLevelUp_IE(int newLevel)
    {
        while (GUI_2D.Instance.Get<GUI_GetReward>() != null)
            yield return 0;

        User.Me.RemoveTimer(eTimerType.vipLevelUp);
        TimerSaveData timerSaveData = new TimerSaveData(eTimerType.vipLevelUp, newLevel, 0, 0, ServerCommunication.Instance.GetServerTime().AddSeconds(0).Ticks);
        User.Me.AddTimer(timerSaveData);

        if (GUI_2D.Instance.Get<GUI_VIPInfo>() != null)
            GUI_2D.Instance.Get<GUI_VIPInfo>().RefreshVIP();

        if (GUI_2D.Instance.guiTopBar != null)
            GUI_2D.Instance.guiTopBar.RefreshParams();
    }

    /// <summary>
    /// Energy changed; the start-game screen, top bar and every open screen that shows energy are
    /// refreshed.
    /// </summary>
    private void OnGetEnergy()
    {
        GUI_2D.Instance.RefreshStartGame();
        if (GUI_2D.Instance.Get<GUI_MainMenu>() != null)
            GUI_2D.Instance.Get<GUI_MainMenu>().RefreshEnergy();

        if (GUI_2D.Instance.Get<GUI_GuildMenu>() != null)
            GUI_2D.Instance.Get<GUI_GuildMenu>().RefreshEnergy();

        if (GUI_2D.Instance.Get<GUI_PVP_ArenaInfo>() != null)
            GUI_2D.Instance.Get<GUI_PVP_ArenaInfo>().Refresh();

        if (GUI_2D.Instance.Get<GUI_Endurance_Info>() != null)
            GUI_2D.Instance.Get<GUI_Endurance_Info>().RefreshEnergy();

        GUI_2D.Instance.RefreshTopBarEnegy();
    }

    /// <summary>
    /// The mission vehicle has priority when game logic exists. Otherwise the garage vehicle is
    /// used; with neither, null is returned.
    /// </summary>
    public Vehicle GetVehicle()
    {
        if (GameLogic.Instance != null && GameLogic.Instance.vehicle != null)
        {
            return GameLogic.Instance.vehicle;
        }
        else if (GarageLogic.Instance != null)
        {
            return GarageLogic.Instance.GetVehicle();
        }
        return null;
    }

    /// <summary>
    /// Adds the weapon part with the given ID to the current vehicle and records it as the selected
    /// weapon.
    /// </summary>
    public void SetupWeapon(int partID)
    {
        Vehicle vehicle = Instance.GetVehicle();

        if (vehicle == null || vehicle.vehicleModel == null) return;

        PartResourceData data = PartResourceData.GetPartResourcesDataByPartID(partID);
        Part sourcePart = vehicle.vehicleModel.GetAddedPart(partID);

        // Continues only when the part isn't on the vehicle yet and resource data exists for it.
        if (sourcePart != null || data == null) return;
        
        if (sourcePart != null)
        {
            if (!vehicle.vehicleModel.IsStockPart(data.PartID))
            {
                vehicle.vehicleModel.RemovePart(sourcePart);
                vehicle.vehicleModel.CheckStockParts();
            }            
        }
        else
        {
            vehicle.vehicleModel.SetUpPart(data, true);
        }

        sourcePart = vehicle.vehicleModel.GetAddedPartAtPlacement(ePartPlacement.Weapon);
		User.Me.SelectedWeapon = partID;
    }

    /// <summary>
    /// Checks balance data for features that unlock at the same point and logs them as errors. Each
    /// unlock is keyed as tier*10000 + level. Vehicles and weapons use requiredLevelId + 1, while
    /// missions use RequiredLevel as is. For example, a tier 2 weapon needing level 5 goes under
    /// 20006 and decodes back to tier 2, level 6. The key assumes levels stay below 10000.
    /// </summary>
    public static void WriteUnlockLevels()
    {        
        Dictionary<int, List<string>> dict = new Dictionary<int, List<string>>();
        foreach (VehicleDatas data in VehicleDatas.datas)
        {
            // Vehicles and weapons with no required level are skipped, so only real unlocks are
            // compared.
            if (data.requiredLevelId > 0)
            {
                if (!dict.ContainsKey((int)data.tier * 10000 + data.requiredLevelId + 1))
                {
                    dict.Add((int)data.tier * 10000 + data.requiredLevelId + 1, new List<string>() { data.Name() });
                }
                else
                {
                    dict[(int)data.tier * 10000 + data.requiredLevelId + 1].Add(data.Name());
                }
            }
        }

        foreach (WeaponDatas data in WeaponDatas.datas)
        {
            if (data.requiredLevelId > 0)
            {
                if (!dict.ContainsKey((int)data.requiredTier * 10000 + data.requiredLevelId + 1))
                {
                    dict.Add((int)data.requiredTier * 10000 + data.requiredLevelId + 1, new List<string>() { data.Name() });
                }
                else
                {
                    dict[(int)data.requiredTier * 10000 + data.requiredLevelId + 1].Add(data.Name());
                }
            }
        }

        foreach (GameMode mode in MissionSystem.MissionLevels)
        {
            if (!dict.ContainsKey((int)mode.RequiredTier * 10000 + mode.RequiredLevel))
            {
                dict.Add((int)mode.RequiredTier * 10000 + mode.RequiredLevel, new List<string>() { mode.levelID + " - " + mode.LevelMode + " - " + mode.Name });
            }
            else
            {
                dict[(int)mode.RequiredTier * 10000 + mode.RequiredLevel].Add(mode.levelID + " - " + mode.LevelMode + " - " + mode.Name);
            }
        }

        bool reported = false;
        foreach(var d in dict)
        {            
            eTier tier = (eTier)(d.Key / 10000);
            int level = d.Key % 10000;
            // Level 0 keys are ignored. Any key with two or more entries is logged, with the
            // header printed only before the first such group.
            if(level > 0 && d.Value.Count > 1)
            {
                if(!reported)
                {
                    Debug.LogError("DUPLICATED FEATURE UNLOCKS!!!!");
                    reported = true;
                }
                foreach (string s in d.Value) if (s != null) Debug.LogError(tier + " - " + level + " - " + s);
                
            }
        }
    }

    /// <summary>
    /// Rebuilds the attributes that OnApplicationPause stored and sends them as the session-end
    /// event. SessionEndTime is then set to DateTime.MinValue so HandleSession won't send it again,
    /// and sessionID is reset so the next session gets a new number.
    /// </summary>
    private void SendSessionEndEvent()
    {
        string data = PlayerPrefs.GetString("SessionEndString", string.Empty);
        if (data == string.Empty)
        {
            Debug.LogError("AMAZON ANALYTICS SESSION END ERROR");
        }

        Dictionary<string, string> attributes = new Dictionary<string, string>();
        TempDictArrayWrapper tempArrayWrapper = JsonUtility.FromJson<TempDictArrayWrapper>(data);
        for (int i = 0; i < tempArrayWrapper.objects.Length; i++)
        {
            attributes.Add(tempArrayWrapper.objects[i].key, tempArrayWrapper.objects[i].value);
        }

        Dictionary<string, float> metrics = new Dictionary<string, float>();
        PluginManager.analytics.TrackEvent(eEvent.AMA_SessionEnd, attributes, metrics);

        PlayerPrefs.SetString("SessionEndTime", DateTime.MinValue.ToString());
        sessionID = -1;
    }

    /// <summary>
    /// Decides whether a new analytics session begins. With no stored end time (first run) it sends
    /// a start and stores DateTime.MinValue. A MinValue end time means no session is waiting to
    /// close, so nothing happens. An end time at least one minute old ends the old session and
    /// starts a new one. For example, resuming 30 seconds after a pause keeps the same session, and
    /// the next pause overwrites the stored time.
    /// </summary>
    public void HandleSession()
    {
        if (PlayerPrefs.HasKey("SessionEndTime"))
        {

            DateTime endTime = DateTime.Parse(PlayerPrefs.GetString("SessionEndTime", string.Empty));
            if (endTime == DateTime.MinValue)
            {
                return;
            }

            if ((DateTime.Now - endTime).TotalMinutes >= 1f)
            {
                SendSessionEndEvent();

                Dictionary<string, string> attributes = new Dictionary<string, string>();
                Dictionary<string, float> metrics = new Dictionary<string, float>();
                PluginManager.analytics.TrackEvent(eEvent.AMA_SessionStart, attributes, metrics);
            }

        }
        else
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            Dictionary<string, float> metrics = new Dictionary<string, float>();
            PluginManager.analytics.TrackEvent(eEvent.AMA_SessionStart, attributes, metrics);
            PlayerPrefs.SetString("SessionEndTime", DateTime.MinValue.ToString());
        }
    }

    /// <summary>
    /// Opens the privacy policy page with Application.OpenURL.
    /// </summary>
    public static void OpenPrivacy()
    {
        Application.OpenURL("https://www.publisher.example/privacy-policy/");
    }

    /// <summary>
    /// Opens the terms of service page with Application.OpenURL.
    /// </summary>
    public static void OpenTOS()
    {
        Application.OpenURL("https://www.publisher.example/terms-of-service/");
    }

    /// <summary>
    /// Opens the page with loot box chances through Application.OpenURL.
    /// </summary>
    public static void OpenChances()
    {
        Application.OpenURL("http://download.studio.example/Studio/GCZLootboxChances/chances.html");

    }
}
