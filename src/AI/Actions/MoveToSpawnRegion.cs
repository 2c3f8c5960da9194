/*
 * Moves the entity to the region in SpawnRegion.Regions at index SpawnRegionID, stopping at its
 * ReachDistanceToSpawnRegion.
 */
using Spawns;
using UnityEngine;

namespace AI.Actions
{
    public class MoveToSpawnRegion : _EntityAction_Move
    {
        protected override Vector2 GetDestination()
        {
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
