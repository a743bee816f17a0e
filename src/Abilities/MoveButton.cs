/*
 * UI button that starts relocating an entity and is enabled only while battle gold covers the move
 * cost. Show stores the entity, subscribes CheckInteractable to currency changes and checks once
 * right away, and Hide unsubscribes. Clicking clears the current selection and hands the entity to
 * the placer's move mode.
 */
using Cores;
using Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Abilities
{
    public class MoveButton : ActionButton
    {
        [SerializeField] private Button button;

        private Entity self;

        private void Awake()
        {
            button.onClick.AddListener(OnUse);
        }

        public override void Show(Entity entity)
        {
            gameObject.SetActive(true);

            self = entity;

            // Removing the handler first keeps repeated Show calls from subscribing it twice.
            TDGame.Battle.OnCurrencyChanged -= CheckInteractable;
            TDGame.Battle.OnCurrencyChanged += CheckInteractable;

            CheckInteractable();
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
            TDGame.Battle.OnCurrencyChanged -= CheckInteractable;
        }

        private void OnUse()
        {
            //Move Heroes to selected position
            SelectHandler.Main.SelectedEntity = null;
            EntityPlacer.Main.StartMove(self);
        }

        private void CheckInteractable()
        {
            //Cost 10 Gold to move
            var isInteractable = TDGame.Battle.Gold >= Constant.MoveCost;
            button.interactable = isInteractable;
        }
    }
}
