/*
 * Moves to the spawn region indexed by the entity's SpawnRegionID, stopping within
 * ReachDistanceToSpawnRegion.
 */
using Entities;
using Spawns;
using UnityEngine;

namespace AI.Actions
{
    public class MoveToSpawnRegion : _EntityAction_Move
    {
        protected override Vector2 GetDestination()
        {
            // SpawnRegionID must be a valid index into SpawnRegion.Regions.
            return SpawnRegion.Regions[Self.SpawnRegionID].transform.position;
        }

        protected override float GetReachedDistance()
        {
            return Self.ReachDistanceToSpawnRegion;
        }

        protected override void OnSuccess()
        {
        }
    }
}
