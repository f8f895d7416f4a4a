using System.Linq;
using Host.Content;
using SoltaVex.Citizens;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static partial class Menu
    {
        /// <summary>
        /// Mission selection (UI_MisionSelection): a row per built-in map, the nightmare modes and
        /// the chaos toggle, the deck rows, the chosen map's info and the start button; the main
        /// menu's Play button opens it.
        /// </summary>
        static partial void MissionScreens()
        {
            const string P = "Canvas/MissionSelection/panel/";
            var maps = Assets.Maps.Where(m => m.Scene.StartsWith("Map")).Select(m => MapRow(P + "MapList/" + m.name, m)).ToList();
            var modes = Enumerable.Range(0, 2).Select(i => ModeSlot(P + "Modificators/Mod" + i)).ToList();
            Toggle chaosToggle = Add<Toggle>(P + "ChaosToggle/toggle");
            var chaos = Add<UI_MapModificator_ChaosMode>(P + "ChaosToggle", new { panel = Ui(P + "ChaosToggle/panel"), skull_eye = Add<RectTransform>(P + "ChaosToggle/skull/eye"), toggle = chaosToggle });
            chaosToggle.onValueChanged.AddListener(chaos.Click);
            var mission = Add<UI_MisionSelection>("Canvas/MissionSelection", new
            {
                panel = Ui(P.TrimEnd('/')),
                allMaps = maps,
                mapModificators = modes,
                startMissionButton = Add<Button>(P + "Button_Start"),
                map_Title = Add<TextMeshProUGUI>(P + "Info/map_Title"),
                map_Image = Add<Image>(P + "Info/map_Image"),
                map_Description = Add<TextMeshProUGUI>(P + "Info/map_Description"),
                map_GoldPerMinute = Add<TextMeshProUGUI>(P + "Info/map_GoldPerMinute"),
                mod_DifficultyLevelText = Add<TextMeshProUGUI>(P + "Info/mod_DifficultyLevelText"),
                deckPrefab = Prefabs.MissionDeck,
                deckContainer = Ui(P + "Decks").transform,
                mapPrefab = Prefabs.MissionMap,
                mapModsContainer = Ui(P + "ModMaps").transform,
                panelTitle = Ui(P + "panelTitle"),
                selectionPanel = Ui(P + "selectionPanel"),
                missionsToggle = Add<Toggle>(P + "selectionPanel/missionsToggle"),
            });
            Button(P + "Button_Start", mission.StartMission);
            Button(P + "Button_Back", mission.HidePanel);
            Kit.Obj(P + "selectionPanel").SetActive(false);
            Kit.Obj(P.TrimEnd('/')).SetActive(false);
            UI_MainMenu menu = Kit.Obj("Canvas/MainMenu").GetComponent<UI_MainMenu>();
            Button(Buttons + "Button_Play", mission.ShowPanel, menu.HideMainMenu);
        }

        /// <summary>
        /// A built-in map row: its title, the selection frame, the locked and unlocked icons and the
        /// unlock condition shown on hover; the row's button selects the map.
        /// </summary>
        static UI_MapSelect MapRow(string path, MapObject map)
        {
            Button button = Add<Button>(path);
            var row = Add<UI_MapSelect>(path, new { mapObject = map, button });
            button.onClick.AddListener(row.Button_SelectMap);
            Kit.Obj(path + "/selection").SetActive(false);
            return row;
        }

        /// <summary>
        /// A nightmare-mode slot: its toggle turns the mode on or off.
        /// </summary>
        static UI_MapModificator ModeSlot(string path)
        {
            Toggle toggle = Add<Toggle>(path + "/panel/toggle");
            var slot = Add<UI_MapModificator>(path, new { panel = Ui(path + "/panel"), toggle });
            toggle.onValueChanged.AddListener(slot.Click);
            Kit.Obj(path + "/selection_BG").SetActive(false);
            return slot;
        }
    }
}
