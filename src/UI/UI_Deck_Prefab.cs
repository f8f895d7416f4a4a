/*
 * One deck entry in a list. It shows the deck's name, card count and hero icon, and passes edit,
 * select, delete and duplicate clicks to the card library panel, the mission selection screen or
 * the cards manager. When built with deletion allowed, hovering swaps the hero icon for a delete
 * button.
 */
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_Deck_Prefab : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        Deck deck;
        [SerializeField]
        Image icon;
        [SerializeField]
        TMP_Text title;
        [SerializeField]
        TMP_Text cardAmount;
        [SerializeField]
        GameObject selection;
        [SerializeField]
        GameObject deleteDeckButton;
        bool canDelete;

        public void SetDeck(Deck deck, bool canDelete = false)
        {
            this.deck = deck;
            this.canDelete = canDelete;
            title.text = deck.GetDeckName();
            // The count adds the starting cards to the deck's own cards, so 20 cards plus 5
            // starting cards show "(25)".
            cardAmount.text = string.Format("({0})", (deck.Cards.Count + deck.StartingCardsAmount).ToString());
            icon.sprite = deck.Hero.Icon;
        }

        public void EditDeck()
        {
            UI_CardLibraryPanel.instance.EditDeck(deck);
        }

        public void SelectDeck()
        {
            // Needs both the mission selection screen and the cards manager; if either is missing,
            // the click does nothing.
            if(UI_MisionSelection.instance == null)
                return;

            if(SoltaVex.CardSystem.CardsManager.instance == null)
                return;

            UI_MisionSelection.instance.SetDeck(this);
            SoltaVex.CardSystem.CardsManager.instance.ActiveDeck = deck;
            // The deck's Guid is stored under "LastDeck" in PlayerPrefs so the choice persists
            // between sessions.
            PlayerPrefs.SetString("LastDeck", deck.Guid);
        }

        public void SetSelection(bool selected)
        {
            // Entries without a selection object ignore selection changes.
            if(selection == null)
                return;

            selection.SetActive(selected);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if(!canDelete)
                return;

            deleteDeckButton.SetActive(true);
            icon.enabled = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if(!canDelete)
                return;

            deleteDeckButton.SetActive(false);
            icon.enabled = true;
        }

        public void DestroyDeck()
        {
            UI_CardLibraryPanel.instance.DeleteDeck(deck);
            UI_MenuInfoPanel.instance.HidePanel();
        }

        public void DuplicateDeck()
        {
            CardsManager.instance.DuplicateDeck(deck);
            UI_CardLibraryPanel.instance.ShowMainPanel();
        }

    }

}
