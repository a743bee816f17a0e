/*
 * Chases the entity's SeekTarget, resending its position each update, until within the attack stop
 * distance.
 */
using Cores;
using Entities;
using UnityEngine;

namespace AI.Actions
{
    public class Seek : _EntityAction_Move
    {
        protected override Vector2 GetDestination()
        {
            return Self.SeekTarget.transform.position;
        }

        protected override float GetReachedDistance()
        {
            return Self.GetStopDistanceToAttack(Self.SeekTarget);
        }

        protected override void OnSuccess()
        {
        }
    }
}
