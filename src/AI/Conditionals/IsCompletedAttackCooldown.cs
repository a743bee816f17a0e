/*
 * Fails while the entity's attack cooldown is in progress and succeeds once IsAttackCooldown is
 * false.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace AI.Conditionals
{
    public class IsCompletedAttackCooldown : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (Self.IsAttackCooldown)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
