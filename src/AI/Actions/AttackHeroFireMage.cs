/*
 * A ranged attack that fires toward a point attackRange.y away along the direction to the current
 * target, and plays a random clip on each shot. Each hit spawns an area detector copying the
 * projectile's position, rotation and scale. After 0.1 seconds the area deals a reduced share of
 * attack damage to every target inside it except the one hit directly, then it is destroyed a
 * second later.
 */
using System.Collections.Generic;
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public class AttackHeroFireMage : AttackRanged
    {
        public List<AudioClip> audios;
        public AudioSource source;
        public ProjectileAOE aoeDetect;

        
        public override EntityAction Action { get; } = new Attack_HeroFireMage();
        /// <summary>
        /// The int overload of Random.Range excludes Count, so the picked index stays within
        /// audios.
        /// </summary>
        public void PlaySound() => source.PlayOneShot(audios[Random.Range(0, audios.Count)]);
    }
    
    public class Attack_HeroFireMage : Attack_Ranged
    {
        private float DamageReduce;
        private AttackHeroFireMage Ref;


        public override void OnStart()
        {
            base.OnStart();

            // DamageReduce multiplies AttackDamage for the splash and is re-read from the
            // hero_fire_mage card on every start.
            CardConfig card = CardsConfig.GetCard("hero_fire_mage");
            DamageReduce = card.CustomValue("damage_reduce");
            Ref = (AttackHeroFireMage) Self.attack;
        }

        protected override void OnHit(Entity hitTarget, Projectile projectile = null)
        {
            base.OnHit(hitTarget, projectile);
            
            // Forget lets the spread run in the background so OnHit returns at once. The
            // projectile is dereferenced here, so this path expects one to be passed.
            CreateFireSpread(projectile.transform, hitTarget).Forget();
        }

        protected override void StartShoot()
        {
            Vector2 self = Self.transform.position;
            Vector2 direction = ((Vector2) Self.AttackingTarget.transform.position - self).normalized;
            // The target point has a fixed length. For example, mage at (0,0), target at (3,4) and
            // attackRange.y 5 give direction (0.6,0.8) and point (3,4).
            Vector2 shootPoint = self + direction * Self.attackRange.y;
            
            Projectile.ShootPositioning(Self, shootPoint, Ref.shootPoint.position, OnHit, Ref.projectile, ProjectileParam.Prefab);
            Ref.PlaySound();
        }

        private async UniTask CreateFireSpread(Transform projectile, Entity excludeTarget)
        {
            var aoe = Object.Instantiate(Ref.aoeDetect);
            aoe.SetOwner(Self);
            
            var t = aoe.transform;
            t.position = projectile.position;
            t.rotation = projectile.rotation;
            t.localScale = projectile.localScale;

            // aoe.targets is read only after this wait.
            await BattleTask.Delay(0.1f);

            // For example, AttackDamage 40 and DamageReduce 0.5 give 20 splash damage per target.
            float damage = Self.AttackDamage * DamageReduce;
            foreach (var fireTarget in aoe.targets)
            {
                // The entity hit directly is left out of the splash.
                if (fireTarget == excludeTarget)
                {
                    continue;
                }
                
                DealDamage(fireTarget, damage, aoe.transform);
            }
            
            await BattleTask.Delay(1f);
            
            Object.Destroy(aoe.gameObject);
        }
    }
}
