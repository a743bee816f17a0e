/*
 * Builds the game's scene in code under one Scene root and turns it on at the end. Run calls
 * Catalog first, then adds the camera, event system and TDGame, the UI tree with its screens and
 * panels, the entity placer, the selection handler, the day cycle and the spawn system, wiring
 * fields through Set. Text, Button and Currency make the UI pieces the screen builders share. The
 * blessing and buff cell templates go under the Prefabs root rather than the scene.
 */
using System.Collections.Generic;
using System.Linq;
using Abilities;
using Blesses;
using Cards;
using Entities;
using Indicators;
using Maps;
using Screens.Gameplay;
using Screens.Settings;
using Specials;
using Spell;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UX;

namespace Cores
{
    // The game's start: the scene that Unity would load, made in code and wired as the Inspector
    // would, built inactive and then activated so that every Awake sees its serialized fields.
    public static partial class GameStart
    {
        /// <summary>
        /// Catalog runs first, so its content is registered and the Prefabs root exists before the
        /// UI builders below put cell templates under it.
        /// </summary>
        public static void Run()
        {
            Catalog();

            var scene = new GameObject("Scene");
            scene.SetActive(false);
            var root = scene.transform;

            var camera = Child("Main Camera", root);
            // The MainCamera tag is what Camera.main looks for.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Child("EventSystem", root).AddComponent<EventSystem>();
            Child("TDGame", root).AddComponent<TDGame>();

            var ui = Child("UI", root);
            var screenMap = Child("ScreenMap", ui.transform);
            screenMap.AddComponent<ScreenMap>();
            // One entry per map Catalog builds, map_1 and map_2; each MapEntry gets its own button
            // and map number.
            for (var id = 1; id <= 2; id++)
            {
                var entry = Button($"map_{id}", screenMap.transform);
                entry.gameObject.AddComponent<MapEntry>().Set("button", entry).Set("id", id);
            }

            var topBar = Child("top_bar", ui.transform);
            // ScreenBattle sits under the top bar, and its three texts are children of it.
            var battle = Child("ScreenBattle", topBar.transform).AddComponent<ScreenBattle>();
            battle.goldTxt = Text("gold", battle.transform);
            battle.heroesTxt = Text("heroes", battle.transform);
            battle.goldNextDayTxt = Text("gold_next_day", battle.transform);
            // The tip view starts inactive; its text is its own child.
            var tipView = Child("tip", ui.transform, active: false);
            var tip = tipView.AddComponent<TipView>().Set("text", Text("tip_text", tipView.transform));
            var manager = ui.AddComponent<UIManager>();
            manager.canvas = ui.AddComponent<CanvasGroup>();
            manager.tipView = tip;
            manager.topBar = topBar;
            manager.botBar = Child("bot_bar", ui.transform);
            manager.cancelBtn = Button("cancel", ui.transform);
            manager.dayTxt = Text("day", topBar.transform);

            CardPanel(manager.botBar.transform);
            Actions(ui.transform);
            Blessings(ui.transform);

            var buffs = Child("SpecialBuffViews", ui.transform);
            // The buff cell is a template under the Prefabs root, and the scroller takes its
            // SpecialBuffView as cellPrefab.
            var buffCell = Child("SpecialBuffView", prefabs);
            buffCell.AddComponent<SpecialBuffView>().Set("image", buffCell.AddComponent<Image>());
            buffs.AddComponent<SpecialBuffViews>().Set("scroller", Child("buff_scroller", buffs.transform).AddComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>())
                .Set("cellPrefab", buffCell.GetComponent<SpecialBuffView>());

            // The settings screen starts inactive, and the setting_open button's ShowButton gets
            // it as its target.
            var setting = Child("ScreenSetting", ui.transform, active: false);
            setting.AddComponent<ScreenSetting>().Set("closeBtn", Button("setting_close", setting.transform))
                .Set("restartBtn", Button("setting_restart", setting.transform)).Set("quitBtn", Button("setting_quit", setting.transform));
            var open = Button("setting_open", topBar.transform);
            open.gameObject.AddComponent<ShowButton>().Set("target", setting).Set("button", open);

            Placer(root);

            // The selection signal and both range indicators start inactive under the handler.
            var select = Child("SelectHandler", root).AddComponent<SelectHandler>();
            select.Set("selectedSignal", Child("selected_signal", select.transform, active: false).transform)
                .Set("attackRangeIndicator", Range("attack_range", select.transform)).Set("attackMinRangeIndicator", Range("attack_min_range", select.transform));

            var dayCycle = Child("DayCycle", root);
            // The Light2D sits on the DayCycle object itself; the day light is white and the night
            // light is (0.25, 0.3, 0.6).
            dayCycle.AddComponent<DayCycle>().Set("mainLight", dayCycle.AddComponent<Light2D>()).Set("dayLight", Color.white)
                .Set("nightLight", new Color(0.25f, 0.3f, 0.6f));
            Child("SpawnSystem", root).AddComponent<SpawnSystem>();

            // Only now does anything in the scene become active in the hierarchy.
            scene.SetActive(true);
        }

