/*
 * Serializable player deck: a hero, a six-slot starting hand that can hold empty slots, the main
 * card list and global skill IDs. Cards are added by ID from CardsManager's full card list. Clone
 * registers a new deck with CardsManager and gives it a fresh GUID. It then raises deck-building
 * events for its creation, its name and each copied card.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Troops;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.CardSystem
{
    [Serializable]
    public class Deck
    {
        public string Guid;
        public string Name;
        public UnitObject Hero;
        /// <summary>
        /// Six slots where null means empty; StartingCardsAmount counts only the filled ones.
        /// </summary>
        public List<Card> StartingCards = new List<Card>() { null, null, null, null, null, null };
        public List<Card> Cards = new List<Card>();
        public List<string> GlobalSkills = new List<string>();

        
        public int StartingCardsAmount
        {
            get
            {
                return StartingCards.Where(item => item != null).Count();
            }
        }
        public int CardsAmount
        {
            get
            {
                return Cards.Count;
            }
        }

        public bool IsDeckHasCard(Card _card)
        {

            // Looks in both the main list and the starting hand.
            return Cards.Contains(_card) || StartingCards.Contains(_card);
        }

        public void AddCard(string cardId, bool addUnlock = true)
        {
            // The FateManager unlock count is raised before the lookup, so it goes up even when no
            // card matches the ID.
            if(addUnlock)
            {
                FateManager.instance.AddCardToUnlick(1);
            }
            

            // Takes the first card with the ID; an unknown ID adds nothing.
            Card card = CardsManager.instance.GetAllCards.FirstOrDefault(n => n.ID == cardId);

            if (card != null)
            {
                Cards.Add(card);
            }
        }

        public string GetDeckName()
        {
            // The default deck stores a localization key as its name, matched here
            // case-insensitively and translated; any other name is returned as typed.
            if(string.Equals(Name, "Text_BasicDeckTitle", StringComparison.CurrentCultureIgnoreCase))
            {
                return LocalizationManager.instance.GetText("Text_BasicDeckTitle");
            }
            return Name;
            
        } 

        public Deck Clone()
        {
            Deck newDeck = new Deck();
            // The empty deck is registered with CardsManager before its fields are set and before
            // any event is raised.
            CardsManager.instance.AddDeck(newDeck);
            newDeck.Guid = System.Guid.NewGuid().ToString();
            newDeck.Hero = Hero;
            newDeck.Name = Name;
            ActionsManager.instance.DeckBuilding.CallOnDeckCreated(newDeck);
            ActionsManager.instance.DeckBuilding.CallOnDeckNameChanged(newDeck);
            foreach (Card card in Cards)
            {
                newDeck.Cards.Add(card);
                ActionsManager.instance.DeckBuilding.CallOnCardAddedToDeck(newDeck, card);
            }
            // Clears the six default null slots so the copied slots, empty ones included, replace
            // them instead of being appended after them.
            newDeck.StartingCards.Clear();
            foreach (Card card in StartingCards)
            {
                newDeck.StartingCards.Add(card);
                ActionsManager.instance.DeckBuilding.CallOnCardAddedToDeckStartingHand(newDeck,card);
            }
            return newDeck;
        }
        /// <summary>
        /// Pads the list up to 5 entries; a list longer than 5 is left as it is.
        /// </summary>
        public void SetUpGlobalSkills()
        {
            while(GlobalSkills.Count < 5)
            {
                GlobalSkills.Add(null);
            }
        }
    }
}
