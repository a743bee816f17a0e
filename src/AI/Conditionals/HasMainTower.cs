/*
 * Succeeds only when a battle exists and its main tower exists and is alive. The checks run in
 * that order, so later ones never read null.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Cores;

namespace AI.Conditionals
{
    public class HasMainTower : _EntityConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (TDGame.Battle == null || TDGame.Battle.MainTower == null || !TDGame.Battle.MainTower.IsAlive)
            {
                return TaskStatus.Failure;
            }
            
            return TaskStatus.Success;
        }
    }
}
