/*
 * Places specials, traps and towers through the card UI and checks what they do: gold and heal
 * specials acting as the day turns, shield and speed buffs on allies, buff icons listing the
 * specials, and traps that damage, hold or hypnotize monsters. Tests move time forward with Wait
 * or by stepping frames until a condition holds, then assert on entity state, battle gold and
 * on-screen UI.
 */
using System.Linq;
using Cores;
using Entities;
using Spawns;
using Specials;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class BuildingTests : GameTest
    {
        [Fact]
        public void GoldSpecialAddsBonusGoldAndHealSpecialHealsAfterTheNight()
        {
            OpenLevel(2);
            // 2000 gold covers every card placed in the test.
            SetGold(2000);
            Defend();
            Place("tower", "tower_archer", 0, 7);
            Place("special", "special_gold", 2, 2);
            Place("special", "special_heal", 3, 2);
            var hero = Living("hero_prince")[0];
            // With the gold special placed on level 2, the next-day gold preview reads +850.
            Assert.Equal("+850", Text("gold_next_day"));
            var gold = TDGame.Battle.Gold;
            // On level 2 the night has begun by 13 seconds, as LevelTests checks, and only then is
            // the hero hurt.
            Wait(13);
            hero.TakeDamage(300);
            var hp = hero.CurrentHP;
            ClearNight(1);
            Wait(2.1f);

            // Within 2.1 seconds of the new day the hero must get back at least 25% of max HP; for
            // example, 500 max HP means at least 125 restored.
            Assert.True(hero.CurrentHP >= hp + 0.25f * hero.MaxHP - 0.01f);
            // Gold rises by exactly the 850 shown in the preview.
            Assert.Equal(gold + 850, TDGame.Battle.Gold);
            NoErrors();
        }

        [Fact]
        public void ShieldSpecialShieldsAlliesForTheNight()
        {
            OpenLevel(1);
            SetGold(2000);
            Defend();
            var hero = Living("hero_prince")[0];
            var shield = Place("special", "special_shield", 2, 2);
            while (!TDGame.Battle.IsNight) Player.Frame();
            Assert.Equal(0, hero.Shield);
            Wait(2.1f);
            Assert.Equal(1000, hero.Shield);
            // The special shields itself as well as the hero, 1000 each, and clearing the night
            // removes the hero's shield.
            Assert.Equal(1000, shield.Shield);
            ClearNight(1);
            Assert.Equal(0, hero.Shield);
            NoErrors();
        }

        [Fact]
        public void SpeedSpecialSpeedsUpAlliesAndBuffIconsListTheSpecials()
        {
            OpenLevel(1);
            SetGold(2000);
            var hero = Place("hero", "hero_archer", -3, 2);
            Assert.Equal(2, hero.Agent.speed, 3);
            var speed = Place("special", "special_speed", 2, 2);
            // The archer's move speed goes from 2 to 2.6, a 30% rise, and its attack speed reads
            // 1.3.
            Assert.Equal(2.6f, hero.Agent.speed, 3);
            Assert.Equal(1.3f, hero.AttackSpeed, 3);
            // A hero placed after the special must also get the faster speed.
            var later = Place("hero", "hero_prince", 3, -2);
            Assert.Equal(2.6f, later.Agent.speed, 3);
            Place("special", "special_sale", 4, 2);

            var icons = GameObject.Find("buff_scroller").GetComponentsInChildren<SpecialBuffView>();
            // The icons appear in the same order the specials were placed, speed first and then
            // sale.
            Assert.Equal(new[] { "buff_icon_speed", "buff_icon_sale" }, icons.Select(v => v.GetComponent<Image>().sprite.name));

            // Selecting the speed special at (2, 2) and recalling it removes the buff and its
            // icon, leaving only the sale icon.
            Point(2, 2);
            Press(0);
            Click("recall");
            Wait(0.1f);
            Assert.Equal(2, hero.Agent.speed, 3);
            Assert.Single(GameObject.Find("buff_scroller").GetComponentsInChildren<SpecialBuffView>());
            NoErrors();
        }

        [Fact]
        public void ExplosionTrapBlastsTheMonstersAroundIt()
        {
            OpenLevel(1);
            var trap = Place("trap", "trap_001", 5, 5);
            var orc = Spawn("enemy_orc", 5.5f, 5.5f);
            Wait(2);

            // The orc half a unit from the trap must lose between 60 and 90 of its 200 HP, and the
            // trap must be used up.
            Assert.InRange(orc.CurrentHP, 200 - 90, 200 - 60);
            Assert.False(trap.IsAlive);
            NoErrors();
        }

        [Fact]
        public void FireworksTrapShootsRocketsUntilItHasNone()
        {
            OpenLevel(1);
            var trap = Place("trap", "trap_fireworks", 5, 5);
            var orc = Spawn("enemy_orc", 7, 7);
            Wait(3);

            Assert.False(orc.IsAlive);
            // The orc dies within 3 seconds and the trap is still alive.
            Assert.True(trap.IsAlive);
            NoErrors();
        }

        [Fact]
        public void FootBindingTrapHoldsAMonsterInPlace()
        {
            OpenLevel(1);
            var trap = Place("trap", "trap_binding", 5, 5);
            var orc = Spawn("enemy_orc", 6, 6);
            Wait(3);

            Assert.True(orc.IsMovePrevent);
            Assert.Equal("5", trap.labelTest.text);
            var held = orc.transform.position;
            Wait(1);
            // One second later the held orc's position must be exactly the same.
            Assert.Equal(held, orc.transform.position);
            NoErrors();
        }

        [Fact]
        public void HypnotizeTrapTurnsAMonsterToOurSideAtNight()
        {
            OpenLevel(1);
            Place("trap", "trap_hypnotize", 10, -4);
            Wait(15.5f);
            // By 15.5 seconds exactly one enemy_archer is alive, and Single fails if there is none
            // or more than one.
            var archer = Living("enemy_archer").Single();
            archer.ApplyStun(5);
            // Frames are stepped, up to 60 * 10 of them, until hypnosis takes hold.
            for (var i = 0; i < 60 * 10 && !archer.IsHypnotized; i++) Player.Frame();

            Assert.True(archer.IsHypnotized);
            // Once hypnotized the archer keeps its cave_02 spawn region but is on the ally team,
            // in Allies and out of Monsters.
            Assert.Equal(RegionID.cave_02, archer.SpawnRegionID);
            Assert.Equal(EntityTeam.Ally, archer.Team);
            Assert.Contains(archer, TDGame.Battle.Allies);
            Assert.DoesNotContain(archer, TDGame.Battle.Monsters);
            NoErrors();
        }
    }
}
