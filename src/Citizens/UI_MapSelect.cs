/*
 * Drives one entry in the mission selection list, for either a built-in map or a mission mod. For
 * built-in maps, OnEnable localizes the title, fills the unlock description and sets unlocked from
 * the demo map list or the map's unlock condition. SetModMaps instead fills the entry from a
 * MissionMod, makes it clickable and sets isMod so that later OnEnable calls leave it untouched.
 * Clicking passes the map and any mod to UI_MisionSelection.
 */
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UI_MapSelect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private MapObject mapObject;
        /// <summary>
        /// Stays null for built-in maps; Button_SelectMap passes it along in both cases.
        /// </summary>
        private MissionMod MissionMod = null;
        [SerializeField] private TMP_Text mapTitle;
        [SerializeField] private GameObject selection;
        [SerializeField] private Button button;
        [SerializeField] private GameObject icon_Enabled, icon_Disabled;

        [Header("Description")]
        [SerializeField] private GameObject descriptionGO;
        [SerializeField] private TMP_Text descriptionText;

        public bool unlocked;

        public string GetMapName => mapObject.Name;
        private bool isMod;

        private void OnEnable()
        {
            if (isMod) return; //mod mapy jsou deaktivovane na zacatku

            mapTitle.text = LocalizationManager.instance.GetText(mapObject.Name);
            descriptionText.text = mapObject.unlockCondition.GetDescription();

            // In a demo build, a map is unlocked only if demo_MapAvailable lists it, whatever its
            // unlock condition says.
            if (GameplayManager.instance.Demo)
            {
                unlocked = GameplayManager.instance.demo_MapAvailable.Contains(mapObject);
            }
            else
            {
                unlocked = mapObject.unlockCondition.IsUnlocked();
            }

            button.interactable = unlocked;
            icon_Enabled.SetActive(unlocked);
            icon_Disabled.SetActive(!unlocked);
        }

        public void SetModMaps(MissionMod missionMod)
        {
            isMod = true;
            mapTitle.text = missionMod.MissionName;
            descriptionText.text = missionMod.MissionDescription;
            mapObject = missionMod.MapObject;
            button.interactable = true;
            MissionMod = missionMod;
        }
        public void Button_SelectMap()
        {
            UI_MisionSelection.instance.SelectMap(mapObject, MissionMod);
            UI_MisionSelection.instance.SetMapSelection(selection);
        }

        /// <summary>
        /// The unlock description slides out only for locked built-in maps; unlocked and mod
        /// entries ignore hover.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (unlocked)
            {
                return;
            }

            if (isMod)
            {
                return;
            }

            // Cancelling first stops any running open or close tween, so the two never fight over
            // scaleX.
            LeanTween.cancel(descriptionGO);
            LeanTween.scaleX(descriptionGO, 1, 0.2f);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (unlocked)
            {
                return;
            }

            if (isMod)
            {
                return;
            }

            LeanTween.cancel(descriptionGO);
            LeanTween.scaleX(descriptionGO, 0, 0.1f);
        }
    }
}
