/*
 * Tracks which entity the player has selected and reacts to it. Setting SelectedEntity shows the
 * attack and safe ranges, the action panel and a marker under the entity, and subscribes to death
 * events so the selection clears itself. Each frame, Update maps keys 1 to 4 to heroes, closes the
 * card selection on clicks outside the registered focus UI, and either drops the entity selection
 * or sends a move order on a right click. While EntityPlacer is running, a selection is passed to
 * it as a commander choice instead. EntityPlacer also calls ShowAttackRange and HideAttackRange
 * for its preview.
 */
using Cards;
using Entities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cores
{
    public class SelectHandler : MonoBehaviour
    {
        public static SelectHandler Main;
        /// <summary>
        /// Cached in Awake from Camera.main for the world raycasts below.
        /// </summary>
        static Camera MainCamera;

        [SerializeField] Transform selectedSignal;

        [SerializeField] UX.RangeIndicator attackRangeIndicator;
        [SerializeField] UX.RangeIndicator attackMinRangeIndicator;
        [SerializeField] UX.RangeIndicator safeRangeIndicator;
        /// <summary>
        /// UI transforms that count as part of the card selection; clicks on them keep the card
        /// selected.
        /// </summary>
        public List<Transform> FocusUIs = new();

        public void AddFocusUIs(Transform root)
        {
            // Collects every descendant depth first, not just direct children; for example,
            // root→A→B yields A, then B.
            IEnumerable<Transform> GetAllChild(Transform parent)
            {
                var children = new List<Transform>();
                foreach (Transform child in parent)
                {
                    children.Add(child);
                    if (child.childCount > 0)
                        children.AddRange(GetAllChild(child));
                }
                return children;
            }

            // The root is added as well. Repeated calls append, so a transform can appear twice
            // until StopFocusUIs empties the list.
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

        Entity _selectedEntity;
        public Entity SelectedEntity
        {
            get => _selectedEntity;
            set
            {
                // While a placement is running, a click on an entity is sent to the placer as a
                // commander choice, not a selection; clearing the selection is not diverted.
                if (EntityPlacer.Main.InProgress && value != null)
                {
                    EntityPlacer.Main.TrySetCommander(value);
                    return;
                }
                // Choosing the same entity again does nothing, so its events are not subscribed
                // twice.
                if (_selectedEntity == value) return;
                if (_selectedEntity != null)
                {
                    // Removes every handler the previous selection added before switching.
                    _selectedEntity.OnDeath -= UnSelect;
                    if (_selectedEntity.type == EntityType.Minion && _selectedEntity.Commander)
                    {
                        _selectedEntity.Commander.OnDeath -= OnCommanderDeath;
                    }
                    HideAttackRange();
                    safeRangeIndicator.Hide();
                    Abilities.EntityActions.Main.Hide();
                    HideSignal();
                }

                _selectedEntity = value;
                IsSelectingEntity = _selectedEntity != null;
                // Only heroes and minions count as movable, which enables right-click move orders.
                IsSelectingMovable = _selectedEntity && _selectedEntity.type is EntityType.Hero or EntityType.Minion;
                if (IsSelectingEntity)
                {
                    _selectedEntity.OnDeath += UnSelect;
                    ShowAttackRange(_selectedEntity);
                    // A hero with minions shows a safe radius of 5 around itself; a minion shows
                    // it around its commander.
                    if (_selectedEntity.type == EntityType.Hero && _selectedEntity.minions.Any())
                    {
                        safeRangeIndicator.Show(5, _selectedEntity.transform);
                    }
                    else if (_selectedEntity.type == EntityType.Minion)
                    {
                        if (_selectedEntity.Commander)
                        {
                            // Removing before adding keeps a single subscription even if the
                            // commander was already hooked.
                            _selectedEntity.Commander.OnDeath -= OnCommanderDeath;
                            _selectedEntity.Commander.OnDeath += OnCommanderDeath;
                            safeRangeIndicator.Show(5, _selectedEntity.Commander.transform);
                        }
                    }

                    Abilities.EntityActions.Main.Show();
                    ShowSignal();
                }
                else
                {
                    HideSignal();
                }
            }
        }

        /// <summary>
        /// Hides only the safe range; the minion stays selected.
        /// </summary>
        void OnCommanderDeath(Entity commander)
        {
            commander.OnDeath -= OnCommanderDeath;
            safeRangeIndicator.Hide();
        }


        /// <summary>
        /// Runs when the selected entity dies and clears the selection through the setter.
        /// </summary>
        void UnSelect(Entity entity)
        {
            SelectedEntity = null;
        }

        public void ShowAttackRange(Entity entity)
        {
            // Attackable entities show their maximum range (attackRange.y) and, if used, their
            // minimum range (attackRange.x). Traps show their seek radius, and other entities show
            // nothing.
            if (entity.Attackable)
            {
                attackRangeIndicator.Show(entity.attackRange.y, entity.transform);
                if (entity.UseAttackMinRange)
                {
                    attackMinRangeIndicator.Show(entity.attackRange.x, entity.transform);
                }
            }
            else if (entity.type == EntityType.Trap)
            {
                attackRangeIndicator.Show(entity.SeekRadius, entity.transform);
            }
        }
        public void ShowAttackRange(string id, Transform attach, Vector2 offset)
        {
            // Card-config version used for previews. The offset shifts the circles from the attach
            // transform, and a minimum range shows only when atkRange.x is above 0.
            var cfg = CardsConfig.GetCard(id);
            if (cfg is ICanAttack)
            {
                attackRangeIndicator.Show(cfg.atkRange.y, attach, offset);
                if (cfg.atkRange.x > 0)
                {
                    attackMinRangeIndicator.Show(cfg.atkRange.x, attach, offset);
                }
            }
            else if (cfg is Config_TrapCard)
            {
                attackRangeIndicator.Show(cfg.seekRange, attach, offset);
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
            // Parented so it follows the entity, placed on the shadow and grown by 0.1 on x and y;
            // for example, a shadow scale of (1, 1, 1) gives (1.1, 1.1, 1).
            selectedSignal.SetParent(SelectedEntity.transform);
            selectedSignal.localPosition = SelectedEntity.shadow.localPosition;
            selectedSignal.localScale = SelectedEntity.shadow.localScale + new Vector3(0.1f, 0.1f);
        }

        void HideSignal()
        {
            selectedSignal.gameObject.SetActive(false);
            // Moved back under this object so it no longer follows the deselected entity.
            selectedSignal.transform.SetParent(transform);
        }







        bool ClickedUI => EventSystem.current.IsPointerOverGameObject();

        bool IsSelectingEntity;
        bool IsSelectingMovable;
        void Update()
        {

            // Keys 1 to 4 select heroes 0 to 3 when that many exist; only one key is handled per
            // frame.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                if (TDGame.Battle.Heroes.Count > 0)
                    SelectedEntity = TDGame.Battle.Heroes[0];
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                if (TDGame.Battle.Heroes.Count > 1)
                    SelectedEntity = TDGame.Battle.Heroes[1];
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                if (TDGame.Battle.Heroes.Count > 2)
                    SelectedEntity = TDGame.Battle.Heroes[2];
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                if (TDGame.Battle.Heroes.Count > 3)
                    SelectedEntity = TDGame.Battle.Heroes[3];
            }

            // Card clicks are handled before entity clicks each frame.
            HandleCardSelection();
            HandleEntitySelection();
        }

        void HandleCardSelection()
        {
            bool mouseUp = Input.GetMouseButtonUp(0);
            bool mouseRightDown = Input.GetMouseButtonDown(1);
            // Reacts only to a left release or a right press, and only while a card is selected.
            if (!mouseUp && !mouseRightDown) return;
            if (!CardPanel.Main.IsSelecting) return;
            // A click on the world drops the card selection.
            if (!ClickedUI)
            {
                CardPanel.Main.UnSelect();
                return;
            }
            var list = new List<RaycastResult>();
            var clickEvent = new PointerEventData(EventSystem.current)
            {
                position = Input.mousePosition
            };
            // Only the topmost UI hit is checked against FocusUIs, so clicks on other UI drop the
            // card; if the raycast hits nothing, the card stays selected.
            EventSystem.current.RaycastAll(clickEvent, list);
            if (list.Any())
            {
                var trans = list.First().gameObject.transform;
                if (FocusUIs.Contains(trans)) return;
                CardPanel.Main.UnSelect();
            }
        }

        void HandleEntitySelection()
        {
            // With no selection there is nothing to clear or command.
            if (!IsSelectingEntity) return;
            if (ClickedUI)
            {
                // Any press or release of either button over UI clears the selection, unless the
                // topmost hit belongs to the action panel's FocusUIs.
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
                {
                    var list = new List<RaycastResult>();
                    var clickEvent = new PointerEventData(EventSystem.current)
                    {
                        position = Input.mousePosition
                    };
                    EventSystem.current.RaycastAll(clickEvent, list);
                    if (list.Any())
                    {
                        var trans = list.First().gameObject.transform;
                        if (Abilities.EntityActions.Main.FocusUIs.Contains(trans)) return;
                    }
                    SelectedEntity = null;
                }
            }
            else if (Input.GetMouseButtonUp(0) && !UX.CameraMovement.Main.Dragged)
            {
                // A zero-length 2D raycast finds what lies under the pointer. A left release that
                // doesn't end a drag and lands on empty ground deselects, while clicking any
                // collider keeps the selection here.
                Vector2 mousePos = MainCamera.ScreenToWorldPoint(Input.mousePosition);
                if (!Physics2D.Raycast(mousePos, Vector2.zero).collider)
                {
                    SelectedEntity = null;
                }
            }
            else if (IsSelectingMovable && Input.GetMouseButtonDown(1))
            {
                // A right click orders a hero or minion to move to the pointer, unless the pointer
                // is hovering a monster.
                if (!Entity.HoveringEntity || Entity.HoveringEntity.type != EntityType.Monster)
                {
                    var target = (Vector2)MainCamera.ScreenToWorldPoint(Input.mousePosition);
                    SelectedEntity.Request_MoveTo(target);
                }
            }
        }
    }
}
