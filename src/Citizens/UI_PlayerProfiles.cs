/*
 * Runs the player profile screen, which lists, creates, selects and deletes the profiles held by
 * BaseSaveManager.Instance. Selecting or creating a profile switches to it, then loads the
 * MainMenu scene asynchronously behind a loading panel. Creation runs in order:
 * ShowCreateNewProfilePanel resets the form, RefreshCreateButton checks each typed name and stores
 * it only when it passes, and CreateNewProfile saves and switches to the stored name. Deletion
 * takes two steps: DeleteProfile remembers an index and ConfirmDelete acts on it.
 */
using SoltaVex.Citizens.LocalizationSystem;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UI_PlayerProfiles : MonoBehaviour
    {
        /// <summary>
        /// Fixed UI slots; slot i shows the profile at index i when one exists and is hidden
        /// otherwise.
        /// </summary>
        [SerializeField] private List<UI_SaveProfil> profiles = new List<UI_SaveProfil>();

        [Header("Main")]
        [SerializeField] private GameObject panel;
        [SerializeField] private GameObject LoadingPanel;

        [Header("Current")]
        [SerializeField] private TMP_Text currentProfile;

        [Header("New Profile")]
        [SerializeField] private GameObject CreateNewPanel;
        [SerializeField] private GameObject CreateNewButtonObject;
        [SerializeField] private Button CreateNewButton;
        [SerializeField] private TMP_Text createNewConditionText;
        [SerializeField] private TMP_InputField inputField;

        [Header("Profile List")]
        [SerializeField] private GameObject ChoicePanel;

        [Header("Delete Profile")]
        [SerializeField] private GameObject DeleteProfilePanel;

        private string newProfileName;
        private int profileToDelete;

        private void Start()
        {
            RefreshCurrentProfileText();
            createNewConditionText.text = "";

            // Subscribed in Start and removed in OnDestroy, so both handlers live exactly as long
            // as this object.
            ActionsManager.instance.Game.OnSaveLoadedCallback += RefreshCurrentProfileText;
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }


        private void OnDestroy()
        {
            ActionsManager.instance.Game.OnSaveLoadedCallback -= RefreshCurrentProfileText;
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        #region Listeners
        public void ShowPanel()
        {
            ShowProfiles();
            panel.SetActive(true);
            ChoicePanel.SetActive(true);
            CreateNewPanel.SetActive(false);
            DeleteProfilePanel.SetActive(false);
        }

        public void HidePanel()
        {
            panel.SetActive(false);
        }

        private void ShowProfiles()
        {
            for (int i = 0; i < profiles.Count; i++)
            {
                if (BaseSaveManager.Instance.UserProfiles.Count > i)
                {
                    profiles[i].SetProfil(BaseSaveManager.Instance.UserProfiles[i]);
                }
                else
                {
                    profiles[i].HideProfile();
                }
            }

            // The create option is offered only while fewer than five profiles exist.
            CreateNewButtonObject.SetActive(BaseSaveManager.Instance.UserProfiles.Count < 5);
        }

        public void ShowCreateNewProfilePanel()
        {
            ChoicePanel.SetActive(false);
            CreateNewPanel.SetActive(true);
            inputField.text = string.Empty;
            RefreshCreateButton(string.Empty);
            createNewConditionText.text = string.Empty;
        }

        public void SelectProfile(int index)
        {
            // Out-of-range indices are ignored; a valid one hides the panel before switching
            // profile and loading the scene.
            if (BaseSaveManager.Instance.UserProfiles.Count > index)
            {
                HidePanel();
                BaseSaveManager.Instance.SwitchProfile(BaseSaveManager.Instance.UserProfiles[index], false);
                ShowLoading();
            }
        }

        public void RefreshCreateButton(string _name)
        {
            // Checks run in order and the first failure wins: an empty name, then a
            // case-insensitive match with an existing name, so "Main" is rejected when "main"
            // exists. newProfileName changes only on success, so a rejected name never reaches
            // CreateNewProfile.
            if (_name == string.Empty)
            {
                CreateNewButton.interactable = false;
                createNewConditionText.text = LocalizationManager.instance.GetText("ConditionProfileNameEmpty");
                return;
            }

            if (BaseSaveManager.Instance.UserProfiles.Any(u => u.DisplayName.ToLower() == _name.ToLower()))
            {
                CreateNewButton.interactable = false;
                createNewConditionText.text = LocalizationManager.instance.GetText("ConditionProfileAlreadyExist");
                return;
            }

            CreateNewButton.interactable = true;
            createNewConditionText.text = string.Empty;
            newProfileName = _name;
        }

        private void RefreshCurrentProfileText()
        {
            currentProfile.text = LocalizationManager.instance.GetText("Text_Profile") + ": " + BaseSaveManager.Instance.CurrentProfile.DisplayName;
        }

        public void CreateNewProfile()
        {
            BaseSaveManager.Instance.SaveProfile(newProfileName);
            // The profile is looked up by exact, case-sensitive name after saving; FirstOrDefault
            // yields null when no profile has that name.
            var newProfile = BaseSaveManager.Instance.UserProfiles.FirstOrDefault(u => u.DisplayName == newProfileName);
            BaseSaveManager.Instance.SwitchProfile(newProfile, false);
            HidePanel();
            RefreshCurrentProfileText();
            ShowLoading();
        }

        public void ShowCreateButtonCondition(bool show)
        {
            createNewConditionText.gameObject.SetActive(show);
        }

        private void ShowLoading()
        {
            LoadingPanel.SetActive(true);
            // Starts loading MainMenu in the background while the loading panel is visible.
            SceneManager.LoadSceneAsync("MainMenu");
        }

        private void HideLoading()
        {
            LoadingPanel.SetActive(false);
        }

        public void DeleteProfile(int index)
        {
            profileToDelete = index;
            ChoicePanel.SetActive(false);
            DeleteProfilePanel.SetActive(true);
            // Also hides the menu info panel while the delete confirmation is shown.
            UI_MenuInfoPanel.instance.HidePanel();
        }

        public void ConfirmDelete()
        {
            // Deletes by the display name at the stored index, so the profile list must not change
            // between DeleteProfile and this call. Raising the save-loaded event afterwards also
            // refreshes the current profile label through the subscription in Start.
            BaseSaveManager.Instance.DeleteProfile(BaseSaveManager.Instance.UserProfiles[profileToDelete].DisplayName);
            ShowPanel();
            ActionsManager.instance.Game.CallOnSaveLoaded();
        }

        public void CancelDelete()
        {
            ShowPanel();
        }
        #endregion

        private void OnInputKeyDown(KeyCode keyCode)
        {
            if (keyCode != KeyCode.Escape)
            {
                return;
            }

            // Escape acts only while the panel is open.
            if (panel.activeSelf)
            {
                HidePanel();
            }
        }
    }
}
