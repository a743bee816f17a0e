/*
 * Base for entity behavior-tree actions; at awake it resolves Self from the same GameObject unless
 * Self was already assigned.
 */
using BehaviorDesigner.Runtime.Tasks;
using Entities;
using UnityEngine;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace AI.Actions
{
    public abstract class EntityAction : Action
    {
        public Entity Self;

        public override void OnAwake()
        {
            if (Self is null) Self = GetComponent<Entity>();
        }
    }
}