        private static TMP_Text Text(string name, Transform parent) => Child(name, parent, rect: true).AddComponent<TextMeshProUGUI>();

        /// <summary>
        /// The object's name is what GameObject.Find, and so the host's click command, looks up;
        /// the Image is added before the Button.
        /// </summary>
        private static Button Button(string name, Transform parent)
        {
            var go = Child(name, parent, rect: true);
            go.AddComponent<Image>();
            return go.AddComponent<Button>();
        }

        /// <summary>
        /// The CurrencyView goes on the same object as its text and is wired to that text.
        /// </summary>
        private static CurrencyView Currency(string name, Transform parent)
        {
            var text = Text(name, parent);
            return text.gameObject.AddComponent<CurrencyView>().Set("valueTxt", text);
        }

        /// <summary>
        /// Seven tabs in the order given, named from the lower-cased type, so Minion gives
        /// tab_minion, plus four card views card_1 to card_4 that start inactive, each with its own
        /// texts, buttons, art, overlay and cost.
        /// </summary>
        private static void CardPanel(Transform parent)
        {
            var panel = Child("CardPanel", parent, rect: true).AddComponent<CardPanel>();
            var tabs = new[] { EntityType.Hero, EntityType.Minion, EntityType.Tower, EntityType.Special, EntityType.Trap, EntityType.Spell, EntityType.Monster }
                .Select(type =>
                {
                    var button = Button($"tab_{type.ToString().ToLower()}", panel.transform);
                    var tab = button.gameObject.AddComponent<CardTabButton>().Set("button", button).Set("image", button.GetComponent<Image>());
                    tab.type = type;
                    return tab;
                }).ToList();
            var views = Enumerable.Range(1, 4).Select(i =>
            {
                var view = Child($"card_{i}", panel.transform, active: false, rect: true);
                var signal = Child($"card_{i}_signal", view.transform, rect: true).AddComponent<Image>();
                return view.AddComponent<CardView>().Set("canvasGroup", view.AddComponent<CanvasGroup>())
                    .Set("amountTxt", Text($"card_{i}_amount", view.transform)).Set("nameTxt", Text($"card_{i}_name", view.transform))
                    .Set("entityImg", Child($"card_{i}_art", view.transform, rect: true).AddComponent<Image>())
                    .Set("infoBtn", Button($"card_{i}_info", view.transform)).Set("useBtn", Button($"card_{i}_use", view.transform))
                    .Set("overlay", Child($"card_{i}_overlay", view.transform, active: false, rect: true))
                    .Set("costView", Currency($"card_{i}_cost", view.transform)).Set("selectedSignal", signal);
            }).ToList();
            panel.Set("cardViews", views).Set("tabButtons", tabs).Set("pageTxt", Text("page", panel.transform))
                .Set("nextBtn", Button("page_next", panel.transform)).Set("previousBtn", Button("page_previous", panel.transform));
        }

        /// <summary>
        /// All three action buttons start inactive; recall and heal each carry a cost view on their
        /// own button.
        /// </summary>
        private static void Actions(Transform parent)
        {
            var actions = Child("EntityActions", parent, rect: true).AddComponent<EntityActions>();
            var move = Button("move", actions.transform);
            move.gameObject.SetActive(false);
            var recall = Button("recall", actions.transform);
            recall.gameObject.SetActive(false);
            var heal = Button("heal", actions.transform);
            heal.gameObject.SetActive(false);
            actions.Set("moveBtn", move.gameObject.AddComponent<MoveButton>().Set("button", move))
                .Set("recallBtn", recall.gameObject.AddComponent<RecallButton>().Set("button", recall).Set("costView", Currency("recall_cost", recall.transform)))
                .Set("healingBtn", heal.gameObject.AddComponent<HealingButton>().Set("button", heal).Set("costView", Currency("heal_cost", heal.transform)));
        }

