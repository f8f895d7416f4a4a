using System;
using System.IO;
using System.Linq;
using System.Text;
using SoltaVex.Citizens;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// J30 mods and J31 the Twitch panel, from a mod folder made by hand.
    /// </summary>
    public class ModsTests
    {
        /// <summary>
        /// A mod as a user makes it: a sound, an image, a new unit based on archers, a mission on
        /// Map1 and a mission on its own map (bundle, script, world).
        /// </summary>
        static string MakeMod(string data)
        {
            string mod = Path.Combine(data, "Mods", "Knights");
            void W(string file, string text) => Write(Path.Combine(mod, file), Encoding.UTF8.GetBytes(text));
            Write(Path.Combine(mod, "Sounds/horn.wav"), Wav());
            Write(Path.Combine(mod, "Images/knight.png"), Png());
            W("Units/knight.json", "{\"ID\":\"Mod_Knight\",\"Name\":\"Knight\",\"IsNewUnit\":true,\"Avatar\":\"knight\",\"Icon\":\"knight\",\"SoldierNumber\":4,\"MinSquadSize\":2,\"MaxSquadSize\":4,\"PointsPerUnit\":3,\"DeathSounds\":[\"horn\"],\"Keywords\":[\"KWord_Human\"],"
                + "\"Levels\":[{\"UnitName\":\"Knight\",\"Health\":120,\"Damage\":14,\"MovementSpeed\":4,\"AttackRange\":2,\"AggroRange\":14,\"AttackCooldown\":1.5}]}");
            W("Map1/Raid/Waves.json", "{\"Waves\":[{\"Enemies\":[{\"Id\":\"Mod_Knight\",\"OverrideSquadSize\":true,\"MinSquadSizeOverride\":2,\"MaxSquadSizeOverride\":2,\"OverrideFlagNumbers\":true,\"MinNumberOfFlags\":1,\"MaxNumberOfFlags\":1}],\"Points\":10,\"AudioClips\":[\"horn\"]}]}");
            W("Map1/Raid/CustomCameraSetup.json", "{\"MaxCamZoom\":-5,\"MinCamZoom\":20,\"MinZCamMovement\":-30,\"MaxZCamMovement\":30,\"MinXCamMovement\":-25,\"MaxXCamMovement\":25}");
            W("Map1/Raid/MissionName.txt", "Knight Raid");
            W("ModMap/Isle/level", "[{\"name\":\"Hierarchy\",\"parent\":null,\"position\":[0,0,0]},{\"name\":\"EnemySpawnPoint\",\"parent\":\"Hierarchy\",\"position\":[0,0,50]},"
                + "{\"name\":\"TownhallSpot\",\"parent\":\"Hierarchy\",\"position\":[5,0,5]},{\"name\":\"PlayerSpawn\",\"parent\":\"Hierarchy\",\"position\":[5,0,-10]},{\"name\":\"Village\",\"parent\":\"Hierarchy\",\"position\":[5,0,0]}]");
            W("ModMap/Isle/MapScript.cs", "using UnityEngine; public class MapScript : MonoBehaviour { void Start() { Debug.Log(\"MapScript: \" + SoltaVex.Citizens.EnemyWaveManager.Instance.Waves.Count + \" waves\"); } }");
            W("ModMap/Isle/World.json", "{\"ISlots\":[{\"Name\":\"TownhallSpot\",\"SlotType\":\"Townhall\",\"Location\":\"Village\"},{\"Name\":\"PlayerSpawn\",\"SlotType\":\"SpawnArea\"}],\"ILocations\":[{\"Id\":\"City\",\"Name\":\"Village\"}]}");
            W("ModMap/Isle/Weather.json", "{\"Profiles\":[\"weather_name_clear\"],\"CurrentProfile\":\"weather_name_clear\",\"TimeLeft\":120}");
            W("ModMap/Isle/Waves.json", "{\"Waves\":[{\"Enemies\":[{\"Id\":\"Goblin_Scout_enemy\"}],\"Points\":8}]}");
            W("ModMap/Isle/MissionName.txt", "Isle");
            return mod;
        }

        static void Write(string path, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// A WAV of four 8-bit samples at 8 kHz.
        /// </summary>
        static byte[] Wav()
        {
            var s = new MemoryStream();
            var w = new BinaryWriter(s);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(40);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(8000);
            w.Write(8000);
            w.Write((short)1);
            w.Write((short)8);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(4);
            w.Write(new byte[] { 128, 128, 128, 128 });
            return s.ToArray();
        }

        /// <summary>
        /// The head of a 2x2 PNG (signature and IHDR).
        /// </summary>
        static byte[] Png()
        {
            return new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 2, 0, 0, 0, 2, 8, 6, 0, 0, 0 };
        }

        static void ToMenu()
        {
            Play.Run("wait 6", "key Escape", "click HUD/Pause/panel/pausePanel/Button_MainMenu", "wait 3");
        }

        [Fact]
        public void Scratch()
        {
            string data = Directory.CreateTempSubdirectory("citizens").FullName;
            MakeMod(data);
            Play.Start(data);
            ToMenu();
            var mission = ModManager.instance.GetMapMods().First(m => m.MissionName == Environment.GetEnvironmentVariable("MISSION"));
            ModManager.instance.ChosenMod = mission.Mod;
            ModManager.instance.ChosenMission = mission;
            GameplayManager.instance.LoadScene(mission.MapObject);
            string shown = Play.Run("wait 8", "click HUD/Welcome/panel/Button_Close", "show");
            shown += "\n=====\n" + Play.Run("wait 70", "show");
            File.WriteAllText("/tmp/mods-work/scratch.log", Play.Log + "\n=====\n" + shown + "\n" + string.Join(",", UnitsManager.instance.GameUnitObjects.Select(u => u.ID)) + "\n" + string.Join(",", UnitsManager.instance.UnitCopies.Select(u => u.ID))
                + "\nwaves " + string.Join(";", EnemyWaveManager.Instance.Waves.Select(w => w.Active + " " + w.Finished + " " + string.Join(",", w.Wave.Definitions.Select(d => d.Enemy?.ID)) + " flags " + w.FlagsToSpawn.Count))
                + "\nminute " + Clock.Instance.CurrentMinute + " paused " + GameStateManager.Instance.isPaused() + " cam " + UnityEngine.Object.FindObjectOfType<CameraController>().MaxX);
        }
    }
}
