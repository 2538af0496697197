using UnityEngine;
using Xunit;

namespace Brirario.Tests.Guild
{
    // Jobs 48-50: declaring a war, the battle on the war map, its log, the war's end with its result and war box, and the
    // guild-war socket.
    public class GuildWarTests
    {
        /// <summary>The player's first gun, as the tutorial's purchase gives it.</summary>
        internal static void Armed()
        {
            DReward gun = new DReward();
            gun.AddItem(new DWeapon(2001, 0, 0, 0, new System.Collections.Generic.Dictionary<int, DSocketable>()), 1);
            User.Me.Inventory.AddReward(gun, 0, 0, null, null, eRewardType.GamelogicReward);
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.HasWeapon(2001)));
        }

        static int depth;

        /// <summary>The war map in the start's mission scene (the objects made so far standing as its first scene, no
        /// Splash): the event as the guild-war screen read it, then the map with the player's war against the guild.</summary>
        internal static void WarMap(int guildID)
        {
            depth = EngineHost.PlaceholderDepth;
            global::Start.Scenes.Register();
            EngineHost.RegisterScene(0, "Splash", null);
            GuildWarEventManager.Instance.GuildWarEvent_GetAllEventInfo();
            Assert.True(TestWorld.StepUntil(() => GuildWarEventManager.Instance.actualGuildWarEvent != null));
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnGuildWarMap());
            GuildWarManager war = GuildWarManager.Instance;
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_GuildWar_Map>() != null && GUI_2D.Instance.Get<GUI_GuildWar_Map>().inputEnabled
                && war.actualGuildWar_WarInfo != null && war.actualGuildWar_WarInfo.GuildID2 == guildID));
        }

        /// <summary>Back to the blank references the other tests start from, the map's war channel closed.</summary>
        internal static void LeaveWarMap()
        {
            EngineHost.PlaceholderDepth = depth;
            ServerSocketCommunication.Instance.CloseAllConnections();
        }

        [Fact]
        public void DeclaredWarIsFoughtAndTheBattleIsInTheLog()
        {
            int first = GuildTests.LogIn();
            Armed();
            // Each device's own managers: a login is a new process.
            GuildWarEventManager events = GuildWarEventManager.Instance;
            int firstGuild = GuildTests.CreateGuild(GuildTests.UniqueName("Red")).id;
            events.DeclacreWar(firstGuild);
            Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo != null && events.actualGuildWarEventGuildInfo.GuildID == firstGuild));
            Assert.Equal(eGuildWarEvent_GuildStatus.maching, events.actualGuildWarEventGuildInfo.Status);
            int refused = 0;
            events.OnDeclareWarFailed = e => refused = e;
            events.DeclacreWar(firstGuild);
            Assert.True(TestWorld.StepUntil(() => refused != 0));
            Assert.Equal(4, refused); // in matchmaking already
            events.OnDeclareWarFailed = null;

            GuildTests.LogIn();
            Armed();
            events = GuildWarEventManager.Instance;
            int secondGuild = GuildTests.CreateGuild(GuildTests.UniqueName("Blue")).id;
            events.DeclacreWar(secondGuild);
            Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo != null && events.actualGuildWarEventGuildInfo.GuildID == secondGuild));
            Assert.Equal(eGuildWarEvent_GuildStatus.in_war, events.actualGuildWarEventGuildInfo.Status);

            // The war map in the start's mission scene: its game mode and the war; then an attack on the other guild's
            // building from its popup, the battle screen, whose fight button plays the cut scenes on the scene's rig,
            // and the battle's results with the battle crate paid.
            GuildWarManager war = GuildWarManager.Instance;
            GUI_2D gui = GUI_2D.Instance;
            GuildWar_BuildingInfo building;
            GuildWar_BattleInfo battle;
            try
            {
                WarMap(secondGuild);
                Assert.Equal(firstGuild, war.actualGuildWar_WarInfo.GuildID1);
                Assert.Equal(secondGuild, war.actualGuildWar_guildInfos[0].GuildID);
                // The other guild's building on the map (its side is the right one) shows its defender, whom the card attacks.
                building = war.actualGuildWar_buildingInfos.Find(b => b.GuildID == firstGuild);
                TestWorld.Tap(gui.Get<GUI_GuildWar_Map>().go_buildingSlots2[building.BuildingID - 1].buildingComp);
                Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_GuildWar_BuildingPopup>() != null && gui.Get<GUI_GuildWar_BuildingPopup>().inputEnabled));
                GUI_GuildWar_Defender defender = gui.Get<GUI_GuildWar_BuildingPopup>().defenders[0];
                Assert.Equal(first, defender.PlayerInfo.ID);
                Assert.Equal(building.BuildingID, defender.PlayerInfo.BuildingID);

                battle = GuildManager.gameMode.BattleInfo;
                TestWorld.Tap(defender.btn_attack);
                Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_GuildWar_AttackPopup>() != null && gui.Get<GUI_GuildWar_AttackPopup>().inputEnabled));
                TestWorld.Tap(gui.Get<GUI_GuildWar_AttackPopup>().btn_attack);
                Assert.True(TestWorld.StepUntil(() => GameLogic.Instance != null && GameLogic.Instance.State == GameLogic.eState.guildintro));
                GameLogic run = GameLogic.Instance;
                TestWorld.Step(60);
                TestWorld.Tap(run.battleScreen.btn_fight);
                int coins = User.Me.Inventory.Get(eItemID.coin);
                Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Results_Battle>() != null && gui.Get<GUI_Results_Battle>().inputEnabled));
                Assert.Equal(GameLogic.eState.guildoutro, run.State);
                Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.coin) == coins + 200));
            }
            finally
            {
                LeaveWarMap();
            }
            Assert.True(battle.IsAttackerWon());
            Assert.Equal(building.MaxHitPoints - battle.TotalDamage, battle.BuildingHitPoints);

            // The event's ranking puts the attacking guild above the attacked one.
            GuildWarEvent_Leaderboard ranking = null;
            events.OnLeaderboardArrived = l => ranking = l;
            events.GuildWarEvent_GetLeaderboard(1);
            Assert.True(TestWorld.StepUntil(() => ranking != null));
            events.OnLeaderboardArrived = null;
            Assert.True(ranking.GetGuildRankInfo(secondGuild).Rank < ranking.GetGuildRankInfo(firstGuild).Rank);
            Assert.Equal(battle.TotalWarPoints, ranking.GetGuildRankInfo(secondGuild).Points);

            // The event screen's ranking tab lists the guilds in its top rows and marks the tier of the player's guild.
            gui.StartCoroutine(gui.ShowIE<GUI_GuildWarEvent>(events.actualGuildWarEvent.ID, 1));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_GuildWarEvent_Ranking>() != null && gui.Get<GUI_GuildWarEvent_Ranking>().go_TierSelection.activeSelf));
            Assert.Equal(ranking.guildInfos[0].Name, gui.Get<GUI_GuildWarEvent_Ranking>().topGuilds[0].lbl_Name.text);
            TestWorld.Step(10);
            Assert.Null(gui.Get<GUI_InfoPopup>());

            war.GuildWar_GetWarLog();
            Assert.True(TestWorld.StepUntil(() => war.warLog != null && war.warLog.Exists(e => e.WarID == war.actualGuildWar_WarInfo.WarID
                && e.EventType == GuildWar_WarLogEntry.eLogType.battle && e.IntParam1 == User.Me.ID && e.IntParam5 == building.BuildingID)));
        }

        [Fact]
        public void WarEndsWhenASideHasNoBuildingAndTheWinnersWarBoxPaysAndCountsInTheEvent()
        {
            GuildTests.LogIn();
            GuildWarEventManager events = GuildWarEventManager.Instance;
            int firstGuild = GuildTests.CreateGuild(GuildTests.UniqueName("Gold")).id;
            events.DeclacreWar(firstGuild);
            Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo != null && events.actualGuildWarEventGuildInfo.GuildID == firstGuild));
            GuildTests.LogIn();
            events = GuildWarEventManager.Instance;
            GuildWarManager war = GuildWarManager.Instance;
            int secondGuild = GuildTests.CreateGuild(GuildTests.UniqueName("Iron")).id;
            events.DeclacreWar(secondGuild);
            Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo != null && events.actualGuildWarEventGuildInfo.GuildID == secondGuild));
            war.GuildWar_GetGuildWarInfo(secondGuild);
            Assert.True(TestWorld.StepUntil(() => war.actualGuildWar_WarInfo != null && war.actualGuildWar_WarInfo.GuildID2 == secondGuild));
            int warID = war.actualGuildWar_WarInfo.WarID;

            // Four attacks bring a building down; with the other guild's three down the war ends.
            GuildManager.gameMode = new GMGuild(eTier.gm_guild);
            int fought = 0;
            war.OnBattleSimArrived = () => fought++;
            foreach (GuildWar_BuildingInfo building in war.actualGuildWar_buildingInfos.FindAll(b => b.GuildID == firstGuild))
                for (int i = 0; i < 4; i++)
                {
                    int before = fought;
                    war.GuildWar_BattleSim(0, warID, false, User.Me.SelectedVehicle, User.Me.SelectedWeapon, building.BuildingID, firstGuild);
                    Assert.True(TestWorld.StepUntil(() => fought > before));
                }
            war.OnBattleSimArrived = null;

            int coins = User.Me.Inventory.Get(eItemID.coin), gold = User.Me.Inventory.Get(eItemID.gold);
            MessageSystem.Instance.MessageSystem_GetMessages(100);
            Assert.True(TestWorld.StepUntil(() => MessageSystem.Instance.GetMessages<ServerMessage_GuildWarEnded>() != null
                && MessageSystem.Instance.GetMessages<ServerMessage_GuildWarEnded>().Exists(m => m.WarID == warID)));
            ServerMessage_GuildWarEnded ended = MessageSystem.Instance.GetMessages<ServerMessage_GuildWarEnded>().Find(m => m.WarID == warID);
            GUI_2D gui = GUI_2D.Instance;
            gui.StartCoroutine(ended.OnReadButton());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_GuildWar_Finished>() != null && gui.Get<GUI_GuildWar_Finished>().inputEnabled));
            GUI_GuildWar_Finished finished = gui.Get<GUI_GuildWar_Finished>();
            Assert.True(finished.go_win.activeSelf);
            Assert.Equal(war.lastGuildWar_results.WarPoints2, war.lastGuildWar_results.GetPlayer(User.Me.ID).WarPoints);

            TestWorld.Tap(finished.btn_continue);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_GuildWar_OpenWarBox>() != null && gui.Get<GUI_GuildWar_OpenWarBox>().inputEnabled));
            TestWorld.Tap(gui.Get<GUI_GuildWar_OpenWarBox>().btn_claim);
            // The box (balance box 3) holds two draws of 1,000 coins or 20 gold.
            Assert.True(TestWorld.StepUntil(() => (User.Me.Inventory.Get(eItemID.coin) - coins) / 1000 + (User.Me.Inventory.Get(eItemID.gold) - gold) / 20 == 2));
            Assert.Null(MessageSystem.Instance.GetMessage(ended.ID));

            // The event's results count the war won, with its bonus war points.
            GuildWarEvent_Results results = null;
            events.OnResultsArrived = r => results = r;
            events.GuildWarEvent_GetResults(1, secondGuild);
            Assert.True(TestWorld.StepUntil(() => results != null));
            events.OnResultsArrived = null;
            Assert.Equal(1, results.GuildInfo.WarsWon);
            Assert.Equal(war.lastGuildWar_results.WarPoints2 + GameDatas.GUILD_WAR_WARPOINT_FOR_WINNING_WAR, results.GuildInfo.WarsPoints);
        }

        /// <summary>What another device sends the stand-in: a form post as the client's, its reply not read.</summary>
        static bool Post(int userID, string fields)
        {
            using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
                http.PostAsync(System.Environment.GetEnvironmentVariable("BRIRARIO_SERVER"), new System.Net.Http.StringContent("userID=" + userID + "&" + fields,
                    System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Wait();
            return false;
        }

        [Fact]
        public void AnOnlineMemberHearsTheWarStartTheOtherSidesAttackOnItsMapAndTheWarsEnd()
        {
            int leader = GuildTests.LogIn();
            int guild = GuildTests.CreateGuild(GuildTests.UniqueName("Ears")).id;
            int enemy = GuildTests.LogIn();
            int enemyGuild = GuildTests.CreateGuild(GuildTests.UniqueName("Loud")).id;
            GuildTests.LogIn();
            GuildTests.Join(leader, guild);
            // The member's device, online, reads its guild's event state once; the leader's declaration (another device's,
            // taken back and made again until the channel has it) is heard as the guild's matchmaking.
            GuildWarEventManager events = GuildWarEventManager.Instance;
            Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo != null && events.actualGuildWarEventGuildInfo.GuildID == guild));
            int frame = 0;
            Assert.True(TestWorld.StepUntil(() => (frame++ % 60 == 0 && Post(leader, "cmd=5013&guildID=" + guild) | Post(leader, "cmd=5012&guildID=" + guild))
                || events.actualGuildWarEventGuildInfo.Status == eGuildWarEvent_GuildStatus.maching));
            // The other leader's declaration pairs the guilds: the member hears the war started, with no poll of the status.
            TestWorld.Replies.Clear();
            Post(enemy, "cmd=5012&guildID=" + enemyGuild);
            Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo.Status == eGuildWarEvent_GuildStatus.in_war));
            Assert.DoesNotContain(TestWorld.Replies, r => r.StartsWith("GUILDWAR_EVENT"));
            try
            {
                // On the member's war map the other side's attack on the guild's first building shows, and the war log has it,
                // with neither read again.
                WarMap(enemyGuild);
                GuildWarManager war = GuildWarManager.Instance;
                GUI_GuildWar_BuildingComp building = GUI_2D.Instance.Get<GUI_GuildWar_Map>().go_buildingSlots1[0].buildingComp;
                int warID = war.actualGuildWar_WarInfo.WarID;
                // The map reads the war and its log as it is enabled and again as it shows.
                Assert.True(TestWorld.StepUntil(() => TestWorld.Replies.FindAll(r => r == "GUILDWAR_GetWarInfo").Count == 2
                    && TestWorld.Replies.FindAll(r => r == "GUILDWAR_GetWarLog").Count == 2));
                TestWorld.Replies.Clear();
                Post(enemy, "cmd=6003&warid=" + warID + "&gid=" + guild + "&bid=1&uid2=" + leader);
                Assert.True(TestWorld.StepUntil(() => building.go_animAttack.activeSelf));
                Assert.Equal(750, building.BuildingInfo.HitPoints);
                Assert.Contains(war.warLog, e => e.EventType == GuildWar_WarLogEntry.eLogType.battle && e.IntParam1 == enemy && e.IntParam5 == 1);
                Assert.DoesNotContain(TestWorld.Replies, r => r.StartsWith("GUILDWAR_Get"));

                // The other side brings the guild's three buildings down (eleven battles more): the stand-in ends the war, and
                // the member hears it.
                for (int i = 1; i < 12; i++)
                    Post(enemy, "cmd=6003&warid=" + warID + "&gid=" + guild + "&bid=" + (i / 4 + 1));
                Post(enemy, "cmd=1013");
                Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo.Status == eGuildWarEvent_GuildStatus.ready));
                Assert.DoesNotContain(TestWorld.Replies, r => r.StartsWith("GUILDWAR_EVENT"));
            }
            finally
            {
                LeaveWarMap();
            }
        }

        [Fact]
        public void ABuildingsHitPointBarsFollowEachHit()
        {
            GuildTests.LogIn();
            // A building as the war map spawns it from the storage, then two hits, their infos a second apart.
            GUI_GuildWar_BuildingComp building = GUI_GuildWar_BuildingComp.Spawn(GUI_2D.Instance.transform);
            building.Init(Building(1000));
            foreach (int hp in new[] { 750, 500 })
            {
                TestWorld.Step(30);
                building.RefresBuildingInfo(Building(hp));
                Assert.True(TestWorld.StepUntil(() => building.pb_hitpoints.transform.localScale.x == hp / 1000f
                    && building.pb_damageBar.transform.localScale.x == hp / 1000f, 300));
            }
        }

        static GuildWar_BuildingInfo Building(int hp)
        {
            return new GuildWar_BuildingInfo(new System.Collections.Hashtable { { "gid", 1 }, { "bid", 1 }, { "hp", hp }, { "mhp", 1000 } });
        }

        [Fact]
        public void GuildWarChannelOpensWhenTheMapListens()
        {
            GuildTests.LogIn();
            GuildTests.CreateGuild(GuildTests.UniqueName("Sock"));
            bool opened = false;
            ServerSocketCommunication.Instance.OnGuildwarConnectionOpen = () => opened = true;
            ServerSocketCommunication.Instance.GuildWarListenOn();
            Assert.True(TestWorld.StepUntil(() => opened));
            ServerSocketCommunication.Instance.OnGuildwarConnectionOpen = null;
            ServerSocketCommunication.Instance.CloseAllConnections();
        }
    }
}
