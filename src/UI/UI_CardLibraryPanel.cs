/*
 * Runs the card library menu in two modes: a library view that lists decks with every card tile
 * enabled, and a deck editor for one selected deck. Card tiles are built once from the non-hidden
 * cards, sorted by localized name, and rebuilt whenever the language changes. ShowCards hides or
 * shows each tile against the current filters, and in edit mode it greys out the cards the
 * selected deck cannot take. Deck edits (drag, click, remove) change selectedDeck's Cards and
 * StartingCards lists directly, raise the matching ActionsManager.DeckBuilding events, then redraw
 * through ShowCardsInDecks.
 */
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Troops;
using SoltaVex.Citizens.UI;
using SoltaVex.Citizens.LocalizationSystem;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using static SoltaVex.CardSystem.Card;

namespace SoltaVex.UI
{
    public class UI_CardLibraryPanel : MonoBehaviour
    {
        /// <summary>
        /// Singleton reference used by other UI. Awake keeps the first instance, and any later copy
        /// destroys its own GameObject.
        /// </summary>
        public static UI_CardLibraryPanel instance = null;

        private void Awake()
        {
            if (instance == null) instance = this;
            else Destroy(gameObject);
        }

        private void Start()
        {
            // Rebuilding tiles on a language change re-sorts them by their new localized names.
            // LocalizationManager is null-checked here, but ActionsManager is dereferenced
            // directly.
            if (LocalizationManager.instance) LocalizationManager.instance.OnLanguageChangeCallBack += InstantiateAllCard;
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
            // Tiles are built once here. ShowPanel and the filter setters only hide or show the
            // existing tiles.
            InstantiateAllCard();
        }

