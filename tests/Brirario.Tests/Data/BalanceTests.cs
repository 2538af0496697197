/*
 * Checks that the shipped balance text, loaded through ShippedBalance, fills the singleton
 * Balance.Instance tables and that its lookups return the shipped values. Three tests load the
 * shipped balance first. The malformed-row test instead feeds edited sections and reloads the
 * shipped text at its end. All tests in the "Data" collection share the same static tables, and
 * xUnit runs tests of one collection one after another rather than in parallel, so each test must
 * leave the shipped data in place.
 */
using System;
using Xunit;

namespace Brirario.Tests.Data
{
    // Load the balance tables from the server's balance text.
    [Collection("Data")]
    public class BalanceTests
    {
        [Fact]
        public void ShippedBalanceLoadsEveryTable()
        {
            ShippedBalance.Load();
            Balance b = Balance.Instance;

            Assert.True(b.IsValid);
            // These counts are those of the shipped balance file, so editing that file means
            // updating them.
            Assert.Equal(2, b._VehicleDatas.Count);
            Assert.Equal(3, b._WeaponDatas.Count);
            Assert.Equal(16, b._GeneralDatas.Count);
            Assert.Equal(65, b.GetGeneralData(186));

            VehicleDatas v = VehicleDatas.GetVehicleDatas(1);
            Assert.Equal(1000, v.Requirement.GetItemAmount(eItemID.coin));
            Assert.Equal(5, v.Requirement.GetItemAmount(eItemID.token_vehicle_bronze));
            Assert.Equal(100, v.GetFuelUpgradeValue(0, 0));
            // The third value of step 0 and the first value of step 1 are both expected to be 140,
            // so the upgrade value is carried into the next evolve step rather than restarting at
            // 100.
            Assert.Equal(140, v.GetFuelUpgradeValue(0, 2));
            Assert.Equal(140, v.GetFuelUpgradeValue(1, 0));
            // an evolve step is costed in vehicle tokens, gated by the vehicle cash switch
            Assert.Equal(2000, v.GetEvolveRequirement(0).GetItemAmount(eItemID.coin));
            Assert.Equal(3, v.GetEvolveRequirement(0).GetItemAmount(eItemID.token_vehicle_bronze));
            Assert.Equal(10, ItemDatas.GetDatas<TokenDatas>(eItemID.token_vehicle_bronze).ForgeCount);
        }

        [Fact]
        public void MalformedRowsAreSkippedAndDuplicateIdsKeepTheLastRow()
        {
            string[] s = ShippedBalance.Sections;
            // Each "|" in the vehicle section gets a short row "3#1" and an empty entry before it,
            // and the count still has to be 2, so such rows must be dropped rather than added.
            s[4] = s[4].Replace("|", ";3#1;;|");                     // short vehicle row
            s[7] += ";;bad;7#x";                                      // malformed general pairs
            s[21] = "1#5#0#short#row#d2#1#2#3#4;" + s[21]              // short item row first
                + ";4#203#0#TOKEN_203_again#d#d2#3#0#0#0#0#0#0#0#0#0#999#1"; // duplicate id
            // The sections are joined again with "|||", the same separator Sections splits on, and
            // wrapped by Table so Init sees the same shape as a shipped load.
            Balance.Instance.Init(ShippedBalance.Table(string.Join("|||", s)));

            Assert.True(Balance.Instance.IsValid);
            Assert.Equal(2, Balance.Instance._VehicleDatas.Count);
            Assert.Equal(0, Balance.Instance._GeneralDatas[7]);
            // None of the bad general entries may leave an entry under key -1.
            Assert.False(Balance.Instance._GeneralDatas.ContainsKey(-1));
            Assert.Equal(10, ItemDatas.GetDatas<TokenDatas>(eItemID.token_vehicle_bronze).ForgeCount);
            // The appended row's second and third fields, 203 and 0, form the key "203;0", and the
            // later row wins over the shipped one with that key.
            Assert.Equal("TOKEN_203_again", Balance.Instance._ItemDatas["203;0"].Name);
            // The shipped tables are restored so that the edited rows do not leak into other tests
            // of the collection.
            ShippedBalance.Load();
        }

        [Fact]
        public void LookupsLeaveTheTablesAsLoaded()
        {
            ShippedBalance.Load();
            VehicleDatas v = VehicleDatas.GetVehicleDatas(2);
            WeaponDatas w = WeaponDatas.GetDatas(2001);
            // The level counts are taken before the lookups below ask for steps 5 and 6, beyond
            // vehicle 2's single evolve level, so the asserts can show those lookups did not add
            // levels.
            int vLevels = v.GetEvolveLevels(), wLevels = w.GetEvolveLevels();

            v.GetArmorUpgradeValues(5);
            v.GetArmorUpgradeValue(6, 1);
            w.GetCooldownUpgradeValues(5);
            w.GetDamageUpgradeValue(6, 1);

            Assert.Equal(1, vLevels);
            Assert.Equal(vLevels, v.GetEvolveLevels());
            Assert.Equal(wLevels, w.GetEvolveLevels());
            Assert.Equal(80, v.GetMaxArmorUpgradeValue());
        }

        [Fact]
        public void LoaderFillsAbilitiesAmmoAndPrices()
        {
            ShippedBalance.Load();
            // empty ability slots (0#0) add nothing
            Assert.Empty(VehicleDatas.GetVehicleDatas(1).stockParameters.abilities.Items);
            Assert.Equal(1, VehicleDatas.GetVehicleDatas(2).stockParameters.abilities.GetItemAmount(eItemID.modifier_battle_hitPointAdd));
            Assert.Equal(eItemID.ammo_rifle, WeaponDatas.GetDatas(2001).ammoID);
            Assert.Equal(eItemID.ammo_minigun, WeaponDatas.GetDatas(2011).ammoID); // rifle_turret: the loader's default
            Assert.Equal(1500, WeaponDatas.GetDatas(2002).Requirement.GetItemAmount(eItemID.coin));
        }
    }
}
