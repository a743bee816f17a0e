/*
 * Behavior tree check that succeeds when the entity has an attacking target and fails when that
 * target is null.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace AI.Conditionals
{
    public class HasAttackingTarget : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (Self.AttackingTarget == null)
            {
                return TaskStatus.Failure;
            }
            
            return TaskStatus.Success;
        }
    }
}