        private void OnDestroy()
        {
            // Removes the same handlers that Start added.
            if (LocalizationManager.instance) LocalizationManager.instance.OnLanguageChangeCallBack -= InstantiateAllCard;
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        /// <summary>
        /// Starting-hand slot views: slot i shows StartingCards[i], or empty when the list is
        /// shorter.
        /// </summary>
        [SerializeField] private List<UI_DeckCard_Prefab> DeckEdit_StartingSlots = new List<UI_DeckCard_Prefab>();
        [SerializeField] private List<UI_HeroSelect> heroSelections = new List<UI_HeroSelect>();
        /// <summary>
        /// SelectHero plays a random clip from the first entry whose unitObject is the chosen hero.
        /// </summary>
        [SerializeField] private List<HeroSound> heroSounds = new List<HeroSound>();
        [System.Serializable]
        public class HeroSound
        {
            [SerializeField] public UnitObject unitObject;
            [SerializeField] private List<AudioClip> clips = new List<AudioClip>();
            public void PlayRandom()
            {
                // The int overload of Random.Range excludes the upper bound, so with 3 clips i is
                // 0, 1 or 2.
                int i = Random.Range(0, clips.Count);
                SoundManager.Instance.Play(clips[i]);
            }
        }
        [SerializeField] private List<UI_GlobalSkill_DeckView> globalSkills = new List<UI_GlobalSkill_DeckView>();

        /// <summary>
        /// Library shows the deck list with all tiles enabled. EditDeck shows the editor, applies
        /// the deck availability rules and allows dragging.
        /// </summary>
        public enum panelStates
        {
            Library,
            EditDeck
        }

        /// <summary>
        /// Set by ShowMainPanel and ShowDeckEditPanel. Read by ShowCards, the drag methods and the
        /// Escape handler.
        /// </summary>
        public panelStates PanelState;

        [SerializeField] private GameObject panel;
        [SerializeField] private List<GameObject> mainPanels;
        [SerializeField] private List<GameObject> deckEditorPanels;

        [SerializeField] Animator CardsContainerAnimator;

        [SerializeField, Header("Containers")] private Transform decksContainter;
        [SerializeField] private Transform cardsContainter;
        [SerializeField] private GameObject bigCardBG;
        [SerializeField] private UI_Card_Prefab bigCard;
        [SerializeField] private CardDragging cardDragging;
        [SerializeField] private TMP_InputField deckTitle; 
        [SerializeField] private TMP_Text startingCardsTitle;
        [SerializeField] private TMP_Text deckCardsTitle;
        [SerializeField] private Transform DeckEdit_DeckCardsContainter;
        [SerializeField] private GameObject dropPlace;
        [SerializeField] private GameObject dropPlace_Prefab;
        [SerializeField] private GameObject cardPrefab;
        [SerializeField] private GameObject DeckEdit_CardPrafab;
        [SerializeField] private GameObject deckPrefab;

        /// <summary>
        /// An empty search text means no name filtering.
        /// </summary>
        private string filtrSearchText = "";
        private Card.CardTier selectedTier;
        /// <summary>
        /// When false, selectedTier is ignored. SetTierFilter toggles it.
        /// </summary>
        private bool filtrTier;
        /// <summary>
        /// CardType.All turns the type filter off. HERO also requires filtrHeroID to match.
        /// </summary>
        private CardType filtrType;
        private string filtrHeroID = "";


        #region Show\Hide

        /// <summary>
        /// ShowMainPanel runs first so the Library state is set before ShowCards decides between
        /// enabling tiles and checking deck rules.
        /// </summary>
        public void ShowPanel()
        {
            panel.SetActive(true);
            ShowMainPanel();
            ShowCards();
        }

        public void HidePanels()
        {
            panel.SetActive(false);

            UI_MainMenu.instance.ShowMainMenu();
        }

        /// <summary>
        /// Requires selectedDeck to be set, since ShowSelectedHero and ShowCardsInDecks dereference
        /// it.
        /// </summary>
        public void ShowDeckEditPanel()
        {
            PanelState = panelStates.EditDeck;

            ActivePanels(mainPanels, false);
            ActivePanels(deckEditorPanels, true);

            ShowSelectedHero();
            ShowCardsInDecks();
        }

        /// <summary>
        /// Rebuilds the deck list and re-enables every tile, undoing any greying left over from
        /// edit mode.
        /// </summary>
        public void ShowMainPanel()
        {
            PanelState = panelStates.Library;

            ActivePanels(mainPanels, true);
            ActivePanels(deckEditorPanels, false);

            ShowDecks();
            EnableAllCards();
        }

        private void ActivePanels(List<GameObject> panels, bool active)
        {
            foreach (var item in panels)
            {
                item.SetActive(active);
            }
        }

        #endregion

        #region Show All Cards

        /// <summary>
        /// Kept so tiles can be destroyed on rebuild. instantiatedCardsScripts holds the same tiles
        /// in the same order.
        /// </summary>
        private List<GameObject> instantiatedCards = new List<GameObject>();
        private List<UI_Card_Library_Prefab> instantiatedCardsScripts = new List<UI_Card_Library_Prefab>();
        private List<GameObject> instantiatedDecks = new List<GameObject>();
        private List<GameObject> instantiatedDecksCards = new List<GameObject>();
        private List<GameObject> instantiatedDropPlaces = new List<GameObject>();

        private void ClearList(List<GameObject> objects)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                Destroy(objects[i]);
            }
        }

        public void PlayCardsContainerAnimation()
        {
            // ShowCards fires this trigger after every filter pass.
            CardsContainerAnimator.SetTrigger("Show");
        }

        private void InstantiateAllCard()
        {
            // Old tiles are destroyed and the script list is emptied, so ShowCards only visits the
            // new tiles.
            ClearList(instantiatedCards);
            instantiatedCardsScripts.Clear();

            int index = 0;
            // Hidden cards are dropped, then the rest are sorted with a culture-sensitive
            // comparison of localized names. For example, "Bolt" and "Arrow" sort as Arrow, Bolt.
            List<Card> cardsList = CardsManager.instance.GetAllCards.Where(card => !card.HidenCard).ToList();
            cardsList.Sort((Card x, Card y) =>
            {
                return string.Compare(LocalizationManager.instance.GetText(x.Name), LocalizationManager.instance.GetText(y.Name));
            });

            foreach (var card in cardsList)
            {
                if (card.HidenCard == true) continue;

                GameObject obj = Instantiate(cardPrefab, cardsContainter);
                // Names and indices follow the sorted order: Card_0, Card_1, and so on.
                obj.name = "Card_" + index;
                instantiatedCards.Add(obj);

                UI_Card_Library_Prefab script = obj.GetComponent<UI_Card_Library_Prefab>();
                instantiatedCardsScripts.Add(script);

                script.SetCard(card, false);
                script.index = index;

                index++;
            }
        }

