/*
 * Prince hero passive that grows a stack each day and adds flat bonuses of HPPerStack and
 * AtkPerStack per stack to max HP and attack damage. The stack is static, so every instance shares
 * it, and it persists until ResetStack is called. The modifiers are added once at awake with the
 * current stack, then updated in place each day, with the stats marked dirty so they are
 * recomputed.
 */
using Cores;
using Entities;
using Kryz.CharacterStats;
using UnityEngine;

namespace Abilities
{
    public class HeroPrince_Passive : AbilityBase
    {
        private static int CurrentStack;
        private static int DisplayCurrentStack => CurrentStack + 1;

        public static void ResetStack()
        {
            CurrentStack = 0;
        }

        [SerializeField] GameObject vfx;

        private float HPPerStack;
        private float AtkPerStack;

        private StatModifier hpModifier;
        private StatModifier attackModifier;

        private float HPBuff => HPPerStack * CurrentStack;
        private float AttackBuff => AtkPerStack * CurrentStack;

        public override AbilityInteractType InteractType { get; }

        public override void OnAwake()
        {
            var card = Cards.CardsConfig.GetCard("hero_prince");
            HPPerStack = card.CustomValue("health_boost");
            AtkPerStack = card.CustomValue("atk_boost");
            TDGame.Battle.OnDay += OnDay;
            Owner.OnDeath += OnDeath;
            hpModifier = new StatModifier(HPBuff, StatModType.Flat);
            attackModifier = new StatModifier(AttackBuff, StatModType.Flat);
            Owner.AddModify_MaxHP(hpModifier);
            Owner.AddModify_AttackDamage(attackModifier);
        }

        private void OnDeath(Entity entity)
        {
            TDGame.Battle.OnDay -= OnDay;
            GetComponent<Entity>().OnDeath -= OnDeath;
        }

        void OnDay()
        {
            // For example, with 50 HP per stack, going from stack 2 to 3 raises the HP bonus from
            // 100 to 150.
            CurrentStack++;
            hpModifier.Value = HPBuff;
            Owner.MaxHP_SetDirty();
            attackModifier.Value = AttackBuff;
            Owner.AttackDamage_SetDirty();
            Instantiate(vfx, Owner.model.transform, true).transform.position = Owner.FootPosition;
        }
    }
}
