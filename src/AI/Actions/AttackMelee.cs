/*
 * A melee attack whose attack step applies OnHit directly to the current target, with no
 * projectile.
 */
using AI.Conditionals;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;

namespace AI.Actions
{
    public class AttackMelee : Attack_Mono
    {
        public override EntityAction Action { get; } = new Attack_Melee();
    }
    
    public class Attack_Melee : Attack_Action
    {
        protected override void OnAttack()
        {
            OnHit(Self.AttackingTarget);
        }
    }
}
