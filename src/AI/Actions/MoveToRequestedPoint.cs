/*
 * Moves to the point stored in _moveToDestination and, on arrival within the default reached
 * distance, releases that move request.
 */
using Cores;
using Entities;
using UnityEngine;

namespace AI.Actions
{
    public class MoveToRequestedPoint : _EntityAction_Move
    {
        protected override Vector2 GetDestination()
        {
            return Self._moveToDestination;
        }

        protected override float GetReachedDistance()
        {
            return Constant.DefaultReachedDistance;
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnSuccess()
        {
            Self.ReleaseRequestMoveToPoint();
        }
    }
}
