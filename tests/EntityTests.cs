/*
 * Checks what the player can do with placed entities on level 1: select them by click or number
 * key, send a hero walking with a right click, move a tower or cancel the move, pay for healing,
 * recall for gold, and read the health bar and the day and night light. Each test sends input
 * through the GameTest helpers and asserts on SelectHandler, positions, gold and the UI objects
 * found by name.
 */
using Cores;
using Entities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class EntityTests : GameTest
    {
        [Fact]
        public void SelectingByClickOrKeyShowsRangeAndAGroundClickDeselects()
        {
            OpenLevel(1);
            var archer = Place("hero", "hero_archer", -3, 2);
            var prince = Place("hero", "hero_prince", 3, 2);

            // A left click on the prince selects it, and the selection marker and range circle are
            // parented to it.
            Point(3, 2);
            Press(0);
            Assert.Same(prince, SelectHandler.Main.SelectedEntity);
            Assert.Same(prince.transform, GameObject.Find("selected_signal").transform.parent);
            Assert.Same(prince.transform, GameObject.Find("attack_range").transform.parent);
            Assert.NotNull(GameObject.Find("recall"));

            // The Alpha1 key switches the selection to the archer.
            Key(KeyCode.Alpha1);
            Assert.Same(archer, SelectHandler.Main.SelectedEntity);

            // A left click on empty ground at (8, 8) clears the selection, and the marker and
            // recall button disappear.
            Point(8, 8);
            Press(0);
            Assert.Null(SelectHandler.Main.SelectedEntity);
            Assert.Null(GameObject.Find("selected_signal"));
            Assert.Null(GameObject.Find("recall"));
            NoErrors();
        }

        [Fact]
        public void RightClickCommandsASelectedHeroToWalkThere()
        {
            OpenLevel(1);
            var hero = Place("hero", "hero_archer", -3, 2);
            Key(KeyCode.Alpha1);
            Point(1, -1);
            // Press(1) is the right button; within 3 seconds the hero must stand within 0.5 of (1,
            // -1) with its move request cleared.
            Press(1);
            Wait(3);

            Assert.True(Vector2.Distance(hero.transform.position, new Vector2(1, -1)) < 0.5f);
            Assert.False(hero._isRequestedMoveToDestination);
            NoErrors();
        }

        [Fact]
        public void MovingATowerPlacesItAgainAndCancellingPutsItBack()
        {
            OpenLevel(1);
            var tower = Place("tower", "tower_archer", 2, -1);
            var gold = TDGame.Battle.Gold;
            Point(2, -1);
            Press(0);
            Click("move");
            Point(4, 3);
            Press(0);
            Wait(0.1f);
            Assert.Equal(new Vector2(4, 3), (Vector2)tower.transform.position);
            // Moving the tower costs Constant.MoveCost, charged once.
            Assert.Equal(gold - Constant.MoveCost, TDGame.Battle.Gold);

            Point(4, 3);
            Press(0);
            Click("move");
            // While being moved the tower waits at (1000, 1000); a right click cancels, which puts
            // it back at (4, 3) with no second charge.
            Assert.Equal(new Vector2(1000, 1000), (Vector2)tower.transform.position);
            Point(-4, 3);
            Press(1);
            Assert.Equal(new Vector2(4, 3), (Vector2)tower.transform.position);
            Assert.Equal(gold - Constant.MoveCost, TDGame.Battle.Gold);
            NoErrors();
        }

        [Fact]
        public void RecallGivesGoldBackAndHealingCostsGold()
        {
            OpenLevel(1);
            var tower = Place("tower", "tower_archer", 2, -1);
            var hero = Place("hero", "hero_archer", -3, 2);
            // 400 minus 100 for the archer leaves 80 spent on the tower, so 220 remain.
            Assert.Equal(220, TDGame.Battle.Gold);

            hero.TakeDamage(150);
            Key(KeyCode.Alpha1);
            Assert.Equal($"{hero.HealingCost}", Text("heal_cost"));
            // 150 HP lost costs 33 to heal; paying it fills the archer to 300, gold falls to 187,
            // and the heal button is disabled.
            Assert.Equal(33, hero.HealingCost);
            Click("heal");
            Assert.Equal(300, hero.CurrentHP);
            Assert.Equal(187, TDGame.Battle.Gold);
            Assert.False(Interactable("heal"));

            Point(2, -1);
            Press(0);
            Click("recall");
            Wait(0.1f);
            // Recalling the tower returns 48 gold, from 187 to 235; the tower object is destroyed,
            // so it converts to false, and it leaves Towers.
            Assert.Equal(235, TDGame.Battle.Gold);
            Assert.False(tower);
            Assert.DoesNotContain(tower, TDGame.Battle.Towers);
            NoErrors();
        }

        [Fact]
        public void HealthBarShowsDamageAndShieldAndTheLightFollowsDayAndNight()
        {
            OpenLevel(1);
            var hero = Place("hero", "hero_archer", -3, 2);
            var bar = hero.GetComponentInChildren<UX.HealthBar>();
            var hp = (RectTransform)Named(bar, "hp");
            // The bar is hidden at full HP and shown once the hero takes damage.
            Assert.Equal(0, bar.GetComponent<CanvasGroup>().alpha);

            hero.TakeDamage(75);
            Assert.Equal(1, bar.GetComponent<CanvasGroup>().alpha);
            // 75 of 300 HP lost leaves an hp width of 0.75; a 100 shield adds a part 0.25 wide.
            Assert.Equal(0.75f, hp.sizeDelta.x, 3);
            hero.AddShield(100);
            var shield = (RectTransform)Named(bar, "shield");
            Assert.True(shield.gameObject.activeSelf);
            Assert.Equal(0.25f, shield.sizeDelta.x, 3);
            hero.TakeDamage(50);
            // The next 50 damage comes off the shield only, leaving a 50 shield and 225 HP.
            Assert.Equal(50, hero.Shield);
            Assert.Equal(225, hero.CurrentHP);

            var light = Object.FindObjectOfType<UnityEngine.Rendering.Universal.Light2D>();
            Assert.Equal(Color.white, light.color);
            Wait(16);
            // The Light2D is white by day and turns (0.25, 0.3, 0.6) once 16 seconds have brought
            // the night.
            Assert.Equal(new Color(0.25f, 0.3f, 0.6f), light.color);
            NoErrors();
        }
    }
}
