using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gameplay
{
    // A run of each mode, started from its start screen as the player does: the screen spends the
    // energy and GUI_2D.StartGame loads the mission scene, whose CGame starts the run.
    public class RunTests
    {
        // Connected, with the objects the menus run on; a player whose in-run tutorials (which stop
        // time until tapped) are done.
        internal static void Connect()
        {
            TestWorld.StartServer();
            // An earlier test's run finishes what it sent the server before this player starts.
            TestWorld.StepUntil(() => false, 25);
            TestWorld.NewEngine();
            // The start's scenes; the mission scene's objects stand as the first scene (no Splash, no run started).
            global::Start.Scenes.Register();
            EngineHost.RegisterScene(0, "Splash", null);
            global::Start.Scenes.Endless("Endless");
            // A new player on this fresh device.
            Server.ServerJobTests.LogIn();
            foreach (MenuTutorial.eID id in new[] { MenuTutorial.eID.controls, MenuTutorial.eID.beastmodeHelp, MenuTutorial.eID.weaponHelp, MenuTutorial.eID.combo, MenuTutorial.eID.turretMode, MenuTutorial.eID.revive })
                User.Me.ForceCompleteTutorial(id);
        }

        // The start screen shows, then its Start button's handler runs; the run is then under way.
        internal static GameLogic Start(IEnumerator show, Func<IEnumerator> onStart)
        {
            GUI_2D.Instance.StartCoroutine(show);
            TestWorld.Step(30);
            IEnumerator start = onStart();
            if (start != null)
                GUI_2D.Instance.StartCoroutine(start);
            Assert.True(TestWorld.StepUntil(() => GameLogic.Instance != null && GameLogic.Instance.State == GameLogic.eState.inprogress, 300));
            return GameLogic.Instance;
        }

        // Frames until the condition holds (a run of a full tank is some 3000 frames).
        internal static bool Drive(Func<bool> until)
        {
            for (int i = 0; i < 4000 && !until(); i++)
                TestWorld.Step();
            return until();
        }

        static void Hit(GameLogic run, RoadObject.eRoadObjectType type, int times)
        {
            for (int i = 0; i < times; i++)
                run.vehicle.OnCollideRoadObject(type);
        }

        [Fact]
        public void StoryMissionSpendsEnergyCountsDistanceAndKillsAndPaysItsCash()
        {
            Connect();
            int coins = User.Me.Inventory.Get(eItemID.coin);
            int energy = User.Energy_Story.GetEnergies();
            GameMode level = MissionSystem.GetLevel(eTier.tier1, 1);

            GameLogic run = Start(GUI_2D.Instance.ShowIE<GUI_StartGame_Story>(eTier.tier1, 1), () => GUI_2D.Instance.Get<GUI_StartGame_Story>().OnStart());
            Assert.Same(level, run.gameMode);
            Assert.Equal(energy - level.Energy, User.Energy_Story.GetEnergies());
            TestWorld.Step(60);
            Assert.True(run.Distance > 0);
            Hit(run, RoadObject.eRoadObjectType.zombie_normal, 2);
            Assert.Equal(2, run.Kills);

            // The tank runs dry, the car stops and the results screen shows.
            Assert.True(Drive(() => GUI_2D.Instance.Get<GUI_Results>() != null));
            Assert.Equal(GameLogic.eState.endedFuel, run.State);
            Assert.True(level.missionParams[0] >= 500);  // distance 500
            Assert.Equal(2, level.missionParams[1]);     // kill 10 zombies
            Result result = run.CreateResult();
            Assert.Equal(2 * GameLogic.CASH_PER_KILL, result.CashReward_kills);
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.coin) != coins, 300));
            Assert.Equal(coins + result.CashReward + result.CashRewardVIP, User.Me.Inventory.Get(eItemID.coin));
        }

        // The run's best score and distance go to the server when the player leaves, and a login on another device
        // reads them back.
        [Fact]
        public void StoryRunsBestScoreAndDistanceReachTheServerForTheNextLogin()
        {
            Connect();
            GameLogic run = Start(GUI_2D.Instance.ShowIE<GUI_StartGame_Story>(eTier.tier1, 1), () => GUI_2D.Instance.Get<GUI_StartGame_Story>().OnStart());
            TestWorld.Step(60);
            run.vehicle._actualFuel = 0.1f;
            Assert.True(Drive(() => GUI_2D.Instance.Get<GUI_Results>() != null));
            int id = User.Me.ID, score = User.Me.BestScore;
            float distance = User.Me.BestDistance;
            Assert.True(score > 0 && distance > 0);
            EngineHost.SendToAll("OnApplicationPause", true);
            TestWorld.StepUntil(() => false, 30);

            Server.ServerJobTests.Connected(id);
            Assert.Equal(score, User.Me.BestScore);
            Assert.Equal((int)distance, (int)User.Me.BestDistance);
        }

        [Fact]
        public void CarsHitUntilTheArmourIsGoneEndTheRun()
        {
            Connect();
            GameLogic run = Start(GUI_2D.Instance.ShowIE<GUI_StartGame_Story>(eTier.tier1, 1), () => GUI_2D.Instance.Get<GUI_StartGame_Story>().OnStart());
            float armour = run.vehicle._actualArmor;
            Hit(run, RoadObject.eRoadObjectType.roadblock_car, 1);
            Assert.Equal(armour + GameDatas.GL_ADDARMOR_HIT_CAR, run.vehicle._actualArmor);
            for (int i = 0; i < 20 && run.State == GameLogic.eState.inprogress; i++)
            {
                TestWorld.Step(30);
                Hit(run, RoadObject.eRoadObjectType.roadblock_car, 1);
            }
            TestWorld.Step();
            Assert.Equal(GameLogic.eState.endedArmor, run.State);
            Assert.True(Drive(() => GUI_2D.Instance.Get<GUI_Results>() != null));
            Assert.True(run.vehicle._actualFuel > 0);
        }

        [Fact]
        public void StoryStartWithoutEnoughEnergyOffersEnergyAndStartsNoRun()
        {
            Connect();
            User.Energy_Story.ConsumeEnergy(User.Energy_Story.GetEnergies());
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_StartGame_Story>(eTier.tier1, 1));
            TestWorld.Step(30);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.Get<GUI_StartGame_Story>().OnStart());
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_OutOfEnergy_Popup>() != null, 60));
            TestWorld.Step(30);
            Assert.Null(GameLogic.Instance);
            Assert.Equal(0, User.Energy_Story.GetEnergies());
        }

        [Fact]
        public void EnduranceRunSendsItsDistanceAsTheLeagueScore()
        {
            Connect();
            GMEndurance gm = (GMEndurance)MissionSystem.GetLevel(eTier.gm_endurance, GMEndurance.LEVELID_OFFSET + 1);
            int energy = User.Energy_Endurance.GetEnergies();

            GameLogic run = Start(GUI_2D.Instance.ShowIE<GUI_Endurance_Info>(gm), () => GUI_2D.Instance.Get<GUI_Endurance_Info>().OnStart(true));
            Assert.Equal(energy - gm.Energy, User.Energy_Endurance.GetEnergies());
            Assert.True(Drive(() => GUI_2D.Instance.Get<GUI_Results_Endurance>() != null));
            Assert.Equal((int)run.Distance, (int)gm.FinalScore);
            // The results screen reloads the league group, which now ranks the score sent.
            Assert.True(TestWorld.StepUntil(() => EnduranceManager.Instance.GetMyRank(gm.levelID) != null, 300));
            Assert.Equal((int)gm.FinalScore, (int)EnduranceManager.Instance.GetMyRank(gm.levelID).score);
        }

        [Fact]
        public void ChallengeRunEarnsTheStarsOfItsFinishedMissions()
        {
            Connect();
            GMChallenge gm = (GMChallenge)MissionSystem.GetLevel(eTier.gm_challenge, GMChallenge.LEVELID_OFFSET + 1);
            int energy = User.Energy_Challenge.GetEnergies();
            int prestige = User.Me.Inventory.Get(eItemID.prestigePoint);

            // The car select's Continue: the events screen's challenge tab shows the level's start page.
            GameLogic run = Start(GUI_2D.Instance.OnStartGame(gm), () => GUI_2D.Instance.Get<GUI_StartGame_Challenge>().OnStart());
            Assert.Equal(energy - gm.Energy, User.Energy_Challenge.GetEnergies());
            Assert.True(Drive(() => GUI_2D.Instance.Get<GUI_Results_Challenge>() != null));
            // 1000 m driven, 20 kills not: one star, kept, and its reward paid.
            Assert.Equal(1, gm.GetStars());
            Assert.Equal(1, gm.ActualLevel);
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.prestigePoint) != prestige, 300));
            Assert.Equal(prestige + gm.GetPrestigePointReward(1), User.Me.Inventory.Get(eItemID.prestigePoint));
        }

        [Fact]
        public void TurretRunPaysTheRewardsOfItsMissionsAtTheFinish()
        {
            Connect();
            GMTurret gm = (GMTurret)MissionSystem.GetLevel(eTier.gm_turret, 40001);
            int prestige = User.Me.Inventory.Get(eItemID.prestigePoint);

            GameLogic run = Start(GUI_2D.Instance.OnStartGame(gm), () => GUI_2D.Instance.Get<GUI_StartGame_Turret>().OnStart());
            // Zombies reach the car, then the car reaches the finish.
            Hit(run, RoadObject.eRoadObjectType.zombie_normal, 20);
            Hit(run, RoadObject.eRoadObjectType.turret_finish, 1);
            Assert.Equal(GameLogic.eState.turretFinished, run.State);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Results_Turret>() != null, 300));
            Assert.True(gm.IsMissionFinished(0));  // kill 20 zombies
            Assert.Equal(20 * gm.cashPerZombie, run.CreateResult().CashReward_kills);
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.prestigePoint) != prestige, 300));
            Assert.Equal(prestige + gm.GetPrestigePointReward(), User.Me.Inventory.Get(eItemID.prestigePoint));
        }

        [Fact]
        public void ExpeditionStartsSpeedsUpForGoldAndPaysItsBoxWhenCollected()
        {
            Connect();
            GMExplore gm = (GMExplore)MissionSystem.GetLevel(eTier.gm_explore, 1);
            bool paid = false;
            User.Me.Inventory.AddReward(new DReward(new System.Collections.Generic.Dictionary<DItem, int> { { new DItem(eItemID.gold), 100 } }), 0, 0, m => { paid = true; return null; }, null, eRewardType.none);
            Assert.True(TestWorld.StepUntil(() => paid, 300));
            int gold = User.Me.Inventory.Get(eItemID.gold);

            // The events screen's explore tab, and the location's start page as its card opens it.
            GUI_2D gui = GUI_2D.Instance;
            gui.StartCoroutine(gui.ShowIE<GUI_Events>(2));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Events>() != null && gui.Get<GUI_Events>().inputEnabled));
            gui.Get<GUI_Events>().OnScavengeStart(gm);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_ScavengeStart_Popup>() != null && gui.Get<GUI_ScavengeStart_Popup>().inputEnabled));
            UnityEngine.Random.InitState(4);  // a seed whose roll is under the location's chance
            gui.StartCoroutine(gui.Get<GUI_ScavengeStart_Popup>().OnStart());
            Assert.True(TestWorld.StepUntil(() => User.Me.GetTimerSaveData(eTimerType.explore) != null, 60));
            TimerSaveData timer = User.Me.GetTimerSaveData(eTimerType.explore);
            Assert.True(timer.isSuccessful);
            Assert.True(timer.GetRechargeCountdown() > 0);

            // The progress page the screen shows then: speeding up costs gold per minute left (twice for a short trip),
            // then collect.
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Scavenge_Progress>() != null && gui.Get<GUI_Scavenge_Progress>().inputEnabled));
            GUI_Scavenge_Progress page = gui.Get<GUI_Scavenge_Progress>();
            int price = 2 * TimerManager.GetEarlyGoldByTime((float)timer.GetRechargeCountdown(), timer.maxTime, 1f);
            TestWorld.Tap(page.btnSpeedUpGold);
            Assert.True(TestWorld.StepUntil(() => timer.GetRechargeCountdown() <= 0, 300));
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.gold) != gold, 300));
            Assert.Equal(gold - price, User.Me.Inventory.Get(eItemID.gold));
            // Location 1's box holds coins or item 201.
            int coins = User.Me.Inventory.Get(eItemID.coin), items = User.Me.Inventory.Get((eItemID)201);
            TestWorld.Tap(page.btnCollect);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_ExploreFinished>() != null, 300));
            Assert.Null(User.Me.GetTimerSaveData(eTimerType.explore));
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.coin) > coins || User.Me.Inventory.Get((eItemID)201) > items, 300));
        }

        [Fact]
        public void ArenaRaceCountsItsMissionAndSendsTheWinningScore()
        {
            Connect();
            PVPTournamentData td = PvPManager.GetTournamentData(1);
            GMPvP gm = new GMPvP(td, eTier.gm_pvp, 50000, new Mission_PVP(Mission_PVP.eType.Distance), td.Tiers, td.Energy);
            PvPManager.gameMode = gm;  // the arena's panel, tapped
            // The opponent: the player's own recorded run of 100 m.
            PvPManager.SendMyLastScore(td.ID, gm.mission.type, 100f, User.Me.Vehicle, User.Me.Weapon, User.Me.Parts, User.Me.AvatarID, 0, "{}");
            Assert.True(TestWorld.StepUntil(() => TestWorld.Replies.Contains("GAME_PVP_SendScore")));
            float before = User.Me.GetPVPSaveData(td.ID).Score;
            GUI_PVP_ArenaInfo_Race race = new GameObject("Race").AddComponent<GUI_PVP_ArenaInfo_Race>();
            race.Init(gm);
            PvPManager.LoadOpponents(td.ID, gm.mission.type);
            Assert.True(TestWorld.StepUntil(() => { GUI_2D.Instance.StartCoroutine(race.OnStart()); return PvPManager.selectedOpponent != null; }));

            // The car select's Continue.
            GameLogic run = Start(GUI_2D.Instance.OnStartGame(gm), () => null);
            Assert.Same(gm, run.gameMode);
            Assert.True(Drive(() => GUI_2D.Instance.Get<GUI_Results_Pvp>() != null));
            Assert.Equal(run.Distance, gm.mission.current);
            Assert.True(User.Me.GetPVPSaveData(td.ID).Score >= before + PvPManager.selectedOpponent.WinScore * (1f - GameDatas.PVP_SCORE_SCATTER / 100f) - 1);
            Assert.Equal((int)(run.Score * GameLogic.CASH_PER_SCORE * gm.GetCashMultiplier()), run.CreateResult().CashReward_score);
        }
    }
}
