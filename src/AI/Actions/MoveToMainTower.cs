/*
 * Moves toward the battle's main tower and stops at the attack stop distance; the tower is looked
 * up again on each start.
 */
using Cores;
using Entities;
using UnityEngine;

namespace AI.Actions
{
    public class MoveToMainTower : _EntityAction_Move
    {
        private Entity MainTower;

        public override void OnStart()
        {
            MainTower = TDGame.Battle.MainTower;
            base.OnStart();
        }

        protected override Vector2 GetDestination()
        {
            // Without a main tower, the destination falls back to the origin.
            if (MainTower == null) return Vector2.zero;
            return MainTower.transform.position;
        }

        protected override float GetReachedDistance()
        {
            return Self.GetStopDistanceToAttack(MainTower);
        }

        protected override void OnSuccess()
        {
        }
    }
}
