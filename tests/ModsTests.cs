/*
 * Writes a mod folder by hand into a fresh data folder, boots on it, and follows the mod through
 * the menu. It checks the unit's sprite and sound, publishes, reorders, renames and unsubscribes a
 * second mod, then plays both mod missions. A second fact connects the Twitch panel and boots
 * again on the same folder to see the login kept. It then casts a chat vote in chaos mode.
 */
using System.IO;
using System.Linq;
using System.Text;
using SoltaVex.Citizens;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Mods and the Twitch panel, from a mod folder made by hand.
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
            // Avatar, Icon and DeathSounds name the image and sound files without extension; the
            // test checks that the avatar is the mod sprite knight and that the one death sound is
            // horn.
            W("Units/knight.json", "{\"ID\":\"Mod_Knight\",\"Name\":\"Knight\",\"IsNewUnit\":true,\"Avatar\":\"knight\",\"Icon\":\"knight\",\"SoldierNumber\":4,\"MinSquadSize\":2,\"MaxSquadSize\":4,\"PointsPerUnit\":3,\"DeathSounds\":[\"horn\"],\"Keywords\":[\"KWord_Human\"],"
                + "\"Levels\":[{\"UnitName\":\"Knight\",\"Health\":120,\"Damage\":14,\"MovementSpeed\":4,\"AttackRange\":2,\"AggroRange\":14,\"AttackCooldown\":1.5}]}");
            // Map1/Raid adds a mission to an existing map; its wave asks for Mod_Knight in squads
            // of two under one flag, which the raid check finds among the AI's flags.
            W("Map1/Raid/Waves.json", "{\"Waves\":[{\"Enemies\":[{\"Id\":\"Mod_Knight\",\"OverrideSquadSize\":true,\"MinSquadSizeOverride\":2,\"MaxSquadSizeOverride\":2,\"OverrideFlagNumbers\":true,\"MinNumberOfFlags\":1,\"MaxNumberOfFlags\":1}],\"Points\":10,\"AudioClips\":[\"horn\"]}]}");
            // MaxXCamMovement 25 is read back as the camera's MaxX in the raid.
            W("Map1/Raid/CustomCameraSetup.json", "{\"MaxCamZoom\":-5,\"MinCamZoom\":20,\"MinZCamMovement\":-30,\"MaxZCamMovement\":30,\"MinXCamMovement\":-25,\"MaxXCamMovement\":25}");
            W("Map1/Raid/MissionName.txt", "Knight Raid");
            W("Map1/Raid/EndlessWaves.json", "{\"Waves\":[{\"Enemies\":[{\"Id\":\"Mod_Knight\"}],\"Points\":10}]}");
            // Named objects with parent names and positions; TownhallSpot at (5,0,5) is where
            // Slots/Townhall is expected.
            W("ModMap/Isle/level", "[{\"name\":\"Hierarchy\",\"parent\":null,\"position\":[0,0,0]},{\"name\":\"EnemySpawnPoint\",\"parent\":\"Hierarchy\",\"position\":[0,0,50]},"
                + "{\"name\":\"TownhallSpot\",\"parent\":\"Hierarchy\",\"position\":[5,0,5]},{\"name\":\"PlayerSpawn\",\"parent\":\"Hierarchy\",\"position\":[5,0,-10]},{\"name\":\"Village\",\"parent\":\"Hierarchy\",\"position\":[5,0,0]}]");
            // Logs the wave count when it starts; with the one wave below it prints MapScript: 1
            // waves, which the test looks for in the log.
            W("ModMap/Isle/MapScript.cs", "using UnityEngine; public class MapScript : MonoBehaviour { void Start() { Debug.Log(\"MapScript: \" + SoltaVex.Citizens.EnemyWaveManager.Instance.Waves.Count + \" waves\"); } }");
            W("ModMap/Isle/World.json", "{\"ISlots\":[{\"Name\":\"TownhallSpot\",\"SlotType\":\"Townhall\",\"Location\":\"Village\"},{\"Name\":\"PlayerSpawn\",\"SlotType\":\"SpawnArea\"}],\"ILocations\":[{\"Id\":\"City\",\"Name\":\"Village\"}]}");
            W("ModMap/Isle/Weather.json", "{\"Profiles\":[\"weather_name_clear\"],\"CurrentProfile\":\"weather_name_clear\",\"TimeLeft\":120}");
            W("ModMap/Isle/Waves.json", "{\"Waves\":[{\"Enemies\":[{\"Id\":\"Goblin_Scout_enemy\"}],\"Points\":8}]}");
            W("ModMap/Isle/MissionName.txt", "Isle");
            return mod;
        }

        /// <summary>
        /// Missing parent folders are made first, so each nested mod path needs one call.
        /// </summary>
        static void Write(string path, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// A WAV of four 8-bit samples at 8 kHz (RIFF header, fmt and data chunks).
        /// </summary>
        static byte[] Wav()
        {
            return Encoding.ASCII.GetBytes("RIFF(\0\0\0WAVEfmt \u0010\0\0\0\u0001\0\u0001\0@\u001F\0\0@\u001F\0\0\u0001\0\u0008\0data\u0004\0\0\0")
                .Concat(new byte[] { 128, 128, 128, 128 }).ToArray();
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

        const string Mods = "Canvas/Mods/", Row = "Canvas/Mods/modListPanel/Rows/ModRow(Clone)";
        const string Missions = "Canvas/MissionSelection/panel/";

        /// <summary>
        /// Reads the mission's title and modifier panel on the selection screen before starting, so
        /// the returned text describes the mission, not the battle.
        /// </summary>
        static string Battle(string mission)
        {
            Play.Run("click Canvas/MainMenu/mainMenuButtons/Button_Play", "click " + Missions + "ModMaps/" + mission);
            string info = Play.Run("show " + Missions + "Info/map_Title", "show " + Missions + "Modificators");
            Play.Run("click " + Missions + "Button_Start", "wait 5");
            // Closed only when present, so the helper works for maps with and without the welcome
            // panel.
            if (GameObject.Find("HUD/Welcome/panel/Button_Close") != null)
            {
                Play.Run("click HUD/Welcome/panel/Button_Close");
            }
            return info;
        }

        [Fact]
        public void HandMadeModLoadsAtStartIsPublishedFromTheModsScreenAndPlaysItsMissions()
        {
            // The mod is written before Play.Start so it is in place when the game boots.
            string data = Directory.CreateTempSubdirectory("citizens").FullName;
            MakeMod(data);
            Write(Path.Combine(data, "Upload/Horns/Sounds/bell.wav"), Wav());
            Write(Path.Combine(data, "Upload/preview.png"), Png());
            Play.Start(data);
            ToMenu();
            UnitObjectCopy knight = UnitsManager.instance.UnitCopies.Single(u => u.ID == "Mod_Knight");
            Assert.Same(ImageLibrary.Instance.GetModSprite("knight"), knight.Avatar);
            Assert.Equal("horn", Assert.Single(knight.DeathSounds).name);

            // Each pick comes just before the Browse click that takes the picked path.
            Play.Run("click Canvas/MainMenu/mainMenuButtons/Button_Mods", "click " + Mods + "modListPanel/CreateNew",
                "type " + Mods + "createPanel/modTitle Horns", "type " + Mods + "createPanel/modDescription Bell sounds",
                "pick " + Path.Combine(data, "Upload/Horns"), "click " + Mods + "createPanel/BrowseContent",
                "pick " + Path.Combine(data, "Upload/preview.png"), "click " + Mods + "createPanel/BrowseImage",
                "click " + Mods + "createPanel/createNewButton", "frames 3");
            Assert.Contains("Success!", Play.Run("show " + Mods + "LogPanel"));
            // Moving row 1 up puts the published Horns ahead of Knights, as the order check
            // expects.
            Play.Run("click " + Mods + "LogPanel/OK", "hover " + Row + "[1]", "click " + Row + "[1]/orderButtonsPanel/Up", "frames 2");
            Assert.Equal(new[] { "Horns", "Knights" }, ModManager.instance.InstalledItems.Select(m => m.Title));
            Play.Run("click " + Row + "[0]/Edit", "type " + Mods + "createPanel/modTitle Horns and Bells",
                "click " + Mods + "createPanel/saveButton_Title", "frames 3", "click " + Mods + "createPanel/Back");
            // The rename is checked in Workshop/1/item.json as well as in the row title.
            string item = File.ReadAllText(Path.Combine(data, "Workshop/1/item.json"));
            Assert.Contains("\"title\": \"Horns and Bells\"", item);
            Assert.Contains("\"Horns and Bells\"", Play.Run("show " + Row + "[0]/modTitle"));
            Play.Run("click " + Row + "[0]/Unsubscribe", "wait 1");
            string list = Play.Run("show " + Mods + "modListPanel");
            Assert.DoesNotContain("Horns", list);
            Assert.Contains("\"Knights (Local)\"", list);
            Play.Run("click " + Mods + "modListPanel/Close");

            // Index 0 is the Map1 raid and index 1 the Isle map, as the titles checked show; only
            // the raid carries a Mod1 modifier panel.
            string raid = Battle("MissionMap(Clone)[0]");
            Assert.Contains("\"Knight Raid\"", raid);
            Assert.Contains("Modificators/Mod1/panel", raid);
            Assert.Equal(25, UnityEngine.Object.FindObjectOfType<CameraController>().MaxX);
            // The long wait gives the first wave time to spawn before the AI's flags are searched.
            Play.Run("wait 61");
            Assert.Contains(NewBattlefield.Instance.GetAiBattlePlayer().OwnedFlags, f => f.UnitStats.ID == "Mod_Knight");

            Play.Run("key Escape", "click HUD/Pause/panel/pausePanel/Button_MainMenu", "wait 3");
            string isle = Battle("MissionMap(Clone)[1]");
            Assert.Contains("\"Isle\"", isle);
            Assert.DoesNotContain("Modificators/Mod1/panel", isle);
            Assert.Contains("MapScript: 1 waves", Play.Log);
            Assert.Equal(new Vector3(5, 0, 5), GameObject.Find("Slots/Townhall").transform.position);
            // The Isle mission uses its own Waves.json: one wave with one goblin scout.
            Assert.Equal("Goblin_Scout_enemy", EnemyWaveManager.Instance.Waves.Single().Wave.Definitions.Single().Enemy.ID);
        }

        [Fact]
        public void TwitchPanelConnectsAndItsVoteTimeAndAutoLoginLastIntoTheChaosVote()
        {
            const string T = "Canvas/Twitch/";
            string data = Play.Start();
            ToMenu();
            Play.Run("click " + T + "ConnectPanel/Connect", "wait 1", "click " + T + "Settings",
                "type " + T + "twitchSettings/inputField_VoteTime 12", "click " + T + "twitchSettings/toggle_AutoLogin");
            Assert.Contains("\"viewer_host\"", Play.Run("show " + T + "userPanel"));

            // On the second boot the user panel must show viewer_host without a Connect click,
            // which is how auto-login is checked.
            Play.Start(data);
            ToMenu();
            Assert.Contains("\"viewer_host\"", Play.Run("show " + T + "userPanel"));
            // Chaos mode is on before the start; after the long wait a vote is expected to be
            // open, and bob's chat message votes for option 2.
            Play.Run("click Canvas/MainMenu/mainMenuButtons/Button_Play", "click " + Missions + "ChaosToggle/toggle",
                "click " + Missions + "Button_Start", "wait 5", "click HUD/Welcome/panel/Button_Close", "wait 61", "twitch bob !vote 2");
            ChaosModeManager chaos = ChaosModeManager.instance;
            // The vote time counts down, so it must be above zero and no more than the 12 seconds
            // set on the panel.
            Assert.True(chaos.VoteEnabled && chaos.VoteTime > 0 && chaos.VoteTime <= 12, "vote time " + chaos.VoteTime);
            // Chat option 2 is expected to be stored as VoteCast 1.
            Assert.Equal(1, Assert.Single(chaos.Votes).VoteCast);
            // Twelve more seconds pass the full vote time, which must close the vote.
            Play.Run("wait 12");
            Assert.False(chaos.VoteEnabled);
        }
    }
}
