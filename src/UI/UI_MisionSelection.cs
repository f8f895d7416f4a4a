/*
 * Drives the mission selection screen: choosing a base map or a mod mission, its difficulty modes
 * and the deck to play, then loading the map. ShowPanel rebuilds the mod mission entries and deck
 * entries, then reselects the map last saved in PlayerPrefs. SelectMap records the map and mission
 * in the mod and nightmare managers, refreshes the mode slots and info text, and saves the map
 * name. SetDeck keeps one deck highlighted and enables the start button. A single instance is kept
 * in a static field, and Escape closes the panel back to the main menu.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using TMPro;
using SoltaVex.CardSystem;
using System.IO;

namespace SoltaVex.UI
{
    public class UI_MisionSelection : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; later copies destroy their GameObject.
        /// </summary>
        public static UI_MisionSelection instance;

        private List<UI_Deck_Prefab> instantiatedDecks = new List<UI_Deck_Prefab>();
        /// <summary>
        /// Mod mission entries created by ShowMods, kept so the next ShowMods can destroy them
        /// before rebuilding.
        /// </summary>
        private List<GameObject> mapMods = new List<GameObject>();

        [SerializeField]
        private List<UI_MapSelect> allMaps;

        [SerializeField]
        private Citizens.MapObject currentMap;
        [SerializeField]
        private GameObject curentMapSelection;
        [SerializeField]
        private Citizens.MissionMod currentMod;

        /// <summary>
        /// Null until ShowDecks or SetDeck picks a deck; ShowPanel uses it to decide whether the
        /// start button can be clicked.
        /// </summary>
        private UI_Deck_Prefab currentDeck;

        [SerializeField]
        private List<UI_MapModificator> mapModificators = new List<UI_MapModificator>();

        [SerializeField]
        private GameObject panel;

        [SerializeField]
        private Button startMissionButton;

        [SerializeField]
        private TMP_Text map_Title;
        [SerializeField]
        private Image map_Image;
        [SerializeField]
        private TMP_Text map_Description;
        [SerializeField]
        private TMP_Text map_GoldPerMinute;

        [SerializeField]
        private GameObject deckPrefab;
        [SerializeField]
        private Transform deckContainer;
        [SerializeField]
        private TMP_Text mod_DifficultyLevelText;

        [SerializeField]
        private GameObject mapPrefab;
        [SerializeField]
        private Transform mapModsContainer;

        [SerializeField]
        private GameObject panelTitle;
        [SerializeField]
        private GameObject selectionPanel;

        [SerializeField]
        private Toggle missionsToggle;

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

        void Start()
        {
            // Subscribed in Start and removed in OnDestroy, so Escape reaches this screen only
            // while it exists.
            Citizens.ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }

        private void OnDestroy()
        {
            Citizens.ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        #region MenuPanel

        public void ShowPanel()
        {
            panel.SetActive(true);
            // Mods and decks are rebuilt each time the panel opens, and the last map is chosen
            // after them.
            ShowMods();
            ShowDecks();
            TrySelectLastMap();
            // The start button needs a deck; ShowDecks leaves one selected whenever any deck
            // exists.
            startMissionButton.interactable = currentDeck != null;
            missionsToggle.isOn = true;
        }

        public void HidePanel()
        {
            panel.SetActive(false);
            Citizens.UI_MainMenu.instance.ShowMainMenu();
        }

        #endregion

        #region MapSelection

        public void SelectMap(Citizens.MapObject map, Citizens.MissionMod missionMod = null)
        {
            currentMap = map;
            currentMod = missionMod;

            // This reads the mod chosen before this call: leaving a mod with a non-empty path
            // resets the nightmare mode.
            if (Citizens.ModManager.instance.ChosenMod != null && Citizens.ModManager.instance.ChosenMod.Path != string.Empty)
            {
                Citizens.NightmareModeManager.instance.SelectMode(null);
            }
            
            // A mode the new map does not list is also cleared, so the current mode is kept only
            // when the new map lists it.
            if(!currentMap.Modes.Contains(Citizens.NightmareModeManager.instance.Mode))
            {
                Citizens.NightmareModeManager.instance.SelectMode(null);
            }

            if (missionMod != null)
            {
                Citizens.ModManager.instance.ChosenMod = missionMod.Mod;
                Citizens.ModManager.instance.ChosenMission = missionMod;
            }
            else
            {
                Citizens.ModManager.instance.ChosenMod = null;
                Citizens.ModManager.instance.ChosenMission = null;
            }

            SetNightmareModes();
            SetMapInfo();
            // Saved under LastMap and compared against GetMapName by TrySelectLastMap when the
            // panel next opens.
            PlayerPrefs.SetString("LastMap", map.Name);
        }

        public void SetMapSelection(GameObject selection)
        {
            if (curentMapSelection != null)
            {
                curentMapSelection.SetActive(false);
            }
            curentMapSelection = selection;
            // Only one map selection highlight is active at a time; the previous one is hidden
            // first.
            curentMapSelection.SetActive(true);
        }

        private void SetNightmareModes()
        {
            // Slot i shows the map's mode i, and slots past the mode count are hidden. For
            // example, five slots and three modes hide slots 3 and 4; modes beyond the slot count
            // get no slot.
            for (int i = 0; i < mapModificators.Count; i++)
            {
                if (i >= currentMap.Modes.Count)
                {
                    mapModificators[i].Hide();
                    continue;
                }

                mapModificators[i].SetMode(currentMap.Modes[i]);
            }
        }

        public void SetMapInfo(bool refreshModes = true)
        {
            if (currentMap == null)
            {
                return;
            }

            map_Image.sprite = currentMap.Image;
            bool showLastModificator = false;

            // Base maps and mod entries without a mission name use localization keys; a named mod
            // mission shows its own text as given and may replace the map image.
            if (currentMod == null || string.IsNullOrEmpty(currentMod.MissionName))
            {
                map_Title.text = LocalizationManager.instance.GetText(currentMap.Name);
                map_Description.text = LocalizationManager.instance.GetText(currentMap.Description);
                map_Description.text += System.Environment.NewLine + System.Environment.NewLine;
                map_GoldPerMinute.text = "<size=150%>" + LocalizationManager.instance.GetText("Text_GoldPerMinute") + ": " + currentMap.GetGoldPerMinute().ToString() + "<sprite=3>";
                showLastModificator = true;
            }
            else
            {
                map_Title.text = currentMod.MissionName;
                map_Description.text = currentMod.MissionDescription;
                if (currentMod.MissionImage)
                {
                    map_Image.sprite = currentMod.MissionImage;
                }
                map_Description.text += System.Environment.NewLine + System.Environment.NewLine;
                map_GoldPerMinute.text = "<size=150%>" + LocalizationManager.instance.GetText("Text_GoldPerMinute") + ": " + currentMap.GetGoldPerMinute().ToString() + "<sprite=3>";

                // The mission's own folder, where ModLoader reads EndlessWaves.json.
                DirectoryInfo mapFolder = currentMod.MapFolder;

                if (mapFolder != null)
                {
                    // Only a file named exactly EndlessWaves.json directly in that folder, not in
                    // a subfolder, keeps the last mode slot visible for a mod mission.
                    if (mapFolder.GetFiles().Any(file => file.Name == "EndlessWaves.json"))
                    {
                        showLastModificator = true;
                    }
                }
            }

            // The active nightmare mode's description follows the map text, after the two line
            // breaks added above and one more.
            if (Citizens.NightmareModeManager.instance.Mode != null)
            {
                map_Description.text += System.Environment.NewLine;
                map_Description.text += "<size=100%>" + LocalizationManager.instance.GetText(Citizens.NightmareModeManager.instance.Mode.Desc);
            }

            if (!showLastModificator)
            {
                // In SelectMap this runs after SetNightmareModes, so it overrides the mode just
                // set on the last slot.
                mapModificators.LastOrDefault().Hide();
            }

            RefreshDifficultyText();
        }


        public void RefreshDifficultyText()
        {
            // Builds the localized difficulty label, then the mode name or the normal label in
            // bold, then the chaos mode name in a reddish colour when chaos mode is on.
            mod_DifficultyLevelText.text = LocalizationManager.instance.GetText("Txt_DifficultyLevel");
            if (Citizens.NightmareModeManager.instance.Mode != null)
            {
                mod_DifficultyLevelText.text += "  <b>" + LocalizationManager.instance.GetText(Citizens.NightmareModeManager.instance.Mode.Name);
            }
            else
            {
                mod_DifficultyLevelText.text += "  <b>" + LocalizationManager.instance.GetText("Txt_Normal");
            }
            
            if(Citizens.ChaosModeManager.instance.IsOn)
            {
                mod_DifficultyLevelText.text += "  +  <color=#B33F1E>" + LocalizationManager.instance.GetText("chaos_mode_name");
            }
        }

        #endregion

        #region DecksSetup

        private void ClearDecks()
        {
            // Resets the selection too, so ShowDecks can tell whether any rebuilt entry got
            // selected.
            currentDeck = null;
            for (int i = 0; i < instantiatedDecks.Count; i++)
            {
                Destroy(instantiatedDecks[i].gameObject);
            }
            instantiatedDecks.Clear();
        }

        private void ShowDecks()
        {
            ClearDecks();

            // If the active deck is no longer among the saved decks, the first deck becomes
            // active; with no decks it is left as is.
            if (!CardsManager.instance.GetDecks.Contains(CardsManager.instance.ActiveDeck) && CardsManager.instance.GetDecks.Count > 0)
            {
                CardsManager.instance.ActiveDeck = CardsManager.instance.GetDecks[0];
            }
            //Show Decks
            foreach (var deck in CardsManager.instance.GetDecks)
            {
                UI_Deck_Prefab instantiatedDeck = Instantiate(deckPrefab, deckContainer).GetComponent<UI_Deck_Prefab>();
                instantiatedDecks.Add(instantiatedDeck);
                instantiatedDeck.SetDeck(deck, false);
                // The entry whose Guid matches the LastDeck preference is selected through its own
                // SelectDeck.
                if (deck.Guid == PlayerPrefs.GetString("LastDeck"))
                {
                    instantiatedDeck.SelectDeck();
                }
            }

            // Fallback when no entry set the current deck: the first entry becomes current and is
            // highlighted directly, without going through SetDeck.
            if (currentDeck == null && instantiatedDecks.Count > 0)
            {
                currentDeck = instantiatedDecks[0];
                instantiatedDecks[0].SetSelection(true);
            }
        }

        public void SetDeck(UI_Deck_Prefab deck)
        {
            if (currentDeck != null)
            {
                currentDeck.SetSelection(false);
            }
            currentDeck = deck;
            currentDeck.SetSelection(true);
            startMissionButton.interactable = true;
        }


        #endregion

        public void StartMission()
        {
            if (currentMap == null)
            {
                return;
            }
            CardsManager.instance.ClearActiveCards();
            Citizens.GameplayManager.instance.LoadScene(currentMap);
        }

        #region MapsLoad

        private void TrySelectLastMap()
        {
            string lastMap = PlayerPrefs.GetString("LastMap", string.Empty);

            // With no saved map, or a saved map that is locked or no longer listed, the first map
            // in allMaps is selected, so allMaps needs at least one entry.
            if (lastMap == string.Empty)
            {
                allMaps[0].Button_SelectMap();
                return;
            }

            foreach (var map in allMaps)
            {
                if (map.GetMapName == lastMap)
                {
                    if (map.unlocked)
                    {
                        map.Button_SelectMap();
                        return;
                    }
                    else
                    {
                        allMaps[0].Button_SelectMap();
                        return;
                    }
                }
            }
            allMaps[0].Button_SelectMap();
        }

        private void ShowMods()
        {
            // Demo builds show no mod missions and skip the rebuild.
            if (Citizens.GameplayManager.instance.Demo)
            {
                return;
            }

            List<Citizens.MissionMod> missionMods;

            foreach (var mapMod in mapMods)
            {
                Destroy(mapMod);
            }
            mapMods.Clear();

            missionMods = Citizens.ModManager.instance.GetMapMods();

            // With no mod missions, the title and the selection panel keep their current state.
            if (missionMods.Count == 0)
            {
                return;
            }

            panelTitle.SetActive(false);
            selectionPanel.SetActive(true);

            foreach (Citizens.MissionMod missionMod in missionMods)
            {
                GameObject mod = Instantiate(mapPrefab, mapModsContainer);
                UI_MapSelect mapSelect = mod.GetComponent<UI_MapSelect>();
                mapSelect.SetModMaps(missionMod);
                mapMods.Add(mod);
            }
        }

        #endregion

        private void OnInputKeyDown(KeyCode keyCode)
        {
            if (keyCode != KeyCode.Escape)
            {
                return;
            }

            if (panel.activeSelf)
            {
                HidePanel();
                return;
            }
        }
    }
}
