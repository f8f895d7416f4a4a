/*
 * Shows a modal message panel and pauses the game while it is open. In Start it subscribes
 * ShowCustomPanel to ActionsManager's user-message callback, and shows the localized welcome tip
 * if the PlayerPrefs key is absent. ClosePanel sets that key, unpauses and hides the panel, so the
 * welcome tip stops appearing after the first close of any message.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using TMPro;
using UnityEngine;

namespace SoltaVex.UI
{
    public class UI_WelcomePanel : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private TMP_Text text_title;
        [SerializeField] private TMP_Text text_description;

        string key = "WelcomePanel";
        private void Start()
        {
            ActionsManager.instance.Ui.OnCallUserMessageCallback += ShowCustomPanel;
            if (!PlayerPrefs.HasKey(key))
            {
                ShowPanel("welcome_tip_text_title", "welcome_tip_text_desc", true);
            }
        }


        private void OnDestroy()
        {
            ActionsManager.instance.Ui.OnCallUserMessageCallback -= ShowCustomPanel;
        }

        /// <summary>
        /// Custom messages are shown exactly as given, with no localization lookup.
        /// </summary>
        public void ShowCustomPanel(string title, string message)
        {
            ShowPanel(title, message, false);
            Debug.Log(title);
        }

        /// <summary>
        /// Every call pauses through GameStateManager. When localize is true, title and description
        /// are treated as localization keys.
        /// </summary>
        public void ShowPanel(string title, string description, bool localize = true)
        {
            panel.SetActive(true);
            GameStateManager.Instance.Pause();

            text_title.text = localize ? LocalizationManager.instance.GetText(title) : title;
            text_description.text = localize ? LocalizationManager.instance.GetText(description) : description;
        }

        public void ClosePanel()
        {
            // Written on every close, including closes of custom messages.
            PlayerPrefs.SetInt(key, 1);
            GameStateManager.Instance.Unpause();
            panel.SetActive(false);
        }
    }
}
