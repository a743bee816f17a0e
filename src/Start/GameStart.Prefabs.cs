/*
 * Builds every prefab and asset the game loads by key and stores each in Addressables.Catalog
 * under that key. Catalog makes an inactive Prefabs root, loads the card and level JSON into
 * ScriptableObjects, then builds projectiles, entities, specials, traps and maps. That order
 * matters: entity builders take the projectiles made above them, Map copies the main tower built
 * earlier, and Body looks up each id's card through Configs, so the cards must be loaded before
 * any Body call. Set writes fields by name through reflection, so the builders can wire private
 * serialized fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Abilities;
using AI.Actions;
using AI.Conditionals;
using Animancer;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Cards;
using Entities;
using Maps;
using Projectiles;
using Spawns;
using Specials;
using TMPro;
using Traps;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UX;

namespace Cores
{
    // The content that Unity's Addressables catalog holds: the JSON configs, one prefab per card,
    // the projectiles and effects they use, the maps with their surfaces, and blank art.
    public static partial class GameStart
    {
        /// <summary>
        /// Inactive root that every prefab, effect and cell template is parented under; Run in
        /// GameStart.cs also parents its blessing and buff cells here, which is why it calls
        /// Catalog first.
        /// </summary>
        private static Transform prefabs;
        /// <summary>
        /// Card configs read from cards_config.json; Configs, and so Body and the art keys, read
        /// from it, so it must be loaded before either.
        /// </summary>
        private static CardsConfig cards;

        private static void Catalog()
        {
            // The root is switched off at once, so each object later parented under it is inactive
            // in the hierarchy and stays a template.
            prefabs = new GameObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);

            cards = Load<CardsConfig>("cards_config");
            // The level configs are only registered in the catalog under their keys; nothing here
            // keeps them.
            Load<LevelConfig>("level_1");
            Load<LevelConfig>("level_2");
            // Each card id gives an art_ sprite key, and five buff icon keys are added on top: ids
            // hero_archer and enemy_orc give art_hero_archer and art_enemy_orc, plus
            // buff_icon_gold through buff_icon_sale.
            var ids = Configs().Select(c => c.id).ToList();
            foreach (var key in ids.Select(id => $"art_{id}").Concat(new[] { "gold", "heal", "shield", "speed", "sale" }.Select(k => $"buff_icon_{k}")))
                Addressables.Catalog[key] = new Sprite { name = key };

            // Projectiles come first because the entity builders below pass them into Ranged,
            // skills and traps. Only the two Physic shots, spike and piercing_arrow, get a trigger
            // collider in Shot; the rest use the default Distance hit.
            var arrow = Shot<HomingProjectile>("arrow", ProjectileTarget.Target, ProjectileTrajectory.Line, 8);
            var bolt = Shot<Projectile>("bolt", ProjectileTarget.Target, ProjectileTrajectory.Curve, 2);
            var spike = Shot<Projectile>("spike", ProjectileTarget.Direction, ProjectileTrajectory.Line, 6, ProjectileHitMethod.Physic);
            var piercing = Shot<Projectile>("piercing_arrow", ProjectileTarget.Direction, ProjectileTrajectory.Line, 10, ProjectileHitMethod.Physic);
            // Shot fills only the shared fields, so flags peculiar to one projectile are set after
            // it returns.
            piercing.dontDestroyWhenHit = true;
            var bomb = Shot<Projectile>("bomb", ProjectileTarget.Position, ProjectileTrajectory.Curve, 1.5f);
            // The blast area is a child of the bomb, so its collider is part of the bomb prefab;
            // the fireball's blast uses radius 0.8 against the bomb's 1.2.
            bomb.Set("aoe", Area("blast", bomb.transform, 1.2f));
            var fireball = Shot<Projectile>("fireball", ProjectileTarget.Position, ProjectileTrajectory.Curve, 2);
            fireball.Set("aoe", Area("blast", fireball.transform, 0.8f));
            var orb = Shot<HomingProjectile>("hypno_orb", ProjectileTarget.Target, ProjectileTrajectory.Curve, 1.5f);

            // Heroes
            var heroArcher = Body("hero_archer", EntityType.Hero);
            // Skill returns the added component, so Set can chain on it to write the skill's
            // projectile field with the piercing arrow.
            Ranged<AttackHeroArcher>(heroArcher, arrow);
            Skill<Skill_HeroArcher>(heroArcher).Set("projectile", piercing);

            var fireMage = Body("hero_fire_mage", EntityType.Hero);
            var fireAttack = Ranged<AttackHeroFireMage>(fireMage, fireball);
            fireAttack.audios = new List<AudioClip> { new AudioClip { name = "fire" } };
            // The attack reuses the AudioSource that Body put on the hero, so this works only
            // after Body has run for fire_mage.
            fireAttack.source = fireMage.GetComponent<AudioSource>();
            // fire_spread and fire_zone are parented under the Prefabs root, not under the hero,
            // so they are separate templates rather than parts of the hero prefab.
            fireAttack.aoeDetect = Area("fire_spread", prefabs, 1.5f);
            Skill<Skill_HeroFireMage>(fireMage).Set("maintainClip", Clip("maintain", 8)).Set("detect", Area("fire_zone", prefabs, 1.5f))
                .Set("vfxHit", Effect("fire_hit", 0.5f));

            var fish = Body("hero_fish", EntityType.Hero);
            Ranged<AttackHeroFish>(fish, bolt);
            Skill<Skill_HeroFish>(fish).Set("detect", Area("heal_zone", prefabs, 2));

            var prince = Body("hero_prince", EntityType.Hero);
            prince.gameObject.AddComponent<AttackMelee>();
            var slash = Area("slash_zone", prefabs, 2);
            // The slash zone carries an AutoDestroy whose time field is 1.5; Effect does the same
            // through its lifetime argument.
            slash.gameObject.AddComponent<AutoDestroy>().Set("time", 1.5f);
            Skill<Skill_HeroPrince>(prince).Set("detector", slash).Set("vfx", Effect("slash", 0.5f));
            prince.gameObject.AddComponent<HeroPrince_Passive>().Set("vfx", Effect("crown", 1));

            // Minions
            Ranged<AttackMinionArcher>(Body("minion_archer", EntityType.Minion), arrow);
            var mage = Body("minion_mage", EntityType.Minion);
            var knockUp = Ranged<AttackMinionMage>(mage, bolt);
            knockUp.knockUpVfx = Effect("knock_up", 1);
            // The knock-up clip is 0.8 long and carries an on_attack event at 0.4.
            knockUp.knockUpClip = Clip("knock_up", 0.8f).WithEvent("on_attack", 0.4f);
            mage.gameObject.AddComponent<MinionMage_Passive>();
            Body("minion_assassin", EntityType.Minion).gameObject.AddComponent<AttackMinionAssassin>();
            var ice = Body("minion_ice", EntityType.Minion);
            ice.gameObject.AddComponent<AttackMelee>();
            var icePassive = ice.gameObject.AddComponent<MinionIce_Passive>();
            icePassive.defendClip = Clip("defend", 1);
            icePassive.moveClip = Clip("defend_move", 1);
            var royal = Body("minion_royal", EntityType.Minion);
            royal.gameObject.AddComponent<AttackMelee>();
            // The royal vfx hangs under the model, not under the body root.
            royal.gameObject.AddComponent<MinionRoyal_Passive>().vfx = Child("royal_vfx", royal.model.transform).transform;

            // Monsters
            Body("enemy_orc", EntityType.Monster).gameObject.AddComponent<AttackMelee>();
            Ranged<AttackRanged>(Body("enemy_archer", EntityType.Monster), bolt);
            Body("enemy_bat", EntityType.Monster).gameObject.AddComponent<AttackMelee>();

            // Towers
            var mainTower = Body("main_tower", EntityType.MainTower);
            // mainTower is kept in a variable because both Map calls below copy this template into
            // their maps.
            Ranged<AttackRanged>(mainTower, arrow);
            Ranged<AttackRanged>(Body("tower_archer", EntityType.Tower), arrow);
            var bombTower = Body("tower_bomb", EntityType.Tower);
            var bombAttack = Ranged<AttackBomb>(bombTower, bomb);
            // The warning starts inactive and gets a SpriteRenderer and an AlphaTweener.
            bombAttack.warning = Child("warning", bombTower.transform, active: false);
            bombAttack.warning.AddComponent<SpriteRenderer>();
            bombAttack.warning.AddComponent<AlphaTweener>();
            bombAttack.remnant = Effect("bomb_remnant", 3);
            var cross = Body("tower_cross", EntityType.Tower);
            // Four shoot points at 45, 135, 225 and 315 degrees, each 0.4 from the centre:
            // rotating (0.4, 0) by 45 degrees puts shoot_point_45 at about (0.28, 0.28), and the
            // 225 point at about (-0.28, -0.28).
            Ranged<AttackFourDirection>(cross, spike).shootPoints = new[] { 45f, 135f, 225f, 315f }
                .Select(a => Child($"shoot_point_{a}", cross.transform, Quaternion.Euler(0, 0, a) * new Vector3(0.4f, 0)).transform).ToArray();

            // Specials
            Special<Special_Gold>("special_gold");
            Special<Special_Heal>("special_heal");
            Special<Special_Shield>("special_shield");
            Special<Special_Speed>("special_speed");
            Special<Special_Sale>("special_sale");

            // Traps
            var explosion = Body("trap_001", EntityType.Trap);
            explosion.gameObject.AddComponent<Trap_Explosion>().Set("vfx", Effect("explosion", 1)).Set("remnants", Effect("crater", 6))
                .Set("aoeDetector", Area("blast", explosion.transform, 1.5f));
            var fireworks = Body("trap_fireworks", EntityType.Trap);
            // Three rockets, rocket_1 to rocket_3, are children of the trap, each targeting Target
            // at speed 1.5 with its Projectile disabled, and the list goes to the trap's
            // projectiles field.
            fireworks.gameObject.AddComponent<Trap_Fireworks>().Set("projectiles", Enumerable.Range(1, 3).Select(i =>
            {
                var rocket = Child($"rocket_{i}", fireworks.transform).AddComponent<Projectile>();
                rocket.targetType = ProjectileTarget.Target;
                rocket.speed = 1.5f;
                rocket.enabled = false;
                return rocket;
            }).ToList());
            // Effect with lifetime 0 adds no AutoDestroy, so the binding part has none.
            Body("trap_binding", EntityType.Trap).gameObject.AddComponent<Trap_FootBinding>().Set("partPrefab", Effect("binding", 0));
            var hypnotize = Body("trap_hypnotize", EntityType.Trap);
            hypnotize.gameObject.AddComponent<Trap_Hypnotize>().Set("readySignal", Child("ready", hypnotize.transform, active: false))
                .Set("projectile", orb);

            // Both maps take the same main tower template, and each Map call makes its own copy of
            // it.
            Map(1, mainTower, (RegionID.cave_01, new Vector2(-12, 4)), (RegionID.cave_02, new Vector2(12, -4)));
            Map(2, mainTower, (RegionID.cave_01, new Vector2(-12, -6)), (RegionID.river_01, new Vector2(0, 12)));
        }

        /// <summary>
        /// Joins every card list into one sequence, heroes first; Cast widens the heroes list so
        /// the later lists can be appended. The sequence is built again on each call, and Body's
        /// First throws when an id appears in none of the lists.
        /// </summary>
        private static IEnumerable<CardConfig> Configs() => cards.heroes.Cast<CardConfig>().Concat(cards.minions).Concat(cards.monsters)
            .Concat(cards.towers).Concat(cards.specials).Concat(cards.traps).Concat(cards.spells);

        /// <summary>
        /// Reads Data/&lt;key&gt;.json beside the executable into a new instance with
        /// JsonUtility.FromJsonOverwrite, names it by key and registers it; a missing file throws
        /// from File.ReadAllText and stops the start.
        /// </summary>
        private static T Load<T>(string key) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = key;
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", key + ".json")), asset);
            Addressables.Catalog[key] = asset;
            return asset;
        }

        // Sets a serialized field, as the Inspector does.
        internal static T Set<T>(this T target, string field, object value)
        {
            // Walks from the runtime type up through each base class, because DeclaredOnly finds
            // only the fields a type declares itself, which is how a private field of a base class
            // is reached. The first match wins, so a field on the derived type hides a base field
            // of the same name.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (info == null) continue;
                info.SetValue(target, value);
                return target;
            }
            // Reached only when no class in the chain declares the field, so a misspelt name fails
            // here rather than being ignored.
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// SetParent with false keeps the position local to the parent, rect true makes a
        /// RectTransform for UI, and the active state is applied last.
        /// </summary>
        private static GameObject Child(string name, Transform parent, Vector3 position = default, bool active = true, bool rect = false)
        {
            var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Returns the same collider so the caller can set its radius or points in one expression.
        /// </summary>
        private static T Trigger<T>(T collider) where T : Collider2D
        {
            collider.isTrigger = true;
            return collider;
        }

        /// <summary>
        /// Each clip is a fresh AnimationClip with only a name and length.
        /// </summary>
        private static ClipTransition Clip(string name, float length) => new() { Clip = new AnimationClip { name = name, length = length } };

        /// <summary>
        /// An effect template under the Prefabs root with a SpriteRenderer; a positive lifetime
        /// also adds an AutoDestroy with that time, while 0 adds none.
        /// </summary>
        private static GameObject Effect(string name, float lifetime)
        {
            var go = Child(name, prefabs);
            go.AddComponent<SpriteRenderer>();
            if (lifetime > 0) go.AddComponent<AutoDestroy>().Set("time", lifetime);
            return go;
        }

        /// <summary>
        /// A circular trigger of the given radius plus a ProjectileAOE on a child of parent; the
        /// radius is in the parent's local units.
        /// </summary>
        private static ProjectileAOE Area(string name, Transform parent, float radius)
        {
            var go = Child(name, parent);
            Trigger(go.AddComponent<CircleCollider2D>()).radius = radius;
            return go.AddComponent<ProjectileAOE>();
        }

        /// <summary>
        /// Builds a projectile template under the Prefabs root with a SpriteRenderer; only Physic
        /// hits get a trigger circle of radius 0.25, and every shot gets curveHeight 1.
        /// </summary>
        private static T Shot<T>(string name, ProjectileTarget target, ProjectileTrajectory trajectory, float speed,
            ProjectileHitMethod hit = ProjectileHitMethod.Distance) where T : Projectile
        {
            var go = Child(name, prefabs);
            go.AddComponent<SpriteRenderer>();
            if (hit == ProjectileHitMethod.Physic) Trigger(go.AddComponent<CircleCollider2D>()).radius = 0.25f;
            var projectile = go.AddComponent<T>();
            projectile.targetType = target;
            projectile.trajectory = trajectory;
            projectile.speed = speed;
            projectile.hitMethod = hit;
            projectile.curveHeight = 1;
            return projectile;
        }

        // An entity prefab: body, model, shadow, hit box, detectors, agent, animations, health bar, tree.
        private static Entity Body(string id, EntityType type)
        {
            // First throws InvalidOperationException when the id has no card, so every id passed
            // to Body must be in cards_config.json.
            var config = Configs().First(c => c.id == id);
            var go = Child(id, prefabs);
            // Only the main tower gets the MainTower component; every other type gets a plain
            // Entity.
            var entity = (Entity)go.AddComponent(type == EntityType.MainTower ? typeof(Towers.MainTower) : typeof(Entity));
            entity.ID = id;
            entity.type = type;
            go.AddComponent<CapsuleCollider2D>().size = new Vector2(0.6f, 0.9f);
            go.AddComponent<AudioSource>();
            entity.model = Child("model", go.transform);
            entity.model.AddComponent<AnimancerComponent>();
            Child("sprite", entity.model.transform).AddComponent<SpriteRenderer>();
            entity.shadow = Child("shadow", go.transform, new Vector3(0, -0.4f)).transform;
            entity.idleClip = Clip("idle", 1);
            entity.moveClip = Clip("move", 1);
            entity.attackClip = Clip("attack", 0.6f).WithEvent("on_attack", 0.5f);
            entity.deathClip = Clip("death", 1);
            entity.labelTest = Child("label", go.transform, new Vector3(0, 0.9f)).AddComponent<TextMeshProUGUI>();
            HealthBar(go.transform);
            // The entity type decides the optional parts: a NavMeshAgent2D when it can move, and
            // an attack detector when it can attack.
            if (type.CanMove()) go.AddComponent<NavMeshAgent2D>();
            // A card whose atkRange.x is above 0 gets a ring detector made of a polygon trigger;
            // otherwise it gets a circle, and the finding detector below is a circle in every
            // case.
            if (type.CanAttack()) entity.attackDetector = Detector("attack_detector", go.transform, config.atkRange.x > 0);
            // Traps get a finding detector even when their type would not give them one.
            if (type.CanFindingTarget() || type == EntityType.Trap) entity.findingDetector = Detector("finding_detector", go.transform, false);
            go.AddComponent<BehaviorTree>().RootTask = Tree();
            // Registered under its card id, the key the game loads the prefab by.
            Addressables.Catalog[id] = go;
            return entity;
        }

        /// <summary>
        /// The bar starts hidden with alpha 0; hp and a cyan shield image sit under a fill of size
        /// 1 by 0.1, and the shield image starts inactive.
        /// </summary>
        private static void HealthBar(Transform parent)
        {
            var bar = Child("health_bar", parent, new Vector3(0, 0.7f), rect: true);
            bar.AddComponent<CanvasGroup>().alpha = 0;
            var fill = (RectTransform)Child("fill", bar.transform, rect: true).transform;
            fill.sizeDelta = new Vector2(1, 0.1f);
            var hp = Child("hp", fill, rect: true);
            hp.AddComponent<Image>();
            var shield = Child("shield", fill, rect: true, active: false);
            shield.AddComponent<Image>().color = Color.cyan;
            bar.AddComponent<HealthBar>().Set("fillImg", fill).Set("heathFill", hp.transform).Set("shieldFill", shield.transform);
        }

        /// <summary>
        /// The detector gets exactly one trigger collider, a polygon when ring is true or a circle
        /// otherwise, and the matching field is wired.
        /// </summary>
        private static EntityDetector Detector(string name, Transform parent, bool ring)
        {
            var go = Child(name, parent);
            var detector = go.AddComponent<EntityDetector>();
            return ring
                ? detector.Set("polygonCollider", Trigger(go.AddComponent<PolygonCollider2D>()))
                : detector.Set("circleCollider", Trigger(go.AddComponent<CircleCollider2D>()));
        }

        /// <summary>
        /// Adds the attack, gives it the projectile template and a shoot point 0.3 above the
        /// entity, and returns it for further wiring.
        /// </summary>
        private static T Ranged<T>(Entity entity, Projectile projectile) where T : AttackRanged
        {
            var attack = entity.gameObject.AddComponent<T>();
            attack.projectile = projectile;
            attack.shootPoint = Child("shoot_point", entity.transform, new Vector3(0, 0.3f)).transform;
            return attack;
        }

        /// <summary>
        /// Every skill gets a 0.8 clip with an on_active event at 0.5.
        /// </summary>
        private static T Skill<T>(Entity entity) where T : SkillBase
        {
            var skill = entity.gameObject.AddComponent<T>();
            skill.clip = Clip("skill", 0.8f).WithEvent("on_active", 0.5f);
            return skill;
        }

        /// <summary>
        /// Specials are built through Body, so their id needs a card too.
        /// </summary>
        private static void Special<T>(string id) where T : SpecialBuff
        {
            var entity = Body(id, EntityType.Special);
            entity.specialBuff = entity.gameObject.AddComponent<T>();
        }

        // The entity tree that every entity prefab carries, with the conditional aborts of its branches.
        private static Task Tree() => Branch(new Selector(), "", AbortType.None,
            Branch(new Sequence(), "", AbortType.LowerPriority, new IsDeath(), new Die()),
            Branch(new Sequence(), "", AbortType.Both, new IsStunned(), new Stunned()),
            Branch(new Sequence(), "", AbortType.Both, new IsHypnotized(), new UnReachDistanceToSpawnRegion(), new CanMove(), new MoveToSpawnRegion()),
            Branch(new Sequence(), "Move to Requested Point", AbortType.Both, new RequestedMoveToPoint(), new CanMove(), new MoveToRequestedPoint()),
            Branch(new Sequence(), "Cast Skill", AbortType.LowerPriority, new IsCompletedSkillCooldown(), new IsShouldSkillCooldown(), new CastSkill()),
            Branch(new Sequence(), "Attack", AbortType.LowerPriority, new AllowAttack(), new HasAttackingTarget(), new IsCompletedAttackCooldown(), new Attack_Ref()),
            Branch(new Sequence(), "Seek", AbortType.Both, new AllowSeek(), new HasSeekTarget(), new CanMove(), new Seek()),
            Branch(new Sequence(), "Move to Main Tower", AbortType.Both, new HasMainTower(), new CanMove(), new MoveToMainTower()),
            new Idle());

        /// <summary>
        /// Names the composite, sets its abort type and appends the children in order; the order is
        /// the priority a Selector uses, so in Tree death is checked before stun and Idle comes
        /// last.
        /// </summary>
        private static Task Branch(Composite parent, string name, AbortType abort, params Task[] children)
        {
            parent.FriendlyName = name;
            parent.AbortType = abort;
            parent.Children.AddRange(children);
            return parent;
        }

        /// <summary>
        /// Builds map_&lt;id&gt; with entities, projectiles and simulator containers, one square
        /// spawn region per entry and a copy of the main tower, then a separate '&lt;id&gt;
        /// Surfaces' prefab; for id 1 the keys are map_1 and 1 Surfaces.
        /// </summary>
        private static void Map(int id, Entity mainTower, params (RegionID region, Vector2 at)[] regions)
        {
            var map = Child($"map_{id}", prefabs);
            map.AddComponent<Map>();
            var entities = Child("entities", map.transform).transform;
            map.AddComponent<LevelContainer>().Set("entities", entities).Set("projectiles", Child("projectiles", map.transform).transform)
                .Set("simulator3D", Child("simulator", map.transform).transform);
            foreach (var (region, at) in regions)
            {
                var go = Child(region.ToString(), map.transform, at);
                // The points run from -1.5 to 1.5, so each region is a 3 by 3 square centred on
                // its position.
                Trigger(go.AddComponent<PolygonCollider2D>()).points = new[] { new Vector2(-1.5f, -1.5f), new(1.5f, -1.5f), new(1.5f, 1.5f), new(-1.5f, 1.5f) };
                go.AddComponent<SpawnRegion>().id = region;
            }
            // The rename drops the (Clone) suffix that Instantiate adds, so the copy keeps the
            // name main_tower.
            UnityEngine.Object.Instantiate(mainTower.gameObject, entities).name = "main_tower";
            Addressables.Catalog[map.name] = map;

            var surfaces = Child($"{id} Surfaces", prefabs);
            var ground = Child("ground", surfaces.transform).AddComponent<NavMeshSurface>();
            var fly = Child("fly", surfaces.transform).AddComponent<NavMeshSurface>();
            var water = Child("water", surfaces.transform).AddComponent<NavMeshSurface>();
            // Each surface is bound to one agent type: ground, fly or water.
            ground.agentTypeID = AgentType.Ground.ID();
            fly.agentTypeID = AgentType.Fly.ID();
            water.agentTypeID = AgentType.Water.ID();
            surfaces.AddComponent<LevelSurfaces>().Set("groundSurface", ground).Set("flySurface", fly).Set("waterSurface", water);
            Addressables.Catalog[surfaces.name] = surfaces;
        }
    }
}
