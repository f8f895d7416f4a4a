using System.Collections.Generic;
using Host.Scenes;
using SoltaVex.BattleGame;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Content
{
    public static partial class Assets
    {
        /// <summary>
        /// The maps of mission selection: Map1 with the nightmare mode "Horde", and Map2, unlocked
        /// by completing Map1.
        /// </summary>
        static void MakeMaps()
        {
            var boost = Kit.Asset<Card_UnitBoost>("HordeHp_card", new { ID = "HordeHp_card", Name = "HordeHp_card_name", Description = "HordeHp_card_desc", Type = Card.CardType.PASSIVES, BoostType = Card.BoostTypes.HP, MultiplierBoost = 0.5f, Keywords = new List<string> { "KWord_GreenSkin" } });
            var horde = Kit.Asset<NightmareMode>("Mode_Horde", new { ID = "Horde", Name = "mode_horde_name", ModName = "mode_horde_name", Desc = "mode_horde_desc", Icon = Blank.Sprite, GoldPerMinuteMultiplier = 0.5f, Cards = new List<Card> { boost } });
            MapObject map1 = Kit.Asset<MapObject>("Map1", new { Scene = "Map1", Name = "map_name_1", Description = "map_descr_1", Image = Blank.Sprite, goldPerMinute = 100, Modes = new List<NightmareMode> { horde } });
            var unlock = new MapUnlockCondition { map = map1, mapCompleted = true, descriptionKey = "Condition_CompleteMap" };
            Maps = new List<MapObject>
            {
                map1,
                Kit.Asset<MapObject>("Map2", new { Scene = "Map2", Name = "map_name_2", Description = "map_descr_2", Image = Blank.Sprite, goldPerMinute = 150, unlockCondition = unlock }),
            };
            Prefabs.MissionDeck = Prefabs.MakeMissionDeck();
            Prefabs.MissionMap = Prefabs.MakeMissionMap(map1);
        }
    }

    public static partial class Prefabs
    {
        public static GameObject MissionDeck, MissionMap;

        /// <summary>
        /// A deck row of mission selection: clicking it selects the deck.
        /// </summary>
        public static GameObject MakeMissionDeck()
        {
            GameObject row = New("MissionDeck", holder);
            row.AddComponent<RectTransform>();
            var deck = Kit.Fill(row.AddComponent<UI_Deck_Prefab>());
            row.AddComponent<Button>().onClick.AddPersistentListener(deck, "SelectDeck");
            row.transform.Find("selection").gameObject.SetActive(false);
            row.transform.Find("deleteDeckButton").gameObject.SetActive(false);
            return row;
        }

        /// <summary>
        /// A map row (UI_MapSelect) as mission selection lists it for a mod mission: the prefab
        /// names a built-in map until SetModMaps sets the mission.
        /// </summary>
        public static GameObject MakeMissionMap(MapObject map)
        {
            GameObject row = New("MissionMap", holder);
            row.AddComponent<RectTransform>();
            var select = row.AddComponent<UI_MapSelect>();
            Button button = row.AddComponent<Button>();
            button.onClick.AddPersistentListener(select, "Button_SelectMap");
            Kit.Fill(select, new { mapObject = map, button });
            row.transform.Find("selection").gameObject.SetActive(false);
            return row;
        }
    }
}
