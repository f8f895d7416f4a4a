using System.Collections.Generic;
using System.Linq;
using Host.Scenes;
using SoltaVex.BattleGame;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Troops;
using SoltaVex.Citizens.Buildings;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Content
{
    /// <summary>
    /// The helper panel's tips, the sounds of the sound library, the music the menu and the
    /// battles play (silent clips with their lengths), the debug spawner's unit toggle and the
    /// debug helper on every building prefab.
    /// </summary>
    public static partial class Assets
    {
        public static List<Tip> Tips;
        public static List<AudioClip> MenuMusic, BattleMusic;
        public static GameObject DebugUnitPrefab;
        public static AudioClip ButtonClick, ButtonHover, CaravanAppeared, VictoryTheme, DefeatTheme, TrollTheme, TrollFalls, WarHorn;

        static void MakeExtras()
        {
            Tips = new List<Tip>
            {
                Kit.Asset<Tip>("Tip_Build", new { ID = "tip_build", Name = "tip_build_name", Description = "tip_1", Icon = Blank.Sprite }),
                Kit.Asset<Tip>("Tip_Hero", new { ID = "tip_hero", Name = "tip_hero_name", Description = "tip_2", Icon = Blank.Sprite }),
                Kit.Asset<Tip>("Tip_Fate", new { ID = "tip_fate", Name = "tip_fate_name", Description = "tip_3", Icon = Blank.Sprite }),
            };
            MenuMusic = new List<AudioClip> { Clip("Music_MenuTheme", 90), Clip("Music_Village", 75) };
            BattleMusic = new List<AudioClip> { Clip("Music_Drums", 120), Clip("Music_March", 100), Clip("Music_Horns", 110) };
            ButtonClick = Clip("Ui_Click", 0.2f);
            ButtonHover = Clip("Ui_Hover", 0.1f);
            CaravanAppeared = Clip("Caravan_Bells", 2);
            VictoryTheme = Clip("Music_Victory", 40);
            DefeatTheme = Clip("Music_Defeat", 40);
            TrollTheme = Clip("Music_Troll", 60);
            TrollFalls = Clip("Troll_Falls", 3);
            WarHorn = Clip("War_Horn", 4);
            DebugUnitPrefab = Prefabs.Blank("DebugUnit");
            DebugUnitPrefab.AddComponent<RectTransform>();
            var toggle = DebugUnitPrefab.AddComponent<Toggle>();
            toggle.onValueChanged.AddListener(Kit.Fill(DebugUnitPrefab.AddComponent<Debug_SpawnerUnit>(), new { toggle }).OnToggleValueChanged);
            foreach (Building building in Buildings)
            {
                Prefabs.Part<D_Building>(building.gameObject, new { Building = building });
            }
        }

        static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
        }

        /// <summary>
        /// SoundLibrary's clips: button click and hover, the caravan bells (also the cheats' cue).
        /// </summary>
        public static object SoundLibraryData()
        {
            return new { ButtonClick, ButtonHover, CaravanAppeared };
        }

        /// <summary>
        /// MusicController's cues: the menu plays its list; a battle plays its list, a horn at
        /// 1:00, the troll's theme when a troll comes, a cue when one falls, and a theme at the end.
        /// </summary>
        public static object MusicData(bool menu)
        {
            if (menu)
            {
                return new { GameEvents = new List<GameEvent> { new GameEvent { OnStart = true, MusicList = MenuMusic } } };
            }
            UnitObject troll = Units.First(u => u.ID == "Rock_Troll_enemy");
            return new
            {
                GameEvents = new List<GameEvent>
                {
                    new GameEvent { OnStart = true, MusicList = BattleMusic },
                    new GameEvent { OnVictory = true, MusicLoop = VictoryTheme },
                    new GameEvent { OnDefeat = true, MusicLoop = DefeatTheme },
                },
                TimeEvents = new List<TimeEvent> { new TimeEvent { Minute = 1, Second = 0, SingleSound = WarHorn } },
                UnitEvents = new List<UnitEvent>
                {
                    new UnitEvent { UnitSpawned = troll, MusicLoop = TrollTheme },
                    new UnitEvent { UnitKilled = troll, SingleSound = TrollFalls },
                },
            };
        }
    }
}
