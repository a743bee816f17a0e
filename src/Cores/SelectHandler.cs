/*
 * Tracks which entity and which card are selected, using keyboard and mouse input each frame.
 * Update lets keys 1 to 4 pick a hero. HandleCardSelection then drops the card selection on clicks
 * outside the registered focus UI. HandleEntitySelection drops the entity selection on clicks on
 * empty ground or other UI, or sends a selected hero or minion to a right-clicked point. The
 * SelectedEntity setter swaps the selection ring, the range indicators and the action panel, and
 * it refuses new selections while EntityPlacer is running; EntityPlacer also uses the range
 * indicators to show a preview's range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abilities;
using Cards;
using Entities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace Cores
{
    public class SelectHandler : MonoBehaviour
    {
        public static SelectHandler Main;
        private static Camera MainCamera;
        [SerializeField] private Transform selectedSignal;
        [SerializeField] private UX.RangeIndicator attackRangeIndicator;
        [SerializeField] private UX.RangeIndicator attackMinRangeIndicator;

        /// <summary>
        /// UI transforms whose clicks keep a selected card selected; AddFocusUIs fills this list.
        /// </summary>
        public List<Transform> FocusUIs = new List<Transform>();

        public void AddFocusUIs(Transform root)
        {
            // Returns every descendant depth-first, with each child followed by its own subtree.
            IEnumerable<Transform> GetAllChild(Transform _t)
            {
                List<Transform> _child = new List<Transform>();
                foreach (Transform child in _t)
                {
                    _child.Add(child);
                    if (child.childCount > 0)
                    {
                        _child.AddRange(GetAllChild(child));
                    }
                }

                return _child;
            }

            // The root is added as well; calling this twice with the same root adds the transforms
            // again.
            FocusUIs.Add(root);
            FocusUIs.AddRange(GetAllChild(root));
        }

        public void StopFocusUIs()
        {
            FocusUIs.Clear();
        }

        void Awake()
        {
            Main = this;
            MainCamera = Camera.main;
        }

        private Entity _selectedEntity;

        public Entity SelectedEntity
        {
            get => _selectedEntity;
            set
            {
                // Clearing is always allowed, but a non-null value is ignored while a placement,
                // move or cast is running.
                if (EntityPlacer.Main.InProgress && value != null) return;
                if (this._selectedEntity == value) return;

                if (this._selectedEntity != null)
                {
                    // Detaching from the old entity's death event stops a dead former selection
                    // from clearing the new one.
                    _selectedEntity.OnDeath -= UnSelect;
                    HideAttackRange();
                    EntityActions.Main.Hide();
                    HideSignal();
                }

                this._selectedEntity = value;
                IsSelectingEntity = this._selectedEntity != null;
                // Only heroes and minions can take right-click move orders.
                IsSelectingMovable = this._selectedEntity &&
                                     (this._selectedEntity.type == EntityType.Hero ||
                                      this._selectedEntity.type == EntityType.Minion);

                if (IsSelectingEntity)
                {
                    // When the selected entity dies, UnSelect sets the selection to null through
                    // this setter.
                    _selectedEntity.OnDeath += UnSelect;
                    ShowAttackRange(this._selectedEntity);
                    EntityActions.Main.Show();
                    ShowSignal();
                }
                else
                {
                    HideSignal();
                }
            }
        }

        void UnSelect(Entity entity)
        {
            SelectedEntity = null;
        }

        public void ShowAttackRange(Entity entity)
        {
            // Attackable entities show the outer range from attackRange.y and, when enabled, the
            // inner range from attackRange.x. Traps show their seek radius, and any other entity
            // shows no range.
            if (entity.Attackable)
            {
                attackRangeIndicator.Show(entity.attackRange.y, entity.transform);
                if (entity.UseAttackMinRange)
                    attackMinRangeIndicator.Show(entity.attackRange.x, entity.transform);
            }
            else if (entity.type == EntityType.Trap)
            {
                attackRangeIndicator.Show(entity.SeekRadius, entity.transform);
            }
        }

        public void ShowAttackRange(string id, Transform attach, Vector2 offset)
        {
            var data = CardsConfig.GetCard(id);
            if (data is ICanAttack attack)
            {
                attackRangeIndicator.Show(attack.atkRange.y, attach, offset);
                // The inner ring appears only for a positive minimum range; for example, an
                // atkRange of (0, 5) shows just the outer ring at 5.
                if (attack.atkRange.x > 0)
                    attackMinRangeIndicator.Show(attack.atkRange.x, attach, offset);
            }
            else if (data is Config_TrapCard trap)
            {
                attackRangeIndicator.Show(trap.seekRange, attach, offset);
            }
        }

        public void HideAttackRange()
        {
            attackRangeIndicator.Hide();
            attackMinRangeIndicator.Hide();
        }

        void ShowSignal()
        {
            selectedSignal.gameObject.SetActive(true);
            // The ring is parented to the entity so it follows it, sits at the shadow's position
            // and is drawn 0.1 larger on x and y.
            selectedSignal.SetParent(SelectedEntity.transform);
            selectedSignal.localPosition = SelectedEntity.shadow.localPosition;
            selectedSignal.localScale = SelectedEntity.shadow.localScale + new Vector3(0.1f, 0.1f);
        }

        void HideSignal()
        {
            selectedSignal.gameObject.SetActive(false);
            // Moving the ring back under the handler stops it from following the old entity or
            // being destroyed along with it.
            selectedSignal.transform.SetParent(this.transform);
        }

        bool ClickedUI => EventSystem.current.IsPointerOverGameObject();

        private bool IsSelectingEntity;

        private bool IsSelectingMovable;

        void Update()
        {
            // Keys 1 to 4 select the heroes at index 0 to 3, but only if that many heroes exist;
            // the else-if chain handles one key per frame.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                if (TDGame.Battle.Heroes.Count > 0)
                {
                    SelectedEntity = TDGame.Battle.Heroes[0];
                }
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                if (TDGame.Battle.Heroes.Count > 1)
                {
                    SelectedEntity = TDGame.Battle.Heroes[1];
                }
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                if (TDGame.Battle.Heroes.Count > 2)
                {
                    SelectedEntity = TDGame.Battle.Heroes[2];
                }
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                if (TDGame.Battle.Heroes.Count > 3)
                {
                    SelectedEntity = TDGame.Battle.Heroes[3];
                }
            }

            HandleCardSelection();
            HandleEntitySelection();
        }

        private void HandleCardSelection()
        {
            bool upMouse1 = Input.GetMouseButtonUp(0);
            bool downMouse1 = Input.GetMouseButtonDown(1);
            // Only a left release or a right press can end a card selection.
            if (!upMouse1 && !downMouse1) return;

            if (!CardPanel.Main.IsSelecting) return;
            // A click outside any UI drops the card.
            if (!ClickedUI)
            {
                CardPanel.Main.UnSelect();
                return;
            }

            List<RaycastResult> list = new List<RaycastResult>();
            PointerEventData eventData = new PointerEventData(EventSystem.current)
            {
                position = Input.mousePosition
            };
            EventSystem.current.RaycastAll(eventData, list);
            if (list.Any())
            {
                // Only the topmost UI hit counts, and if nothing is hit the card stays selected.
                var target = list.First().gameObject.transform;
                if (FocusUIs.Contains(target)) return;
                CardPanel.Main.UnSelect();
            }
        }

        private void HandleEntitySelection()
        {
            // Without a selected entity there is nothing to drop or command.
            if (!IsSelectingEntity) return;

            if (ClickedUI)
            {
                // Any mouse press or release over UI other than the action panel's focus UI clears
                // the selection. Hovering over UI without clicking falls through to the checks
                // below.
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) ||
                    Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
                {
                    List<RaycastResult> list = new List<RaycastResult>();
                    PointerEventData eventData = new PointerEventData(EventSystem.current)
                    {
                        position = Input.mousePosition
                    };
                    EventSystem.current.RaycastAll(eventData, list);
                    if (list.Any())
                    {
                        var target = list.First().gameObject.transform;
                        if (EntityActions.Main.FocusUIs.Contains(target)) return;
                    }

                    SelectedEntity = null;
                    return;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                Vector2 wantedPosition = MainCamera.ScreenToWorldPoint(Input.mousePosition);
                // A 2D raycast with a zero direction returns only a collider under the point
                // itself; hitting nothing means empty ground was clicked.
                RaycastHit2D hit_2d = Physics2D.Raycast(wantedPosition, Vector2.zero);
                //HIT GROUND
                if (hit_2d.collider == null) SelectedEntity = null;
                else return;
            }
            else if (IsSelectingMovable && Input.GetMouseButtonDown(1))
            {
                // Right-clicking while hovering a monster issues no move order.
                if (Entity.HoveringEntity && Entity.HoveringEntity.type == EntityType.Monster) return;

                Vector2 wantedPosition = MainCamera.ScreenToWorldPoint(Input.mousePosition);

                SelectedEntity.Request_MoveTo(wantedPosition);
            }
        }
    }
}
