/*
 * Shows one slot in the deck list or in the starting-card row, and lets the player remove,
 * inspect, drag out or drop cards on it through the library panel singleton. SetCard fills the
 * name, type icon and tier background, or marks the slot empty. Dragging a filled slot starts the
 * panel's drag, and dropping on a slot asks the panel to place the dragged card there. A drag that
 * no target accepted removes the card from this slot. Clicks and drag starts are ignored on empty
 * slots.
 */
using SoltaVex.CardSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.UI
{ 
    public class UI_DeckCard_Prefab : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        private bool isStartingSlot;
        [SerializeField]
        private int startingSlot;

        public Card card;

        [SerializeField]
        private RectTransform rectTransform;
        [SerializeField]
        private TMP_Text cardName;
        [SerializeField]
        private Image cardIcon;
        [SerializeField]
        private GameObject cardIconObj;

        [SerializeField]
        private Image BG;
        [SerializeField]
        private Sprite bronzeSprite;
        [SerializeField]
        private Sprite silverSprite;
        [SerializeField]
        private Sprite goldSprite;
        [SerializeField]
        private Sprite emptySprite;

        [SerializeField]
        private Vector3 infoPanelOffset;
        [SerializeField]
        private Vector2 infoPanelPivot = new Vector2(0f, 0.5f);

        /// <summary>
        /// Set by a drop target during a drag; left false, ending a drag that no target took
        /// removes the card from this slot.
        /// </summary>
        [HideInInspector]
        public bool dontDestroy = false;

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The grey tint applies to empty slots too, so they react to hover before the null
            // check returns.
            BG.color = Color.gray;
            if (card == null)
            {
                return;
            }
            
            if (UI_CardLibraryPanel.instance != null && !UI_CardLibraryPanel.instance.isDraggingCard)
            {
                Citizens.UI_MenuInfoPanel.instance.ShowPanel(Citizens.LocalizationSystem.LocalizationManager.instance.GetText(card.Name), card.GetDescription(), rectTransform.position, infoPanelOffset, infoPanelPivot, false);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            BG.color = Color.white;
            Citizens.UI_MenuInfoPanel.instance.HidePanel();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (card == null)
            {
                return;
            }

            if (UI_CardLibraryPanel.instance.isDraggingCard)
            {
                return;
            }

            if (eventData.button == PointerEventData.InputButton.Left)
            {
                RemoveCard();
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                UI_CardLibraryPanel.instance.ShowBigCard(card);
            }
        }

        public void SetCard(Card card)
        {
            if(card == null)
            {
                this.card = null;
                // For example, startingSlot 2 gives the localized empty-slot text followed by "
                // 3".
                cardName.text = Citizens.LocalizationSystem.LocalizationManager.instance.GetText("Text_EmptySlot") + " " + (startingSlot+1);
                cardIconObj.SetActive(false);
            }
            else
            {
                this.card = card;
                cardName.text = Citizens.LocalizationSystem.LocalizationManager.instance.GetText(card.Name);
                cardIconObj.SetActive(true);
                // Same icon rule as the card view: a hero card uses its first unit's sprite, and
                // with no units the icon keeps its previous sprite.
                if(card.Type == Card.CardType.HERO)
                {
                    Card_HeroAbility heroCard = (Card_HeroAbility)card;
                    if (heroCard.Units.Count > 0)
                    {
                        cardIcon.sprite = CardsManager.instance.GetCardTypeSprite(card.Type, heroCard.Units[0]);
                    }
                }
                else
                {
                    cardIcon.sprite = CardsManager.instance.GetCardTypeSprite(card.Type, null);
                }                
            }
            // Runs on both branches, so the background always matches the slot's current card or
            // its emptiness.
            SetBG();
        }

        private void RemoveCard()
        {
            // Passes the card this slot holds and leaves taking it out of the starting cards or
            // the deck to the panel.
            if (isStartingSlot)
            {
                UI_CardLibraryPanel.instance.RemoveStartingCard(card);
            }
            else
            {
                UI_CardLibraryPanel.instance.RemoveDeckCard(card);
            }
            
            Citizens.UI_MenuInfoPanel.instance.HidePanel();
        }

        private void SetBG()
        {
            if (card == null)
            {
                BG.sprite = emptySprite;
                return;
            }

            switch (card.Tier)
            {
                case Card.CardTier.Bronze:
                    BG.sprite = bronzeSprite;
                    break;
                case Card.CardTier.Silver:
                    BG.sprite = silverSprite;
                    break;
                case Card.CardTier.Gold:
                    BG.sprite = goldSprite;
                    break;
                // Any tier other than Silver or Gold falls back to the bronze background.
                default:
                    BG.sprite = bronzeSprite;
                    break;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if(card == null)
            {
                return;
            }
            UI_CardLibraryPanel.instance.StartDragCard(card);
            // Cleared at each drag start, so an acceptance from an earlier drag does not carry
            // over.
            dontDestroy = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            UI_CardLibraryPanel.instance.SetDragCardPosition(eventData.position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // A target that took the drop has already stopped the drag; a deck card dropped
            // outside any target is removed from the deck.
            if(!dontDestroy && UI_CardLibraryPanel.instance.isDraggingCard)
            {
                RemoveCard();
            }            
            UI_CardLibraryPanel.instance.StopDragCard();
        }

        public void OnDrop(PointerEventData eventData)
        {
            if (!UI_CardLibraryPanel.instance.isDraggingCard)
            {
                return;
            }
            if (isStartingSlot)
            {
                // A starting slot passes its number, while a deck slot passes this component,
                // leaving placement to the panel.
                UI_CardLibraryPanel.instance.AddDraggedCardToStartingCards(startingSlot);
            }
            else
            {
                UI_CardLibraryPanel.instance.AddDraggedCardToDeck(this);
            }
            UI_CardLibraryPanel.instance.StopDragCard();
        }
    }
}
