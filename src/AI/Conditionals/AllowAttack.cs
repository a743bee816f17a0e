/*
 * Behavior tree check that fails while the entity has any blocking-attack source and succeeds when
 * it has none.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Cores;

namespace AI.Conditionals
{
    public class AllowAttack : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (Self.BlockingAttackSources.Any())
            {
                return TaskStatus.Failure;
            }
            
            return TaskStatus.Success;
        }
    }
}
