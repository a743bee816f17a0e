/*
 * Ranged attack action that fires a homing projectile from the attack component's shoot point when
 * the clip's on_attack event arrives.
 */
using Cores;
using Entities;
using Projectiles;
using Maps;
using UnityEngine;

namespace AI.Actions
{
    public class Attack_Ranged : Attack_Action
    {
        private AttackRanged Ref;

        public override void OnAwake()
        {
            base.OnAwake();
            Ref = (AttackRanged)Self.attack;
        }

        protected sealed override void OnAttack()
        {
            // No shot is fired when the target is missing or dead at the moment of the hit.
            if (TargetNoValid()) return;
            StartShoot();
        }

        protected virtual void StartShoot()
        {
            Projectile.ShootHoming(Self, Self.AttackingTarget, Ref.shootPoint.position, OnHit, Ref.projectile, ProjectileParam.Prefab);
        }
    }
}
