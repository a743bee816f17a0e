/*
 * Runs a click-to-confirm interaction that places a card's entity, moves an existing entity, or
 * casts a spell at the mouse position. Each Start method stores its target in properties, sets
 * InMode and raises InProgress. Update then follows the mouse each frame and tints the preview by
 * whether the spot is free. A left release on a free spot calls FinishProgress, while a right
 * click, or a held left button over UI, calls CancelProgress. Both end paths hide the tip and the
 * previews and reset the stored targets through ClearData.
 */
using Abilities;
using Cards;
using Cores;
using Entities;
using Indicators;
using UnityEngine;
using UnityEngine.EventSystems;
using Spell;

namespace Cores
{
    public class EntityPlacer : MonoBehaviour
    {
        public static EntityPlacer Main;

        /// <summary>
        /// Gates Update; the SelectedEntity setter also reads it and refuses new selections while
        /// it is true.
        /// </summary>
        public bool InProgress { get; private set; }

        public Mode InMode { get; private set; }

        public Card CardToPlace { get; private set; }

        public Entity EntityToMove { get; private set; }

        /// <summary>
        /// Where the moved entity stood when StartMove began; CancelProgress teleports it back
        /// here.
        /// </summary>
        private Vector3 CancelMovePosition { get; set; }

        public Spell.ISpellBase SpellToCast { get; private set; }

        public Card CardToCast { get; private set; }

        [SerializeField] private GameObject gird;

        [SerializeField] private EntityPreview preview;
        [SerializeField] private EntityPreview previewOld;

        public Indicator indicator;

        /// <summary>
        /// Parking spot for an entity being moved, so the real entity sits out of the play area
        /// while the preview stands in for it.
        /// </summary>
        private static readonly Vector2 FarAwayPosition = new Vector2(1000, 1000);

        [SerializeField] private Color safeColor;

        [SerializeField] private Color unSafeColor;
        [SerializeField] private Color oldColor;

        public enum Mode
        {
            Place,
            Move,
            CastSkill
        }

        void Awake()
        {
            Main = this;
        }

        private bool ClickedUI => EventSystem.current.IsPointerOverGameObject();

        private void Update()
        {
            if (!InProgress) return;

            // A right click always cancels; the left button cancels only while the pointer is over
            // a UI object.
            if (Input.GetMouseButtonDown(1) || (ClickedUI && Input.GetMouseButton(0)))
            {
                CancelProgress();
                return;
            }

            bool isSafe = false;
            switch (InMode)
            {
                case Mode.Place:
                case Mode.Move:
                    //Get position point
                    Vector2 wantedPosition = TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition);

                    //Update preview position
                    preview.transform.position = wantedPosition;
                    // A spot counts as free only when the pointer is not over UI and the preview
                    // touches nothing; the finish check below uses the same flag.
                    isSafe = !UIManager.IsOverUI && !preview.AnyCollision;
                    preview.SetColor(isSafe ? safeColor : unSafeColor);
                    break;
                // Casting checks only the UI; the indicator has no collision test here.
                case Mode.CastSkill:
                    Vector2 wanted = TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition);
                    indicator.SetPosition(wanted);
                    isSafe = !UIManager.IsOverUI;
                    break;
            }

