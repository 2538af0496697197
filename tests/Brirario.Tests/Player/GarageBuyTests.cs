using System;
using System.Collections.Generic;
using Brirario.Tests.Gameplay;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Brirario.Tests.Player
{
    // A car bought from the garage's car list, in the start's garage scene with its touchscreen: a car not owned is chosen by a
    // tap on its card and bought with its buy menu's button, paid on the server, and arrives when its timer runs out.
    public class GarageBuyTests
    {
        /// <summary>The player back in the start's garage scene (age, avatar and intro behind, a first visit of the garage
        /// and weapons pages), which reopens the top bar's page the player left; a new finger for the start's touchscreen.</summary>
        internal static void Garage(GUI_TopBar.eIndex page)
        {
            // What was made so far stands as the first scene, which the garage scene replaces (the GUI root stays).
            global::Start.Scenes.Register();
            EngineHost.RegisterScene(0, "Splash", null);
            SceneManager.LoadScene(0);
            TestWorld.Step();
            User.Me.Age = 18;
            User.IsAvatarSet = true;
            PlayerPrefs.SetInt("WasIntroPlayed", 1);
            GUI_Garage.isFirstVisit = GUI_Weapons.isFirstVisit = true;
            GUI_TopBar.lastSelected = page;
            SceneManager.LoadScene("Garage");
            ModeStartTests.finger = new global::Start.FrameStep(null, 0);
        }

        [Fact]
        public void ACarNotOwnedIsBoughtFromItsCardPaidOnTheServerAndArrivesChosenWhenItsTimerRunsOut()
        {
            ProgressJobTests.NewPlayer();
            // Every player holds car 2; car 1 is bought, with exactly its price.
            VehicleDatas car = VehicleDatas.GetVehicleDatas(1);
            Assert.False(User.Me.Inventory.HasVehicle(car.vehicleID));
            foreach (KeyValuePair<DItem, int> item in car.Requirement.Items)
                GarageJobTests.Hold(item.Key.ItemID, item.Value);
            Garage(GUI_TopBar.eIndex.garage);
            const string garage = "GUI_2D/GUI_Inventory2/GUI_Garage(Clone)/";
            ModeStartTests.Tap(() => User.GetTimerSaveData(eTimerType.car, car.vehicleID) != null, "GUI_2D/GUI_NewMenuTutorial/btnClose",
                garage + "GUI_Garage_CarSelection(Clone)/scrollList/container/GUI_BattleCard_Vehicle(Clone)", garage + "GUI_Garage_BuyCar(Clone)/btn_buy/btn");
            // The amounts left are the server's answer to the purchase.
            foreach (KeyValuePair<DItem, int> item in car.Requirement.Items)
                Assert.Equal(0, User.Me.Inventory.Get(item.Key.ItemID));
            Assert.False(User.Me.Inventory.HasVehicle(car.vehicleID));

            // The timer runs out: the car arrives and is chosen; the timer ends once its popups are closed.
            User.DEBUG_TimeTravel(TimeSpan.FromSeconds(car.timer + 1));
            ModeStartTests.Tap(() => User.Me.Inventory.HasVehicle(car.vehicleID) && User.GetTimerSaveData(eTimerType.car) == null,
                "GUI_2D/GUI_Buy_Car/btn_ok", "GUI_2D/GUI_GetReward/btn_ok");
            Assert.Equal(car.vehicleID, User.Me.SelectedVehicle);

            Server.ServerJobTests.Connected(User.Me.ID);
            Assert.True(User.Me.Inventory.HasVehicle(car.vehicleID));
        }
    }
}
