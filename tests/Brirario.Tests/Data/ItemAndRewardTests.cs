/*
 * Checks how item data is found and when two DItems are equal, then DReward sums, differences,
 * products and its string forms. Each test first loads the shipped balance. The Data collection
 * keeps these tests from running in parallel with others in that collection.
 */
using System.Collections.Generic;
using Xunit;

namespace Brirario.Tests.Data
{
    // Item data and equality; reward arithmetic.
    [Collection("Data")]
    public class ItemAndRewardTests
    {
        /// <summary>
        /// Builds a reward by adding each (id, amount) pair as a new DItem of that id.
        /// </summary>
        static DReward R(params (eItemID id, int n)[] items)
        {
            var r = new DReward();
            foreach (var i in items) r.AddItem(new DItem(i.id), i.n);
            return r;
        }

        [Fact]
        public void ItemDataIsFoundAndIdentityIsIdPlusSpecialIds()
        {
            ShippedBalance.Load();
            var socket = ItemDatas.GetDatas<SockettableGeneralItemDatas>(eItemID.modifier_vhc_speedAdd, 1);
            Assert.Equal(5.5f, socket.Value);
            Assert.Equal(eItemCategory.token, new DItem(eItemID.token_vehicle_bronze).Data.Category);
            Assert.True(new DItem(eItemID.coin).IsUserItem());

            // The test expects a and b to compare equal and hash alike even though a has extra
            // arguments after the id. It also expects two items of id 3 with second arguments 2
            // and 0 to differ.
            var a = new DItem(eItemID.token_vehicle_bronze, 0, "A", null, 5);
            var b = new DItem(eItemID.token_vehicle_bronze);
            Assert.True(a == b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(new DItem((eItemID)3, 2) == new DItem((eItemID)3, 0, 20));
            Assert.False(a == null);
        }

        [Fact]
        public void UnknownIdGivesAnEmptyRecord()
        {
            ShippedBalance.Load();
            ItemDatas unknown = ItemDatas.GetDatas(eItemID.warPoint);
            Assert.NotNull(unknown);
            Assert.Equal(eItemCategory.none, unknown.Category);
            Assert.False(unknown.IsUserItem());
        }

        [Fact]
        public void RewardsAddSubtractAndMultiply()
        {
            ShippedBalance.Load();
            DReward r1 = R((eItemID.coin, 100), (eItemID.gold, 5));
            DReward r2 = R((eItemID.coin, 30), (eItemID.token_vehicle_bronze, 2));

            DReward sum = r1 + r2;
            Assert.Equal(130, sum.GetItemAmount(eItemID.coin));
            Assert.Equal(2, sum.GetItemAmount(eItemID.token_vehicle_bronze));
            // The difference is expected to hold only the token, at 2. Coin and gold, where r1 has
            // more, must not appear.
            DReward diff = r2 - r1;
            Assert.Single(diff.Items);
            Assert.Equal(2, diff.GetItemAmount(eItemID.token_vehicle_bronze));
            Assert.Equal(15, (r1 * 3).GetItemAmount(eItemID.gold));
            Assert.Empty((r1 * 0).Items);
            Assert.True(r1.Contains(R((eItemID.coin, 30))));
            Assert.Equal(100, (r1 + null).GetItemAmount(eItemID.coin));
            // This subtracts and keeps negative results: coin becomes 100 − 30 = 70 and the token
            // becomes 0 − 2 = −2.
            r1.AddNegativeReward(r2);
            Assert.Equal(70, r1.GetItemAmount(eItemID.coin));
            Assert.Equal(-2, r1.GetItemAmount(eItemID.token_vehicle_bronze));

            var socketed = new DReward();
            socketed.AddItem(new DItem(eItemID.coin), 50);
            socketed.AddItem(new DItem(eItemID.modifier_vhc_speedAdd, 1), 2);
            // The consume string is expected to negate each amount and the add string to keep it.
            // The socketed item carries its second argument, 1, in both.
            Assert.Equal("0,-50,0,0,0;2401,-2,1,0,0", socketed.GetConsumeItemsStr());
            Assert.Equal("0,50;2401,2,1", socketed.GetAddItemsStr());
        }

        [Fact]
        public void NonPositiveAmountsRemoveItemsAndVehicleLevelsJoinTheVehicle()
        {
            ShippedBalance.Load();
            DReward r = R((eItemID.coin, 100), (eItemID.ammo_rifle, 3));
            // Setting coin to 0 is expected to drop its key, while a negative amount for ammo
            // keeps the key at 0. Adding null and removing an absent item must change nothing,
            // which leaves one entry.
            r.SetItemAmount(new DItem(eItemID.coin), 0);
            r.SetItemAmount(new DItem(eItemID.ammo_rifle), -4);
            Assert.False(r.Items.ContainsKey(new DItem(eItemID.coin)));
            Assert.Equal(0, r.Items[new DItem(eItemID.ammo_rifle)]);
            r.AddItem(null, 5);
            r.RemoveItem(new DItem(eItemID.gold), 1);
            Assert.Single(r.Items);

            var v = new DReward();
            // The armor and evolve level items for vehicle 2 are expected to merge into that
            // vehicle's entry rather than add entries of their own.
            v.AddItem(new DVehicle(2), 1);
            v.AddItem(new DItem(eItemID.vehicleArmorLevel, 2, 1), 1);
            v.AddItem(new DItem(eItemID.vehicleEvolveLevel, 2, 2), 1);
            Assert.Single(v.Items);
            Assert.Equal("2,1,2,1,0,1", v.GetVehicleStr());
        }

        [Fact]
        public void MysteryBoxRewardsKeepTheirOwnAmount()
        {
            ShippedBalance.Load();
            var r = new DReward();
            r.SetItem(eItemID.mysteryBox, 2, 2, 0, 0, 0, 1);
            var first = new List<DItem>(r.Items.Keys)[0];
            var other = new DReward();
            other.SetItem(eItemID.mysteryBox, 2, 9, 0, 0, 0, 1);

            // The box keeps the reward amount of 2 that it was set with.
            Assert.Equal(2, ((DMysteryBox)first).RewardAmount);
            Assert.True(r.Items.ContainsKey(first));
        }
    }
}
