/*
 * A ranged attack that fires one to three homing projectiles at the current target, with random
 * waits between them. The count is rolled on every shot from the minion_archer card's two passive
 * rates.
 */
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public class AttackMinionArcher : AttackRanged
    {
        public Vector2 delayShoot = new Vector2(0.05f, 0.1f);
        
        public override EntityAction Action { get; } = new Attack_MinionArcher();
    }

    public class Attack_MinionArcher : Attack_Ranged
    {
        private float PassiveRate2;
        private float PassiveRate3;
        private AttackMinionArcher Ref;
        /// <summary>
        /// A System.Random owned by this action, separate from UnityEngine.Random.
        /// </summary>
        private System.Random random;


        public override void OnAwake()
        {
            base.OnAwake();

            CardConfig card = CardsConfig.GetCard("minion_archer");
            PassiveRate2 = card.CustomValue("passive_rate_2");
            PassiveRate3 = card.CustomValue("passive_rate_3");
            Ref = (AttackMinionArcher) Self.attack;
            random = new System.Random();
        }

        protected override void StartShoot()
        {
            // NextDouble lies in [0,1). For example, with rate3 0.1 and rate2 0.2, a roll up to
            // 0.1 gives 3, up to 0.3 gives 2, and anything else gives 1.
            var rate = random.NextDouble();

            int count = 1;
            if (rate <= PassiveRate3)
            {
                count = 3;
            }
            else if (rate <= PassiveRate2 + PassiveRate3)
            {
                count = 2;
            }

            Shoot(Self.AttackingTarget, count).Forget();
        }

        private async UniTask Shoot(Entity target, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    // Later shots wait first; every shot homes on the same target captured when
                    // the attack began.
                    await BattleTask.DelayRandom(Ref.delayShoot);
                }
                
                Projectile.ShootHoming(Self, target, Ref.shootPoint.position, OnHit, Ref.projectile, ProjectileParam.Prefab);
            }
        }
    }
}
