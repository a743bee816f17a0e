/*
 * Checks a level from start to end through the UI: what opening level 1 shows, card pages and
 * affordability, spending cards and the hero cap, a night's waves giving a new day and gold,
 * winning after the last day and losing when the main tower falls. Assertions read on-screen text,
 * button interactability, fields of TDGame.Battle and logged messages.
 */
using System.Linq;
using Cards;
using Cores;
using Entities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LevelTests : GameTest
    {
        [Fact]
        public void OpeningALevelDealsTheCardsAndStartsTheFirstDay()
        {
            OpenLevel(1);

            // Opening the level removes the map button; level 1 starts at 400 gold, day 1 of 2, 0
            // of 3 heroes and +300 due the next day.
            Assert.Null(GameObject.Find("map_1"));
            Assert.Equal("400", Text("gold"));
            Assert.Equal("1/2", Text("day"));
            Assert.Equal("0/3", Text("heroes"));
            Assert.Equal("+300", Text("gold_next_day"));
            Assert.Equal("hero_archer", Text("card_1_name"));
            Assert.Equal($"{CardOf("hero_archer").amount}", Text("card_1_amount"));
            Assert.Equal("100", Text("card_1_cost"));
            Assert.Single(Living("main_tower"));
            Assert.Same(TDGame.Battle.MainTower, Living("main_tower")[0]);
            NoErrors();
        }

        [Fact]
        public void BrowsingPagesAndAnUnaffordableCardThatCannotBeUsed()
        {
            OpenLevel(1);
            Click("tab_special");
            Assert.Equal("1/2", Text("page"));
            Assert.Equal("special_gold", Text("card_1_name"));
            // The open tab's own button is disabled, as is page_previous on the first page.
            Assert.False(Interactable("tab_special"));
            Assert.False(Interactable("page_previous"));

            Click("page_next");
            Assert.Equal("2/2", Text("page"));
            Assert.Equal("special_sale", Text("card_1_name"));
            // Page 2 holds a single card, so card_2 is absent.
            Assert.Null(GameObject.Find("card_2"));

            Click("page_previous");
            SetGold(140);
            // At 140 gold card 1 shows its overlay, and clicking it starts no placement, while
            // card 2 stays usable.
            Assert.True(GameObject.Find("card_1_overlay") != null);
            Assert.False(Interactable("card_1_use"));
            Click("card_1_use");
            Assert.False(EntityPlacer.Main.InProgress);
            Assert.True(Interactable("card_2_use"));
            NoErrors();
        }

        [Fact]
        public void PlacingACardSpendsItAndRightClickCancels()
        {
            OpenLevel(1);
            var amount = CardOf("hero_archer").amount;
            var hero = Place("hero", "hero_archer", -3, 2);

            // The archer costs 100 of the opening 400 and uses up one card.
            Assert.Equal(300, TDGame.Battle.Gold);
            Assert.Equal(amount - 1, CardOf("hero_archer").amount);
            Assert.Equal($"{amount - 1}", Text("card_1_amount"));
            Assert.Contains(hero, TDGame.Battle.Heroes);
            Assert.Equal("1/3", Text("heroes"));

            Click("card_2_use");
            Point(-3, 2);
            Press(0);
            Assert.True(EntityPlacer.Main.InProgress);
            // A right click during placement cancels it: no fire mage is placed and no gold is
            // spent.
            Press(1);
            Wait(0.1f);
            Assert.False(EntityPlacer.Main.InProgress);
            Assert.Empty(Living("hero_fire_mage"));
            Assert.Equal(300, TDGame.Battle.Gold);

            var monster = Place("monster", "enemy_orc", 6, 6);
            // A monster card places a summoned entity on the monsters' side.
            Assert.True(monster.IsSummoned);
            Assert.Contains(monster, TDGame.Battle.Monsters);

            SetGold(1000);
            Click("tab_hero");
            var mages = CardOf("hero_fire_mage").amount;
            Click("card_2_use");
            Point(-3, -2);
            Press(0);
            // the next card is clicked while the fire mage's spawn is still awaited
            GameObject.Find("card_3_use").GetComponent<Button>().onClick.Invoke();
            Wait(0.1f);
            Point(3, -2);
            Press(0);
            Wait(0.1f);
            Assert.Equal(mages - 1, CardOf("hero_fire_mage").amount);
            Assert.Single(Living("hero_fish"));
            Assert.False(Interactable("card_4_use"));
            // Three heroes reach the cap, so card 4 is disabled and a tip is shown; once the
            // archer dies it is usable again, and tower cards are never blocked.
            Assert.Equal("Reach maximum number of heroes (3/3).", Text("tip_text"));
            hero.TakeDamage(10000);
            Wait(0.1f);
            Assert.True(Interactable("card_4_use"));
            Click("tab_tower");
            Assert.True(Interactable("card_1_use"));
            NoErrors();
        }

        [Fact]
        public void ANightSpawnsItsWavesAndClearingItGivesTheNextDayWithGold()
        {
            OpenLevel(2);
            Place("hero", "hero_prince", -9, -5);
            Place("tower", "tower_archer", -7, -4);
            Place("tower", "tower_archer", 1, 6);
            var gold = TDGame.Battle.Gold;

            Wait(13);
            Assert.True(TDGame.Battle.IsNight);
            // By 13 seconds level 2's first night has begun with 3 monsters, and a second later a
            // bat is nearer the origin than before.
            Assert.Equal(3, TDGame.Battle.TotalMonstersThisTurn);
            var bat = Living("enemy_bat").First();
            var start = bat.transform.position;
            Wait(1);
            Assert.True(Vector2.Distance(bat.transform.position, Vector2.zero) < Vector2.Distance(start, Vector2.zero));

            ClearNight(1);
            Assert.Equal(2, TDGame.Battle.CurrentDay);
            // Clearing the night counts all three kills, moves to day 2 and logs the win; 2.1
            // seconds later it is day again with 350 more gold.
            Assert.Equal(3, TDGame.Battle.TotalKilledMonstersThisTurn);
            Assert.Contains("<color=cyan>WIN DAY 1!</color>", Logs);
            Wait(2.1f);
            Assert.True(TDGame.Battle.IsDay);
            Assert.Equal("2/3", Text("day"));
            Assert.Equal(gold + 350, TDGame.Battle.Gold);
            NoErrors();
        }

        [Fact]
        public void ClearingTheLastDayWins()
        {
            OpenLevel(1);
            Defend();
            var gold = TDGame.Battle.Gold;
            ClearNight(1);
            Wait(2.1f);
            Assert.Equal(gold + 300, TDGame.Battle.Gold);
            // Level 1 has 2 days; after day 1 pays 300 the loop waits up to 200 seconds for the
            // battle to end, and CurrentDay stays 2.
            for (var i = 0; i < 200 && TDGame.InBattle; i++) Wait(1);

            Assert.Contains("<color=yellow>WIN LEVEL!</color>", Logs);
            Assert.False(TDGame.InBattle);
            Assert.Equal(2, TDGame.Battle.CurrentDay);
            NoErrors();
        }

        [Fact]
        public void LosingTheMainTowerLoses()
        {
            OpenLevel(1);
            var tower = TDGame.Battle.MainTower;
            // The tower is left with 20 HP; it must then die within 60 seconds, ending the battle
            // with a defeat log.
            tower.TakeDamage(tower.MaxHP - 20);
            for (var i = 0; i < 60 && TDGame.InBattle; i++) Wait(1);

            Assert.False(tower.IsAlive);
            Assert.Contains("<color=orange>DEFEAT! :((</color>", Logs);
            Assert.False(TDGame.InBattle);
            NoErrors();
        }
    }
}
