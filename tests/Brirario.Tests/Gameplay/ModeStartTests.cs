using System;
using System.Collections.Generic;
using Start;
using Xunit;

namespace Brirario.Tests.Gameplay
{
    // Jobs 7-11: each mode from its card (the start's Scenes) through the car and gun choice to its own start screen,
    // which refuses to start without the mode's energy and with it spends it and starts the run.
    public class ModeStartTests
    {
        // The start's touchscreen for this test's taps.
        internal static FrameStep finger;

        // A player past tier-1 stage 7 (every mode unlocked) who owns the first gun and the turret gun.
        static void Player()
        {
            RunTests.Connect();
            finger = new FrameStep(null, 0);
            User.Me.SetActualMissionLevel(eTier.tier1, 8);
            // Past the welcome, explore's tutorial and the privacy question.
            User.Me.ForceCompleteTutorial(MenuTutorial.eID.welcome);
            User.Me.ForceCompleteTutorial(MenuTutorial.eID.showGameModeExplore);
            User.Me.GDPR_consent = 1;
            DReward gun = new DReward();
            gun.AddItem(new DWeapon(2001, 0, 0, 0, new Dictionary<int, DSocketable>()), 1);
            gun.AddItem(new DWeapon(2011, 0, 0, 0, new Dictionary<int, DSocketable>()), 1);
            User.Me.Inventory.AddReward(gun, 0, 0, null, null, eRewardType.GamelogicReward);
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.HasWeapon(2001) && User.Me.Inventory.HasWeapon(2011)));
        }

        // Taps as the start's touchscreen makes them (each waits, as a finger does, until its object shows on the screen on
        // top and that screen has taken input for half a second), frames going on until the condition holds.
        internal static void Tap(Func<bool> until, params string[] paths)
        {
            foreach (string path in paths)
                finger.Tap(path);
            Assert.True(Gui.MyGuildTests.Until(finger, until), "taps at " + string.Join(", ", paths));
        }

        // The mode's tip, shown the first time its screen opens (unless another tip has just been shown): its close
        // waits with the other taps until it shows.
        const string Tip = "GUI_2D/GUI_NewMenuTutorial/btnClose";

        // Start without energy: the out-of-energy popup and no run; the pool filled again. Answers the full pool.
        static int Refused(string start, EnergySystem energy)
        {
            energy.ConsumeEnergy(energy.GetEnergies());
            Tap(() => GUI_2D.Instance.Get<GUI_OutOfEnergy_Popup>() != null, start);
            Assert.Null(GameLogic.Instance);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_OutOfEnergy_Popup>());
            energy.RefillEnergies();
            return energy.GetEnergies();
        }

        // The taps, then the run under way on the mode's level, the mode's energy spent from the full pool.
        static GameLogic Started(EnergySystem energy, GameMode gm, int full, params string[] taps)
        {
            Tap(() => GameLogic.Instance != null && GameLogic.Instance.State == GameLogic.eState.inprogress, taps);
            Assert.Same(gm, GameLogic.Instance.gameMode);
            Assert.Equal(full - gm.Energy, energy.GetEnergies());
            return GameLogic.Instance;
        }

        // Start refused without energy; then Start with the pool full spends the mode's energy.
        static GameLogic StartSpending(string start, EnergySystem energy, GameMode gm)
        {
            return Started(energy, gm, Refused(start, energy), start);
        }

        // One more tap queued, for a condition that taps again until what it waits for shows.
        static bool Tapped(string path)
        {
            finger.Tap(path);
            return false;
        }

        [Fact]
        public void EnduranceCardOffersEveryCarTierAndItsInfoScreenSpendsEnduranceEnergy()
        {
            Player();
            GMEndurance gm = (GMEndurance)MissionSystem.GetLevel(eTier.gm_endurance, GMEndurance.LEVELID_OFFSET + 1);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Endurance>());
            Tap(() => GUI_2D.Instance.GetActualGUI() is GUI_Endurance_Info, Tip, "GUI_2D/GUI_Endurance/scrollList/container/pEndurancePanel(Clone)/btnBgr",
                "GUI_2D/GUI_CarSelect_Popup/btnContinueBig", "GUI_2D/GUI_WeaponSelect_Popup/btnContinueBig");
            StartSpending("GUI_2D/GUI_Endurance_Info/btnJoinAndPlay", User.Energy_Endurance, gm);
        }

        [Fact]
        public void ChallengeCardShowsItsRewardsAndItsStartPageSpendsChallengeEnergy()
        {
            Player();
            GMChallenge gm = (GMChallenge)MissionSystem.GetLevel(eTier.gm_challenge, GMChallenge.LEVELID_OFFSET + 1);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Events>(1));
            Tap(() => GUI_2D.Instance.Get<GUI_StartGame_Challenge>() != null, Tip, "GUI_2D/GUI_Events/GUI_Challenge(Clone)/scrollList/container/pChallengePanel(Clone)/btnBgr",
                "GUI_2D/GUI_CarSelect_Popup/btnContinueBig", "GUI_2D/GUI_WeaponSelect_Popup/btnContinueBig");
            StartSpending("GUI_2D/GUI_Events/GUI_StartGame_Challenge(Clone)/btn_start", User.Energy_Challenge, gm);
        }

        // The turret level has no road pattern (content): the car stays put with its turret gun and burns no fuel (the
        // mode has none), so the run goes on until the road's turret_finish.
        [Fact]
        public void TurretStartPageSpendsTurretEnergyAndTheRunGoesOnWithItsGun()
        {
            Player();
            GMTurret gm = (GMTurret)MissionSystem.GetLevel(eTier.gm_turret, 40001);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Events>(0));
            Tap(() => GUI_2D.Instance.Get<GUI_StartGame_Turret>() != null, Tip, "GUI_2D/GUI_Events/GUI_Turret(Clone)/scrollList/container/pStoryLevel(Clone)/btnBgr",
                "GUI_2D/GUI_WeaponSelect_Popup/btnContinueBig");
            GameLogic run = StartSpending("GUI_2D/GUI_Events/GUI_StartGame_Turret(Clone)/btn_start", User.Energy_Turret, gm);
            TestWorld.Step(30);
            Assert.IsType<WeaponTurretArena>(run.vehicle.GetEquipedWeapon());
            float fuel = run.vehicle._actualFuel;
            TestWorld.Step(60);
            Assert.Equal(fuel, run.vehicle._actualFuel);
            Assert.Equal(GameLogic.eState.inprogress, run.State);
            Assert.Empty(TestWorld.Exceptions);
        }

        [Fact]
        public void ArenaCardsRaceTheLoadedOpponentAndTheRaceSpendsPvpEnergy()
        {
            Race();
        }

        // The arena's first card, its race page's Start and the car and gun: the race under way.
        internal static GMPvP Race()
        {
            Player();
            PVPTournamentData td = PvPManager.GetTournamentData(1);
            // A recorded run of each of the tournament's mission types to race.
            foreach (Mission_PVP mission in td.Missions)
                PvPManager.SendMyLastScore(td.ID, mission.type, 100f, User.Me.Vehicle, User.Me.Weapon, User.Me.Parts, User.Me.AvatarID, 0, "{}");
            Assert.True(TestWorld.StepUntil(() => TestWorld.Replies.FindAll(r => r == "GAME_PVP_SendScore").Count == td.Missions.Count));
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_PVP>());
            Tap(() => GUI_2D.Instance.GetActualGUI() is GUI_PVP_ArenaInfo, Tip, "GUI_2D/GUI_PVP/GUI_PVP_ArenaListPage(Clone)/pvpPanel0/btnBgr");
            GMPvP gm = PvPManager.gameMode;
            Assert.Same(td, gm.tournamentData);
            Assert.Empty(TestWorld.Exceptions);

            const string start = "GUI_2D/GUI_PVP_ArenaInfo/GUI_PVP_ArenaInfo_RacePage(Clone)/btnStart";
            int full = Refused(start, User.Energy_PVP);
            // Start does nothing until the opponent has loaded: tapped again each second until the car choice shows.
            int frame = 0;
            Tap(() => GUI_2D.Instance.Get<GUI_CarSelect_Popup>() != null || frame++ % 30 == 0 && Tapped(start));
            Started(User.Energy_PVP, gm, full, "GUI_2D/GUI_CarSelect_Popup/btnContinueBig", "GUI_2D/GUI_WeaponSelect_Popup/btnContinueBig");
            return gm;
        }

        // The main menu takes taps again after a mode's screen over it closes; explore's screen stays after Start.
        [Fact]
        public void MainMenuTakesTapsAfterAModeScreenClosesAndExpeditionStartKeepsItsScreen()
        {
            Player();
            // Past the endurance and turret tutorials too, whose highlights on the main menu would take its taps.
            User.Me.ForceCompleteTutorial(MenuTutorial.eID.showGameModeEndurance);
            User.Me.ForceCompleteTutorial(MenuTutorial.eID.showGameModeTurret);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_MainMenu>());
            Tap(() => GUI_2D.Instance.Get<GUI_Endurance>() != null, "GUI_2D/GUI_DailyBonus/goRewardAvailable/btn_claim", "GUI_2D/GUI_GetReward/btn_ok",
                "GUI_2D/GUI_WhatsNew/btnClose", "GUI_2D/GUI_MainMenu/btnTournament/btn");
            Tap(() => GUI_2D.Instance.GetActualGUI() is GUI_MainMenu, Tip, "GUI_2D/GUI_Endurance/btnClose");

            Tap(() => GUI_2D.Instance.Get<GUI_Scavenge_Progress>() != null, "GUI_2D/GUI_MainMenu/btnExplore/btn", Tip,
                "GUI_2D/GUI_Events/GUI_Scavenge(Clone)/scrollList/container/pScavengePanel(Clone)/btnBgr", "GUI_2D/GUI_Events/GUI_ScavengeStart_Popup(Clone)/btnStart");
            Assert.NotNull(User.Me.GetTimerSaveData(eTimerType.explore));
            TestWorld.Step(30);
            Assert.IsType<GUI_Events>(GUI_2D.Instance.GetActualGUI());
        }
    }
}
