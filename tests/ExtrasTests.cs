/*
 * Tests for the game's side features, driven through Play's text commands and checked against
 * manager singletons, files in the data folder, and the text returned by "show" and Play.Log. Each
 * test calls Play.Start with either a fresh data folder or one prepared by WithSettings. A later
 * Play.Start on the same folder shows what that folder kept, such as whether the welcome panel was
 * already seen or a level save. StartMap loads the first map directly once the start's opening has
 * run. SpawnEnemies works the debug spawner panel with keys and ground clicks.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Host.Content;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.SaveSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Helper panels and tooltips, the level save, cheats, debug tools and music.
    /// </summary>
    public class ExtrasTests
    {
        static NewBattlefield Field => NewBattlefield.Instance;

        /// <summary>
        /// The level save sits in a Saves subfolder of the data folder; the save tests check only
        /// whether this file exists, except one that writes it by hand.
        /// </summary>
        static string Save(string data) => Path.Combine(data, "Saves", "Save.dat");

        /// <summary>
        /// A data folder whose Settings.ini holds the given lines.
        /// </summary>
        static string WithSettings(string lines)
        {
            // A fresh temporary folder per call means settings from one test never reach another.
            string data = Directory.CreateTempSubdirectory("citizens").FullName;
            File.WriteAllText(Path.Combine(data, "Settings.ini"), lines);
            return data;
        }

        /// <summary>
        /// Map1 as the mission select starts it (the menu's path is the mission helpers' test).
        /// </summary>
        static void StartMap(bool welcome = true)
        {
            // Waits out the start's opening before loading, as the other tests do before touching
            // managers.
            Play.Run("wait 6");
            GameplayManager.instance.LoadScene(Assets.Maps[0]);
            // Pass false when the welcome panel was already closed once for this data folder; it
            // is shown only the first time.
            Play.Run("wait 8", welcome ? "click HUD/Welcome/panel/Button_Close" : "");
        }

        /// <summary>
        /// The debug spawner puts enemy squads of the chosen keyword's first unit at ground points.
        /// </summary>
        static void SpawnEnemies(string keyword, params string[] points)
        {
            // Side 2 puts the squads on the AI player's side, as the debug spawner test confirms
            // by finding the new flag among the AI player's flags.
            Play.Run("key KeypadEnter", "type DebugSpawner/panel/Keyword " + keyword, "choose DebugSpawner/panel/Side 2");
            // Each point becomes one ground click, and KeypadEnter then closes the panel so later
            // clicks spawn nothing.
            Play.Run(points.Select(p => "clickat " + p).Append("key KeypadEnter").ToArray());
        }

        [Fact]
        public void HelperPagesAndClosesWelcomeShowsOnceTooltipsAndLogShow()
        {
            string data = Play.Start();
            // A fresh folder shows the welcome panel, and the game stays paused while it is open.
            Assert.Contains("HUD/Welcome/panel/text_title : \"Welcome\"", Play.Run("wait 6", "show HUD/Welcome"));
            Assert.True(GameStateManager.Instance.Paused);
            Play.Run("click HUD/Welcome/panel/Button_Close", "click HUD/Helper/Button_Help");
            // Opening the helper keeps the pause that the welcome panel started.
            Assert.True(GameStateManager.Instance.Paused);
            // Runs the command, then reads the helper's current page title.
            string Tip(string command) => Play.Run(command, "show HUD/Helper/panel/text_Name");
            Assert.Contains("\"Building\"", Tip("frames 1"));
            // The pages wrap around. D or RightArrow steps forward and A or LeftArrow steps back:
            // Building → Your hero → Fate, then Next wraps to Building and LeftArrow wraps back to
            // Fate.
            Assert.Contains("\"Your hero\"", Tip("key D"));
            Assert.Contains("\"Fate\"", Tip("key RightArrow"));
            Assert.Contains("\"Building\"", Tip("click HUD/Helper/panel/Button_Next"));
            Assert.Contains("\"Fate\"", Tip("key LeftArrow"));
            Assert.Contains("\"Your hero\"", Tip("key A"));
            Assert.Contains("\"Building\"", Tip("click HUD/Helper/panel/Button_Prev"));
            // Space resumes the game even with the helper open.
            Play.Run("key Space");
            Assert.False(GameStateManager.Instance.Paused);
            // Escape must close only the helper, without also opening the pause menu.
            string closed = Play.Run("click HUD/Helper/Button_Help", "key Escape", "show HUD");
            Assert.DoesNotContain("HUD/Helper/panel", closed);
            Assert.DoesNotContain("HUD/Pause/panel", closed);
            Assert.False(GameStateManager.Instance.Paused);

            string info = Play.Run("hover HUD/Helper/Button_Help", "show HUD/InfoBox");
            Assert.Contains("HUD/InfoBox/panel/title : \"Help\"", info);
            Assert.Contains("HUD/InfoBox/panel/desc : \"Tips for the battle.\"", info);
            Assert.Contains("HUD/InfoBox/panel/shortcut : \"[F1]\"", info);

            Play.Run("wait 3");
            // Adding fate points and losing a squad each write a log line; the log must end with
            // both, in that order.
            FateManager.instance.AddFatePoints(100);
            Field.GetPlayerBattlePlayer().OwnedFlags.First(f => f.UnitStats.ID == "Archers").Die(null);
            Assert.EndsWith("<color=green>Fate smiles on you: new cards to draw!</color>\n<color=red>A squad was lost!</color>\"\n", Play.Run("show GameLog"));

            Play.Run("wait 30", "key Escape", "click HUD/Pause/panel/pausePanel/Button_MainMenu", "wait 3");
            string gold = Play.Run("hover Canvas/MainMenu/goldText", "show Canvas/InfoPanel/panel");
            Assert.Contains("title : \"Gold\"", gold);
            Assert.Contains("desc : \"Gold buys card packs and heroes.\"", gold);
            Assert.Contains("title : \"Library\"", Play.Run("hover Canvas/MainMenu/mainMenuButtons/Button_Library", "show Canvas/InfoPanel/panel"));
            // Moving the pointer off the button must remove the info panel.
            Assert.DoesNotContain("Canvas/InfoPanel/panel\n", Play.Run("unhover Canvas/MainMenu/mainMenuButtons/Button_Library", "show Canvas/InfoPanel"));
            // Hovering must not write this key line to the log.
            Assert.DoesNotContain("Key: Library", Play.Log);

            // Same data folder again: the welcome panel stays closed and the game is not paused.
            Play.Start(data);
            Assert.DoesNotContain("HUD/Welcome/panel", Play.Run("wait 6", "show HUD"));
            Assert.False(GameStateManager.Instance.Paused);
        }

        [Fact]
        public void LevelProgressIsSavedLoadedAtTheNextStartAndStartedOver()
        {
            string data = Play.Start();
            Play.Run("wait 6");
            PointsManager.Instance.AddPoints(7);
            GameplayManager_Old.instance.SetStringOnClick("met_galahad");
            // The autosave file is expected only after a delay: it is still absent 2 seconds later
            // and present after 4.
            SaveGameManager.instance.AutoSave();
            Play.Run("wait 2");
            Assert.False(File.Exists(Save(data)));
            Play.Run("wait 2");
            Assert.True(File.Exists(Save(data)));
            string profile = File.ReadAllText(Path.Combine(data, "Saves_Main.json"));

            // With a level save in the folder, the start opens the main menu instead of the
            // tutorial gates, and the points come back as global points.
            Play.Start(data);
            string menu = Play.Run("wait 3", "show");
            Assert.Contains("Canvas/MainMenu", menu);
            Assert.DoesNotContain("Tutorial/Gates", menu);
            SavedLevel saved = Assert.Single(SaveGameManager.instance.savedLevels);
            Assert.Equal(("Tutorial", 7), (saved.levelID, saved.savedPoints));
            Assert.Equal(7, PointsManager.Instance.GlobalPoints);
            // The start copies the profile as it was into SaveArchive under the name "1".
            Assert.Equal(profile, File.ReadAllText(Path.Combine(data, "SaveArchive", "1")));
            // Loading the saved level restores its points and the string set by SetStringOnClick.
            LevelManager.instance.LoadLevel(Assets.TutorialLevel, false);
            Play.Run("wait 6");
            Assert.True(LevelManager.instance.isLoaded);
            Assert.Equal(7, PointsManager.Instance.Points);
            Assert.Contains("met_galahad", GameplayManager_Old.instance.LevelStats.StringSet);
            // DeleteSave removes the file, and Save writes it again.
            SaveGameManager.instance.DeleteSave();
            Assert.False(File.Exists(Save(data)));
            SaveGameManager.instance.Save();
            Assert.True(File.Exists(Save(data)));

            Play.Start(data);
            Play.Run("wait 3");
            // NewGame removes the save and returns to the menu, so the next start runs the
            // tutorial again.
            SaveGameManager.instance.NewGame();
            Assert.False(File.Exists(Save(data)));
            Assert.Contains("Canvas/MainMenu", Play.Run("wait 1", "show Canvas"));
            Play.Start(data);
            Assert.Contains("Tutorial/Gates", Play.Run("wait 6", "show"));
        }

        [Fact]
        public void ForeignSaveIsRefusedAndTheArchiveKeepsItsLimit()
        {
            string data = Play.Start();
            Play.Run("wait 1");
            string archive = Path.Combine(data, "SaveArchive");
            foreach (string old in Directory.GetFiles(archive))
            {
                File.Delete(old);
            }
            // Fills the archive with 51 numbered entries so the next start must trim it.
            for (int i = 1; i <= 51; i++)
            {
                File.WriteAllText(Path.Combine(archive, i.ToString()), "old " + i);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Save(data)));
            using (FileStream file = File.Create(Save(data)))
            {
                // Writes a serialized type that the save loader refuses; the start must log the
                // refusal and fall back to the tutorial.
                new BinaryFormatter().Serialize(file, new Version(1, 2));
            }

            Play.Start(data);
            Assert.Contains("Type not allowed in save file: System.Version", Play.Log);
            Assert.Contains("Tutorial/Gates", Play.Run("wait 6", "show"));
            // After the start, only the two newest old entries remain, renumbered 1 and 2,
            // followed by the new entry 3.
            Assert.Equal(new[] { "1", "2", "3" }, Directory.GetFiles(archive).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(new[] { "old 50", "old 51" }, new[] { "1", "2" }.Select(n => File.ReadAllText(Path.Combine(archive, n))));
        }

        [Fact]
        public void CheatKeysWorkWhenTurnedOnAndTheObjectGoesWhenNot()
        {
            string data = WithSettings("[MISC]\nCheats=True\n");
            Play.Start(data);
            StartMap();
            // Cheats need Delete held. In a battle, End sets wood to 1400; in the main menu, it
            // adds 9999999 gold.
            Assert.Contains("Wood_res_name/text : \"1400\"", Play.Run("hold Delete", "key End", "release Delete", "show HUD/Resources"));
            int draws = FateManager.instance.CardsToUnlock;
            Play.Run("hold Delete", "key Home", "release Delete");
            // Home adds fate draws.
            Assert.True(FateManager.instance.CardsToUnlock > draws);
            SpawnEnemies("KWord_Human", "-10 30", "10 30");
            Assert.True(Field.GetAiBattlePlayer().OwnedFlags.Count >= 2);
            // PageUp with Delete kills every AI flag.
            Play.Run("hold Delete", "key PageUp", "release Delete", "wait 1");
            Assert.Empty(Field.GetAiBattlePlayer().OwnedFlags);
            Play.Run("hold Delete", "key Insert", "release Delete");
            // Insert makes every known card active.
            Assert.All(CardsManager.instance.GetAllCards, c => Assert.True(CardsManager.instance.HasActiveCard(c.ID)));
            // PageDown with Delete ends the battle in a victory; with End held instead, it ends in
            // a defeat.
            Assert.Contains("HUD/Victory/panel", Play.Run("hold Delete", "key PageDown", "release Delete", "wait 3", "show HUD/Victory"));

            StartMap(false);
            Assert.Contains("txt_Defeat : \"Defeat\"", Play.Run("hold End", "key PageDown", "release End", "wait 3", "show HUD/GameOver"));
            Play.Run("click HUD/GameOver/panel/Button_MainMenu", "wait 3");
            int gold = ResourcesManager.instance.GetGoldAmount() + 9999999;
            Assert.Contains("goldText : \"" + NumberConverter.ConvertNumber(gold) + "\"", Play.Run("hold Delete", "key End", "release Delete", "show Canvas/MainMenu/goldText"));
            Assert.Equal(gold, ResourcesManager.instance.GetGoldAmount());
            // Backspace opens the cheats panel in the menu; the log check guards against that list
            // being changed while it is being enumerated.
            Assert.Contains("Cheats/panel/Button_BuyAllCards", Play.Run("key Backspace", "show Cheats"));
            Assert.DoesNotContain("Collection was modified", Play.Log);

            // A new folder has no Cheats setting, so the Cheats object is gone from the scene.
            Play.Start();
            Assert.DoesNotContain("\nCheats\n", Play.Run("wait 6", "show"));
        }

        [Fact]
        public void DebugSpawnerTroopPickerAndContextMenusRun()
        {
            Play.Start();
            StartMap();
            string panel = Play.Run("key KeypadEnter", "show DebugSpawner/panel");
            Assert.Contains("unitName : \"Archers\"", panel);
            Assert.DoesNotContain("Goblin", panel);
            // Picks the Archers entry by its label text, since entries have no fixed path.
            PointerInput.Click(UnityEngine.Object.FindObjectsOfType<Debug_SpawnerUnit>().First(u => u.GetComponentInChildren<TMPro.TMP_Text>().text == "Archers").gameObject);
            // Quantity 3 still yields a single new flag per click, which the next assertion
            // checks.
            Play.Run("choose DebugSpawner/panel/Side 2", "type DebugSpawner/panel/Quantity 3");
            var before = Field.GetAiBattlePlayer().OwnedFlags.ToList();
            Play.Run("clickat -10 30", "wait 1");
            Flag archers = Assert.Single(Field.GetAiBattlePlayer().OwnedFlags.Except(before));
            Assert.Equal("Archers", archers.UnitStats.ID);
            Assert.True(Vector3.Distance(archers.transform.position, new Vector3(-10, 0, 30)) < 2);
            // Once the panel is closed, a ground click adds no further flag.
            Play.Run("key KeypadEnter", "clickat -10 20", "wait 1");
            Assert.Single(Field.GetAiBattlePlayer().OwnedFlags.Except(before));

            Play.Run("click DebugTroops/Swordsmen", "click DebugTroops/SpawnPoint", "wait 1");
            // The troop picker spawns for the player near its spawn point at (-30, 0, -4).
            Assert.Contains(Field.GetPlayerBattlePlayer().OwnedFlags, f => f.UnitStats.ID == "Swordsmen" && Vector3.Distance(f.transform.position, new Vector3(-30, 0, -4)) < 4);

            int fate = FateManager.instance.FatePoints;
            Play.Run("menu Managers/Fate FateManagerDebug.AddPoints 25");
            Assert.Equal(fate + 25, FateManager.instance.FatePoints);
            Play.Run("menu Slots/Barracks Build", "wait 1");
            Assert.Single(BuildingsManager.instance.CurrentBuildingsScripts, b => b.ID == "SwordsmenBarracksT1");
            const string Built = "menu Slots/Barracks/Placement/SwordsmenBarracksT1(Clone) ";
            Play.Run(Built + "Get Costs");
            // "Get Costs" only writes the building's cost to the log.
            Assert.Contains("Wood_res_name 200", Play.Log);
            Play.Run(Built + "Destroy", "wait 1");
            // A destroyed Unity object compares equal to null, so the null check skips entries
            // whose buildings were destroyed.
            Assert.DoesNotContain(BuildingsManager.instance.CurrentBuildingsScripts, b => b != null && b.ID == "SwordsmenBarracksT1");

            int soldiers = archers.LivingSoldiers;
            // The enemy flag's menu acts on the archers spawned above, so its soldier count moves
            // by one each way.
            Play.Run("menu Enemy/Flag(Clone) Debug Add Unit");
            Assert.Equal(soldiers + 1, archers.LivingSoldiers);
            Play.Run("menu Enemy/Flag(Clone) Debug Remove Unit");
            Assert.Equal(soldiers, archers.LivingSoldiers);
            Play.Run("menu Managers/Clock Pause Clock");
            string time = Clock.Instance.GetTime();
            Play.Run("wait 3");
            Assert.Equal(time, Clock.Instance.GetTime());
            Play.Run("menu Managers/Clock Start Clock", "wait 3");
            Assert.NotEqual(time, Clock.Instance.GetTime());
        }

        [Fact]
        public void MusicListsCuesFadesAndMixerFollowTheGame()
        {
            Play.Start(WithSettings("[AUDIO]\nMusicVolume=0.25\n[MISC]\nCheats=True\n"));
            // Returns NaN when the mixer has no MusicVolume parameter, so the assertion fails
            // instead of reading a default.
            static float Mixer() => SoundManager.Instance.MusicAudioMixerGroup.audioMixer.GetFloat("MusicVolume", out float v) ? v : float.NaN;
            // The mixer value is 20·log10 of the volume: 0.25 gives -12.04 dB, and the slider's
            // 0.5 later gives -6.02 dB.
            Assert.Equal(-12.04f, Mixer(), 2);
            AudioSource music = SoundManager.Instance.MusicSource;
            Play.Run("wait 36", "key Escape", "click HUD/Pause/panel/pausePanel/Button_MainMenu");
            // Each list fades the playing track out over a second and its first track in.
            void Fades(System.Collections.Generic.List<AudioClip> list)
            {
                var volumes = new System.Collections.Generic.List<float>();
                // Records the volume each frame until a track from the list plays. The first
                // sample must be near full volume and the lowest near silent, which shows a
                // fade-out before the switch.
                while (!list.Contains(music.clip))
                {
                    volumes.Add(music.volume);
                    Play.Run("frames 1");
                }
                Assert.True(volumes.First() > 0.2f && volumes.Min() < 0.05f);
                Assert.True(music.volume < 0.05f);
                Play.Run("wait 1");
                // One second after the switch, the new track is back at the music volume setting.
                Assert.Equal(0.25f, music.volume, 3);
            }
            Fades(Assets.MenuMusic);
            GameplayManager.instance.LoadScene(Assets.Maps[0]);
            Fades(Assets.BattleMusic);
            // Battle tracks do not loop, so when one ends another battle track has to follow.
            Assert.False(music.loop);
            Play.Run("wait 6", "click HUD/Welcome/panel/Button_Close");
            float ends = Time.unscaledTime + music.clip.length;
            // Waits past the end of the current clip, measured in unscaled time so game speed does
            // not shorten it.
            Play.Run("wait " + (int)(music.clip.length + 1));
            Assert.True(Time.unscaledTime > ends && music.isPlaying);
            Assert.Contains(music.clip, Assets.BattleMusic);
            Assert.Contains(SoundManager.Instance.EffectsSources, s => s.clip == Assets.WarHorn);

            SpawnEnemies("KWord_Large", "0 35");
            // A large enemy switches the music to the looping troll theme.
            Assert.Equal((Assets.TrollTheme, true), (music.clip, music.loop));
            Play.Run("hold Delete", "key PageUp", "release Delete");
            Assert.Contains(SoundManager.Instance.EffectsSources, s => s.clip == Assets.TrollFalls && s.isPlaying);

            Play.Run("key Escape", "click HUD/Pause/panel/pausePanel/Button_Settings", "type HUD/Pause/panel/Settings/mainPanel/musicSlider 0.5");
            Assert.Equal(-6.02f, Mixer(), 2);
            Play.Run("click HUD/Pause/panel/Settings/mainPanel/Button_Close", "click HUD/Pause/panel/pausePanel/Button_Continue");
            // Victory plays the victory music in a loop at the volume set by the slider.
            Play.Run("hold Delete", "key PageDown", "release Delete", "wait 2");
            Assert.Contains("MusicSource : clip=\"Music_Victory\" volume=0.5 loop=True playing=True MusicVolume=-6.02dB", Play.Run("show SoundManager"));
        }
    }
}