        /// <summary>
        /// Each tile is checked for availability, tier, search text, type and hero, in that order.
        /// The first failing check hides it and skips the rest. Tiles that pass are shown and get
        /// their new-card icon refreshed.
        /// </summary>
        private void ShowCards()
        {
            foreach (UI_Card_Library_Prefab cardScript in instantiatedCardsScripts)
            {
                if (!CardsManager.instance.HasAvailableCard(cardScript.Card))
                {
                    HideCard(cardScript);
                    continue;
                }

                if (filtrTier == true && selectedTier != cardScript.Card.Tier)
                {
                    HideCard(cardScript);
                    continue;
                }

                // Case-insensitive substring match on the localized name. For example, "ar"
                // matches both "Arrow" and "Star".
                if (this.filtrSearchText != string.Empty
                    && !LocalizationManager.instance.GetText(cardScript.Card.Name).ToLower().Contains(this.filtrSearchText.ToLower()))
                {
                    HideCard(cardScript);
                    continue;
                }

                // With filtrType HERO, non-hero cards are hidden here, and hero cards go on to the
                // hero ID check below.
                if (filtrType != CardType.All && filtrType != cardScript.Card.Type)
                {
                    HideCard(cardScript);
                    continue;
                }

                if (filtrType == CardType.HERO && this.filtrHeroID != cardScript.Card.HeroID)
                {
                    HideCard(cardScript);
                    continue;
                }

                ShowCard(cardScript);
                cardScript.SetNewCardIcon();
            }

            // Edit mode applies the deck rules after filtering. Library mode clears any disabled
            // state instead.
            if(PanelState == panelStates.EditDeck)
            {
                CheckAllCardsAvailables();
            }
            else
            {
                EnableAllCards();
            }

            PlayCardsContainerAnimation();
        }

        private void HideCard(UI_Card_Library_Prefab card) => card.HideCard();

        private void ShowCard(UI_Card_Library_Prefab card) => card.ShowCard();

        public void SetSearchText(string text)
        {
            filtrSearchText = text;
            ShowCards();
        }

        /// <summary>
        /// The int is cast straight to the enum, so it must equal a CardTier value. Picking the
        /// active tier again turns the filter off, and picking another tier switches to it. For
        /// example, 2 then 2 gives no filter, while 2 then 1 filters tier 1.
        /// </summary>
        public void SetTierFilter(int tierIndex)
        {
            Card.CardTier tier = (Card.CardTier)tierIndex;

            if (filtrTier == true && selectedTier == tier)
            {
                filtrTier = false;
            }
            else
            {
                filtrTier = true;
                selectedTier = tier;
            }

            ShowCards();
        }

        /// <summary>
        /// The index must equal a CardType value. A leftover filtrHeroID does no harm, because it
        /// is only compared when the type is HERO.
        /// </summary>
        public void SetFiltrType(int index)
        {
            filtrType = (CardType)index;
            ShowCards();
        }

        public void SetFiltrTypeHero(UnitObject hero)
        {
            filtrType = CardType.HERO;
            this.filtrHeroID = hero.ID;
            ShowCards();
        }


        /// <summary>
        /// With no deck selected, tiles keep their previous state. Otherwise: hero cards for
        /// another hero are disabled; cards whose CardNeeded is missing from the deck are disabled;
        /// all remaining cards are disabled only if already in the deck.
        /// </summary>
        private void CheckAllCardsAvailables()
        {
            if (selectedDeck == null) return;

            foreach (UI_Card_Library_Prefab cardScript in instantiatedCardsScripts)
            {
                if (cardScript.Card.Type == CardType.HERO && selectedDeck.Hero.ID != cardScript.Card.HeroID)
                {
                    cardScript.DisableCard(true, "ConditionWrongHero");
                    continue;
                }

                if (cardScript.Card.CardNeeded != null && !selectedDeck.IsDeckHasCard(cardScript.Card.CardNeeded))
                {
                    cardScript.DisableCard(true, "ConditionNeedPreviousTier");
                    continue;
                }

                // Passing false here also re-enables tiles that were greyed on an earlier pass.
                cardScript.DisableCard(selectedDeck.IsDeckHasCard(cardScript.Card), "ConditionAlreadyInDeck");
            }
        }

