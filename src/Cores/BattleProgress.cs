/*
 * Tracks the state of one battle: live entities sorted by team and by type, team-wide effects,
 * gold, and the day and night cycle. StartGame loads the level config for TDGame.LevelID, sets the
 * day count and hero cap, fills the card panel decks, then starts the first day, which schedules
 * the first night right away. AddEntity and RemoveEntity keep every list in step and refresh the
 * UI. Removing a monster that was not summoned counts as a kill, and reaching
 * TotalMonstersThisTurn either wins the level on the last day or moves on to the next day.
 * Removing the main tower ends the battle as a defeat.
 */
using System.Collections.Generic;
using System.Linq;
using Cards;
using Cysharp.Threading.Tasks;
using Effects;
using Entities;
using Screens.Gameplay;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Cores
{
    [DefaultExecutionOrder(int.MinValue)]
    public sealed class BattleProgress
    {
        /// <summary>
        /// Per-type lists kept in step by AddEntity and RemoveEntity according to entity.type;
        /// spells and types without a case go into none of them.
        /// </summary>
        public List<Entity> Heroes = new();
        public List<Entity> Minions = new();
        public List<Entity> Monsters = new();
        public List<Entity> Specials = new();
        public List<Entity> Towers = new();
        /// <summary>
        /// Set when an entity of type MainTower is added, and replaced if another one is added
        /// later. Cleared on removal, which also triggers defeat.
        /// </summary>
        public Entity MainTower;
        /// <summary>
        /// Copied from Config.MaxHero in StartGame and read by ReachMaximumHeroesNumber.
        /// </summary>
        public int MaxHeroesAmount;
        /// <summary>
        /// Split by Team: any entity whose Team is not Ally goes into Enemies. Monsters converted
        /// by SwitchTeam move from Enemies to Allies.
        /// </summary>
        public List<Entity> Allies = new();
        public List<Entity> Enemies = new();

        /// <summary>
        /// Holds every added entity regardless of team or type. NextDay uses it to clear shields,
        /// and OnLateNight uses it to find the monsters that are left.
        /// </summary>
        public List<Entity> Entities = new();

        /// <summary>
        /// Team-wide effects. AddGeneralEffect applies each one to the current members, and
        /// AddEntity applies it to members that join later, so newcomers receive the same effects.
        /// </summary>
        public List<Effect> AlliesEffects = new();
        public List<Effect> EnemiesEffects = new();

        /// <summary>
        /// Set asynchronously by LoadConfig. GoldThisDay, GoldNextDay and StartGame read it, so
        /// they must not run before the load completes.
        /// </summary>
        public LevelConfig Config { get; private set; }


        /// <summary>
        /// Records the effect for the team and applies it to every current member of that team. A
        /// team value other than Ally or Enemy does nothing.
        /// </summary>
        public void AddGeneralEffect(Effect effect, EntityTeam team = EntityTeam.Ally)
        {
            switch (team)
            {
                case EntityTeam.Ally:
                    AlliesEffects.Add(effect);
                    Allies.ForEach(entity => entity.AddEffect(effect));
                    break;
                case EntityTeam.Enemy:
                    EnemiesEffects.Add(effect);
                    Enemies.ForEach(entity => entity.AddEffect(effect));
                    break;
            }
        }

        /// <summary>
        /// Mirrors AddGeneralEffect: it drops the effect from the team list so future members won't
        /// get it, and removes it from each current member.
        /// </summary>
        public void RemoveGeneralEffect(Effect effect, EntityTeam team = EntityTeam.Ally)
        {
            switch (team)
            {
                case EntityTeam.Ally:
                    AlliesEffects.Remove(effect);
                    Allies.ForEach(entity => entity.RemoveEffect(effect));
                    break;
                case EntityTeam.Enemy:
                    EnemiesEffects.Remove(effect);
                    Enemies.ForEach(entity => entity.RemoveEffect(effect));
                    break;
            }
        }

        /// <summary>
        /// True once the hero count reaches or passes the cap. With MaxHeroesAmount 0 it is always
        /// true.
        /// </summary>
        public bool ReachMaximumHeroesNumber => Heroes.Count >= MaxHeroesAmount;
        
        /// <summary>
        /// The order matters. The config must load before the day count, hero cap and gold are read
        /// from it, and the hero count UI refreshes only after MaxHeroesAmount is set.
        /// SwitchFirstDay runs last and is not awaited.
        /// </summary>
        public async UniTask StartGame()
        {
            await LoadConfig();
            ResetEffectStack();
            TotalDays = Config.days.Count;
            CurrentDay = Constant.FirstDay;
            MaxHeroesAmount = Config.MaxHero;
            ScreenBattle.Main.UpdateHeroCount();
            LoadCards();
            SwitchFirstDay();
        }

        private void ResetEffectStack()
        {
            Abilities.HeroPrince_Passive.ResetStack();
        }

        private async UniTask LoadConfig()
        {
            // The addressable key is built from the level id; for example, LevelID 3 loads
            // "level_3".
            Config = await Addressables.LoadAssetAsync<LevelConfig>($"level_{TDGame.LevelID}");
        }

        /// <summary>
        /// Builds one card per configured entity for each panel tab. Player cards get
        /// Random.Range(1, 4) + 3 copies: the int overload excludes its upper bound, so 1 to 3 plus
        /// 3 gives 4 to 6. Monster cards get a fixed 99.
        /// </summary>
        private void LoadCards()
        {
            CardPanel.Main.HeroCards = GameConfig.Entities.heroes.Select(c => new Card(c, EntityType.Hero)
            {
                amount = Random.Range(1, 4) + 3
            }).ToList();

            CardPanel.Main.MinionCards = GameConfig.Entities.minions.Select(c => new Card(c, EntityType.Minion)
            {
                amount = Random.Range(1, 4) + 3
            }).ToList();

            // The entry with id "main_tower" is left out of the buildable tower cards.
            CardPanel.Main.TowerCards = GameConfig.Entities.towers.Where(c => c.id != "main_tower")
                .Select(c =>
                    new Card(c, EntityType.Tower)
                    {
                        amount = Random.Range(1, 4) + 3
                    }).ToList();

            CardPanel.Main.SpecialsCards = GameConfig.Entities.specials.Select(c => new Card(c, EntityType.Special)
            {
                amount = Random.Range(1, 4) + 3
            }).ToList();

            CardPanel.Main.TrapCards = GameConfig.Entities.traps.Select(c => new Card(c, EntityType.Trap)
            {
                amount = Random.Range(1, 4) + 3
            }).ToList();

            CardPanel.Main.SpellCards = GameConfig.Entities.spells.Select(c => new Card(c, EntityType.Spell)
            {
                amount = Random.Range(1, 4) + 3
            }).ToList();

            CardPanel.Main.EnemiesCards = GameConfig.Entities.monsters.Select(c => new Card(c, EntityType.Monster)
            {
                amount = 99
            }).ToList();

            // Opens the hero tab only after every deck has been assigned.
            CardPanel.Main.SwitchTab(EntityType.Hero);
        }

        public void Clear()
        {
            global::Specials.SpecialBuffViews.Main.Reload();
        }

        /// <summary>
        /// Team effects are applied right after the entity joins its team list, so it picks up
        /// every general effect added before it arrived.
        /// </summary>
        public void AddEntity(Entity entity)
        {
            Entities.Add(entity);
            if (entity.Team == EntityTeam.Ally)
            {
                Allies.Add(entity);
                AlliesEffects.ForEach(entity.AddEffect);
            }
            else
            {
                Enemies.Add(entity);
                EnemiesEffects.ForEach(entity.AddEffect);
            }
            
            // Hero changes refresh the hero count and card usability, because
            // ReachMaximumHeroesNumber depends on Heroes. A special activates its buff before the
            // buff views reload, so the reload includes it.
            switch (entity.type)
            {
                case EntityType.MainTower:
                    MainTower = entity;
                    break;
                case EntityType.Hero:
                    Heroes.Add(entity);
                    ScreenBattle.Main.UpdateHeroCount();
                    CardPanel.Main.RecalculateUsable();
                    break;
                case EntityType.Minion:
                    Minions.Add(entity);
                    break;
                case EntityType.Tower:
                    Towers.Add(entity);
                    break;
                case EntityType.Special:
                    Specials.Add(entity);
                    entity.ActiveSpecialBuff();
                    global::Specials.SpecialBuffViews.Main.Reload();
                    break;
                case EntityType.Monster:
                    Monsters.Add(entity);
                    break;
                case EntityType.Spell:
                default:
                    break;
            }
        }

        public void RemoveEntity(Entity entity)
        {
            Entities.Remove(entity);
            if (entity.Team == EntityTeam.Ally)
            {
                Allies.Remove(entity);
            }
            else
            {
                Enemies.Remove(entity);
            }
            
            switch (entity.type)
            {
                // Losing the main tower ends the battle at once through OnDefeated.
                case EntityType.MainTower:
                    MainTower = null;
                    OnDefeated();
                    break;
                case EntityType.Hero:
                    Heroes.Remove(entity);
                    ScreenBattle.Main.UpdateHeroCount();
                    CardPanel.Main.RecalculateUsable();
                    break;
                case EntityType.Minion:
                    Minions.Remove(entity);
                    break;
                case EntityType.Tower:
                    Towers.Remove(entity);
                    break;
                case EntityType.Special:
                    Specials.Remove(entity);
                    global::Specials.SpecialBuffViews.Main.Reload();
                    break;
                // Monster removal feeds the kill count, which may advance the day or end the
                // level.
                case EntityType.Monster:
                    Monsters.Remove(entity);
                    OnEnemyDeath(entity);
                    break;
                case EntityType.Spell:
                default:
                    break;
            }
        }

        /// <summary>
        /// Only monsters switch teams; other types are ignored. The switch counts as a kill through
        /// OnEnemyDeath before the list removals. The entity then joins Allies but stays in
        /// Entities, and its Team value and effects are not changed here.
        /// </summary>
        public void SwitchTeam(Entity entity)
        {
            if (entity.type == EntityType.Monster)
            {
                OnEnemyDeath(entity);
                Enemies.Remove(entity);
                Monsters.Remove(entity);
                Allies.Add(entity);
            }
        }

        /// <summary>
        /// Summoned monsters never count. Example: with TotalMonstersThisTurn 10, the tenth kill of
        /// a monster that was not summoned brings the count to 10; OnVictory runs if it is the last
        /// day, and NextDay runs otherwise.
        /// </summary>
        private void OnEnemyDeath(Entity entity)
        {
            if (entity.IsSummoned)
            {
                return;
            }

            TotalKilledMonstersThisTurn++;
            if (TotalKilledMonstersThisTurn >= TotalMonstersThisTurn)
            {
                if (IsLastDay)
                {
                    OnVictory();
                    return;
                }

                NextDay();
            }
        }


        /// <summary>
        /// Every set, even to the same value, refreshes the gold text, recalculates which cards are
        /// usable and raises OnCurrencyChanged.
        /// </summary>
        public int Gold
        {
            get => _gold;
            set
            {
                _gold = value;
                ScreenBattle.Main.UpdateGold();
                CardPanel.Main.RecalculateUsable();
                OnCurrencyChanged?.Invoke();
            }
        }

        /// <summary>
        /// The setter drives the battle screen's day or night visuals. Any other DayTime value is
        /// only stored.
        /// </summary>
        public DayTime DayTime
        {
            get => _dayTime;
            private set
            {
                _dayTime = value;
                switch (_dayTime)
                {
                    case DayTime.Day:
                        ScreenBattle.Main.OnDay();
                        break;
                    case DayTime.Night:
                        ScreenBattle.Main.OnNight();
                        break;
                }
            }
        }

        public bool IsDay => DayTime == DayTime.Day;

        public bool IsNight => DayTime == DayTime.Night;

        /// <summary>
        /// Compares the current day number with the config's day count. GoldNextDay and
        /// OnEnemyDeath use it to stop at the final day.
        /// </summary>
        public bool IsLastDay => CurrentDay == TotalDays;

        /// <summary>
        /// Extra gold added on top of the configured gold by both GoldThisDay and GoldNextDay.
        /// Setting it refreshes the next-day currency text.
        /// </summary>
        public int BonusGoldNextDay
        {
            get => _bonusGoldNextDay;
            set
            {
                _bonusGoldNextDay = value;
                ScreenBattle.Main.UpdateCurrenciesNextDayTxt();
            }
        }

        public int GoldThisDay
        {
            get
            {
                // Example: a day with 100 gold and a bonus of 20 gives 120.
                return Config.GetDay(CurrentDay).gold + BonusGoldNextDay;
            }
        }

        public int GoldNextDay
        {
            get
            {
                // There is no day after the last one, so this returns 0 instead of asking the
                // config for a day beyond its list.
                if (IsLastDay)
                {
                    return 0;
                }

                return Config.GetDay(CurrentDay + 1).gold + BonusGoldNextDay;
            }
        }


        /// <summary>
        /// The setter refreshes the day label and the next-day gold text, which depends on
        /// CurrentDay.
        /// </summary>
        public int CurrentDay
        {
            get => _currentDay;
            private set
            {
                _currentDay = value;
                UIManager.Main.UpdateDayText();
                ScreenBattle.Main.UpdateCurrenciesNextDayTxt();
            }
        }

        public int TotalDays { get; private set; }

        /// <summary>
        /// Set outside this class; OnEnemyDeath compares the kill count against it.
        /// </summary>
        public int TotalMonstersThisTurn { get; set; }

        public int TotalKilledMonstersThisTurn { get; set; }

        private int _gold;
        private DayTime _dayTime;
        private int _bonusGoldNextDay;
        private int _currentDay;
        /// <summary>
        /// Raised whenever Gold is assigned.
        /// </summary>
        public System.Action OnCurrencyChanged;
        /// <summary>
        /// Raised by SwitchDay after DayTime becomes Day. SwitchFirstDay does not raise it.
        /// </summary>
        public System.Action OnDay;
        /// <summary>
        /// Raised by SwitchNight after DayTime becomes Night and before the transition wait.
        /// </summary>
        public System.Action OnNight;

        /// <summary>
        /// Runs when all of the day's monsters are dead. It opens blessing selection, advances the
        /// day, kills any leftover monsters, clears every entity's shield and ends night for each
        /// special's buff. It then starts the day transition without awaiting it.
        /// </summary>
        private void NextDay()
        {
            Debug.Log($"<color=cyan>WIN DAY {CurrentDay}!</color>");
            Blesses.BlessingManager.Main.StartSelect();
            CurrentDay++;
            OnLateNight();

            foreach (var entity in Entities)
            {
                entity.ClearShield();
            }

            Specials.ForEach(special => { special.specialBuff.OnExitNight(); });
            
            SwitchDay().Forget();
        }

        private void OnVictory()
        {
            TDGame.InBattle = false;
            Debug.Log("<color=yellow>WIN LEVEL!</color>");
        }

        private void OnDefeated()
        {
            TDGame.InBattle = false;
            Debug.Log("<color=orange>DEFEAT! :((</color>");
        }

        /// <summary>
        /// The first day assigns gold with = rather than +=, so it replaces any existing amount. It
        /// skips OnDay and the transition wait, and the night starts immediately.
        /// </summary>
        private async void SwitchFirstDay()
        {
            DayTime = DayTime.Day;
            DayCycle.Main.SetTime(DayTime);
            Gold = GoldThisDay;

            SwitchNight().Forget();
        }

        /// <summary>
        /// Waits Constant.SwitchTimeWait seconds through BattleTask.Delay, so BattleTask.End
        /// cancels the cycle here. The day's gold is added after the wait, and then night begins.
        /// </summary>
        private async UniTask SwitchDay()
        {
            DayTime = DayTime.Day;
            OnDay?.Invoke();
            Abilities.EntityActions.Main.Refresh();

            DayCycle.Main.SetTime(DayTime);
            await BattleTask.Delay(Constant.SwitchTimeWait);

            Gold += GoldThisDay;

            SwitchNight().Forget();
        }

        /// <summary>
        /// Waits 10 seconds, switches to night, refreshes entity actions, then waits SwitchTimeWait
        /// again. Only after that does it notify each special and start spawning for the current
        /// day; those monsters' deaths later drive OnEnemyDeath.
        /// </summary>
        public async UniTask SwitchNight()
        {
            await BattleTask.Delay(10);
            DayTime = DayTime.Night;
            OnNight?.Invoke();
            Abilities.EntityActions.Main.Refresh();

            DayCycle.Main.SetTime(DayTime);
            await BattleTask.Delay(Constant.SwitchTimeWait);

            Specials.ForEach(special => { special.specialBuff.OnEnterNight(); });
            SpawnSystem.Main.StartSpawn(CurrentDay);
        }

        /// <summary>
        /// Starts the death of every monster still in Entities. It loops over a copy made with
        /// ToList, so the loop is unaffected if Entities changes during it.
        /// </summary>
        private void OnLateNight()
        {
            // Remove all remaining monster
            foreach (var entity in Entities.Where(e => e.type == EntityType.Monster).ToList())
            {
                entity.OnStartDeath(false);
            }
        }

        /// <summary>
        /// Pushes each ally's and enemy's speed to its agent. SyncAttackRange and SyncFindingRange
        /// below do the same for the attack and finding detectors.
        /// </summary>
        public void SyncAgent()
        {
            foreach (var ally in Allies)
            {
                ally.SyncSpeedToAgent();
            }

            foreach (var enemy in Enemies)
            {
                enemy.SyncSpeedToAgent();
            }
        }
        public void SyncAttackRange()
        {
            foreach (var ally in Allies)
            {
                ally.SyncAttackDetector();
            }

            foreach (var enemy in Enemies)
            {
                enemy.SyncAttackDetector();
            }
        }

        public void SyncFindingRange()
        {
            foreach (var ally in Allies)
            {
                ally.SyncFindingDetector();
            }

            foreach (var enemy in Enemies)
            {
                enemy.SyncFindingDetector();
            }
        }
    }
}
