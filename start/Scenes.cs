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
            MainCamera(false);
            Screens();
            Gui();
            Sound();
            new GameObject("GarageLogic").AddComponent<GarageLogic>();
            new GameObject("Garage3D").AddComponent<Garage3D>();
            new GameObject("GarageCamera").AddComponent<GarageCamera>();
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
                storage.vehicles.Add(car);
            }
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

        // ---- the guild screens, the war map's buildings and the event ranking (helper guilds18) ----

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
                tokens.btn_tokens = Parts<Transform>(tokens, tokens.name + "/btn_token", 5);
                tokens.tokenNames = Parts<TextMesh>(tokens, tokens.name + "/tokenName", 5);
                tokens.tokenAmounts = Parts<TextMesh>(tokens, tokens.name + "/tokenAmount", 5);
                tokens.tokenIcons = Parts<ZZSprite>(tokens, tokens.name + "/tokenIcon", 5);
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
            // chosen: five rows in the inbox, each with its title.
            GUI_MessagesPopup inbox = Prefab<GUI_MessagesPopup>();
            if (inbox.btn_rows.Length == 0)
            {
                inbox.btn_rows = Parts<Transform>(inbox, inbox.name + "/btn_row", 5);
                inbox.lbl_rows = inbox.btn_rows.Select(row => row.gameObject.AddComponent<TextMesh>()).ToArray();
            }
            // chosen: three cards, as many guilds as the stand-in recommends.
            GUI_Guild_RecommendationPage offers = Page<GUI_Guild_RecommendationPage>();
            if (offers.guildCards.Length == 0)
                offers.guildCards = Parts<GUI_Guild_InfoCard>(offers, offers.name + "/guildCard", 3);
            foreach (GUI_Guild_InfoCard card in offers.guildCards)
                if (card.guildFlag.GetComponent<MeshRenderer>() == null)
                    card.guildFlag.gameObject.AddComponent<MeshRenderer>();
            // The first three guilds' rows, and a button for each of the eight reward tiers (GuildRankInfo.GetTier).
            GUI_GuildWarEvent_Ranking ranking = Page<GUI_GuildWarEvent_Ranking>();
            if (ranking.btn_Tiers.Length == 0)
            {
                ranking.topGuilds = Parts<GUI_GuildWarEvent_Ranking_RowItem>(ranking, ranking.name + "/topGuild", 3);
                ranking.btn_Tiers = Parts<Transform>(ranking, ranking.name + "/btn_Tier", 8);
            }
            // Three buildings a side (GuildWarManager's building sprites), and a card for each defender of a building,
            // chosen: ten, a full guild's thirty members in its three buildings.
            GUI_GuildWar_Map map = Prefab<GUI_GuildWar_Map>();
            if (map.go_buildingSlots1.Length == 0)
            {
                map.go_buildingSlots1 = Parts<GUI_GuildWar_BuildingCompSlot>(map, map.name + "/buildingSlot1_", 3);
                map.go_buildingSlots2 = Parts<GUI_GuildWar_BuildingCompSlot>(map, map.name + "/buildingSlot2_", 3);
                foreach (GUI_GuildWar_BuildingCompSlot slot in map.go_buildingSlots2)
                    slot.isLeft = false;
            }
            GUI_GuildWar_BuildingPopup building = Prefab<GUI_GuildWar_BuildingPopup>();
            if (building.defenders.Length == 0)
                building.defenders = Parts<GUI_GuildWar_Defender>(building, building.name + "/defender", 10);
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

        // ---- the guild war's screens and the guild battle's rig (helper guildbattle) ----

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
                string path = card.name + "/";
                card.vehicle_basic_abilities = Parts<TextMesh>(card, path + "vehicle_basic_ability", 4);
                card.vehicle_item_abilities = Parts<TextMesh>(card, path + "vehicle_item_ability", 4);
                card.weapon_basic_abilities = Parts<TextMesh>(card, path + "weapon_basic_ability", 4);
                card.weapon_item_abilities = Parts<TextMesh>(card, path + "weapon_item_ability", 4);
                card.vehicleSocketSlots = Parts<GUI_ItemDisplaySlot>(card, path + "vehicleSocketSlot", 4);
                card.weaponSocketSlots = Parts<GUI_ItemDisplaySlot>(card, path + "weaponSocketSlot", 4);
            }
            Prefab<GUI_GuildWar_AttackPopup>().pBattleCardCombined = card;
            Prefab<GameLogic>().battleScreen.p_battleCard = card;
        }

        /// <summary>The war's finished screen: its member row with the marks of the top three.</summary>
        static void GuildWarFinished()
        {
            GUI_GuildWar_MemberInfoRow_Results row = Prefab<GUI_GuildWar_Finished>().go_memberInfoRowPrefab;
            if (row.go_positions.Length == 0)
                row.go_positions = Parts<Transform>(row, row.name + "/position", 3).Select(t => t.gameObject).ToArray();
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
                map.activeItemSlots = Parts<GUI_ItemDisplaySlot>(map, map.name + "/activeItemSlot", 15);
                map.activeItemSlots2 = Parts<GUI_ItemDisplaySlot>(map, map.name + "/activeItemSlot2_", 15);
                map.guildItemStats = Parts<TextMesh>(map, map.name + "/guildItemStat", 5);
                map.guildItemStats2 = Parts<TextMesh>(map, map.name + "/guildItemStat2_", 5);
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

        /// <summary>
        /// The screens of the start path whose buttons sit in panels that the screen shows one at
        /// a time: each button in its panel, so only what the screen shows can be tapped.
        /// </summary>
        static void Screens()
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
            GUI_Story_TierChaptersPage story = (GUI_Story_TierChaptersPage)Resources.Load<GUI_TabPage>(typeof(GUI_Story_TierChaptersPage).FullName);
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
            GUI_Weapons weapons = (GUI_Weapons)Resources.Load<GUI_TabPage>(typeof(GUI_Weapons).FullName);
            weapons.bottomMenuPrefabs = new GUI_Weapons_MenuBase[] { Prefab<GUI_Weapons_GunSelection>(), Prefab<GUI_Weapons_GunUpgrade>(),
                Prefab<GUI_Weapons_GunSockets>(), Prefab<GUI_Weapons_GunStats>(), Prefab<GUI_Weapons_BuyGun>() };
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
            gui.AddComponent<GUI_2D>();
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
    }
}
