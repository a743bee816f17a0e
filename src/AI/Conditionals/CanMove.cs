/*
 * Behavior tree check that succeeds unless the entity's IsMovePrevent flag is set, in which case
 * it fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace AI.Conditionals
{
    public class CanMove : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (Self.IsMovePrevent)
            {
                return TaskStatus.Failure;
            }
            
            return TaskStatus.Success;
        }
    }
}
