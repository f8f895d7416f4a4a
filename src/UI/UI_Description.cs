/*
 * Hover tooltip for a static UI element. Entering passes the serialized title key, description key
 * and shortcut to the shared info box, which localizes them, and leaving hides the box.
 */
using SoltaVex.Citizens.LocalizationSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SoltaVex.UI
{
    public class UI_Description : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private string titleKey;
        [SerializeField]
        private string descriptionKey;
        [SerializeField]
        private string shortcut;

        public void OnPointerEnter(PointerEventData eventData)
        {
            UI_ActionInfoBox.instance.ShowInfo(titleKey, descriptionKey, shortcut: shortcut);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            UI_ActionInfoBox.instance.HidePanel();
        }

    }

}
