/*
 * Behavior-tree reference that resolves to the action supplied by the entity's attack component,
 * or to null without one.
 */
using BehaviorDesigner.Runtime;
using Cores;
using Entities;

namespace AI.Actions
{
    public class Attack_Ref : ActionRef
    {
        protected override EntityAction LoadRef()
        {
            if (Self.attack == null) return null;
            return Self.attack.Action;
        }
    }
}
