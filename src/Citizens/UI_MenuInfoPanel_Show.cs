/*
 * Triggers the shared info panel on hover. Both keys are localized once at Start. Pointer enter
 * shows the panel at trans's position with this object's offset and pivot, passing translate false
 * because the text is already localized. Pointer exit hides the panel.
 */
using SoltaVex.Citizens.LocalizationSystem;
using UnityEngine;
using UnityEngine.EventSystems;
namespace SoltaVex.Citizens
{
    public class UI_MenuInfoPanel_Show : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Vector2 infoPanelPivot = new Vector2(0, 0.5f);
        [SerializeField] private string titleKey;
        [SerializeField] private string descKey;
        [SerializeField] private Transform trans;
        [SerializeField] private Vector3 infoPanelOffset;
        private string _title;
        private string _desc;
        private void Start()
        {
            // The text is cached here, so a language change after Start is not reflected in this
            // tooltip.
            _title = LocalizationManager.instance.GetText(titleKey);
            _desc = LocalizationManager.instance.GetText(descKey);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            UI_MenuInfoPanel.instance.ShowPanel(_title, _desc,trans.position,infoPanelOffset, infoPanelPivot,false);
        }


        public void OnPointerExit(PointerEventData eventData)
        {
            UI_MenuInfoPanel.instance.HidePanel();
        }
    }
}
