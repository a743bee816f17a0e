/*
 * Base behavior-tree action for an entity's attack. OnStart sets IsAttacking, faces the target and
 * plays the attack clip. The clip's "on_attack" event calls OnAttack, and its end clears
 * IsAttacking so OnUpdate returns Success. Without a clip, a timed fallback fires the same two
 * callbacks. Subclasses deliver hits through OnHit, which rolls damage, lets ModifyDamage adjust
 * it and passes it to TakeDamage. OnEnd starts a cooldown that keeps IsAttackCooldown set until
 * AllowCooldown holds and AttackCooldown has passed.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public abstract class Attack_Action : EntityAction
    {
        /// <summary>
        /// Set in HandleEvents when the entity has no attack clip; PlayClip then takes the timed
        /// fallback.
        /// </summary>
        private bool NoAttackClip;
        protected abstract void OnAttack();

        public override void OnAwake()
        {
            base.OnAwake();
            HandleEvents();
        }

        protected virtual void HandleEvents()
        {
            if (Self.attackClip.Clip != null)
            {
                Self.attackClip.Events.OnEnd += AttackClip_OnEnd;
                Self.attackClip.Events.AddCallback("on_attack", AttackClip_OnAttack);
            }
            else NoAttackClip = true;
        }

        public override void OnStart()
        {
            Self.IsAttacking = true;
            LookTarget();
            PlayClip();
        }

        protected virtual void LookTarget()
        {
            Self.Look(Self.AttackingTarget);
        }

        protected virtual void PlayClip()
        {
            if (NoAttackClip)
            {
                PlayAttackFake().Forget();
                return;
            }

            Self.PlayAttack();
        }

        async UniTask PlayAttackFake()
        {
            // Both waits scale inversely with AttackSpeed: at speed 2 the hit comes after a 0.175
            // delay and the end after a further 0.225.
            await BattleTask.Delay(0.35f / Self.AttackSpeed);
            AttackClip_OnAttack();
            await BattleTask.Delay(0.45f / Self.AttackSpeed);
            AttackClip_OnEnd();
        }

        protected void AttackClip_OnAttack()
        {
            OnAttack();
        }

        protected virtual void OnHit(Entity hitTarget, Projectiles.Projectile projectile = null)
        {
            if (hitTarget == null) return;
            // Damage is a random roll between the x and y of AttackDamageRange.
            var damage = UnityEngine.Random.Range(Self.AttackDamageRange.x, Self.AttackDamageRange.y);
            damage = ModifyDamage(hitTarget, damage, projectile);
            // The damage source is the projectile's transform when a projectile delivered the hit,
            // otherwise the attacker's own transform.
            DealDamage(hitTarget, damage, projectile == null ? Self.transform : projectile.transform);
        }

        protected virtual float ModifyDamage(Entity hitTarget, float damage, Projectile projectile)
        {
            return damage;
        }

        protected void DealDamage(Entity hitTarget, float damage, Transform damageSource)
        {
            hitTarget.TakeDamage(damage, damageSource);
        }

        protected void AttackClip_OnEnd()
        {
            Self.IsAttacking = false;
        }

        public override TaskStatus OnUpdate()
        {
            if (Self.IsAttacking == false) return TaskStatus.Success;
            return TaskStatus.Running;
        }

        async UniTask StartCooldownAttack()
        {
            Self.IsAttackCooldown = true;
            // The cooldown timer does not begin until AllowCooldown is true; the base value is
            // true, so it starts at once.
            await BattleTask.WaitUntil(() => AllowCooldown);
            await BattleTask.Delay(Self.AttackCooldown);
            Self.IsAttackCooldown = false;
        }

        protected virtual bool AllowCooldown { get; } = true;

        protected virtual bool TargetNoValid()
        {
            return Self.AttackingTarget == null || !Self.AttackingTarget.IsAlive;
        }

        public override void OnEnd()
        {
            Self.IsAttacking = false;
            StartCooldownAttack().Forget();
        }
    }
}
