/*
 * Shows a paged list of gameplay tips as a single-instance overlay. When a game-state manager
 * exists, opening the panel pauses the game and locks game speed and the camera; it then displays
 * the current tip. The navigation buttons and keys wrap around the list, and Space or Escape
 * closes the panel. Keys arrive through the UI key-down callback and are ignored while the panel
 * is closed.
 */
using SoltaVex.CardSystem;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UI_HelperPanel : MonoBehaviour
    {
        [SerializeField] private List<BattleGame.Tip> tips = new List<BattleGame.Tip>();
        public static UI_HelperPanel instance;

        [SerializeField] private GameObject panel;

        [SerializeField] private TMP_Text text_Name;
        [SerializeField] private TMP_Text text_Description;
        [SerializeField] private Image icon;

        private int currentTipIndex = 0;
        bool panelActive;

        private void Awake()
        {
            // The first instance becomes the static reference; any later copy destroys its own
            // game object.
            if (instance == null)
                instance = this;
            else
                Destroy(gameObject);
        }

        private void Start()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }

        public void Button_NextTip()
        {
            // Wraps forward: with 5 tips, index 4 goes to 0.
            if (currentTipIndex == tips.Count - 1)
            {
                currentTipIndex = 0;
            }
            else
                currentTipIndex++;
            ShowTip();
        }

        public void Button_PrevTip()
        {
            // Wraps backward: with 5 tips, index 0 goes to 4.
            if (currentTipIndex == 0)
            {
                currentTipIndex = tips.Count - 1;
            }
            else
                currentTipIndex--;
            ShowTip();
        }

        public void ShowPanel()
        {
            panel.SetActive(true);
            panelActive = true;
            // Without a game-state manager only the panel is shown, and nothing is paused or
            // blocked.
            if (GameStateManager.Instance != null)
            {
                Clock.BlockGameSpeedChange = true;
                GameStateManager.Instance.Pause();
                CameraController.instance.SetCameraBlock(true);
            }
            ShowTip();
        }

        public void HidePanel()
        {
            if (GameStateManager.Instance != null)
            {
                Clock.BlockGameSpeedChange = false;
                GameStateManager.Instance.Unpause();
                CameraController.instance.SetCameraBlock(false);
            }
            panel.SetActive(false);
            panelActive = false;
        }

        private void ShowTip() 
        {
            // Indexes the list directly, so tips needs at least one entry and currentTipIndex must
            // stay between 0 and Count minus one.
            BattleGame.Tip tip = tips[currentTipIndex];
            text_Name.text = LocalizationManager.instance.GetText(tip.Name);
            text_Description.text = LocalizationManager.instance.GetText(tip.Description);
            icon.sprite = tip.Icon;
        }

        public bool IsActive { get { return panel.activeSelf; } }

        private void OnInputKeyDown(KeyCode keyCode)
        {
            // panelActive is set only by ShowPanel and HidePanel, and it gates every key so none
            // has an effect while the panel is closed.
            if (!panelActive)
                return;

            if (keyCode == KeyCode.Space || keyCode == KeyCode.Escape)
            {
                HidePanel();
                return;
            }

            if (keyCode == KeyCode.A || keyCode == KeyCode.LeftArrow)
            {
                Button_PrevTip();
                return;
            }

            if (keyCode == KeyCode.D || keyCode == KeyCode.RightArrow)
            {
                Button_NextTip();
                return;
            }
        }
    }
}
