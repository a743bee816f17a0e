/*
 * UI button that recalls an entity together with its minions. Its displayed cost is the sum of the
 * entity's recall return and its minions' recall return. That cost is computed in Show only.
 * Clicking recalls the minions before the entity, then has the card panel recompute which cards
 * are usable.
 */
using Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Abilities
{
    public class RecallButton : ActionButton
    {
        [SerializeField] private Button button;
        [SerializeField] private CurrencyView costView;

        private Entity self;

        private void Awake()
        {
            button.onClick.AddListener(OnUse);
        }

        public override void Show(Entity entity)
        {
            gameObject.SetActive(true);

            self = entity;

            CalculateCost();
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
        }

        private void CalculateCost()
        {
            var cost = self.RecallReturn + self.RecallMinionsReturn;
            costView.Set(cost);
        }

        private void OnUse()
        {
            self.RecallMinions();
            self.Recall();

            //Recalculate card cooldown to avoid summon hero card that are still exist
            Cards.CardPanel.Main.RecalculateUsable();
        }
    }
}