        private void EnableAllCards()
        {
            foreach (UI_Card_Library_Prefab cardScript in instantiatedCardsScripts)
            {
                cardScript.DisableCard(false);
            }
        }

        #endregion

        #region Decks Screen

        private void ClearDecks()
        {
            for (int i = 0; i < instantiatedDecks.Count; i++)
            {
                Destroy(instantiatedDecks[i]);
            }
        }

        /// <summary>
        /// The deck list is rebuilt from CardsManager every time the library view opens.
        /// </summary>
        private void ShowDecks()
        {
            ClearDecks();

            foreach (Deck deck in CardsManager.instance.GetDecks)
            {
                GameObject obj = Instantiate(deckPrefab, decksContainter);
                instantiatedDecks.Add(obj);

                obj.GetComponent<UI_Deck_Prefab>().SetDeck(deck);
            }
        }

        /// <summary>
        /// The new deck becomes the selected deck before the editor opens, because
        /// ShowDeckEditPanel reads it.
        /// </summary>
        public void CreateNewDeck()
        {
            selectedDeck = CardsManager.instance.CreateNewDeck();
            ActionsManager.instance.DeckBuilding.CallOnDeckCreated(selectedDeck);

            ShowDeckEditPanel();
            ShowGlobalSkills();

            RefreshTexts();
        }

        #endregion

        #region Deck Edit

        /// <summary>
        /// The deck being edited. It is null until EditDeck or CreateNewDeck runs, and most edit
        /// methods either check for null or require it to be set.
        /// </summary>
        [HideInInspector]
        public Deck selectedDeck = null;

        /// <summary>
        /// Set by StartDragCard and cleared by StopDragCard. The AddDragged methods read it as the
        /// card being moved.
        /// </summary>
        [HideInInspector]
        public Card draggedCard;

        [HideInInspector]
        public bool isDraggingCard = false;

        public void EditDeck(Deck _deck)
        {
            selectedDeck = _deck;
            ShowDeckEditPanel();

            ShowGlobalSkills();
        }

        /// <summary>
        /// ShowMainPanel rebuilds the deck list, so the deleted deck's tile disappears.
        /// </summary>
        public void DeleteDeck(Deck _deck)
        {
            CardsManager.instance.DeleteDeck(_deck);
            ActionsManager.instance.DeckBuilding.CallOnDeckDestroyed(_deck);

            ShowMainPanel();
        }

        /// <summary>
        /// For each deck card, a drop place is created just before its tile, so drop targets and
        /// cards alternate in deck order.
        /// </summary>
        private void ShowCardsInDecks()
        {
            ClearList(instantiatedDecksCards);
            ClearList(instantiatedDropPlaces);

            foreach (Card card in selectedDeck.Cards)
            {
                GameObject dropPlace = Instantiate(dropPlace_Prefab, DeckEdit_DeckCardsContainter);
                instantiatedDropPlaces.Add(dropPlace);

                GameObject obj = Instantiate(DeckEdit_CardPrafab, DeckEdit_DeckCardsContainter);
                instantiatedDecksCards.Add(obj);

                obj.GetComponent<UI_DeckCard_Prefab>().SetCard(card);
            }

            for (int i = 0; i < DeckEdit_StartingSlots.Count; i++)
            {
                // For example, with two starting cards, slots 0 and 1 get cards and every later
                // slot gets null.
                DeckEdit_StartingSlots[i].SetCard(selectedDeck.StartingCards.Count > i ? selectedDeck.StartingCards[i] : null);
            }

            // Every edit path ends in this method, so availability and the count texts stay in
            // step with the lists.
            CheckAllCardsAvailables();
            RefreshTexts();
        }

