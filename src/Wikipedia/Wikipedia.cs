/*
 * An in-game encyclopedia that lists WikipediaObject assets by category and shows the stats and a
 * display copy of the model of the chosen unit or building. Start sorts the assets by localized
 * name once; ShowAllObiectOfType refills pooled toggle entries for one category and selects the
 * first; SelectObject resets the level and draws info, model and level buttons; SelectLevel
 * redraws for another level. currentPrefab, currentUnitObject, currentLevel and currentType carry
 * the selection between these calls, and Escape or HidePanel returns to the main menu.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Troops;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Wikipedia
{
    
    public class Wikipedia : MonoBehaviour
    {
        public static Wikipedia instance;

        [SerializeField] private List<WikipediaObject> wikiObjects;
        [SerializeField] private Transform objectContainer;
        /// <summary>
        /// The display model currently spawned under objectContainer, destroyed before the next one
        /// is created.
        /// </summary>
        [SerializeField] private GameObject spawnedModel;
        /// <summary>
        /// Pool of list entries; entries are cleared and reused between categories rather than
        /// destroyed.
        /// </summary>
        [SerializeField] private List<UI_WikipediaObjectPrefab> prefabsList = new List<UI_WikipediaObjectPrefab>();
        /// <summary>
        /// Index into the selected unit's Levels; SelectObject sets it to 0 and SelectLevel changes
        /// it.
        /// </summary>
        private int                                             currentLevel;
        /// <summary>
        /// Serialized, so the Inspector value is the category listed the first time ShowPanel runs;
        /// afterwards it keeps the last category shown.
        /// </summary>
        [SerializeField] private WikipediaObject.WikiCategoryType currentType;
        private UI_WikipediaObjectPrefab                        currentPrefab;
        private UnitObject                                      currentUnitObject;
        
        [SerializeField] private MainMenuCameraController wikiCamera;
        
//UI Prefabs:
        [Header("General")]
        [SerializeField] private GameObject             panel;
        [SerializeField] private GameObject             objectUIPrefab;
        [SerializeField] private Transform              prefabsContainer;
        [SerializeField] private ToggleGroup            toggleGroupForPrefabs;
        [SerializeField] private TMP_Text               obj_Title;
        [SerializeField] private TMP_Text               obj_KeyWords;
        
        [Space]
        [Header("Units")]
        [SerializeField] private GameObject unitInfoPanel;
        [SerializeField] private TMP_Text   unit_Stat_HP;
        [SerializeField] private TMP_Text   unit_Stat_Damage;
        [SerializeField] private TMP_Text   unit_Stat_Speed;
        [SerializeField] private TMP_Text   unit_Stat_Range;
        [SerializeField] private TMP_Text   unit_Stat_MaxSoldiers;
        [SerializeField] private TMP_Text   unit_RecruitCosts;
        [SerializeField] private TMP_Text   unit_AttackModsTitles;
        [SerializeField] private TMP_Text   unit_AttackModsValues;
        [SerializeField] private TMP_Text   unit_DefenceModsTitles;
        [SerializeField] private TMP_Text   unit_DefenceModsValues;
        [SerializeField] private TMP_Text   unit_Abilities;
        [SerializeField] private TMP_Text   unit_Lore;
        [SerializeField] private GameObject unit_AbilitiesTitle;
        [SerializeField] private GameObject unit_RecruitCostsPanel;
        
        [Space]
        [Header("Buildings")]
        [SerializeField] private GameObject buildingInfoPanel;
        [SerializeField] private TMP_Text   building_Stat_HP;
        [SerializeField] private TMP_Text   building_Weapons;
        [SerializeField] private TMP_Text   building_AttackModsTitles;
        [SerializeField] private TMP_Text   building_AttackModsValues;
        [SerializeField] private TMP_Text   building_DefenceModsTitles;
        [SerializeField] private TMP_Text   building_DefenceModsValues;
        [SerializeField] private TMP_Text   building_Lore;
        
        [Space]
        [Header("Levels")]
        [SerializeField] private GameObject                          levelModelsPanel;
        [SerializeField] private List<UI_WikipediaObjectLevelPrefab> levelModelsPrefabs;

        private void Awake()
        {
            // A duplicate destroys only this component, leaving its GameObject in place.
            if (instance == null) instance = this;
            else Destroy(this);
        }

        private void Start()
        {
            // Sorting once by localized name fixes the order in which list entries are filled for
            // every category; it reads LocalizationManager, which must already be available here.
            wikiObjects = wikiObjects
                .OrderBy(x => LocalizationManager.instance.GetText(x.UnitObject.Name))
                .ToList();
            
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        public void ShowPanel()
        {
            panel.SetActive(true);
            // Rebuilds the list for the current category on every open and selects its first entry
            // if there is one.
            ShowAllObiectOfType((int)currentType);
            UI_MainMenu.instance.HideMainMenu();
            UI_MainMenu.instance.EnableCamera(false);
        }

        public void HidePanel()
        {
            panel.SetActive(false);
            
            UI_MainMenu.instance.ShowMainMenu();
        }

        public void ShowAllObiectOfType(int i)
        {
            // The int maps to the enum in declaration order, so 0 lists buildings and 1 player
            // units.
            currentType = (WikipediaObject.WikiCategoryType)i;

            // GetFreePrefab scans from the front of the pool, so matching objects take the
            // earliest free entries in sorted order.
            HideAllObjectOfType();
            foreach (var obj in wikiObjects)
            {
                if(obj.CategoryType == currentType)
                {
                    var prefab = GetFreePrefab();
                    prefab.SetObject(obj);
                }
            }

            // If entry 0 is in use it becomes the selection; otherwise currentPrefab stays null
            // from HideAllObjectOfType.
            if (!prefabsList[0].IsFree())
            {
                prefabsList[0].SelectObject();
                currentPrefab = prefabsList[0];
            }
        }

        private void HideAllObjectOfType()
        {
            foreach (var prefab in prefabsList) prefab.ClearPrefab();

            currentPrefab = null;
        }

        public UI_WikipediaObjectPrefab GetFreePrefab()
        {
            UI_WikipediaObjectPrefab uiPrefab;
            
            // Reuses the first free entry; a new one is instantiated only when all are taken, and
            // it joins the shared toggle group so only one entry is on at a time.
            foreach (var prefab in prefabsList)
            {
                if (prefab.IsFree()) return prefab;
            }
            
            var go = Instantiate(objectUIPrefab, prefabsContainer);
            uiPrefab = go.GetComponent<UI_WikipediaObjectPrefab>();
            go.GetComponent<UnityEngine.UI.Toggle>().group = toggleGroupForPrefabs;
            prefabsList.Add(uiPrefab);

            return uiPrefab;
        }

        public void SelectObject(UI_WikipediaObjectPrefab prefab)
        {
            // Selecting an object restarts at level 0 before info and level buttons are drawn,
            // since ShowBuildingInfo and ShowUnitStat index Levels with currentLevel.
            currentPrefab = prefab;
            
            currentUnitObject = currentPrefab.wikiObject.UnitObject;
            currentLevel = 0;
            
            ShowObjectInfo();
            ShowLevels();
        }

        public void ShowObjectInfo()
        {
            // BuildingObject instances get the building panel; any other unit object goes to the
            // unit panel.
            if (currentUnitObject is BuildingObject) ShowBuildingInfo();
            else ShowUnitStat();
            
            ShowModel();
        }

        private void ShowModel()
        {
            // With no model on the asset, the previously spawned model is left in place.
            if (currentPrefab.wikiObject.Model != null)
            {
                //Delete previous
                if (spawnedModel != null) Destroy(spawnedModel);
                
                //Spawn model and set transform parameters
                spawnedModel = Instantiate(currentPrefab.wikiObject.Model, objectContainer);

                spawnedModel.transform.localScale = currentPrefab.wikiObject.ModelScale;
                
                spawnedModel.transform.localPosition = currentPrefab.wikiObject.PositionOffset;
                spawnedModel.transform.localRotation = currentPrefab.wikiObject.Rotation;

                // Only the building category shows the visuals of the selected level on the model.
                if(currentType == WikipediaObject.WikiCategoryType.BUILDING)
                {
                    var building = spawnedModel.GetComponent<Building>();
                    if (building != null) building.ShowBuildingVisuals(currentLevel);
                    else print("sdfdsf");
                }

                //Delete unnecessary components
                var mbs = spawnedModel.GetComponentsInChildren<MonoBehaviour>();
                // Destroys every script on the copy and its children so it is only a display
                // model; Unity carries out these destroys at the end of the frame.
                foreach (var mb in mbs)
                {
                    Destroy(mb);
                }
            }
        }

        private void ShowLevels()
        {
            // Level buttons appear only for buildings with more than one level; a single-level
            // building or any unit hides the panel.
            if (currentUnitObject is BuildingObject && currentUnitObject.Levels.Count > 1)
            {
                levelModelsPanel.SetActive(true);
                
                // Slots past the last level are hidden: with 3 levels and 5 slots, slots 0 to 2
                // get level names and slots 3 and 4 are hidden.
                for (int i = 0; i < levelModelsPrefabs.Count; i++)
                {
                    var prefab = levelModelsPrefabs[i];
                    if (currentUnitObject.Levels.Count <= i) prefab.HidePanel();
                    else prefab.SetModel(currentUnitObject.Levels[i].UnitName);
                }
            }
            else
            {
                levelModelsPanel.SetActive(false);
            }
        }

        public void SelectLevel(int index)
        {
            // The index must be below Levels.Count, as ShowObjectInfo reads Levels[currentLevel];
            // it redraws info and model but not the level buttons.
            currentLevel = index;
            ShowObjectInfo();
        }
        
        private void ShowBuildingInfo()
        {
            buildingInfoPanel.SetActive(true);
            unitInfoPanel.SetActive(false);
            
            // Title and health come from the selected level; tags, modifiers and lore come from
            // the unit object and are the same for every level.
            obj_Title.text = LocalizationManager.instance.GetText(currentUnitObject.Levels[currentLevel].UnitName);
            
            // The <sprite=n> tag is TextMeshPro markup that draws the sprite at index n of the
            // text's sprite asset after the number.
            building_Stat_HP.text           = currentUnitObject.Levels[currentLevel].Health + "  <sprite=2>";

            obj_KeyWords.text = currentUnitObject.GetTags();

            // GetAttackMods returns titles in Item1 and values in Item2, shown in two parallel
            // text fields.
            var attackMods = currentUnitObject.GetAttackMods();
            building_AttackModsTitles.text = attackMods.Item1;
            building_AttackModsValues.text = attackMods.Item2;
            
            var defenceMods = currentUnitObject.GetDefMods();
            building_DefenceModsTitles.text = defenceMods.Item1;
            building_DefenceModsValues.text = defenceMods.Item2;

            building_Lore.text = LocalizationManager.instance.GetText(currentUnitObject.LoreDescription);
        }

        private void ShowUnitStat()
        {
            buildingInfoPanel.SetActive(false);
            unitInfoPanel.SetActive(true);

            obj_Title.text = LocalizationManager.instance.GetText(currentUnitObject.Levels[currentLevel].UnitName);
            unit_Stat_HP.text           = currentUnitObject.Levels[currentLevel].Health + "  <sprite=2>";
            unit_Stat_Damage.text       = currentUnitObject.Levels[currentLevel].Damage + "  <sprite=1>";
            unit_Stat_Range.text        = currentUnitObject.Levels[currentLevel].AttackRange + "  <sprite=3>";
            unit_Stat_Speed.text        = currentUnitObject.Levels[currentLevel].MovementSpeed + "  <sprite=0>";
            unit_Stat_MaxSoldiers.text  = currentUnitObject.SoldierNumber.ToString();

            obj_KeyWords.text = currentUnitObject.GetTags();

            var attackMods = currentUnitObject.GetAttackMods();
            unit_AttackModsTitles.text = attackMods.Item1;
            unit_AttackModsValues.text = attackMods.Item2;
            
            var defenceMods = currentUnitObject.GetDefMods();
            unit_DefenceModsTitles.text = defenceMods.Item1;
            unit_DefenceModsValues.text = defenceMods.Item2;

            unit_RecruitCosts.text = UI_ActionInfoBox.GetActionCostText(currentUnitObject.Costs, false);
            // Recruit costs are filled in for every unit, but their panel shows only in the
            // player-units category.
            unit_RecruitCostsPanel.SetActive(currentType == WikipediaObject.WikiCategoryType.PLAYER_UNITS);
            
            // An empty LoreDescription gives empty lore text without a lookup.
            unit_Lore.text = currentUnitObject.LoreDescription == string.Empty ? "" : LocalizationManager.instance.GetText(currentUnitObject.LoreDescription);

            unit_Abilities.text = string.Empty;
            // Each ability is appended as a bold localized name, its formatted description and a
            // blank line.
            foreach (var ability in currentUnitObject.Levels[currentLevel].Abilities)
            {
                //Get Values From Properties
                float[] values = ability.Properties.GetDescriptionValues();
                
                //For passive abilities
                var desc = LocalizationManager.instance.GetText(ability.Description);
                // A description containing {20} gets slot 20 replaced by the passive value from
                // UI_SkillButton.
                if (desc.Contains("{20}")) values[20] = UI_SkillButton.GetPasiveValueFromAbility(ability);
                // string.Format receives slots 0 to 20, so values must hold at least 21 entries;
                // placeholders {0} to {20} in the localized text pick from them, and <br> tags are
                // removed afterwards.
                string description = string.Format(LocalizationManager.instance.GetText(ability.Description), values[0],values[1],values[2],values[3],values[4],values[5],values[6],values[7],values[8],values[9],values[10],
                    values[11],values[12],values[13],values[14],values[15],values[16],values[17],values[18],values[19],values[20]);
                
                unit_Abilities.text += "<b>" + LocalizationManager.instance.GetText(ability.Id) + ":</b> " + description.Replace("<br>","") + "\n\n";
            }

            // The abilities heading is hidden when no ability text was written.
            unit_AbilitiesTitle.gameObject.SetActive(unit_Abilities.text != string.Empty);
        }

        private void OnInputKeyDown(KeyCode keyCode)
        {
            // Only Escape is handled, and only while the panel is open.
            if (keyCode != KeyCode.Escape) return;
            
            if (panel.activeSelf) { HidePanel(); return; }
        }
    }
}
