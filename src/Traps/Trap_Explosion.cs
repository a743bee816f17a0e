/*
 * One-shot explosive trap. The first trigger starts a delay. When the delay ends, the trap spawns
 * an explosion effect and remnants at its foot position, damages every target in its AOE detector
 * by a random amount within the damage range, and then starts its own death.
 */
using Cores;
using Entities;
using Projectiles;
using UnityEngine;
using Maps;

namespace Traps
{
    public class Trap_Explosion : AbstractTrap
    {
        [SerializeField] private float delay = 1.5f;
        /// <summary>
        /// x and y are the lower and upper bounds passed to Random.Range, and the float overload
        /// can return either bound.
        /// </summary>
        [SerializeField] private Vector2 damage = new(60f, 90f);

        [Space, SerializeField] private GameObject vfx;
        [SerializeField] private GameObject remnants;

        [Space, SerializeField] private ProjectileAOE aoeDetector;

        private bool IsTriggered { get; set; }

        protected override void Awake()
        {
            base.Awake();

            aoeDetector.SetOwner(Self);
        }

        public override async void OnTrigger(Entity entity)
        {
            // Triggers during the delay or afterwards are ignored, so the trap explodes only once.
            if (IsTriggered) return;

            IsTriggered = true;

            await BattleTask.Delay(delay);
            Explode();
        }

        private void Explode()
        {
            var explosion = Instantiate(vfx, LevelContainer.Projectiles);
            explosion.transform.position = Self.FootPosition;

            var remnant = Instantiate(remnants, LevelContainer.Projectiles);
            remnant.transform.position = Self.FootPosition;
            
            foreach (var target in aoeDetector.Targets)
            {
                OnProjectileHit(target);
            }

            Self.OnStartDeath();
        }

        private void OnProjectileHit(Entity hitTarget)
        {
            hitTarget.TakeDamage(Random.Range(damage.x, damage.y));
        }
    }
}
