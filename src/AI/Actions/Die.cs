/*
 * Death action that removes the entity from the battle and raises OnDeath. It disables movement,
 * the hit box, the health bar and the detectors, and clears stun and move-block sources. It then
 * plays the death animation, or returns the entity to the pool at once for a forced death.
 */
using Cores;
using Cysharp.Threading.Tasks;
using Entities;

namespace AI.Actions
{
    public class Die : EntityAction
    {
        public override async void OnStart()
        {
            if (Self.type == EntityType.Special) Self.DeactivateSpecialBuff();
            
            TDGame.Battle.RemoveEntity(Self);
            Self.OnDeath?.Invoke(Self);
            if (Self.Agent) Self.Agent.enabled = false;
            Self.hitBox.enabled = false;
            if (Self.heathBar) Self.heathBar.gameObject.SetActive(false);
            if (Self.attackDetector) Self.attackDetector.gameObject.SetActive(false);
            if (Self.findingDetector) Self.findingDetector.gameObject.SetActive(false);
            if (Self.simulator_Obstacle) Self.simulator_Obstacle.enabled = false;
            Self.stunSources.Clear();
            Self.movePreventSources.Clear();
            
            if (!Self.IsForceDeath) Self.PlayDeath().Forget();
            else Self.ReturnPool();
        }

        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            // Returns Running so the tree stays in the death state.
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
        }
    }
}
