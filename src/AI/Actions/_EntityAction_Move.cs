/*
 * Base for NavMeshAgent moves; subclasses supply a destination, a stopping distance and an arrival
 * hook. Start sets the destination and stopping distance and raises agent priority. Each update
 * resends the destination so a moving target is followed, and reports success once the path has
 * settled within stopping distance. Ending resets the path and lowers priority while the agent is
 * on the navmesh.
 */
using BehaviorDesigner.Runtime.Tasks;
using Cores;
using Entities;
using UnityEngine;

namespace AI.Actions
{
    public abstract class _EntityAction_Move : EntityAction
    {
        protected abstract Vector2 GetDestination();
        protected abstract float GetReachedDistance();

        public override void OnStart()
        {
            Self.PlayMove();
            Self.Agent.SetDestination(GetDestination());
            Self.Agent.stoppingDistance = GetReachedDistance();
            Self.RefreshAgentPriority(true);
        }

        public override TaskStatus OnUpdate()
        {
            // Off the navmesh, the move fails instead of waiting.
            if (Self.Agent.isOnNavMesh == false)
            {
                return TaskStatus.Failure;
            }

            if (!Self.Agent.pathPending)
            {
                if (Self.Agent.remainingDistance <= Self.Agent.stoppingDistance)
                {
                    // Arrival needs a computed path, a remaining distance within stoppingDistance,
                    // and either no path or a stopped agent.
                    if (!Self.Agent.hasPath || Self.Agent.velocity.sqrMagnitude == 0f)
                    {
                        OnSuccess();
                        return TaskStatus.Success;
                    }
                }
            }

            SyncAgentDestination();
            RefreshLook();
            return TaskStatus.Running;
        }

        protected abstract void OnSuccess();

        protected virtual void RefreshLook()
        {
            Self.RefreshFlip();
        }

        private void SyncAgentDestination()
        {
            Self.Agent.SetDestination(GetDestination());
        }


        public override void OnEnd()
        {
            if (Self.Agent.isOnNavMesh)
            { 
                Self.Agent.ResetPath();
                Self.RefreshAgentPriority(false);
            }
        }
    }
}
