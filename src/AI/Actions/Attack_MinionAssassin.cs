/*
 * Melee attack for the assassin minion that adds bonus damage in proportion to the target's lost
 * health. The ratio and a real attack range are read from the "minion_assassin" card at awake.
 */
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public class Attack_MinionAssassin : Attack_Melee
    {
        private float RealAttackRange;
        private float HealthPercent;
        private AttackMinionAssassin Ref;

        public override void OnAwake()
        {
            base.OnAwake();
            var card = Cards.CardsConfig.GetCard("minion_assassin");
            RealAttackRange = card.CustomValue("real_attack_range");
            HealthPercent = card.CustomValue("health_percent");
            // The cast requires the entity's attack component to be an AttackMinionAssassin; any
            // other type throws here.
            Ref = (AttackMinionAssassin)Self.attack;
        }

        public override void OnStart()
        {
            Custom_OnStart().Forget();
        }

        private async UniTask Custom_OnStart()
        {
            Self.IsAttacking = true;
            Self.Look(Self.AttackingTarget);

            var p1 = Self.transform.position;
            var p2 = Self.AttackingTarget.transform.position;
            var reachDistance = (Self.hitBox.size.x + RealAttackRange) / 2f;
            var distance = Vector2.Distance(p1, p2);

            base.OnStart();
        }

        protected override float ModifyDamage(Entity hitTarget, float damage, Projectile projectile)
        {
            // Bonus equals HealthLost times HealthPercent: a target missing 200 HP, with a ratio
            // of 0.1, takes 20 extra.
            var bonusDamage = hitTarget.HealthLost * HealthPercent;
            Debug.Log(hitTarget.HealthLost * HealthPercent);
            return damage + bonusDamage;
        }
    }
}
