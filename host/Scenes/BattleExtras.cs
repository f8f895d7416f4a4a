using System.Collections.Generic;
using System.Linq;
using Host.Content;
using SoltaVex.BattleGame.BattleDebug;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// The battle's helpers: the legacy level managers of "Game", the music cues, the cheats and
    /// the debug tools (unit spawner, troop picker with spawn point, fate and building helpers),
    /// and the HUD's hover description of the help button.
    /// </summary>
    public static class BattleExtras
    {
        public static void Hud()
        {
            Kit.Add<UI_Description>("HUD/Helper/Button_Help", new { titleKey = "help_title", descriptionKey = "help_desc", shortcut = "F1" });
        }

        public static void Map(bool tutorial, BattlePlayer player, List<BuildingSlot> slots)
        {
            if (tutorial)
            {
                // The level save reads the stats and tips of the legacy managers (SaveCurrentLevel).
                Prefabs.Part<GameplayManager_Old>(Kit.Obj("Managers/Legacy"));
                Prefabs.Part<TutorialsManager>(Kit.Obj("Managers/Legacy"));
            }
            Prefabs.Part<MusicController>(Kit.Obj("Managers/Music"), Assets.MusicData(false));
            GameObject fate = Kit.Obj("Managers/Fate");
            Prefabs.Part<FateManagerDebug>(fate, new { FateManager = fate.GetComponent<FateManager>() });
            BuildingSlot barracks = slots.First(s => s.ID == "Barracks");
            Prefabs.Part<D_BuildingSlot>(barracks.gameObject, new { BuildingSlot = barracks, Building = Assets.Buildings.First(b => b.ID == "SwordsmenBarracksT1") });
            Cheats();
            Spawner();
            Troops(player);
        }

        /// <summary>
        /// Cheats with its panel: amounts typed in, extra flags and every building card.
        /// </summary>
        static void Cheats()
        {
            const string P = "Cheats/panel";
            Kit.Ui("Cheats").AddComponent<Canvas>();
            var cheats = Kit.Add<SoltaVex.Citizens.Cheats>("Cheats", new { panel = Kit.Ui(P) });
            Kit.Add<TMP_InputField>(P + "/Input_Resources").onEndEdit.AddListener(cheats.ChangeResourceAmount);
            Kit.Add<TMP_InputField>(P + "/Input_FatePoints").onEndEdit.AddListener(cheats.ChangeFatePointsAmount);
            Kit.Add<TMP_InputField>(P + "/Input_Flags").onEndEdit.AddListener(cheats.ChangeFlagsAmount);
            Button(P + "/Button_AddFlags").onClick.AddListener(cheats.AddFlags);
            Button(P + "/Button_BuildingCards").onClick.AddListener(cheats.AllBuildingCards);
            Kit.Obj(P).SetActive(false);
        }

        static Button Button(string path)
        {
            Kit.Ui(path);
            return Kit.Add<Button>(path);
        }

        /// <summary>
        /// The unit spawner (KeypadEnter): a toggle per unit of the typed keyword (human at
        /// first), the side, the quantity; a click on the ground spawns there.
        /// </summary>
        static void Spawner()
        {
            const string P = "DebugSpawner/panel";
            Kit.Ui("DebugSpawner").AddComponent<Canvas>();
            GameObject mass = Kit.Obj("Debug/MassSpawnPoint");
            mass.transform.position = new Vector3(-20, 0, -8);
            var area = Prefabs.Part<SpawnArea>(Kit.Obj("Debug/SpawnArea"));
            Kit.Ui(P + "/Units");
            var manager = Kit.Add<TestingDebugManager>("DebugSpawner", new
            {
                SpawnArea = area,
                MassSpawnPoint = mass,
                panel = Kit.Ui(P),
                unitUIPrefab = Assets.DebugUnitPrefab,
                unitUIContainer = Kit.Obj(P + "/Units").transform,
                unitToggleGroup = Kit.Add<ToggleGroup>(P + "/Units"),
                quantityText = Kit.Add<TextMeshProUGUI>(P + "/quantityText"),
                SubunitNumField = Kit.Add<InputField>(P + "/SubunitNum"),
            });
            Kit.Ui(P + "/Keyword");
            Kit.Add<InputField>(P + "/Keyword").onEndEdit.AddListener(manager.SetKeyWord);
            Kit.Ui(P + "/Side");
            var side = Kit.Add<Dropdown>(P + "/Side");
            side.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("-"), new Dropdown.OptionData("Player"), new Dropdown.OptionData("Enemy") };
            side.value = 1;
            side.onValueChanged.AddListener(v => manager.SelectPlayer(side));
            Kit.Ui(P + "/Quantity");
            Kit.Add<Slider>(P + "/Quantity", new { m_MinValue = 1f, m_MaxValue = 50f, m_Value = 30f }).onValueChanged.AddListener(manager.SetQuantity);
            Button(P + "/Button_MassSpawn").onClick.AddListener(() => manager.SpawnUnits(2));
            Kit.Obj(P).SetActive(false);
        }

        /// <summary>
        /// The troop picker: clicking a troop selects its recruiter, clicking the spawn point
        /// recruits there.
        /// </summary>
        static void Troops(BattlePlayer player)
        {
            Prefabs.Part<BattleDebugSelectionManager>(Kit.Obj("DebugTroops"));
            var standard = new Material((Shader)null);
            GameObject troop = Kit.Obj("DebugTroops/Swordsmen");
            troop.transform.position = new Vector3(-30, 0, 2);
            troop.AddComponent<BoxCollider>().size = new Vector3(3, 2, 3);
            troop.AddComponent<MeshRenderer>().material = standard;
            var recruit = Prefabs.Part<Recruitment>(troop, new { Unit = Assets.Units.First(u => u.ID == "Swordsmen") });
            Prefabs.Part<TroopSelect>(troop, new { RecruitmentScript = recruit, Standard = standard, Selected = new Material((Shader)null) });
            GameObject point = Kit.Obj("DebugTroops/SpawnPoint");
            point.transform.position = new Vector3(-30, 0, -4);
            point.AddComponent<BoxCollider>().size = new Vector3(3, 1, 3);
            var area = Prefabs.Part<SpawnArea>(point, new { _battlePlayer = player });
            Prefabs.Part<DebugSpawnPoint>(point, new { Area = area });
        }
    }
}
