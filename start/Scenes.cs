// The start: what Unity's scene files held, as root objects with the inspector settings the code cannot run without (no art).
using System;
using System.Linq;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The scene table, as Unity's build settings had it: index, name and the builder that makes
    /// the scene's root objects. Serialized references left unset here get the engine stand-in's
    /// blank placeholders.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            // The scenes' objects hold what they reference four levels down (GUI root, screen, page, part).
            EngineHost.PlaceholderDepth = 4;
            EngineHost.RegisterScene(0, "Splash", Splash);
            EngineHost.RegisterScene(1, "Garage", Garage);
            EngineHost.RegisterScene(2, "Endless", Endless);
            EngineHost.RegisterScene(3, "Intro", Intro);
            EngineHost.RegisterScene(4, "Benchmark", Benchmark);
        }

        static void Splash(string scene)
        {
            Loaded(scene);
            MainCamera(true);
            new GameObject("Splash").AddComponent<global::Splash>();
        }

        static void Garage(string scene)
        {
            Loaded(scene);
            GameObject camera = MainCamera(false);
            Screens();
            Gui();
            Sound();
            new GameObject("GarageLogic").AddComponent<GarageLogic>();
            new GameObject("Garage3D").AddComponent<Garage3D>();
            // The garage camera's rig turns the main camera, its child.
            GarageCamera rig = new GameObject("GarageCamera").AddComponent<GarageCamera>();
            camera.transform.SetParent(rig.transform, false);
            rig.cam = camera.GetComponent<Camera>();
            Particles();
            new GameObject("ParticleManagerLoader").AddComponent<ParticleManagerLoader>();
            Game(null);
        }

        public static void Endless(string scene)
        {
            Loaded(scene);
            // The main camera holds the run's post effect.
            MainCamera(false).AddComponent<ZZPostEffect>();
            Screens();
            Gui();
            Sound();
            Particles();
            new GameObject("ParticleManagerLoader").AddComponent<ParticleManagerLoader>();
            // The run's HUD waits hidden until the run shows it; it has three mission slots and its animations their clips.
            GameLogic run = Prefab<GameLogic>();
            GUI_HUD hud = run.hud;
            hud.gameObject.SetActive(false);
            if (hud.goMissionParams.Length == 0)
            {
                hud.goMissionParams = Objects(hud, "goMissionParam", 3);
                hud.txt_missionTitles = Parts<TextMesh>(hud, "txt_missionTitle", 3);
                hud.txt_missionValues = Parts<TextMesh>(hud, "txt_missionValue", 3);
                hud.goMissionCompleted = Objects(hud, "goMissionCompleted", 3);
                hud.goMissionFailed = Objects(hud, "goMissionFailed", 3);
                hud.progressBars = Parts<Progressbar>(hud, "progressBar", 3);
                hud.anim_extrascore.clip = hud.anim_mission_completed.clip = new AnimationClip();
                // A challenge's three stars, each with the burst it plays when it goes out.
                hud.r_stars = Parts<MeshRenderer>(hud, "r_star", 3).ToList<Renderer>();
                hud.r_stars_particle = Parts<ParticleSystem>(hud, "r_star_particle", 3).ToList();
            }
            Shadows(run);
            Game(run);
            CutSceneRig();
        }

        static void Intro(string scene)
        {
            Loaded(scene);
            MainCamera(false);
            new GameObject("GUI_IntroSubtitle").AddComponent<GUI_IntroSubtitle>();
        }

        /// <summary>The benchmark scene's code is not in the sources; CGame only loads it while no quality is kept.</summary>
        static void Benchmark(string scene)
        {
            Loaded(scene);
        }

        /// <summary>
        /// CGame with its inspector settings: the scene's Storage (its prefabs blank, outside the
        /// scene), the cubemaps and the GameLogic prefab of a run.
        /// </summary>
        static void Game(GameLogic gameLogic)
        {
            GameObject go = new GameObject("CGame");
            go.SetActive(false);
            int depth = EngineHost.PlaceholderDepth;
            EngineHost.PlaceholderDepth = 0;
            Storage storage = go.AddComponent<Storage>();
            CGame game = go.AddComponent<CGame>();
            EngineHost.PlaceholderDepth = depth;
            Prefabs(storage);
            // A colour for each challenge difficulty's label.
            storage.challengeDifficultyTextColors = new Color[GMChallenge.levelNames.Length];
            // Each tier's look names its background texture and title.
            foreach (eTier tier in Enum.GetValues(typeof(eTier)))
                storage.tierDatas.Add(new TierData { id = tier, localizeID = tier.ToString(), TierBgTextureString = tier.ToString() });
            // The cars, by the names of the vehicle list in Resources.
            foreach (eVehicle id in Enum.GetValues(typeof(eVehicle)))
            {
                Vehicle car = Resources.Load<Vehicle>(id.ToString());
                car.vehicleID = (int)id;
                if (car.GetComponent<VehiclePhysics>() == null)
                {
                    car.gameObject.AddComponent<Rigidbody>();
                    car.gameObject.AddComponent<VehiclePhysics>();
                }
                Shadows(car);
                PartDummies(car);
                SnapshotRig(car);
                storage.vehicles.Add(car);
            }
            TurretGun(storage);
            game.storage = storage;
            game.GarageCubemap = Resources.Load<Texture>("GarageCubemap");
            game.WorldCubemap = Resources.Load<Texture>("WorldCubemap");
            game.p_Gamelogic = gameLogic;
            go.SetActive(true);
        }

        /// <summary>The Storage's prefabs, and the guild war's screens.</summary>
        public static void Prefabs(Storage storage)
        {
            // A car's or gun's card has a label for each of its abilities and a slot for each of its sockets.
            storage.pBattleCardVehicle = Prefab<GUI_BattleCard_Vehicle>();
            GUI_BattleCard_Vehicle card = storage.pBattleCardVehicle;
            if (card.vehicleSocketSlots.Length == 0)
            {
                card.vehicle_basic_abilities = Parts<TextMesh>(card, "vehicle_basic_ability", 4);
                card.vehicle_item_abilities = Parts<TextMesh>(card, "vehicle_item_ability", 4);
                card.vehicleSocketSlots = Parts<GUI_ItemDisplaySlot>(card, "vehicleSocketSlot", 4);
            }
            storage.pBattleCardWeapon = Prefab<GUI_BattleCard_Weapon>();
            GUI_BattleCard_Weapon gun = storage.pBattleCardWeapon;
            if (gun.weaponSocketSlots.Length == 0)
            {
                gun.weapon_basic_abilities = Parts<TextMesh>(gun, "weapon_basic_ability", 4);
                gun.weapon_item_abilities = Parts<TextMesh>(gun, "weapon_item_ability", 4);
                gun.weaponSocketSlots = Parts<GUI_ItemDisplaySlot>(gun, "weaponSocketSlot", 4);
            }
            storage.pGuildBadge = Prefab<GUI_GuildBadge>();
            storage.pGuildFlagProp = Prefab<GUI_MyGuild_FlagProp>();
            storage.pGuildWarBuildingComponent = Prefab<GUI_GuildWar_BuildingComp>();
            storage.pGuildWarBuildingVFX = Prefab<GUI_GuildWar_Building_VFX>();
            storage.pModifierItem = Prefab<GUI_ItemDisplay>();
            GuildWar(storage);
            GuildScreens();
        }

        // ---- the guild screens, the war map's buildings and the event ranking ----

        /// <summary>
        /// What the guild screens held: the create and edit pages' region row, the guild chat's line rows, the token
        /// request buttons, the buttons in the panels that show them, the inbox's rows, the recommended guilds' cards,
        /// the event ranking's top rows and tier buttons, the war map's building slots and the building popup's defender
        /// cards.
        /// </summary>
        static void GuildScreens()
        {
            foreach (GUI_CountrySelector regions in new[] { Page<GUI_Guild_CreatePage>().countrySelector, Page<GUI_MyGuild_EditPage>().countrySelector })
                if (regions.go_regionPrefab.GetComponent<GUI_Country>() == null)
                    regions.go_regionPrefab.AddComponent<GUI_Country>();
            GUI_MyGuild_ChatPage chat = Page<GUI_MyGuild_ChatPage>();
            if (chat.goChatLinePrefab.GetComponent<GUI_ChatLine>() == null)
            {
                chat.goChatLinePrefab.AddComponent<GUI_ChatLine>();
                chat.goDonatePrefab.AddComponent<GUI_ChatLineDonate>();
                chat.goItemPrefab.AddComponent<GUI_ChatLineItem>();
            }
            // A button, name, amount and icon for each of the five tokens the popup offers.
            GUI_MyGuild_RequestItemsPopup tokens = Prefab<GUI_MyGuild_RequestItemsPopup>();
            if (tokens.btn_tokens.Length == 0)
            {
                tokens.btn_tokens = Numbered<Transform>(tokens, "btn_token", 5);
                tokens.tokenNames = Numbered<TextMesh>(tokens, "tokenName", 5);
                tokens.tokenAmounts = Numbered<TextMesh>(tokens, "tokenAmount", 5);
                tokens.tokenIcons = Numbered<ZZSprite>(tokens, "tokenIcon", 5);
            }
            // A profile's guild buttons sit in the panel that shows them: an applicant's, a member's.
            GUI_UserInfoPopup profile = Prefab<GUI_UserInfoPopup>();
            In(profile.go_applicant, profile.btn_accept, profile.btn_refuse);
            In(profile.go_member, profile.btn_promote, profile.btn_demote, profile.btn_kick);
            // The war event page's buttons in the panels of its states: ready to declare, matching, at war.
            GUI_GuildWarEvent_ActiveInfoPage war = Page<GUI_GuildWarEvent_ActiveInfoPage>();
            In(war.go_ready, war.go_ready_hasPermission.transform);
            In(war.go_ready_hasPermission, war.btn_declareWar);
            In(war.go_matching, war.go_matching_hasPermission.transform);
            In(war.go_matching_hasPermission, war.btn_cancel);
            In(war.go_inWar, war.btn_join);
            // The battle screen's fight button sits on the guild panel, hidden until the battle can start.
            GUI_GuildWar_BattleScreen battle = Prefab<GameLogic>().battleScreen;
            In(battle.go_guildInfo, battle.btn_fight);
            battle.go_guildInfo.SetActive(false);
            // Its show and hide are blank zero-length clips (art).
            foreach (string clip in new[] { "GUI_Battle_Screen_Show", "GUI_Battle_Screen_Hide" })
                battle.anim.AddClip(new AnimationClip { name = clip, length = 0f }, clip);
            // chosen: three cards, as many guilds as the stand-in recommends.
            GUI_Guild_RecommendationPage offers = Page<GUI_Guild_RecommendationPage>();
            if (offers.guildCards.Length == 0)
                offers.guildCards = Numbered<GUI_Guild_InfoCard>(offers, "guildCard", 3);
            foreach (GUI_Guild_InfoCard card in offers.guildCards)
                if (card.guildFlag.GetComponent<MeshRenderer>() == null)
                    card.guildFlag.gameObject.AddComponent<MeshRenderer>();
            // The first three guilds' rows, and a button for each of the eight reward tiers (GuildRankInfo.GetTier).
            GUI_GuildWarEvent_Ranking ranking = Page<GUI_GuildWarEvent_Ranking>();
            if (ranking.btn_Tiers.Length == 0)
            {
                ranking.topGuilds = Numbered<GUI_GuildWarEvent_Ranking_RowItem>(ranking, "topGuild", 3);
                ranking.btn_Tiers = Numbered<Transform>(ranking, "btn_Tier", 8);
            }
            // Three buildings a side (GuildWarManager's building sprites), and a card for each defender of a building,
            // chosen: ten, a full guild's thirty members in its three buildings.
            GUI_GuildWar_Map map = Prefab<GUI_GuildWar_Map>();
            if (map.go_buildingSlots1.Length == 0)
            {
                map.go_buildingSlots1 = Numbered<GUI_GuildWar_BuildingCompSlot>(map, "buildingSlot1_", 3);
                map.go_buildingSlots2 = Numbered<GUI_GuildWar_BuildingCompSlot>(map, "buildingSlot2_", 3);
                foreach (GUI_GuildWar_BuildingCompSlot slot in map.go_buildingSlots2)
                    slot.isLeft = false;
            }
            GUI_GuildWar_BuildingPopup building = Prefab<GUI_GuildWar_BuildingPopup>();
            if (building.defenders.Length == 0)
                building.defenders = Numbered<GUI_GuildWar_Defender>(building, "defender", 10);
            // A defender card's buttons sit in the panel that shows them: to attack, to defend, to occupy.
            foreach (GUI_GuildWar_Defender defender in building.defenders)
            {
                defender.p_battleCard = Prefab<GUI_BattleCard_Combined>();
                In(defender.go_attack, defender.btn_attack);
                In(defender.go_defend, defender.btn_change, defender.btn_useItem);
                In(defender.go_occupying, defender.btn_occupying);
            }
        }

        /// <summary>A tab page's prefab, loaded by its base type.</summary>
        static T Page<T>() where T : GUI_TabPage
        {
            return (T)Resources.Load<GUI_TabPage>(typeof(T).FullName);
        }

        // ---- the guild war's screens and the guild battle's rig ----

        /// <summary>What the guild war's screens held: guild flags, the war map, the battle card, the finished screen's row, a crate's item.</summary>
        static void GuildWar(Storage storage)
        {
            GuildFlags(storage);
            GuildWarMap();
            GuildBattleCard();
            GuildWarFinished();
            CrateItem(storage.pModifierItem);
        }

        /// <summary>
        /// Guild flags as the scenes drew them: the Storage's pattern, border and logo atlases (no art), and a
        /// MeshRenderer on each flag of the GUI root's screens, the guild screens and the run's battle screen.
        /// </summary>
        static void GuildFlags(Storage storage)
        {
            foreach (var atlases in new[] { storage.PatternAtlases, storage.BorderAtlases, storage.LogoAtlases })
                atlases.Add(new FlagAtlas { texture = new Texture2D(8, 4) });
            Type[] holders = { typeof(GameLogic), typeof(GUI_GuildWar_Map), typeof(GUI_GuildWar_Finished), typeof(GUI_GuildWarEvent_Finished), typeof(GUI_Guild_InfoPopup),
                typeof(GUI_MyGuild_ChangeLogoPopup), typeof(GUI_MyGuild_DonateCashPopup), typeof(GUI_GuildWar_WarPage), typeof(GUI_GuildWarEvent_MyGuild), typeof(GUI_MyGuild_InfoPage) };
            // A tab page is loaded by its base type.
            foreach (Component holder in holders.Select(t => (Component)Resources.Load(t.FullName, typeof(GUI_TabPage).IsAssignableFrom(t) ? typeof(GUI_TabPage) : t))
                .Append(GameObject.Find("GUI_2D").transform))
                foreach (GuildFlag flag in holder.GetComponentsInChildren<GuildFlag>(true))
                    if (flag.GetComponent<MeshRenderer>() == null)
                        flag.gameObject.AddComponent<MeshRenderer>();
        }

        /// <summary>An item shown from a crate (the battle crate): its sprite drawn on a renderer, its Animation.</summary>
        static void CrateItem(GUI_ItemDisplay item)
        {
            if (item.spr_item.GetComponent<MeshRenderer>() == null)
                item.spr_item.gameObject.AddComponent<MeshRenderer>();
            if (item.GetComponent<Animation>() == null)
                item.gameObject.AddComponent<Animation>();
        }

        /// <summary>
        /// The guild war's battle card, one prefab for the attack popup and the run's battle screen: a label for each
        /// ability and a slot for each socket of its car and gun.
        /// </summary>
        static void GuildBattleCard()
        {
            GUI_BattleCard_Combined card = Prefab<GUI_BattleCard_Combined>();
            if (card.vehicleSocketSlots.Length == 0)
            {
                card.vehicle_basic_abilities = Numbered<TextMesh>(card, "vehicle_basic_ability", 4);
                card.vehicle_item_abilities = Numbered<TextMesh>(card, "vehicle_item_ability", 4);
                card.weapon_basic_abilities = Numbered<TextMesh>(card, "weapon_basic_ability", 4);
                card.weapon_item_abilities = Numbered<TextMesh>(card, "weapon_item_ability", 4);
                card.vehicleSocketSlots = Numbered<GUI_ItemDisplaySlot>(card, "vehicleSocketSlot", 4);
                card.weaponSocketSlots = Numbered<GUI_ItemDisplaySlot>(card, "weaponSocketSlot", 4);
            }
            Prefab<GUI_GuildWar_AttackPopup>().pBattleCardCombined = card;
            Prefab<GameLogic>().battleScreen.p_battleCard = card;
        }

        /// <summary>The war's finished screen: its member row with the marks of the top three.</summary>
        static void GuildWarFinished()
        {
            GUI_GuildWar_MemberInfoRow_Results row = Prefab<GUI_GuildWar_Finished>().go_memberInfoRowPrefab;
            if (row.go_positions.Length == 0)
                row.go_positions = NumberedObjects(row, "position", 3);
        }

        /// <summary>
        /// The war map: for each side, three item slots for each of the five guild-war item types and a label with
        /// each type's total.
        /// </summary>
        static void GuildWarMap()
        {
            GUI_GuildWar_Map map = Prefab<GUI_GuildWar_Map>();
            if (map.activeItemSlots.Length == 0)
            {
                map.activeItemSlots = Numbered<GUI_ItemDisplaySlot>(map, "activeItemSlot", 15);
                map.activeItemSlots2 = Numbered<GUI_ItemDisplaySlot>(map, "activeItemSlot2_", 15);
                map.guildItemStats = Numbered<TextMesh>(map, "guildItemStat", 5);
                map.guildItemStats2 = Numbered<TextMesh>(map, "guildItemStat2_", 5);
            }
        }

        /// <summary>
        /// The mission scene's rig of the guild battle's cut scenes (its art blank): the two cars, the camera parent
        /// with its Animation, the battle's road-object pattern, the two hit effects, and the rig's Animation with a
        /// blank clip for each cut scene, named "…__&lt;eCutScene&gt;" as CutSceneManager finds them.
        /// </summary>
        static void CutSceneRig()
        {
            GameObject rig = new GameObject("CutSceneManager");
            foreach (string part in new[] { "Car_A", "Car_B", "CameraParent", "Pattern_Guild_War", "VFX_Car_Hit_Bullett", "VFX_Bullet_Ground_Hit" })
                new GameObject(part).transform.SetParent(rig.transform, false);
            rig.transform.Find("CameraParent").gameObject.AddComponent<Animation>();
            rig.transform.Find("Pattern_Guild_War").gameObject.AddComponent<RoadObjectPattern>();
            Animation clips = rig.AddComponent<Animation>();
            foreach (DradeLix.Enums.eCutScene scene in Enum.GetValues(typeof(DradeLix.Enums.eCutScene)))
                clips.AddClip(new AnimationClip { name = "GuildWar__" + scene, length = 0f }, "GuildWar__" + scene);
            rig.AddComponent<Brirario.Game.GuildWar.CutSceneManager>();
        }

        // ---- the main menu's like offer and quest rows ----

        /// <summary>The main menu's like button in the panel that offers it; a quest row's claim button in its to-be-claimed panel.</summary>
        static void MenuPanels()
        {
            GUI_MainMenu menu = Prefab<GUI_MainMenu>();
            In(menu.go_facebook_like, menu.btnFacebookLike);
            GUI_QuestPanel quest = Prefab<GUI_Quests>().pQuestPanel;
            In(quest.goToBeClaim, quest.btnClaim);
        }

        /// <summary>
        /// The screens of the start path whose buttons sit in panels that the screen shows one at
        /// a time: each button in its panel, so only what the screen shows can be tapped.
        /// </summary>
        public static void Screens()
        {
            GUI_ServerConnection connection = Resources.Load<GUI_ServerConnection>("GUI_ServerConnection");
            In(connection.goLoaded, connection.btn_login_fb, connection.btn_login_guest);
            In(connection.goLoaded_FB, connection.btn_fb_logged_in);
            In(connection.goGuestLoginAttention, connection.btn_login_guest_ok, connection.btn_login_guest_fb);
            In(connection.goErrorNoNet, connection.btn_retry_nointernet);
            In(connection.goErrorServerIssue, connection.btn_retry_noserver);
            In(connection.goOtherServerIssue, connection.btn_retry_otherServerIssue);
            In(connection.goNewVersionAvailable, connection.btn_new_version);
            In(connection.goBanned, connection.btn_banned_ok);
            In(connection.goInvalidToken, connection.btn_invalid_token_restart);

            GUI_DailyBonus bonus = Resources.Load<GUI_DailyBonus>("GUI_DailyBonus");
            In(bonus.goRewardAvailable, bonus.btn_claim);
            In(bonus.goRewardNoMore, bonus.btn_closeNoMore);

            // The story page's card for each tier of the story.
            GUI_Story_TierChaptersPage story = Page<GUI_Story_TierChaptersPage>();
            if (story.storyTiers.Count == 0)
                foreach (eTier tier in new[] { eTier.tier1, eTier.tier2, eTier.tier3, eTier.tier4 })
                {
                    GUI_Story_Tier_Panel card = Resources.Load<GUI_Story_Tier_Panel>(tier.ToString());
                    card.tier = tier;
                    card.transform.SetParent(story.transform, false);
                    story.storyTiers.Add(card);
                }
            // A tier's level card plays its animations.
            GUI_Story_Level_Panel level = Resources.Load<GUI_Story_Tier>("GUI_Story_Tier").pStoryLevel;
            if (level.GetComponent<Animation>() == null)
                level.gameObject.AddComponent<Animation>();
            // The revive screen's offers, each in its own panel with its button ("GUI_2D/GUI_Revive/compTut/btn").
            GUI_Revive revive = Prefab<GUI_Revive>();
            foreach (var offer in new[] { new { name = "compVideo", comp = revive.compVideo }, new { name = "compGold", comp = revive.compGold }, new { name = "compTut", comp = revive.compTut } })
            {
                offer.comp.go.name = offer.name;
                In(offer.comp.go, offer.comp.btn);
            }
            // The tip popup's panel for each kind of tip.
            GUI_NewMenuTutorial tips = Prefab<GUI_NewMenuTutorial>();
            if (tips.objTypes.Count == 0)
                tips.objTypes = Objects(tips, "objType", Enum.GetValues(typeof(GUI_NewMenuTutorial.eType)).Length).ToList();
            // The weapons page's bottom menus, in eBottomMenu's order (change gun, upgrade, sockets, stats, buy).
            GUI_Weapons weapons = Page<GUI_Weapons>();
            weapons.bottomMenuPrefabs = new GUI_Weapons_MenuBase[] { Prefab<GUI_Weapons_GunSelection>(), Prefab<GUI_Weapons_GunUpgrade>(),
                Prefab<GUI_Weapons_GunSockets>(), Prefab<GUI_Weapons_GunStats>(), Prefab<GUI_Weapons_BuyGun>() };
            MenuPanels();
            ModeCards();
        }

        // ---- the menus' rows, cards, bottom menus and states ----

        /// <summary>
        /// What the menu screens' prefabs held as rows, cards, bottom menus and states: the garage's and the weapons
        /// page's bottom menus with their pages, the store's gold and coin packs, the rows that screens fill, and the
        /// profile page as a release scene holds it.
        /// </summary>
        static void Menus()
        {
            GarageMenus();
            WeaponMenus();
            BuyMenus();
            StorePacks();
            Rows();
            // The profile page's developer buttons are held inactive, as a release scene holds them.
            GUI_MyProfile_ProfilePage profile = Page<GUI_MyProfile_ProfilePage>();
            foreach (Transform developer in new[] { profile.btn_completeLevel, profile.btn_magic, profile.btn_timeTravel })
                developer.gameObject.SetActive(false);
        }

        /// <summary>
        /// The gold and coin pages of the store: a pack for each gold or coin product, named after it, and the page's
        /// video pack.
        /// </summary>
        static void StorePacks()
        {
            foreach (var page in new[] { new { type = typeof(GUI_Store_GoldPage), packs = "gold_pack", video = Brirario.Game.DVideo.eType.gold },
                new { type = typeof(GUI_Store_CoinPage), packs = "coin_pack", video = Brirario.Game.DVideo.eType.coin } })
            {
                GUI_TabPage prefab = Resources.Load<GUI_TabPage>(page.type.FullName);
                if (prefab.GetComponentInChildren<GUI_Store_IAP_Pack>(true) != null)
                    continue;
                foreach (DIAP iap in IAPDatas.iaps.Where(i => i.IapID.ToString().StartsWith(page.packs)))
                    Part<GUI_Store_IAP_Pack>(prefab, iap.IapID.ToString()).type = iap.IapID;
                Part<GUI_Store_Video_Pack>(prefab, "video_" + page.video).type = page.video;
            }
        }

        /// <summary>
        /// Rows that screens fill: the inbox's message rows (each with its label), the achievements page's row per
        /// achievement family (its label and claim button), the bounty card's title and count in each of its three
        /// frames, a notification topic's three states (off, in game, push), the story start screen's three mission rows
        /// (text, done mark, skip button that its skip screen highlights).
        /// </summary>
        static void Rows()
        {
            GUI_MessagesPopup inbox = Prefab<GUI_MessagesPopup>();
            if (inbox.btn_rows.Length > 0)
                return;
            inbox.btn_rows = Numbered<Transform>(inbox, "btn_row", 5); // chosen: five messages shown at a time
            inbox.lbl_rows = inbox.btn_rows.Select(row => Part<TextMesh>(row, "lbl_row")).ToArray();

            GUI_MyProfile_AchievementsPage achievements = Page<GUI_MyProfile_AchievementsPage>();
            achievements.lbl_rows = Numbered<TextMesh>(achievements, "lbl_row", Enum.GetNames(typeof(eAchievement)).Count(a => a.EndsWith("_Level1")));
            achievements.btn_claims = achievements.lbl_rows.Select(row => Part<Transform>(row, "btn_claim")).ToArray();

            GUI_Bounty bounty = Prefab<GUI_Bounty>();
            GUI_Bounty_Item card = bounty.pBountyItem = Prefab<GUI_Bounty_Item>();
            GameObject[] frames = { card.goFirst, card.goSilver, card.goGold };
            card.lblTitles = frames.Select(frame => Part<TextMesh>(frame.transform, "lbl_title")).ToArray();
            card.lblCounts = frames.Select(frame => Part<TextMesh>(frame.transform, "lbl_count")).ToArray();

            GUI_Notification_Button topic = Page<GUI_Settings_NotificationsPage>().btn_Button;
            topic.btn_state = new[] { "state_off", "state_ingame", "state_push" }.Select(state => Part<Transform>(topic, state).gameObject).ToList();

            GUI_MissionDatas missions = Prefab<GUI_StartGame_Story>().guiMissionDatas;
            missions.lbl_missions = Numbered<TextMesh>(missions, "lbl_mission", 3);
            missions.go_completed = NumberedObjects(missions, "go_completed", 3);
            missions.btn_skip = Numbered<GUI_HighlightObject>(missions, "btn_skip", 3).Select(skip => skip.transform).ToArray();
        }

        /// <summary>
        /// The garage's bottom menus, in eBottomMenu's order: change car, upgrade, sockets, customize, battle (no page
        /// and no button of its own), stats, buy (chosen for a car not owned, no button). Change car sits on the left
        /// bar, the menus of an owned car on the right one; each button has its lock and its badge.
        /// </summary>
        static void GarageMenus()
        {
            GUI_Garage garage = Page<GUI_Garage>();
            if (garage.bottomMenuPrefabs.Length > 0)
                return;
            GUI_Garage_CarStats stats = Prefab<GUI_Garage_CarStats>();
            garage.pStats = stats;
            garage.bottomMenuPrefabs = new GUI_Garage_MenuBase[] { Prefab<GUI_Garage_CarSelection>(), Prefab<GUI_Garage_CarUpgrade>(),
                Prefab<GUI_Garage_CarSockets>(), Prefab<GUI_Garage_CarCustomize>(), null, stats, Prefab<GUI_Garage_BuyCar>() };
            garage.btnBottomMenus = BottomButtons(garage, typeof(GUI_Garage.eBottomMenu), "battle", "buy");
            garage.btnBottomMenus[0].SetParent(garage.goBottomMenusLeft.transform, false);
            foreach (Transform button in garage.btnBottomMenus.Skip(1).Where(b => b != null))
                button.SetParent(garage.goBottomMenusRight.transform, false);
            garage.goBottomMenuLocks = garage.btnBottomMenus.Select(b => b == null ? null : Part<Transform>(b, "goLock").gameObject).ToArray();
            garage.goBottomMenuBadges = garage.btnBottomMenus.Select(b => b == null ? null : Part<Transform>(b, "goBadge").gameObject).ToArray();

            // The stats page shows the car's battle card, a row per special ability and a bar per eStatGui stat.
            stats.pBattleCard = Prefab<GUI_BattleCard_Vehicle>();
            stats.go_spec_ability = NumberedObjects(stats, "go_spec_ability", 4);
            stats.lbl_carStat_spec_ability = stats.go_spec_ability.Select(go => Part<TextMesh>(go.transform, "lbl_ability")).ToArray();
            stats.go_stats = NumberedObjects(stats, "go_stat", Enum.GetValues(typeof(VehicleParameters.eStatGui)).Length);
            foreach (GameObject stat in stats.go_stats)
            {
                Part<TextMesh>(stat.transform, "lbl_value");
                foreach (string bar in new[] { "go_progressbar", "go_progressbar_higher", "go_progressbar_lower", "go_progressbar_vip" })
                    Part<Progressbar>(stat.transform, bar);
            }
            // The upgrade page's five level pips of fuel and of armour; the sockets page's slots.
            GUI_Garage_CarUpgrade upgrade = Prefab<GUI_Garage_CarUpgrade>();
            upgrade.fuelSprites = Numbered<ZZSprite>(upgrade, "fuelSprite", 5).ToList();
            upgrade.armorSprites = Numbered<ZZSprite>(upgrade, "armorSprite", 5).ToList();
            GUI_Garage_CarSockets sockets = Prefab<GUI_Garage_CarSockets>();
            sockets.vehicleSocketSlots = Numbered<GUI_ItemDisplaySlot>(sockets, "vehicleSocketSlot", 4);
            // The customize page holds the customization view: a button per placement, in its order, each with its
            // disabled cover, its badge and its material; a line between two buttons; a row of the placement's parts.
            GUI_Garage_CarCustomize customize = Prefab<GUI_Garage_CarCustomize>();
            GUI_CarCustomization parts = customize.guiCarCustomization = Part<GUI_CarCustomization>(customize, "guiCarCustomization");
            string[] placements = { "FrontBumper", "BackBumper", "Roof", "Side", "Window", "Wheel", "Paint" };
            parts.menuButtons = placements.Select(placement => Part<BoxCollider2D>(parts, "btn_" + placement).transform).ToArray();
            parts.menuButtonsDisabled = parts.menuButtons.Select(button => Part<Transform>(button, "goDisabled")).ToArray();
            parts.menuNotifications = parts.menuButtons.Select(button => Part<Transform>(button, "goBadge")).ToArray();
            parts.menuLines = Numbered<Transform>(parts, "menuLine", placements.Length - 1);
            parts.menuButtonMaterials = placements.Select(placement => Resources.Load<Material>(placement)).ToArray();
            parts.p_guiCarCustomizationPart = Prefab<GUI_CarCustomizationPart>();
        }

        /// <summary>A car's model has a dummy for each placement of a part but the guns', where the customization's camera looks at it.</summary>
        static void PartDummies(Vehicle car)
        {
            VehicleModel model = car.vehicleModel;
            if (model.partDummies.Length == 0)
                model.partDummies = Enum.GetNames(typeof(ePartPlacement)).Where(placement => placement != "Weapon")
                    .Select(placement => { PartDummy dummy = Part<PartDummy>(model, placement); dummy.placement = (ePartPlacement)Enum.Parse(typeof(ePartPlacement), placement); return dummy; }).ToArray();
        }

        /// <summary>A car's snapshot rig for its card picture (CarShot): its camera with the post effect, off until a shot; its lights blank.</summary>
        static void SnapshotRig(Vehicle car)
        {
            if (car.GetComponentInChildren<CarShot>(true) != null)
                return;
            Camera camera = Part<CarShot>(car, "CarShot").camera;
            camera.gameObject.AddComponent<ZZPostEffect>();
            camera.gameObject.SetActive(false);
        }

        /// <summary>
        /// The weapons page's bottom buttons, in its eBottomMenu's order (buy has none: it opens for a gun not
        /// owned); the upgrade page's five level pips of damage and of reload; the stats page's ability rows and the
        /// sockets page's slots.
        /// </summary>
        static void WeaponMenus()
        {
            GUI_Weapons weapons = Page<GUI_Weapons>();
            if (weapons.btnBottomMenus.Length > 0)
                return;
            weapons.btnBottomMenus = BottomButtons(weapons, typeof(GUI_Weapons.eBottomMenu), "buy");
            GUI_Weapons_GunUpgrade upgrade = Prefab<GUI_Weapons_GunUpgrade>();
            upgrade.damageSprites = Numbered<ZZSprite>(upgrade, "damageSprite", 5).ToList();
            upgrade.reloadSprites = Numbered<ZZSprite>(upgrade, "reloadSprite", 5).ToList();
            GUI_Weapons_GunStats stats = Prefab<GUI_Weapons_GunStats>();
            stats.go_spec_ability = NumberedObjects(stats, "go_spec_ability", 4);
            stats.lbl_carStat_spec_ability = stats.go_spec_ability.Select(go => Part<TextMesh>(go.transform, "lbl_ability")).ToArray();
            GUI_Weapons_GunSockets sockets = Prefab<GUI_Weapons_GunSockets>();
            sockets.weaponSocketSlots = Numbered<GUI_ItemDisplaySlot>(sockets, "weaponSocketSlot", 4);
        }

        /// <summary>
        /// The car's and the gun's buy menus: each buy button is the panel that the menu shows or hides (hidden for a gift-
        /// or purchase-only car or gun, and for a gun still locked), so only a buy the menu offers can be tapped. The bought
        /// car's screen draws its car's picture on its icon's renderer.
        /// </summary>
        static void BuyMenus()
        {
            GUI_Garage_BuyCar car = Prefab<GUI_Garage_BuyCar>();
            car.goBuy = car.btn_buy.gameObject;
            car.goBuyGold = car.btn_buy_gold.gameObject;
            GUI_Weapons_BuyGun gun = Prefab<GUI_Weapons_BuyGun>();
            gun.goBuy = gun.btn_buy.gameObject;
            gun.goBuyGold = gun.btn_buy_gold.gameObject;
            GameObject icon = Prefab<GUI_Buy_Car>().car_icon;
            if (icon.GetComponent<MeshRenderer>() == null)
                icon.AddComponent<MeshRenderer>();
        }

        /// <summary>A page's bottom buttons named "btn_&lt;menu&gt;", one per menu of its enum; the menus named have none.</summary>
        static Transform[] BottomButtons(Component page, Type menus, params string[] without)
        {
            return Enum.GetNames(menus).Select(menu => without.Contains(menu) ? null : Part<Transform>(page, "btn_" + menu)).ToArray();
        }

        /// <summary>The numbered parts of a prefab, blank, as children of the part given ("name0", "name1", ...), loaded by
        /// their path in it.</summary>
        static T[] Numbered<T>(Component owner, string name, int count) where T : Component
        {
            return Parts<T>(owner, PathOf(owner, name), count);
        }

        static GameObject[] NumberedObjects(Component owner, string name, int count)
        {
            return Objects(owner, PathOf(owner, name), count);
        }

        /// <summary>A blank part of a prefab, named as the scene named it, as a child of the part given.</summary>
        static T Part<T>(Component owner, string name) where T : Component
        {
            T part = Resources.Load<T>(PathOf(owner, name));
            part.transform.SetParent(owner.transform, false);
            return part;
        }

        /// <summary>A part's path in its prefab ("GUI_Garage_CarStats/go_stat"): parts of one name under two owners stay two.</summary>
        static string PathOf(Component owner, string name)
        {
            for (Transform t = owner.transform; t != null; t = t.parent)
                name = t.name + "/" + name;
            return name;
        }

        /// <summary>A car's soft shadow is a mesh.</summary>
        static void Shadows(Component prefab)
        {
            foreach (VehicleSoftShadow shadow in prefab.GetComponentsInChildren<VehicleSoftShadow>(true))
                if (shadow.GetComponent<MeshRenderer>() == null)
                    shadow.gameObject.AddComponent<MeshRenderer>();
        }

        static void In(GameObject panel, params Transform[] buttons)
        {
            foreach (Transform button in buttons)
                button.SetParent(panel.transform, false);
        }

        /// <summary>The sound manager with the names of its music in the "music" pack; each names a prefab that holds an AudioSource.</summary>
        static void Sound()
        {
            SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
            sound.path_menuMusic = "MenuMusic";
            sound.path_guildWarMusic = "GuildWarMusic";
            foreach (string music in new[] { sound.path_menuMusic, sound.path_guildWarMusic })
            {
                GameObject prefab = Resources.Load<GameObject>(music);
                if (prefab.GetComponent<AudioSource>() == null)
                    prefab.AddComponent<AudioSource>();
            }
        }

        /// <summary>The particle managers ParticleManagerLoader makes: one pool for each eParticle, in its order, with no art.</summary>
        static void Particles()
        {
            foreach (string name in new[] { "ParticleManager_LOD0", "ParticleManager_LOD1" })
            {
                ParticleManager manager = Resources.Load<ParticleManager>(name);
                while (manager.pools.Count <= (int)Enum.GetValues(typeof(eParticle)).Cast<eParticle>().Max())
                    manager.pools.Add(new Pool());
            }
        }

        /// <summary>The numbered parts of a prefab, blank, as children of it.</summary>
        static T[] Parts<T>(Component prefab, string name, int count) where T : Component
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                T part = Resources.Load<T>(name + i);
                part.transform.SetParent(prefab.transform, false);
                return part;
            }).ToArray();
        }

        static GameObject[] Objects(Component prefab, string name, int count)
        {
            return Parts<Transform>(prefab, name, count).Select(t => t.gameObject).ToArray();
        }

        /// <summary>A prefab: a blank object of its type outside the scene.</summary>
        static T Prefab<T>() where T : Component
        {
            return Resources.Load<T>(typeof(T).Name);
        }

        static void Loaded(string scene)
        {
            Console.WriteLine("start: scene " + scene + " loaded");
        }

        static GameObject MainCamera(bool orthographic)
        {
            GameObject go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.AddComponent<Camera>().orthographic = orthographic;
            return go;
        }

        /// <summary>
        /// The GUI root with its own camera; the screens come from their blank prefabs, the tab
        /// screens' prefabs holding their tab managers and tabs ("GUI_2D/GUI_Store/tab3").
        /// </summary>
        public static void Gui()
        {
            GameObject gui = new GameObject("GUI_2D");
            new GameObject("GUICamera").AddComponent<Camera>().transform.SetParent(gui.transform, false);
            TabScreen<GUI_Story>(2);
            TabScreen<GUI_Store>(5);
            TabScreen<GUI_Inventory2>(4);
            TabScreen<GUI_Settings>(4);
            TabScreen<GUI_MyProfile>(4);
            TabScreen<GUI_Events>(3);
            TabScreen<GUI_PVP>(2);
            TabScreen<GUI_PVP_ArenaInfo>(3);
            TabScreen<GUI_Chat>(3);
            TabScreen<GUI_Guild>(3);
            TabScreen<GUI_MyGuild>(5);
            TabScreen<GUI_GuildWarEvent>(4);
            TabScreen<GUI_GuildWarEventResults>(3);
            TabScreen<GUI_DailyShowdown_Level>(3);
            Menus();
            ForgeAndVip();
            gui.AddComponent<GUI_2D>();
            Notices(gui.GetComponent<GUI_2D>().guiNotification);
        }

        static void TabScreen<T>(int tabs) where T : GUI_TabBase
        {
            T screen = Prefab<T>();
            if (screen.GetComponent<GUI_TabManager>() != null)
                return;
            GUI_TabManager manager = screen.gameObject.AddComponent<GUI_TabManager>();
            for (int i = 0; i < tabs; i++)
            {
                GUI_Tab tab = Resources.Load<GUI_Tab>(typeof(T).Name + "_tab" + i);
                tab.name = "tab" + i;
                tab.gameObject.AddComponent<BoxCollider2D>();
                tab.transform.SetParent(screen.transform, false);
                tab.goLocked.SetActive(false);
                manager.tabs.Add(tab);
            }
        }

        // ---- the play modes' cards and the turret's gun ----

        /// <summary>
        /// A challenge card's three rewards (sprite, count, prestige), as many as a challenge has; the arena list's two
        /// cards for running tournaments ("GUI_2D/GUI_PVP/GUI_PVP_ArenaListPage(Clone)/pvpPanel0/btnBgr").
        /// </summary>
        static void ModeCards()
        {
            GUI_Challenge_Panel card = Page<GUI_Challenge>().pChallengePanel;
            if (card.reward_count.Count == 0)
            {
                card.reward_sprite = Parts<ZZSprite>(card, "reward_sprite", 3).ToList();
                card.reward_count = Parts<TextMesh>(card, "reward_count", 3).ToList();
                card.prestige_count = Parts<TextMesh>(card, "prestige_count", 3).ToList();
            }
            GUI_PVP_ArenaListPage arenas = Page<GUI_PVP_ArenaListPage>();
            // chosen: two cards (the page moves a lone card down, so the scene held more than one)
            if (arenas.pvpPanels.Count == 0)
                arenas.pvpPanels = Parts<GUI_PVP_Panel>(arenas, "pvpPanel", 2).ToList();
            // An arena card shows an icon for each car tier its tournament lets race (chosen: four, tiers 1-4).
            foreach (GUI_PVP_Panel panel in arenas.pvpPanels.Where(p => p.zz_cartiers.Count == 0))
                panel.zz_cartiers = Numbered<ZZSprite>(panel, "zz_cartier", 4).ToList();
        }

        /// <summary>
        /// The turret gun (part 2011 of the start's partList) is a WeaponTurretArena with its spotlight; each car
        /// has a dummy where its gun sits.
        /// </summary>
        static void TurretGun(Storage storage)
        {
            GameObject gun = Resources.Load<GameObject>("turret_gun");  // chosen: the prefab's name in partList
            if (gun.GetComponent<WeaponTurretArena>() == null)
                gun.AddComponent<WeaponTurretArena>().spotlight = Part<Light>(gun.transform, "spotlight");
            foreach (Vehicle car in storage.vehicles)
                if (!car.vehicleModel.GetComponentsInChildren<PartDummy>().Any(dummy => dummy.placement == ePartPlacement.Weapon))
                    Part<PartDummy>(car.vehicleModel, "weapon_dummy").placement = ePartPlacement.Weapon;
        }

        // ---- the forge page's slots and the VIP screens ----

        /// <summary>
        /// The forge page's slots, one per forge timer ("GUI_2D/GUI_Inventory2/GUI_Inventory_ForgePage(Clone)/slot0"), each
        /// button in the state that shows it (locked: unlock; empty: select an item; forging: speed-ups; completed: claim),
        /// and its no-slot popup, hidden, with its close button; the VIP level-up's clip and the VIP page's level buttons.
        /// </summary>
        static void ForgeAndVip()
        {
            GUI_Inventory_ForgePage forge = Page<GUI_Inventory_ForgePage>();
            if (forge.slots.Length == 0)
            {
                System.Collections.Generic.List<eTimerType> timers = TimerManager.timerCategories[eTimerType.forge];
                forge.slots = Numbered<GUI_InventoryForgeSlot>(forge, "slot", timers.Count);
                for (int i = 0; i < timers.Count; i++)
                {
                    GUI_InventoryForgeSlot slot = forge.slots[i];
                    slot.type = timers[i];
                    slot.idx = i;
                    In(slot.goLocked, slot.btnUnlockSlot.transform);
                    In(slot.goEmpty, slot.btnSelectItem);
                    In(slot.goForgeInProgress, slot.goTimer.transform, slot.goCompleted.transform);
                    In(slot.goTimer, slot.btnSpeedUpGold.transform, slot.btnSpeedUpVideo);
                    In(slot.goCompleted, slot.btnClaim);
                }
                In(forge.goPopupNoSlot, forge.btnCloseNoSlot);
                forge.goPopupNoSlot.SetActive(false);
            }
            // The level-up's show is a blank zero-length clip (art).
            GUI_VIPLevelUp levelUp = Prefab<GUI_VIPLevelUp>();
            if (levelUp.GetComponent<Animation>() == null)
                levelUp.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "GUI_VipLevelUP", length = 0f }, "GUI_VipLevelUP");
            // A button per VIP level (button i opens level i + 1), each with its lock and title; the benefits popup's close
            // button in it. chosen: five, the balance's VIP levels 1-5 (the balance comes after the scene is made).
            GUI_MyProfile_VIPPage vip = Page<GUI_MyProfile_VIPPage>();
            if (vip.vipButtons.Length == 0)
            {
                vip.vipButtons = NumberedObjects(vip, "vipButton", 5);
                foreach (GameObject button in vip.vipButtons)
                {
                    Part<Transform>(button.transform, "bgr_locked");
                    Part<TextMesh>(button.transform, "lbl_title");
                }
                In(vip.goBenefits, vip.btnBenefitsClose);
            }
        }

        // ---- the in-game notices ----

        /// <summary>
        /// The notification screen's notices, one per eType: the topic whose in-game setting lets it show, and its notice
        /// prefab under Resources (value and reason labels, its button) with the screen a tap on it opens.
        /// </summary>
        static void Notices(GUI_Notification notices)
        {
            if (notices.IngameNotis.Count > 0)
                return;
            // chosen: the topics, the prefabs' paths and where each notice leads (the war's end leads nowhere: the guild
            // war's own notice, which never navigates)
            var none = GUI_NotificationItem.eNotificationNavigation.None;
            var guild = GUI_NotificationItem.eNotificationNavigation.OpenGuildMenu;
            foreach (var notice in new[] {
                new { type = GUI_Notification.eType.vip, topic = eNotificationTopic.General, path = "GUI_NotificationItem_vip", to = none },
                new { type = GUI_Notification.eType.prestige, topic = eNotificationTopic.General, path = "GUI_NotificationItem_prestige", to = none },
                new { type = GUI_Notification.eType.warDeclared, topic = eNotificationTopic.GuildWar, path = "GUI_NotificationItem_warDeclared", to = guild },
                new { type = GUI_Notification.eType.warStarts, topic = eNotificationTopic.GuildWar, path = "GUI_NotificationItem_warStarts", to = guild },
                new { type = GUI_Notification.eType.warEnded, topic = eNotificationTopic.GuildWar, path = "GUI_NotificationItem_GuildWar", to = none },
                new { type = GUI_Notification.eType.eventStartSoon, topic = eNotificationTopic.GuildWarEvent, path = "GUI_NotificationItem_eventStartSoon",
                    to = GUI_NotificationItem.eNotificationNavigation.OpenEventInfo } })
            {
                notices.IngameNotis.Add(new GUI_Notification.NotificationIngame { NotificationType = notice.type, NotificationTopic = notice.topic, resourcePath = notice.path });
                Resources.Load<GUI_NotificationItem>(notice.path).navigationTo = notice.to;
            }
        }
    }
}
