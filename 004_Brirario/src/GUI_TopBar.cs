/*
 * Runs the top bar of the 2D menu. It turns taps on its buttons into navigation coroutines on
 * GUI_2D and shows the coin, gold, prestige, VIP, energy and token counts, along with badges and
 * car-part install progress. Each frame, Update compares GUI_2D.Instance.tappedObject with the
 * bar's buttons, passes it through the tutorial, level-up and results-screen checks, and starts
 * the matching coroutine. It then ticks the energy recharge label, the once-a-second car-part
 * progress and the poor-connection marker. The Refresh methods read straight from User.Me and skip
 * their labels while IsRefreshingEnabled is false. The token panels follow SetTokens, which
 * CheckTokenNeed calls with the token set for the open screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_TopBar : MonoBehaviour
{
    #region enum
    /// <summary>
    /// Slots of the top bar. SetSelection and SetBadge switch on these values, and the static
    /// lastSelected keeps one of them across instances.
    /// </summary>
    public enum eIndex
    {
        none = -1,
        map = 0,
        garage = 1,
        weapon = 2,
        more = 3,
        profile = 4,
        storeGold = 5,
        storeCoin = 6,
        inventory = 7,
        guild = 8,
        guildWars = 9,
        guildWarMap = 10,
        sidemenu = 11,
        quest = 12,
        bounty = 13,
        news = 14,
    }
    #endregion enum

    /// <summary>
    /// Static, so it is shared by every instance. Awake turns none into map before highlighting, so
    /// a bar created for the first time starts on the map button.
    /// </summary>
    public static eIndex lastSelected = eIndex.none;

    #region Scene Fields
    public Transform btnSideMenu = null;
    public GameObject goSideMenu = null;
    public GameObject goSideMenuBadge = null;

    public Transform btnMainMenu = null;
    public GameObject goMainMenuBadge = null;

    public Transform btnGarage = null;
    public GameObject goGarageBadge = null;

    public Transform btnWeapons = null;
    public GameObject goWeaponBadge = null;

    public Transform btnMore = null;
    public GameObject goMoreBadge = null;

    public Transform btnItems = null;
    public GameObject goItemsBadge = null;

    public Transform btnGuildWar = null;
    public GameObject goGuildWarBadge = null;

    public Transform btnGuild = null;

    public Transform btnProfile = null;
    public GameObject goProfileBadge = null;

    public Transform btnPrestige = null;

    public Transform btnBounty = null;
    public GameObject goBountyBadge = null;

    public Transform btnNews = null;
    public GameObject goNewsBadge = null;

    public Transform btnQuest = null;
    public GameObject goQuestBadge = null;

    public Transform btnShopCoins = null;
    public Transform btnShopGold = null;

    /// <summary>
    /// Divider lines that UpdatePositions places at the left edge of each button slot.
    /// </summary>
    public Transform[] menuLines = null;

    [Space(20)]
    public Transform btnInstallPart;
    public GameObject goCarPartInstall;

    public Transform trCarPartInstallScaler;
    public Transform pbCarPartInstall;
    public MeshRenderer pbRenderer;
    #region Currency

    [Space(20)]
    public TextMesh lblCoins = null;
    public ParticleSystem ps_coins;

    public TextMesh lblGold = null;
    public ParticleSystem ps_golds;
    #endregion
    /// <summary>
    /// Highlight object that SetSelection reparents under the selected button.
    /// </summary>
    public Transform buttonSelection = null;
    public GameObject goMenu = null;
    public GameObject goCurrency = null;

    #region Map Attention
    /// <summary>
    /// Marker objects switched by EnableMapAttention; only one of the four finished or available
    /// views is active at a time.
    /// </summary>
    [Header("Map Attention")]
    public GameObject goAttention = null;
    public Animation attentionAnim = null;
    public Transform trAttentionBG = null;
    public GameObject goBasic = null;
    public GameObject goScavengeFinished = null;
    public ZZSprite zzScavengeFinished = null;
    public GameObject goForgeFinished = null;
    public GameObject goQuestCompleted = null;
    public GameObject goChestAvailable = null;
    public TextMesh lbl_chestCount = null;
    #endregion
    #region More Attention
    [Header("More Attention")]
    public GameObject goMoreAttention = null;
    public Animation moreAttentionAnim = null;
    public Transform trMoreAttentionBG = null;
    public GameObject goMoreBasic = null;
    #endregion
    #region Avatar
    [Header("Avatar")]
    public GameObject go_avatar;
    public GUI_Avatar p_avatar_pic;
    /// <summary>
    /// Created from p_avatar_pic on the first RefreshAvatar call and reused afterwards, so the
    /// prefab is instantiated only once per bar.
    /// </summary>
    protected GUI_Avatar avatar_pic;
    public Transform btn_profile_pic;
    public Transform btn_vip;
    public TextMesh lbl_vip;
    public Progressbar pr_vip;
    #endregion

    #region Energy

    [Header("Energy")]
    public Transform btn_energy;
    public ZZSprite zzIcon;
    public TextMesh lbl_energy;
    public GameObject go_energy_recharge;
    public TextMesh lbl_energy_recharge;
    public GameObject goEnergyNormal;
    public GameObject goEnergyInfinite;

    public Animation animEnergy = null;
    public ParticleSystem psEnergyKey = null;

    public TextMesh lbl_user_name;

    #endregion Energy

    #region Tokens

    [Header("Tokens")]
    public GameObject goTokens = null;
    public GameObject goTokensBig = null;
    public Transform btn_tokens = null;
    public TextMesh lblTokenBronze = null;
    public TextMesh lblTokenSilver = null;
    public TextMesh lblTokenGold = null;
    public ZZSprite sprTokenBronze = null;
    public ZZSprite sprTokenSilver = null;
    public ZZSprite sprTokenGold = null;
    public TextMesh lblTokenBronze2 = null;
    public TextMesh lblTokenSilver2 = null;
    public TextMesh lblTokenGold2 = null;
    public ZZSprite sprTokenBronze2 = null;
    public ZZSprite sprTokenSilver2 = null;
    public ZZSprite sprTokenGold2 = null;

    #endregion Tokens

    #region Prestige

    [Header("Prestige")]
    public GameObject goPrestige = null;
    public TextMesh lblPrestige = null;

    #endregion Prestige

    #region Connection

    [Header("Connection")]
    public GameObject goPoorConnection = null;

    #endregion Connection

    #endregion Scene Fields

    #region Private Fields

    private bool _inputEnabled = true;

    #endregion Private Fields

    [System.NonSerialized]
    public bool hasMenu = false;
    /// <summary>
    /// While false, RefreshCoins, RefreshGolds, RefreshPrestige and RefreshTokens leave their
    /// labels alone, so a running number-counting animation is not overwritten. AnimateCurrencyIE
    /// sets it back to true.
    /// </summary>
    [System.NonSerialized]
    public bool IsRefreshingEnabled = true;

    /// <summary>
    /// Game mode tier stored by InitEnergy. With none the energy button is hidden, but
    /// RefreshEnergy still falls back to story energy.
    /// </summary>
    private eTier gmTier = eTier.none;
    private EnergySystem energy = null;
    /// <summary>
    /// Whole seconds until the next energy point. lastEnergyTimer starts at -1, so the first frame
    /// with a countdown always writes the label.
    /// </summary>
    private int energyTimer = 0;
    private int lastEnergyTimer = -1;

    private GUI_Base actualgui = null;

    private bool isSideMenuOpen = false;

    /// <summary>
    /// The coroutine is started on GUI_2D.Instance, so RefreshParams must stop it there through
    /// this handle.
    /// </summary>
    private Coroutine co_ShowSideMenu = null;  // Reference of last called IE

    #region Tokens

    // Prepare all Token Types

    private DItem rwTypeBronze = null;
    /// <summary>
    /// SetTokens derives the silver and gold entries from the bronze one. A null bronze entry means
    /// that row is hidden and RefreshTokens skips it.
    /// </summary>
    private DItem rwTypeSilver = null;
    private DItem rwTypeGold = null;

    /// <summary>
    /// Second token row, filled only when SetTokens receives a second bronze item.
    /// </summary>
    private DItem rwTypeBronze2 = null;
    private DItem rwTypeSilver2 = null;
    private DItem rwTypeGold2 = null;

    /// <summary>
    /// Fixed bronze items that CheckTokenNeed passes to SetTokens. Reusing the same instances lets
    /// SetTokens see an unchanged selection and return early.
    /// </summary>
    private DItem tokenCheckVehicleBronze = new DItem(eItemID.token_vehicle_bronze);
    private DItem tokenCheckVehicleUpgradeBronze = new DItem(eItemID.token_vehicle_upgrade_bronze);
    private DItem tokenCheckVehiclePartsBronze = new DItem(eItemID.token_vehicle_parts_bronze);
    private DItem tokenCheckWeaponBronze = new DItem(eItemID.token_weapon_bronze);
    private DItem tokenCheckWeaponUpgradeBronze = new DItem(eItemID.token_weapon_upgrade_bronze);

    #endregion Tokens

    /// <summary>
    /// Counts rebuilt by RefreshBadges on each call; GarageBadgeCount exposes the garage value to
    /// other code.
    /// </summary>
    int inventoryBadgeCount = 0;
    int garageBadgeCount = 0;
    int weaponBadgeCount = 0;

    public int GarageBadgeCount => garageBadgeCount;

    bool needSideMenuBadge = false;

    /// <summary>
    /// Car-part install timer read by RefreshCarPartInstallProgress and reused by OnInstallPart to
    /// find the vehicle and part.
    /// </summary>
    TimerSaveData tsdCP = null;
    float cpiProgress = 0f;
    /// <summary>
    /// MinValue makes the first RefreshCarPartInstallProgress call refresh at once.
    /// ResetMextCarPartRefreshtime sets it back to force the next check.
    /// </summary>
    System.DateTime nextCarPartRefreshTime = System.DateTime.MinValue;

    #region UNITY_METHODS

    /// <summary>
    /// Restores the last highlighted slot, snaps the side menu closed without animation and builds
    /// the avatar before the first frame.
    /// </summary>
    void Awake()
    {
        if (lastSelected == eIndex.none)
        {
            lastSelected = eIndex.map;
        }
        SetSelection(lastSelected);

        StopCoroutine("ShowSideMenu"); StartCoroutine(
            ShowSideMenu(false, true));

        RefreshAvatar();
    }

    /// <summary>
    /// Runs after Awake. Fills the badges and currency labels, then forces SetTokens with two nulls
    /// so both token panels start hidden. Without force, the already-null fields would count as
    /// unchanged and the panels would keep their scene state.
    /// </summary>
    void Start()
    {
        RefreshBadges();
        RefreshLocalizations();

        StartCoroutine(SetTokens(null, null, true));
        ScaleCarPartInstallProgressbar();
    }

    void Update()
    {
        // Taps are ignored until GUI_2D, the user and a tapped object all exist; the tapped object
        // is only compared against this bar's buttons.
        if (GUI_2D.Instance != null && User.Me != null && GUI_2D.Instance.tappedObject != null)
        {
            // Blocks every top bar button while a level-up is pending in the garage with the main
            // menu open.
            if (!(MissionSystem.needToHandleLevelUp && CGame.Level == eLevel.Garage && GUI_2D.Instance.Get<GUI_MainMenu>() != null))
            {

                if (User.Me.ActualTutorialId != MenuTutorial.eID.buyWeapon) // Do not trigger buttons while those stupid tutorial tips are showing up
                {
                    actualgui = GUI_2D.Instance.GetActualGUI();
                    // Taps are accepted when no GUI is current or the current one accepts input.
                    // IsInputEnabled adds the level-up and results-screen checks for each button.
                    if (actualgui == null || actualgui.inputEnabled)
                    {
                        // The token display opens the inventory, but only once the forge is
                        // unlocked.
                        if (GUI_2D.Instance.tappedObject == btn_tokens)
                        {
                            if ((IsInputEnabled()) && User.Me.IsForgeUnlocked())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnInventory());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnSideMenu)
                        {
                            // The side menu toggles without IsInputEnabled, so it still opens and
                            // closes while a results screen blocks the other buttons.
                            StopCoroutine("ShowSideMenu"); StartCoroutine(
                                ShowSideMenu(!isSideMenuOpen, false));
                        }
                        else if (GUI_2D.Instance.tappedObject == btnMainMenu)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnMap());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnGarage)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnGarage());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnWeapons)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnWeapons());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnGuild)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnGuild(-1));
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnGuildWar)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnGuildWar());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnItems)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnInventory());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnProfile)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnProfile());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnPrestige)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnPrestige());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnMore)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnSettings(0));
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btn_vip)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnVip());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btn_profile_pic)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnProfile());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnShopCoins)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnStoreCoin());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnShopGold)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnStoreGold());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnNews)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                // News, quest and bounty run coroutines of this component but are
                                // started on GUI_2D.Instance. They therefore live as long as that
                                // object, not this bar.
                                GUI_2D.Instance.StartCoroutine(OnNews());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnQuest)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(OnQuest());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnBounty)
                        {
                            if (IsInputEnabled())
                            {
                                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                                GUI_2D.Instance.StartCoroutine(OnBounty());
                            }
                        }
                        else if (GUI_2D.Instance.tappedObject == btnInstallPart)
                        {
                            // Install part skips IsInputEnabled and the click sound; OnInstallPart
                            // itself returns early if no car-part timer was read.
                            GUI_2D.Instance.StartCoroutine(OnInstallPart());
                        }
                    }
                }
            }
        }

        // The countdown runs only while the selected energy is below its maximum. The label is
        // rewritten only when the rounded-up seconds change: 59.4 and 59.1 both give 60, so they
        // cause a single write.
        if (energy != null && !energy.IsMaxEnergy())
        {
            energyTimer = Mathf.CeilToInt(energy.GetTimer());
            if (lastEnergyTimer != energyTimer)
            {
                lbl_energy_recharge.SetText(Util.ToTimeString(energyTimer, true), eFont.Font1);
                lastEnergyTimer = energyTimer;
            }
        }

        // Both run every frame; the car-part refresh limits itself to once a second.
        RefreshCarPartInstallProgress();
        RefreshPoorConnection();
    }

    #endregion

    /// <summary>
    /// Top bar navigation is blocked while a level-up is pending, and while a GUI_Results screen
    /// exists with its input disabled.
    /// </summary>
    private static bool IsInputEnabled()
    {
        return (!MissionSystem.needToHandleLevelUp && (GUI_2D.Instance.Get<GUI_Results>() == null || GUI_2D.Instance.Get<GUI_Results>().inputEnabled));
    }


    #region SideMenu

    /// <summary>
    /// Slides the side menu to y -75 when opening or y 550 when closing, keeping x and z.
    /// isSideMenuOpen is set before the slide, so a second tap during the animation toggles from
    /// the new target state.
    /// </summary>
    IEnumerator ShowSideMenu(bool open, bool instant)
    {
        Vector3 from = goSideMenu.transform.localPosition;
        Vector3 to = goSideMenu.transform.localPosition; to.y = open ? -75 : 550;
        isSideMenuOpen = open;

        if (instant)
        {
            goSideMenu.transform.localPosition = to;
        }
        else
        {
            yield return GUIAnimation.PlayAnim(goSideMenu, from, to, 15, Space.Self);
        }
    }

    #endregion SideMenu

    /// <summary>
    /// Stores the game mode tier and refreshes the energy button; until this is called the tier
    /// stays none and the button is hidden.
    /// </summary>
    public void InitEnergy(eTier gmTier)
    {
        this.gmTier = gmTier;
        RefreshEnergy();
    }

    public void RefreshEnergy()
    {
        // The button is hidden for tier none, but the default case below still picks story energy.
        // Update then keeps ticking that energy's countdown label.
        btn_energy.gameObject.SetActive(gmTier != eTier.none);

        ZZSpriteData.eZZSprite icon = ZZSpriteData.eZZSprite.none;
        switch (gmTier)
        {
            case eTier.gm_challenge: energy = User.Energy_Challenge; break;
            case eTier.gm_endurance: energy = User.Energy_Endurance; break;
            case eTier.gm_pvp: energy = User.Energy_PVP; break;
            case eTier.gm_turret: energy = User.Energy_Turret; break;
            case eTier.gm_guild: energy = User.Energy_Guild; break;
            default: energy = User.Energy_Story; break;
        }

        if (energy != null)
        {
            icon = energy.Sprite;

            // The infinite view is derived from the normal view's active state, so exactly one of
            // the two shows.
            goEnergyNormal.SetActive(!energy.IsInfinty());
            goEnergyInfinite.SetActive(!goEnergyNormal.activeSelf);

            // Shows current over maximum, for example 3/10, coloured for the tier by
            // EnergySystem.Colorize.
            lbl_energy.SetText(EnergySystem.Colorize(energy.GetEnergies() + "/" + energy.MaxEnergy, gmTier), eFont.Font1);
            // The recharge countdown is visible only below the maximum, the same condition Update
            // uses to tick it.
            go_energy_recharge.SetActive(!energy.IsMaxEnergy());
        }

        zzIcon.Set(icon);
        UpdatePositions();
    }

    /// <summary>
    /// Re-reads currency, tokens and VIP values from User.Me and closes the side menu instantly. It
    /// is called by the news, quest and bounty coroutines and after currency animations.
    /// </summary>
    public void RefreshParams()
    {
        RefreshCoins();
        RefreshGolds();
        RefreshPrestige();

        CheckTokenNeed();
        RefreshTokens();

        // The previous close coroutine ran on GUI_2D.Instance, so it is stopped there before a new
        // one is started and stored.
        if (co_ShowSideMenu != null)
        {
            GUI_2D.Instance.StopCoroutine(co_ShowSideMenu);
            co_ShowSideMenu = null;
        }
        co_ShowSideMenu = GUI_2D.Instance.StartCoroutine(ShowSideMenu(false, true));

        lbl_vip.SetText(Util.FormatCash(VIPSystem.Instance.Level, false), eFont.Font1);
        // The VIP bar fills between the point requirement of the current level and that of the
        // next; if no next level info exists, the current level is reused. Example: requirements
        // 100 and 250 with 175 points give (175 - 100) / 150 = 0.5.
        int pointsIndex = VIPSystem.Instance.Level;
        VIPSystem.VIPLevel currLevel = VIPSystem.GetVIPLevelInfo(pointsIndex);
        VIPSystem.VIPLevel nextLevel = VIPSystem.GetVIPLevelInfo(pointsIndex + 1) ?? currLevel;
        float currPoints = currLevel.pointRequirement;
        float nextPoints = nextLevel.pointRequirement;
        float prPrecentage = Mathf.Clamp01((User.Me.Inventory.Get(eItemID.vipPoint) - currPoints) / (nextPoints - currPoints));
        pr_vip.SetProgress(prPrecentage);

        lbl_user_name.SetText(User.Me.Name, eFont.Font1);
    }

    /// <summary>
    /// On the first call, creates the avatar child under go_avatar at a fixed local position and
    /// scale. Every call then reinitialises it with the user's avatar ID.
    /// </summary>
    public void RefreshAvatar()
    {
        if (avatar_pic == null)
        {
            avatar_pic = Instantiate(p_avatar_pic, go_avatar.transform);
            avatar_pic.transform.localPosition = new Vector3(66f, 7f, -0.81f);
            avatar_pic.transform.localScale = new Vector3(1.37f, 1.4f, 1f);
        }
        avatar_pic.Init(User.Me.AvatarID);
    }

    #region Currency

    private void RefreshCoins()
    {
        if (IsRefreshingEnabled)
        {
            // Coins use FormatCash's default second argument, while gold passes true and prestige
            // and VIP pass false.
            lblCoins.SetText(Util.FormatCash(User.Me.Inventory.Get(eItemID.coin)), eFont.Font1);
        }
    }

    private void RefreshPrestige()
    {
        if (IsRefreshingEnabled)
        {
            lblPrestige.SetText(Util.FormatCash(User.Me.Inventory.Get(eItemID.prestigePoint), false), eFont.Font1);
        }
    }

    /// <summary>
    /// Writes the coin label directly, bypassing IsRefreshingEnabled, so callers can show an
    /// intermediate amount.
    /// </summary>
    public void SetCoins(int coins)
    {
        lblCoins.SetText(Util.FormatCash(coins), eFont.Font1);
    }

    /// <summary>
    /// Plays coin and gold effects, treating the reward as already added to the inventory. Each
    /// label is given the inventory amount and that amount minus the reward: 1500 coins after a 300
    /// reward gives 1500 and 1200. After a two-second wait it re-enables refreshing and calls
    /// RefreshParams so the labels settle on the stored values. A null reward does nothing and
    /// leaves IsRefreshingEnabled unchanged.
    /// </summary>
    public IEnumerator AnimateCurrencyIE(DReward rewards)
    {
        if (rewards != null)
        {
            bool hasAnim = false;
            KeyValuePair<DItem, int> coins = rewards.GetItem(eItemID.coin);
            if (coins.Value > 0)
            {
                hasAnim = true;
                ps_coins.Play();
                GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayNumberCounting(lblCoins, User.Me.Inventory.Get(eItemID.coin), 1f, 1, User.Me.Inventory.Get(eItemID.coin) - coins.Value));
            }

            KeyValuePair<DItem, int> golds = rewards.GetItem(eItemID.gold);
            if (golds.Value > 0)
            {
                hasAnim = true;
                ps_golds.Play();
                GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayNumberCounting(lblGold, User.Me.Inventory.Get(eItemID.gold), 1f, 1, User.Me.Inventory.Get(eItemID.gold) - golds.Value));
            }

            if (hasAnim)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Cash_Add_01);
                yield return new WaitForSeconds(2f);

                IsRefreshingEnabled = true;
                RefreshParams();
            }
            else
            {
                // With no currency to animate, refreshing is re-enabled at once, without the wait
                // or a RefreshParams call.
                IsRefreshingEnabled = true;
            }
        }
    }

    private void RefreshGolds()
    {
        if (IsRefreshingEnabled)
        {
            lblGold.SetText(Util.FormatCash(User.Me.Inventory.Get(eItemID.gold), true), eFont.Font1);
        }
    }
    #endregion

    #region Tokens

    /// <summary>
    /// For each token row, sets the icon and amount of all three tiers. A row whose bronze item is
    /// null is left untouched, since SetTokens also hides its panel.
    /// </summary>
    private void RefreshTokens()
    {
        if (IsRefreshingEnabled)
        {
            if (rwTypeBronze != null)
            {
                // Token 1
                sprTokenBronze.Set(ItemDatasClient.GetRewardIcon(rwTypeBronze));
                sprTokenSilver.Set(ItemDatasClient.GetRewardIcon(rwTypeSilver));
                sprTokenGold.Set(ItemDatasClient.GetRewardIcon(rwTypeGold));
                lblTokenBronze.SetText(Util.FormatCash(User.Me.GetItemAmount(rwTypeBronze)), eFont.Font1);
                lblTokenSilver.SetText(Util.FormatCash(User.Me.GetItemAmount(rwTypeSilver)), eFont.Font1);
                lblTokenGold.SetText(Util.FormatCash(User.Me.GetItemAmount(rwTypeGold)), eFont.Font1);
            }
            if (rwTypeBronze2 != null)
            {
                // Token 2
                sprTokenBronze2.Set(ItemDatasClient.GetRewardIcon(rwTypeBronze2));
                sprTokenSilver2.Set(ItemDatasClient.GetRewardIcon(rwTypeSilver2));
                sprTokenGold2.Set(ItemDatasClient.GetRewardIcon(rwTypeGold2));
                lblTokenBronze2.SetText(Util.FormatCash(User.Me.GetItemAmount(rwTypeBronze2)), eFont.Font1);
                lblTokenSilver2.SetText(Util.FormatCash(User.Me.GetItemAmount(rwTypeSilver2)), eFont.Font1);
                lblTokenGold2.SetText(Util.FormatCash(User.Me.GetItemAmount(rwTypeGold2)), eFont.Font1);
            }
        }
    }

    /// <summary>
    /// Picks the token rows: rType fills the first row and rType2 the second, and each bronze item
    /// yields silver and gold. If the pair equals the current one, it exits unless force is set.
    /// Otherwise it rebuilds all six items, shows the first panel when rType is set and the big
    /// panel only when both are set, then refreshes the labels.
    /// </summary>
    public IEnumerator SetTokens(DItem rType, DItem rType2 = null, bool force = false)
    {
        bool display_1 = (rType != null);
        // Compared with ==, so passing the same cached DItem instances again counts as no change.
        bool noChanges = (rwTypeBronze == rType) && (rwTypeBronze2 == rType2);
        bool wasNull = (rwTypeBronze != null);
        bool display_2 = (display_1 && (rType2 != null));

        if (noChanges && !force)
        {
            yield break;
        }

        #region TOKENS

        rwTypeBronze = rType;
        // Silver and gold must directly follow bronze in eItemID: a bronze ID of n gives n + 1 and
        // n + 2.
        rwTypeSilver = rType != null ? new DItem((eItemID)((int)rType.ItemID + 1)) : null;
        rwTypeGold = rType != null ? new DItem((eItemID)((int)rType.ItemID + 2)) : null;

        #endregion TOKENS

        #region TOKENS 2

        rwTypeBronze2 = rType2;
        rwTypeSilver2 = rType2 != null ? new DItem((eItemID)((int)rType2.ItemID + 1)) : null;
        rwTypeGold2 = rType2 != null ? new DItem((eItemID)((int)rType2.ItemID + 2)) : null;

        #endregion TOKENS 2

        #region INIT OUTPUT

        goTokens.SetActive(display_1);
        // The big panel needs the first item as well, so SetTokens(null, x) hides both panels.
        goTokensBig.SetActive(display_2);

        RefreshTokens();

        #endregion INIT OUTPUT
    }

    /// <summary>
    /// Chooses token rows for the current screen. With a store open, or on any screen not matched
    /// below, tokens are cleared without force. In the inventory over the garage it shows vehicle
    /// tokens, plus upgrade tokens when the selected vehicle is owned, or part tokens inside car
    /// customization. Over the weapons screen it does the same for weapons. The story start and
    /// events screens clear tokens with force.
    /// </summary>
    public void CheckTokenNeed()
    {
        if (GUI_2D.Instance.Get<GUI_Store>() == null)
        {
            if (GUI_2D.Instance.GetActualGUIWithoutPopup() is GUI_Inventory2)
            {
                if (GUI_2D.Instance.Get<GUI_Garage>() != null)
                {
                    // Inside car customization, part tokens replace the vehicle tokens.
                    if (GUI_CarCustomization.Instance == null)
                    {
                        bool hasVehicle = User.Me.Inventory.HasVehicle(User.Me.SelectedVehicle);
                        if (hasVehicle)
                        {
                            GUI_2D.Instance.StartCoroutine(SetTokens(tokenCheckVehicleBronze, tokenCheckVehicleUpgradeBronze));
                        }
                        else
                        {
                            GUI_2D.Instance.StartCoroutine(SetTokens(tokenCheckVehicleBronze));
                        }
                    }
                    else
                    {
                        GUI_2D.Instance.StartCoroutine(SetTokens(tokenCheckVehiclePartsBronze));
                    }
                    return;
                }
                else if (GUI_2D.Instance.Get<GUI_Weapons>() != null)
                {
                    bool hasWeapon = User.Me.Inventory.HasWeapon(User.Me.SelectedWeapon);
                    if (hasWeapon)
                    {
                        GUI_2D.Instance.StartCoroutine(SetTokens(tokenCheckWeaponBronze, tokenCheckWeaponUpgradeBronze));
                    }
                    else
                    {
                        GUI_2D.Instance.StartCoroutine(SetTokens(tokenCheckWeaponBronze));
                    }
                    return;
                }
            }
            if (GUI_2D.Instance.GetActualGUI() is GUI_StartGame_Story
                || GUI_2D.Instance.GetActualGUI() is GUI_Events)
            {
                GUI_2D.Instance.StartCoroutine(SetTokens(null, null, true));
                return;
            }
        }
        GUI_2D.Instance.StartCoroutine(SetTokens(null));
    }
    #endregion

    #region Gold

    public void SetGolds(int golds)
    {
        lblGold.SetText(Util.FormatCash(golds, false), eFont.Font1);
    }

    #endregion

    #region Energy

    /// <summary>
    /// For every energy type except pvp, plays the key-consuming clip and sets the particle sheet
    /// frame for the type. It then waits for the clip length plus 0.2 seconds so callers can yield
    /// until the clip ends.
    /// </summary>
    public IEnumerator PlayEnergyConsuming(EnergySystem.eType type)
    {
        if (animEnergy != null && type != EnergySystem.eType.pvp)
        {
            animEnergy.Play("GUI_TopBar_Energy_Consuming");

            // Story's frame is the starting value, kept for any type without a case.
            int frameIndex = 32;
            switch (type)
            {
                case EnergySystem.eType.story:
                    frameIndex = 32;
                    break;
                case EnergySystem.eType.challenge:
                    frameIndex = 33;
                    break;
                case EnergySystem.eType.endurance:
                    frameIndex = 34;
                    break;
                case EnergySystem.eType.turret:
                    frameIndex = 35;
                    break;
                case EnergySystem.eType.pvp:
                    frameIndex = 36;
                    break;
                case EnergySystem.eType.guild:
                    frameIndex = 37;
                    break;
            }

            ParticleSystem.TextureSheetAnimationModule tsam = psEnergyKey.textureSheetAnimation;
            // frameOverTime takes a normalised position along the texture sheet, so the index is
            // divided by 64; challenge gives 33 / 64 = 0.515625. The module is a struct view, and
            // assigning through it updates the particle system itself.
            tsam.frameOverTime = new ParticleSystem.MinMaxCurve((float)frameIndex / 64);

            float len = animEnergy.GetClip("GUI_TopBar_Energy_Consuming").length;
            yield return new WaitForSeconds(len + 0.2f);
        }
    }

    /// <summary>
    /// Starts the refill clip for the energy type and returns after one frame, without waiting for
    /// the clip to finish.
    /// </summary>
    public IEnumerator PlayEnergyRefill(EnergySystem.eType type)
    {
        if (animEnergy != null)
        {
            switch (type)
            {
                case EnergySystem.eType.story: animEnergy.Play("GUI_TopBar_Key_Refill_01"); break; // ENERGY
                case EnergySystem.eType.challenge: animEnergy.Play("GUI_TopBar_Key_Refill_02"); break; // CHALLENGE
                case EnergySystem.eType.endurance: animEnergy.Play("GUI_TopBar_Key_Refill_03"); break; // ENDURANCE
                case EnergySystem.eType.turret: animEnergy.Play("GUI_TopBar_Key_Refill_04"); break; // TURRET
                case EnergySystem.eType.pvp: animEnergy.Play("GUI_TopBar_Key_Refill_05"); break; // PVP
                case EnergySystem.eType.guild: animEnergy.Play("GUI_TopBar_Key_Refill_06"); break; // GUILD
            }
        }
        yield return null;
    }

    #endregion Energy

    /// <summary>
    /// Recomputes every badge. The side menu badge is cleared first, and SetBadge switches it back
    /// on when any count is positive. Inventory counts finished forge timers, garage counts free
    /// part placements, and profile and quest use completed achievements and unclaimed quests. It
    /// ends with CheckTokenNeed.
    /// </summary>
    public void RefreshBadges()
    {
        TimerSaveData tsd = null;
        goSideMenuBadge.SetActive(false);

        #region Inventory

        inventoryBadgeCount = 0;
        // Each of the three forge slots adds one when its timer exists and its countdown is below
        // zero, so two finished forges give a count of 2.
        tsd = User.Me.GetTimerSaveData(eTimerType.forge);
        if (tsd != null && tsd.GetRechargeCountdown() < 0)
        {
            inventoryBadgeCount++;
        }
        tsd = User.Me.GetTimerSaveData(eTimerType.forge2);
        if (tsd != null && tsd.GetRechargeCountdown() < 0)
        {
            inventoryBadgeCount++;
        }
        tsd = User.Me.GetTimerSaveData(eTimerType.forge3);
        if (tsd != null && tsd.GetRechargeCountdown() < 0)
        {
            inventoryBadgeCount++;
        }

        #endregion Inventory

        #region Set

        SetBadge(eIndex.sidemenu, 0);
        SetBadge(eIndex.inventory, inventoryBadgeCount);
        // Garage and profile are cleared here and set again further down with their real counts.
        SetBadge(eIndex.garage, 0);
        SetBadge(eIndex.weapon, 0);
        SetBadge(eIndex.more, 0);

        SetBadge(eIndex.profile, 0);
        SetBadge(eIndex.storeGold, 0);
        SetBadge(eIndex.storeCoin, 0);

        #endregion Set

        #region Garage
        garageBadgeCount = 0;
        // The garage badge counts only when no car part is being installed and the customization
        // unlock level has been reached in its tier. The count is the number of free placements on
        // the current vehicle.
        if (CGame.Instance != null && User.Me.GetTimerSaveDataByCategory(eTimerType.car_part) == null)
        {
            if (User.Me.GetActualmissionLevel(GameDatas.CUSTOMIZATION_UNLOCKLEVEL.tier) >= GameDatas.CUSTOMIZATION_UNLOCKLEVEL.levelID)
            {
                garageBadgeCount += User.GetAvailablePlacementCount(CGame.Instance.GetVehicle());
            }
        }
        SetBadge(eIndex.garage, garageBadgeCount);

        #endregion Garage

        #region Weapons

        SetBadge(eIndex.weapon, weaponBadgeCount);

        #endregion Gun
        SetBadge(eIndex.profile, AchievementSystem.GetCompletedAchievements());
        SetBadge(eIndex.news, 0);
        SetBadge(eIndex.bounty, 0);
        SetBadge(eIndex.quest, QuestSystem.GetAllNotClaimedQuests().Count); ;

        CheckTokenNeed();

    }

    public void RefreshLocalizations()
    {
        RefreshCoins();
        RefreshGolds();
        RefreshPrestige();
    }

    /// <summary>
    /// Computes the width left for top bar buttons between a fixed left margin of 200 and a right
    /// margin of 580 while the energy button is shown, or 430 without it.
    /// </summary>
    void UpdatePositions()
    {
        float startWidth = 200;
        float endWidth = btn_energy.gameObject.activeSelf ? 580 : 430;
        // Example: a screen width of 1920 with energy shown leaves 1920 - 200 - 580 = 1140.
        float width = CGame.GetScreenWidth() - startWidth - endWidth;

        List<Transform> AvailableButtons = new List<Transform>();

        if (AvailableButtons.Count > 0)
        {
            float step = width / AvailableButtons.Count;
            for (int i = 0; i < AvailableButtons.Count; i++)
            {
                Vector3 bpos = AvailableButtons[i].transform.localPosition;
                bpos.x = (step / 2) + (i * step) + startWidth;
                bpos.z = -0.2f;
                AvailableButtons[i].transform.localPosition = bpos;

                Vector2 size = AvailableButtons[i].GetComponent<BoxCollider2D>().size;
                size.x = step;
                AvailableButtons[i].GetComponent<BoxCollider2D>().size = size;
            }

            for (int i = 0; i < menuLines.Length; i++)
            {
                Vector3 lpos = menuLines[i].transform.localPosition;
                lpos.x = (i * step) + startWidth;
                menuLines[i].transform.localPosition = lpos;
            }

            Vector3 psscale = buttonSelection.transform.localScale;
            psscale.x = step;
            buttonSelection.transform.localScale = psscale;
        }
        else
        {
            buttonSelection.transform.localScale = V3.zero;
        }
    }

    /// <summary>
    /// Static forwarders that let other code yield on GUI_2D navigation through this class.
    /// </summary>
    public static IEnumerator CloseAll()
    {
        yield return GUI_2D.Instance.CloseAll();
    }

    public static IEnumerator OnGarage()
    {
        yield return GUI_2D.Instance.OnGarage();
    }

    /// <summary>
    /// Moves the highlight under the button for the given slot; garage, weapon and inventory all
    /// share the items button. Slots without a case hide the highlight and park it at z 1000 in its
    /// current parent. UpdatePositions runs afterwards.
    /// </summary>
    public void SetSelection(eIndex buttonIdx)
    {
        Transform newselection = null;

        switch (buttonIdx)
        {
            // Center Menu
            case eIndex.map: newselection = btnMainMenu; break;
            case eIndex.garage: newselection = btnItems; break;
            case eIndex.weapon: newselection = btnItems; break;
            case eIndex.more: newselection = btnMore; break;

            // Extra GUIs
            case eIndex.inventory: newselection = btnItems; break;
            case eIndex.profile: newselection = btnProfile; break;
            case eIndex.guild: newselection = btnGuild; break;
            case eIndex.guildWars: newselection = btnGuildWar; break;
        }

        buttonSelection.gameObject.SetActive(newselection != null);
        if (newselection != null)
        {
            // Reparenting and zeroing x and y centres the highlight on the chosen button, with z
            // 0.1 setting its depth relative to that button.
            buttonSelection.transform.parent = newselection;
            buttonSelection.transform.localPosition = new Vector3(0, 0, 0.1f);
        }
        else
        {
            buttonSelection.transform.localPosition = new Vector3(0, 0, 1000f);
        }

        UpdatePositions();
    }

    /// <summary>
    /// Shows a slot's badge when cnt is positive and returns that result. Any positive count, even
    /// for a slot without a case, also lights the side menu badge, which is never switched off
    /// here. RefreshBadges therefore clears it first.
    /// </summary>
    bool SetBadge(eIndex buttonIdx, int cnt)
    {
        bool hasBadge = (cnt > 0);
        switch (buttonIdx)
        {
            case eIndex.map: goMainMenuBadge.SetActive(hasBadge); break;
            case eIndex.garage: goGarageBadge.SetActive(hasBadge); break;
            case eIndex.weapon: goWeaponBadge.SetActive(hasBadge); break;
            case eIndex.inventory: goItemsBadge.SetActive(hasBadge); break;
            case eIndex.profile: goProfileBadge.SetActive(hasBadge); break;
            // Side-Menu
            case eIndex.sidemenu: goSideMenuBadge.SetActive(hasBadge); break;
            case eIndex.quest: goQuestBadge.SetActive(hasBadge); break;
            case eIndex.bounty: goBountyBadge.SetActive(hasBadge); break;
            case eIndex.news: goNewsBadge.SetActive(hasBadge); break;
            // The more slot has no badge object of its own; it goes through EnableMoreAttention
            // and is suppressed while settings or achievements is the current GUI.
            case eIndex.more: EnableMoreAttention(hasBadge && !(GUI_2D.Instance.GetActualGUI() is GUI_Settings) && !(GUI_2D.Instance.GetActualGUI() is GUI_Achievements)); break;
        }

        if (hasBadge)
        {
            goSideMenuBadge.SetActive(true);
        }
        return hasBadge;
    }
    /// <summary>
    /// Runs at most once per second of wall-clock time. It shows the install overlay only on the
    /// main menu while a car-part timer exists, and scales the bar and its texture to the elapsed
    /// fraction.
    /// </summary>
    public void RefreshCarPartInstallProgress()
    {
        if (System.DateTime.Now > nextCarPartRefreshTime)
        {
            nextCarPartRefreshTime = System.DateTime.Now.AddSeconds(1);

            tsdCP = User.Me.GetTimerSaveDataByCategory(eTimerType.car_part);
            goCarPartInstall.SetActive(tsdCP != null && (GUI_2D.Instance.GetActualGUI() is GUI_MainMenu));

            if (tsdCP != null)
            {
                // Progress is one minus the remaining fraction: maxTime 600 with 150 seconds left
                // gives 1 - 0.25 = 0.75. Past the end date the value exceeds 1 and is clamped.
                // Scaling mainTextureScale with the mesh crops the texture rather than squashing
                // it.
                cpiProgress = 1 - (float)((tsdCP.EndDate - System.DateTime.Now).TotalSeconds / tsdCP.maxTime);
                cpiProgress = Mathf.Clamp01(cpiProgress);

                pbCarPartInstall.localScale = new Vector3(cpiProgress, 1f, 1f);
                pbRenderer.material.mainTextureScale = new Vector2(cpiProgress, 1f);
            }
        }
    }

    /// <summary>
    /// Clears the throttle so the next RefreshCarPartInstallProgress call reads the timer at once.
    /// </summary>
    public void ResetMextCarPartRefreshtime()
    {
        nextCarPartRefreshTime = System.DateTime.MinValue;
    }

    void ScaleCarPartInstallProgressbar()
    {
    }

    /// <summary>
    /// Runs every frame and needs CGame.Instance to exist.
    /// </summary>
    void RefreshPoorConnection()
    {
        goPoorConnection.SetActive(CGame.Instance.IsPoorConnection());
    }

    /// <summary>
    /// Shows the map attention marker when any of the low four flag bits is set, then keeps a
    /// single bit by priority: 8, then 2, then 4, then 1. For example, 7 becomes 2 and shows forge
    /// finished, and 5 becomes 4 and shows quest completed. Bit 1 also applies zzOffset to the
    /// scavenge sprite, and bit 8 writes the mystery box count.
    /// </summary>
    private void EnableMapAttention(int flags, Vector2 zzOffset)
    {
        flags = flags & 15; // filter all flags unrelevant
        goAttention.SetActive(flags != 0);
        // The background is stretched to the main menu collider width divided by 100; a width of
        // 300 gives an x scale of 3.
        trAttentionBG.localScale = new Vector3(btnMainMenu.GetComponent<BoxCollider2D>().size.x / 100, 1, 1);

        // A step keeps its bit alone only if that bit survived the earlier steps, so once 8 is
        // found the later checks all fail.
        flags = ((flags & 8) != 0) ? 8 : flags; // remove lower flags
        flags = ((flags & 2) != 0) ? 2 : flags; // remove lower flags
        flags = ((flags & 4) != 0) ? 4 : flags; // remove lower flags
        flags = ((flags & 1) != 0) ? 1 : flags; // remove lower flags

        goScavengeFinished.SetActive((flags & 1) != 0);
        goForgeFinished.SetActive((flags & 2) != 0);
        goQuestCompleted.SetActive((flags & 4) != 0);
        goChestAvailable.SetActive((flags & 8) != 0);
        if ((flags & 1) != 0)
        {
            zzScavengeFinished.offset = zzOffset;
            zzScavengeFinished.Init();
        }
        if ((flags & 8) != 0)
        {
            lbl_chestCount.SetText("x" + User.Me.Inventory.GetMysteryBoxCount(), eFont.Font1);
        }

        // With no flags, the animation stops and both scales are reset, since stopping can leave
        // them at a mid-animation size. Otherwise the animation starts only when not already
        // playing and the bar is active in the hierarchy.
        if (flags == 0)
        {
            attentionAnim.Stop();
            goBasic.transform.localScale = Vector3.one;
            goAttention.transform.localScale = Vector3.one;
        }
        else if (!attentionAnim.isPlaying && gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            attentionAnim.Play();
        }
    }

    void EnableMoreAttention(bool enable)
    {
    }

    /// <summary>
    /// Refreshes the bar's values and plays the click sound, then waits for the what's new screen
    /// to show.
    /// </summary>
    IEnumerator OnNews()
    {
        RefreshParams();
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.ShowIE<GUI_WhatsNew>(true);
    }

    /// <summary>
    /// Refreshes the bar, then waits for any menu highlight to close before opening the bounty
    /// screen.
    /// </summary>
    IEnumerator OnBounty()
    {
        RefreshParams();
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.ShowIE<GUI_Bounty>();
    }

    /// <summary>
    /// Works like the bounty flow, but for quests. It also logs a TapQuest analytics event with the
    /// last selected tier and level ID as strings.
    /// </summary>
    IEnumerator OnQuest()
    {
        RefreshParams();


        Dictionary<string, object> a_data = new Dictionary<string, object>()
        {
            {"TierID", ((int)User.LastSelectedTier).ToString()},
            {"LevelID",	User.LastSelectedLevelId.ToString()},
        };
        PluginManager.analytics.TrackEvent(eEvent.TapQuest, a_data);

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.ShowIE<GUI_Quests>();
    }

    /// <summary>
    /// Jumps from the install overlay into customization. It selects the vehicle from the timer's
    /// id and waits for that, then looks up the part from id2 and stores its placement and ID in
    /// GUI_CarCustomization's static fields. Finally it closes the inventory at once and opens
    /// customization. Nothing happens if no timer was read or the part is not on the vehicle.
    /// </summary>
    IEnumerator OnInstallPart()
    {
        if (tsdCP == null)
        {
            yield break;
        }
        int vehicleId = tsdCP.id, partID = tsdCP.id2;
        // The vehicle has to be selected before GetVehicle is read, so this call is awaited.
        yield return User.Me.SetSelectedVehicle(vehicleId);
        Part p = CGame.Instance.GetVehicle().GetPart(partID);
        if (p != null)
        {
            GUI_CarCustomization.lastPartPlacement = p.resourceData.PartPlacement;
            GUI_CarCustomization.lastPartID = p.resourceData.PartID;
            GUI_2D.Instance.CloseImmediate<GUI_Inventory2>();
            yield return GUI_2D.Instance.OnCustomize();
        }
    }
}
