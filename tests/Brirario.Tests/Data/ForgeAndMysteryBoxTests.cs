/*
 * Tests token forging and mystery boxes against the shipped balance. A forge recipe is looked up
 * from a forge timer record or by item and tier, and the same recipe object is also found from its
 * target item. The last test loads its own box text straight into MysteryBoxDatas and reloads the
 * shipped balance at its end, since tests in the "Data" collection share those tables.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Brirario.Tests.Data
{
    // Forging tokens; mystery boxes.
    [Collection("Data")]
    public class ForgeAndMysteryBoxTests
    {
        [Fact]
        public void BronzeForgesIntoSilverWithPriceAndTime()
        {
            ShippedBalance.Load();
            var timer = new TimerSaveData(eTimerType.forge, (int)eTokenConvertType.vehicle_bronze_to_silver, 0, 3600, DateTime.Now.Ticks);
            IForgeableItem bronze = ItemDatas.GetForgeableItem(timer);

            Assert.Equal(10, bronze.GetConvertFrom().GetItemAmount(eItemID.token_vehicle_bronze));
            Assert.Equal(1, bronze.GetConvertTo().GetItemAmount(eItemID.token_vehicle_silver));
            Assert.Equal(500, bronze.GetPriceCoin());
            Assert.Equal(3600, bronze.GetTimeToForge());
            Assert.Equal(5, bronze.GetGoldPriceToForge());
            Assert.True(bronze.IsForgeable());
            // The lookup by target item must return the very object found from the timer, not an
            // equal copy.
            Assert.Same(bronze, ItemDatas.GetForgeableItemByToItem(new DItem(eItemID.token_vehicle_silver)));

            var socket = ItemDatas.GetForgeableItem(eItemID.modifier_vhc_speedAdd, 1);
            Assert.Equal(3, socket.GetConvertFrom().GetItemAmount(eItemID.modifier_vhc_speedAdd));
            Assert.True(socket.IsForgeable());
        }

        [Fact]
        public void LastTierIsNotForgeable()
        {
            ShippedBalance.Load();
            // Gold is the top vehicle token and tier 2 the top modifier tier here, so neither has
            // a next item to forge into.
            Assert.False(ItemDatas.GetForgeableItem(eItemID.token_vehicle_gold, 0).IsForgeable());
            Assert.False(ItemDatas.GetForgeableItem(eItemID.modifier_vhc_speedAdd, 2).IsForgeable());
        }

        [Fact]
        public void BoxesLoadAndRollByWeight()
        {
            ShippedBalance.Load();
            DMysteryBox box = MysteryBoxDatas.GetMysteryBoxData(2);
            Assert.Equal(DMysteryBox.eType.l_box, box.Type);
            Assert.Equal(120, box.Price.GetItemAmount(eItemID.gold));
            Assert.Equal(3, box.Items.Count);
            // The last argument asks xUnit to compare to 3 decimal places, which absorbs float
            // rounding in the weight share.
            Assert.Equal(0.7f, box.GetItemChance(eItemID.token_vehicle_bronze), 3);
            Assert.Equal(0f, box.GetItemChance(eItemID.coin));
            Assert.Equal(eItemID.token_vehicle_silver, box.GetShowCase(2).Item.ItemID);

            // weight 0 is never drawn, whatever the draw
            for (int i = 0; i < 50; i++)
                Assert.Equal(0, box.GetRandomReward().GetItemAmount(eItemID.gold));

            // Create gives a separate box object with id 2 and reward amount 4, so setting the
            // amount does not alter the table's box.
            DItem clone = DItem.Create(eItemID.mysteryBox, 2, 4, 0);
            Assert.Equal(4, ((DMysteryBox)clone).RewardAmount);
            Assert.NotSame(box, clone);
        }

        [Fact]
        public void BadBoxRecordsAreSkipped()
        {
            // Row 6 is too short and is dropped. Of the three item rows only the first counts for
            // box 5: the second names box 9 and the third is short. So box 5 holds one item, and
            // its roll gives 7 coins.
            Assert.True(MysteryBoxDatas.LoadMysteryBoxDatas(
                "5#B#d#i#10#99#0#1#1#0#1;6#short;|5#0#7#0#0#100#0#0;9#0#1#0#0#1#0#0;5#1#2;"));
            DMysteryBox box = MysteryBoxDatas.GetMysteryBoxData(5);
            Assert.Equal(DMysteryBox.eType.none, box.Type);
            Assert.Single(box.Items);
            Assert.Equal(7, box.GetRandomReward().GetItemAmount(eItemID.coin));
            Assert.Null(MysteryBoxDatas.GetMysteryBoxData(6));
            // A failed load returns false and keeps the boxes from the previous load, as box 5
            // shows next.
            Assert.False(MysteryBoxDatas.LoadMysteryBoxDatas("no sections"));
            Assert.NotNull(MysteryBoxDatas.GetMysteryBoxData(5));
            ShippedBalance.Load();
        }
    }
}
