/*
 * Lets a card in the library grid be clicked, dragged, hovered and greyed out, passing each action
 * to the library panel singleton. Outside library mode, a left click adds the card to the deck, or
 * asks the panel to remove it when it is greyed out. Hovering clears the new-card mark and shows a
 * localized info panel, with the red reason text added for a disabled card.
 */
using SoltaVex.Citizens;
using SoltaVex.CardSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    /// <summary>
    /// This class lists IPointerEnterHandler and IPointerExitHandler again, so the event system
    /// calls the hover methods here instead of the base ones, and the base big-card hover and
    /// selection highlight do not run for library cards.
    /// </summary>
    public class UI_Card_Library_Prefab : UI_Card_Prefab, IPointerClickHandler, IBeginDragHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler, IEndDragHandler
    {
        public int index;

        [SerializeField]
        public RectTransform rectTransform;
        [SerializeField]
        private GameObject disableImage;
        [SerializeField]
        private UI_Anim ui_anim;
        [SerializeField]
        private bool checkIfNewCard;
        [SerializeField]
        private GameObject newCardIcon;
        [SerializeField]
        private Vector3 dynamicInfoOffset;

        /// <summary>
        /// Set only through DisableCard; it blocks dragging and turns a left click outside library
        /// mode into a removal request.
        /// </summary>
        private bool disabled = false;
        /// <summary>
        /// Holds a localization key, not display text; it is translated on hover.
        /// </summary>
        private string disableDesc = string.Empty;

        public void OnPointerClick(PointerEventData eventData)
        {
            // While the panel reports a drag, a click neither shows the big card nor adds or
            // removes the card.
            if (UI_CardLibraryPanel.instance.isDraggingCard)
            {
                return;
            }
            
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                if (UI_CardLibraryPanel.instance.PanelState == UI_CardLibraryPanel.panelStates.Library)
                {
                    UI_CardLibraryPanel.instance.ShowBigCard(card);
                    return;
                }

                if(disabled)
                {
                    UI_CardLibraryPanel.instance.TryRemoveCard(card);
                    return;
                }

                UI_CardLibraryPanel.instance.AddCardToDeck(card);
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                UI_CardLibraryPanel.instance.ShowBigCard(card);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if(disabled)
            {
                return;
            }
            UI_CardLibraryPanel.instance.StartDragCard(card);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (disabled)
            {
                return;
            }
            UI_CardLibraryPanel.instance.SetDragCardPosition(eventData.position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // This is called even for a disabled card, so ending any drag on this card releases
            // the panel's drag state.
            UI_CardLibraryPanel.instance.StopDragCard();
        }

        public void DisableCard(bool disable, string disableDesc = "")
        {
            disabled = disable;
            disableImage.SetActive(disable);
            ui_anim.enabled = !disable;
            this.disableDesc = disableDesc;
        }

        public void SetNewCardIcon()
        {
            if (checkIfNewCard && newCardIcon != null)
            {
                newCardIcon.SetActive(CardsManager.instance.NewCards.Contains(card.ID));
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (checkIfNewCard && newCardIcon != null)
            {
                // Hovering counts as seeing the card: its ID leaves CardsManager's new-card
                // collection, so later SetNewCardIcon calls keep the icon hidden.
                CardsManager.instance.NewCards.Remove(card.ID);
                newCardIcon.SetActive(false);
            }

            string desc = card.GetDescription();
            // The reason goes after a blank line, tinted red, only when the card is disabled and a
            // key was given; DisableCard(true) alone adds no text.
            if (disabled && disableDesc != string.Empty)
            {
                desc += System.Environment.NewLine + System.Environment.NewLine;
                desc += "<color=red>" + Citizens.LocalizationSystem.LocalizationManager.instance.GetText(disableDesc);
            }
            
            if(UI_CardLibraryPanel.instance != null && !UI_CardLibraryPanel.instance.isDraggingCard)
            {
                Citizens.UI_MenuInfoPanel.instance.ShowPanel(Citizens.LocalizationSystem.LocalizationManager.instance.GetText(card.Name), desc, rectTransform.position, dynamicInfoOffset, new Vector2(0.5f, 0), false);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Hides the info panel on every exit, even when enter skipped showing it during a
            // drag.
            if (Citizens.UI_MenuInfoPanel.instance != null)
            {
                Citizens.UI_MenuInfoPanel.instance.HidePanel();
            }
        }
    }
}
