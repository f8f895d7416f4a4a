/*
 * A drop zone in the deck list that lights up while a card is dragged over it and asks the library
 * panel to insert the dropped card.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SoltaVex.UI
{
    public class UI_Deck_DropPlace : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
    {
        //If true - card is placed at clicked position
        //If false - card is placed in clicked deck
        [SerializeField]
        private bool addAtIndex = true;

        [SerializeField]
        private GameObject image;

        public void OnDrop(PointerEventData eventData)
        {
            if (!UI_CardLibraryPanel.instance.isDraggingCard)
            {
                return;
            }
            int index = -99;
            if (addAtIndex)
            {
                index = transform.GetSiblingIndex();
            }
            // The sibling index is halved by integer division, so 5 gives 2. Without addAtIndex,
            // the -99 default becomes -49, because division truncates toward zero.
            UI_CardLibraryPanel.instance.AddDraggedCardToDeck((index / 2));
            UI_CardLibraryPanel.instance.StopDragCard();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if(!UI_CardLibraryPanel.instance.isDraggingCard)
            {
                return;
            }
            image.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            image.SetActive(false);
        }
    }
}
