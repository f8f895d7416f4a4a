/*
 * Lets the player pick the formation of their battle player from a popup panel. SetFormation
 * applies the choice, updates the button icon and closes the panel, and hovering an option shows
 * its localized name and description in the shared action info box. The panel also closes whenever
 * a flag is unselected.
 */
using System.Collections.Generic;
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_FormationButton : MonoBehaviour
    {
        [Header("UI")] [SerializeField] private Image currentFormationImage;
        [SerializeField] private GameObject formationsPanel;
        [SerializeField] private GameObject backButton;

        /// <summary>
        /// Indexed by the same number as the Formation enum, so the list order must follow the
        /// enum.
        /// </summary>
        [SerializeField] private List<Sprite> formationSprites = new List<Sprite>();

        private void Start()
        {
            ActionsManager.instance.Units.OnFlagUnselectedCallback += OnDeselect;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Units.OnFlagUnselectedCallback -= OnDeselect;
        }

        public void SetFormation(int index)
        {
            BattlePlayer battlePlayer = NewBattlefield.Instance.GetPlayerBattlePlayer();

            // The int from the button is cast to Formation, and UpdateFormation then applies it.
            battlePlayer.ChosenFormation = (Formation)index;
            battlePlayer.UpdateFormation();

            currentFormationImage.sprite = formationSprites[index];

            ClosePanel();
        }

        public void OpenPanel()
        {
            formationsPanel.SetActive(true);
            backButton.SetActive(true);
        }

        public void ClosePanel()
        {
            formationsPanel.SetActive(false);
            backButton.SetActive(false);
            // Closing also hides any formation info box left open by hovering.
            HideFormationInfoBox();
        }

        private void OnDeselect(Flag flag)
        {
            ClosePanel();
        }

        public void ShowFormationInfoBox(int i)
        {
            // Keys are built from the enum member name, giving Formation_<Name> and
            // Formation_<Name>_Desc.
            string nameKey = "Formation_" + ((Formation)i).ToString();
            string descKey = "Formation_" + ((Formation)i).ToString() + "_Desc";

            string name = LocalizationManager.instance.GetText(nameKey);
            string desc = LocalizationManager.instance.GetText(descKey);

            UI_ActionInfoBox.instance.ShowPanel(name, desc, string.Empty, new Vector3(400, 100, 0));
        }

        public void ShowFormationNameInfoBox(string key)
        {
            UI_ActionInfoBox.instance.ShowPanel(LocalizationManager.instance.GetText(key), string.Empty, string.Empty, new Vector3(300, 100, 0));
        }

        public void HideFormationInfoBox()
        {
            UI_ActionInfoBox.instance.HidePanel();
        }
    }
}
