/*
 * Trap that holds a finite list of pre-placed projectiles and fires them as homing shots at
 * targets in range. Each shot sequence picks the first target not already being shot at and
 * reserves just enough projectiles to kill it. It also starts a random cooldown, and when that
 * cooldown ends the target search runs again. Once the last projectile leaves the list, the trap
 * starts its own death.
 */
using System.Collections.Generic;
using Cores;
using Entities;
using Projectiles;
using UnityEngine;
using System.Linq;
using Cysharp.Threading.Tasks;
using Maps;

namespace Traps
{
    public class Trap_Fireworks : AbstractTrap
    {
        [SerializeField] private List<Projectile> projectiles;
        [SerializeField] private float damage = 200f;
        [SerializeField] private Vector2 cooldown = new(0.25f, 0.35f);
        [SerializeField] private Vector2 delayRepeat = new(1f, 1.35f);

        private bool IsCooldown;
        /// <summary>
        /// Projectiles that are reserved but not yet fired are already subtracted here, so during a
        /// sequence this count can be lower than projectiles.Count.
        /// </summary>
        private int projectilesAmount;

        protected override void Awake()
        {
            base.Awake();

            projectilesAmount = projectiles.Count;
        }

        public override void OnTrigger(Entity target)
        {
            TryShoot().Forget();
        }


        private async UniTask TryShoot()
        {
            if (projectilesAmount <= 0) return;
            if (Self.findingDetector.NoTarget) return;
            var isAllTargetsShooting = Self.findingDetector.targets.All(t => t.IsFireworksShooting);
            if (isAllTargetsShooting) return;
            if (IsCooldown) return;

            var target = Self.findingDetector.targets.First(t => !t.IsFireworksShooting);
            // The mark stops the sequence that starts after the cooldown from choosing this target
            // again.
            target.IsFireworksShooting = true;
            StartCooldown().Forget();

            // The shot count covers current HP, capped by the projectiles left. For example, 450
            // HP at 200 damage needs ceil(2.25) = 3 shots, and with only 2 left it fires 2.
            var needProjectileAmount = Mathf.Min(Mathf.CeilToInt(target.CurrentHP / damage), projectilesAmount);
            projectilesAmount -= needProjectileAmount;
            for (var i = 0; i < needProjectileAmount; i++)
            {
                if (i > 0)
                {
                    await BattleTask.DelayRandom(delayRepeat);
                }

                Shoot(target);
            }
        }

        private void Shoot(Entity target)
        {
            var projectile = GetProjectile();
            Projectile.ShootHoming(Self, target, transform.position, OnHit, projectile, ProjectileParam.Origin);
            
            // This checks the real list, so death begins when the final projectile is taken, not
            // when it was reserved.
            if (projectiles.Count == 0)
            {
                Self.OnStartDeath();
            }
        }

        private void OnHit(Entity hitTarget, Projectile pro)
        {
            hitTarget.TakeDamage(damage);
        }

        private Projectile GetProjectile()
        {
            var projectile = projectiles.First();
            projectiles.Remove(projectile);

            projectile.enabled = true;
            projectile.transform.SetParent(LevelContainer.Projectiles);
            return projectile;
        }

        private async UniTask StartCooldown()
        {
            IsCooldown = true;
            await BattleTask.DelayRandom(cooldown);
            IsCooldown = false;

            TryShoot().Forget();
        }
    }
}