        /// <summary>
        /// Only the first selection matching the deck's hero is highlighted.
        /// </summary>
        private void ShowSelectedHero()
        {
            foreach (var item in heroSelections)
            {
                if(item.heroObject == selectedDeck.Hero)
                {
                    item.SetHeroSelection();
                    break;
                }
            }
        }

        public void SelectHero(UnitObject unitObject)
        {
            // When the hero actually changes, the old hero's cards are stripped before the new
            // hero is assigned.
            if (selectedDeck.Hero != unitObject) CardsManager.instance.RemoveAllHeroCardsFromDeck(selectedDeck);

            selectedDeck.Hero = unitObject;
            ShowCardsInDecks();

            ActionsManager.instance.DeckBuilding.OnHeroAddedToDeckCallback.Invoke(selectedDeck, unitObject.ID);

            foreach (var item in heroSounds)
            {
                if (item.unitObject == unitObject)
                {
                    item.PlayRandom();
                    break;
                }
            }
        }

        public void RefreshAllHeroSelections()
        {
            foreach (var item in heroSelections)
            {
                item.CheckIfUnlocked();
            }
        }

        #region Card Dragging

        /// <summary>
        /// Ignored outside edit mode. Shows the drop area and a drag visual that uses the card back
        /// for the card's tier.
        /// </summary>
        public void StartDragCard(Card _card)
        {
            if (PanelState != panelStates.EditDeck) return;

            isDraggingCard = true;
            draggedCard = _card;
            dropPlace.gameObject.SetActive(true);
            cardDragging.EnableDragging(CardsManager.instance.GetCardBack(_card.Tier));

            UI_MenuInfoPanel.instance.HidePanel();
        }

        public void SetDragCardPosition(Vector2 anchoredPosition)
        {
            cardDragging.UpdatePosition(anchoredPosition);
        }

        /// <summary>
        /// draggedCard is cleared last, after the drag visuals are turned off.
        /// </summary>
        public void StopDragCard()
        {
            if (PanelState != panelStates.EditDeck) return;

            isDraggingCard = false;
            dropPlace.gameObject.SetActive(false);
            cardDragging.DisableDragging();

            draggedCard = null;
        }

        /// <summary>
        /// index is the target position in Cards, and a negative index appends. When the card is
        /// already in the deck and sits before the target, removing it shifts later items left, so
        /// index drops by one. For example, dragging A to 3 in [A,B,C,D] gives index 2, then
        /// [B,C,D], then [B,C,A,D]. A card coming from the starting hand leaves a null in its slot
        /// so the other slots keep their positions.
        /// </summary>
        public void AddDraggedCardToDeck(int index)
        {
            if (selectedDeck == null || draggedCard == null) return;

            if (selectedDeck.Cards.Contains(draggedCard))
            {
                if (selectedDeck.Cards.IndexOf(draggedCard) < index) index--;

                selectedDeck.Cards.Remove(draggedCard);
            }
            else if (selectedDeck.StartingCards.Contains(draggedCard))
            {
                selectedDeck.StartingCards[selectedDeck.StartingCards.IndexOf(draggedCard)] = null;
            }

            if (index >= 0)
            {
                selectedDeck.Cards.Insert(index, draggedCard);
            }
            else
            {
                selectedDeck.Cards.Add(draggedCard);
            }

            // The event reads draggedCard before StopDragCard nulls it.
            ActionsManager.instance.DeckBuilding.CallOnCardAddedToDeck(selectedDeck, draggedCard);

            StopDragCard();
            ShowCardsInDecks();
        }

