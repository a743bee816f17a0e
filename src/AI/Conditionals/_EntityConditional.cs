/*
 * Base conditional that caches the task's Entity component as Self at awake.
 */
using BehaviorDesigner.Runtime.Tasks;
using Entities;

namespace AI.Conditionals
{
    public class _EntityConditional : Conditional
    {
        protected Entity Self;
        
        public override void OnAwake()
        {
            Self = GetComponent<Entity>();
        }
    }
}
