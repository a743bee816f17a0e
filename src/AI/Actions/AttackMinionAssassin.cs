/*
 * Reuses the melee attack component, supplying Attack_MinionAssassin as its action.
 */
using Entities;

namespace AI.Actions
{
    public class AttackMinionAssassin : AttackMelee
    {
        public override EntityAction Action { get; } = new Attack_MinionAssassin();
    }
}
