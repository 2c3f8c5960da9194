/*
 * Drives the in-battle card hand. It keeps one card list per entity kind and shows the active
 * tab's list a page at a time in a fixed set of card views. It also tracks a single selected card
 * together with a command button. Switching tab picks the list and resets to page 1, and viewing a
 * page fills DisplayCards, rebinds the views and recomputes usability. Running the command hands
 * the selected card to EntityPlacer, OnPlace spends a copy, and ReturnCard gives one back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cores;
using UnityEngine;
using UnityEngine.UI;
using Entities;
using TMPro;

namespace Cards
{
    public class CardPanel : MonoBehaviour
    {
        public static CardPanel Main;

        /// <summary>
        /// No tab until the first SwitchTab, so opening the panel on any tab fills it.
        /// </summary>
        public EntityType CurrentTab { get; private set; } = (EntityType)(-1);

        [SerializeField] List<CardView> cardViews = new();

        [Header("Tabs")]
        [SerializeField] private List<CardTabButton> tabButtons;

        [Space]
        [SerializeField] private Button commandBtn;
        [SerializeField] private TMP_Text commandTxt;

        [SerializeField] private TMP_Text pageTxt;

        [Space]
        [SerializeField] private Button nextBtn;
        [SerializeField] private Button previousBtn;

        public int currentPage = 0;

        /// <summary>
        /// Number of pages for the current tab; it is 0 when the tab has no cards.
        /// </summary>
        public int maxPage = 0;

        private bool CanNextPage => currentPage < maxPage;

        private bool CanPreviousPage => currentPage > 1;

        [Space] public List<Card> SelectedCards = new List<Card>();

        [Space]
        public List<Card> HeroCards = new();

        public List<Card> MinionCards = new();

        public List<Card> TowerCards = new();

        public List<Card> SpecialsCards = new();

        public List<Card> TrapCards = new();

        public List<Card> SpellCards = new();

        public List<Card> EnemiesCards = new();

        public List<Card> DisplayCards = new();

        public List<Card> _currentCards = new();

        readonly List<Card> _emptyCards = new();

        /// <summary>
        /// Pages start at 1, and each page holds as many cards as there are views. With 7 cards and
        /// 3 views, maxPage is 3 and page 3 takes index 6 only, so ReloadCardUIs hides the other
        /// two views.
        /// </summary>
        void ViewPage(int page)
        {
            currentPage = page;
            nextBtn.interactable = CanNextPage;
            previousBtn.interactable = CanPreviousPage;

            DisplayCards.Clear();
            for (int i = 0; i < cardViews.Count; i++)
            {
                var totalIndex = (currentPage - 1) * cardViews.Count + i;
                if (totalIndex >= _currentCards.Count)
                    break;
                DisplayCards.Add(_currentCards[totalIndex]);
            }

            pageTxt.SetText(maxPage > 0 ? $"{currentPage}/{maxPage}" : string.Empty);
            ReloadCardUIs();
        }
        
        void NextPage()
        {
            if (!CanNextPage)
                return;
            ViewPage(currentPage + 1);
        }

        void PreviousPage()
        {
            if (!CanPreviousPage)
                return;
            ViewPage(currentPage - 1);
        }

        UX.ErrorContext _errorContext;

        /// <summary>
        /// Heroes stop at the level's limit; minions need a hero that leads none yet.
        /// </summary>
        public bool GetGeneralUsableConditionForCardGroup()
        {
            var heroes = TDGame.Battle.Heroes;
            // The checks run in order, and the first failing one records the error that
            // RecalculateUsable shows. Every other tab passes.
            if (CurrentTab == EntityType.Hero && heroes.Count >= TDGame.Battle.MaxHeroesAmount)
                _errorContext = UX.ErrorContext.ReachMaximumNumberOfHeroes;
            else if (CurrentTab == EntityType.Minion && !heroes.Any())
                _errorContext = UX.ErrorContext.LetSummonHeroesFirst;
            else if (CurrentTab == EntityType.Minion && heroes.All(hero => hero.minions.Any()))
                _errorContext = UX.ErrorContext.NeedAtLeastOneHeroWithoutMinions;
            else
                return true;
            return false;
        }

        public void SwitchTab(EntityType type)
        {
            // Choosing the tab that is already open keeps the current page.
            if (CurrentTab == type) return;

            CurrentTab=type;
            _currentCards = GetCards(CurrentTab);
            // Rounds up so a partly filled last page counts: 7 cards over 3 views gives 3 pages.
            maxPage = Mathf.CeilToInt((float)_currentCards.Count / cardViews.Count);
            foreach (var tabButton in tabButtons)
                tabButton.Refresh();
            
            ViewPage(1);
        }

        void ReloadCardUIs()
        {
            for (var i = 0; i < cardViews.Count; i++)
            {
                // Views past the end of the page are hidden rather than given data.
                var active = i < DisplayCards.Count;

                cardViews[i].gameObject.SetActive(active);
                if (active)
                    cardViews[i].SetData(DisplayCards[i]);
            }

            RecalculateUsable();
        }

        private void Awake()
        {
            // Registers the singleton and the button handlers before hiding the panel, so other
            // code can reach Main while it is hidden.
            Main = this;
            
            commandBtn.onClick.AddListener(ExecuteCommand);

            nextBtn.onClick.AddListener(NextPage);
            previousBtn.onClick.AddListener(PreviousPage);

            gameObject.SetActive(false);
        }

        // A hidden panel forgets its tab, so the next battle's cards are shown afresh.
        void OnDisable() => CurrentTab = (EntityType)(-1);

        void ShowCommand()
        {
            commandBtn.gameObject.SetActive(true);
            // The label follows the selected card's kind; Monster cards fall through to the
            // default.
            commandTxt.text = (SelectedCard.type) switch
            {
                EntityType.Hero or EntityType.Minion => "Summon",
                EntityType.Tower or EntityType.Special or EntityType.Trap => "Build",
                EntityType.Spell => "Cast",
                _ => "unknown"
            };
            
            var trans = commandBtn.transform;
            var position = trans.position;
            // Only x is copied, so the button follows the card sideways but keeps its own y and z.
            position.x=SelectedCard.View.transform.position.x;
            trans.position = position;

            // Both the button and the card are registered as focus UIs, and UnSelect stops all of
            // that focus.
            SelectHandler.Main.AddFocusUIs(trans);
            SelectHandler.Main.AddFocusUIs(SelectedCard.View.transform);
        }

        private void HideCommand()
        {
            commandBtn.gameObject.SetActive(false);
        }

        void ExecuteCommand()
        {
            // Spells go through casting, and every other kind goes through placement.
            if (SelectedCard.type==EntityType.Spell)
            {
                EntityPlacer.Main.StartCast(SelectedCard);
            }
            else
            {
                EntityPlacer.Main.StartPlace(SelectedCard);
            }
            UnSelect();
            RecalculateUsable();
        }

        public void RecalculateUsable()
        {
            var generalUsableCondition = GetGeneralUsableConditionForCardGroup();
            // While a placement is in progress the tip is left alone. Otherwise it shows the
            // recorded error or hides.
            if (!EntityPlacer.Main.InProgress)
            {
                if (!generalUsableCondition)
                    UIManager.Main.tipView.Show(_errorContext);
                else
                    UIManager.Main.tipView.Hide();
            }
                
            // Only cards on the current page get the group condition. Cards on other pages are
            // updated when their page is viewed.
            foreach (var card in DisplayCards)
            {
                card.GeneralUsableCondition = generalUsableCondition;
                card.RecalculateUsable();
            }
            
            foreach (var cardView in cardViews)
                cardView.UpdateUsable();
        }

        void RefreshSelectSignal()
        {
            foreach (var cardView in cardViews)
                cardView.RefreshSelectSignal();
        }

        Card _selectedCard;
        public Card SelectedCard
        {
            get => _selectedCard;
            private set
            {
                _selectedCard = value;
                // This setter keeps IsSelecting in step, so it is true only while a card is held.
                IsSelecting = _selectedCard != null;
            }
        }

        public bool IsSelecting { get; private set; }

        public void Select(Card card)
        {
            // Selecting the held card again does nothing, so the button is not moved or refocused.
            if(SelectedCard==card)
                return;
            
            SelectedCard = card;
            RefreshSelectSignal();
            ShowCommand();
        }

        public void UnSelect()
        {
            SelectedCard = null;
            RefreshSelectSignal();
            HideCommand();
            SelectHandler.Main.StopFocusUIs();
        }

        public void OnPlace(Card card)
        {
            // Spends one copy and takes the card's cost from the battle's gold, then recomputes
            // usability on the shared panel.
            card.amount--;
            card.View.UpdateAmount();
            TDGame.Battle.Gold -= card.Config.cost;
            Main.RecalculateUsable();
        }
        

        public void ReturnCard(Entity returnEntity)
        {
            ReturnCard(returnEntity.ID, returnEntity.type);
        }

        public void ReturnCard(string id, EntityType type)
        {
            var cards = GetCards(type);
            foreach (var item in cards)
            {
                // Only the first card with a matching id gets a copy back; an unknown id changes
                // nothing.
                if (item.id == id)
                {
                    item.amount++;
                    // Reloads the views so the shown page's counts and usability update.
                    ReloadCardUIs();
                    break;
                }
            }
        }

        List<Card> GetCards(EntityType type)
        {
            // Any other kind, including the unset tab value -1, maps to a shared empty list, so an
            // unset tab shows no cards.
            return type switch
            {
                EntityType.Hero => HeroCards,
                EntityType.Minion => MinionCards,
                EntityType.Tower => TowerCards,
                EntityType.Special => SpecialsCards,
                EntityType.Trap => TrapCards,
                EntityType.Spell => SpellCards,
                EntityType.Monster => EnemiesCards,
                _ => _emptyCards
            };
        }
    }
}