        /// <summary>
        /// Dropping onto an existing deck card swaps the two. If the dragged card is in Cards, the
        /// two entries trade places. If it is in the starting hand, the target card moves into that
        /// slot. Otherwise the target card leaves the deck.
        /// </summary>
        public void AddDraggedCardToDeck(UI_DeckCard_Prefab prefab)
        {
            if (selectedDeck == null || draggedCard == null) return;

            // Taken before any write, because the write below can put a second copy of prefab.card
            // in the list. For example, dropping B on A in [A,B] gives [A,A] and then [B,A].
            int prefabIndex = selectedDeck.Cards.IndexOf(prefab.card);

            if (selectedDeck.Cards.Contains(draggedCard))
            {
                int index = selectedDeck.Cards.IndexOf(draggedCard);
                selectedDeck.Cards[index] = prefab.card;
            }
            else if (selectedDeck.StartingCards.Contains(draggedCard))
            {
                int index = selectedDeck.StartingCards.IndexOf(draggedCard);
                selectedDeck.StartingCards[index] = selectedDeck.Cards[prefabIndex];

                DeckEdit_StartingSlots[index].dontDestroy = true;
                ActionsManager.instance.DeckBuilding.CallOnCardAddedToDeckStartingHand(selectedDeck, selectedDeck.StartingCards[index]);
            }

            selectedDeck.Cards[prefabIndex] = draggedCard;
            ActionsManager.instance.DeckBuilding.CallOnCardAddedToDeck(selectedDeck, draggedCard);

            CardsManager.instance.ValidateCardsTierInDeck(selectedDeck);

            StopDragCard();
            ShowCardsInDecks();
        }

        /// <summary>
        /// The dragged card is first taken out of its source, then placed at index. From Cards: an
        /// occupied target slot sends its card into the dragged card's deck position, while an
        /// empty slot just removes it. From another starting slot: the occupant moves into the old
        /// slot, or the old slot is emptied. For example, dragging Y to 0 in [X,Y] gives [X,X] and
        /// then [Y,X].
        /// </summary>
        public void AddDraggedCardToStartingCards(int index)
        {
            if (selectedDeck == null || draggedCard == null) return;

            if (selectedDeck.Cards.Contains(draggedCard))
            {
                if (index < selectedDeck.StartingCards.Count && selectedDeck.StartingCards[index] != null)
                {
                    int cardIndex = selectedDeck.Cards.IndexOf(draggedCard);

                    selectedDeck.Cards[cardIndex] = selectedDeck.StartingCards[index];
                }
                else
                {
                    selectedDeck.Cards.Remove(draggedCard);
                }
            }

            if (selectedDeck.StartingCards.Contains(draggedCard))
            {
                int startIndex = selectedDeck.StartingCards.IndexOf(draggedCard);

                if (index < selectedDeck.StartingCards.Count && selectedDeck.StartingCards[index] != null)
                {
                    DeckEdit_StartingSlots[startIndex].dontDestroy = true;
                    selectedDeck.StartingCards[startIndex] = selectedDeck.StartingCards[index];

                    ActionsManager.instance.DeckBuilding.CallOnCardAddedToDeckStartingHand(selectedDeck, selectedDeck.StartingCards[index]);
                }
                else
                {
                    selectedDeck.StartingCards[startIndex] = null;
                }
            }

            // An index past the end appends. For example, index 4 with two starting cards puts the
            // card at position 2.
            if (index >= selectedDeck.StartingCards.Count)
            {
                selectedDeck.StartingCards.Add(draggedCard);
            }
            else
            {
                selectedDeck.StartingCards[index] = draggedCard;
            }

            CardsManager.instance.ValidateCardsTierInDeck(selectedDeck);

            ActionsManager.instance.DeckBuilding.CallOnCardAddedToDeckStartingHand(selectedDeck, draggedCard);
            ShowCardsInDecks();
        }

        /// <summary>
        /// The card goes into the first empty starting slot within the slot count, padding the list
        /// with nulls as needed. Only when every slot is filled does it go to Cards. For example,
        /// [A,null] puts the card at index 1.
        /// </summary>
        public void AddCardToDeck(Card _card)
        {
            if (selectedDeck == null || _card == null) return;

            for (int i = 0; i < DeckEdit_StartingSlots.Count; i++)
            {
                if (selectedDeck.StartingCards.Count <= i)
                {
                    selectedDeck.StartingCards.Add(null);
                }

                if (selectedDeck.StartingCards[i] == null)
                {
                    selectedDeck.StartingCards[i] = _card;
                    ActionsManager.instance.DeckBuilding.CallOnCardAddedToDeckStartingHand(selectedDeck, _card);

                    ShowCardsInDecks();
                    return;
                }
            }

            selectedDeck.Cards.Add(_card);
            ActionsManager.instance.DeckBuilding.CallOnCardAddedToDeck(selectedDeck, _card);

            ShowCardsInDecks();
        }

