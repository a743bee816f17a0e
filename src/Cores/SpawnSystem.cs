/*
 * Defines the per-day spawn data (days, timed waves, region groups and monster counts) and spawns
 * it. StartSpawn adds up the day's monsters into the battle counters, then starts every wave at
 * once. Each wave waits its own time and then spawns its groups in order, one monster at a time
 * with a short random pause, at points generated for the group's region.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Entities;
using Maps;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Random = UnityEngine.Random;

namespace Cores
{
    [System.Serializable]
    public class DayConfig
    {
        public int day;
        public int gold = 10;
        public List<SpawnWave> waves = new List<SpawnWave>();
    }

    [System.Serializable]
    public class SpawnWave
    {
        public float time;
        public List<SpawnGroup> groups = new List<SpawnGroup>();
    }

    [System.Serializable]
    public class SpawnGroup
    {
        public Spawns.RegionID region;
        public List<SpawnUnit> monsters;
    }

    [System.Serializable]
    public class SpawnUnit
    {
        public string id;
        public int amount = 1;
    }

    public class SpawnSystem : MonoBehaviour
    {
        public static SpawnSystem Main;

        void Awake()
        {
            Main = this;
        }

        public void StartSpawn(int day)
        {
            // day is 1-based, as in LevelConfig.GetDay, so day 0 throws.
            var config = TDGame.Battle.Config.days[day - 1];

            TDGame.Battle.TotalMonstersThisTurn = 0;
            TDGame.Battle.TotalKilledMonstersThisTurn = 0;

            foreach (var i in config.waves)
            {
                foreach (var j in i.groups)
                {
                    foreach (var k in j.monsters)
                    {
                        TDGame.Battle.TotalMonstersThisTurn += k.amount;
                    }
                }
            }

            foreach (var i in config.waves)
            {
                // Waves are not awaited, so they run side by side, and each wave's time counts
                // from this call, not from the previous wave.
                SpawnWave(i).Forget();
            }
        }

        public async UniTask SpawnWave(SpawnWave wave)
        {
            await BattleTask.Delay(wave.time);

            foreach (var i in wave.groups)
            {
                var spawnAmount = i.monsters.Sum(monsters => monsters.amount);
                // One point is generated per monster in the group, and pointIndex walks them
                // across all units; for example, amounts of 2 and 3 use points 0 to 4.
                var positions = Spawns.SpawnRegion.Regions[i.region].GenPoints(spawnAmount);
                var pointIndex = 0;
                foreach (var monsters in i.monsters)
                {
                    for (var j = 0; j < monsters.amount; j++)
                    {
                        await BattleTask.Delay(Random.Range(0.15f, 0.35f));
                        (await Spawn(monsters.id, positions[pointIndex])).SpawnRegionID = i.region;
                        pointIndex++;
                    }
                }
            }
        }

        public async UniTask<Entity> Spawn(string id, Vector2 position, bool isSummoned = false)
        {
            var monster = (await Addressables.InstantiateAsync(id, LevelContainer.Entities)).GetComponent<Entity>();
            monster.name = monster.ID + " (" + monster.GetInstanceID() + ")";
            // The agent is switched off for the teleport and turned back on at the new spot.
            monster.DisableAgent();
            monster.Teleport(position);
            monster.EnableAgent();
            monster.IsSummoned = isSummoned;
            return monster;
        }

        public async UniTask SpawnMinion(string id, int amount, Vector2 center)
        {
            for (int i = 0; i < amount; i++)
            {
                // Positions fall within a radius of 3 around center, and the minions spawn one
                // after another.
                Vector2 position = center + Random.insideUnitCircle * 3;
                await Spawn(id, position);
            }
        }

        public void DeSpawn(List<Entity> entities)
        {
            // Loops over a copy, so the loop is unaffected if the list changes while instances are
            // released.
            foreach (var i in entities.ToArray())
            {
                Addressables.ReleaseInstance(i.gameObject);
            }
        }

        public void KillAllMonsters()
        {
            DeSpawn(TDGame.Battle.Monsters);
        }
    }
}
