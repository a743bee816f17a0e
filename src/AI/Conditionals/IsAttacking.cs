/*
 * Returns Running rather than Success while the entity is attacking, keeping the branch active,
 * and fails once the flag clears.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace AI.Conditionals
{
    public class IsAttacking : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (!Self.IsAttacking)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Running;
        }
    }
}