        public void RemoveDeckCard(Card _card)
        {
            selectedDeck.Cards.Remove(_card);

            ActionsManager.instance.DeckBuilding.CallOnCardRemovedFromDeck(selectedDeck, _card);
            CardsManager.instance.ValidateCardsTierInDeck(selectedDeck);

            ShowCardsInDecks();
        }

        /// <summary>
        /// The slot is set to null rather than removed, so later slots keep their positions.
        /// TryRemoveCard calls this only after Contains confirms the card is there.
        /// </summary>
        public void RemoveStartingCard(Card _card)
        {
            int index = selectedDeck.StartingCards.IndexOf(_card);

            selectedDeck.StartingCards[index] = null;

            ActionsManager.instance.DeckBuilding.CallOnCardRemovedFromDeckStartingHand(selectedDeck, _card);
            CardsManager.instance.ValidateCardsTierInDeck(selectedDeck);

            ShowCardsInDecks();
        }

        /// <summary>
        /// The starting hand is checked first, so the removal goes to whichever list holds the
        /// card.
        /// </summary>
        public void TryRemoveCard(Card _card)
        {
            if (selectedDeck.StartingCards.Contains(_card))
            {
                RemoveStartingCard(_card);
                return;
            }

            RemoveDeckCard(_card);
        }

        #endregion

        public void SetDeckTitle(string _title)
        {
            if (selectedDeck == null) return;

            selectedDeck.Name = _title;
            ActionsManager.instance.DeckBuilding.CallOnDeckNameChanged(selectedDeck);
        }

        /// <summary>
        /// The starting-hand label always ends in "/6", whatever the slot count. For example, 4
        /// starting cards ends in "4/6".
        /// </summary>
        public void RefreshTexts()
        {
            if (selectedDeck == null) return;

            deckTitle.text = selectedDeck.GetDeckName();
            deckCardsTitle.text = LocalizationManager.instance.GetText("Text_DeckCards") + " " + selectedDeck.CardsAmount;

            startingCardsTitle.text = LocalizationManager.instance.GetText("Text_StartingHand") + " " + selectedDeck.StartingCardsAmount + "/6";
        }

        public void SortDeckCards()
        {
            CardsManager.instance.SortDeck(selectedDeck);
            ShowCardsInDecks();
        }

        #endregion

        #region Big card show

        public void ShowBigCard(Card card)
        {
            bigCard.SetCard(card, false);
            bigCardBG.SetActive(true);
        }

        public void HideBigCard()
        {
            bigCardBG.SetActive(false);
        }

        #endregion

        /// <summary>
        /// In edit mode, Escape returns to the library. Otherwise it closes the panel if it is
        /// open. The info panel is hidden in every case.
        /// </summary>
        private void OnInputKeyDown(KeyCode keyCode)
        {
            if(keyCode == KeyCode.Escape)
            {
                if(PanelState == panelStates.EditDeck)
                {
                    ShowMainPanel();
                }
                else if (panel.activeSelf)
                {
                    HidePanels();
                }
                UI_MenuInfoPanel.instance.HidePanel();
            }
        }

        #region Global Skills
        /// <summary>
        /// Decks with null or fewer than 5 skills are set up first. View i then shows skill i, so
        /// globalSkills needs at least as many views as the deck has skills.
        /// </summary>
        public void ShowGlobalSkills()
        {
            if (selectedDeck.GlobalSkills == null || selectedDeck.GlobalSkills.Count < 5)
                selectedDeck.SetUpGlobalSkills();

            for (int i = 0; i < selectedDeck.GlobalSkills.Count; i++)
            {
                globalSkills[i].SetUp(GlobalSkillsManager.instance.GetGlobalSkill(selectedDeck.GlobalSkills[i]));
            }
        }
        #endregion
    }
}
