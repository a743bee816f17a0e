/*
 * An inverted check that succeeds once the entity is no longer alive and fails while it lives.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace AI.Conditionals
{
    public class IsDeath : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (!Self.IsAlive)
            {
                return TaskStatus.Success;
            }
            
            return TaskStatus.Failure;
        }
    }
}
