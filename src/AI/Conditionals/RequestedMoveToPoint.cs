/*
 * Succeeds while the entity has a pending request to move to a destination and fails when it has
 * none.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Cores;

namespace AI.Conditionals
{
    public class RequestedMoveToPoint : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (!Self._isRequestedMoveToDestination)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
