/*
 * Behavior tree check that succeeds when the entity has a seek target and fails when that target
 * is null.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace AI.Conditionals
{
    public class HasSeekTarget : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (Self.SeekTarget == null)
            {
                return TaskStatus.Failure;
            }
            
            return TaskStatus.Success;
        }
    }
}
