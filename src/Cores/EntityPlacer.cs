/*
 * Runs the interactive step after the player picks a card to play, a unit to move or a spell to
 * cast. A Start method sets InMode and InProgress, and Update then follows the mouse with the
 * preview or the spell indicator each frame. A left release on a free spot calls FinishProgress,
 * while a right click or a press over UI calls CancelProgress. Minion cards skip the mouse check
 * and finish only when SelectHandler forwards a clicked hero to TrySetCommander. Both ending paths
 * hide the tip and the previews and clear the stored card, entity and spell.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Entities;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Cores
{
    public class EntityPlacer : MonoBehaviour
    {
        public static EntityPlacer Main;

        /// <summary>
        /// True from a Start call until finish or cancel; Update does nothing while it is false.
        /// </summary>
        public bool InProgress { get; private set; }
        public Mode InMode { get; private set; }
        public Cards.Card CardToPlace { get; private set; }
        public Entity EntityToMove { get; private set; }
        /// <summary>
        /// Where the moved entity stood, used to put it back on cancel.
        /// </summary>
        Vector3 CancelMovePosition { get; set; }
        public Spell.ISpellBase SpellToCast { get; private set; }

        public Cards.Card CardToCast { get; private set; }

        public Indicators.Indicator indicator;


        [SerializeField] GameObject gird;
        [SerializeField] EntityPreview preview;
        [SerializeField] EntityPreview previewOld;
        [SerializeField] Color safeColor;
        [SerializeField] Color unSafeColor;

        [SerializeField] Color oldColor;


        /// <summary>
        /// Hero chosen for a minion card. It is set only by TrySetCommander and passed to
        /// SpawnMinion.
        /// </summary>
        Entity _commander = null;

        /// <summary>
        /// Point far off the map where a moving entity is parked while the player picks its new
        /// spot; previewOld marks the old spot instead.
        /// </summary>
        static readonly Vector2 ParkingPoint = new Vector2(1000, 1000);

        public void TrySetCommander(Entity target)
        {
            // Accepts the hero only while a minion card is being placed, and only a hero with no
            // minions yet. Any other click is ignored and the placement stays open.
            if (!InProgress) return;
            if (InMode != Mode.Place) return;
            if (CardToPlace.type != EntityType.Minion) return;
            if (target.type != EntityType.Hero) return;
            if (target.minions.Any()) return; //如果有已经有召唤物就返回 兵bug
            // This is the only way a minion placement completes, because Update returns before its
            // finish check for minion cards.
            _commander = target;
            FinishProgress();
        }


        void Awake()
        {
            Main = this;
        }

        bool ClickedUI => UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();

        void Update()
        {
            if (!InProgress) return;
            // A right click, or holding the left button over UI, cancels, so a press on a UI
            // element aborts the current action.
            if (Input.GetMouseButtonDown(1) || (ClickedUI && Input.GetMouseButton(0)))
            {
                CancelProgress();
                return;
            }

            // A minion placement has no preview position to follow.
            if (InMode == Mode.Place && CardToPlace.type == EntityType.Minion) return;

            bool canPlace = false;
            switch (InMode)
            {
                case Mode.Place:
                case Mode.Move:
                    var pos = (Vector2)TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition);
                    preview.transform.position = pos;
                    // Placement is blocked over the card UI or when the preview's collider
                    // overlaps something; the preview colour shows which case applies.
                    canPlace = !Cards.UIManager.IsOverUI && !preview.AnyCollision;
                    preview.SetColor(canPlace ? safeColor : unSafeColor);
                    break;
                case Mode.CastSkill:
                    var indicatorPos = (Vector2)TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition);
                    indicator.SetPosition(indicatorPos);
                    // Spells only need the pointer to be off the UI; no collision check is made.
                    canPlace = !Cards.UIManager.IsOverUI;
                    break;
            }

            // Uses the release rather than the press, and ignores a release that ends a camera
            // drag, so panning the map with the left button doesn't place anything.
            if (Input.GetMouseButtonUp(0) && !UX.CameraMovement.Main.Dragged && canPlace)
            {
                FinishProgress();
            }
        }

        /// <summary>
        /// start select entity position to place
        /// </summary>
        /// <param name="card"></param>
        public void StartPlace(Cards.Card card)
        {
            CardToPlace = card;

            // Minions get no preview or grid because their position comes from the chosen
            // commander, not the mouse.
            if (CardToPlace.type != EntityType.Minion)
            {
                // The range is shown once the preview is ready, shifted by -preview.Offset so the
                // circle sits where CurrentPosition will spawn the entity.
                preview.PreviewFor(card.id, null, () =>
                {
                    SelectHandler.Main.ShowAttackRange(card.id, preview.transform, -preview.Offset);
                });
                gird.SetActive(true);
            }


            // The tip depends on the card type; Trap, Spell and any type not listed get the
            // Unknown tip.
            switch (card.type)
            {
                case EntityType.Hero:
                    Cards.UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToSummon);
                    break;
                case EntityType.Minion:
                    Cards.UIManager.Main.tipView.Show(UX.TipContext.ChooseHeroToFollow);
                    break;
                case EntityType.Tower:
                    Cards.UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToBuild);
                    break;
                case EntityType.Special:
                    Cards.UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToBuild);
                    break;
                case EntityType.Trap:
                    Cards.UIManager.Main.tipView.Show(UX.TipContext.Unknown);
                    break;
                case EntityType.Spell:
                    Cards.UIManager.Main.tipView.Show(UX.TipContext.Unknown);
                    break;
                default:
                    Cards.UIManager.Main.tipView.Show(UX.TipContext.Unknown);
                    break;
            }

            // Mode and flag are set last, so tracking begins on the next Update.
            InMode = Mode.Place;
            InProgress = true;
        }

        public void StartMove(Entity entity)
        {
            EntityToMove = entity;
            // The old position is saved before the entity is teleported away, so a cancel can
            // restore it.
            CancelMovePosition = entity.transform.position;
            preview.PreviewFor(EntityToMove.ID, null, () =>
            {
                SelectHandler.Main.ShowAttackRange(EntityToMove.ID, preview.transform, -preview.Offset);
            });
            // A second preview stands at the old spot, tinted oldColor.
            previewOld.PreviewFor(EntityToMove.ID, CancelMovePosition);
            previewOld.SetColor(oldColor);

            EntityToMove.Teleport(ParkingPoint);


            Cards.UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);

            InMode = Mode.Move;
            InProgress = true;
        }



        public void StartCast(Cards.Card cardToCast)
        {
            // Looks up the spell by card id and keeps the card so it can be reported to CardPanel
            // when the cast finishes.
            StartCast(Spell.ISpellBase.GetSpell(cardToCast.id), cardToCast);
        }
        /// <summary>
        /// Sets up the cast like the card overload but leaves CardToCast as it is.
        /// </summary>
        public void StartCast(Spell.ISpellBase spell, Entity owner)
        {
            SpellToCast = spell;
            // The indicator is handed to the spell and shown before StartCast is called.
            SpellToCast.UseIndicator(indicator);
            indicator.Show();
            SpellToCast.StartCast();

            Cards.UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);

            InMode = Mode.CastSkill;
            InProgress = true;
        }
        public void StartCast(Spell.ISpellBase spell, Cards.Card cardToCast = null)
        {
            SpellToCast = spell;
            CardToCast = cardToCast;
            SpellToCast.UseIndicator(indicator);
            indicator.Show();
            SpellToCast.StartCast();

            Cards.UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);

            InMode = Mode.CastSkill;
            InProgress = true;
        }


        /// <summary>
        /// player select the right position
        /// </summary>
        async void FinishProgress()
        {
            // Cleared first so that Update stops handling input during the awaits below, and so
            // that a Start call made meanwhile can set it back to true.
            InProgress = false;
            Cards.UIManager.Main.tipView.Hide();

            ReleasePreviews();

            switch (InMode)
            {
                case Mode.Place:
                    // Kept, as a new action may start while the spawn is awaited.
                    var card = CardToPlace;
                    //summon entity
                    switch (CardToPlace.type)
                    {
                        case EntityType.Minion:
                            // Minions spawn troopAmount units under _commander instead of at the
                            // mouse.
                            await SpawnSystem.Main.SpawnMinion(CardToPlace.id, CardToPlace.troopAmount, _commander);
                            break;
                        case EntityType.Monster:
                            // Monster cards pass true as the third argument to Spawn; other types
                            // use the two-argument call.
                            await SpawnSystem.Main.Spawn(CardToPlace.id, CurrentPosition, true);
                            break;
                        default:
                            await SpawnSystem.Main.Spawn(CardToPlace.id, CurrentPosition);
                            break;
                    }
                    // Uses the copy taken before the await, since CardToPlace may by now belong to
                    // another action.
                    Cards.CardPanel.Main.OnPlace(card);
                    break;
                case Mode.Move:
                    // CurrentPosition reads the mouse at this moment, with the preview offset
                    // removed.
                    EntityToMove.Teleport(CurrentPosition);
                    // Reselects the moved entity so its range and actions show at the new spot.
                    SelectHandler.Main.SelectedEntity = EntityToMove;
                    break;
                case Mode.CastSkill:
                    if (CardToCast != null)
                        Cards.CardPanel.Main.OnPlace(CardToCast);
                    // Passes the world point stored in the indicator's result.
                    SpellToCast.FinishCast(indicator.Result.point);
                    ReleaseCastIndicator();
                    break;
            }

            // Runs after the awaits; a new action started during a spawn keeps its data.
            if (!InProgress) ClearData();
        }

        /// <summary>
        /// Mouse world point minus preview.Offset; for example, the mouse at (4, 2) with an offset
        /// of (0, 0.5) gives (4, 1.5).
        /// </summary>
        Vector2 CurrentPosition => ((Vector2)TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition) - preview.Offset);

        void CancelProgress()
        {
            InProgress = false;
            Cards.UIManager.Main.tipView.Hide();

            ReleasePreviews();
            ReleaseCastIndicator();
            // Only a move has an entity to restore; it goes back from the parking point to where
            // it started.
            if (EntityToMove)
                EntityToMove.Teleport(CancelMovePosition);
            ClearData();
        }

        /// <summary>
        /// Hides both previews, the attack range and the grid; both finish and cancel use it.
        /// </summary>
        void ReleasePreviews()
        {
            preview.Release();
            previewOld.Release();
            SelectHandler.Main.HideAttackRange();
            gird.SetActive(false);
        }
        void ReleaseCastIndicator()
        {
            indicator.Hide();
        }

        /// <summary>
        /// Clears these four references only; _commander stays until the next TrySetCommander
        /// overwrites it.
        /// </summary>
        void ClearData()
        {
            CardToPlace = null;
            EntityToMove = null;
            SpellToCast = null;
            CardToCast = null;
        }

        public enum Mode
        {
            Place,
            Move,
            CastSkill
        }

    }
}
