/*
 * Behavior tree check that succeeds while the entity is hypnotized and fails otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace AI.Conditionals
{
    public class IsHypnotized : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (!Self.IsHypnotized)
            {
                return TaskStatus.Failure;
            }
            
            return TaskStatus.Success;
        }
    }
}
