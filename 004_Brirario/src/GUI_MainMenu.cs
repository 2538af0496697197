/*
 * Drives the main map menu: it refreshes every button, badge and timed-offer widget, turns taps
 * into screen transitions, and scrolls the map container by drag or under code control. Show runs
 * a fixed startup sequence of refreshes, then awaits the consent, daily bonus, unlock animation
 * and news popups, and then starts the guild polling and event hooks. Update runs every frame: it
 * sends the tapped object to a matching coroutine, or drags the map, and recomputes the
 * special-offer, flash-sale and hot-sale countdown labels. Much of the state is static, so it
 * carries across menu instances: the just-unlocked reward, the popup timing, the map target and
 * the guild poll handle. The just-unlocked reward is persisted in PlayerPrefs as JSON.
 */
using Brirario.Game.VehicleManaging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_MainMenu : GUI_Base {
    /// <summary>
    /// Picture index for special offers that carry no vehicle. It stays -1 until Show first picks
    /// one at random, and then it is kept for the rest of the process.
    /// </summary>
    public static int specialOfferIndex = -1;

    /// <summary>
    /// Bundle last read from SpecialOfferDatas. It is null when special offers are turned off or
    /// none is current, and Update only runs its countdown while this is non-null.
    /// </summary>
    static private DBundleSpecialOffer specialBundle = null;
    /// <summary>
    /// Set to true on the first Show; nothing in this class clears it again.
    /// </summary>
    public static bool isMainMenuReached = false;
    /// <summary>
    /// Items unlocked since the menu last handled them. RefreshButtonAnimations plays their
    /// animations, the On* handlers remove their entries, and LoadJustUnlockedItems and
    /// SaveJustUnlockedItems persist them.
    /// </summary>
    public static DReward justUnlockedItem = new DReward();
    /// <summary>
    /// Becomes true once ShowSpecialBundleOnce actually opens a popup, so later Show calls skip the
    /// automatic popup.
    /// </summary>
    static bool isSpecialBundlePoppedUp = false;
    /// <summary>
    /// Starts at MaxValue so OnApplicationPause never retries the popup until ShowSpecialBundleOnce
    /// has set a real time.
    /// </summary>
    static DateTime nextSpecialBundlePopUpTime = DateTime.MaxValue;

    /// <summary>
    /// Records per item type whether the just-unlocked animation has already played, so each unlock
    /// animates at most once per process. It is keyed through eItemIDComparer.
    /// </summary>
    public static Dictionary<eItemID, bool> IsJustUnlockedAnimPlayed = new Dictionary<eItemID, bool>(new eItemIDComparer());

    [Header("Buttons")]
    public GUI_MainMenu_Button btnStory;
    public GUI_MainMenu_Button btnItems, btnStore, btnTournament, btnArena, btnBounty, btnGuilds, btnQuests;
    public Transform btnMessages;
    public GameObject goMessagesBadge;

    public GameObject goGuildWar;
    public Transform btnGuildWar;
    public GUI_MainMenu_Button btnExplore, btnTurret, btnChallenge, btnEvents, btnGarage, btnProfile;

    [Space(20)]
    public GUI_Menu_Button btnMenuProfile;
    public GUI_Menu_Button btnMenuGuild;
    public GUI_Menu_Button btnMenuChat;
    public GUI_Menu_Button btnMenuQuests;
    public GUI_Menu_Button btnMenuForge;
    public GUI_Menu_Button btnMenuBounty;
    public GUI_Menu_Button btnMenuDailyBonus;
    public GUI_Menu_Button btnMenuNews;
    public GUI_Menu_Button btnMenuMore;

    public Transform avatar_pic_parent;
    public GUI_Avatar p_avatar_pic;
    GUI_Avatar avatar_pic;

    [Header("Special offer")]
    public GameObject go_specialOffer;
    public Transform btn_specialOffer;
    public GameObject goSpecialCar;
    public MeshRenderer mshSpecialCar;
    /// <summary>
    /// The last* fields start at -1 so the first computed countdown always differs and the label is
    /// written at least once.
    /// </summary>
    public TextMesh lbl_specialOfferTimeLimit; int lastSpecialOfferTime = -1, specialOfferTime;

    public List<GameObject> specialofferPics;

    [Header("Flash Sale")]
    public GameObject go_flashSale;
    public Transform btn_flashSale;
    public TextMesh lbl_flashSaleTimeLimit; int lastFlashSaleTime = -1, flashSaleTime;

    public GameObject go_flashSaleCar;
    public MeshRenderer msh_flashSaleCar;
    /// <summary>
    /// Resting local position of the flash-sale widget, captured on its first activation. V3.zero
    /// means it has not been captured yet.
    /// </summary>
    Vector3 _flashSalePos = V3.zero;

    [Header("Hot Sale")]
    public GameObject go_hotSale;
    public Transform btn_hotSale;
    public TextMesh lbl_hotSaleTimeLimit; int lastHotSaleTime = -1, hotSaleTime;

    public GameObject go_hotSaleCar;
    public MeshRenderer msh_hotSaleCar;
    public MeshRenderer msh_hotSaleWeapon;

    [Header("Daily reward")]

    public GameObject go_daily_reward_box;
    public Transform btn_daily_reward_box;
    public GameObject go_collectable_daily_reward_box;
    public GameObject go_running_daily_reward_box;
    public Progressbar pb_daily_reward_box;
    public TextMesh lbl_daily_reward_box_time;

    [Header("Quest")]
    public Transform go_quest;
    public Transform btn_quest;
    public GameObject go_btn_quest_claim_badge;
    public TextMesh lbl_quest_claim_badge;
    public GameObject go_btn_quest_available_badge;
    public TextMesh lbl_quest_available_badge;
    public Animation anim_quest;
    public GameObject go_anim_highlight;

    [Header("Facebook")]
    public GameObject go_facebook_like;
    public TextMesh lbl_facebook_like_gold;
    public Transform btnFacebookLike;

    [Header("Attention")]
    public GameObject go_serverAttention;
    public TextMesh lbl_attention;

    [Header("Whats New")]
    public TextMesh lbl_WhatsNewDescription;
    public TextMesh lbl_whatsNewTitle;

    public GameObject go_serverWhatsNew;

    /// <summary>
    /// The map material is swapped between normal and winter in Show, based on the holiday flag.
    /// </summary>
    public Renderer map_renderer;
    public Material map_material_normal, map_material_winter;
    public Transform map_container;
    /// <summary>
    /// Map extents in local units from the container origin. UpdateMapDragging and ScrollMapTo use
    /// them to clamp the container so the screen never shows past the map edges.
    /// </summary>
    public int map_width_left;
    public int map_width_right;
    public int map_height_top;
    public int map_height_bottom;

    /// <summary>
    /// When false, ScrollMapTo does nothing and UpdateMapDragging returns early, so the map stays
    /// where it is.
    /// </summary>
    [Header("Map Dragging")]
    public bool isMapScrollEnabled = true;

    [Header("HelpShift")]
    public GameObject goHelpShiftMessageNotification;
    public Transform btn_HelpShiftMessageNotification;

    /// <summary>
    /// False until Show reaches its end. OnReactivate only runs its refresh block after that, so a
    /// reactivation in the middle of Show does not refresh twice.
    /// </summary>
    bool isShowEnded = false;
    /// <summary>
    /// Static handle of the guild polling coroutine. It is stopped before every restart so only one
    /// CheckGuildMessages loop runs.
    /// </summary>
    static Coroutine guildChecker;

    /// <summary>
    /// The panel is deactivated first, and every Refresh* call runs before base.Show is awaited, so
    /// the widgets already hold current data. After that the popups follow in a fixed order:
    /// consent, daily bonus, unlock animations, news, tutorials, then the special bundle. Only then
    /// is isShowEnded set, queued purchases are replayed, guild data is requested and the admin
    /// reward is polled.
    /// </summary>
    public override IEnumerator Show(params object[] values) {
        gameObject.SetActive(false);
        isMainMenuReached = true;
        // Registers OnClose as this panel's close action, which opens the quit popup.
        OnCloseAction = OnClose;
        go_serverAttention.SetActive(false);
        UpdateAttention();

        map_renderer.sharedMaterial = GameDatas.holidayContentsEnabled.isSeasonWinter ? map_material_winter : map_material_normal;
        // Snaps the map straight to the stored target so the view returns to where it was last
        // time.
        GUI_2D.Instance.StartCoroutine(ScrollMapTo(mapCPNeed, true));

        isShowEnded = false;

        // A quest tutorial that has reached step 2 or later is marked complete when the menu
        // reopens.
        if (User.Me.ActualTutorialId == MenuTutorial.eID.quest && MenuTutorial.ActualTutorialIdx >= 2) {
            MenuTutorial.Complete(MenuTutorial.eID.quest, true);
        }

        // Random.Range with int arguments excludes the maximum. With 4 pictures it returns 0 to 3,
        // and with an empty list it returns 0.
        if (specialOfferIndex == -1)
            specialOfferIndex = UnityEngine.Random.Range(0, specialofferPics.Count);

        // Button visuals are reset before the refreshes below set their lock, energy and attention
        // state again. The buttons checked for null are optional in the scene.
        btnArena.ResetComponents();
        if (btnItems != null)
            btnItems.ResetComponents();
        btnStory.ResetComponents();
        btnTournament.ResetComponents();
        if (btnBounty != null)
            btnBounty.ResetComponents();
        if (btnGuilds != null)
            btnGuilds.ResetComponents();
        if (btnChallenge != null)
            btnChallenge.ResetComponents();
        if (btnEvents != null)
            btnEvents.ResetComponents();
        if (btnGarage != null)
            btnGarage.ResetComponents();
        if (btnExplore != null)
            btnExplore.ResetComponents();
        if (btnTurret != null)
            btnTurret.ResetComponents();
        if (btnProfile != null)
            btnProfile.ResetComponents();
        if (btnQuests != null)
            btnQuests.ResetComponents();

        btnMenuQuests.ResetComponents();

        // Runs the user's weapon, turret weapon and daily reward box checks before the refreshes
        // read that state.
        User.Me.CheckTurretWeapon();
        User.Me.CheckWeapon();
        User.CheckDailyRewardBox();

        RefreshSpecialBundle();
        RefreshLocking();
        RefreshAttentions();
        RefreshEnergy();
        RefreshFlashSale();
        RefreshHotSale();
        RefreshHelpShift();
        RefreshAvatar();
        RefreshFacebook();
        RefreshMessages();

        // Awaited only after every refresh has run.
        yield return base.Show(values);

        GUI_2D.Instance.ShowTopBar(transform, false);
        GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.map);

        if (User.IsMusicEnabled)
            SoundManager.Instance.PlayMenuMusic(true);

        //Check GDPR Concent
        yield return CheckGDPR();

        // RefreshIE repeats the startup refreshes and also covers guild war, which the list above
        // leaves out.
        yield return RefreshIE();
        yield return GUI_2D.Instance.CheckDailyBonus();
        yield return RefreshButtonAnimations();

        // The news popup comes after the unlock animations and only appears when nothing is
        // waiting in justUnlockedItem.
        yield return UpdateWhatsNew();

        MenuTutorial.Show(MenuTutorial.eID.welcome, 1, false);
        // Map tutorials are skipped while a level-up still waits to be handled.
        if (!MissionSystem.needToHandleLevelUp) {
            MenuTutorial.CheckMapShowedTutorials();
            MenuTutorial.CheckTutorialsAfterLevelUp();
        }

        // The automatic offer popup is attempted until one has been shown.
        if (!isSpecialBundlePoppedUp) {
            yield return ShowSpecialBundleOnce();
        }

        // The car and weapon select popups keep their requirement filters in static fields. They
        // are cleared so a later open from the map starts unfiltered.
        GUI_CarSelect_Popup.requirementValueFuel = 0;
        GUI_CarSelect_Popup.requirementValueArmor = 0;
        GUI_WeaponSelect_Popup.requirementValueDamage = 0;
        GUI_WeaponSelect_Popup.requirementValueReload = 0;
        GUI_WeaponSelect_Popup.requirementType = eWeaponCollection.none;

        // From here on OnReactivate will run its full refresh.
        isShowEnded = true;

        // Purchases recorded before the menu was reached are processed one after another, and then
        // the list is cleared so none is handled twice.
        if (User.earlyIAPs != null && User.earlyIAPs.Count > 0) {
            foreach (var purchasedIAP in User.earlyIAPs) {
                yield return CGame.Instance.OnIAPPurchasedGeneralIE(purchasedIAP, CGame.LastBundleID);
            }
            User.earlyIAPs.Clear();
        }


        // If guild data is still missing and guilds are unlocked, it is requested now. Otherwise
        // it is marked as loaded, which lets OnGuilds proceed.
        if (!GuildManager.IsUsersGuildInited && User.Me.IsGuildUnlocked()) {
            GuildManager.GetUsersGuild(true);
            GuildManager.GetUserTimers();
        } else {
            GuildManager.IsUsersGuildInited = true;
        }

        if (guildChecker != null) StopCoroutine(guildChecker);
        guildChecker = StartCoroutine(CheckGuildMessages());

        // Each handler is removed before it is added, so repeated Show calls never attach the same
        // handler twice. OnDestroy removes them again.
        GuildWarEventManager.Instance.OnGuildInfoArrived -= OnGuildInfoArrived;
        GuildWarEventManager.Instance.OnGuildInfoArrived += OnGuildInfoArrived;
        GuildWarEventManager.Instance.OnGuildInfoFailed -= OnGuildInfoFailed;
        GuildWarEventManager.Instance.OnGuildInfoFailed += OnGuildInfoFailed;

        GuildManager.GerUserGuildCallback -= OnUserGuildDataArrived;
        GuildManager.GerUserGuildCallback += OnUserGuildDataArrived;

        MenuTutorial.Show(MenuTutorial.eID.guildWarEvent);

        // The notification tutorial popup is only considered when no tutorial is running.
        if (User.Me.ActualTutorialId == MenuTutorial.eID.Blank) {
            GUI_NotificationTutorialPopup.ShowIfNeeded();
        }

        // Polls once per frame for a managed reward for up to about 3 seconds of frame time. If
        // the reward has items, a validating popup is shown while AddReward runs, and the success
        // or failure callback closes it.
        if (AdminTool.Instance != null) {
            var reward = AdminTool.Instance.GetManagedReward();
            float waitForRewardTime = 0f;
            while (waitForRewardTime < 3f && reward == null) {
                reward = AdminTool.Instance.GetManagedReward();
                yield return 0;
                waitForRewardTime += Time.deltaTime;
            }
            if (reward != null && reward.Items.Count > 0) {
                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                User.Me.Inventory.AddReward(reward, 0, 0, OnAddAdminToolRewardSuccess, OnAddAdminToolRewardFailed, eRewardType.none, reward);
            }
        }

        // Runs last, once guild data may have been requested above.
        CheckGuildMemberQuest();
    }

    /// <summary>
    /// Tracks how long the user has been in their current guild, using a PlayerPrefs key per guild
    /// ID. The first call stores the server time. Later calls report the whole days that have
    /// passed, so a value stored 10.7 days ago reports 10.
    /// </summary>
    void CheckGuildMemberQuest() {
        if (User.Me.guildData != null) {
            string lastMemberSince = PlayerPrefs.GetString("GUILDMEMBER_" + User.Me.GuildID, "none");

            if (lastMemberSince == "none") {
                PlayerPrefs.SetString("GUILDMEMBER_" + User.Me.GuildID, ServerCommunication.Instance.GetServerTime().ToString());
            } else {
                // Reads back the string written by DateTime.ToString with DateTime.Parse, both
                // using the current culture.
                DateTime time = DateTime.Parse(lastMemberSince);
                TimeSpan timeDiff = ServerCommunication.Instance.GetServerTime() - time;
                QuestSystem.OnEvent(Mission.eType.GW_MemberGuildXDays, (int)timeDiff.TotalDays, false);
            }
        }
    }

    /// <summary>
    /// Closes the validating popup before telling the admin tool the reward was consumed.
    /// </summary>
    IEnumerator OnAddAdminToolRewardSuccess(params object[] p) {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        AdminTool.Instance.Send_ConsumeManagedReward();
    }

    /// <summary>
    /// On failure only the validating popup is closed. The reward is not consumed, so it can be
    /// fetched again.
    /// </summary>
    void OnAddAdminToolRewardFailed(string error) {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    /// <summary>
    /// Each frame either sends a tap to its handler or, when no tap is handled, drags the map.
    /// After that it updates the three offer countdowns and the attention badges.
    /// </summary>
    protected override void Update() {
        base.Update();

        // Taps are ignored while unlock animations run or after a handler has cleared
        // isCloseActionAvailable, which stops a second transition from starting. Only the first
        // matching branch runs.
        if (inputEnabled && isRefreshingButtonAnimations == false && GUI_2D.Instance.tappedObject != null && isCloseActionAvailable) {
            if (GUI_2D.Instance.tappedObject == btnStory.btn) {
                GUI_2D.Instance.StartCoroutine(OnStory());
            } else if (btnItems != null && GUI_2D.Instance.tappedObject == btnItems.btn || btnMenuForge != null && GUI_2D.Instance.tappedObject == btnMenuForge.btn) {
                GUI_2D.Instance.StartCoroutine(OnItems());
            } else if (GUI_2D.Instance.tappedObject == btnStore.btn) {
                GUI_2D.Instance.StartCoroutine(OnStore());
            } else if (GUI_2D.Instance.tappedObject == btnTournament.btn) {
                GUI_2D.Instance.StartCoroutine(OnTournament());
            } else if (GUI_2D.Instance.tappedObject == btnArena.btn) {
                GUI_2D.Instance.StartCoroutine(OnArena());
            } else if (btnExplore != null && GUI_2D.Instance.tappedObject == btnExplore.btn) {
                GUI_2D.Instance.StartCoroutine(OnExplore());
            } else if (btnTurret != null && GUI_2D.Instance.tappedObject == btnTurret.btn) {
                GUI_2D.Instance.StartCoroutine(OnTurret());
            } else if (btnChallenge != null && GUI_2D.Instance.tappedObject == btnChallenge.btn) {
                GUI_2D.Instance.StartCoroutine(OnChallenge());
            } else if (btnEvents != null && GUI_2D.Instance.tappedObject == btnEvents.btn) {
                GUI_2D.Instance.StartCoroutine(OnEvents());
            } else if (GUI_2D.Instance.tappedObject == btnGarage.btn) {
                GUI_2D.Instance.StartCoroutine(OnInventory2());
            } else if (GUI_2D.Instance.tappedObject == btnProfile.btn) {
                GUI_2D.Instance.StartCoroutine(OnProfile());
            } else if (GUI_2D.Instance.tappedObject == btnQuests.btn) {
                GUI_2D.Instance.StartCoroutine(OnQuest());
            } else if (btnBounty != null && (GUI_2D.Instance.tappedObject == btnBounty.btn) || GUI_2D.Instance.tappedObject == btnMenuBounty.btn) {
                GUI_2D.Instance.StartCoroutine(OnBounty());
            } else if (GUI_2D.Instance.tappedObject == btn_specialOffer) {
                GUI_2D.Instance.StartCoroutine(OnSpecialOffer());
            } else if (GUI_2D.Instance.tappedObject == btn_daily_reward_box || GUI_2D.Instance.tappedObject == btnMenuDailyBonus.btn) {
                GUI_2D.Instance.StartCoroutine(OnDailyBonus());
            } else if (GUI_2D.Instance.tappedObject == btn_quest || GUI_2D.Instance.tappedObject == btnMenuQuests.btn) {
                GUI_2D.Instance.StartCoroutine(OnQuest());
            } else if (GUI_2D.Instance.tappedObject == btn_flashSale) {
                GUI_2D.Instance.StartCoroutine(OnFlashSale());
            } else if (GUI_2D.Instance.tappedObject == btn_hotSale) {
                GUI_2D.Instance.StartCoroutine(OnHotSale());
            } else if (GUI_2D.Instance.tappedObject == btn_HelpShiftMessageNotification) {
                GUI_2D.Instance.ShowSupportPage();
            } else if (GUI_2D.Instance.tappedObject == btnGuilds.btn) {
                GUI_2D.Instance.StartCoroutine(OnGuilds());
            } else if (GUI_2D.Instance.tappedObject == btnMenuProfile.btn) {
                GUI_2D.Instance.StartCoroutine(OnProfile());
            } else if (GUI_2D.Instance.tappedObject == btnMenuGuild.btn) {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnGuild());
            } else if (GUI_2D.Instance.tappedObject == btnMenuChat.btn) {
                GUI_2D.Instance.StartCoroutine(OnChat());
            } else if (GUI_2D.Instance.tappedObject == btnMenuNews.btn) {
                GUI_2D.Instance.StartCoroutine(OnNews());
            } else if (GUI_2D.Instance.tappedObject == btnMenuMore.btn) {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnSettings());
            } else if (GUI_2D.Instance.tappedObject == btnGuildWar) {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                if (User.Me.Inventory.HasAnyWeapon()) {
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnGuildWarMap());
                } else {
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>(new object[] {
            "ERROR",
            "You can't join the war without gun."
            }));
                }
            } else if (GUI_2D.Instance.tappedObject == btnMessages) {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnMessages());
            } else if (GUI_2D.Instance.tappedObject == btnFacebookLike) {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnFacebookLike());
            }
        } else {
            // Dragging only runs on frames where no tap was sent to a handler.
            if (inputEnabled)
                UpdateMapDragging();
        }

        // If SpecialOfferDatas moves to another offer, the bundle is re-read before its countdown
        // is used.
        if (GameDatas.USE_SPECIAL_OFFER && specialBundle != null) {
            if (specialBundle.SpecialID != SpecialOfferDatas.CurrentSpecialOfferID) {
                RefreshSpecialBundle();
            }
            // The countdown is rounded up to whole seconds, so 12.3 seconds shows as 13. The label
            // is rewritten only when that number changes.
            specialOfferTime = Mathf.CeilToInt((float)specialBundle.GetRechargeCountdown());
            if (lastSpecialOfferTime != specialOfferTime) {
                lastSpecialOfferTime = specialOfferTime;
                if (specialOfferTime >= 0) {
                    lbl_specialOfferTimeLimit.SetText(Util.ToTimeString(specialOfferTime, true), eFont.Font1, true, true);
                } else {
                    // Once the countdown goes negative, the next offer is selected and the widget
                    // is rebuilt for it.
                    SpecialOfferDatas.SetNextSpecialOffer(specialBundle);
                    RefreshSpecialBundle();
                }
            }
        }

        if (GameDatas.USE_FLASH_SALE) {
            // A negative countdown calls RefreshFlashSale, which completes the expired timer. A
            // zero or positive one updates the label once per second change.
            flashSaleTime = Mathf.CeilToInt((float)FlashSaleManager.Instance.GetRechargeCountdown());
            if (flashSaleTime < 0) {
                RefreshFlashSale();
            } else if (lastFlashSaleTime != flashSaleTime) {
                lastFlashSaleTime = flashSaleTime;
                lbl_flashSaleTimeLimit.SetText(Util.ToTimeString(flashSaleTime, true), eFont.Font1, true, true);
            }
        }

        // The hot sale is only checked while its widget is visible. It ends at zero rather than
        // below zero.
        if (go_hotSale.activeSelf) {
            hotSaleTime = Mathf.CeilToInt((float)HotSaleManager.Instance.GetRechargeCountdown());
            if (hotSaleTime <= 0) {
                RefreshHotSale();
            } else if (lastHotSaleTime != hotSaleTime) {
                lastHotSaleTime = hotSaleTime;
                lbl_hotSaleTimeLimit.SetText(Util.ToTimeString(hotSaleTime, true), eFont.Font1, true, true);
            }
        }

        // Runs every frame so forge, chest and skull counters stay current.
        RefreshAttentionTimers();
    }

    /// <summary>
    /// Detaches the handlers added in Show so the singletons no longer hold this destroyed panel.
    /// </summary>
    protected override void OnDestroy() {
        GuildWarEventManager.Instance.OnGuildInfoArrived -= OnGuildInfoArrived;
        GuildWarEventManager.Instance.OnGuildInfoFailed -= OnGuildInfoFailed;
        GuildManager.GerUserGuildCallback -= OnUserGuildDataArrived;

        base.OnDestroy();
    }

    /// <summary>
    /// When the menu becomes active again after another screen, the timed widgets and badges are
    /// refreshed and the map snaps back. This only happens after Show has finished. The guild poll
    /// restarts and the quest tutorial step is offered in every case.
    /// </summary>
    public override void OnReactivate() {
        if (isShowEnded) {
            base.OnReactivate();

            MenuTutorial.CheckCompletedTutorials();

            GUI_2D.Instance.StartCoroutine(ScrollMapTo(mapCPNeed, true));

            // The free chest tutorial check is delayed 0.2 seconds and skipped during a quest "go
            // there" navigation.
            if (!Quest.isGoThereInProgress) {
                Util.CallWithDelay(0.2f, () => {
                    GUI_2D.Instance.StartCoroutine(CheckFreeChestTutorial());
                });
            }

            if (GUI_2D.Instance.guiTopBar != null)
                GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.map);

            RefreshFlashSale();
            RefreshHotSale();
            RefreshAvatar();
            RefreshGuildWar();
            RefreshMessages();
            RefreshAttentions();
            GUI_2D.Instance.StartCoroutine(RefreshButtonAnimations());
        }
        // Stops the existing poll so exactly one CheckGuildMessages loop runs after reactivation.
        if (guildChecker != null) StopCoroutine(guildChecker);
        guildChecker = StartCoroutine(CheckGuildMessages());
        MenuTutorial.Show(MenuTutorial.eID.quest, 5, false);
    }

    /// <summary>
    /// Starts the free chest tutorial when this menu is the top screen, no tutorial, store or popup
    /// is open, the tutorial is not yet complete and at least one mystery box is owned.
    /// </summary>
    IEnumerator CheckFreeChestTutorial()
    {
        if(MenuTutorial.IsDisabledTutorial(MenuTutorial.eID.freeChest))
            yield break;

        if (GUI_2D.Instance.GetActualGUI() == this && !Quest.isGoThereInProgress)
        {
            if (GUI_2D.Instance.guiTopBar != null)
                GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.map);

            if (User.Me.ActualTutorialId == MenuTutorial.eID.Blank && GUI_2D.Instance.Get<GUI_Store>() == null && !GUI_2D.Instance.HasPopup() && !User.Me.IsCompletedTutorial(MenuTutorial.eID.freeChest) && User.Me.Inventory.GetMysteryBoxCount() > 0)
            {
                // The tutorial ID is set before scrolling. This also makes UpdateMapDragging
                // return early, so a drag cannot change the target while the map scrolls to the
                // store.
                User.Me.ActualTutorialId = MenuTutorial.eID.freeChest;
                yield return ScrollMapTo(btnStore.transform.position, false);
                MenuTutorial.Show(MenuTutorial.eID.freeChest);
            }
        }
    }

    /// <summary>
    /// Runs RefreshIE on the GUI_2D runner, so the refresh does not depend on this panel's own
    /// active state.
    /// </summary>
    public void Refresh() {
        GUI_2D.Instance.StartCoroutine(RefreshIE());
    }

    /// <summary>
    /// Refreshes every widget at once. It is the same set Show uses, plus guild war.
    /// </summary>
    public IEnumerator RefreshIE() {
        RefreshSpecialBundle();
        RefreshLocking();
        RefreshAttentions();
        RefreshEnergy();
        RefreshFlashSale();
        RefreshHotSale();
        RefreshHelpShift();
        RefreshAvatar();
        RefreshFacebook();
        RefreshGuildWar();
        RefreshMessages();
        yield return 0;
    }

    /// <summary>
    /// The avatar is instantiated under its parent once and reused. Later calls only re-initialise
    /// it with the current avatar ID.
    /// </summary>
    public void RefreshAvatar() {
        if (avatar_pic == null) {
            avatar_pic = Instantiate(p_avatar_pic, avatar_pic_parent);
            avatar_pic.transform.localPosition = V3.zero;
            avatar_pic.transform.localScale = V3.one;
        }

        avatar_pic.Init(User.Me.AvatarID);
    }

    void RefreshFacebook() {
        bool isLiked = User.Me.FacebookLike;
        // The like widget shows only while the feature is on and the user has not liked yet. The
        // gold label is set either way.
        go_facebook_like.SetActive(GameDatas.FACEBOOK_LIKE_ENABLED && !isLiked);

        lbl_facebook_like_gold.SetText(("+" + Util.FormatCash(GameDatas.FACEBOOK_LIKE_GOLD)), eFont.Font1, true, true);
    }

    /// <summary>
    /// Shown only when guild war info exists and the guild's status is in_war.
    /// </summary>
    void RefreshGuildWar() {
        goGuildWar.gameObject.SetActive(GuildWarEventManager.Instance.actualGuildWarEventGuildInfo != null && GuildWarEventManager.Instance.actualGuildWarEventGuildInfo.Status == eGuildWarEvent_GuildStatus.in_war);
    }

    /// <summary>
    /// The support message badge shows when the unread count is above zero.
    /// </summary>
    public void RefreshHelpShift() {
        goHelpShiftMessageNotification.SetActive(HelpshiftCallback.UnReadMessageCount > 0);
    }

    /// <summary>
    /// The messages badge shows while any message is queued.
    /// </summary>
    public void RefreshMessages() {
        goMessagesBadge.SetActive(MessageSystem.Instance.Messages.Count > 0);
    }

    /// <summary>
    /// Works out whether a flash sale is running: the feature is on, the timer succeeded, and its
    /// bundle ID resolves. If so the widget is shown and placed.
    /// </summary>
    public void RefreshFlashSale() {
        bool isActive = false;
        DBundle bundle = null;

        if (GameDatas.USE_FLASH_SALE) {
            TimerSaveData timerSaveData = FlashSaleManager.Instance.TimerSaveData;
            // An expired timer (end date before server time) is completed and the method returns
            // before the widget is touched.
            if (timerSaveData != null && timerSaveData.EndDate < ServerCommunication.Instance.GetServerTime()) {
                FlashSaleManager.Instance.CompleteTimer();
                return;
            }

            isActive = timerSaveData != null && timerSaveData.isSuccessful;
            if (isActive) {
                bundle = BundleDatas.GetBundleData(timerSaveData.id);
                isActive = bundle != null;
            }
        }

        // SetActive is only called when the state actually changes.
        if (isActive != go_flashSale.activeSelf)
            go_flashSale.SetActive(isActive);

        if (isActive) {
            // The first time the widget is active its scene position is stored as the base
            // position for the offset below.
            if (_flashSalePos == V3.zero)
                _flashSalePos = go_flashSale.transform.localPosition;

            // When the special offer widget is visible, the flash sale moves 230 units left of its
            // base. Otherwise it returns to the base.
            if (GameDatas.USE_SPECIAL_OFFER && go_specialOffer != null && go_specialOffer.activeInHierarchy)
                go_flashSale.transform.localPosition = _flashSalePos + V3.left * 230f;
            else
                go_flashSale.transform.localPosition = _flashSalePos;
        }
    }

    /// <summary>
    /// Works like RefreshFlashSale, without a feature flag, and also fills in the preview: a
    /// vehicle image, or else a weapon icon, or else no preview.
    /// </summary>
    public void RefreshHotSale() {
        bool isActive = false;
        DBundle bundle = null;
        TimerSaveData timerSaveData = HotSaleManager.Instance.TimerSaveData;
        // An expired timer is completed and the method returns, just as in RefreshFlashSale.
        if (timerSaveData != null && timerSaveData.EndDate < ServerCommunication.Instance.GetServerTime()) {
            HotSaleManager.Instance.CompleteTimer();
            return;
        }

        isActive = timerSaveData != null && timerSaveData.isSuccessful;
        if (isActive) {
            bundle = BundleDatas.GetBundleData(timerSaveData.id);
            isActive = bundle != null;
        }

        if (isActive != go_hotSale.activeSelf)
            go_hotSale.SetActive(isActive);

        // A vehicle is chosen over a weapon when the bundle holds both.
        if (isActive) {
            DItem itemCar = bundle.GetItem(eItemID.vehicle);
            DItem itemWeapon = bundle.GetItem(eItemID.weapon);
            if (itemCar != null) {
                go_hotSaleCar.SetActive(true);
                msh_hotSaleCar.gameObject.SetActive(true);
                msh_hotSaleWeapon.gameObject.SetActive(false);

                // The image load is only started while this panel's GameObject is active.
                // OnHotSaleCarArrived applies the result later.
                bool is_active_self = this.gameObject.activeSelf;
                if (is_active_self)
                    GUI_2D.Instance.StartCoroutine(VehicleImageLoader.Load(itemCar.SpecialID, bundle.GetParts(itemCar.SpecialID), 400, VehicleImageLoader.eVehicleSource.Bundle, OnHotSaleCarArrived, VehicleImageLoader.eCacheMode.OnlyDisk));
            } else if (itemWeapon != null) {
                go_hotSaleCar.SetActive(true);
                msh_hotSaleCar.gameObject.SetActive(false);
                msh_hotSaleWeapon.gameObject.SetActive(true);

                // The weapon icon is set right away on the sprite component, without loading.
                GUI_2D.Instance.SetRewardGUI(itemWeapon, 0, msh_hotSaleWeapon.GetComponent<ZZSprite>());
            } else {
                go_hotSaleCar.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Callback for the hot sale vehicle image. The timer and bundle are checked again because the
    /// sale may have ended while the image loaded. The texture is applied only if the sale is still
    /// running.
    /// </summary>
    void OnHotSaleCarArrived(Sprite sp) {
        bool isActive = false;
        DBundle bundle = null;
        TimerSaveData timerSaveData = HotSaleManager.Instance.TimerSaveData;
        if (timerSaveData != null && timerSaveData.EndDate < ServerCommunication.Instance.GetServerTime()) {
            HotSaleManager.Instance.CompleteTimer();
            return;
        }

        isActive = timerSaveData != null && timerSaveData.isSuccessful;
        if (isActive) {
            bundle = BundleDatas.GetBundleData(timerSaveData.id);
            isActive = bundle != null;
        }

        if (isActive != go_hotSale.activeSelf)
            go_hotSale.SetActive(isActive);

        if (isActive) {
            // Looks the shader up by name at run time and gives the renderer the vehicle texture.
            msh_hotSaleCar.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablended");
            msh_hotSaleCar.material.mainTexture = sp.GetTextureRGB();
            go_hotSaleCar.SetActive(true);
        }
    }

    /// <summary>
    /// Reads the current special offer and shows its widget. A vehicle offer gets a loaded vehicle
    /// image. Any other offer shows only the picture at specialOfferIndex. With the feature off,
    /// the bundle is cleared and the widget is left alone.
    /// </summary>
    public void RefreshSpecialBundle() {
        if (go_specialOffer == null)
            return;

        // Clearing specialBundle here also stops Update's countdown.
        if (!GameDatas.USE_SPECIAL_OFFER) {
            specialBundle = null;
            return;
        }

        // A null result hides the widget below and stops the countdown in Update.
        specialBundle = SpecialOfferDatas.GetCurrentSpecialOffer();

        bool isActive = specialBundle != null;
        if (go_specialOffer.activeSelf != isActive)
            go_specialOffer.SetActive(isActive);

        if (specialBundle != null) {
            DItem itemCar = specialBundle.GetItem(eItemID.vehicle);
            // For vehicle offers every static picture is hidden, so only the loaded vehicle image
            // stays visible.
            if (itemCar != null) {
                goSpecialCar.SetActive(true);
                for (int i = 0; i < specialofferPics.Count; i++) {
                    specialofferPics[i].gameObject.SetActive(false);
                }
                // The special-offer vehicle image goes to OnSpecialCarArrived, which draws it
                // on mshSpecialCar.
                GUI_2D.Instance.StartCoroutine(VehicleImageLoader.Load(itemCar.SpecialID, specialBundle.GetParts(itemCar.SpecialID), 400, VehicleImageLoader.eVehicleSource.Bundle, OnSpecialCarArrived, VehicleImageLoader.eCacheMode.OnlyDisk));
            } else {
                // For example, with specialOfferIndex 2 only the third picture is active. If the
                // index is beyond the list, none is.
                goSpecialCar.SetActive(false);
                for (int i = 0; i < specialofferPics.Count; i++) {
                    specialofferPics[i].gameObject.SetActive(i == specialOfferIndex);
                }
            }
        }
    }

    /// <summary>
    /// Callback for the special offer vehicle image. It applies the transparent GUI shader and the
    /// texture.
    /// </summary>
    private void OnSpecialCarArrived(Sprite sp) {
        mshSpecialCar.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablended");
        mshSpecialCar.material.mainTexture = sp.GetTextureRGB();
    }

    /// <summary>
    /// Runs when the app is resumed. It retries the offer popup once the 5-minute wait has passed,
    /// and grants the Facebook like reward if the user tapped like before leaving the app.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        // Compares against DateTime.Now, the local clock, the same clock ShowSpecialBundleOnce
        // uses to set the time.
        if (!pauseStatus && DateTime.Now > nextSpecialBundlePopUpTime) {
            GUI_2D.Instance.StartCoroutine(ShowSpecialBundleOnce());
        }
        // The reward is granted once: FacebookLike is set true first, so later resumes skip this
        // block.
        if (!pauseStatus && tappedFacebookLike && !User.Me.FacebookLike) {
            User.Me.FacebookLike = true;
            User.Me.AddFacebookLikeToBulk();
            RefreshFacebook();
            var inventory = User.Me.Inventory;
            var item = new Dictionary<DItem, int>();
            item.Add(new DItem(eItemID.gold), GameDatas.FACEBOOK_LIKE_GOLD);
            inventory.AddReward(new DReward(item), 0, 0, null, null, eRewardType.FacebookLike);
        }
    }

    /// <summary>
    /// Opens at most one offer popup. It only runs when no level-up or tutorial is pending and the
    /// main menu is the current screen.
    /// </summary>
    public IEnumerator ShowSpecialBundleOnce() {
        if (MissionSystem.needToHandleLevelUp
            || User.Me.ActualTutorialId != MenuTutorial.eID.Blank
            || (!(GUI_2D.Instance.GetActualGUIButNotSync() is GUI_MainMenu)))
            yield break;

        // Both conditions must hold: the flash sale widget is visible and the user has played more
        // than 7 times.
        if (go_flashSale.activeSelf && User.Me.PlayCount > 7) {

            // The popup is marked as shown and the next resume retry is set 5 minutes ahead,
            // before either popup opens.
            isSpecialBundlePoppedUp = true;
            nextSpecialBundlePopUpTime = DateTime.Now.AddMinutes(5);

            bool _flashSale = false;
            if (GameDatas.USE_FLASH_SALE) {
                TimerSaveData timerSaveData = User.Me.GetTimerSaveData(eTimerType.flash_sale);
                _flashSale = timerSaveData != null && timerSaveData.isSuccessful && timerSaveData.GetRechargeCountdown() > 0;
            }
            // A current special offer ID above zero counts as an active special offer.
            bool _specialOffer = SpecialOfferDatas.CurrentSpecialOfferID > 0;

            // If both offers are active, each is picked half the time. If only one is active, that
            // one is shown. If neither is, nothing opens.
            if (_specialOffer && (!_flashSale || UnityEngine.Random.value < 0.5f)) {
                yield return OpenSpecialOffer();
            } else if (_flashSale) {
                yield return FlashSaleManager.Instance.ShowCurrentOffer();
            }
        }
    }

    /// <summary>
    /// Sets each mode button's unlock requirement (tier and level) from game data. SetLocked() with
    /// no arguments is used when the feature is switched off.
    /// </summary>
    public void RefreshLocking() {
        GameMode gameMode = null;

        // The tournament button follows the first endurance mode the system returns. If there is
        // none, its lock is left unchanged.
        gameMode = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.endurance);
        if (gameMode != null)
            btnTournament.SetLocked(gameMode.RequiredTier, gameMode.RequiredLevel);

        // The events button covers challenge, turret and explore, and unlocks with the first of
        // these the system returns.
        gameMode = MissionSystem.GetFirstUnlockedGameMode(new List<eLevelMode>() { eLevelMode.challenge, eLevelMode.turret, eLevelMode.explore });
        if (gameMode != null)
            btnEvents.SetLocked(gameMode.RequiredTier, gameMode.RequiredLevel);

        btnEvents.SetEnergyVisible(false);

        // PvP unlock level comes from game data when PvP is on.
        if (GameDatas.PVP_ENABLED)
            btnArena.SetLocked(GameDatas.PVP_UNLOCK_LEVEL.tier, GameDatas.PVP_UNLOCK_LEVEL.levelID);
        else
            btnArena.SetLocked();

        // Guilds need both the guild flag and the guild war flag. Otherwise the button stays
        // locked.
        if (GameDatas.GUILD_ENABLED && GameDatas.GUILD_WAR_ENABLED)
            btnGuilds.SetLocked(GameDatas.GUILD_UNLOCK_LEVEL.tier, GameDatas.GUILD_UNLOCK_LEVEL.levelID);
        else
            btnGuilds.SetLocked();

        // Forge buttons unlock at FORGE_TUTORIAL_LEVEL of tier1.
        if (btnItems != null)
            btnItems.SetLocked(eTier.tier1, GameDatas.FORGE_TUTORIAL_LEVEL);
        if (btnMenuForge != null)
            btnMenuForge.SetLocked(eTier.tier1, GameDatas.FORGE_TUTORIAL_LEVEL);
        if (btnBounty != null)
            btnBounty.SetLocked(GameDatas.BOUNTY_UNLOCK_LEVEL.tier, GameDatas.BOUNTY_UNLOCK_LEVEL.levelID);
        if (btnMenuBounty != null)
            btnMenuBounty.SetLocked(GameDatas.BOUNTY_UNLOCK_LEVEL.tier, GameDatas.BOUNTY_UNLOCK_LEVEL.levelID);

        // Quests unlock at tier1, level 1.
        if (btnMenuQuests != null)
            btnMenuQuests.SetLocked(eTier.tier1, 1);
    }

    /// <summary>
    /// Forge timers found by RefreshAttentions. RefreshAttentionTimers counts them again every
    /// frame.
    /// </summary>
    List<TimerSaveData> forgeTimers = new List<TimerSaveData>();
    /// <summary>
    /// Builds the attention markers. The garage count is forge timers that have finished (negative
    /// countdown) plus available part placements. For example, one finished forge, one running
    /// forge and 2 placements give 3, so the marker shows.
    /// </summary>
    public void RefreshAttentions() {
        int actualCount = 0;

        //forge
        forgeTimers.Clear();
        // Each of the three forge slots is added only if its timer exists.
        TimerSaveData timerSaveData = User.Me.GetTimerSaveData(eTimerType.forge);
        if (timerSaveData != null) {
            forgeTimers.Add(timerSaveData);
            if (timerSaveData.GetRechargeCountdown() < 0) {
                actualCount++;
            }
        }
        timerSaveData = User.Me.GetTimerSaveData(eTimerType.forge2);
        if (timerSaveData != null) {
            forgeTimers.Add(timerSaveData);
            if (timerSaveData.GetRechargeCountdown() < 0) {
                actualCount++;
            }
        }
        timerSaveData = User.Me.GetTimerSaveData(eTimerType.forge3);
        if (timerSaveData != null) {
            forgeTimers.Add(timerSaveData);
            if (timerSaveData.GetRechargeCountdown() < 0) {
                actualCount++;
            }
        }

        //explorer
        explorerTimer = null;
        // The events marker shows when an explore timer exists and its countdown has reached zero
        // or gone below.
        timerSaveData = User.Me.GetTimerSaveData(eTimerType.explore);
        if (timerSaveData != null) {
            explorerTimer = timerSaveData;
        }
        btnEvents.SetAttetionVisible(explorerTimer != null && explorerTimer.GetRechargeCountdown() <= 0);

        //parts
        if (CGame.Instance != null &&
            User.Me.GetTimerSaveDataByCategory(eTimerType.car_part) == null &&
            User.Me.GetActualmissionLevel(GameDatas.CUSTOMIZATION_UNLOCKLEVEL.tier) >= GameDatas.CUSTOMIZATION_UNLOCKLEVEL.levelID) {
            // Placements are counted only when no car part timer is running and the customization
            // unlock level has been reached.
            actualCount += User.GetAvailablePlacementCount(CGame.Instance.GetVehicle());
        }

        btnGarage.SetAttetionVisible(actualCount > 0);

        //profile
        btnProfile.SetAttetionVisible(AchievementSystem.GetCompletedAchievements(true) > 0);

        // Quests that are finished but not claimed light up both quest buttons.
        int actualNotClaimedQuestCount = QuestSystem.GetAllNotClaimedQuests().Count;
        btnMenuQuests.SetAttetionVisible(actualNotClaimedQuestCount > 0);
        btnQuests.SetAttetionVisible(actualNotClaimedQuestCount > 0);

        // Clears the tournament button's completed label.
        btnTournament.SetCompleted(null);

        CheckPVPsEnded();

        // Updates the forge, chest and skull counters right away instead of waiting for the next
        // frame.
        RefreshAttentionTimers();
    }

    public void CheckPVPsEnded() {
        bool isEnded = false;

        btnArena.SetCompleted(isEnded ? RC4.Localize("MAP_menu_button_finished") : null);
    }

    /// <summary>
    /// Reused counters for RefreshAttentionTimers, which runs every frame.
    /// </summary>
    int forgeIndex;
    int completedForgeCount;
    int inprogressForgeCount;

    private TimerSaveData explorerTimer;
    /// <summary>
    /// Starts at -1 so the first chest count always differs and the store label is written.
    /// </summary>
    int lastChestCount = -1;
    /// <summary>
    /// Starts at int.MinValue, which differs even from the -1 used when bounty is locked, so the
    /// first pass always writes the label.
    /// </summary>
    int skullCount, lastSkullCount = int.MinValue;

    /// <summary>
    /// Counts forge timers into finished (negative countdown) and in progress (zero or more), then
    /// updates the store and bounty counters only when their values change.
    /// </summary>
    private void RefreshAttentionTimers() {
        forgeIndex = 0;
        completedForgeCount = 0;
        inprogressForgeCount = 0;
        while (forgeIndex < forgeTimers.Count) {
            if (forgeTimers[forgeIndex].GetRechargeCountdown() < 0) {
                completedForgeCount++;
            } else {
                inprogressForgeCount++;
            }
            forgeIndex++;
        }
        btnGarage.SetForgeFinished(completedForgeCount);
        btnGarage.SetForgeInProgress(inprogressForgeCount);

        // The store shows, for example, "x3" for three mystery boxes, and no label when there are
        // none.
        int mysBoxCount = User.Me.Inventory.GetMysteryBoxCount();
        if (lastChestCount != mysBoxCount) {
            lastChestCount = mysBoxCount;
            btnStore.SetCompleted(mysBoxCount > 0 ? "x" + mysBoxCount : null);
        }

        // -1 marks bounty as locked. Like zero, it shows no skull label.
        skullCount = User.Me.IsBountyUnlocked() ? User.Me.Inventory.Get(eItemID.bounty_skull_1) : -1;
        if (btnBounty != null && skullCount != lastSkullCount) {
            lastSkullCount = skullCount;
            btnBounty.SetCompleted(skullCount > 0 ? "x" + skullCount : null);
        }
    }

    /// <summary>
    /// Adds the entry if it is missing, then sets its value, so the key ends up with the given
    /// value either way.
    /// </summary>
    public static void SetJustUnlockedAnimPlayed(eItemID itemID, bool value) {
        if (IsJustUnlockedAnimPlayed.ContainsKey(itemID) == false) {
            IsJustUnlockedAnimPlayed.Add(itemID, value);
        }
        IsJustUnlockedAnimPlayed[itemID] = value;
    }

    /// <summary>
    /// Item types never recorded count as not yet animated.
    /// </summary>
    public static bool GetJustUnlockedAnimPlayed(eItemID itemID) {
        if (IsJustUnlockedAnimPlayed.ContainsKey(itemID))
            return IsJustUnlockedAnimPlayed[itemID];
        return false;
    }

    /// <summary>
    /// Not serialized, so it always starts false. Update also checks it to ignore taps while
    /// animations play.
    /// </summary>
    [NonSerialized]
    public bool isRefreshingButtonAnimations = false;
    /// <summary>
    /// Goes through the just-unlocked items. For each game mode it saves the reward amount as that
    /// mode's mission level. A real first unlock that has not been animated scrolls the map to the
    /// button and plays the unlock animation. Otherwise the button gets the new content pulse. The
    /// store pulses only if no other button got that pulse.
    /// </summary>
    public IEnumerator RefreshButtonAnimations() {
        // The flag keeps a second run from starting while one is waiting on scrolling or
        // animations.
        if (isRefreshingButtonAnimations)
            yield break;

        isRefreshingButtonAnimations = true;

        bool playingNewContent = false;
        // A null or empty just-unlocked reward skips the loop, so the store ends up pulsing.
        if (justUnlockedItem != null && justUnlockedItem.Items != null && justUnlockedItem.Items.Count > 0) {
            foreach (var kvp in justUnlockedItem.Items) {
                switch (kvp.Key.ItemID) {
                    case eItemID.gameMode_challenge: {
                            User.Me.SetActualMissionLevel(eTier.gm_challenge, kvp.Value);
                            User.Me.AddTiersToBulk();

                            // The item's amount is treated as a level ID. It counts as just
                            // unlocked when it equals the level ID of the first unlocked mode
                            // among challenge, explore and turret.
                            bool isJustUnlocked = MissionSystem.GetFirstUnlockedGameMode(new List<eLevelMode>() { eLevelMode.challenge, eLevelMode.explore, eLevelMode.turret }).levelID == kvp.Value;
                            if (isJustUnlocked && !GetJustUnlockedAnimPlayed(kvp.Key.ItemID)) {
                                SetJustUnlockedAnimPlayed(kvp.Key.ItemID, true);
                                yield return ScrollMapTo(btnEvents.transform.position);
                                yield return btnEvents.PlayJustUnlockedAnimation();
                            } else {
                                playingNewContent = true;
                                btnEvents.PlayNewContentAvailable(true);
                            }
                            break;
                        }
                    case eItemID.gameMode_endurance: {
                            User.Me.SetActualMissionLevel(eTier.gm_endurance, kvp.Value);
                            User.Me.AddTiersToBulk();

                            bool isJustUnlocked = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.endurance).levelID == kvp.Value;
                            if (isJustUnlocked && !GetJustUnlockedAnimPlayed(kvp.Key.ItemID)) {
                                SetJustUnlockedAnimPlayed(kvp.Key.ItemID, true);
                                yield return ScrollMapTo(btnTournament.transform.position);
                                yield return btnTournament.PlayJustUnlockedAnimation();
                            } else {
                                playingNewContent = true;
                                btnTournament.PlayNewContentAvailable(true);
                            }
                            break;
                        }
                    case eItemID.gameMode_explore: {
                            User.Me.SetActualMissionLevel(eTier.gm_explore, kvp.Value);
                            User.Me.AddTiersToBulk();

                            bool isJustUnlocked = MissionSystem.GetFirstUnlockedGameMode(new List<eLevelMode>() { eLevelMode.challenge, eLevelMode.explore, eLevelMode.turret }).levelID == kvp.Value;
                            if (isJustUnlocked && !GetJustUnlockedAnimPlayed(kvp.Key.ItemID)) {
                                SetJustUnlockedAnimPlayed(kvp.Key.ItemID, true);
                                yield return ScrollMapTo(btnEvents.transform.position);
                                yield return btnEvents.PlayJustUnlockedAnimation();
                            } else if (User.Me.GetTimerSaveData(eTimerType.explore) == null) {
                                playingNewContent = true;
                                btnEvents.PlayNewContentAvailable(true);
                            }
                            break;
                        }
                    case eItemID.gameMode_turret: {
                            User.Me.SetActualMissionLevel(eTier.gm_turret, kvp.Value);
                            User.Me.AddTiersToBulk();

                            bool isJustUnlocked = MissionSystem.GetFirstUnlockedGameMode(new List<eLevelMode>() { eLevelMode.challenge, eLevelMode.explore, eLevelMode.turret }).levelID == kvp.Value;
                            if (isJustUnlocked && !GetJustUnlockedAnimPlayed(kvp.Key.ItemID)) {
                                SetJustUnlockedAnimPlayed(kvp.Key.ItemID, true);
                                yield return ScrollMapTo(btnEvents.transform.position);
                                yield return btnEvents.PlayJustUnlockedAnimation();
                            } else {
                                playingNewContent = true;
                                btnEvents.PlayNewContentAvailable(true);
                            }
                            break;
                        }
                    // PvP, guild and tier unlocks play their animation once and never pulse.
                    case eItemID.gameMode_pvp:
                        if (!GetJustUnlockedAnimPlayed(kvp.Key.ItemID)) {
                            SetJustUnlockedAnimPlayed(kvp.Key.ItemID, true);
                            yield return ScrollMapTo(btnArena.transform.position);
                            yield return btnArena.PlayJustUnlockedAnimation();
                        }
                        break;
                    case eItemID.guild:
                        if (!GetJustUnlockedAnimPlayed(kvp.Key.ItemID)) {
                            SetJustUnlockedAnimPlayed(kvp.Key.ItemID, true);
                            yield return ScrollMapTo(btnGuilds.transform.position);
                            yield return btnGuilds.PlayJustUnlockedAnimation();
                        }
                        break;
                    // The forge has no unlock animation. It always pulses the items button.
                    case eItemID.forge:
                        playingNewContent = true;
                        btnItems.PlayNewContentAvailable(true);
                        break;
                    // Bounty plays its animation once and also counts as new content, so the store
                    // does not pulse.
                    case eItemID.bountySystem:
                        if (!GetJustUnlockedAnimPlayed(kvp.Key.ItemID)) {
                            playingNewContent = true;
                            SetJustUnlockedAnimPlayed(kvp.Key.ItemID, true);
                            yield return ScrollMapTo(btnBounty.transform.position);
                            yield return btnBounty.PlayJustUnlockedAnimation();
                        }
                        break;
                    case eItemID.tier:
                        if (!GetJustUnlockedAnimPlayed(kvp.Key.ItemID)) {
                            SetJustUnlockedAnimPlayed(kvp.Key.ItemID, true);
                            yield return ScrollMapTo(btnStory.transform.position);
                            yield return btnStory.PlayJustUnlockedAnimation();
                        }
                        break;
                }
            }
        }
        // Keeps the store from pulsing while another button shows the new content pulse.
        btnStore.PlayNewContentAvailable(!playingNewContent);

        isRefreshingButtonAnimations = false;
    }

    void StopNewConentAnimations() {
        btnItems.PlayNewContentAvailable(false);
        btnStory.PlayNewContentAvailable(false);
        btnTournament.PlayNewContentAvailable(false);
        btnBounty.PlayNewContentAvailable(false);
        btnChallenge.PlayNewContentAvailable(false);
        btnExplore.PlayNewContentAvailable(false);
        btnTurret.PlayNewContentAvailable(false);
        btnEvents.PlayNewContentAvailable(false);
    }

    /// <summary>
    /// Adds to the shared just-unlocked reward. SaveJustUnlockedItems has to be called to persist
    /// it.
    /// </summary>
    public static void AddJustUnlockedItem(DItem item, int amount) {
        justUnlockedItem.AddItem(item, amount);
    }

    /// <summary>
    /// Returns each distinct DItem of the given type found in the just-unlocked reward, or null,
    /// not an empty list, when none matches.
    /// </summary>
    public static List<DItem> GetJustUnlockedItems(eItemID itemId)
    {
        List<DItem> list = null;
        if (justUnlockedItem != null) {
            foreach (var kvp in justUnlockedItem.Items) {
                if (kvp.Key.ItemID == itemId) {
                    if (list == null) {
                        list = new List<DItem>();
                    }
                    if (!list.Contains(kvp.Key)) {
                        list.Add(kvp.Key);
                    }
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Removes every entry of the given item type, whatever its special ID.
    /// </summary>
    public static void RemoveJustUnlockedItem(eItemID itemId) {
        if (justUnlockedItem != null) {
            // Keys are gathered first so the loop over Items has finished before RemoveItem
            // changes it.
            List<DItem> lstTmp = new List<DItem>();

            foreach (var kvp in justUnlockedItem.Items) {
                if (kvp.Key.ItemID == itemId) {
                    lstTmp.Add(kvp.Key);
                }
            }

            foreach (var it in lstTmp) {
                justUnlockedItem.RemoveItem(it, 100000);
            }
        }
    }

    /// <summary>
    /// Replaces the in-memory just-unlocked reward with the one stored under PlayerPrefs key
    /// "zz_juf". An empty string means nothing is stored, and the reward stays empty.
    /// </summary>
    public static void LoadJustUnlockedItems() {
        if (justUnlockedItem == null)
            justUnlockedItem = new DReward();
        justUnlockedItem.Clear();
        string savedData = PlayerPrefs.GetString("zz_juf", string.Empty);
        if (savedData != string.Empty) {
            // The stored form is {"item":{"id":n,"sp":n},"a":n}. For example,
            // {"item":{"id":5,"sp":0},"a":3} restores one DItem(5, 0) with amount 3.
            Hashtable jsonHolder = (Hashtable)MiniJSON.JsonDecode(savedData);
            if (jsonHolder != null && jsonHolder.ContainsKey("item")) {
                Hashtable jsonItem = jsonHolder["item"] as Hashtable;

                // int.Parse throws if a stored field is not an integer string.
                eItemID id = (eItemID)int.Parse(jsonItem["id"].ToString());
                int sp = int.Parse(jsonItem["sp"].ToString());
                int amount = int.Parse(jsonHolder["a"].ToString());

                justUnlockedItem.AddItem(new DItem(id, sp), amount);
            }
        }
    }

    /// <summary>
    /// Writes the just-unlocked reward in the format LoadJustUnlockedItems reads. With no items an
    /// empty object is stored, which Load reads back as no item.
    /// </summary>
    public static void SaveJustUnlockedItems() {
        Hashtable holder = new Hashtable();

        // Every pass writes the same "item" and "a" keys in holder.
        foreach (var kvp in justUnlockedItem.Items) {
            Hashtable jsonItem = new Hashtable();

            jsonItem["id"] = (int)kvp.Key.ItemID;
            jsonItem["sp"] = kvp.Key.SpecialID;

            holder["item"] = jsonItem;
            holder["a"] = kvp.Value;
        }

        PlayerPrefs.SetString("zz_juf", MiniJSON.JsonEncode(holder));
    }

    /// <summary>
    /// Sets each mode button's energy display when both the button and its energy store exist. The
    /// guilds button never shows energy.
    /// </summary>
    public void RefreshEnergy() {
        if (btnStory != null && User.Energy_Story != null)
            btnStory.SetEnergy(eTier.tier1, User.Energy_Story.GetEnergies());
        if (btnTournament != null && User.Energy_Endurance != null)
            btnTournament.SetEnergy(eTier.gm_endurance, User.Energy_Endurance.GetEnergies());
        if (btnArena != null && User.Energy_PVP != null)
            btnArena.SetEnergy(eTier.gm_pvp, User.Energy_PVP.GetEnergies());
        if (btnTurret != null && User.Energy_Turret != null)
            btnTurret.SetEnergy(eTier.gm_turret, User.Energy_Turret.GetEnergies());
        if (btnChallenge != null && User.Energy_Challenge != null)
            btnChallenge.SetEnergy(eTier.gm_challenge, User.Energy_Challenge.GetEnergies());
        // The guild button's energy display is always hidden.
        if (btnGuilds != null)
            btnGuilds.SetEnergyVisible(false);
    }

    /// <summary>
    /// Both the arrival and the failure of guild war info refresh the guild war widget, so it
    /// reflects whatever info is held now.
    /// </summary>
    void OnGuildInfoArrived(GuildWarEvent_GuildInfo guildInfo) {
        RefreshGuildWar();
    }

    void OnGuildInfoFailed(int errorCode) {
        RefreshGuildWar();
    }

    void OnUserGuildDataArrived() {
    }

    #region Map Logic

    /// <summary>
    /// World and screen points of the pointer from the previous drag frame.
    /// </summary>
    Vector3 dragWorld;
    Vector3 dragScreen;
    bool isDragging = false;

    /// <summary>
    /// Static target position for map_container, shared by drag, ScrollMapTo and Show. The
    /// container is lerped toward it.
    /// </summary>
    static Vector3 mapCPNeed;

    /// <summary>
    /// Each frame while no tutorial runs, a mouse drag moves the target, the target is clamped to
    /// the map extents, and the container is lerped toward it.
    /// </summary>
    void UpdateMapDragging() {
        if (User.Me.ActualTutorialId != MenuTutorial.eID.Blank)
            return;
        if (!isMapScrollEnabled)
            return;

        Vector3 mapCP = map_container.transform.localPosition;

        // Pressing starts a drag from where the container is now, so the target starts at the
        // current position.
        if (Input.GetMouseButtonDown(0)) {
            dragScreen = Input.mousePosition;
            dragWorld = GUI_2D.Instance.GUICamera.ScreenToWorldPoint(dragScreen);
            isDragging = true;
            mapCPNeed = mapCP;
        }

        if (Input.GetMouseButton(0) && isDragging) {
            var nPos = Input.mousePosition;
            // The delta compares the world point of the stored screen position with the stored
            // world point, and then stores the current mouse position for the next frame.
            var nScr = GUI_2D.Instance.GUICamera.ScreenToWorldPoint(dragScreen);
            Vector3 df = nScr - dragWorld;
            dragWorld = nScr;
            dragScreen = nPos;
            // The delta is scaled by frame time, with a factor of 50 horizontally and 75
            // vertically.
            mapCPNeed.x += df.x * Time.deltaTime * 50;
            mapCPNeed.y += df.y * Time.deltaTime * 75;
        }

        if (Input.GetMouseButtonUp(0) && isDragging) {
            isDragging = false;
        }

        // Keeps the screen inside the map. For example, with both widths 2000, aspect scale 1 and
        // screen width 1000, x is clamped between -1500 and 1500.
        mapCPNeed.x = Mathf.Clamp(mapCPNeed.x, -map_width_right * CGame.GetWidthAspectScale() + CGame.GetScreenWidth(true) / 2f, map_width_left * CGame.GetWidthAspectScale() - CGame.GetScreenWidth(true) / 2f);
        mapCPNeed.y = Mathf.Clamp(mapCPNeed.y, -map_height_top + CGame.GetScreenHeight() / 2f, map_height_bottom - CGame.GetScreenHeight() / 2f);
        mapCPNeed.z = 0;

        // A lerp factor of deltaTime * 15 closes about a quarter of the remaining gap per frame at
        // 60 fps.
        map_container.localPosition = Vector3.Lerp(mapCP, mapCPNeed, Time.deltaTime * 15);
    }

    /// <summary>
    /// Moves the map so the given world position comes to the target, clamped like a drag. It jumps
    /// there when instant is true, and otherwise lerps until within 10 units.
    /// </summary>
    public IEnumerator ScrollMapTo(Vector3 worldPos, bool instant = false) {
        if (!isMapScrollEnabled) {
            yield break;
        }

        // The container moves opposite to the point, so negating the world position puts that
        // point where the origin was.
        mapCPNeed = -worldPos;
        mapCPNeed.x = Mathf.Clamp(mapCPNeed.x, -map_width_right * CGame.GetWidthAspectScale() + CGame.GetScreenWidth(true) / 2f, map_width_left * CGame.GetWidthAspectScale() - CGame.GetScreenWidth(true) / 2f);
        mapCPNeed.y = Mathf.Clamp(mapCPNeed.y, -map_height_top + CGame.GetScreenHeight() / 2f, map_height_bottom - CGame.GetScreenHeight() / 2f);
        mapCPNeed.z = 0;

        // Instant mode sets the position directly and yields no frames.
        if (instant) {
            map_container.localPosition = mapCPNeed;
        } else {
            Vector3 cp = map_container.transform.localPosition;
            // The distance is measured from the position before each step. It eases at deltaTime *
            // 5 per frame, and the loop ends once it is within 10 units of the target.
            while (Vector3.Distance(cp, mapCPNeed) > 10) {
                cp = map_container.transform.localPosition;
                map_container.localPosition = Vector3.Lerp(cp, mapCPNeed, Time.deltaTime * 5);
                yield return 0;
            }
        }
    }

    #endregion

    /// <summary>
    /// Close action set in Show. It removes the menu highlight and opens the quit popup instead of
    /// leaving the menu.
    /// </summary>
    public IEnumerator OnClose() {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.ShowIE<GUI_QuitPopup>();
        yield return 0;
    }

    /// <summary>
    /// Opens the story screen after a cross fade. CGame.needToLoadNewScreen is set unless the
    /// current game mode is a story level. The tier unlock entry and the pulse are cleared first.
    /// </summary>
    IEnumerator OnStory() {
        isCloseActionAvailable = false;

        if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null) {
            switch (GameLogic.Instance.gameMode.LevelMode) {
                case eLevelMode.level:
                    break;
                default:
                    CGame.needToLoadNewScreen = true;
                    break;
            }
        }

        // Removing the tier entry stops its unlock animation from replaying on the next refresh.
        RemoveJustUnlockedItem(eItemID.tier);
        btnStory.PlayNewContentAvailable(false);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_CrossFader.Show();
        yield return GUI_2D.Instance.ShowIE<GUI_Story>();
    }

    /// <summary>
    /// Opens the inventory screen from the items or forge button, and clears the forge unlock entry
    /// and the pulse first.
    /// </summary>
    IEnumerator OnItems() {
        isCloseActionAvailable = false;

        RemoveJustUnlockedItem(eItemID.forge);

        btnItems.PlayNewContentAvailable(false);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.OnInventory();
    }

    /// <summary>
    /// The store opens on the chest page while the user owns any mystery box, and on the bundle
    /// page otherwise.
    /// </summary>
    IEnumerator OnStore() {
        isCloseActionAvailable = false;

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        if (User.Me.Inventory.GetMysteryBoxCount() > 0) {
            yield return GUI_2D.Instance.OnStoreChests();
        } else {
            yield return GUI_2D.Instance.OnStoreBundles();
        }
    }

    /// <summary>
    /// Opens endurance mode. A new screen load is requested unless an endurance game mode is
    /// already active.
    /// </summary>
    IEnumerator OnTournament() {
        isCloseActionAvailable = false;

        if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode != eLevelMode.endurance)
            CGame.needToLoadNewScreen = true;

        btnTournament.PlayNewContentAvailable(false);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_CrossFader.Show();
        yield return GUI_2D.Instance.ShowIE<GUI_Endurance>();
    }

    /// <summary>
    /// Nothing happens until guild data has loaded, unless guilds are still locked. Show sets
    /// IsUsersGuildInited when no fetch is needed.
    /// </summary>
    IEnumerator OnGuilds() {
        if (GuildManager.IsUsersGuildInited || !User.Me.IsGuildUnlocked()) {
            isCloseActionAvailable = false;

            if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode != eLevelMode.guild)
                CGame.needToLoadNewScreen = true;

            btnGuilds.PlayNewContentAvailable(false);
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.OnGuildWar();
        }
    }

    /// <summary>
    /// Opens PvP. The PvP unlock entry is removed so its animation does not replay.
    /// </summary>
    IEnumerator OnArena() {
        isCloseActionAvailable = false;

        if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode != eLevelMode.pvp)
            CGame.needToLoadNewScreen = true;

        RemoveJustUnlockedItem(eItemID.gameMode_pvp);

        btnArena.PlayNewContentAvailable(false);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_CrossFader.Show();
        yield return GUI_2D.Instance.ShowIE<GUI_PVP>();
    }

    /// <summary>
    /// Opens the events screen on tab 1, the tab the challenge branches of OnEvents also use.
    /// </summary>
    IEnumerator OnChallenge() {
        isCloseActionAvailable = false;

        if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode != eLevelMode.challenge)
            CGame.needToLoadNewScreen = true;

        btnChallenge.PlayNewContentAvailable(false);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_CrossFader.Show();
        yield return GUI_2D.Instance.ShowIE<GUI_Events>(1);
    }

    /// <summary>
    /// Opens the events screen on one tab. A tutorial step or unlock comes first, in the order
    /// turret, challenge, explore. Otherwise the first unlocked mode in that order is used, with
    /// turret's tab as the fallback.
    /// </summary>
    IEnumerator OnEvents() {
        isCloseActionAvailable = false;

        // With any active game mode a new screen load is requested.
        if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null) {
            switch (GameLogic.Instance.gameMode.LevelMode) {
                default:
                    CGame.needToLoadNewScreen = true;
                    break;
            }
        }

        btnEvents.PlayNewContentAvailable(false);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_CrossFader.Show();
        // GetItem(...).Value above zero means that mode is in the just-unlocked reward.
        if (User.Me.ActualTutorialId == MenuTutorial.eID.showGameModeTurret || justUnlockedItem.GetItem(eItemID.gameMode_turret).Value > 0) {
            yield return GUI_2D.Instance.ShowIE<GUI_Events>(0);
        } else if (User.Me.ActualTutorialId == MenuTutorial.eID.showGameModeChallenge || justUnlockedItem.GetItem(eItemID.gameMode_challenge).Value > 0) {
            yield return GUI_2D.Instance.ShowIE<GUI_Events>(1);
        } else if (User.Me.ActualTutorialId == MenuTutorial.eID.showGameModeExplore || justUnlockedItem.GetItem(eItemID.gameMode_explore).Value > 0) {
            yield return GUI_2D.Instance.ShowIE<GUI_Events>(2);
        } else {
            // With no tutorial or unlock pending, the tab comes from each mode's own unlock state.
            bool hasTurret = false;
            GameMode gm = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.turret);
            if (gm != null) {
                hasTurret = gm.IsUnlocked();
            }
            bool hasScavenge = false;
            gm = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.explore);
            if (gm != null) {
                hasScavenge = gm.IsUnlocked();
            }
            bool hasChallenge = false;
            gm = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.challenge);
            if (gm != null) {
                hasChallenge = gm.IsUnlocked();
            }

            if (hasTurret) {
                yield return GUI_2D.Instance.ShowIE<GUI_Events>(0);
            } else if (hasChallenge) {
                yield return GUI_2D.Instance.ShowIE<GUI_Events>(1);
            } else if (hasScavenge) {
                yield return GUI_2D.Instance.ShowIE<GUI_Events>(2);
            } else {
                yield return GUI_2D.Instance.ShowIE<GUI_Events>(0);
            }
        }
    }

    /// <summary>
    /// Starts the garage on the GUI_2D runner and returns at once. Unlike the other handlers it
    /// does not close the menu highlight first.
    /// </summary>
    IEnumerator OnInventory2() {
        isCloseActionAvailable = false;

        if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null)
            CGame.needToLoadNewScreen = true;

        btnGarage.PlayNewContentAvailable(false);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnGarage());
        yield break;
    }

    /// <summary>
    /// Opens the explore screen after a cross fade. It does not set needToLoadNewScreen.
    /// </summary>
    IEnumerator OnExplore() {
        isCloseActionAvailable = false;

        btnExplore.PlayNewContentAvailable(false);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_CrossFader.Show();
        yield return GUI_2D.Instance.ShowExplore();
    }

    /// <summary>
    /// Opens the events screen on the turret tab (0). A new screen load is requested unless a
    /// turret mode is active.
    /// </summary>
    IEnumerator OnTurret() {
        isCloseActionAvailable = false;

        if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret) {
            CGame.needToLoadNewScreen = true;
        }

        btnTurret.PlayNewContentAvailable(false);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_CrossFader.Show();
        yield return GUI_2D.Instance.ShowIE<GUI_Events>(0);
    }

    /// <summary>
    /// Removes the bounty unlock entry before opening the bounty screen, so its animation does not
    /// replay.
    /// </summary>
    IEnumerator OnBounty() {
        isCloseActionAvailable = false;

        RemoveJustUnlockedItem(eItemID.bountySystem);

        if (btnBounty != null) {
            btnBounty.PlayNewContentAvailable(false);
        }

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_CrossFader.Show();
        yield return GUI_2D.Instance.ShowIE<GUI_Bounty>();
    }

    /// <summary>
    /// Sends an analytics event with the bundle ID, name and last selected tier and level, then
    /// opens the offer. Without a current bundle the tap does nothing.
    /// </summary>
    IEnumerator OnSpecialOffer() {
        if (specialBundle != null) {
            var data = new Dictionary<string, object> {
                {"BundleItemID", specialBundle.SpecialID.ToString()},
                {"BundleName", specialBundle.Name},
                {"TierID", ((int)User.LastSelectedTier).ToString()},
                {"LevelID", User.LastSelectedLevelId.ToString()}
            };
            PluginManager.analytics.TrackEvent(eEvent.TapSpecialOffer, data);

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return OpenSpecialOffer();
        }
    }

    /// <summary>
    /// Opens the daily bonus popup, without the button sound or closing the highlight.
    /// </summary>
    IEnumerator OnDailyBonus() {
        yield return GUI_2D.Instance.ShowIE<GUI_DailyBonus>();
    }

    /// <summary>
    /// Opens the popup that matches the bundle: vehicle first, then weapon, otherwise the mixed
    /// popup. If that popup is already visible it returns, so a second copy never opens.
    /// </summary>
    IEnumerator OpenSpecialOffer() {
        if (specialBundle != null) {
            DItem iVehicle = specialBundle.GetItem(eItemID.vehicle);
            DItem iWeapon = specialBundle.GetItem(eItemID.weapon);

            if (iVehicle != null) {
                var guiSpecialVeh = GUI_2D.Instance.Get<GUI_SpecialOffer_Vehicle>();
                if (guiSpecialVeh != null && guiSpecialVeh.gameObject.activeInHierarchy)
                    yield break;
            } else if (iWeapon != null) {
                var guiSpecialWpn = GUI_2D.Instance.Get<GUI_SpecialOffer_Weapon>();
                if (guiSpecialWpn != null && guiSpecialWpn.gameObject.activeInHierarchy)
                    yield break;
            } else {
                var guiSpecialMix = GUI_2D.Instance.Get<GUI_SpecialOffer_Mix>();
                if (guiSpecialMix != null && guiSpecialMix.gameObject.activeInHierarchy)
                    yield break;
            }

            // The highlight is closed only once the popup is sure to open.
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            if (iVehicle != null) {
                yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Vehicle>(specialBundle, false);
            } else if (iWeapon != null) {
                yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Weapon>(specialBundle, false);
            } else {
                yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Mix>(specialBundle, false);
            }
        }
    }

    /// <summary>
    /// Opening the flash and hot sale offers is left to their managers.
    /// </summary>
    IEnumerator OnFlashSale() {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return FlashSaleManager.Instance.ShowCurrentOffer();
    }

    IEnumerator OnHotSale() {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return HotSaleManager.Instance.ShowCurrentHotSale();

    }

    /// <summary>
    /// Sends an analytics event with the last selected tier and level, then opens the quests popup.
    /// </summary>
    IEnumerator OnQuest() {
        var data = new Dictionary<string, object> {
            {"TierID", ((int)User.LastSelectedTier).ToString()},
            {"LevelID", User.LastSelectedLevelId.ToString()}
        };
        PluginManager.analytics.TrackEvent(eEvent.TapQuest, data);

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return GUI_2D.Instance.ShowIE<GUI_Quests>();
    }

    /// <summary>
    /// Opens the profile after a cross fade. Both the profile button and the profile menu button
    /// call this.
    /// </summary>
    IEnumerator OnProfile() {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_CrossFader.Show();
        yield return GUI_2D.Instance.ShowIE<GUI_MyProfile>();
    }

    IEnumerator OnMyGuild() {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_CrossFader.Show();
        if (User.IsInGuild) {
            yield return GUI_2D.Instance.ShowIE<GUI_MyGuild>();
        } else {
            yield return GUI_2D.Instance.ShowIE<GUI_Guild>();
        }
    }

    /// <summary>
    /// Opens chat after a cross fade.
    /// </summary>
    IEnumerator OnChat() {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_CrossFader.Show();
        yield return GUI_2D.Instance.ShowIE<GUI_Chat>();
    }

    /// <summary>
    /// The news popup only opens when the news count (called with true) is above zero. Otherwise
    /// the tap only plays the sound.
    /// </summary>
    IEnumerator OnNews() {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        if (WhatsNewManager.GetNewsCount(true) > 0) {
            yield return GUI_2D.Instance.ShowIE<GUI_WhatsNew>(true);
        }
    }

    /// <summary>
    /// Opens the messages popup.
    /// </summary>
    IEnumerator OnMessages() {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.ShowIE<GUI_MessagesPopup>();
    }

    /// <summary>
    /// Set when the Facebook page is opened. OnApplicationPause grants the like reward on the next
    /// resume.
    /// </summary>
    bool tappedFacebookLike;
    /// <summary>
    /// Opens the page and returns. The reward is handled later, in OnApplicationPause.
    /// </summary>
    IEnumerator OnFacebookLike() {
        tappedFacebookLike = true;
        Brirario.Game.Helpers.FacebookPage.OpenPage();
        yield break;
    }

    /// <summary>
    /// An AttentionID of -1 means there is no server notice. Otherwise the notice is shown with its
    /// message trimmed.
    /// </summary>
    public void UpdateAttention() {
        go_serverAttention.SetActive(User.AttentionID != -1);
        if (User.AttentionID != -1)
            lbl_attention.SetText(User.AttentionMessage.Trim(), eFont.Font1, true, true);
    }

    /// <summary>
    /// At story level 1 all news is marked as shown, so a new player is not shown old news.
    /// Otherwise the news popup opens when no news popup is open, the welcome tutorial is done, no
    /// tutorial is running, nothing is just unlocked and there is unseen news.
    /// </summary>
    public IEnumerator UpdateWhatsNew() {
        if (User.Me.GetActualmissionLevel(eTier.tier1) == 1)
        {
            WhatsNewManager.SetAllNewsShown();
        } else if (GUI_2D.Instance.Get<GUI_WhatsNew>() == null && User.Me.IsCompletedTutorial(MenuTutorial.eID.welcome) && User.Me.ActualTutorialId == MenuTutorial.eID.Blank) {
            if (justUnlockedItem == null || justUnlockedItem.Items == null || justUnlockedItem.Items.Count == 0) {
                if (WhatsNewManager.GetNewsCount(false) > 0) {
                    yield return GUI_2D.Instance.ShowIE<GUI_WhatsNew>();
                }
            }
        }
        // The app version is stored on every call, whichever branch ran.
        User.lastVersion = Application.version;
    }

    internal void UpdateNews() {
    }

    #region Check Guild Messages

    /// <summary>
    /// Static times for the next guild request. They survive coroutine restarts and start at -1, so
    /// the first check fires at once.
    /// </summary>
    static float _nextCheckTime_GuildID = -1;
    static float _nextCheckTime_GuildTokenRequest = -1;
    /// <summary>
    /// Loops every 5 seconds while it runs. Each kind of request is limited to one every 30
    /// seconds: a member fetches the guild to check token requests, and a non-member fetches their
    /// guild ID to notice an approval.
    /// </summary>
    IEnumerator CheckGuildMessages() {
        while (true) {
            if (User.Me.IsGuildUnlocked()) {
                if (User.IsInGuild) {
                    if (Time.time > _nextCheckTime_GuildTokenRequest) {
                        _nextCheckTime_GuildTokenRequest = Time.time + 30;
                        GuildManager.GetUsersGuild(false, false, true, false, true, CheckMyTokenRequests);
                    }
                } else {
                    if (Time.time > _nextCheckTime_GuildID) {
                        _nextCheckTime_GuildID = Time.time + 30;
                        GuildManager.GetUsersGuildID(CheckUserGuildID);
                    }
                }
            }

            // The 5-second wait sets how often the checks run. The 30-second limits above decide
            // when a request is actually sent.
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Waits one frame, then redeems the first token request in the fetched guild that someone
    /// granted to this user and that is not yet redeemed. Its amount is set to GUILD_DONATE_AMOUNT
    /// first.
    /// </summary>
    IEnumerator CheckMyTokenRequests(params object[] p) {
        yield return null;
        if (p.Length > 0 && p[0] != null && p[0] is Guild) {
            Guild g = (Guild)p[0];
            if (User.Me.ActualTutorialId == MenuTutorial.eID.Blank && g != null && g.tokenRequests != null) {
                for (int i = 0; i < g.tokenRequests.Count; i++) {
                    // A granterID above zero means the request has been granted.
                    if (g.tokenRequests[i].granterID > 0 && g.tokenRequests[i].requesterID == User.Me.ID && !g.tokenRequests[i].redeemed) {
                        g.tokenRequests[i].amount = GameDatas.GUILD_DONATE_AMOUNT;
                        GuildManager.RedeemResource(g.id, g.tokenRequests[i]);
                        // Only one request is redeemed per check. Others wait for a later poll.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits one frame, then checks the fetched guild ID. A positive ID that differs from the last
    /// known guild means the user has joined a new guild.
    /// </summary>
    IEnumerator CheckUserGuildID(params object[] p) {
        yield return null;
        if (p.Length > 0 && p[0] != null && p[0] is int) {
            int guildID = (int)p[0];
            if (User.Me.LastGuildID != guildID && guildID > 0) {
                // Guild chat channels are cleared before the new guild is fetched, so the old
                // guild's channels do not stay.
                ChatManager.ClearGuildChannels();
                GuildManager.GetUsersGuild(true, false, false, true, false, OnMyRequestApproved);
            }
        }
    }

    /// <summary>
    /// Runs after the new guild is fetched. If the guild changed, it shows the guild info page
    /// unless the user is on the search page, stores the new guild ID, waits for any tutorial to
    /// end, then shows the approval popup.
    /// </summary>
    IEnumerator OnMyRequestApproved(params object[] p) {
        if (User.Me.LastGuildID != User.Me.GuildID && User.Me.GuildID > 0) {
            GUI_MyGuild mg = GUI_2D.Instance.Get<GUI_MyGuild>();
            // A user on the search page is not moved away from it.
            if (mg != null && !(mg.GetActualPage is GUI_Guild_SearchPage)) {
                mg.ShowInfoPage();
            }
            // The ID is saved before the wait, so a later poll does not run this again for the
            // same guild.
            User.Me.LastGuildID = User.Me.GuildID;
            User.Me.AddLastGuildIDToBulk();
            #region After Main Behavior
            while (User.Me.ActualTutorialId != MenuTutorial.eID.Blank) {
                yield return null;
            }
            yield return GUI_2D.Instance.ShowIE<GUI_Guild_MyRequestApproved>(User.Me.guildData);
            #endregion
        }
    }

    #endregion

    #region GDPR

    /// <summary>
    /// A consent value of 0 means the user has not answered yet. The popup receives the accept
    /// action and the confirmation step for a refusal.
    /// </summary>
    private IEnumerator CheckGDPR() {
        if (User.Me != null && User.Me.GDPR_consent == 0) {
            yield return GUI_2D.Instance.ShowIE<GUI_GDPRPopup>(new Action(this.AllowConcent), new Action(this.AreYouSure));
        }
    }

    /// <summary>
    /// Stores consent value 1 and opts in through the plugin manager.
    /// </summary>
    private void AllowConcent() {
        User.SetConsent(1);
        PluginManager.Instance.OptIn();
    }

    /// <summary>
    /// A refusal first asks for confirmation. The dialog can still accept, or it confirms the
    /// denial.
    /// </summary>
    private void AreYouSure() {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_OkCancelPopup>("Are You Sure?", "If you don't accept our Privacy Policy, you can't protect your account with Facebook login.", new Action(this.AllowConcent), new Action(this.DenyConcent), "ACCEPT", "DENY"));
    }

    /// <summary>
    /// Stores consent value 2 and opts out through the plugin manager.
    /// </summary>
    private void DenyConcent() {
        User.SetConsent(2);
        PluginManager.Instance.OptOut();
    }

    #endregion
}
