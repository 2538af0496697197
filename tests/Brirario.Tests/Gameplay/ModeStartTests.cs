using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gameplay
{
    // Jobs 7-11: each mode from its card (the start's Scenes) through the car and gun choice to its own start screen,
    // which refuses to start without the mode's energy and with it spends it and starts the run.
    public class ModeStartTests
    {
        // A player past tier-1 stage 7 (every mode unlocked) who owns the first gun and the turret gun.
        static void Player()
        {
            RunTests.Connect();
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

        // A tap as a finger makes it: once the object shows and its screen (and page) take input.
        internal static void Tap(string path)
        {
            Assert.True(TestWorld.StepUntil(() =>
            {
                GameObject target = GameObject.Find(path);
                GUI_Base screen = target != null ? target.GetComponentInParent<GUI_Base>() : null;
                GUI_TabPage page = target != null ? target.GetComponentInParent<GUI_TabPage>() : null;
                return target != null && (screen == null || screen.inputEnabled) && (page == null || page.inputEnabled);
            }, 300), "nothing to tap at " + path);
            EngineHost.Tap(path);
            TestWorld.Step(2);
        }

        // The mode's tip, shown the first time its screen opens (unless another tip has just been shown).
        static void Tip()
        {
            const string close = "GUI_2D/GUI_NewMenuTutorial/btnClose";
            if (TestWorld.StepUntil(() => GameObject.Find(close) != null, 30))
                Tap(close);
        }

        // Start without energy: the out-of-energy popup and no run; then Start with the pool full spends the mode's energy.
        static GameLogic StartSpending(string start, EnergySystem energy, GameMode gm)
        {
            energy.ConsumeEnergy(energy.GetEnergies());
            Tap(start);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_OutOfEnergy_Popup>() != null, 60));
            Assert.Null(GameLogic.Instance);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_OutOfEnergy_Popup>());
            energy.RefillEnergies();
            int full = energy.GetEnergies();
            Tap(start);
            Assert.True(TestWorld.StepUntil(() => GameLogic.Instance != null && GameLogic.Instance.State == GameLogic.eState.inprogress, 300));
            Assert.Same(gm, GameLogic.Instance.gameMode);
            Assert.Equal(full - gm.Energy, energy.GetEnergies());
            return GameLogic.Instance;
        }

        [Fact]
        public void EnduranceCardOffersEveryCarTierAndItsInfoScreenSpendsEnduranceEnergy()
        {
            Player();
            GMEndurance gm = (GMEndurance)MissionSystem.GetLevel(eTier.gm_endurance, GMEndurance.LEVELID_OFFSET + 1);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Endurance>());
            Tip();
            Tap("GUI_2D/GUI_Endurance/scrollList/container/pEndurancePanel(Clone)/btnBgr");
            Tap("GUI_2D/GUI_CarSelect_Popup/btnContinueBig");
            Tap("GUI_2D/GUI_WeaponSelect_Popup/btnContinueBig");
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.GetActualGUI() is GUI_Endurance_Info));
            StartSpending("GUI_2D/GUI_Endurance_Info/btnJoinAndPlay", User.Energy_Endurance, gm);
        }

        [Fact]
        public void ChallengeCardShowsItsRewardsAndItsStartPageSpendsChallengeEnergy()
        {
            Player();
            GMChallenge gm = (GMChallenge)MissionSystem.GetLevel(eTier.gm_challenge, GMChallenge.LEVELID_OFFSET + 1);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Events>(1));
            Tip();
            Tap("GUI_2D/GUI_Events/GUI_Challenge(Clone)/scrollList/container/pChallengePanel(Clone)/btnBgr");
            Tap("GUI_2D/GUI_CarSelect_Popup/btnContinueBig");
            Tap("GUI_2D/GUI_WeaponSelect_Popup/btnContinueBig");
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
            Tip();
            Tap("GUI_2D/GUI_Events/GUI_Turret(Clone)/scrollList/container/pStoryLevel(Clone)/btnBgr");
            Tap("GUI_2D/GUI_WeaponSelect_Popup/btnContinueBig");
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
            TestWorld.Step(10);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_PVP>());
            Tip();
            Tap("GUI_2D/GUI_PVP/GUI_PVP_ArenaListPage(Clone)/pvpPanel0/btnBgr");
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.GetActualGUI() is GUI_PVP_ArenaInfo));
            GMPvP gm = PvPManager.gameMode;
            Assert.Same(td, gm.tournamentData);
            Assert.Empty(TestWorld.Exceptions);

            const string start = "GUI_2D/GUI_PVP_ArenaInfo/GUI_PVP_ArenaInfo_RacePage(Clone)/btnStart";
            User.Energy_PVP.ConsumeEnergy(User.Energy_PVP.GetEnergies());
            Tap(start);
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_OutOfEnergy_Popup>() != null, 60));
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_OutOfEnergy_Popup>());
            User.Energy_PVP.RefillEnergies();
            int full = User.Energy_PVP.GetEnergies();
            // Start does nothing until the opponent has loaded.
            Assert.True(TestWorld.StepUntil(() => { Tap(start); return GUI_2D.Instance.Get<GUI_CarSelect_Popup>() != null; }));
            Tap("GUI_2D/GUI_CarSelect_Popup/btnContinueBig");
            Tap("GUI_2D/GUI_WeaponSelect_Popup/btnContinueBig");
            Assert.True(TestWorld.StepUntil(() => GameLogic.Instance != null && GameLogic.Instance.State == GameLogic.eState.inprogress, 300));
            Assert.Same(gm, GameLogic.Instance.gameMode);
            Assert.Equal(full - gm.Energy, User.Energy_PVP.GetEnergies());
            return gm;
        }

        // The main menu takes taps again after a mode's screen over it closes; explore's screen stays after Start.
        [Fact]
        public void MainMenuTakesTapsAfterAModeScreenClosesAndExpeditionStartKeepsItsScreen()
        {
            Player();
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_MainMenu>());
            Tap("GUI_2D/GUI_DailyBonus/goRewardAvailable/btn_claim");
            Tap("GUI_2D/GUI_GetReward/btn_ok");
            Tap("GUI_2D/GUI_WhatsNew/btnClose");
            Tap("GUI_2D/GUI_MainMenu/btnTournament/btn");
            Tip();
            Tap("GUI_2D/GUI_Endurance/btnClose");
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.GetActualGUI() is GUI_MainMenu));

            Tap("GUI_2D/GUI_MainMenu/btnExplore/btn");
            Tip();
            Tap("GUI_2D/GUI_Events/GUI_Scavenge(Clone)/scrollList/container/pScavengePanel(Clone)/btnBgr");
            Tap("GUI_2D/GUI_Events/GUI_ScavengeStart_Popup(Clone)/btnStart");
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Scavenge_Progress>() != null));
            Assert.NotNull(User.Me.GetTimerSaveData(eTimerType.explore));
            TestWorld.Step(30);
            Assert.IsType<GUI_Events>(GUI_2D.Instance.GetActualGUI());
        }
    }
}
