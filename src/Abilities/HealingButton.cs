/*
 * Healing button that, while shown, listens for currency changes. It is enabled only when gold
 * covers the entity's HealingCost and the entity is below max HP. Clicking heals the entity, then
 * reads the cost and interactability again.
 */
using UnityEngine;
using UnityEngine.UI;
using Entities;
using Cores;
using Maps;
using Spawns;

namespace Abilities
{
    public class HealingButton : ActionButton
    {
        [SerializeField] Button button;
        [SerializeField] CurrencyView costView;
        private Entity self;

        void Awake()
        {
            button.onClick.AddListener(OnUse);
        }

        public override void Show(Entity entity)
        {
            gameObject.SetActive(true);

            self = entity;
            // Unsubscribing first keeps repeated Show calls from stacking duplicate handlers.
            TDGame.Battle.OnCurrencyChanged -= OnCurrencyChanged;
            TDGame.Battle.OnCurrencyChanged += OnCurrencyChanged;
            CalculateCost();
            CheckInteractable();
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
            TDGame.Battle.OnCurrencyChanged -= OnCurrencyChanged;
        }

        void CalculateCost()
        {
            costView.Set(self.HealingCost);
        }

        void OnCurrencyChanged()
        {
            CheckInteractable();
        }

        void CheckInteractable()
        {
            bool hasEnoughMoney = TDGame.Battle.Gold >= self.HealingCost;
            bool hasMissingHp = self.CurrentHP < self.MaxHP;

            button.interactable = hasEnoughMoney && hasMissingHp;
        }

        void OnUse()
        {
            self.HealByCost();
            // Refreshed after healing because HP has changed and the cost is read from the entity
            // again.
            CalculateCost();
            CheckInteractable();
        }
    }
}
