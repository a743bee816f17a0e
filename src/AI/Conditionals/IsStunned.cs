/*
 * Behavior tree check that succeeds while the entity is stunned and fails otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace AI.Conditionals
{
    public class IsStunned : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (!Self.IsStunning)
            {
                return TaskStatus.Failure;
            }
            
            return TaskStatus.Success;
        }
    }
}
