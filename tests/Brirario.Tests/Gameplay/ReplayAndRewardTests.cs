using System.Collections.Generic;
using Brirario.Tests.Guild;
using Brirario.Tests.Start;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gameplay
{
    // A returning player's loot box, a replay from the results, a PvP race's skulls and a guild battle after its card
    // changed, through the program's own screens.
    public class ReplayAndRewardTests
    {
        // The saved inventory is read at Splash, before the balance arrives: the box's row is the one kept from the
        // last balance. The next start reaches the main menu and the store's loot box page opens the box.
        [Fact]
        public void APlayerHoldingALootBoxStartsAgainAndOpensIt()
        {
            NewProcess();
            StartTests.Run(StartTests.ToMainMenu, f => f.Screen == "GUI_2D/GUI_MainMenu" && DailyBonus.isActualBonusClaimed, 3000);
            Player.GarageJobTests.Grant(new DReward(new Dictionary<DItem, int> { { MysteryBoxDatas.GetMysteryBoxData(1), 1 } }));
            // The start's end: the game goes to the background (saved, and what it keeps sent), then quits.
            User.SaveData();
            EngineHost.SendToAll("OnApplicationPause", true);
            TestWorld.StepUntil(() => false, 30);
            NewProcess();
            UserInventory inventory = User.Me.Inventory;
            int coins = inventory.Get(eItemID.coin), tokens = inventory.Get(new DItem(eItemID.token_vehicle_bronze));

            string[] open = { "GUI_2D/GUI_WelcomePopup/btn_ok", "GUI_2D/GUI_MainMenu/btnStore/btn", "GUI_2D/GUI_NewMenuTutorial/btnClose",
                "GUI_2D/GUI_Store/GUI_Store_LootboxPage(Clone)/mysteryScrollList/container/mystery_go_scrollListItem(Clone)/btnOpen/btn" };
            // Box 1 holds 500 coins or two bronze tokens.
            System.Func<bool> paid = () => User.Me.Inventory.Get(eItemID.coin) == coins + 500 || User.Me.Inventory.Get(new DItem(eItemID.token_vehicle_bronze)) == tokens + 2;
            global::Start.FrameStep frame = StartTests.Run(open, f => f.Screen == "GUI_2D/GUI_GetReward" && paid(), 3000, EngineHost.DataFolder);
            Assert.Equal("GUI_2D/GUI_GetReward", frame.Screen);
            Assert.True(paid());
            Assert.Equal(0, User.Me.Inventory.GetMysteryBoxCount(1));
        }

        // What a new process starts without: the balance, asked for when it connects.
        static void NewProcess()
        {
            MysteryBoxDatas.mysteryBoxes.Clear();
            typeof(ServerCommunication).GetField("balanceArrived", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(ServerCommunication.Instance, false);
        }

        // Continue on a story run's results shows the story start screen again, whose Start spends the story energy.
        [Fact]
        public void AStoryRunsContinueStartsAgainThroughTheStoryStartScreen()
        {
            RunTests.Connect();
            GameMode level = MissionSystem.GetLevel(eTier.tier1, 1);
            GameLogic first = RunTests.Start(GUI_2D.Instance.ShowIE<GUI_StartGame_Story>(eTier.tier1, 1), () => GUI_2D.Instance.Get<GUI_StartGame_Story>().OnStart());
            first.vehicle._actualFuel = 0.1f;
            Assert.True(RunTests.Drive(() => GUI_2D.Instance.Get<GUI_Results>() != null));

            ModeStartTests.finger = new global::Start.FrameStep(null, 0);
            ModeStartTests.Tap(() => GUI_2D.Instance.GetActualGUI() is GUI_StartGame_Story, "GUI_2D/GUI_Results/btn_continue");
            int energy = User.Energy_Story.GetEnergies();
            ModeStartTests.Tap(() => GameLogic.Instance != null && GameLogic.Instance != first && GameLogic.Instance.State == GameLogic.eState.inprogress,
                "GUI_2D/GUI_StartGame_Story/btn_start");
            Assert.Same(level, GameLogic.Instance.gameMode);
            Assert.Equal(energy - level.Energy, User.Energy_Story.GetEnergies());
        }

        // GMPvP adds 3 skulls for a won race, 1 for a lost one; they are paid with the race's cash.
        [Fact]
        public void APvpRacePaysItsSkulls()
        {
            GMPvP gm = ModeStartTests.Race();
            int skulls = User.Me.Inventory.Get(eItemID.bounty_skull_1);
            GameLogic.Instance.vehicle._actualFuel = 0.1f;
            Assert.True(RunTests.Drive(() => GUI_2D.Instance.Get<GUI_Results_Pvp>() != null));
            Assert.Contains(gm.skullCount, new[] { GameDatas.PVP_SKULL_REWARD_WINNER, GameDatas.PVP_SKULL_REWARD_LOSER });
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.bounty_skull_1) == skulls + gm.skullCount, 300));
        }

        // The attack popup's card change (car, then gun) goes back to the popup; its attack then fights the server's battle.
        [Fact]
        public void AGuildBattleAfterTheCardChangeStartsFromTheAttackPopup()
        {
            int[] guilds = new int[2];
            for (int i = 0; i < guilds.Length; i++)
            {
                GuildTests.LogIn();
                GuildWarTests.Armed();
                GuildWarEventManager events = GuildWarEventManager.Instance;
                guilds[i] = GuildTests.CreateGuild(GuildTests.UniqueName("Card")).id;
                events.DeclacreWar(guilds[i]);
                Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo != null && events.actualGuildWarEventGuildInfo.GuildID == guilds[i]));
            }
            GUI_2D gui = GUI_2D.Instance;
            try
            {
                GuildWarTests.WarMap(guilds[1]);
                GuildWar_BuildingInfo building = GuildWarManager.Instance.actualGuildWar_buildingInfos.Find(b => b.GuildID == guilds[0]);
                TestWorld.Tap(gui.Get<GUI_GuildWar_Map>().go_buildingSlots2[building.BuildingID - 1].buildingComp);
                Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_GuildWar_BuildingPopup>() != null && gui.Get<GUI_GuildWar_BuildingPopup>().inputEnabled));
                TestWorld.Tap(gui.Get<GUI_GuildWar_BuildingPopup>().defenders[0].btn_attack);
                ModeStartTests.finger = new global::Start.FrameStep(null, 0);
                ModeStartTests.Tap(() => gui.Get<GUI_WeaponSelect_Popup>() != null, "GUI_2D/GUI_GuildWar_AttackPopup/btn_change_battle_card",
                    "GUI_2D/GUI_CarSelect_Popup/btnContinueBig");
                ModeStartTests.Tap(() => gui.Get<GUI_WeaponSelect_Popup>() == null && gui.GetActualGUI() is GUI_GuildWar_AttackPopup,
                    "GUI_2D/GUI_WeaponSelect_Popup/btnContinueBig");
                TestWorld.Step(30);
                Assert.True(GameLogic.Instance == null);
                ModeStartTests.Tap(() => GameLogic.Instance != null && GameLogic.Instance.State == GameLogic.eState.guildintro, "GUI_2D/GUI_GuildWar_AttackPopup/btn_attack");
            }
            finally
            {
                GuildWarTests.LeaveWarMap();
            }
        }
    }
}
