/*
 * Drives the tutorials, pause, revive and mission skip through the real screens, on runs started
 * with RunTests.Connect and RunTests.Start. Each test waits frame by frame with
 * TestWorld.StepUntil for a screen to open or close, taps its button, and then reads the result
 * from User.Me, the GameLogic run and Time.timeScale. RunOutOfFuel, GiveGold and MissionRows are
 * shared setups. They give a run stopped at the revive screen, gold whose payment has been
 * confirmed by the inventory's callback, and the tier 1 level 1 start screen with its mission
 * progress cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gameplay
{
    // The tutorials, the car series and the in-run helpers (pause, revive, skip), on the runs of RunTests.
    public class TutorialAndPauseTests
    {
        [Fact]
        public void WelcomeTutorialShowsItsPopupAndTheFirstStartCompletesIt()
        {
            // Connect completes only the in-run tutorials, so no tutorial is active yet and the
            // welcome is still pending.
            RunTests.Connect();
            Assert.Equal(MenuTutorial.eID.none, User.Me.ActualTutorialId);

            // The active tutorial id is also stored in PlayerPrefs under "ACTT", which the asserts
            // below read.
            MenuTutorial.CheckTutorialsAfterLevelUp();
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_WelcomePopup>() != null, 60));
            Assert.Equal(MenuTutorial.eID.welcome, User.Me.ActualTutorialId);
            Assert.Equal((int)MenuTutorial.eID.welcome, PlayerPrefs.GetInt("ACTT", 0));
            // The frames before the tap give the popup time to finish opening, as other tests wait
            // for inputEnabled.
            TestWorld.Step(30);
            TestWorld.Tap(GUI_2D.Instance.Get<GUI_WelcomePopup>().btn_ok);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_WelcomePopup>() == null, 60));

            // The first story start ends the welcome tutorial.
            RunTests.Start(GUI_2D.Instance.ShowIE<GUI_StartGame_Story>(eTier.tier1, 1), () => GUI_2D.Instance.Get<GUI_StartGame_Story>().OnStart());
            Assert.True(User.Me.IsCompletedTutorial(MenuTutorial.eID.welcome));
            Assert.Equal(MenuTutorial.eID.none, User.Me.ActualTutorialId);
            // A default of -1 lets this assert tell an explicitly stored 0 apart from a missing
            // key.
            Assert.Equal(0, PlayerPrefs.GetInt("ACTT", -1));
        }

        [Fact]
        public void ControlsTutorialStopsTheFirstRunUntilItsOkIsTapped()
        {
            RunTests.Connect();
            // This undoes Connect's forced completion, so the first run shows the controls
            // tutorial.
            User.Me.RemoveTutorial(MenuTutorial.eID.controls);
            GameLogic run = RunTests.Start(GUI_2D.Instance.ShowIE<GUI_StartGame_Story>(eTier.tier1, 1), () => GUI_2D.Instance.Get<GUI_StartGame_Story>().OnStart());

            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_TutorialIngame>() != null, 200));
            Assert.Equal(MenuTutorial.eID.controls, User.Me.ActualTutorialId);
            // Time may pass through a slowdown before it stops, so the wait is for exactly zero.
            Assert.True(TestWorld.StepUntil(() => Time.timeScale == 0, 400));
            // After one more frame, 30 frames at a time scale of 0 must leave the distance
            // unchanged.
            TestWorld.Step();
            float distance = run.Distance;
            TestWorld.Step(30);
            Assert.Equal(distance, run.Distance);

            TestWorld.Tap(GUI_2D.Instance.Get<GUI_TutorialIngame>().btn_ok);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_TutorialIngame>() == null, 200));
            // Tapping ok restores the full time scale, so the car moves on and the distance grows
            // again.
            Assert.Equal(1f, Time.timeScale);
            Assert.True(User.Me.IsCompletedTutorial(MenuTutorial.eID.controls));
            Assert.Equal(MenuTutorial.eID.none, User.Me.ActualTutorialId);
            TestWorld.Step(30);
            Assert.True(run.Distance > distance);
        }

        [Fact]
        public void ControlsTutorialTappedWhileSlowingDownLeavesTheRunAtFullSpeed()
        {
            RunTests.Connect();
            User.Me.RemoveTutorial(MenuTutorial.eID.controls);
            RunTests.Start(GUI_2D.Instance.ShowIE<GUI_StartGame_Story>(eTier.tier1, 1), () => GUI_2D.Instance.Get<GUI_StartGame_Story>().OnStart());

            // The tap lands while the time scale is still below 1, partway through the slowdown.
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_TutorialIngame>() != null && Time.timeScale < 1f, 400));
            TestWorld.Tap(GUI_2D.Instance.Get<GUI_TutorialIngame>().btn_ok);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_TutorialIngame>() == null, 200));
            TestWorld.Step(200);
            // After 200 more frames, time must be back at exactly 1 rather than held at the value
            // it had when the tutorial closed.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void CarSeriesListsTheSeriesOfItsCarAndStartsItsLevel()
        {
            RunTests.Connect();
            // A player who reached the car series (past its unlock stage and the welcome) owns a gun.
            User.Me.SetActualMissionLevel(GameDatas.CARSERIES_UNLOCK_LEVEL.tier, GameDatas.CARSERIES_UNLOCK_LEVEL.levelID + 1);
            User.Me.ForceCompleteTutorial(MenuTutorial.eID.welcome);
            User.Me.Inventory.AddWeapon(2001);
            // The story screen's car series tab.
            GUI_2D gui = GUI_2D.Instance;
            gui.StartCoroutine(gui.ShowIE<GUI_Story>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Story>() != null && gui.Get<GUI_Story>().inputEnabled));
            TestWorld.Tap(gui.Get<GUI_Story>().GetManager.GetTab(1));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Story_CarChaptersPage>() != null && gui.Get<GUI_Story_CarChaptersPage>().inputEnabled));
            // The card is looked up on the car chapters page by its tier value.
            GUI_Story_Tier_Panel card = gui.Get<GUI_Story_CarChaptersPage>().GetPanel((eTier)203);
            Assert.NotNull(card);

            TestWorld.Tap(card.btnBgr);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Story_Tier>() != null, 120));
            TestWorld.Step(30);
            GUI_Story_Level_Panel level = GUI_2D.Instance.Get<GUI_Story_Tier>().storyLevels[0];
            GUI_2D.Instance.StartCoroutine(level.OnStart());
            // Starting the level opens the weapon select first, because the player owns a gun.
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>() != null, 120));

            // The gun chosen, its start screen spends the series' energy and the run is on that level.
            int energy = User.Energy_Story.GetEnergies();
            // The energy is read before Continue, so the comparison below measures only what the
            // start screen spends.
            TestWorld.Step(30);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>().OnContinue());
            // If the start screen never shows, the failure message lists the captured exceptions
            // that mention "Revive".
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_StartGame_Story>() != null, 120), string.Join("\n----\n", TestWorld.Exceptions.FindAll(e => e.Contains("Revive"))));
            // The start screen is shown again for the same tier and level, and its Start handler
            // is run to begin the run.
            GameLogic run = RunTests.Start(GUI_2D.Instance.ShowIE<GUI_StartGame_Story>((eTier)203, 1), () => GUI_2D.Instance.Get<GUI_StartGame_Story>().OnStart());
            Assert.Equal((eTier)203, run.gameMode.tier);
            Assert.Equal(energy - run.gameMode.Energy, User.Energy_Story.GetEnergies());
        }

        [Fact]
        public void PauseStopsTimeResumeGoesOnAndGarageCancelsTheRun()
        {
            RunTests.Connect();
            GameLogic run = RunTests.Start(GUI_2D.Instance.ShowIE<GUI_StartGame_Story>(eTier.tier1, 1), () => GUI_2D.Instance.Get<GUI_StartGame_Story>().OnStart());
            TestWorld.Step(30);

            // The HUD's pause handler is called directly instead of through a tap.
            run.hud.OnPause();
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Pause>() != null, 60));
            Assert.Equal(0f, Time.timeScale);
            float distance = run.Distance;
            TestWorld.Step(30);
            // With the time scale at 0, thirty frames must not move the car.
            Assert.Equal(distance, run.Distance);

            TestWorld.Tap(GUI_2D.Instance.Get<GUI_Pause>().btn_resume);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Pause>() == null, 60));
            Assert.Equal(GameLogic.eState.inprogress, run.State);
            TestWorld.Step(30);
            Assert.True(run.Distance > distance);

            run.hud.OnPause();
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Pause>() != null, 60));
            // The pause screen gets a few frames before the garage tap.
            TestWorld.Step(10);
            TestWorld.Tap(GUI_2D.Instance.Get<GUI_Pause>().btn_garage);
            // Going to the garage ends the run entirely rather than returning to it, and the time
            // scale that the pause set to 0 comes back to 1.
            Assert.True(TestWorld.StepUntil(() => GameLogic.Instance == null, 120));
            Assert.Equal(1f, Time.timeScale);
        }
        [Fact]
        public void ResumingAnEnduranceRunLeavesThePauseButtonWhereTheRunPutIt()
        {
            RunTests.Connect();
            GMEndurance gm = (GMEndurance)MissionSystem.GetLevel(eTier.gm_endurance, GMEndurance.LEVELID_OFFSET + 1);
            GameLogic run = RunTests.Start(GUI_2D.Instance.ShowIE<GUI_Endurance_Info>(gm), () => GUI_2D.Instance.Get<GUI_Endurance_Info>().OnStart(true));
            // The endurance run's HUD only counts once it is active in the hierarchy; the 30
            // frames after that let the pause button reach its place before its position is
            // recorded.
            Assert.True(TestWorld.StepUntil(() => run.hud.gameObject.activeInHierarchy, 300));
            TestWorld.Step(30);
            Vector3 button = run.hud.go_pause.transform.position;

            run.hud.OnPause();
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Pause>() != null, 60));
            TestWorld.Step(10);
            TestWorld.Tap(GUI_2D.Instance.Get<GUI_Pause>().btn_resume);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Pause>() == null && run.State == GameLogic.eState.inprogress, 60));
            // Assert.Equal uses Vector3.Equals, which compares each component exactly, so any
            // shift from the resume fails the test.
            Assert.Equal(button, run.hud.go_pause.transform.position);
        }

        // A story run whose tank is emptied: the car stops and the revive screen offers its options.
        static GameLogic RunOutOfFuel()
        {
            GameLogic run = RunTests.Start(GUI_2D.Instance.ShowIE<GUI_StartGame_Story>(eTier.tier1, 1), () => GUI_2D.Instance.Get<GUI_StartGame_Story>().OnStart());
            run.vehicle._actualFuel = 0;
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Revive>() != null, 300));
            Assert.Equal(GameLogic.eState.endedFuel, run.State);
            TestWorld.Step(30);
            return run;
        }

        static void GiveGold(int amount)
        {
            // The flag is set only by the reward callback, so waiting on it ensures the balance
            // read afterwards already includes the amount.
            bool paid = false;
            User.Me.Inventory.AddReward(new DReward(new Dictionary<DItem, int> { { new DItem(eItemID.gold), amount } }), 0, 0, m => { paid = true; return null; }, null, eRewardType.none);
            Assert.True(TestWorld.StepUntil(() => paid, 300));
        }

        [Fact]
        public void ReviveForGoldSpendsItAndTheRunGoesOnWithFuel()
        {
            RunTests.Connect();
            // The 100 gold is added on top of whatever the new player holds.
            GiveGold(100);
            int gold = User.Me.Inventory.Get(eItemID.gold);
            GameLogic run = RunOutOfFuel();

            // Tapping the gold option spends the gold and refills the tank.
            TestWorld.Tap(GUI_2D.Instance.Get<GUI_Revive>().compGold.btn);
            Assert.True(TestWorld.StepUntil(() => run.State == GameLogic.eState.inprogress, 300));
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.gold) != gold, 300));
            // The wait above means the new balance has arrived; it must be lower by exactly the
            // revive price.
            Assert.Equal(gold - GameLogic.REVIVE_GOLD, User.Me.Inventory.Get(eItemID.gold));
            Assert.Equal(1, run._reviveCount);
            Assert.True(run.vehicle._actualFuel > 0);
            // The revive screen is gone; the run outlasts its countdown.
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Revive>() == null, 60));
            float distance = run.Distance;
            // Going by the comment above, 240 frames are enough to outlast the revive countdown,
            // so the run staying in progress shows the revive held.
            TestWorld.Step(240);
            Assert.Equal(GameLogic.eState.inprogress, run.State);
            Assert.True(run.Distance > distance);
        }

        [Fact]
        public void FirstDeathIsRevivedFreeByTheReviveTutorial()
        {
            RunTests.Connect();
            // With the revive tutorial pending, the revive screen shows the free option and hides
            // the gold one.
            User.Me.RemoveTutorial(MenuTutorial.eID.revive);
            int gold = User.Me.Inventory.Get(eItemID.gold);
            GameLogic run = RunOutOfFuel();
            GUI_Revive revive = GUI_2D.Instance.Get<GUI_Revive>();
            Assert.True(revive.compTut.go.activeSelf);
            Assert.False(revive.compGold.go.activeSelf);
            Assert.True(TestWorld.StepUntil(() => User.Me.ActualTutorialId == MenuTutorial.eID.revive, 120));
            // The countdown waits while the tutorial points at the free option.
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_MenuHighlight>() != null, 60));
            // With no tap for 300 frames, the state must still be endedFuel and the revive screen
            // still open.
            TestWorld.Step(300);
            Assert.Equal(GameLogic.eState.endedFuel, run.State);
            Assert.NotNull(GUI_2D.Instance.Get<GUI_Revive>());

            TestWorld.Tap(revive.compTut.btn);
            Assert.True(TestWorld.StepUntil(() => run.State == GameLogic.eState.inprogress, 300));
            Assert.True(User.Me.IsCompletedTutorial(MenuTutorial.eID.revive));
            // The free revive leaves the gold balance untouched.
            Assert.Equal(gold, User.Me.Inventory.Get(eItemID.gold));
        }

        [Fact]
        public void AStepWhoseScreenIsNotOpenEndsItsTutorialAndARunningOneHoldsOthersBack()
        {
            RunTests.Connect();
            // This starts the welcome and dismisses its popup; the welcome stays the active
            // tutorial, as checked below.
            MenuTutorial.CheckTutorialsAfterLevelUp();
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_WelcomePopup>() != null, 60));
            TestWorld.Step(30);
            TestWorld.Tap(GUI_2D.Instance.Get<GUI_WelcomePopup>().btn_ok);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_WelcomePopup>() == null, 60));

            // While the welcome runs, the out-of-energy tutorial is not started.
            MenuTutorial.Show(MenuTutorial.eID.outOfEnergy);
            TestWorld.Step(10);
            Assert.Equal(MenuTutorial.eID.welcome, User.Me.ActualTutorialId);
            // Its next step points at the main menu's story button; with no main menu the welcome ends.
            MenuTutorial.Show(MenuTutorial.eID.welcome, 1);
            TestWorld.Step(10);
            Assert.Null(GUI_2D.Instance.Get<GUI_MenuHighlight>());
            Assert.True(User.Me.IsCompletedTutorial(MenuTutorial.eID.welcome));
            Assert.Equal(MenuTutorial.eID.none, User.Me.ActualTutorialId);
        }

        [Fact]
        public void ReviveIsRefusedWithoutEnoughGoldOrAVideoAndTheRunEnds()
        {
            RunTests.Connect();
            // A player short of the revive's gold.
            bool spent = false;
            // This consumes gold - REVIVE_GOLD + 1 and leaves REVIVE_GOLD - 1; for example, 150
            // gold with a price of 100 consumes 51 and leaves 99.
            User.Me.Inventory.ConsumeItem(new DReward(new Dictionary<DItem, int> { { new DItem(eItemID.gold), User.Me.Inventory.Get(eItemID.gold) - GameLogic.REVIVE_GOLD + 1 } }), p => { spent = true; return null; }, null, "test");
            Assert.True(TestWorld.StepUntil(() => spent, 300));
            int gold = User.Me.Inventory.Get(eItemID.gold);
            GameLogic run = RunOutOfFuel();
            GUI_Revive revive = GUI_2D.Instance.Get<GUI_Revive>();
            // The gold option shows its disabled look because the balance is one short.
            Assert.True(revive.compGold.goDisabled.activeSelf);

            TestWorld.Tap(revive.compGold.btn);
            // After the refused tap, the state stays endedFuel.
            TestWorld.Step(10);
            Assert.Equal(GameLogic.eState.endedFuel, run.State);
            // The ads stand-in has no video: a warning instead.
            TestWorld.Tap(revive.compVideo.btn);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_InfoPopup>() != null, 60));
            // Closing the warning lets the revive countdown run on to the results screen.
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_InfoPopup>());

            // The countdown runs out and the run ends.
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Results>() != null, 600));
            Assert.Equal(GameLogic.eState.endedFuel, run.State);
            Assert.Equal(0, run._reviveCount);
            // Nothing was revived, so the revive count is zero and the short balance is unchanged.
            Assert.Equal(gold, User.Me.Inventory.Get(eItemID.gold));
        }
        // The story start screen of tier 1 level 1, chosen as a player chooses it, with its missions' rows.
        static GUI_MissionDatas MissionRows()
        {
            // The levels are shared by every test's player: this one has done none of its missions.
            System.Array.Clear(MissionSystem.GetLevel(eTier.tier1, 1).missionParams);
            // OnStartGame opens the story start screen the way choosing the level does, and the 30
            // frames let it build its mission rows.
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnStartGame(MissionSystem.GetLevel(eTier.tier1, 1)));
            TestWorld.Step(30);
            return GUI_2D.Instance.Get<GUI_StartGame_Story>().guiMissionDatas;
        }

        [Fact]
        public void SkippingAnObjectivePaysItsGoldAndCompletesIt()
        {
            RunTests.Connect();
            GiveGold(100);
            int gold = User.Me.Inventory.Get(eItemID.gold);
            GameMode level = MissionSystem.GetLevel(eTier.tier1, 1);
            GUI_MissionDatas rows = MissionRows();
            // Mission 1 is unfinished after MissionRows cleared the level's parameters.
            Assert.False(level.IsMissionFinished(1));

            // Index 1 is the skip button of that same mission's row.
            TestWorld.Tap(rows.btn_skip[1]);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_SkipMission>() != null, 60));
            TestWorld.Step(30);
            TestWorld.Tap(GUI_2D.Instance.Get<GUI_SkipMission>().btn_skip);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_SkipMission>() == null, 120));
            Assert.True(level.IsMissionFinished(1));
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.gold) != gold, 300));
            // The balance drops by exactly the level's skip price.
            Assert.Equal(gold - level.skipPrice, User.Me.Inventory.Get(eItemID.gold));
            // A finished mission's row hides its skip button.
            Assert.False(rows.btn_skip[1].gameObject.activeSelf);
            // The level object is shared between tests, so the completed mission is cleared again
            // before the next test runs.
            System.Array.Clear(level.missionParams);
        }

        [Fact]
        public void SkippingShortOfGoldOffersGoldAndSkipsNothing()
        {
            RunTests.Connect();
            GameMode level = MissionSystem.GetLevel(eTier.tier1, 1);
            bool spent = false;
            // This consumes gold - skipPrice + 1 and leaves skipPrice - 1, one gold short of the
            // skip.
            User.Me.Inventory.ConsumeItem(new DReward(new Dictionary<DItem, int> { { new DItem(eItemID.gold), User.Me.Inventory.Get(eItemID.gold) - level.skipPrice + 1 } }), p => { spent = true; return null; }, null, "test");
            Assert.True(TestWorld.StepUntil(() => spent, 300));
            int gold = User.Me.Inventory.Get(eItemID.gold);
            GUI_MissionDatas rows = MissionRows();

            TestWorld.Tap(rows.btn_skip[1]);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_SkipMission>() != null, 60));
            TestWorld.Step(30);
            TestWorld.Tap(GUI_2D.Instance.Get<GUI_SkipMission>().btn_skip);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_NotEnoughPopup>() != null, 60));
            TestWorld.Step();
            // With gold at skipPrice - 1, the needed count works out to skipPrice - (skipPrice -
            // 1) = 1.
            Assert.Equal(level.skipPrice - gold, GUI_2D.Instance.Get<GUI_NotEnoughPopup>().needCount);
            // The mission is not skipped, and no gold is spent.
            Assert.False(level.IsMissionFinished(1));
            Assert.Equal(gold, User.Me.Inventory.Get(eItemID.gold));
        }
    }
}
