/*
 * Mage minion passive that times knock-ups. Night starts a cooldown whose length is rolled between
 * CooldownMin and CooldownMax, and KnockUpReady turns true when it finishes. Each restart clears
 * the flag first.
 */
using Cores;
using Entities;
using UnityEngine;

namespace Abilities
{
    public class MinionMage_Passive : AbilityBase
    {
        public float CooldownMin;
        public float CooldownMax;

        public bool KnockUpReady { get; private set; }

        public override AbilityInteractType InteractType { get; }

        public override void OnAwake()
        {
            TDGame.Battle.OnDay += OnDay;
            TDGame.Battle.OnNight += OnNight;
            var card = Cards.CardsConfig.GetCard("minion_mage");
            CooldownMin = card.CustomValue("cooldown_min");
            CooldownMax = card.CustomValue("cooldown_max");
            OnDay();
        }

        private void OnDay()
        {
        }

        void OnNight()
        {
            StartCooldown();
        }

        public override void OnCooldownCompleted()
        {
            KnockUpReady = true;
        }

        public override void OnPreStartCooldown()
        {
            KnockUpReady = false;
            // Rolled before StartCooldown copies MaxCooldown, so each cycle gets a fresh length;
            // bounds of 4 and 8 give a value between 4 and 8.
            MaxCooldown = Random.Range(CooldownMin, CooldownMax);
        }
    }
}
