/*
 * Shows one save-profile row. SetProfil displays the profile name, hides the delete button and
 * disables the select button when the profile is the current one. Hovering shows the delete button
 * for every profile but the current one. Profiles are matched by DisplayName.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UI_SaveProfil : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private TMP_Text title;
        [SerializeField] private Button button;

        [SerializeField] private GameObject deleteButtonObject;
        [SerializeField] private Button deleteButton;

        public void SetProfil(BaseSaveManager.UserProfile profile)
        {
            panel.SetActive(true);
            deleteButtonObject.SetActive(false);
            title.text = profile.DisplayName;

            // The comparison uses display names, so any profile with the current profile's name
            // also gets a disabled button.
            button.interactable = BaseSaveManager.Instance.CurrentProfile.DisplayName != profile.DisplayName;
        }

        public void HideProfile()
        {
            panel.SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
           
            // The check compares against the shown title text, which SetProfil set to the
            // profile's DisplayName.
            if (BaseSaveManager.Instance.CurrentProfile.DisplayName == title.text) return;

            deleteButtonObject.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            deleteButtonObject.SetActive(false);
        }
    }
}
