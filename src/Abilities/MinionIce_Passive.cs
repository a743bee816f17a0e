/*
 * Ice minion passive that toggles between Defend and Attack states. Defend registers this as the
 * damage modifier, swaps in defend idle and move clips, and slows movement. It also limits
 * direction changes while following a commander and blocks attacking and seeking; Attack undoes
 * each step. While defending, hits from a source on the side the minion faces are reduced by
 * TakeDamageReduce.
 */
using Cores;
using Entities;
using Kryz.CharacterStats;
using UnityEngine;

namespace Abilities
{
    public class MinionIce_Passive : AbilityBase, ITakeDamageModifier
    {
        private Entity Self;

        public override AbilityInteractType InteractType { get; } = AbilityInteractType.Interact;

        public Animancer.ClipTransition defendClip;
        public Animancer.ClipTransition moveClip;

        private StatModifier speedModifier;

        private float SpeedReduce;
        private float TakeDamageReduce;

        public MinionIceState state;

        public override void OnAwake()
        {
            Self = GetComponent<Entity>();
            var card = Cards.CardsConfig.GetCard("minion_ice");
            SpeedReduce = card.CustomValue("speed_reduce");
            TakeDamageReduce = card.CustomValue("take_damage_reduce");
            // A negative PercentAdd slows the entity: a speed_reduce of 0.3 gives -30% move speed.
            speedModifier = new StatModifier(-SpeedReduce, StatModType.PercentAdd);
        }

        private void SwitchDefend()
        {
            state = MinionIceState.Defend;
            Self.TakeDamageModifier = this;
            Self.Override_IdleClip = defendClip;
            Self.Override_MoveClip = moveClip;
            Self.LimitChangingDirectionWhenFollowingCommander = true;
            // Replays the current idle or move animation so the override clip takes effect at
            // once.
            RefreshAnim();
            Self.AddModify_MoveSpeed(speedModifier);
            Self.BlockingAttackSources.Add(this);
            Self.BlockingSeekSources.Add(this);
        }

        private void SwitchAttack()
        {
            state = MinionIceState.Attack;
            Self.TakeDamageModifier = null;
            Self.Override_IdleClip = null;
            Self.Override_MoveClip = null;
            Self.LimitChangingDirectionWhenFollowingCommander = false;
            RefreshAnim();
            Self.RemoveModify_MoveSpeed(speedModifier);
            Self.BlockingAttackSources.Remove(this);
            Self.BlockingSeekSources.Remove(this);
        }

        private void RefreshAnim()
        {
            // Checks the base clips, so only an entity that is idling or moving is replayed.
            if (Self.animancer.IsPlayingClip(Self.idleClip.Clip))
            {
                Self.PlayIdle();
                return;
            }

            if (Self.animancer.IsPlayingClip(Self.moveClip.Clip))
            {
                Self.PlayMove();
            }
        }

        public float OnTakeDamage(float damage, Transform damageSource)
        {
            // Without a source position the facing test cannot run, so the damage passes
            // unchanged.
            if (damageSource == null) return damage;
            LookDirection lookDirection = Self.lookDirection;
            float selfX = Self.transform.position.x;
            float sourceX = damageSource.position.x;

            // Facing is judged on x only: a source at the same x as the minion never counts as in
            // front.
            bool isFacingSource =
                (lookDirection == LookDirection.Right && sourceX > selfX) ||
                (lookDirection == LookDirection.Left && sourceX < selfX);

            if (isFacingSource)
            {
                // With a reduce of 0.4, a 100-damage hit from the front becomes 60.
                damage *= (1f - TakeDamageReduce);
            }

            return damage;
        }
    }
}
