/*
 * Speed buff whose strength is read from the "special_speed" card config. On add, a movable entity
 * gets a flat move-speed modifier. An attackable entity gets a flat attack-speed modifier and a
 * second, per-entity attack-speed modifier. That second modifier is recalculated from lost health
 * whenever the entity's health changes. OnRemove takes all of them off and detaches the health
 * handler.
 */
using Cards;
using Entities;
using Kryz.CharacterStats;
using System.Collections.Generic;

namespace Effects {
    public class Effect_SpecialSpeed : Effect {
        private readonly StatModifier MoveSpeedModifier;
        private readonly StatModifier AttackSpeedModifier;
        private readonly float HealthLossRate;
        private readonly float AttackSpeedBase;

        /// <summary>
        /// One shared effect object can serve many entities, so each entity's health-scaled
        /// modifier is kept here and found again in OnRemove and CalculateAttackSpeed.
        /// </summary>
        readonly Dictionary<Entity, StatModifier> AttackSpeedModifiers = new();

        public Effect_SpecialSpeed() {
            duration = Infinity;

            CardConfig card = CardsConfig.GetCard("special_speed");
            float move_speed = card.CustomValue("move_speed");
            MoveSpeedModifier = new(move_speed, StatModType.PercentAdd);
            float attack_speed = card.CustomValue("attack_speed");
            AttackSpeedModifier = new(attack_speed, StatModType.PercentAdd);
            HealthLossRate = card.CustomValue("health_loss_rate");
            AttackSpeedBase = card.CustomValue("attack_speed_by_hp");
        }

        public override void OnAdd(Entity self) {
            if (self.Movable) { self.AddModify_MoveSpeed(MoveSpeedModifier); }
            if (self.Attackable) {
                self.AddModify_AttackSpeed(AttackSpeedModifier);
                var modifier = new StatModifier(0, StatModType.PercentAdd);
                AttackSpeedModifiers.Add(self, modifier);
                self.AddModify_AttackSpeed(modifier);

                // Unsubscribing first keeps the handler from being attached twice if OnAdd runs
                // again for the same entity.
                self.OnHealthChanged -= CalculateAttackSpeed;
                self.OnHealthChanged += CalculateAttackSpeed;
                CalculateAttackSpeed(self);
            }
        }

        public override void OnRemove(Entity self) {
            if (self.Movable) { self.RemoveModify_MoveSpeed(MoveSpeedModifier); }
            if (self.Attackable) {
                self.RemoveModify_AttackSpeed(AttackSpeedModifier);

                self.OnHealthChanged -= CalculateAttackSpeed;
                // Throws KeyNotFoundException if this entity never went through the attackable
                // branch of OnAdd.
                var modifier = AttackSpeedModifiers[self];
                AttackSpeedModifiers.Remove(self);
                self.RemoveModify_AttackSpeed(modifier);
            }
        }

        void CalculateAttackSpeed(Entity self) {
            if (!self.Attackable) { return; }
            // Worked example: HealthLostPercent 0.3, HealthLossRate 0.1 and AttackSpeedBase 0.05
            // give 0.3 / 0.1 * 0.05 = 0.15. The modifier is changed in place rather than replaced.
            AttackSpeedModifiers[self].Value = self.HealthLostPercent / HealthLossRate * AttackSpeedBase;
            // Marks attack speed for recalculation, since the modifier's value changed without
            // being re-added.
            self.AttackSpeed_SetDirty();
        }
    }
}
