/*
 * Singleton panel that shows action buttons for the currently selected entity. During the day,
 * Show adds a move button for towers, specials and traps, and recall and healing buttons for those
 * types and heroes. Each shown button and all of its descendants are recorded in FocusUIs. Hide
 * hides every shown button and clears both lists; Refresh runs Hide then Show when something is
 * selected.
 */
using System.Collections.Generic;
using Cores;
using Entities;
using UnityEngine;

namespace Abilities
{
    public class EntityActions : MonoBehaviour
    {
        public static EntityActions Main;

        List<ActionButton> actions = new();

        [SerializeField] MoveButton moveBtn;
        [SerializeField] RecallButton recallBtn;
        [SerializeField] HealingButton healingBtn;

        public List<Transform> FocusUIs = new();

        private Entity self;

        public void AddFocusUIs(Transform root)
        {
            // Returns every descendant of the given transform in depth-first order.
            IEnumerable<Transform> GetAllChild(Transform _t)
            {
                List<Transform> ts = new();
                foreach (Transform child in _t)
                {
                    ts.Add(child);
                    if (child.childCount > 0)
                        ts.AddRange(GetAllChild(child));
                }

                return ts;
            }

            FocusUIs.Add(root);
            FocusUIs.AddRange(GetAllChild(root));
        }

        public void StopFocusUIs()
        {
            FocusUIs.Clear();
        }

        void Awake()
        {
            // The last instance to awaken becomes Main.
            Main = this;
        }

        public void Refresh()
        {
            if (SelectHandler.Main.SelectedEntity != null)
            {
                Hide();
                Show();
            }
        }

        public void Show()
        {
            // Precondition: an entity is selected, as Refresh checks before it calls this.
            self = SelectHandler.Main.SelectedEntity;
            if (TDGame.Battle.DayTime == DayTime.Day)
            {
                if (self.type is EntityType.Tower or EntityType.Special or EntityType.Trap)
                {
                    moveBtn.Show(self);
                    actions.Add(moveBtn);
                }

                if (self.type is EntityType.Hero or EntityType.Tower or EntityType.Special or EntityType.Trap)
                {
                    recallBtn.Show(self);
                    actions.Add(recallBtn);
                    healingBtn.Show(self);
                    actions.Add(healingBtn);
                }
            }

            // At night the list stays empty, so nothing is added to FocusUIs.
            foreach (ActionButton action in actions)
            {
                AddFocusUIs(action.transform);
            }
        }

        public void Hide()
        {
            self = null;
            foreach (ActionButton action in actions)
            {
                action.Hide();
            }

            actions.Clear();
            StopFocusUIs();
        }
    }
}
