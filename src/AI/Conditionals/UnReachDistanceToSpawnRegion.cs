/*
 * Succeeds while the entity is farther than ReachDistanceToSpawnRegion from its own spawn region's
 * position, and fails at or within that distance.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Cores;
using Spawns;
using UnityEngine;

namespace AI.Conditionals
{
    public class UnReachDistanceToSpawnRegion : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            Vector3 spawnPosition = SpawnRegion.Regions[Self.SpawnRegionID].transform.position;
            // The distance is measured in 2D, so z is dropped; for example, (3,4,9) to the origin
            // is 5.
            float distanceToSpawnRegion = Vector2.Distance(Self.transform.position, spawnPosition);
            
            if (!(distanceToSpawnRegion > Self.ReachDistanceToSpawnRegion))
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
