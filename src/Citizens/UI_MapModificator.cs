/*
 * Presents one selectable game modifier in the mode list. SetMode fills it from a mode, enables
 * the toggle only when the mode's unlock condition is met, and prepares the tooltip title and
 * text. Click passes toggle changes to the mode manager, and hovering shows the tooltip at this
 * element's position.
 */
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UI_MapModificator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {

        NightmareMode mode;

        [SerializeField] GameObject panel;
        [SerializeField] Transform trans;
        [SerializeField] Toggle toggle;
        [SerializeField] GameObject selection_BG;

        [SerializeField] private Vector3 infoPanelOffset = new Vector2(0, 0);
        [SerializeField] private Vector2 infoPanelPivot = new Vector2(0.5f, 0);
        string title ;
        string desc ;

        public void SetMode(NightmareMode mode)
        {
            if(mode == null)
            {
                Hide();
                return;
            }
            panel.SetActive(true);
            this.mode = mode;
            toggle.interactable = true;



            toggle.interactable = mode.unlockCondition.IsUnlocked();
            // Sets the state without notification, so syncing with the manager's current mode does
            // not run Click. A locked mode is always shown off.
            toggle.SetIsOnWithoutNotify(toggle.interactable && NightmareModeManager.instance.Mode == mode);

            title = LocalizationManager.instance.GetText(mode.ModName);
            if (toggle.interactable)
            {
                desc = LocalizationManager.instance.GetText(mode.Desc);
            }
            else
            {
                // For a locked mode the tooltip shows the unlock requirement instead of the
                // description, prefixed by a color tag.
                desc = "<color=#B33F1E>" + LocalizationManager.instance.GetText(mode.unlockCondition.descriptionKey);
            }
        }

        public void Hide()
        {
            panel.SetActive(false);
        }

        public void Click(bool value)
        {
            if (value)
                NightmareModeManager.instance.SelectMode(mode);
            else
            {
                // Turning the toggle off clears the selection only if this mode is the selected
                // one, so it cannot drop a mode chosen through another toggle.
                if (NightmareModeManager.instance.Mode == mode)
                    NightmareModeManager.instance.SelectMode(null);
            }
            selection_BG.SetActive(value);
            UI_MisionSelection.instance.SetMapInfo(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (mode == null)
                return;
            UI_MenuInfoPanel.instance.ShowPanel(title, desc, trans.position, infoPanelOffset, infoPanelPivot, false);
        }
            
            
        public void OnPointerExit(PointerEventData eventData)
        {
            if (mode == null)
                return;

            UI_MenuInfoPanel.instance.HidePanel();
        }
    }
}
