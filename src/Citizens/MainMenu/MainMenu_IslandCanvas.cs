/*
 * Places a pop-up panel over a level's world position on the main menu, fills it with localized
 * level text and animates it in or out by scale. One static instance is kept so other scripts can
 * call ShowPanel and HidePanel directly.
 */
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Levels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens.MainMenu
{
    public class MainMenu_IslandCanvas : MonoBehaviour
    {
        public static MainMenu_IslandCanvas instance;

        [SerializeField] private Vector3 offset = new();
        [SerializeField] private GameObject panel;

        [Header("UI")]
        [SerializeField] private TMP_Text levelName;
        [SerializeField] private TMP_Text subHeading;

        /// <summary>
        /// The first instance registers itself; any later copy removes only this component and
        /// leaves its GameObject in place.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(this);
            }
        }

        public void ShowPanel(Vector3 _position, Level _level)
        {
            // The world point is converted to screen coordinates and then shifted by offset, so
            // offset works in screen space.
            panel.gameObject.transform.position = Camera.main.WorldToScreenPoint(_position) + offset;

            levelName.text = LocalizationManager.instance.GetText(_level.LevelName);
            subHeading.text = LocalizationManager.instance.GetText(_level.LevelSubHeading);

            // Cancelling first stops a running hide tween from fighting the show. The
            // zero-duration scale snaps the panel to nothing, so the 0.2 s grow always starts from
            // zero.
            LeanTween.cancel(panel);
            LeanTween.scale(panel, Vector3.zero, 0);
            LeanTween.scale(panel, Vector3.one, 0.2f);

            LayoutRebuilder.ForceRebuildLayoutImmediate(panel.transform as RectTransform);


        }

        public void HidePanel()
        {

            LeanTween.cancel(panel);
            LeanTween.scale(panel, Vector3.zero, 0.1f);
        }
    }
}
