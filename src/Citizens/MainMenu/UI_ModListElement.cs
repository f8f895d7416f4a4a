/*
 * One row in the mod list built by ModCreatePanel. It shows a mod's title, offers edit, delete or
 * upload-local depending on ownership and whether the mod is local, and moves the mod up or down.
 * Reordering swaps entries in ModManager's installed list and then raises the unsubscribe-complete
 * event, so the panel reloads and rebuilds every row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.Citizens.MainMenu
{
    public class UI_ModListElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] TMP_Text modTitle;
        [SerializeField] Button editButton;
        [SerializeField] Button deleteButton;
        [SerializeField] Button uploadLocalButton;

        [SerializeField] Button orderButton_Up;
        [SerializeField] Button orderButton_Down;
        [SerializeField] GameObject orderButtonsPanel;

        Mod mod;
        ModCreatePanel modCreatePanel;

        public void SetMod(Mod mod, ModCreatePanel modCreatePanel)
        {
            this.mod = mod;
            this.modCreatePanel = modCreatePanel;

            modTitle.text = mod.Title;
            // Local mods override this: they get the " (Local)" suffix, no edit or delete button,
            // and the upload-local button instead.
            editButton.gameObject.SetActive(mod.IsOwnedByUser);

            if (mod.IsLocal)
            {
                modTitle.text += " (Local)";
                deleteButton.gameObject.SetActive(false);
                editButton.gameObject.SetActive(false);
            }
            uploadLocalButton.gameObject.SetActive(mod.IsLocal);
            deleteButton.gameObject.SetActive(!mod.IsLocal);
        }

        public void DeleteMod()
        {
            // The row is removed when the unsubscribe-complete event fires, because ModCreatePanel
            // rebuilds its list on that event.
            modCreatePanel.WorkshopSupport.Unsubscribe(mod);
        }

        public void EditMod()
        {
            modCreatePanel.EditMod(mod);
        }

        public void UploadLocalMod()
        {
            modCreatePanel.UploadLocalPanel(mod);
        }

        public void RefreshOrderButtons()
        {
            // With three rows, index 0 shows only Down, index 2 only Up, and index 1 both.
            int siblingIndex = transform.GetSiblingIndex();
            int count = transform.parent.childCount;

            orderButton_Down.gameObject.SetActive(siblingIndex < count - 1);
            orderButton_Up.gameObject.SetActive(siblingIndex > 0);

            print("Child index: " + siblingIndex);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            orderButtonsPanel.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            orderButtonsPanel.SetActive(false);

        }

        /// <summary>
        /// Swaps the mod with the previous entry, so [A, B, C] with B becomes [B, A, C]; for the
        /// first mod only the reload happens. Reusing the unsubscribe event triggers
        /// ModCreatePanel's full rebuild, and ReloadMods runs whether or not a swap happened.
        /// </summary>
        public void Btn_Order_UP()
        {
            int currentIndex = ModManager.instance.InstalledItems.IndexOf(mod);
            if(currentIndex > 0)
            {
                ModManager.instance.InstalledItems[currentIndex] = ModManager.instance.InstalledItems[currentIndex - 1];
                ModManager.instance.InstalledItems[currentIndex - 1] = mod;
                ActionsManager.instance.Ui.CallOnModUnsubscribeComplete(mod);
            }
            ModManager.instance.ReloadMods();
        }

        /// <summary>
        /// Works like Btn_Order_UP but toward the end of the list; the last mod stays in place.
        /// </summary>
        public void Btn_Order_Down()
        {
            int currentIndex = ModManager.instance.InstalledItems.IndexOf(mod);
            if (currentIndex < ModManager.instance.InstalledItems.Count - 1)
            {
                ModManager.instance.InstalledItems[currentIndex] = ModManager.instance.InstalledItems[currentIndex + 1];
                ModManager.instance.InstalledItems[currentIndex + 1] = mod;
                ActionsManager.instance.Ui.CallOnModUnsubscribeComplete(mod);
            }
            ModManager.instance.ReloadMods();
        }
    }
}
