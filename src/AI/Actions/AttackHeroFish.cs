/*
 * A ranged attack that fires homing projectiles first at the current target, then at randomly
 * chosen other detected targets. It fires up to projectile_amount shots in total, from the
 * hero_fish card, with a random wait drawn from delayShoot between consecutive shots.
 */
using System.Collections.Generic;
using System.Linq;
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public class AttackHeroFish : AttackRanged
    {
        /// <summary>
        /// Passed to BattleTask.DelayRandom as the range of waits between shots.
        /// </summary>
        public Vector2 delayShoot = new Vector2(0.05f, 0.15f);
        
        
        public override EntityAction Action { get; } = new Attack_HeroFish();
    } 
    
    public class Attack_HeroFish : Attack_Ranged
    {
        private int ProjectileAmount;
        private AttackHeroFish Ref;
        
        
        public override void OnAwake()
        {
            base.OnAwake();

            CardConfig card = CardsConfig.GetCard("hero_fish");
            ProjectileAmount = (int) card.CustomValue("projectile_amount");
            Ref = (AttackHeroFish) Self.attack;
        }
        
        protected override void StartShoot()
        {
            var mainTarget = Self.AttackingTarget;
            var targets = new List<Entity> { mainTarget };
            
            List<Entity> others = Self.attackDetector.targets;
            // Random sort keys shuffle the extra targets, and Take caps them. For example, amount
            // 3 with 5 detected gives min(2, 4) = 2 extras; with none detected, Take(-1) adds
            // nothing.
            targets.AddRange(others.Where(target => target != mainTarget)
                .OrderBy(_ => Random.Range(0f, 1f))
                .Take(Mathf.Min(ProjectileAmount - 1, others.Count - 1)));

            Shoot(targets).Forget();
        }

        private async UniTask Shoot(List<Entity> targets)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                // There is no wait before the first shot, so the main target is fired at
                // immediately.
                if (i > 0)
                {
                    await BattleTask.DelayRandom(Ref.delayShoot);
                }
                
                Projectile.ShootHoming(Self, targets[i], Ref.shootPoint.position, OnHit, Ref.projectile, ProjectileParam.Prefab);
            }
        }
    }
}
