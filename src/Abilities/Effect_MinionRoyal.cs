/*
 * Gives the owning entity a percent-add attack damage bonus that grows as its troop shrinks. OnAdd
 * reads final_buff from the minion_royal card, derives an exponent from it, attaches a modifier
 * starting at zero and hides the troop vfx. OnDeath receives a dead member, drops it from the list
 * and unhooks itself from that member's death event. It then recomputes the modifier from how many
 * members have fallen, flags attack damage for recalculation, and raises and stretches the vfx
 * bar.
 */
using System.Collections.Generic;
using Cards;
using Effects;
using Entities;
using Kryz.CharacterStats;
using UnityEngine;

namespace Abilities
{
    public class Effect_MinionRoyal : Effect
    {
        private List<Entity> minions;
        private Entity Self;
        private int TroopAmount;
        private float FinalBuff;

        private float Factor;

        private StatModifier modifier;
        private MinionRoyal_Passive Ref;

        public Effect_MinionRoyal(MinionRoyal_Passive @ref)
        {
            Ref = @ref;
        }

        public override void OnAdd(Entity self)
        {
            Self = self;

            var card = CardsConfig.GetCard("minion_royal");
            FinalBuff = card.CustomValue("final_buff");
            // The exponent makes the bonus equal FinalBuff once one member is left, since
            // remove/current is then TroopAmount-1; e.g. TroopAmount 5 and FinalBuff 2 give log
            // base 4 of 2 = 0.5, and (4/1)^0.5 = 2.
            Factor = Mathf.Log(FinalBuff, TroopAmount - 1);

            modifier = new StatModifier(0, StatModType.PercentAdd);
            self.AddModify_AttackDamage(modifier);

            Ref.vfx.gameObject.SetActive(false);
        }

        public override void OnRemove(Entity self)
        {
        }

        private void OnDeath(Entity deadMinion)
        {
            minions.Remove(deadMinion);
            deadMinion.OnDeath -= OnDeath;

            // The owner's own death only hides the vfx and leaves the modifier value as it was.
            if (deadMinion == Self)
            {
                Ref.vfx.gameObject.SetActive(false);
                return;
            }

            var current = minions.Count;
            var remove = TroopAmount - current;
            Ref.Stack = remove;
            var value = Mathf.Pow((float)remove / current, Factor);
            // The modifier is changed in place, so the stat's cached value is only refreshed by
            // the dirty call that follows.
            modifier.Value = value;
            Self.AttackDamage_SetDirty();

            // update vfx troop
            if (Ref.vfx)
            {
                Ref.vfx.gameObject.SetActive(true);

                var localPosition = Ref.vfx.localPosition;
                // Fallen counts above 3 all share the largest offset and scale.
                localPosition.y = remove switch
                {
                    1 => -0.05f,
                    2 => 0.06f,
                    3 => 0.18f,
                    _ => 0.3f
                };
                Ref.vfx.localPosition = localPosition;

                var localScale = Ref.vfx.localScale;
                localScale.y = remove switch
                {
                    1 => 0.25f,
                    2 => 0.35f,
                    3 => 0.51f,
                    _ => 0.65f
                };
                Ref.vfx.localScale = localScale;
            }
        }
    }
}