        /// <summary>
        /// The BlessOption cell is a template under the Prefabs root; the panel starts inactive
        /// inside BlessingManager.
        /// </summary>
        private static void Blessings(Transform parent)
        {
            var cell = Child("BlessOption", prefabs, rect: true);
            cell.AddComponent<BlessOption>().Set("icon", Child("bless_icon", cell.transform, rect: true).AddComponent<Image>())
                .Set("titleText", Text("bless_title", cell.transform)).Set("descriptionText", Text("bless_description", cell.transform))
                .Set("costText", Text("bless_cost", cell.transform)).Set("selectButton", Button("bless_select", cell.transform));

            var manager = Child("BlessingManager", parent, rect: true);
            var panel = Child("blessings", manager.transform, active: false, rect: true);
            // Blessing.ApplyEffect only logs, so the blessings are plain: a name and a cost.
            var blessings = new[] { 3, 2, 2, 4, 3 }.Select((cost, i) => Blessing($"blessing_{i + 1}", cost)).ToList();
            manager.AddComponent<BlessingManager>().Set("panel", panel)
                .Set("scroller", Child("bless_scroller", panel.transform, rect: true).AddComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>())
                .Set("cellPrefab", cell.GetComponent<BlessOption>()).Set("reRollButton", Button("bless_reroll", panel.transform))
                .Set("rollCostText", Text("bless_roll_cost", panel.transform)).Set("skipButton", Button("bless_skip", panel.transform))
                .Set("allBlessings", blessings);
        }

        /// <summary>
        /// The title is both the object name and blessingName, and the icon is a blank sprite named
        /// after it.
        /// </summary>
        private static Blesses.Blessing Blessing(string title, int cost)
        {
            var blessing = ScriptableObject.CreateInstance<Blesses.Blessing>();
            blessing.name = blessing.blessingName = title;
            blessing.description = "No effect yet.";
            blessing.cost = cost;
            blessing.icon = new Sprite { name = title };
            return blessing;
        }

        /// <summary>
        /// The indicator starts inactive, with its caster set to the placer itself; its point child
        /// has a PointIndicator, a SpellDetector and a trigger circle of radius 0.5.
        /// </summary>
        private static void Placer(Transform parent)
        {
            var placer = Child("EntityPlacer", parent).AddComponent<EntityPlacer>();
            var indicator = Child("indicator", placer.transform, active: false).AddComponent<Indicator>();
            var point = Child("point", indicator.transform);
            point.AddComponent<PointIndicator>();
            point.AddComponent<SpellDetector>();
            Trigger(point.AddComponent<CircleCollider2D>()).radius = 0.5f;
            indicator.Set("caster", placer.transform).Set("rangeIndicator", Child("range", indicator.transform).AddComponent<Indicators.RangeIndicator>())
                .Set("pointIndicator", point.GetComponent<PointIndicator>())
                .Set("lineIndicator", Child("line", indicator.transform).AddComponent<LineIndicator>())
                .Set("coneIndicator", Child("cone", indicator.transform).AddComponent<LineIndicator>());
            placer.indicator = indicator;
            // Grid and both previews start inactive; safe is green, unsafe red, and the old
            // preview is white at half alpha.
            placer.Set("gird", Child("grid", placer.transform, active: false)).Set("preview", Preview("preview", placer.transform))
                .Set("previewOld", Preview("preview_old", placer.transform)).Set("safeColor", Color.green).Set("unSafeColor", Color.red)
                .Set("oldColor", new Color(1, 1, 1, 0.5f));
        }

        /// <summary>
        /// Inactive preview with a trigger capsule left at its default size.
        /// </summary>
        private static EntityPreview Preview(string name, Transform parent)
        {
            var go = Child(name, parent, active: false);
            Trigger(go.AddComponent<CapsuleCollider2D>());
            return go.AddComponent<EntityPreview>();
        }

        /// <summary>
        /// Inactive indicator carrying its own LineRenderer.
        /// </summary>
        private static UX.RangeIndicator Range(string name, Transform parent)
        {
            var go = Child(name, parent, active: false);
            go.AddComponent<LineRenderer>();
            return go.AddComponent<UX.RangeIndicator>();
        }
    }
}
