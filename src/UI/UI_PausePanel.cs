/*
 * Handles the pause menu and the soft pause. Escape toggles the menu, which pauses the game and
 * locks game speed and camera zoom. Space toggles a soft pause that pauses without the menu and
 * raises a soft-pause event. Both keys are ignored while GameStateManager.BlockShortcuts is set.
 */
using SoltaVex.Citizens;
using UnityEngine;

namespace SoltaVex.UI
{
    public class UI_PausePanel : MonoBehaviour
    {
        public static UI_PausePanel instance;

        [SerializeField] private GameObject panel;
        [SerializeField] private UI_SettingsPanel settingsPanel;
        [SerializeField] private GameObject keybiningsPanel;
        [SerializeField] private GameObject pausePanel;
        [SerializeField] private GameObject softPause;

        private void Start()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void TogglePanel(bool open)
        {
            // Any soft pause is cleared first, so the menu's own pause and unpause take over.
            if (GameStateManager.Instance.SoftPause)
            {
                ToggleSoftPause(false);
            }

            // If the card or helper panel is open, this call only closes it and stops, so the menu
            // opens only when neither is shown.
            if (UI_CardPanel.instance.IsActive)
            {
                UI_CardPanel.instance.HidePanel();
                return;
            }

            if (UI_HelperPanel.instance.IsActive)
            {
                UI_HelperPanel.instance.HidePanel();
                return;
            }

            panel.SetActive(open);
            softPause.SetActive(false);
            BlockCameraZoom(open);

            if (open)
            {
                GameStateManager.Instance.Pause();
                Clock.BlockGameSpeedChange = true;
            }
            else
            {
                // Closing resets the sub-panels so the next opening starts on the main pause page,
                // and unpauses last.
                Clock.BlockGameSpeedChange = false;
                settingsPanel.HidePanel();
                keybiningsPanel.SetActive(false);
                pausePanel.SetActive(true);
                GameStateManager.Instance.Unpause();
            }
        }

        public void ToggleSoftPause(bool paused)
        {
            // Soft pause can't be toggled while the menu is open or after the game has ended.
            if (panel.activeSelf)
            {
                return;
            }

            if (GameStateManager.Instance.IsGameEnded)
            {
                return;
            }

            softPause.SetActive(paused);
            GameStateManager.Instance.SoftPause = paused;

            if (paused)
            {
                GameStateManager.Instance.Pause();
            }
            else
            {
                GameStateManager.Instance.Unpause();
            }

            // Listeners are told the new soft-pause state after GameStateManager has been updated.
            ActionsManager.instance.Time.CallOnGameSoftPaused(paused);
        }

        private void BlockCameraZoom(bool block)
        {
            if (CameraController.instance != null)
            {
                CameraController.instance.blockZoom = block;
            }
        }


        #region Buttons

        public void Button_Continue()
        {
            TogglePanel(false);
        }

        public void Button_Restart()
        {
            // Game speed is reset before a scene load, both here and in Button_MainMenu, which
            // passes null as the map.
            Clock.Instance.ResetGameSpeed();

            GameplayManager.instance.LoadScene(GameplayManager.instance.SelectedMap);
        }

        public void Button_Settings()
        {
            settingsPanel.ShowPanel();
            pausePanel.SetActive(false);
        }

        public void Button_CloseSettings()
        {
            settingsPanel.HidePanel();
            pausePanel.SetActive(true);
        }

        public void Button_MainMenu()
        {
            Clock.Instance.ResetGameSpeed();

            GameplayManager.instance.LoadScene(null);
        }

        public void Button_GiveUp()
        {
            // Closing the menu first unpauses and unlocks game speed before the defeat event
            // fires.
            TogglePanel(false);

            ActionsManager.instance.Game.CallOnLevelDefeat();
        }

        #endregion

        private void OnInputKeyDown(KeyCode keyCode)
        {
            if (GameStateManager.Instance.BlockShortcuts)
            {
                return;
            }

            if (keyCode == KeyCode.Escape)
            {
                if (GameStateManager.Instance.SoftPause)
                {
                    ToggleSoftPause(false);
                }

                TogglePanel(!panel.activeSelf);
            }

            if (keyCode == KeyCode.Space)
            {
                // Whether the soft-pause overlay is visible decides which way this toggles.
                ToggleSoftPause(!softPause.activeSelf);
            }
        }

        public void EnablePausePanel()
        {
            pausePanel.SetActive(true);
        }
    }
}
