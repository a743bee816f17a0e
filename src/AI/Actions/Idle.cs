/*
 * Idle action that plays the idle animation, runs until interrupted, and records the frame it
 * ended on in LastIdleFrame.
 */
using BehaviorDesigner.Runtime.Tasks;
using Cores;
using Entities;
using UnityEngine;

namespace AI.Actions
{
    public class Idle : EntityAction
    {
        public override void OnStart()
        {
            Self.PlayIdle();
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            Self.LastIdleFrame = Time.frameCount;
        }
    }
}
