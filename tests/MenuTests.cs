/*
 * Checks the blessing picker and the settings menu: three distinct offers, paid re-rolls that
 * change nothing without gold, selecting or skipping an offer, pausing time, restarting the battle
 * with new cards, and quitting back to the map screen. Offered reads the names of the blessings on
 * show, so the tests can compare them before and after each click.
 */
using System.Linq;
using Blesses;
using Cards;
using Cores;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests : GameTest
    {
        static string[] Offered() => GameObject.Find("bless_scroller").GetComponentsInChildren<BlessOption>().Select(o => o.blessing.blessingName).ToArray();

        [Fact]
        public void ANewDayOffersThreeBlessingsToReRollAndSelect()
        {
            OpenLevel(1);
            Defend();
            ClearNight(1);

            var first = Offered();
            Assert.Equal(3, first.Distinct().Count());
            Assert.Equal("1", Text("bless_roll_cost"));
            var gold = TDGame.Battle.Gold;
            // A re-roll costs 1 gold and gives three new distinct offers.
            Click("bless_reroll");
            Assert.Equal(gold - 1, TDGame.Battle.Gold);
            Assert.Equal(3, Offered().Distinct().Count());
            Assert.NotEqual(first, Offered());
            SetGold(0);
            var kept = Offered();
            // With 0 gold a re-roll changes neither gold nor the offers.
            Click("bless_reroll");
            Assert.Equal(0, TDGame.Battle.Gold);
            Assert.Equal(kept, Offered());

            var chosen = Offered()[1];
            // Selecting the offer in cell 1, the second one, closes the picker and logs its name.
            Click("Cell 1/bless_select");
            Assert.Null(GameObject.Find("blessings"));
            Assert.Contains($"Selected blessing: {chosen}", Logs);
            NoErrors();
        }

        [Fact]
        public void SkippingTheBlessingsClosesThem()
        {
            OpenLevel(1);
            // StartSelect opens the picker directly, without clearing a night first.
            BlessingManager.Main.StartSelect();
            Wait(0.1f);
            Assert.Equal(3, Offered().Length);
            Click("bless_skip");
            Assert.Null(GameObject.Find("blessings"));
            Assert.Contains("Player skipped blessings.", Logs);
            NoErrors();
        }

        [Fact]
        public void SettingsPauseTheGameAndRestartDealsANewBattle()
        {
            OpenLevel(1);
            var hero = Place("hero", "hero_archer", -3, 2);
            Assert.Equal(300, TDGame.Battle.Gold);
            Click("setting_open");
            var time = Time.time;
            Point(3, 3);
            Wait(20);
            // While settings are open Time.time stays still and 20 seconds bring no night; after
            // closing, time moves again.
            Assert.Equal(time, Time.time);
            Assert.False(TDGame.Battle.IsNight);
            Click("setting_close");
            Wait(1);
            Assert.True(Time.time > time + 0.9f);

            var cards = CardPanel.Main.HeroCards;
            Click("setting_open");
            Click("setting_restart");
            Wait(0.3f);
            // Restart builds a new HeroCards list shown from the first card, resets gold to 400
            // and the time scale to 1, and destroys the placed archer.
            Assert.NotSame(cards, CardPanel.Main.HeroCards);
            Assert.Same(CardPanel.Main.HeroCards[0], CardPanel.Main.DisplayCards[0]);
            Assert.Equal($"{CardPanel.Main.HeroCards[0].amount}", Text("card_1_amount"));
            Assert.Equal("400", Text("gold"));
            Assert.False(hero);
            Assert.Single(Living("main_tower"));
            Assert.Equal(1, Time.timeScale);
            NoErrors();
        }

        [Fact]
        public void QuittingShowsTheMapScreenAgain()
        {
            OpenLevel(1);
            Place("hero", "hero_archer", -3, 2);
            Click("setting_open");
            Click("setting_quit");
            Wait(0.1f);

            // Quitting clears TDGame.Battle and its entities and shows the map again; level 2 then
            // opens at 450 gold on day 1 of 3.
            Assert.NotNull(GameObject.Find("map_2"));
            Assert.Null(TDGame.Battle);
            Assert.Empty(Living("hero_archer"));
            Assert.Empty(Living("main_tower"));

            OpenLevel(2);
            Assert.Equal("450", Text("gold"));
            Assert.Equal("1/3", Text("day"));
            NoErrors();
        }
    }
}
