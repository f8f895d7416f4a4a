/*
 * Runs the town hall upgrade shop in the main menu as a scene-wide singleton. Opening the shop and
 * resetting endless mode upgrades both go through RefreshAllButtons. It re-renders every upgrade
 * entry, rechecks the tech tree cards and updates the gold display, so costs and gold stay in
 * step. Hovering an upgrade fills a description panel with its localized name, text and gold cost.
 * Closing the shop by button or Escape returns to the main menu.
 */
using SoltaVex.BattleGame;
using SoltaVex.Citizens.LocalizationSystem;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using static BaseSaveManager;

namespace SoltaVex.Citizens
{
    public class UI_TownHallUpgrades : MonoBehaviour
    {
        public static UI_TownHallUpgrades instance;

        [SerializeField] private GameObject panel;
        [SerializeField] private Activation activationScript;
        /// <summary>
        /// Used for the gold refresh; HidePanel reaches the main menu through UI_MainMenu.instance
        /// instead.
        /// </summary>
        [SerializeField] private UI_MainMenu ui_MainMenu;

        [SerializeField] private List<UI_TownHallUpgradePrefab> ui_upgrades = new List<UI_TownHallUpgradePrefab>();

        [SerializeField] private GameObject descriptionPanel;
        [SerializeField] private TMP_Text descriptionNameText;
        [SerializeField] private TMP_Text descriptionDescrText;
        [SerializeField] private TMP_Text descriptionCostText;

        /// <summary>
        /// Keeps the first instance; any later copy destroys its whole GameObject.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        private void Start()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        public void ShowShop()
        {
            RefreshAllButtons();
            panel.SetActive(true);
        }

        public void HidePanel()
        {
            panel.SetActive(false);
            UI_MainMenu.instance.ShowMainMenu();
        }

        public void RefreshAllButtons()
        {
            foreach (var ui_upgrade in ui_upgrades)
            {
                ui_upgrade.SetUpgrade();
            }

            activationScript.CheckTechTreeCards();
            ui_MainMenu.UpdateGold();
        }

        public void ButtonResetEndlessUpgrades()
        {
            UpgradesManager.instance.ResetEndlessModeUpgrades();
            RefreshAllButtons();
        }

        public void ShowUpgradeDescr(TownHallUpgrade upgrade)
        {
            descriptionPanel.SetActive(true);

            descriptionNameText.text = LocalizationManager.instance.GetText(upgrade.Name);
            descriptionDescrText.text = LocalizationManager.instance.GetText(upgrade.Descr);

            // The cost shows white when the upgrade can be bought and light red otherwise. The
            // color tag is left open, so it covers both the number and the sprite after it.
            var colorCost = upgrade.CanUpgrade() ? "<color=white>" : "<color=#FF7272>";

            descriptionCostText.text = LocalizationManager.instance.GetText("UI_Card_Shop_Cost") + " " + colorCost + upgrade.GoldCost.ToString() + "<sprite=3>";
        }

        public void HideUpgradeDescr()
        {
            descriptionPanel.SetActive(false);
        }

        private void OnInputKeyDown(KeyCode keyCode)
        {
            if (keyCode != KeyCode.Escape)
            {
                return;
            }

            // Escape closes the shop only when it is open, which also shows the main menu again.
            if (panel.activeSelf)
            {
                HidePanel();
            }
        }
    }
}
