/*
 * Shows the level result when a victory or defeat event arrives, then opens the game over summary.
 * Either event sets localized result text and fades the panel in and back out. When the fade-out
 * completes, the game is paused, speed changes and shortcuts are blocked, the speed is reset, and
 * gameOverPanel is shown.
 */
namespace SoltaVex.UI
{
    using UnityEngine;
    using TMPro;

    using SoltaVex.Citizens.LocalizationSystem;

    using SoltaVex.Citizens;

    public class UI_VictoryPanel : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private TMP_Text victoryText;
        [SerializeField] private float victoryAlphaTime = 1f;
        [SerializeField] private GameObject victoryButtonObj;
        [SerializeField] private UI_GameOverPanel gameOverPanel;

        //--------------------------------------------------
        //Initialization
        //--------------------------------------------------


        private void Start()
        {
            // Victory and defeat share ShowPanel and differ only in the text they set.
            ActionsManager.instance.Game.OnLevelVictoryCallback += ShowVictory;
            ActionsManager.instance.Game.OnLevelDefeatCallback += ShowDefeat;
        }


        private void OnDestroy()
        {
            ActionsManager.instance.Game.OnLevelVictoryCallback -= ShowVictory;
            ActionsManager.instance.Game.OnLevelDefeatCallback -= ShowDefeat;
        }

        //--------------------------------------------------
        //General Functions
        //--------------------------------------------------

        [ContextMenu("Show Victory")]
        private void ShowVictory()
        {
            // The ContextMenu attribute lets this be triggered from the component's inspector
            // menu.
            victoryText.text = LocalizationManager.instance.GetText("GameOver_Victory_endPannel");

            ShowPanel();
        }

        private void ShowDefeat()
        {
            victoryText.text = LocalizationManager.instance.GetText("GameOver_Defeat_endPannel");

            ShowPanel();
        }

        private void ShowPanel()
        {

            panel.SetActive(true);
            // Alpha is reset to 0 so the fade-in starts from invisible even if the panel was shown
            // before.
            canvasGroup.alpha = 0f;
            LeanTween.alphaCanvas(canvasGroup, 1f, victoryAlphaTime);

            // Starts once the fade-in ends and fades out over 0.6 seconds; with the default
            // 1-second fade-in, the summary opens 1.6 seconds after the event.
            LeanTween.alphaCanvas(canvasGroup, 0f, 0.6f).setDelay(victoryAlphaTime).setOnComplete(ShowSummaryButton);
        }

        private void ShowSummaryButton()
        {
            // Pauses and locks speed and shortcuts before showing the summary.
            GameStateManager.Instance.Pause();
            Clock.BlockGameSpeedChange = true;
            GameStateManager.Instance.BlockShortcuts = true;
            Clock.Instance.ResetGameSpeed();

            gameOverPanel.ShowPanel();
        }
    }
}