            //Finish Place
            if (Input.GetMouseButtonUp(0) & isSafe)
            {
                FinishProgress();
                return;
            }
        }

        public void StartPlace(Card card)
        {
            //Make Preview
            this.CardToPlace = card;
            // The callback shows the card's attack range attached to the preview, with the preview
            // offset negated; Update moves the preview each frame, so no fixed position is passed.
            preview.PreviewFor(card.id, null, () =>
            {
                SelectHandler.Main.ShowAttackRange(card.id, preview.transform, -preview.Offset);
            });

            gird.SetActive(true);
            // Only the tip text depends on the card type; Trap, Spell and unlisted types all fall
            // back to the Unknown tip.
            switch (card.type)
            {
                case EntityType.Hero:
                    UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToSummon);
                    break;
                case EntityType.Minion:
                    UIManager.Main.tipView.Show(UX.TipContext.ChooseHeroToFollow);
                    break;
                case EntityType.Tower:
                    UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToBuild);
                    break;
                case EntityType.Special:
                    UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToBuild);
                    break;
                case EntityType.Trap:
                    UIManager.Main.tipView.Show(UX.TipContext.Unknown);
                    break;
                case EntityType.Spell:
                    UIManager.Main.tipView.Show(UX.TipContext.Unknown);
                    break;
                default:
                    UIManager.Main.tipView.Show(UX.TipContext.Unknown);
                    break;
            }

            InMode = Mode.Place;
            InProgress = true;
        }


        public void StartMove(Entity entity)
        {
            this.EntityToMove = entity;
            CancelMovePosition = entity.transform.position;
            //Make Preview
            preview.PreviewFor(this.EntityToMove.ID, null, () =>
            {
                SelectHandler.Main.ShowAttackRange(this.EntityToMove.ID, preview.transform, -preview.Offset);
            });

            // A second, recolored preview marks the entity's starting spot for the whole move.
            previewOld.PreviewFor(EntityToMove.ID, CancelMovePosition, null);
            previewOld.SetColor(oldColor);

            //Set Entity far
            this.EntityToMove.Teleport(FarAwayPosition);

            UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);
            InMode = Mode.Move;
            InProgress = true;
        }


        public void StartCast(Card cardToCast)
        {
            // Looks up the spell by the card's id and keeps the card, so FinishProgress can report
            // it to CardPanel.
            StartCast(Spell.ISpellBase.GetSpell(cardToCast.id), cardToCast);
        }

        public void StartCast(ISpellBase spell, Entity owner)
        {
            this.SpellToCast = spell;
            SpellToCast.UseIndicator(indicator);
            indicator.Show();
            SpellToCast.StartCast();
            UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);
            InMode = Mode.CastSkill;
            InProgress = true;
        }

        /// <summary>
        /// When cardToCast is null, finishing the cast reports nothing to CardPanel.
        /// </summary>
        public void StartCast(ISpellBase spell, Card cardToCast = null)
        {
            this.SpellToCast = spell;
            CardToCast = cardToCast;
            SpellToCast.UseIndicator(indicator);
            indicator.Show();
            SpellToCast.StartCast();
            UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);
            InMode = Mode.CastSkill;
            InProgress = true;
        }

        /// <summary>
        /// The caller does not wait for this method. InProgress is cleared first, so Update stops
        /// handling this mode while the spawn is awaited.
        /// </summary>
        private async void FinishProgress()
        {
            InProgress = false;
            UIManager.Main.tipView.Hide();

            ReleasePreviews();

            switch (InMode)
            {
                case Mode.Place:
                    var cardToPlace = CardToPlace;
                    // Monster cards spawn with the summoned flag set; every other type spawns with
                    // it cleared.
                    if (cardToPlace.type == EntityType.Monster)
                        await SpawnSystem.Main.Spawn(cardToPlace.id, CurrentPosition, true);
                    else
                        await SpawnSystem.Main.Spawn(cardToPlace.id, CurrentPosition, false);

                    CardPanel.Main.OnPlace(cardToPlace);
                    break;
                case Mode.Move:
                    EntityToMove.Teleport(CurrentPosition);
                    // The move cost is charged only on confirm; a cancelled move costs nothing.
                    TDGame.Battle.Gold -= Constant.MoveCost;
                    // Reselecting works because InProgress is already false, and the
                    // SelectedEntity setter needs that for a non-null value.
                    SelectHandler.Main.SelectedEntity = EntityToMove;
                    break;
                case Mode.CastSkill:
                    if (CardToCast != null)
                    {
                        CardPanel.Main.OnPlace(CardToCast);
                    }

                    // The cast target comes from the indicator's last result, not from the current
                    // mouse position.
                    SpellToCast.FinishCast(indicator.Result.point);
                    ReleaseCastIndicator();

                    break;
            }

            // During the awaits a Start call may begin a new run; clearing is skipped then, so
            // that run's stored targets survive.
            if (!InProgress) ClearData();
        }

        private Vector2 CurrentPosition
        {
            get
            {
                // This is the mouse world position minus the preview offset. For example, a cursor
                // at (4, 2) with an offset of (0, 0.5) gives (4, 1.5).
                return (Vector2)TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition) - preview.Offset;
            }
        }

        private void CancelProgress()
        {
            InProgress = false;
            UIManager.Main.tipView.Hide();

            ReleasePreviews();
            // Cancelling releases both the previews and the indicator, whatever the mode was.
            ReleaseCastIndicator();

            // Only a move sets EntityToMove, so only then is the entity brought back from its
            // parking spot.
            if (EntityToMove) EntityToMove.Teleport(CancelMovePosition);

            ClearData();
        }

        private void ReleasePreviews()
        {
            preview.Release();
            previewOld.Release();
            SelectHandler.Main.HideAttackRange();
            // The grid shown by StartPlace is hidden here on both finish and cancel.
            gird.SetActive(false);
        }

        private void ReleaseCastIndicator()
        {
            indicator.Hide();
        }

        private void ClearData()
        {
            CardToPlace = null;
            EntityToMove = null;
            SpellToCast = null;
            CardToCast = null;
        }
    }
}
