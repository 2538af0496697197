/*
 * The local player's profile and session, exposed as statics over the one UserInfo in Me. Reading
 * Me the first time runs LoadData, which rebuilds the profile, inventory, settings and what's-new
 * ids from PlayerPrefs. SaveData writes them back, while most changes only set
 * CGame.needToSaveUserData. The server reply handlers fill the profile and reload the balance
 * tables, and each of them, like Reset, ends by rebuilding the six energies. CheckTimers marks the
 * timers that have run out and hands bought cars, weapons and parts to Deliver. CompleteTimer
 * grants a timer's result, removes it and flags a save.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The local player. User.Me is the profile (a UserInfo that is a User); the statics are the
/// player's session state, settings and the helpers the screens call by type name. The profile is
/// kept in PlayerPrefs: "PlayerData" holds UserInfo.SaveMyInfo, "PlayerInventory" holds
/// UserInventory.SaveMyInventory, both as JSON, beside the settings keys below.
/// </summary>
public class User : UserInfo
{
    /// <summary>
    /// The key holding the server user id; with no id saved, LoadData creates the user with -1.
    /// </summary>
    private const string PREFS_ID = "UserID";
    private const string PREFS_INFO = "PlayerData";
    private const string PREFS_INVENTORY = "PlayerInventory";
    private const string PREFS_WHATSNEW = "ShowedWhatsNew";
    /// <summary>
    /// The last balance's mystery-box section, written by OnBalanceArrived and read back by
    /// LoadData before the inventory is loaded.
    /// </summary>
    private const string PREFS_BOXES = "MysteryBoxes";

    /// <summary>
    /// Null until Me is first read; the other members reach the profile through Me.
    /// </summary>
    private static UserInfo _me;

    public User(int id) : base(id)
    {
    }

    /// <summary>
    /// Creates and loads the profile on first read, so any static below that goes through Me may
    /// trigger a full PlayerPrefs load.
    /// </summary>
    public static UserInfo Me
    {
        get
        {
            if (_me == null)
                LoadData();
            return _me;
        }
    }

    #region Session state
    public static int LastSelectedLevelId = -1;
    public static eTier LastSelectedTier = eTier.tier1;
    /// <summary>
    /// Saved under its own PlayerPrefs key; OnBalanceArrived sets it from the version of the
    /// balance just loaded.
    /// </summary>
    public static string LastBalanceVersion = "0";
    public static bool IsloggedIn;
    public static bool IsLogInFinished;
    public static bool WaitForUserSelection;
    public static float CrateGenerateMaxDistance = 700f;
    public static List<eIAP> earlyIAPs = new List<eIAP>();
    /// <summary>
    /// The number of timers CheckTimers has marked as just completed; CompleteTimer takes one off
    /// when such a timer ends, and the count never goes below zero.
    /// </summary>
    public static int completeTimerCount;
    public static bool IsJustPlayedTurret;
    public static bool IsBeastmodeWatched;
    /// <summary>
    /// Holds the id of the current attention message, or -1 when there is none or the request
    /// failed.
    /// </summary>
    public static int AttentionID = -1;
    public static string AttentionMessage = string.Empty;
    public static int RetentionPoints;
    public static int RetentionLevel;
    /// <summary>
    /// All six stay null until InitEnergySystem runs, and CheckTimers skips any that are null.
    /// </summary>
    public static EnergySystem Energy_Story;
    public static EnergySystem Energy_Challenge;
    public static EnergySystem Energy_Endurance;
    public static EnergySystem Energy_PVP;
    public static EnergySystem Energy_Turret;
    public static EnergySystem Energy_Guild;

    // The story tiers, in order; eTier.tier_MAX is their upper bound.
    public static readonly eTier[] tierTypes = new eTier[] { eTier.tier1, eTier.tier2, eTier.tier3, eTier.tier4 };

    /// <summary>
    /// Stays at MaxValue until something calls SetLastActiveTime; these three times are only read
    /// and written through the accessors at the end of the class.
    /// </summary>
    private static DateTime lastActiveTime = DateTime.MaxValue;
    private static DateTime lastPlayTimeSaveDataTime = DateTime.MinValue;
    private static DateTime lastLocalSaveDataTime = DateTime.MinValue;
    /// <summary>
    /// The ids of the what's-new entries already shown, saved as a JSON array of strings under
    /// PREFS_WHATSNEW.
    /// </summary>
    private static List<int> showedWhatsNew = new List<int>();
    #endregion

    #region Settings (kept in PlayerPrefs by SaveData)
    /// <summary>
    /// These defaults hold only until LoadData runs, which replaces each with its PlayerPrefs
    /// value, using the same defaults when a key is missing.
    /// </summary>
    public static bool IsSoundEnabled = true;
    public static bool IsMusicEnabled = true;
    public static bool IsNotificationEnabled = true;
    public static bool IsGoreModeEnabled = true;
    public static eQuality Quality = eQuality.high;
    public static bool IsAvatarSet;
    public static bool IsSocialNameSet;
    public static bool IsRated;
    public static string lastVersion = string.Empty;
    #endregion

    #region The local profile by type name
    /// <summary>
    /// Like the other `new` members below, this hides the UserInfo member and forwards it to the
    /// profile in Me.
    /// </summary>
    public static new int ID
    {
        get { return Me.ID; }
        set { Me.ID = value; }
    }

    public static new string Name
    {
        get { return Me.Name; }
    }

    public static int SelectedAvatar
    {
        get { return Me.AvatarID; }
    }

    public static new int SelectedWeapon
    {
        get { return Me.SelectedWeapon; }
        set { Me.SelectedWeapon = value; }
    }

    public static new int SelectedVehicle
    {
        get { return Me.SelectedVehicle; }
    }

    public static new int PlayCount
    {
        get { return Me.PlayCount; }
    }

    public static new MenuTutorial.eID ActualTutorialId
    {
        get { return Me.ActualTutorialId; }
        set { Me.ActualTutorialId = value; }
    }

    public static new Dictionary<eTier, int> ActualMissionLevel
    {
        get { return Me.ActualMissionLevel; }
    }

    /// <summary>
    /// Gives none when the selected weapon has no WeaponDatas.
    /// </summary>
    public static eWeaponCollection SelectedWeaponCollection
    {
        get
        {
            WeaponDatas wd = WeaponDatas.GetDatas(Me.SelectedWeapon);
            return wd != null ? wd.collection : eWeaponCollection.none;
        }
    }

    /// <summary>
    /// A GuildID of zero or less counts as no guild.
    /// </summary>
    public static bool IsInGuild
    {
        get { return Me.GuildID > 0; }
    }

    /// <summary>The player's item amounts by item (or RewardType, which has the same values).</summary>
    public static readonly UserParams Params = new UserParams();

    /// <summary>
    /// Indexes the inventory amounts. The RewardType indexer casts to eItemID, so `Params[type] +=
    /// n` reads the amount and then sets it through Inventory.Set.
    /// </summary>
    public class UserParams
    {
        public int this[eItemID itemID]
        {
            get { return Me.Inventory.Get(itemID); }
            set { Me.Inventory.Set(itemID, value); }
        }

        public int this[RewardType type]
        {
            get { return this[(eItemID)type]; }
            set { this[(eItemID)type] = value; }
        }
    }

    /// <summary>
    /// Only flags the profile for saving; nothing is written to PlayerPrefs here.
    /// </summary>
    public static void OnParamChanged()
    {
        Me.Inventory.OnParamChanged();
        CGame.needToSaveUserData = true;
    }

    public static new void CheckWeapon()
    {
        Me.CheckWeapon();
    }

    public static new PVPSaveData GetPVPSaveData(int pvpID)
    {
        return Me.GetPVPSaveData(pvpID);
    }

    /// <summary>
    /// Gives the ammo count as text for the four gun collections and "0" for any other collection.
    /// </summary>
    public static string GetAmmo(eWeaponCollection collection)
    {
        switch (collection)
        {
            case eWeaponCollection.minigun: return Me.Inventory.GetAmmo(eItemID.ammo_minigun).ToString();
            case eWeaponCollection.shotgun: return Me.Inventory.GetAmmo(eItemID.ammo_shotgun).ToString();
            case eWeaponCollection.rifle: return Me.Inventory.GetAmmo(eItemID.ammo_rifle).ToString();
            case eWeaponCollection.rocket: return Me.Inventory.GetAmmo(eItemID.ammo_rocket).ToString();
        }
        return "0";
    }
    #endregion

    #region Save and load
    /// <summary>
    /// Creates the local profile: defaults first (Reset), then the saved profile and inventory.
    /// </summary>
    public static void LoadData()
    {
        // A first run has no saved id, so the user is created with id -1.
        UserInfo me = new User(PlayerPrefs.GetInt(PREFS_ID, -1));
        // Assigned before Reset and loading, so a read of Me during these steps returns this
        // object instead of starting LoadData again.
        _me = me;
        // Reset runs first so that the saved values read next overwrite the defaults, not the
        // other way round.
        me.Reset();
        me.LoadFromString(PlayerPrefs.GetString(PREFS_INFO, string.Empty));
        // A saved loot box is made from its balance row, and the balance arrives only after connecting: the last
        // balance's boxes are kept for it.
        MysteryBoxDatas.LoadMysteryBoxDatas(PlayerPrefs.GetString(PREFS_BOXES, string.Empty));
        // Comes after the box table has been loaded, so that saved boxes can be matched to their
        // rows.
        me.Inventory.LoadMyInventory(PlayerPrefs.GetString(PREFS_INVENTORY, string.Empty));

        IsSoundEnabled = PlayerPrefs.GetInt("IsSoundEnabled", 1) == 1;
        IsMusicEnabled = PlayerPrefs.GetInt("IsMusicEnabled", 1) == 1;
        IsNotificationEnabled = PlayerPrefs.GetInt("IsNotificationEnabled", 1) == 1;
        IsGoreModeEnabled = PlayerPrefs.GetInt("IsGoreModeEnabled", 1) == 1;
        Quality = (eQuality)PlayerPrefs.GetInt("Quality", (int)eQuality.high);
        IsAvatarSet = PlayerPrefs.GetInt("IsAvatarSet", 0) == 1;
        IsSocialNameSet = PlayerPrefs.GetInt("IsSocialNameSet", 0) == 1;
        IsRated = PlayerPrefs.GetInt("IsRated", 0) == 1;
        lastVersion = PlayerPrefs.GetString("lastVersion", string.Empty);
        LastBalanceVersion = PlayerPrefs.GetString("LastBalanceVersion", "0");
        // Defaults to 0 when no consent has been stored.
        me.GDPR_consent = PlayerPrefs.GetInt("GDPR_consent", 0);

        showedWhatsNew.Clear();
        // SaveData writes the ids as strings, so each entry is parsed back with Util.Int_TryParse;
        // anything other than a JSON array leaves the list empty.
        ArrayList shown = MiniJSON.JsonDecode(PlayerPrefs.GetString(PREFS_WHATSNEW, "[]")) as ArrayList;
        if (shown != null)
            foreach (object id in shown)
                showedWhatsNew.Add(Util.Int_TryParse(id.ToString()));
    }

    /// <summary>
    /// Reading Me here loads the profile first if needed. Everything is written in one pass and
    /// then flushed with PlayerPrefs.Save.
    /// </summary>
    public static void SaveData()
    {
        PlayerPrefs.SetInt(PREFS_ID, Me.ID);
        PlayerPrefs.SetString(PREFS_INFO, MiniJSON.JsonEncode(Me.SaveMyInfo()));
        PlayerPrefs.SetString(PREFS_INVENTORY, MiniJSON.JsonEncode(Me.Inventory.SaveMyInventory()));

        PlayerPrefs.SetInt("IsSoundEnabled", IsSoundEnabled ? 1 : 0);
        PlayerPrefs.SetInt("IsMusicEnabled", IsMusicEnabled ? 1 : 0);
        PlayerPrefs.SetInt("IsNotificationEnabled", IsNotificationEnabled ? 1 : 0);
        PlayerPrefs.SetInt("IsGoreModeEnabled", IsGoreModeEnabled ? 1 : 0);
        PlayerPrefs.SetInt("Quality", (int)Quality);
        PlayerPrefs.SetInt("IsAvatarSet", IsAvatarSet ? 1 : 0);
        PlayerPrefs.SetInt("IsSocialNameSet", IsSocialNameSet ? 1 : 0);
        PlayerPrefs.SetInt("IsRated", IsRated ? 1 : 0);
        PlayerPrefs.SetString("lastVersion", lastVersion);
        PlayerPrefs.SetString("LastBalanceVersion", LastBalanceVersion);
        PlayerPrefs.SetInt("GDPR_consent", Me.GDPR_consent);

        ArrayList shown = new ArrayList();
        foreach (int id in showedWhatsNew)
            shown.Add(id.ToString());
        PlayerPrefs.SetString(PREFS_WHATSNEW, MiniJSON.JsonEncode(shown));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Text that is not a JSON object gives an empty Hashtable rather than null.
    /// </summary>
    public static Hashtable ToHashTable(string s_data)
    {
        return MiniJSON.JsonDecode(s_data) as Hashtable ?? new Hashtable();
    }

    /// <summary>Starts the local player over: the profile and inventory back to their defaults.</summary>
    public static new void Reset()
    {
        // The defaults are saved at once, so the stored profile is overwritten by this call.
        Me.Reset();
        showedWhatsNew.Clear();
        InitEnergySystem();
        SaveData();
    }
    #endregion

    #region Server replies
    /// <summary>
    /// The balance reply (asked for with use_string) is the balance string itself. Balance loads
    /// its four sections (4 vehicles, 5 weapons, 7 general, 21 items); the client's tables stand
    /// where BALANCE_SECTIONS says. An empty section keeps its table.
    /// </summary>
    public static void OnBalanceArrived(string data)
    {
        // Balance.Init takes a Hashtable, so the raw string is wrapped with both the balance id
        // and the version set to BALANCE_VERSION_ID; a null reply becomes an empty balance string.
        Hashtable ht = new Hashtable
        {
            { "balanceID", ServerCommunication.BALANCE_VERSION_ID },
            { "version", ServerCommunication.BALANCE_VERSION_ID },
            { "platformID", ServerCommunication.PLATFORM_ID },
            { "balanceString", data ?? string.Empty },
            { "lt", string.Empty },
        };
        Balance.Instance.Init(ht);
        LastBalanceVersion = Balance.Instance.Version.ToString();

        // StringSplitOptions.None keeps empty sections, so the positions stay aligned with
        // BALANCE_SECTIONS; for example "a||||||c" splits into "a", "" and "c", and index 2 is
        // "c".
        string[] sections = Balance.Instance.BalanceString.Split(new string[] { "|||" }, StringSplitOptions.None);
        DateTime now = DailyBonus.GetNow();
        foreach (KeyValuePair<CGame.eBalanceType, int> pair in BALANCE_SECTIONS)
        {
            // A section that is missing because the string is short, or that is empty, is skipped,
            // so its table keeps what it held.
            if (pair.Value >= sections.Length || sections[pair.Value].Length == 0)
                continue;
            string section = sections[pair.Value];
            // Only the keys with a case below are loaded by this loop; vehicle, weapon, general,
            // offers, endurance, challange, turret, retentionReward and items are passed over
            // here.
            switch (pair.Key)
            {
                // MissionSystem reads the road lists the levels refer to, then the levels and the other modes' tables.
                case CGame.eBalanceType.level: MissionSystem.LoadBalance(Balance.Instance.BalanceString); break;
                case CGame.eBalanceType.parts: PartDatas.LoadPartDatas(section); break;
                case CGame.eBalanceType.bundles: BundleDatas.LoadBundleDatas(section); break;
                // The section is also stored in PlayerPrefs so that LoadData can rebuild the boxes
                // on the next start, before any balance arrives.
                case CGame.eBalanceType.mysteryboxes: MysteryBoxDatas.LoadMysteryBoxDatas(section); PlayerPrefs.SetString(PREFS_BOXES, section); break;
                case CGame.eBalanceType.vipSystem: VIPSystem.LoadVipSystemDatas(section); break;
                case CGame.eBalanceType.metascore: Metascore.LoadMetascoreDatas(section); break;
                case CGame.eBalanceType.quests: QuestSystem.LoadBalance(section); break;
                case CGame.eBalanceType.dailyreward: DailyBonus.LoadBalance(section); break;
                case CGame.eBalanceType.bounty: BountySystem.LoadBountyBalances(section); break;
                case CGame.eBalanceType.whatsNew: WhatsNewManager.LoadBalance(section); break;
                case CGame.eBalanceType.liveops: LiveOpsDatas.LoadBalance(section, now); break;
                case CGame.eBalanceType.guildWar: GuildWarEventDatas.LoadBalance(section); break;
                case CGame.eBalanceType.pvp: PvPManager.LoadBalance(section); break;
            }
        }
        // The energies are rebuilt only after every table in the loop has been loaded.
        InitEnergySystem();
    }

    /// <summary>Where each table stands in the balance string's "|||" sections.</summary>
    public static readonly Dictionary<CGame.eBalanceType, int> BALANCE_SECTIONS = new Dictionary<CGame.eBalanceType, int>
    {
        { CGame.eBalanceType.parts, 0 },
        { CGame.eBalanceType.mysteryboxes, 1 },
        { CGame.eBalanceType.bundles, 2 },
        { CGame.eBalanceType.liveops, 3 },
        { CGame.eBalanceType.vehicle, 4 },
        { CGame.eBalanceType.weapon, 5 },
        { CGame.eBalanceType.level, 6 },
        { CGame.eBalanceType.general, 7 },
        { CGame.eBalanceType.offers, 8 },
        { CGame.eBalanceType.vipSystem, 9 },
        { CGame.eBalanceType.metascore, 10 },
        { CGame.eBalanceType.pvp, 11 },
        { CGame.eBalanceType.endurance, 12 },
        { CGame.eBalanceType.challange, 13 },
        { CGame.eBalanceType.quests, 14 },
        { CGame.eBalanceType.dailyreward, 15 },
        { CGame.eBalanceType.turret, 16 },
        { CGame.eBalanceType.retentionReward, 17 },
        { CGame.eBalanceType.bounty, 18 },
        { CGame.eBalanceType.whatsNew, 19 },
        { CGame.eBalanceType.guildWar, 20 },
        { CGame.eBalanceType.items, 21 },
    };

    /// <summary>
    /// The login reply carries the user record (UserInfo.FromHashtable) and the access token. A
    /// record with an empty inventory is a new account: the local progress is sent up, and the
    /// starter reward is checked when the inventory has been taken.
    /// </summary>
    public static void OnLoggedIn(ResponseMsg msg)
    {
        // The id is taken from the message itself, even when the data is not a Hashtable.
        Me.ID = msg.userID;
        Hashtable ht = msg.data as Hashtable;
        ArrayList inventory = ht != null ? ht["inv"] as ArrayList : null;
        // Checked before FromHashtable runs; missing data, a missing inventory or an empty
        // inventory all count as a new account.
        bool isNewAccount = inventory == null || inventory.Count == 0;
        if (ht != null)
        {
            // The stored token is replaced only when the reply carries one.
            if (ht["tkn"] != null)
                ServerCommunication.accessToken = ht["tkn"].ToString();
            Me.FromHashtable(ht);
        }

        // Marks the client as logged in and the data for saving, then sends the follow-up requests
        // below.
        IsloggedIn = true;
        ServerCommunication.Instance.IsLoggedIn = true;
        ServerCommunication.Instance.IsGameplayEnabled = true;
        CGame.needToSaveUserData = true;

        VIPSystem.Instance.UpdateLevel();
        InitEnergySystem();
        QuestSystem.LoadQuests(null);
        AchievementSystem.Load();
        DailyBonus.CheckActualBonus();
        // The guild-war events and the inbox come with each login, as the Facebook login's reply fetches them (UserInfo).
        GuildWarEventManager.Instance.GuildWarEvent_GetAllEventInfo();
        MessageSystem.Instance.MessageSystem_GetMessages(100);

        // For a new account the local profile and inventory are uploaded to the server.
        if (isNewAccount)
        {
            Me.SendMyOldFullInfo();
            Me.Inventory.SendMyOldFullInventory();
        }
        // Set last, after every follow-up request above has been sent.
        IsLogInFinished = true;
    }

    public static void OnLoggedInFailed(string error)
    {
        Debug.LogError("Login failed: " + error);
    }

    public static void OnAttentionRequestCompleted(ResponseMsg msg)
    {
        Hashtable ht = msg.data as Hashtable;
        // A missing id gives -1 and a missing message gives an empty string; the main menu, if it
        // is open, redraws its attention marker.
        AttentionID = ht != null && ht["id"] != null ? Util.Int_TryParse(ht["id"].ToString()) : -1;
        AttentionMessage = ht != null && ht["message"] != null ? ht["message"].ToString() : string.Empty;
        GUI_MainMenu mm = GUI_2D.Instance.Get<GUI_MainMenu>();
        if (mm != null)
            mm.UpdateAttention();
    }

    public static void OnAttentionRequestFailed(string error)
    {
        // Only the id is cleared; the last message text stays.
        AttentionID = -1;
    }

    /// <summary>A what's-new reply that holds a table (the balance's row format) replaces the news.</summary>
    public static void OnWhatsNewRequestSuccess(ResponseMsg msg)
    {
        // Data that is not a string, or is empty, leaves the current news as it is.
        string table = msg.data as string;
        if (!string.IsNullOrEmpty(table))
            WhatsNewManager.LoadBalance(table);
    }

    public static void OnWhatsNewRequestFailed(string error)
    {
    }

    public static void OnNewsRequestSuccess(ResponseMsg msg)
    {
        GUI_MainMenu mm = GUI_2D.Instance.Get<GUI_MainMenu>();
        if (mm != null)
            mm.UpdateNews();
    }

    public static void OnNewsRequestFailed(string error)
    {
    }

    public static void SetSocialUserName()
    {
        // Runs once. If no signed-in service gives a non-empty name, nothing is set and the next
        // call tries again.
        if (IsSocialNameSet)
            return;
        SocialFriend me = PluginManager.social.GetMe();
        if (me != null && !string.IsNullOrEmpty(me.name))
        {
            Me.Name = me.name;
            Me.AddNameToBulk();
            IsSocialNameSet = true;
            CGame.needToSaveUserData = true;
        }
    }

    /// <summary>Links the local player to the Facebook account (CMD_LOGIN_TO_FACEBOOK).</summary>
    public static void SERVER_GetFBUser(string fbID)
    {
        // fbID only decides whether the call is made; the request itself is sent with the local
        // user id.
        if (!string.IsNullOrEmpty(fbID))
            Me.LoginToFacebook(Me.ID);
    }

    public static void SetConsent(int consent)
    {
        Me.GDPR_consent = consent;
        CGame.needToSaveUserData = true;
    }

    /// <summary>Shows the personal data the game keeps about the player.</summary>
    public static void GetTrackedData()
    {
        // An age of zero or less is shown as empty. GetID gives null for a service with no adapter
        // in SocialManager.
        Dictionary<string, string> data = new Dictionary<string, string>
        {
            { "age", Me.Age > 0 ? Me.Age.ToString() : string.Empty },
            { "facebook", Me.FBID },
            { "gamecenter", PluginManager.social.GetID(eSocialAdapter.GameCenter) },
            { "playgameservices", PluginManager.social.GetID(eSocialAdapter.GooglePlayServices) },
        };
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_GDPRdataPopup>(data));
    }
    #endregion

    #region Energies
    public static void InitEnergySystem()
    {
        // Each call replaces all six with new instances; Reset, OnBalanceArrived and OnLoggedIn
        // all call it.
        Energy_Story = new EnergySystem(EnergySystem.eType.story);
        Energy_Challenge = new EnergySystem(EnergySystem.eType.challenge);
        Energy_Endurance = new EnergySystem(EnergySystem.eType.endurance);
        Energy_PVP = new EnergySystem(EnergySystem.eType.pvp);
        Energy_Turret = new EnergySystem(EnergySystem.eType.turret);
        Energy_Guild = new EnergySystem(EnergySystem.eType.guild);
    }
    #endregion

    #region Rewards and points
    public static void AddVipPoint(int point, eRewardType rewardType)
    {
        // The VIP points go in the first number and the prestige in the second. Unlike
        // AddPrestigePoint, zero or negative points are sent as well.
        Me.Inventory.AddReward(null, point, 0, Me.Inventory.OnAddRewardSuccess, Me.Inventory.OnAddRewardFailed, rewardType);
    }

    public static void AddVipPoint(float point, eRewardType rewardType)
    {
        // The cast truncates toward zero: 2.9 gives 2 and -1.5 gives -1.
        AddVipPoint((int)point, rewardType);
    }

    public static void AddPrestigePoint(int point, eRewardType rewardType)
    {
        // Zero or negative points send no request.
        if (point > 0)
            Me.Inventory.AddReward(null, 0, point, Me.Inventory.OnAddRewardSuccess, Me.Inventory.OnAddRewardFailed, rewardType);
    }

    /// <summary>The prestige a new account starts with: what its owned vehicles and weapons already gave.</summary>
    public static int GenerateInitialPrestige()
    {
        // Adds up what each owned vehicle and weapon with data has already given at its evolve and
        // upgrade levels.
        int prestige = 0;
        foreach (DVehicle v in Me.Inventory.GetVehicles())
            if (v.Data != null)
                prestige += GetVehiclePrestigeAlreadyGained(v, v.Data);
        foreach (DWeapon w in Me.Inventory.GetAllWeaponSaveDatas())
            if (w.Data != null)
                prestige += GetWeaponPrestigeAlreadyGained(w, w.Data);
        return prestige;
    }

    /// <summary>Adds a local reward (item amounts by RewardType) to the inventory.</summary>
    public static void AddReward(Dictionary<RewardType, int> reward, bool save = false)
    {
        // A null reward does nothing. RewardType.none entries are skipped, and OnParamChanged runs
        // once after all the amounts have been added.
        if (reward == null)
            return;
        foreach (KeyValuePair<RewardType, int> pair in reward)
            if (pair.Key != RewardType.none)
                Params[pair.Key] += pair.Value;
        OnParamChanged();
        if (save)
            SaveData();
    }

    public static void CheckStarterReward()
    {
        // A profile that holds neither coin nor gold has not had the starter amounts yet.
        if (Me.Inventory.Get(eItemID.coin) == 0 && Me.Inventory.Get(eItemID.gold) == 0)
        {
            // The starter amounts go through the inventory's AddReward path with the StarterReward
            // type, not straight into Params.
            DReward starter = new DReward();
            starter.AddItem(new DItem(eItemID.coin), GameDatas.USER_STARTER_COIN);
            starter.AddItem(new DItem(eItemID.gold), GameDatas.USER_STARTER_GOLD);
            Me.Inventory.AddReward(starter, 0, 0, Me.Inventory.OnAddRewardSuccess, Me.Inventory.OnAddRewardFailed, eRewardType.StarterReward);
        }
    }

    public static int GetVehiclePrestigeTotal(VehicleDatas vd)
    {
        // Uses every evolve level in the list with every upgrade at each; the upgrade counts of 0
        // add nothing from the level after the last. With three evolve points, this sums evolve
        // levels 0, 1 and 2 with their full fuel and armor lists.
        return VehiclePrestige(vd, vd.evolvePrestigePoints.Count, 0, 0);
    }

    public static int GetVehiclePrestigeAlreadyGained(DVehicle vehicle, VehicleDatas vd)
    {
        // A vehicle the inventory does not hold has given nothing.
        if (vehicle == null || !Me.Inventory.HasVehicle(vd.vehicleID))
            return 0;
        return VehiclePrestige(vd, vehicle.evolveLevel, vehicle.fuelLevel, vehicle.armorLevel);
    }

    public static int GetVehiclePrestigeStillAvailable(DVehicle vehicle, VehicleDatas vd)
    {
        // Whatever the vehicle can still give: the total minus what its current levels have
        // already given.
        return GetVehiclePrestigeTotal(vd) - GetVehiclePrestigeAlreadyGained(vehicle, vd);
    }

    public static int GetWeaponPrestigeTotal(WeaponDatas wd)
    {
        return WeaponPrestige(wd, wd.evolvePrestigePoints.Count, 0, 0);
    }

    public static int GetWeaponPrestigeAlreadyGained(DWeapon weapon, WeaponDatas wd)
    {
        // A weapon the inventory does not hold has given nothing.
        if (weapon == null || !Me.Inventory.HasWeapon(wd.partID))
            return 0;
        return WeaponPrestige(wd, weapon.evolveLevel, weapon.damageLevel, weapon.reloadLevel);
    }

    public static int GetWeaponPrestigeStillAvailable(DWeapon weapon, WeaponDatas wd)
    {
        return GetWeaponPrestigeTotal(wd) - GetWeaponPrestigeAlreadyGained(weapon, wd);
    }

    // The prestige up to an evolve level and the upgrade levels reached there: every evolve level
    // below gives its point and all its upgrades' points.
    private static int VehiclePrestige(VehicleDatas vd, int evolveLevel, int fuelLevel, int armorLevel)
    {
        // Example: evolveLevel 1, fuelLevel 2, armorLevel 0; evolve level 0 gives 10, fuel [1,2,3]
        // and armor [6]; level 1 has fuel [4,5] and armor [7]. The loop adds 10+6+6=22, then the
        // first two fuel points of level 1 add 9, for 31.
        int sum = 0;
        for (int evolve = 0; evolve < evolveLevel; evolve++)
            sum += vd.GetEvolvePrestigePoint(evolve) + Sum(vd.GetFuelUpgradePrestigePoint(evolve), int.MaxValue) + Sum(vd.GetArmorUpgradePrestigePoint(evolve), int.MaxValue);
        return sum + Sum(vd.GetFuelUpgradePrestigePoint(evolveLevel), fuelLevel) + Sum(vd.GetArmorUpgradePrestigePoint(evolveLevel), armorLevel);
    }

    private static int WeaponPrestige(WeaponDatas wd, int evolveLevel, int damageLevel, int reloadLevel)
    {
        // Works the same way as VehiclePrestige, with damage and cooldown upgrades in place of
        // fuel and armor.
        int sum = 0;
        for (int evolve = 0; evolve < evolveLevel; evolve++)
            sum += wd.GetEvolvePrestigePoint(evolve) + Sum(wd.GetDamageUpgradePrestigePoints(evolve), int.MaxValue) + Sum(wd.GetCooldownUpgradePrestigePoints(evolve), int.MaxValue);
        return sum + Sum(wd.GetDamageUpgradePrestigePoints(evolveLevel), damageLevel) + Sum(wd.GetCooldownUpgradePrestigePoints(evolveLevel), reloadLevel);
    }

    /// <summary>
    /// Adds up the first count entries. A null list or a count of zero or less gives 0, a count
    /// past the end is cut to the list length, and int.MaxValue takes the whole list.
    /// </summary>
    private static int Sum(List<int> points, int count)
    {
        int sum = 0;
        if (points != null)
            for (int i = 0; i < points.Count && i < count; i++)
                sum += points[i];
        return sum;
    }

    public static int GetMysteryBox(int specialID)
    {
        return Me.Inventory.GetMysteryBoxCount(specialID);
    }

    public static Dictionary<DItem, int> GetMysteryBoxes()
    {
        return Me.Inventory.GetMysteryBoxes();
    }

    /// <summary>Records count opened boxes of the kind: they leave the inventory.</summary>
    public static void AddMysteryBox(int specialID, int count)
    {
        // Subtracts count boxes of this kind. A count of zero or less leaves the inventory alone
        // but still flags a save.
        if (count > 0)
            Me.Inventory.Add(new DItem(eItemID.mysteryBox, specialID), -count);
        OnParamChanged();
    }
    #endregion

    #region Parts
    /// <summary>
    /// Counts the ePartPlacement values at which at least one free part is waiting.
    /// </summary>
    public static int GetAvailablePlacementCount(Vehicle vehicle)
    {
        int count = 0;
        foreach (ePartPlacement placement in Enum.GetValues(typeof(ePartPlacement)))
            if (GetAvailablePartCountByPlacement(vehicle, placement) > 0)
                count++;
        return count;
    }

    /// <summary>Owned parts of the vehicle at the placement that are not mounted yet.</summary>
    public static int GetAvailablePartCountByPlacement(Vehicle vehicle, ePartPlacement placement)
    {
        if (vehicle == null)
            return 0;
        int count = 0;
        foreach (DPart part in Me.Inventory.GetParts(vehicle.vehicleID))
        {
            // A part with no resource data is not counted at any placement.
            Brirario.Game.ResourceManaging.PartResourceData resource = Brirario.Game.ResourceManaging.PartResourceData.GetPartResourcesDataByPartID(part.PartID);
            if (part.Owned && !part.Equipped && resource != null && resource.PartPlacement == placement)
                count++;
        }
        return count;
    }
    #endregion

    #region Progress
    public static sUnlockTier GetUnlockTier(eTier tier)
    {
        // The first tier is open from the start; every other tier opens when the last level of the
        // tier before it is completed.
        int index = Array.IndexOf(tierTypes, tier);
        // tier1, or any tier not in tierTypes (IndexOf gives -1), opens at tier1 level 0. For
        // tier3 the index is 2, so it opens at tier2 with levelID equal to tier2's level count.
        if (index <= 0)
            return new sUnlockTier { tier = eTier.tier1, levelID = 0 };
        eTier previous = tierTypes[index - 1];
        return new sUnlockTier { tier = previous, levelID = MissionSystem.GetLevelCountInTier(previous) };
    }

    /// <summary>The tier that completing this level opens, or none.</summary>
    public static eTier GetUnlockedTier(eTier tier, int levelID)
    {
        // tier1 is left out because its unlock entry is tier1 level 0, which would match the
        // tier's own first level.
        foreach (eTier t in tierTypes)
        {
            sUnlockTier ut = GetUnlockTier(t);
            if (t != eTier.tier1 && ut.tier == tier && ut.levelID == levelID)
                return t;
        }
        return eTier.none;
    }

    /// <summary>The furthest story tier the player has reached, with its current level.</summary>
    public static sUnlockTier GetMaxLevel()
    {
        // tier1 is the starting point even if it is not available; each later available tier
        // replaces it, so the last available one in tierTypes order wins.
        sUnlockTier max = new sUnlockTier { tier = eTier.tier1, levelID = Me.GetActualmissionLevel(eTier.tier1) };
        foreach (eTier tier in tierTypes)
            if (Me.IsTierAvalilable(tier))
                max = new sUnlockTier { tier = tier, levelID = Me.GetActualmissionLevel(tier) };
        return max;
    }

    public static void UpdateQuests()
    {
        QuestSystem.SetActiveQuests();
        QuestSystem.Save();
    }

    public static bool IsWhatsNewShowed(int id)
    {
        return showedWhatsNew.Contains(id);
    }

    public static void AddShowedWhatsNew(int id)
    {
        // Duplicates are ignored, and a save is flagged only when the list changes.
        if (!showedWhatsNew.Contains(id))
        {
            showedWhatsNew.Add(id);
            CGame.needToSaveUserData = true;
        }
    }

    /// <summary>
    /// The daily reward box: open while today's bonus waits to be claimed; once claimed, it runs
    /// (the daily_reward_box timer) until the next day's bonus.
    /// </summary>
    public static void CheckDailyRewardBox()
    {
        // While the bonus is unclaimed the box timer is removed. Once it is claimed, a timer runs
        // to the next midnight of DailyBonus.GetNow: at 18:00 it ends at 00:00 after 21600 seconds
        // and is added without a sound.
        DailyBonus.CheckActualBonus();
        TimerSaveData box = Me.GetTimerSaveData(eTimerType.daily_reward_box);
        if (!DailyBonus.isActualBonusClaimed)
        {
            if (box != null)
                Me.RemoveTimer(eTimerType.daily_reward_box);
        }
        else if (box == null)
        {
            DateTime now = DailyBonus.GetNow();
            DateTime end = now.Date.AddDays(1);
            Me.AddTimer(new TimerSaveData(eTimerType.daily_reward_box, 0, 0, (float)(end - now).TotalSeconds, end.Ticks), false);
        }
    }
    #endregion

    #region Timers
    public static new TimerSaveData GetTimerSaveData(eTimerType type)
    {
        return Me.GetTimerSaveData(type);
    }

    public static TimerSaveData GetTimerSaveData(eTimerType type, int id)
    {
        // The profile returns a single timer per type, so a different id on that timer gives null.
        TimerSaveData tsd = Me.GetTimerSaveData(type);
        return tsd != null && tsd.id == id ? tsd : null;
    }

    public static new void AddTimer(TimerSaveData tsd, bool needSound = true)
    {
        Me.AddTimer(tsd, needSound);
    }

    public static new bool SpeedUpTimer(TimerSaveData tsd, int sec)
    {
        return Me.SpeedUpTimer(tsd, sec);
    }

    /// <summary>
    /// Each frame: brings the energies up to date and marks the timers that ran out; a bought car
    /// or weapon is delivered when its timer runs out; a VIP level-up is shown once, where the GUI is.
    /// </summary>
    public static void CheckTimers()
    {
        // Uses _me rather than Me, so this check never starts a load from PlayerPrefs.
        if (_me == null)
            return;
        foreach (EnergySystem energy in new EnergySystem[] { Energy_Story, Energy_Challenge, Energy_Endurance, Energy_PVP, Energy_Turret, Energy_Guild })
            if (energy != null)
                energy.Update();
        DateTime now = DailyBonus.GetNow();
        // Runs over a snapshot array, so timers removed while it runs do not disturb the loop.
        foreach (TimerSaveData tsd in _me.TimerSaveDatas.ToArray())
        {
            // isJustCompleted keeps a timer from being handled twice. A VIP level-up waits until
            // GUI_2D exists.
            if (tsd != null && !tsd.isJustCompleted && tsd.EndDate <= now && (tsd.type != eTimerType.vipLevelUp || GUI_2D.Instance != null))
            {
                tsd.isJustCompleted = true;
                completeTimerCount++;
                GUI_MainMenu mm = GUI_2D.Instance.Get<GUI_MainMenu>();
                if (mm != null)
                    mm.RefreshAttentions();
                // Other timer types, such as forge and explore, are only marked here and left to
                // be claimed through CompleteTimer.
                if (tsd.type == eTimerType.car || tsd.type == eTimerType.weapon || tsd.type == eTimerType.car_part)
                    Deliver(tsd);
                else if (tsd.type == eTimerType.vipLevelUp)
                {
                    GUI_2D.Instance.Show<GUI_VIPLevelUp>(tsd.id);
                    // The level-up timer ends without a sound once its screen is shown.
                    GUI_2D.Instance.StartCoroutine(CompleteTimer(tsd, false));
                }
            }
        }
    }

    /// <summary>
    /// The server adds the car, weapon or installed car part (vehicle id, part id2) with its
    /// prestige; the timer ends once it is there.
    /// </summary>
    private static void Deliver(TimerSaveData tsd)
    {
        DReward reward = new DReward();
        if (tsd.type == eTimerType.car)
        {
            reward.AddItem(DVehicle.GetStock(tsd.id), 1);
            // The prestige comes from the vehicle's data. On success OnDelivered ends the timer
            // and then passes the reply on to the inventory's success handler.
            Me.Inventory.AddReward(reward, 0, VehicleDatas.GetVehicleDatas(tsd.id).prestigePoint, p => OnDelivered(tsd, p), Me.Inventory.OnAddRewardFailed, eRewardType.AddVehicle);
        }
        else if (tsd.type == eTimerType.weapon)
        {
            reward.AddItem(DWeapon.GetStock(tsd.id), 1);
            Me.Inventory.AddReward(reward, 0, WeaponDatas.GetDatas(tsd.id).prestigePoint, p => OnDelivered(tsd, p), Me.Inventory.OnAddRewardFailed, eRewardType.AddWeapon);
        }
        else
        {
            // Here id is the vehicle and id2 the part; without part data no prestige is added.
            reward.AddItem(new DPart(tsd.id, tsd.id2), 1);
            PartDatas part = PartDatas.GetPartData(tsd.id, tsd.id2);
            Me.Inventory.AddReward(reward, 0, part != null ? part.prestigePoint : 0, p => OnDelivered(tsd, p), Me.Inventory.OnAddRewardFailed, eRewardType.AddPart);
        }
    }

    private static IEnumerator OnDelivered(TimerSaveData tsd, object[] p)
    {
        // The timer is removed before the inventory handles the reward reply.
        yield return CompleteTimer(tsd, false);
        yield return Me.Inventory.OnAddRewardSuccess(p);
    }

    /// <summary>
    /// Ends a timer (ran out or claimed): a forge slot's converted items are granted with their
    /// prestige; the timer is removed and the player is saved. An expedition that succeeded pays
    /// its location's mystery-box reward and shows it; one that failed says so.
    /// </summary>
    public static IEnumerator CompleteTimer(TimerSaveData tsd, bool needSound)
    {
        // A null timer ends the coroutine with nothing done.
        if (tsd == null)
            yield break;
        // The forge key maps to the shared list of the three forge slots, so this matches any of
        // them.
        if (TimerManager.timerCategories[eTimerType.forge].Contains(tsd.type))
        {
            IForgeableItem forged = ItemDatas.GetForgeableItem(tsd);
            Me.Inventory.AddReward(forged.GetConvertTo(), 0, forged.GetPrestigePoint(), Me.Inventory.OnAddRewardSuccess, Me.Inventory.OnAddRewardFailed, eRewardType.CompleteConvertToken);
        }
        if (needSound)
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Timer_Start_01);
        // Only timers marked by CheckTimers lower the count, and it never drops below zero.
        if (tsd.isJustCompleted && completeTimerCount > 0)
            completeTimerCount--;
        // Removes by type, so whichever timer the profile holds for this type goes.
        Me.RemoveTimer(tsd.type);
        CGame.needToSaveUserData = true;
        GUI_MainMenu mm = GUI_2D.Instance.Get<GUI_MainMenu>();
        if (mm != null)
            mm.RefreshAttentions();
        // For an explore timer, id is the level id in gm_explore; a level that is not a GMExplore
        // shows nothing.
        GMExplore explore = tsd.type == eTimerType.explore ? MissionSystem.GetLevel(eTier.gm_explore, tsd.id) as GMExplore : null;
        if (explore != null)
        {
            // A failed expedition, or a successful one whose level gives no reward, shows the
            // failure screen.
            DReward reward = tsd.isSuccessful ? explore.GetReward() : null;
            if (reward != null)
            {
                Me.Inventory.AddReward(reward, 0, 0, Me.Inventory.OnAddRewardSuccess, Me.Inventory.OnAddRewardFailed, eRewardType.ScavangeCompleted);
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_ExploreFinished>(explore, reward, tsd.extraParam));
            }
            else
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_ExploreFailed>(explore, tsd.extraParam));
        }
        // The coroutine ends one frame after the work above.
        yield return null;
    }

    /// <summary>
    /// Moves every end time earlier by shift, so a positive shift brings the timers closer to
    /// running out. endTime is kept in ticks to match, and the timers are queued to be sent with
    /// AddTimersToBulk.
    /// </summary>
    public static void DEBUG_TimeTravel(TimeSpan shift)
    {
        foreach (TimerSaveData tsd in Me.TimerSaveDatas)
            if (tsd != null)
            {
                tsd.EndDate = tsd.EndDate - shift;
                tsd.endTime = tsd.EndDate.Ticks;
            }
        Me.AddTimersToBulk();
    }

    /// <summary>
    /// Plain accessors for the three timestamps; the last active time reads MaxValue until it is
    /// set.
    /// </summary>
    public static DateTime GetLastActiveTime() { return lastActiveTime; }
    public static void SetLastActiveTime(DateTime time) { lastActiveTime = time; }
    public static DateTime GetLastPlayTimeSaveDataTime() { return lastPlayTimeSaveDataTime; }
    public static void SetLastPlayTimeSaveDataTime(DateTime time) { lastPlayTimeSaveDataTime = time; }
    public static DateTime GetLastLocalSaveDataTime() { return lastLocalSaveDataTime; }
    public static void SetLastLocalSaveDataTime(DateTime time) { lastLocalSaveDataTime = time; }
    #endregion
}
