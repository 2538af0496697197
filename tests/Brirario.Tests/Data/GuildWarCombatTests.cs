/*
 * Tests guild-war combat: base HP and AP built from a vehicle, a weapon and item strings, the
 * turn-by-turn battle log, and the win chance with damage and war-point ranges. Each test reloads
 * the shipped balance and passes Balance.Instance into GW_Manager explicitly. Side builds a bare
 * HP/AP pair for the battle calls.
 */
using System.Collections.Generic;
using DradeLix.Enums;
using Xunit;

namespace Brirario.Tests.Data
{
    // Guild-war combat (HP/AP layers, battle, chance, war points).
    [Collection("Data")]
    public class GuildWarCombatTests
    {
        static HPAndAPData Side(int hp, int ap) { return new HPAndAPData { HP = hp, AP = ap }; }

        [Fact]
        public void BaseHpAndApComeFromUpgradesAndItems()
        {
            ShippedBalance.Load();
            HPAndAPData d = GW_Manager.GetBaseHpAndAP(2, 0, 2, 1, 2001, 0, 2, 1, false, "2001#1#1", null, null, null, null, null, null, 0f, Balance.Instance);
            Assert.Equal(300, d.HP);   // armour 60 + fuel 140 + 100 from the HP item
            Assert.Equal(52, d.AP);    // damage 40 + reload 12

            // The same vehicle arguments give 200, the armour 60 plus fuel 140 of the HP sum
            // above, without the 100 from the HP item.
            Assert.Equal(200f, new DVehicle(2, 0, 2, 1, new Dictionary<int, DSocketable>()).DefensePoint);
            // malformed entries are skipped
            Assert.Equal(300, GW_Manager.GetBaseHpAndAP(2, 0, 2, 1, 2001, 0, 2, 1, false, "2001#1#1;9#9;;x", null, null, null, null, null, null, 0f, Balance.Instance).HP);
        }

        [Fact]
        public void BattleChanceDamageAndWarPoints()
        {
            ShippedBalance.Load();
            int minDmg, maxDmg, chance; long minWp, maxWp;
            GW_Manager.GetBattleChance(new[] { Side(100, 30), Side(80, 25) }, "", "", 2, Balance.Instance, out minDmg, out maxDmg, out minWp, out maxWp, out chance);
            Assert.Equal(100, chance);
            Assert.Equal(150, minDmg);
            Assert.Equal(150, maxDmg);
            Assert.Equal(38, minWp);
            Assert.Equal(38, maxWp);

            // Swapping the sides flips the result. The 80/25 side now strikes first: 100→75,
            // 80→50, 75→50, 50→20, 50→25, then 20 drops below zero, so the attacker always loses
            // and the chance is 0.
            GW_Manager.GetBattleChance(new[] { Side(80, 25), Side(100, 30) }, "", "", 0, Balance.Instance, out minDmg, out maxDmg, out minWp, out maxWp, out chance);
            Assert.Equal(0, chance);
            Assert.Equal(0, maxDmg);
            Assert.Equal(3, maxWp);
        }

        [Fact]
        public void BattleLogUsesTheCutSceneNames()
        {
            ShippedBalance.Load();
            int turns, damage, remaining; bool won;
            // Trace with A at 100/30 striking first: B 80→50, A 100→75, B 50→20, A 75→50, then B
            // 20→-10 is a kill. That gives the five scenes below and leaves A with 50 HP.
            var log = GW_Manager.BattleInternal(new Fighter(Side(100, 30), "", Balance.Instance), new Fighter(Side(80, 25), "", Balance.Instance),
                Balance.Instance, out turns, out damage, out won, out remaining, true);
            var scenes = log.ConvertAll(e => e._eventID);
            Assert.Equal(new List<eCutScene> { eCutScene.A_ATTACK_B, eCutScene.B_ATTACK_A, eCutScene.A_ATTACK_B, eCutScene.B_ATTACK_A, eCutScene.A_KILL_B }, scenes);
            Assert.True(won);
            Assert.Equal(50, remaining);
        }

        [Fact]
        public void ChanceItemsAreCappedAndChangeTheOutcome()
        {
            ShippedBalance.Load();
            int minDmg, maxDmg, chance; long minWp, maxWp;
            // the defender dodges (20% per item, capped at general[186] = 65%) and so wins some fights
            GW_Manager.GetBattleChance(new[] { Side(100, 30), Side(80, 25) }, "", "2008#1#9", 0, Balance.Instance, out minDmg, out maxDmg, out minWp, out maxWp, out chance);
            // Without chance items the same matchup is a certain win (chance 100 above), so a
            // chance strictly between 1 and 99 shows the dodge items take effect.
            Assert.InRange(chance, 1, 99);
        }
    }
}
