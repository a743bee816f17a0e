/*
 * Ranged attack for the mage minion that replaces one shot with a knock-up on a random detected
 * target whenever its passive reports a knock-up ready. OnStart picks and marks the target before
 * the base flow runs, so LookTarget, PlayClip and StartShoot all branch on the same
 * isKnockUpAttack flag. Firing the knock-up restarts the passive's random cooldown instead of
 * launching a projectile.
 */
using System.Linq;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Maps;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public class Attack_MinionMage : Attack_Ranged
    {
        private AttackMinionMage Ref;

        private Abilities.MinionMage_Passive Passive;

        private float KnockUpDamage;
        private float KnockUpDuration;
        private float StunDuration;

        private bool isKnockUpAttack;
        private Entity knockUpTarget;
        private Vector2 targetPosition;

        public override void OnAwake()
        {
            base.OnAwake();
            var card = Cards.CardsConfig.GetCard("minion_mage");
            KnockUpDamage = card.CustomValue("knock_up_damage");
            KnockUpDuration = card.CustomValue("knock_up_duration");
            StunDuration = card.CustomValue("stun_duration");
            Ref = (AttackMinionMage)Self.attack;
            Passive = Self.GetComponent<Abilities.MinionMage_Passive>();
            // These handlers let the knock-up clip end the attack and reach StartShoot the same
            // way the normal attack clip does.
            Ref.knockUpClip.Events.OnEnd += AttackClip_OnEnd;
            Ref.knockUpClip.Events.AddCallback("on_attack", AttackClip_OnAttack);
        }

        public override void OnStart()
        {
            if (Passive.KnockUpReady)
            {
                // Targets already knocked up are excluded; if any ground units remain, only those
                // are kept, so non-ground units are picked only when no ground unit is left.
                var filteredTargets = Self.attackDetector.targets.Where(t => !t.isKnockedUp).ToList();
                if (filteredTargets.Any(t => t.IsGroundUnit())) filteredTargets = filteredTargets.Where(t => t.IsGroundUnit()).ToList();
                if (filteredTargets.Any())
                {
                    isKnockUpAttack = true;
                    // Ordering by a random key picks one candidate at random.
                    knockUpTarget = filteredTargets.OrderBy(_ => Random.Range(0f, 1f)).First();
                    // The position is saved so the effect still has a spot if the target is gone
                    // by the time StartShoot runs.
                    targetPosition = knockUpTarget.FootPosition;
                    knockUpTarget.MarkKnockedUp();
                }
                else isKnockUpAttack = false;
            }
            else isKnockUpAttack = false;

            base.OnStart();
        }

        protected override void LookTarget()
        {
            if (isKnockUpAttack)
            {
                Self.Look(knockUpTarget);
                return;
            }

            base.LookTarget();
        }

        protected override void PlayClip()
        {
            if (isKnockUpAttack)
            {
                Self.PlayAttack(Ref.knockUpClip);
                return;
            }

            base.PlayClip();
        }

        protected override void StartShoot()
        {
            if (isKnockUpAttack)
            {
                // Unity's overloaded bool test is false for a destroyed target; in that case only
                // the effect spawns, at the saved position.
                if (knockUpTarget)
                {
                    Self.Look(knockUpTarget);
                    knockUpTarget.ApplyKnockUp(KnockUpDuration, StunDuration, 0.85f);
                    DealDamage(knockUpTarget, KnockUpDamage, Self.transform);
                    Object.Instantiate(Ref.knockUpVfx, LevelContainer.Projectiles).transform.position = knockUpTarget.FootPosition;
                }
                else
                {
                    Object.Instantiate(Ref.knockUpVfx, LevelContainer.Projectiles).transform.position = targetPosition;
                }
                
                // The cooldown restarts even when the target was lost, so KnockUpReady stays false
                // until it elapses.
                Passive.StartCooldown();
                return;
            }

            base.StartShoot();
        }
    }
}
