/*
 * Behavior tree check that fails while the entity has any blocking-seek source and succeeds when
 * it has none.
 */
using System.Linq;
using AI.Actions;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Cores;

namespace AI.Conditionals
{
    public class AllowSeek : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (Self.BlockingSeekSources.Any())
            {
                return TaskStatus.Failure;
            }
            
            return TaskStatus.Success;
        }
    }
}
