using System.Collections;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Player
{
    // G12-G20, G28-G29 as far as the player's inventory and prices go: what a screen's button runs, paid from the
    // player's own amounts, refused when they fall short, and kept by the server.
    public class GarageJobTests
    {
        static UserInventory Inventory
        {
            get { return User.Me.Inventory; }
        }

        static DReward Of(eItemID item, int amount)
        {
            DReward reward = new DReward();
            reward.AddItem(new DItem(item), amount);
            return reward;
        }

        /// <summary>Spends what the player holds of an item down to the amount left.</summary>
        static void SpendDownTo(eItemID item, int left)
        {
            bool paid = false;
            Inventory.ConsumeItem(Of(item, Inventory.Get(item) - left), p => Done(() => paid = true), null, "test");
            Assert.True(TestWorld.StepUntil(() => paid));
        }

        static IEnumerator Done(System.Action done)
        {
            done();
            yield break;
        }

        /// <summary>Grants a reward as the server grants it and waits for the new amounts.</summary>
        static void Grant(DReward reward)
        {
            bool granted = false;
            Inventory.AddReward(reward, 0, 0, p => Done(() => granted = true), null, eRewardType.GamelogicReward);
            Assert.True(TestWorld.StepUntil(() => granted));
        }

        [Fact]
        public void AFuelUpgradeIsPaidFromThePlayersItemsAndRefusedWhenTheyFallShort()
        {
            ProgressJobTests.NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            DVehicle car = User.Me.Vehicle;
            DReward price = car.Data.GetFuelUpgradeRequirement(car.evolveLevel)[1];
            Grant(price);
            int coins = Inventory.Get(eItemID.coin), tokens = Inventory.Get(eItemID.token_vehicle_upgrade_bronze);
            int prestige = Inventory.Get(eItemID.prestigePoint);
            GUI_Upgrade_Component fuel = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.car_fuel, gui.transform);
            TestWorld.Step();

            // Locked until the first level is done.
            gui.StartCoroutine(fuel.OnUpgrade());
            TestWorld.Step(10);
            Assert.Equal(0, User.Me.Vehicle.fuelLevel);

            User.Me.ActualMissionLevel[eTier.tier1] = 2;
            fuel.Refresh();
            gui.StartCoroutine(fuel.OnUpgrade());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Upgrade_Completed>() != null && gui.Get<GUI_Upgrade_Completed>().inputEnabled));
            EngineHost.Tap(ProgressJobTests.Path(gui.Get<GUI_Upgrade_Completed>().btn_continue));
            Assert.True(TestWorld.StepUntil(() => !GUI_Upgrade_Component.UpgradeLogic.isUpgradeInProgress));
            Assert.Equal(1, User.Me.Vehicle.fuelLevel);
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.prestigePoint) == prestige + car.Data.GetFuelUpgradePrestigePoint(car.evolveLevel, 1)));
            Assert.Equal(coins - price.GetItemAmount(eItemID.coin), Inventory.Get(eItemID.coin));
            Assert.Equal(tokens - price.GetItemAmount(eItemID.token_vehicle_upgrade_bronze), Inventory.Get(eItemID.token_vehicle_upgrade_bronze));

            // Short of coins: the not-enough-cash popup, nothing paid.
            DReward next = car.Data.GetFuelUpgradeRequirement(car.evolveLevel)[2];
            Grant(next);
            SpendDownTo(eItemID.coin, next.GetItemAmount(eItemID.coin) - 1);
            gui.StartCoroutine(fuel.OnUpgrade());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughCashPopup>() != null));
            Assert.Equal(1, User.Me.Vehicle.fuelLevel);
            Assert.Equal(next.GetItemAmount(eItemID.coin) - 1, Inventory.Get(eItemID.coin));

            // The server kept the new level.
            Server.ServerJobTests.Connected(User.Me.ID);
            Assert.Equal(1, User.Me.Inventory.GetVehicle(car.VehicleID).fuelLevel);
        }
    }
}
