/*
 * Runs rule checks against a live level through the GameTest helpers: each test opens level 1,
 * places cards or spawns enemies at grid points, then asserts how the game resolves targeting,
 * damage, monster counting, card use and tower costs. Wait and Player.Frame advance the game so
 * asynchronous effects land before assertions, and most tests end with NoErrors.
 */
using Abilities;
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RuleTests : GameTest
    {
        [Fact]
        public void TargetFiltersFollowAttackTypeAgentAndTeam()
        {
            OpenLevel(1);
            SetGold(5000);
            // Placement needs enough gold for all six cards, hence the large balance set just
            // above.
            var archer = Place("hero", "hero_archer", -6, 6);
            var prince = Place("hero", "hero_prince", -4, 6);
            var tower = Place("tower", "tower_archer", -2, 6);
            var special = Place("special", "special_gold", 0, 6);
            var ground = Place("trap", "trap_001", 2, 6);
            var all = Place("trap", "trap_fireworks", 4, 6);
            var orc = Spawn("enemy_orc", 6, 6);
            var bat = Spawn("enemy_bat", 8, 6);

            Assert.True(archer.ValidToTarget(orc) && archer.ValidToTarget(bat));
            Assert.True(prince.ValidToTarget(orc));
            Assert.False(prince.ValidToTarget(bat));
            Assert.True(ground.ValidToTarget(orc));
            Assert.False(ground.ValidToTarget(bat));
            Assert.True(all.ValidToTarget(bat));
            // Units on the same side never target each other, whatever their attack type.
            Assert.False(archer.ValidToTarget(prince) || archer.ValidToTarget(tower) || tower.ValidToTarget(archer));
            Assert.True(orc.ValidToTarget(tower) && orc.ValidToTarget(special) && orc.ValidToTarget(TDGame.Battle.MainTower) && orc.ValidToTarget(prince));
            // Enemies can reach allied heroes, towers and the main tower but not a ground trap.
            Assert.False(orc.ValidToTarget(ground));
            Assert.True(bat.ValidToTarget(prince));
            Assert.False(orc.ValidToTarget(bat));
            NoErrors();
        }

        [Fact]
        public void OnlyFlyAndNoneFiltersOfAConfig()
        {
            OpenLevel(1);
            var archer = Place("hero", "hero_archer", -6, 6);
            var orc = Spawn("enemy_orc", 6, 6);
            var bat = Spawn("enemy_bat", 8, 6);
            // The finally block sets the config filter back to Default even when an assertion
            // fails.
            try
            {
                archer.Config.attackable = AttackableFilter.OnlyFly;
                archer.BuildTargetFilters();
                Assert.True(archer.ValidToTarget(bat));
                Assert.False(archer.ValidToTarget(orc));
                archer.Config.attackable = AttackableFilter.None;
                archer.BuildTargetFilters();
                Assert.False(archer.ValidToTarget(bat));
                // With None no filter is built at all, so nothing is a valid target.
                Assert.Empty(archer.AttackableFilters);
            }
            finally
            {
                archer.Config.attackable = AttackableFilter.Default;
            }
        }

        [Fact]
        public void DamageGoesThroughShieldThenHPAndADamageModifierFirst()
        {
            OpenLevel(1);
            var ice = Place("minion", "minion_ice", -3, 2);
            var front = Spawn("enemy_orc", 6, 6).transform;
            var back = Spawn("enemy_orc", -8, 6).transform;
            // The 30 shield absorbs the first 30 of the 50 damage and only the remaining 20
            // reaches HP, taking it from 250 to 230.
            ice.AddShield(30);
            ice.TakeDamage(50);
            Assert.Equal(0, ice.Shield);
            Assert.Equal(230, ice.CurrentHP);

            // The ice passive now alters incoming damage, and its result depends on facing and
            // attacker position.
            ice.TakeDamageModifier = ice.GetComponent<MinionIce_Passive>();
            ice.Look(LookDirection.Right);
            // The attacker at x 6 is in front of a right-facing minion at x -3, so 40 damage only
            // costs 20 HP.
            ice.TakeDamage(40, front);
            Assert.Equal(210, ice.CurrentHP);
            // From behind, at x -8, the full 40 lands.
            ice.TakeDamage(40, back);
            Assert.Equal(170, ice.CurrentHP);
            // Damage with no source transform also lands in full.
            ice.TakeDamage(40);
            Assert.Equal(130, ice.CurrentHP);
            ice.TakeDamage(500);
            Assert.Equal(0, ice.CurrentHP);
            Assert.False(ice.IsAlive);
            NoErrors();
        }

        [Fact]
        public void SummonedAndHypnotizedMonstersCountOnceOrNotAtAll()
        {
            OpenLevel(1);
            // The placed monster is summoned, and the loop waits until wave spawns bring the count
            // to three.
            var summoned = Place("monster", "enemy_orc", 8, 8);
            while (TDGame.Battle.Monsters.Count < 3) Player.Frame();
            Wait(0.2f);
            Assert.Equal(3, TDGame.Battle.TotalMonstersThisTurn);

            summoned.TakeDamage(1000);
            Wait(0.1f);
            // A summoned monster's death is not added to the killed count.
            Assert.Equal(0, TDGame.Battle.TotalKilledMonstersThisTurn);

            var wave = TDGame.Battle.Monsters.Find(m => !m.IsSummoned);
            // Hypnotizing counts the wave monster as killed at once and moves it to the allies.
            wave.ApplyHypnotize().Forget();
            Assert.Equal(1, TDGame.Battle.TotalKilledMonstersThisTurn);
            Assert.Contains(wave, TDGame.Battle.Allies);
            wave.TakeDamage(1000);
            Wait(0.1f);
            // Its later death is not counted a second time, and the day does not advance.
            Assert.Equal(1, TDGame.Battle.TotalKilledMonstersThisTurn);
            Assert.Equal(1, TDGame.Battle.CurrentDay);
            NoErrors();
        }

        [Fact]
        public void ACardIsUsableWhileItHasAmountAndGoldCoversItsCost()
        {
            OpenLevel(1);
            var card = CardOf("hero_archer");
            card.amount = 1;
            Place("hero", "hero_archer", -3, 2);
            // Placing a card consumes one amount, so with 1 left it drops to 0 and its use button
            // is disabled.
            Assert.Equal(0, card.amount);
            Assert.False(card.CanUse);
            Assert.False(Interactable("card_1_use"));
            Assert.True(CardOf("hero_prince").CanUse);

            // The prince card needs 150 gold: 149 fails and 150 passes.
            SetGold(149);
            Assert.False(CardOf("hero_prince").CanUse);
            SetGold(150);
            Assert.True(CardOf("hero_prince").CanUse);

            Click("tab_trap");
            Assert.Equal(1, CardPanel.Main.maxPage);
            Click("tab_monster");
            Assert.Equal("1/1", Text("page"));
            Assert.Equal(99, CardOf("enemy_orc").amount);
            NoErrors();
        }

        [Fact]
        public void RecallAndHealingCostsFollowTheCardCostAndLostHealth()
        {
            OpenLevel(1);
            var tower = Place("tower", "tower_bomb", 2, -1);
            // A fresh bomb tower refunds 72 on recall and costs nothing to heal; after 45 damage,
            // healing costs 8.
            Assert.Equal(72, tower.RecallReturn);
            Assert.Equal(0, tower.HealingCost);
            tower.TakeDamage(45);
            Assert.Equal(8, tower.HealingCost);

            // Pointing at the tower and pressing selects it and shows its heal and move buttons.
            Point(2, -1);
            Press(0);
            Assert.True(Interactable("heal"));
            Assert.True(Interactable("move"));
            // At 7 gold the 8 heal cost is not covered, and move is disabled as well; at 10 both
            // turn on.
            SetGold(7);
            Assert.False(Interactable("heal"));
            Assert.False(Interactable("move"));
            SetGold(10);
            Assert.True(Interactable("heal") && Interactable("move"));
            NoErrors();
        }
    }
}
