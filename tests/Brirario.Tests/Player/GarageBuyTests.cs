using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Brirario.Tests.Player
{
    // G13 and G18 from the garage's lists, in the start's garage scene with its touchscreen: a car or gun not owned is
    // chosen by a tap on its card and bought with its buy menu's button, paid on the server, and arrives when its timer
    // runs out.
    public class GarageBuyTests
    {
        /// <summary>The player back in the start's garage scene (age, avatar and intro behind, a first visit of the garage
        /// and weapons pages), which reopens the top bar's page the player left; the start's touchscreen for the taps.</summary>
        internal static global::Start.FrameStep Garage(GUI_TopBar.eIndex page)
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
            return new global::Start.FrameStep(null, 0);
        }

        /// <summary>Frames with the taps made as the start makes them, until the condition holds.</summary>
        internal static bool Until(global::Start.FrameStep taps, Func<bool> condition, int frames = 600)
        {
            for (int i = 0; i < frames && !condition(); i++)
            {
                taps.Update(1f / 30f);
                System.Threading.Thread.Sleep(2);
            }
            return condition();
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
            global::Start.FrameStep taps = Garage(GUI_TopBar.eIndex.garage);
            const string garage = "GUI_2D/GUI_Inventory2/GUI_Garage(Clone)/";
            taps.Tap("GUI_2D/GUI_NewMenuTutorial/btnClose");
            taps.Tap(garage + "GUI_Garage_CarSelection(Clone)/scrollList/container/GUI_BattleCard_Vehicle(Clone)");
            taps.Tap(garage + "GUI_Garage_BuyCar(Clone)/btn_buy/btn");
            Assert.True(Until(taps, () => User.GetTimerSaveData(eTimerType.car, car.vehicleID) != null));
            // The amounts left are the server's answer to the purchase.
            foreach (KeyValuePair<DItem, int> item in car.Requirement.Items)
                Assert.Equal(0, User.Me.Inventory.Get(item.Key.ItemID));
            Assert.False(User.Me.Inventory.HasVehicle(car.vehicleID));

            // The timer runs out: the car arrives and is chosen; the timer ends once its popups are closed.
            User.DEBUG_TimeTravel(TimeSpan.FromSeconds(car.timer + 1));
            taps.Tap("GUI_2D/GUI_Buy_Car/btn_ok");
            taps.Tap("GUI_2D/GUI_GetReward/btn_ok");
            Assert.True(Until(taps, () => User.Me.Inventory.HasVehicle(car.vehicleID) && User.GetTimerSaveData(eTimerType.car) == null));
            Assert.Equal(car.vehicleID, User.Me.SelectedVehicle);

            Server.ServerJobTests.Connected(User.Me.ID);
            Assert.True(User.Me.Inventory.HasVehicle(car.vehicleID));
        }
    }
}
