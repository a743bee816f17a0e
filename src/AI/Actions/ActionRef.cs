/*
 * Adapts a Behavior Designer action task to an EntityAction returned by a subclass. On awake it
 * binds the task's Entity to that action and runs its awake step, then forwards start, update and
 * end to it, returning its status.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Entities;
using UnityEngine;

namespace AI.Actions
{
    public abstract class ActionRef : Action
    {
        protected Entity Self;
        protected EntityAction RefAction;
        
        /// <summary>
        /// Called once from OnAwake after Self is assigned, so implementations may read Self.
        /// </summary>
        protected abstract EntityAction LoadRef();
        
        public override void OnAwake()
        {
            Self = GetComponent<Entity>();
            RefAction = LoadRef();
            if (RefAction == null)
            {
                return;
            }
            
            RefAction.Self = Self;
            RefAction.OnAwake();
        }

        public override void OnStart()
        {
            RefAction.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            return RefAction.OnUpdate();
        }
        
        public override void OnEnd()
        {
            RefAction.OnEnd();
        }
    }
}
