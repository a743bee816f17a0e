/*
 * Holds the projectile prefab and shoot point that Attack_Ranged reads to fire, and supplies that
 * action.
 */
using Cores;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public class AttackRanged : Attack_Mono
    {
        public Projectile projectile;
        public Transform shootPoint;

        public override EntityAction Action { get; } = new Attack_Ranged();
    }
}
