/*
 * Drives heroes, minions, towers and spells through level 1 and checks each ability by what it
 * does to enemy or ally HP. Hits subscribes to a target's OnHealthChanged and records every drop
 * together with the HP just before it, so tests can check per-hit damage formulas. Tough adds flat
 * max HP and a stun to a target so it lasts through many hits. WithoutSkill turns off a hero's
 * skill task, which leaves only its basic attack. Each test places units through the card UI,
 * waits, then asserts on HP, state and logs, and ends by requiring that no errors were logged.
 */
using System.Collections.Generic;
using System.Linq;
using Cores;
using Entities;
using Kryz.CharacterStats;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AbilityTests : GameTest
    {
        /// <summary>Each hit the entity takes, with its HP before the hit.</summary>
        static List<(float before, float damage)> Hits(Entity target)
        {
            var hits = new List<(float, float)>();
            // hp holds the last HP seen, so each event's drop is measured against the previous
            // event and not against the HP at subscription time; a heal only moves hp up and
            // records nothing.
            var hp = target.CurrentHP;
            target.OnHealthChanged += e =>
            {
                // For example, hp at 1000 and an event at 960 records (1000, 40), and hp then
                // becomes 960.
                if (e.CurrentHP < hp) hits.Add((hp, hp - e.CurrentHP));
                hp = e.CurrentHP;
            };
            // The returned list keeps filling as events fire, so callers read it only after Wait
            // or stepping frames.
            return hits;
        }

        static Entity Tough(Entity target, float extraHP)
        {
            // The flat bonus keeps the target alive through many hits; Tough(o, 0) adds no HP and
            // only applies the stun.
            target.AddModify_MaxHP(new StatModifier(extraHP, StatModType.Flat));
            target.ApplyStun(60);
            return target;
        }

        /// <summary>
        /// With the behavior task named "Cast Skill" disabled, the hits seen come from the hero's
        /// basic attack alone.
        /// </summary>
        static void WithoutSkill(Entity hero) => hero.DisableTask(hero.behavior.FindTaskWithName("Cast Skill"));

        [Fact]
        public void DamageSpellHitsTheEnemiesUnderTheIndicatorOnly()
        {
            OpenLevel(1);
            var near = Spawn("enemy_orc", 5, 5);
            var far = Spawn("enemy_orc", 5, -5);
            Use("spell", "spell_001", 6, 5);

            // The orc at (5, 5) is under the indicator aimed at (6, 5) and loses 65% of its 200
            // HP, which is 130, leaving 70; the orc at (5, -5) stays at 200.
            Assert.Equal(200 - 200 * 0.65f, near.CurrentHP, 2);
            Assert.Equal(200, far.CurrentHP);
            // Level 1 opens with 400 gold, as LevelTests checks, so 340 means 60 was spent by the
            // time the spell lands.
            Assert.Equal(340, TDGame.Battle.Gold);
            Assert.False(EntityPlacer.Main.InProgress);
            NoErrors();
        }

        [Fact]
        public void HealSpellHealsTheAlliesUnderTheIndicatorOnly()
        {
            OpenLevel(1);
            var near = Place("hero", "hero_archer", -3, 2);
            var far = Place("hero", "hero_prince", 6, -4);
            near.TakeDamage(250);
            far.TakeDamage(250);
            Use("spell", "spell_002", -2, 2);

            // The archer has 300 max HP (EntityTests heals it back to 300), so 250 damage leaves
            // 50 and the spell raises it to 200; the prince at (6, -4) lies outside the indicator
            // and stays at 250.
            Assert.Equal(200, near.CurrentHP, 2);
            Assert.Equal(250, far.CurrentHP, 2);
            NoErrors();
        }

        [Fact]
        public void ArcherSkillShootsAPiercingArrowThatHitsHard()
        {
            OpenLevel(1);
            Place("hero", "hero_archer", -2, -4);
            var orc = Tough(Spawn("enemy_orc", 6, 6), 800);
            var hits = Hits(orc);
            Wait(2);

            // Basic arrows do 20–30 plus 5% of the HP before the hit, which stays below 100 here,
            // so a hit of at least 100 must come from the skill arrow.
            Assert.Contains(hits, h => h.damage >= 100);
            Assert.Contains("Cast...", Logs);
            NoErrors();
        }

        [Fact]
        public void FireMageSkillBurnsTheGroundUnderItsTarget()
        {
            OpenLevel(1);
            var mage = Place("hero", "hero_fire_mage", -10, -8);
            var orc = Tough(Spawn("enemy_orc", -10, -3), 800);
            var hits = Hits(orc);
            Wait(2);

            // After 2 seconds the skill is still casting and its zone exists as a ProjectileAOE
            // child named fire_zone(Clone) under the mage.
            Assert.True(mage.Skill.IsCasting);
            Assert.Contains(mage.GetComponentsInChildren<Projectiles.ProjectileAOE>(), a => a.name == "fire_zone(Clone)");
            // The first four hits must be exactly 25, 30, 35 and 40, rising by 5 each time; any
            // other hit landing among them fails this exact comparison.
            Assert.Equal(new float[] { 25, 30, 35, 40 }, hits.Take(4).Select(h => h.damage));
            NoErrors();
        }

        [Fact]
        public void FishSkillHealsItselfAndAlliesAround()
        {
            OpenLevel(1);
            var fish = Place("hero", "hero_fish", -3, 2);
            var archer = Place("hero", "hero_archer", -2, 2);
            // Both units take 200 damage and must be back at full HP within 2 seconds, so the
            // skill has to heal the caster and the archer one unit away.
            fish.TakeDamage(200);
            archer.TakeDamage(200);
            Wait(2);

            Assert.Equal(fish.MaxHP, fish.CurrentHP);
            Assert.Equal(archer.MaxHP, archer.CurrentHP);
            NoErrors();
        }

        [Fact]
        public void PrinceSkillSlashesTheEnemiesInFront()
        {
            OpenLevel(1);
            var prince = Place("hero", "hero_prince", -8, -6);
            var orc = Tough(Spawn("enemy_orc", -6.8f, -6), 800);
            var hits = Hits(orc);
            Wait(0.6f);

            // The first hit must be five times a 35–45 roll, so between 175 and 225, and by then
            // no slash_zone(Clone) object may remain.
            Assert.InRange(hits.First().damage, 5 * 35, 5 * 45);
            Assert.Null(GameObject.Find("slash_zone(Clone)"));
            NoErrors();
        }

        [Fact]
        public void ArcherArrowsAddAShareOfTheTargetsHP()
        {
            OpenLevel(1);
            var archer = Place("hero", "hero_archer", -8, -6);
            WithoutSkill(archer);
            var orc = Tough(Spawn("enemy_orc", -5, -6), 800);
            var hits = Hits(orc);
            Wait(3);

            Assert.NotEmpty(hits);
            // Each hit must be 20–30 plus 5% of the HP just before it, with 0.01 slack; for
            // example, 1000 HP before the hit allows 70 to 80.
            Assert.All(hits, h => Assert.InRange(h.damage, 20 + 0.05f * h.before - 0.01f, 30 + 0.05f * h.before + 0.01f));
            NoErrors();
        }

        [Fact]
        public void FireMageFireballSpreadsToTheEnemiesAroundItsTarget()
        {
            OpenLevel(1);
            var mage = Place("hero", "hero_fire_mage", -10, -8);
            WithoutSkill(mage);
            var first = Tough(Spawn("enemy_orc", -10, -4), 800);
            var second = Tough(Spawn("enemy_orc", -9, -4), 800);
            var hits = Hits(second);
            Wait(2.5f);

            // The first orc sits straight ahead of the mage and the second one unit beside it; a
            // hit on the second of at most 20, which is half of 40, is read as spread damage, and
            // the first orc must be hurt as well.
            Assert.Contains(hits, h => h.damage <= 0.5f * 40);
            Assert.True(first.CurrentHP < first.MaxHP);
            NoErrors();
        }

        [Fact]
        public void FishShootsSeveralTargetsAtOnce()
        {
            OpenLevel(1);
            Place("hero", "hero_fish", -10, -8);
            // The three orcs stand side by side at y -5.5 and get only the stun, so each one must
            // lose HP within 1.5 seconds.
            var orcs = new[] { Spawn("enemy_orc", -10, -5.5f), Spawn("enemy_orc", -11, -5.5f), Spawn("enemy_orc", -9, -5.5f) }.Select(o => Tough(o, 0)).ToArray();
            Wait(1.5f);

            Assert.All(orcs, o => Assert.True(o.CurrentHP < o.MaxHP));
            NoErrors();
        }

        [Fact]
        public void CrossTowerSpikesFlyNoFurtherThanItsRange()
        {
            OpenLevel(1);
            Place("tower", "tower_cross", -8, -6);
            var orc = Tough(Spawn("enemy_orc", -6, -4), 800);
            static Projectiles.Projectile[] Spikes() => Object.FindObjectsOfType<Projectiles.Projectile>().Where(p => p.name == "spike(Clone)").ToArray();
            // Step frames, up to 120 of them, until the first spike exists, so the check does not
            // hang on the tower's fire timing.
            for (var i = 0; i < 120 && Spikes().Length == 0; i++) Player.Frame();
            Assert.NotEmpty(Spikes());
            // Killing the orc removes the spikes' target; 1.5 seconds later no spike may remain in
            // flight.
            orc.TakeDamage(10000);
            Wait(1.5f);

            Assert.Empty(Spikes());
            NoErrors();
        }

        [Fact]
        public void MinionArcherSometimesShootsMoreArrowsThanAttacks()
        {
            OpenLevel(1);
            var minion = Place("minion", "minion_archer", -10, -8);
            // 5000 extra HP keeps the orc alive for the whole loop, so every attack has a target.
            var orc = Tough(Spawn("enemy_orc", -10, -5.5f), 5000);
            var hits = Hits(orc);
            var attacks = 0;
            // An attack start is counted when IsAttacking turns from false to true across one
            // Player.Frame; more recorded hits than starts means some attacks fired extra arrows.
            for (var i = 0; i < 60 * 30; i++)
            {
                var before = minion.IsAttacking;
                Player.Frame();
                if (!before && minion.IsAttacking) attacks++;
            }

            Assert.True(attacks > 10);
            Assert.True(hits.Count > attacks);
            NoErrors();
        }

        [Fact]
        public void AssassinAddsAShareOfTheTargetsLostHP()
        {
            OpenLevel(1);
            Place("minion", "minion_assassin", -10, -8);
            var orc = Tough(Spawn("enemy_orc", -10, -7), 800);
            // This damage lands before Hits subscribes, so it is not recorded; it only raises the
            // HP already lost.
            orc.TakeDamage(500);
            var hits = Hits(orc);
            Wait(1.5f);

            Assert.NotEmpty(hits);
            // Each hit must be 20–25 plus 10% of the HP lost from 1000; for example, 500 HP before
            // the hit allows 70 to 75.
            Assert.All(hits, h => Assert.InRange(h.damage, 20 + 0.1f * (1000 - h.before) - 0.01f, 25 + 0.1f * (1000 - h.before) + 0.01f));
            NoErrors();
        }

        [Fact]
        public void MinionMageKnocksUpAndStunsAtNight()
        {
            OpenLevel(1);
            Place("minion", "minion_mage", -10, -8);
            Place("tower", "tower_archer", -9, 4);
            Place("tower", "tower_archer", 9, -3);
            Wait(12);
            var orc = Spawn("enemy_orc", -10, -5.5f);
            // The orc gets extra HP but no stun, so any stun and knock-up seen later come from the
            // minion mage.
            orc.AddModify_MaxHP(new StatModifier(5000, StatModType.Flat));
            var hits = Hits(orc);
            var knockedUp = false;
            // Stop at the first frame, out of at most 60 * 8, where the orc is both knocked up and
            // stunned.
            for (var i = 0; i < 60 * 8 && !knockedUp; i++)
            {
                Player.Frame();
                knockedUp = orc.isKnockedUp && orc.IsStunning;
            }

            Assert.True(knockedUp);
            Wait(0.1f);
            // Within 0.1 seconds a hit of exactly 40 must follow.
            Assert.Contains(hits, h => h.damage == 40);
            NoErrors();
        }

        [Fact]
        public void PrinceGrowsWithEachNewDay()
        {
            OpenLevel(1);
            Defend();
            var prince = Living("hero_prince")[0];
            // On day 1 the prince has 500 max HP; clearing the first night raises it to 550 and
            // sets its damage range to (40, 50).
            Assert.Equal(500, prince.MaxHP);
            ClearNight(1);

            Assert.Equal(550, prince.MaxHP);
            Assert.Equal(new Vector2(40, 50), prince.AttackDamageRange);
            NoErrors();
        }
    }
}
