/*
 * Keeps the player's card progression and the in-game card state, as a single manager that stays
 * alive across scene loads. The catalog (GameCards) feeds several lists: unlocked, replaced and
 * tech-tree cards across sessions, and active and deleted cards inside a game. Buying a pack pays
 * gold, then draws one priority card and then random cards from those that CanObtainCard allows.
 * ObtainCard unlocks each drawn card, retires the card it replaces and swaps it inside the saved
 * decks. When a map starts, a callback from GameplayManager runs the active deck's starting cards
 * and the tech-tree cards after half a second. During play, DrawFateCards offers unused deck
 * cards, plus endless-mode cards on endless maps, and deck edits are written out through
 * BaseSaveManager.
 */
using Databox;
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace SoltaVex.CardSystem
{
    /// <summary>
    /// GetCardBack and GetCardFront index CardTiers by the enum's integer value, not by the Tier
    /// field, so the list order has to follow the enum order.
    /// </summary>
    [System.Serializable]
    public class CardTier
    {
        public Card.CardTier Tier;
        public Sprite Border;
        public Sprite Back;
    }

    /// <summary>
    /// GetCardTypeSprite matches on Type. For HERO entries the Hero field must also equal the unit
    /// passed in, so each hero needs an entry of its own.
    /// </summary>
    [System.Serializable]
    public class CardTypeIcon
    {
        public Card.CardType Type;
        public UnitObject Hero;
        public Sprite Icon;
    }

    [Serializable]
    public class EndlessModeCard
    {
        public Card Card;
        public int MaxAmount;

        public bool CanDraw()
        {
            // Counts how many copies of this card are in ActiveCards; drawing is allowed while
            // that count is below MaxAmount. For example, MaxAmount 2 with one copy active gives 1
            // < 2, so the card can be drawn. A MaxAmount of 0 is never drawable.
            return CardsManager.instance.GetActiveCards.Where(item => Card == item).Count() < this.MaxAmount;
        }
    }

    [Serializable]
    public class EndlessModeTechTreeCard
    {
        public string ID;
        public Card Card;
        public int BasicCost;
        public int UnlockedAmount;
    }

    public class CardsManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake; any later instance destroys its own GameObject.
        /// </summary>
        public static CardsManager instance;

        /// <summary>
        /// The full catalog. GetAllCards returns this list, and every draw and every obtainability
        /// check scans it.
        /// </summary>
        [SerializeField] private List<Card> GameCards = new List<Card>();

        [SerializeField] private List<CardTier> CardTiers = new List<CardTier>();
        [SerializeField] private List<CardTypeIcon> CardTypes = new List<CardTypeIcon>();

        [SerializeField] private List<EndlessModeCard> EndlessModeCards = new List<EndlessModeCard>();

        [SerializeField] private List<Card> unlockedCards = new List<Card>(); // Only available cards, not activated yet
        [SerializeField] private List<Card> ReplacedCards = new List<Card>(); // Cards that are replaced, no longer relevant
        /// <summary>
        /// Holds card IDs, not Card references. ObtainCard adds the ID of each obtained card.
        /// </summary>
        [HideInInspector] public List<string> NewCards = new List<string>(); // Cards that are new and not been used yet
        [SerializeField] private List<Card> disabledCards = new List<Card>(); // Card is disabled because it needs an upgrade
        [SerializeField] private List<Card> ActiveCards = new List<Card>();  // Active Cards that player stared with and used during a game
        /// <summary>
        /// Only RemoveActiveCard adds to this list. GetUnusedAvailableCard and HasDeletedCard read
        /// it, so cards listed here are excluded from fate draws.
        /// </summary>
        [SerializeField] private List<Card> DeletedCards = new List<Card>(); // Deleted cards that cannot be drawn anymore because of FATE card
        [SerializeField] private List<Card> TechTreeCards = new List<Card>(); // TechTree Cards calc before the game and don't shows the player that

        [SerializeField] private List<Deck> Decks = new List<Deck>(); // User created decks

        public int PackOfCardsCost = 500;
        public int CardsInPack = 3;
        [Tooltip("W Procentach (np 0.1 to 10%")] public float NextPackCostMultiplier = 0.1f;

        //Cards
        public List<UnitObject> Heroes;
        [SerializeField] private List<UnitObject> unlockedHeroes;
        [SerializeField] private UnitObject BasicHero;
        [SerializeField] private Deck BasicDeck;
        public Deck ActiveDeck;
        /// <summary>
        /// Raises the price of every later pack, see GetPackOfCardsCost. BuyPackOfCards increments
        /// it and ClearSave resets it to 0.
        /// </summary>
        public int PackOfCardsBuyed = 0;
        [SerializeField] private Deck DebugDeck_1;
        [SerializeField] private Deck DebugDeck_2;

        /// <summary>
        /// One-shot switches: setting either one to false skips that group of cards at the next map
        /// start only, because SetStartingCardsOnStart sets both back to true afterwards.
        /// </summary>
        public bool AutoStartingCards = true;
        public bool AutoTechCards = true;


        public Deck GetBasicDeck => BasicDeck;

        /// <summary>
        /// Resets progression and in-game lists. Decks, DeletedCards and ActiveDeck are left as
        /// they are.
        /// </summary>
        public void ClearSave()
        {
            TechTreeCards.Clear();
            unlockedCards.Clear();
            ClearUnlockedHeroes();
            ReplacedCards.Clear();
            NewCards.Clear();
            ActiveCards.Clear();
            PackOfCardsBuyed = 0;
        }

        public void ClearUnlockedHeroes()
        {
            unlockedHeroes.Clear();
        }

        void Awake()
        {
            if(instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            // The parent transform is what persists across scene loads, so this component is
            // expected to sit under a parent object.
            DontDestroyOnLoad(transform.parent);
        }

        void Start()
        {
            GameplayManager.instance.mapStartCallBack += SetStartingCardsDelayed;

            // A deck with an empty Name is treated as unset and replaced by BasicDeck. This only
            // happens when a UnitsManager exists.
            if (UnitsManager.instance != null && ActiveDeck.Name == string.Empty)
            {
                ActiveDeck = BasicDeck;
            }

            // Sorting uses localized names, so LocalizationManager.instance must already exist by
            // Start.
            SortUnlockedCards();
        }

        private void OnDestroy()
        {
            GameplayManager.instance.mapStartCallBack -= SetStartingCardsDelayed;
        }

        private void SetStartingCardsDelayed()
        {
            // Invoke looks the method up by its name string, so renaming SetStartingCardsOnStart
            // would stop starting cards from being applied, without any compile error.
            Invoke("SetStartingCardsOnStart", 0.5f);
        }

        /// <summary>
        /// The log header is written only when a map is selected, but the cards are applied in
        /// either case.
        /// </summary>
        private void SetStartingCardsOnStart()
        {
            StringBuilder sb = new StringBuilder();

            if (GameplayManager.instance != null && GameplayManager.instance.SelectedMap != null)
            {
                sb.AppendLine();
                sb.AppendLine(" === NEW GAME START ============================================================================");
                sb.AppendLine("Map: " + GameplayManager.instance.SelectedMap.Name);
                if(NightmareModeManager.instance.Mode != null)
                    sb.AppendLine("Nightmare Mode: " + NightmareModeManager.instance.Mode.Name);
                if (GameplayManager.instance.IsModMap && ModManager.instance != null && ModManager.instance.ChosenMod != null)
                    sb.AppendLine("MOD: " + ModManager.instance.ChosenMission.MissionName);
                sb.AppendLine("Starting Gold: " + ResourcesManager.instance.GetGoldAmount());
                sb.AppendLine(" === STARTING CARDS ===");
            }

            // Cleared before any card is used, so active cards from the previous game do not carry
            // into the new one.
            ActiveCards.Clear();
            int index = 1;
            if (AutoStartingCards == true)
            {
                foreach (Card card in ActiveDeck.StartingCards)
                {
                    // Starting-card slots can be null (RemoveAllHeroCardsFromDeck and
                    // ValidateCardsTierInDeck null out slots), so empty slots are skipped and the
                    // index counts real cards only.
                    if (card == null)
                        continue;

                    sb.AppendLine(index + ". " + card.ID);
                    card.OnCardUse();
                    index++;
                }
            }
            AutoStartingCards = true;

            if (AutoTechCards == true)
            {
                index = 1;
                sb.AppendLine(" === TECHTREE CARDS ===");
                foreach (Card card in TechTreeCards)
                {
                    if (card == null)
                        continue;

                    sb.AppendLine(index + ". " + card.ID);
                    card.OnCardUse();
                    index++;
                }
            }
            AutoTechCards = true;

            sb.AppendLine();

            Debug.Log(sb);

            // Runs after the starting and tech-tree cards have been applied.
            UpgradesManager.instance.SetUpEndlessModeUpgradeCards();
        }

        /// <summary>
        /// Matches by ID string, whereas the overload below matches the exact Card reference.
        /// </summary>
        public bool HasActiveCard(string id)
        {
            foreach (Card c in ActiveCards)
            {
                if (c.ID == id)
                    return true;
            }

            return false;
        }

        public bool HasActiveCard(Card _card) // Checks if there is card in Active Cards
        {
            return ActiveCards.Contains(_card);
        }

        public bool HasDeletedCard(Card _card) // Checks if there is card in Deleted Cards
        {
            return DeletedCards.Contains(_card);
        }

        public bool HasAvailableCard(Card _card) // Checks if there is card in available cards
        {
            return unlockedCards.Contains(_card);
        }

        public bool HasRepalcedCard(Card _card) // Checks if there is card in Replaced cards
        {
            return ReplacedCards.Contains(_card);
        }

        /// <summary>
        /// A card that is not yet unlocked but is blocked by its requirements also counts as
        /// "obtained" here. The method is true when nothing more can be drawn, and also when the
        /// catalog is empty.
        /// </summary>
        public bool HasAllCardObtained()
        {
            foreach (Card card in GetAllCards)
            {
                if (CanObtainCard(card))
                    return false;
            }

            return true;
        }

        public void AddAvailableCards(Card card)
        {
            unlockedCards.Add(card);
        }

        public void AddActiveCard(Card card)
        {
            ActiveCards.Add(card);
        }

        public void AddActiveCard(string cardId)
        {
            // An unknown ID is ignored and nothing is added.
            Card newCard = GetAllCards.FirstOrDefault(n => n.ID == cardId);
            if (newCard != null)
                ActiveCards.Add(newCard);
        }

        public void AddReplacedCard(Card card)
        {
            ReplacedCards.Add(card);
        }

        public void RemoveActiveCard(Card card) // Remove one card from ActiveCards to DeletedCard
        {
            ActiveCards.Remove(card);
            DeletedCards.Add(card);
        }

        public void RemoveAvailableCard(Card card)
        {
            unlockedCards.Remove(card);
        }

        public void ClearAvailableCards()
        {
            unlockedCards.Clear();
        }

        private void ReplaceCard(Card card) // Remove card from AvailableCards, Add to Replaced
        {
            RemoveAvailableCard(card); // Remove card
            AddReplacedCard(card); // Add to replaced
        }

        /// <summary>
        /// The decks are updated before the predecessor moves from unlocked to replaced, and the
        /// new card is then unlocked and flagged as new. There is no duplicate check here; draws
        /// rely on CanObtainCard to avoid duplicates.
        /// </summary>
        public void ObtainCard(Card card) // Obtain card, replace card (if have) and add to list
        {
            if (card.CardToReplace != null)
            {
                CheckReplacedCardsinDecks(card);
                ReplaceCard(card.CardToReplace);
            }

            NewCards.Add(card.ID);
            unlockedCards.Add(card);
        }

        /// <summary>
        /// Trace of a tier chain in which A2 needs and replaces A1: A2 is obtainable only while A1
        /// is unlocked. After A2 is obtained, A1 sits in ReplacedCards and can never be drawn
        /// again, and an A3 that needs A2 becomes obtainable.
        /// </summary>
        public bool CanObtainCard(Card card) // Checks if we can obtain a new card (meets all Requirements)
        {
            if (HasAvailableCard(card))
                return false;

            if (HasRepalcedCard(card))
                return false;

            foreach (Card additionalCard in card.AdditionaCardsNeedToObtain)
            {
                if (!HasAvailableCard(additionalCard))
                    return false;
            }

            if (card.CardNeededToObtain == null)
                return true;

            return HasAvailableCard(card.CardNeededToObtain);
        }

        /// <summary>
        /// These getters hand out the live lists, so any change a caller makes to them alters the
        /// manager's state directly.
        /// </summary>
        public List<Card> GetActiveCards => ActiveCards;

        public List<Card> GetUnlockedCards => unlockedCards;

        public List<Card> GetReplacedCards => ReplacedCards;

        public List<Card> GetTechTreeCards => TechTreeCards; 

        public List<Card> GetAllCards => GameCards; // Returns all cards

        public void ClearActiveCards()
        {
            ActiveCards.Clear();
        }

        /// <summary>
        /// Only ActiveDeck.Cards is considered, not StartingCards. A card is kept when it is
        /// neither active nor deleted in this game and its own IsAvailable check passes.
        /// </summary>
        public List<Card> GetUnusedAvailableCard() // Checks what cards are available
        {
            List<Card> availableCards = new List<Card>();
            foreach (Card card in ActiveDeck.Cards)
            {
                if (ActiveCards.Contains(card) || DeletedCards.Contains(card))
                    continue;

                if (card.IsAvailable())
                    availableCards.Add(card);
            }

            return availableCards;
        }

        public List<Card> GetAvailableEndlessModeCards()
        {
            List<Card> availableCards = new List<Card>();
            foreach (EndlessModeCard card in EndlessModeCards)
            {
                if (card.CanDraw())
                    availableCards.Add(card.Card);
            }

            return availableCards;
        }

        public void ValidateCards()// Validates all cards, udes for OLD cards obtained, making sure replaced cards are no longer used
        {
            // Duplicates are removed first, so the checks below see each card once.
            unlockedCards = unlockedCards.Distinct().ToList();

            // Changes are collected and applied after the loop, because adding to or removing from
            // unlockedCards while iterating it would throw.
            List<Card> removeCards = new List<Card>();
            List<Card> addCards = new List<Card>();

            // The checks reach two levels up the chain. Example: A3 needs and replaces A2, which
            // needs and replaces A1, and only A3 is unlocked. Both A2 and A1 end up in
            // ReplacedCards, and neither is added back to unlockedCards.
            foreach (Card card in unlockedCards)
            {
                if (card.CardNeededToObtain != null)
                {
                    // A prerequisite that is not replaced stays required, so it is restored to
                    // unlockedCards if missing.
                    if (card.CardToReplace == null && unlockedCards.Contains(card.CardNeededToObtain) == false)
                        addCards.Add(card.CardNeededToObtain);

                    if (card.CardToReplace != null && ReplacedCards.Contains(card.CardToReplace) == false)
                        ReplacedCards.Add(card.CardToReplace);

                    if (card.CardToReplace != null && unlockedCards.Contains(card.CardToReplace) == true)
                        removeCards.Add(card.CardToReplace);

                    if (card.CardNeededToObtain.CardNeededToObtain != null)
                    {
                        if (card.CardNeededToObtain.CardToReplace == null && unlockedCards.Contains(card.CardNeededToObtain.CardNeededToObtain) == false)
                            addCards.Add(card.CardNeededToObtain.CardNeededToObtain);

                        if (card.CardNeededToObtain.CardToReplace != null && ReplacedCards.Contains(card.CardNeededToObtain.CardToReplace) == false)
                            ReplacedCards.Add(card.CardNeededToObtain.CardToReplace);

                        if (card.CardNeededToObtain.CardToReplace != null && unlockedCards.Contains(card.CardNeededToObtain.CardToReplace) == true)
                            removeCards.Add(card.CardNeededToObtain.CardToReplace);
                    }
                }
            }

            foreach (Card card in removeCards)
            {
                unlockedCards.Remove(card);
            }

            foreach (Card card in addCards)
            {
                unlockedCards.Add(card);
            }
        }

        public void SortUnlockedCards()
        {
            // Orders by localized display name, so the order changes with the language.
            unlockedCards = unlockedCards.OrderBy(x => LocalizationManager.instance.GetText(x.Name)).ToList(); //Sort unlocked cards
        }

        public Sprite GetCardBack(Card.CardTier cardTier)
        {
            int index = (int)cardTier;

            // Indexes by enum value; a CardTiers list shorter than the enum throws here.
            return CardTiers[index].Back;
        }

        public Sprite GetCardFront(Card.CardTier cardTier)
        {
            int index = (int)cardTier;

            return CardTiers[index].Border;
        }

        /// <summary>
        /// Returns the icon of the first matching entry, or null when none matches. A HERO type
        /// with a null unit always yields null.
        /// </summary>
        public Sprite GetCardTypeSprite(Card.CardType cardType, UnitObject unit = null)
        {
            foreach (CardTypeIcon icons in CardTypes)
            {
                if (cardType == icons.Type)
                {
                    if (cardType != Card.CardType.HERO)
                        return icons.Icon;
                    else if (unit != null && icons.Hero == unit)
                        return icons.Icon;
                }
            }

            return null;
        }

        public int DecksAmount => Decks.Count; // Returns amount of decks

        public List<Deck> GetDecks => Decks; // Returns all decks

        /// <summary>
        /// Only switches ActiveDeck; the next map start then uses the chosen deck's StartingCards.
        /// </summary>
        private void SetDebugDeck_1()
        {
            ActiveDeck = DebugDeck_1;
        }

        private void SetDebugDeck_2()
        {
            ActiveDeck = DebugDeck_2;
        }

        private void SetBasicDeck()
        {
            ActiveDeck = BasicDeck;
        }

        public void ClearDecks() // Clear Decks
        {
            Decks.Clear();
        }

        public void AddDeck(Deck deck) // Add deck to lsit
        {
            Decks.Add(deck);
        }

        public void DeleteDeck(Deck deck) // Delete deck from list
        {
            Decks.Remove(deck);
        }

        public void DuplicateDeck(Deck deck)
        {
            deck.Clone();
        }

        /// <summary>
        /// The number in the name is the deck count before adding, so with 2 decks the new one is
        /// named "&lt;Text_Deck&gt; 2". The deck is already in Decks when it is returned.
        /// </summary>
        public Deck CreateNewDeck() // Creates new instamce of Deck and returns it
        {
            Deck newDeck = new Deck();
            newDeck.Guid = Guid.NewGuid().ToString();
            newDeck.Name = LocalizationManager.instance.GetText("Text_Deck") + " " + Decks.Count;
            newDeck.Hero = BasicHero;
            Decks.Add(newDeck);
            return newDeck;
        }

        public void SortDeck(Deck deck) // Sort cards in deck to optimalize
        {
            // OrderBy(x => x == null) puts real cards (false) before empty slots (true), and the
            // real cards are then ordered by localized name.
            deck.StartingCards = deck.StartingCards.OrderBy(x => x == null).ThenBy(x => x != null ? LocalizationManager.instance.GetText(x.Name) : string.Empty).ToList(); //Sort starting cards
            deck.Cards = deck.Cards.OrderBy(x => LocalizationManager.instance.GetText(x.Name)).ToList(); //Sort cards

            // Both lists are saved under the deck's Guid, one with the "StartingCards" key and one
            // with the "Cards" key.
            BaseSaveManager.Instance.SaveDeck(deck.StartingCards, deck.Guid, "StartingCards", deck.GlobalSkills);
            BaseSaveManager.Instance.SaveDeck(deck.Cards, deck.Guid, "Cards", deck.GlobalSkills);
        }

        // In case of replacing cards, replace it in all decks
        private void CheckReplacedCardsinDecks(Card card)
        {
            foreach (Deck deck in Decks)
            {
                // Because of the else-if, each deck updates at most one list: StartingCards is
                // checked first. IndexOf swaps only the first copy of the replaced card.
                if (deck.StartingCards.Contains(card.CardToReplace))
                {
                    deck.StartingCards[deck.StartingCards.IndexOf(card.CardToReplace)] = card;
                    BaseSaveManager.Instance.SaveDeck(deck.StartingCards, deck.Guid, "StartingCards", deck.GlobalSkills);
                }
                else if (deck.Cards.Contains(card.CardToReplace))
                {
                    deck.Cards[deck.Cards.IndexOf(card.CardToReplace)] = card;
                    BaseSaveManager.Instance.SaveDeck(deck.Cards, deck.Guid, "Cards", deck.GlobalSkills);
                }
            }
        }

        //Check All Decks and remove hero cards, might be useful if harcoded codes are changed
        public void RemoveAllHeroCardsFromDeck(Deck deck)
        {

            // Hero slots in StartingCards become null so the other slots keep their positions,
            // while in Cards hero entries are removed outright.
            for (int i = 0; i < deck.StartingCards.Count; i++)
            {
                if (deck.StartingCards[i] != null && deck.StartingCards[i].Type == Card.CardType.HERO)
                {
                    deck.StartingCards[i] = null;
                }
            }

            deck.Cards.RemoveAll(obj => obj.Type == Card.CardType.HERO);

            BaseSaveManager.Instance.SaveDeck(deck.StartingCards, deck.Guid, "StartingCards", deck.GlobalSkills);
            BaseSaveManager.Instance.SaveDeck(deck.Cards, deck.Guid, "Cards", deck.GlobalSkills);
        }


        //This thing is here to make it compatibile whit previous saves
        //From one tier to other in a deck, with tier1 bieng first and tier3 being last
        public void ValidateCardsTierInDeck(Deck deck, bool save = false)
        {
            // After each removal the whole scan restarts with save set to true, because a removed
            // card may have been the CardNeeded of another one. Example: C3 needs C2, C2 needs C1,
            // and C1 is absent. The first pass clears C2, the second clears C3, and the third
            // finds nothing and saves. The save happens only when something changed.
            for (int i = 0; i < deck.StartingCards.Count; i++)
            {
                Card card = deck.StartingCards[i];
                if (card == null) continue;
                if (card.CardNeeded == null) continue;
                if (deck.IsDeckHasCard(card.CardNeeded) == false)
                {
                    deck.StartingCards[i] = null;
                    ValidateCardsTierInDeck(deck, true);
                    return;
                }
            }

            for (int i = 0; i < deck.Cards.Count; i++)
            {
                Card card = deck.Cards[i];
                if (card == null) continue;
                if (card.CardNeeded == null) continue;
                if (deck.IsDeckHasCard(card.CardNeeded) == false)
                {
                    deck.Cards.Remove(card);
                    ValidateCardsTierInDeck(deck, true);
                    return;
                }
            }

            if (save)
            {
                BaseSaveManager.Instance.SaveDeck(deck.StartingCards, deck.Guid, "StartingCards", deck.GlobalSkills);
                BaseSaveManager.Instance.SaveDeck(deck.Cards, deck.Guid, "Cards", deck.GlobalSkills);
            }
        }

        /// <summary>
        /// Counts decks whose Name matches exactly, including duplicates.
        /// </summary>
        public int GetDeckNumberWithName(string name)
        {
            int num = 0;
            foreach (Deck deck in GetDecks)
            {
                if (deck.Name == name)
                    num++;
            }
            return num;
        }

        /// <summary>
        /// Picks uniformly among the cards that can be obtained, and obtains the chosen card before
        /// returning it. It returns null when nothing is left.
        /// </summary>
        private Card DrawRandomCard()
        {
            List<Card> availableCards = new List<Card>();

            foreach (Card card in GetAllCards)
            {
                if (CanObtainCard(card))
                    availableCards.Add(card);
            }

            if (availableCards.Count == 0)
                return null;
            else
            {
                // The integer overload excludes the upper bound, so the index runs from 0 to Count
                // - 1.
                int index = UnityEngine.Random.Range(0, availableCards.Count);
                Card newCard = availableCards[index];

                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" === CARD DRAW ===");
                sb.AppendLine("Available Cards: " + availableCards.Count);
                sb.AppendLine("Random Index: " + index);
                sb.AppendLine("Draw Card: " + newCard.ID);
                if (newCard.CardToReplace != null)
                    sb.AppendLine("Replaced Card: " + newCard.CardToReplace.ID);
                sb.AppendLine();
                Debug.Log(sb);

                ObtainCard(newCard);

                return newCard;
            }
        }

        private Card DrawPseudoRandomCard() // Returns random card with highest piority
        {
            // A lower number is a higher priority and 0 means no priority. 99 serves as the "none
            // found" marker, so a card with priority 99 or more never counts as a priority card.
            // Example: obtainable priorities {0, 3, 1, 1} give maxPriority 1, and one of the two
            // cards with priority 1 is picked.
            int maxPriority = 99;
            foreach (Card card in GetAllCards) // Find cards with pirutiy
            {
                if (CanObtainCard(card) == false)
                    continue;

                if (card.Priority == 0)
                    continue;

                if (card.Priority < maxPriority)
                    maxPriority = card.Priority;
            }

            if (maxPriority == 99)
            {
                Debug.Log("No more cards with piority, draw normal card");
                return DrawRandomCard(); // No card with piority, draw normal card
            }

            List<Card> availableCards = new List<Card>();

            // Find all cards with highest piority
            foreach (Card card in GetAllCards)
            {
                if (CanObtainCard(card) == false)
                    continue;

                if (card.Priority == maxPriority)
                    availableCards.Add(card);
            }

            // Draw random card
            int index = UnityEngine.Random.Range(0, availableCards.Count);
            Card newCard = availableCards[index];

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" === PIORITY CARD DRAW ===");
            sb.AppendLine("Max Piority: " + maxPriority);
            sb.AppendLine("Available Cards: " + availableCards.Count);
            sb.AppendLine("Random Index: " + index);
            sb.AppendLine("Draw Card: " + newCard.ID);
            if (newCard.CardToReplace != null)
                sb.AppendLine("Replaced Card: " + newCard.CardToReplace.ID);
            sb.AppendLine();
            Debug.Log(sb);

            ObtainCard(newCard);

            return newCard;
        }

        /// <summary>
        /// Only the first card goes through the priority draw; the rest are uniform. Each draw
        /// obtains its card at once, so a later draw in the same pack can already offer that card's
        /// next tier. Entries are null once nothing can be drawn, and an amount of 0 or less still
        /// draws one card.
        /// </summary>
        private List<Card> DrawCards(int amount)
        {
            List<Card> newCards = new List<Card>();
            newCards.Add(DrawPseudoRandomCard());

            for (int i = 0; i < amount - 1; i++)
            {
                newCards.Add(DrawRandomCard());
            }

            return newCards;
        }

        public int GetPackOfCardsCost()
        {
            // Linear growth. With cost 500, multiplier 0.1 and 3 packs bought: 500 + 50 * 3 = 650.
            // The cast drops any fraction.
            return (int)(PackOfCardsCost + (PackOfCardsCost * NextPackCostMultiplier) * PackOfCardsBuyed);
        }

        /// <summary>
        /// The price is taken before PackOfCardsBuyed increments, so this purchase pays the cost
        /// that GetPackOfCardsCost reports just before the call.
        /// </summary>
        public List<Card> BuyPackOfCards()
        {
            // Pay gold
            ResourcesManager.instance.AddGold(-GetPackOfCardsCost());

            // Draw Cards
            List<Card> newCards = DrawCards(CardsInPack);

            // Make new save
            BaseSaveManager.Instance.SaveCards();

            // Increase pack of cards buyed
            PackOfCardsBuyed++;
            SortUnlockedCards();

            if (AchievementManager.instance != null)
                AchievementManager.instance.IncreaseStat("stat_PackOfCardsBuyed");

            // Return new cards
            return newCards;
        }

        private void AddCardsToDrawList(List<Card> drawList, List<Card> availableCards)
        {
            // Removing the card from the source list keeps it from being offered twice in the same
            // draw. Every caller checks Count > 0 first.
            Card card = availableCards.GetRandomElement(); // Get card
            availableCards.Remove(card); // Remove card from list
            drawList.Add(card); // Add card to a draw list
        }

        public List<Card> DrawFateCards(int amount)
        {
            List<Card> cards_normal = GetUnusedAvailableCard();
            // The endless pool is computed once, before drawing, so CanDraw limits are checked
            // against ActiveCards as it stands at the start of the draw.
            List<Card> cards_endless = GetAvailableEndlessModeCards();
            // On normal maps, up to amount unused deck cards are drawn, and fewer when the deck
            // runs out.
            bool normalDraw = GameplayManager.instance.IsEndlessMap == false;

            List<Card> drawResult = new List<Card>();
            for (int i = 0; i < amount; i++)
            {
                if (normalDraw == true)
                {
                    if (cards_normal.Count == 0)
                        break;

                    AddCardsToDrawList(drawResult, cards_normal);
                }
                else
                {
                    // We need 2 draw in every map for have some variety of cards
                    int normalDrawAmount = amount - 2; // Endless amount is -2 of current value
                    if(i < normalDrawAmount && cards_normal.Count > 0) // This make sure we draw correct amount of cards
                    {
                        AddCardsToDrawList(drawResult, cards_normal);
                        continue;
                    }

                    if (UnityEngine.Random.value > 0.5 && cards_normal.Count > 0) // 50% for draw normal card
                    {
                        AddCardsToDrawList(drawResult, cards_normal);
                    }
                    else if (cards_endless.Count > 0) // 50% to draw endless card
                    {
                        AddCardsToDrawList(drawResult, cards_endless);
                    }
                    else if (cards_normal.Count > 0)
                    {
                        AddCardsToDrawList(drawResult, cards_normal);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            // Results are shuffled by sorting on random keys, so forced normal cards do not always
            // come first. Two or fewer results keep their draw order.
            if (drawResult.Count > 2)
            {
                System.Random rnd = new System.Random();
                drawResult = drawResult.OrderBy(item => rnd.Next()).ToList();
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" === FATE CARD DRAW ===");
            sb.AppendLine("Fate draw: " + FateManager.instance.currentLevel);
            for (int i = 0; i < drawResult.Count; i++)
            {
                sb.AppendLine("Card " + i + ": " + drawResult[i].ID);
            }
            sb.AppendLine();
            Debug.Log(sb);

            return drawResult;
        }

        /// <summary>
        /// The predecessor is removed before the card is added, and the list is saved immediately.
        /// </summary>
        public void AddTechTreeCard(Card card)
        {
            if (card.CardToReplace != null)
            {
                TechTreeCards.Remove(card.CardToReplace);
            }
            TechTreeCards.Add(card);
            BaseSaveManager.Instance.SaveTechTreeCards();
        }

        public bool HasTechTreeCard(Card _card)
        {
            return TechTreeCards.Contains(_card);
        }

        public void ClearTechTreeCards()
        {
            TechTreeCards.Clear();
        }

        /// <summary>
        /// Prints the IDs of catalog cards that are neither unlocked nor replaced.
        /// </summary>
        void ShowNotObtainedCards()
        {
            foreach (Card card in GameCards)
            {
                if (unlockedCards.Contains(card) == false && ReplacedCards.Contains(card) == false)
                {
                    print(card.ID);
                }
            }
        }

        //testing
        [ContextMenu("Buy All Cards")]
        public void Debug_BuyAllCards()
        {
            // The coroutine is started by name string, so the method name must stay BuyAllCards.
            StartCoroutine("BuyAllCards");
        }

        /// <summary>
        /// Draws one card at a time, each through the priority draw, without paying gold. It stops
        /// after 1999 tries or once nothing remains obtainable, then saves and sorts once at the
        /// end.
        /// </summary>
        IEnumerator BuyAllCards()
        {
            int _amount = 0;
            for (int i = 0; i < 1999; i++)
            {
                List<Card> c = DrawCards(1); // Draw 1 card
                if(c.Count > 0 && c[0] != null)
                {
                    _amount++;
                    print("Unlocked Card: " + c[0].ID);
                }

                if (AchievementManager.instance != null)
                    AchievementManager.instance.IncreaseStat("stat_PackOfCardsBuyed");

                yield return new WaitForSeconds(0.005f);

                if(HasAllCardObtained())
                {
                    break;
                }
            }

            print("Unlocked Amount: " + _amount);
            BaseSaveManager.Instance.SaveCards();
            SortUnlockedCards();
        }


        /// <summary>
        /// Gold is taken only when the hero is newly unlocked, so unlocking an already owned hero
        /// costs nothing.
        /// </summary>
        public void UnlockHero(string id, bool payGold = false)
        {
            UnitObject unlockedHero = Heroes.FirstOrDefault(n => n.ID == id);
            if (unlockedHeroes.Contains(unlockedHero) == false)
            {
                unlockedHeroes.Add(unlockedHero);

                //Pay as gold
                if (payGold)
                    ResourcesManager.instance.TakeGold(unlockedHero.unlockCost);
            }
        }

        public bool HasUnlockedhero(UnitObject hero) => unlockedHeroes.Contains(hero);
    }
}
