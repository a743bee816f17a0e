/*
 * Stun action that plays idle, then the stun animation, and stays Running until the tree moves the
 * entity out of it.
 */
using BehaviorDesigner.Runtime.Tasks;
using Cores;
using Entities;
using UnityEngine;

namespace AI.Actions
{
    public class Stunned : EntityAction
    {
        public override void OnStart()
        {
            Self.PlayIdle();
            Self.PlayStun();
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Running;
        }
    }
}
