/*
 * Tests store data (bundles, IAP packs) and live-ops events at one fixed moment. The shipped
 * balance is loaded with that moment, so availability and durations are judged against it. Two
 * tests load their own bundle or live-ops text, which replaces the shared "Data" collection
 * tables, and reload the shipped balance at their end.
 */
using System;
using Xunit;

namespace Brirario.Tests.Data
{
    // Bundles, special offers, IAP data; live-ops events.
    [Collection("Data")]
    public class StoreAndLiveOpsTests
    {
        /// <summary>
        /// This matches the default moment of ShippedBalance.Load(), so these tests see the same
        /// live-ops state as the other data tests.
        /// </summary>
        static readonly DateTime Now = new DateTime(2030, 1, 1, 12, 0, 0);

        [Fact]
        public void BundlesCarrySaleVipTierAndRewards()
        {
            ShippedBalance.Load(Now);
            DBundle b = BundleDatas.GetBundleData(11);
            Assert.Equal(50f, b.Sale);
            Assert.Equal(eIAP.bundle_tier_5, b.IAP);
            Assert.Equal(5, b.VipTier);
            Assert.True(b.IsAvailable(Now));
            Assert.True(b.IsAvailableInStore());
            Assert.Equal(14f, b.GetVipPoint(10, 110));
            Assert.Equal(5, b.Reward.GetItemAmount(eItemID.token_vehicle_bronze));
            Assert.Equal("2,1,2,1,0,0", b.Reward.GetVehicleStr());
            Assert.Equal(0, BundleDatas.GetStarterBoxData().SpecialID);

            DIAP pack = IAPDatas.GetIAPData(eIAP.coin_pack_2);
            Assert.Equal(225000, pack.GetRewardByMul(50).GetItemAmount(eItemID.coin));
            // A lookup by value of 200000 coins picks coin_pack_3.
            Assert.Equal(eIAP.coin_pack_3, IAPDatas.GetIAPDataByValue(eItemID.coin, 200000).IapID);
        }

        [Fact]
        public void WrongLengthBundleRowsAreIgnoredAndLiveOpsCanOpenABundle()
        {
            // Row 8 is too short and is ignored. The item rows give bundle 7 its 100 coins, while
            // the row for bundle 9 and the short row "7#1" add nothing to it.
            Assert.True(BundleDatas.LoadBundleDatas("7#B#d#35#0#1#0#0#0#1;8#short|7#0#100#0#0#0;9#0#1#0#0#0;7#1"));
            Assert.Single(BundleDatas.bundles);
            DBundle b = BundleDatas.GetBundleData(7);
            Assert.Equal(100, b.Reward.GetItemAmount(eItemID.coin));
            Assert.False(b.IsAvailable(Now));

            // A live-ops row naming 7 and ending the day after Now makes the same bundle object
            // available without reloading the bundles.
            LiveOpsDatas.LoadBalance("4#7#0#0#0#0#0#2030-01-02 00:00:00#1", Now);
            Assert.True(b.IsAvailable(Now));
            ShippedBalance.Load(Now);
        }

        [Fact]
        public void LiveOpsSetSaleFlagsAndDurations()
        {
            // Against Now, 12:00 on 1 Jan 2030: the first row runs 11:00 to 13:30, so it is active
            // with 1:30 left. The October row has not started yet. The last two rows have no
            // start. The last row's final field 0 switches it off.
            LiveOpsDatas.LoadBalance(
                "28#0#0#0#0#0#2030-01-01 11:00:00#2030-01-01 13:30:00#1;" +
                "9#0#0#0#0#0#2030-10-31 00:00:00#2030-11-01 00:00:00#1;" +
                "24#0#0#0#0#0#0#2030-01-05 00:00:00#1;" +
                "25#0#0#0#0#0#0#2030-01-05 00:00:00#0", Now);

            Assert.True(GameDatas.holidayContentsEnabled.isSale50);
            Assert.Equal("01:30:00", LiveOpsDatas.GetDuration(LiveOpsDatas.eType.sale_50, Now));
            Assert.False(GameDatas.holidayContentsEnabled.isHalloween);
            Assert.True(GameDatas.holidayContentsEnabled.isSale10);   // start "0": no start bound
            Assert.False(GameDatas.holidayContentsEnabled.isSale20);  // switched off
            Assert.Null(LiveOpsDatas.Get(LiveOpsDatas.eType.sale_20, 0));
            // An event with no live-ops row gives an empty duration rather than null.
            Assert.Equal(string.Empty, LiveOpsDatas.GetDuration(LiveOpsDatas.eType.event_christmas, Now));
            ShippedBalance.Load(Now);
        }
    }
}
