/*
 * Drives the main menu through Play's typed commands and checks what show prints and what lands in
 * the data folder's ini files. Each fact boots on a folder and reaches the menu through the
 * tutorial's pause menu with ToMenu. The settings, key-binding and language facts boot again with
 * ToMenu(data), so saved values must come back from the files.
 */
using System.IO;
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The menu's profile, settings, key-binding and language screens, through the main menu as
    /// the program builds it.
    /// </summary>
    public class MenuSettingsTests
    {
        const string Buttons = "click Canvas/MainMenu/mainMenuButtons/";
        /// <summary>
        /// Each prefix ends in a slash so child names can be appended, which is why a show on the
        /// panel itself trims it with TrimEnd('/').
        /// </summary>
        const string P = "Canvas/Profiles/panel/", M = "Canvas/Settings/mainPanel/", K = "Canvas/Settings/kbPanel/";

        /// <summary>
        /// A start goes to the tutorial; its pause menu leads to the main menu.
        /// </summary>
        static string ToMenu(string data = null)
        {
            // Play.Start makes a new folder when data is null and returns the path either way, so
            // callers keep it to boot again on the same files.
            data = Play.Start(data);
            // The first wait lets the tutorial come up before Escape opens the pause menu.
            Play.Run("wait 6", "key Escape", "click HUD/Pause/panel/pausePanel/Button_MainMenu", "wait 3");
            return data;
        }

        /// <summary>
        /// Leaves the create panel open with the name typed but not confirmed, so the caller can
        /// press CreateNewButton or check the refusal text.
        /// </summary>
        static string Create(string name)
        {
            return Play.Run(Buttons + "Button_Profiles", "click " + P + "ChoicePanel/CreateNewButtonObject",
                "type " + P + "CreateNewPanel/inputField " + name, "show " + P + "CreateNewPanel");
        }

        [Fact]
        public void ProfilesAreCreatedSwitchedAndDeleted()
        {
            ToMenu();
            Create("Alice");
            Play.Run("click " + P + "CreateNewPanel/CreateNewButton", "wait 1");
            // The gold goes to the current profile, Alice; Bob starts at 0, and switching back
            // shows 500.
            ResourcesManager.instance.SetGold(500);
            Create("Bob");
            Play.Run("click " + P + "CreateNewPanel/CreateNewButton", "wait 1");
            Assert.Contains("currentProfile : \"Profile: Bob\"", Play.Run("show Canvas/Profiles"));
            Assert.Contains("goldText : \"0\"", Play.Run("show Canvas/MainMenu"));

            Create("x");
            // A type with nothing after the path clears the field.
            string empty = Play.Run("type " + P + "CreateNewPanel/inputField ", "show " + P + "CreateNewPanel");
            Assert.Contains("CreateNewButton : button(off)", empty);
            Assert.Contains("createNewConditionText : \"Enter a name.\"", empty);
            // Lowercase alice is expected to clash with Alice, so the name check ignores case.
            string taken = Play.Run("type " + P + "CreateNewPanel/inputField alice", "show " + P + "CreateNewPanel");
            Assert.Contains("CreateNewButton : button(off)", taken);
            Assert.Contains("createNewConditionText : \"A profile with this name exists.\"", taken);

            Play.Run("click " + P + "CreateNewPanel/Button_Back", "click " + P + "ChoicePanel/Profile1/panel/button", "wait 1");
            Assert.Contains("currentProfile : \"Profile: Alice\"", Play.Run("show Canvas/Profiles"));
            Assert.Contains("goldText : \"500\"", Play.Run("show Canvas/MainMenu"));

            // The delete button is reached by hovering Profile2, which is Bob, and it takes a
            // confirm click.
            Play.Run(Buttons + "Button_Profiles", "hover " + P + "ChoicePanel/Profile2", "click " + P + "ChoicePanel/Profile2/panel/deleteButtonObject/deleteButton",
                "click " + P + "DeleteProfilePanel/Button_Confirm");
            Assert.DoesNotContain("\"Bob\"", Play.Run("show " + P + "ChoicePanel"));

            // Alice plus C, D and E make four profiles; with four, the test expects E in the
            // Profile4 slot and no create-new entry.
            foreach (string name in new[] { "C", "D", "E" })
            {
                Create(name);
                Play.Run("click " + P + "CreateNewPanel/CreateNewButton", "wait 1");
            }
            string full = Play.Run(Buttons + "Button_Profiles", "show " + P + "ChoicePanel");
            Assert.Contains("Profile4/panel/title : \"E\"", full);
            Assert.DoesNotContain("CreateNewButtonObject", full);
        }

        [Fact]
        public void SettingsLandInTheIniAndTheEngineAndComeBackAfterARestart()
        {
            string data = ToMenu();
            // The final one-second wait gives the change time to be written to Settings.ini before
            // the file is read.
            Play.Run(Buttons + "Button_Settings", "type " + M + "masterSlider 0.8", "type " + M + "musicSlider 0.3", "type " + M + "sfxSlider 0.2",
                "type " + M + "camSpeedSlider 0.5", "choose " + M + "qualityDropdown 2", "choose " + M + "resolutionsDropdown 1", "choose " + M + "windowDropdown 2",
                "choose " + M + "frameRateDropdown 2", "choose " + M + "corpsePersistenceDropdown 4", "click " + M + "vsyncToggle",
                "click " + M + "destructionPhysicsToggle", "click " + M + "camBorderMovement", "click " + M + "cursorLock", "wait 1");
            // Kept to compare, character for character, with the panel after a new boot.
            string chosen = Play.Run("show " + M.TrimEnd('/'));

            string ini = File.ReadAllText(Path.Combine(data, "Settings.ini"));
            // The test expects each choice as a stored value, e.g. corpse persistence choice 4 as
            // 300, resolution choice 1 as 1600 by 900, and frame-rate choice 2 as 120.
            foreach (string line in new[] { "MasterVolume=0.8", "MusicVolume=0.3", "SFXVolume=0.2", "Quality=2", "Fullscreen=False", "Windowed=True",
                "Width=1600", "Height=900", "FrameRate=120", "Vsync=False", "DestructionPhysics=False", "CameraSpeed=0.5", "EdgeScroling=False",
                "CursorLock=True", "CorpsePersistence=300" })
            {
                Assert.Contains(line, ini);
            }
            // Checks that the engine took the values too, not just the file: vsync off reads as
            // vSyncCount 0, and cursor lock as Confined.
            Assert.Equal((2, 1600, FullScreenMode.Windowed, 120, 0, CursorLockMode.Confined),
                (QualitySettings.GetQualityLevel(), Screen.width, Screen.fullScreenMode, Application.targetFrameRate, QualitySettings.vSyncCount, Cursor.lockState));

            // Play.Start resets the game's non-readonly static fields to their load-time values,
            // so what shows after this boot comes from the saved files.
            ToMenu(data);
            Assert.Equal(chosen, Play.Run(Buttons + "Button_Settings", "show " + M.TrimEnd('/')));
            Assert.Contains("windowDropdown/Label : \"Windowed\"", chosen);
        }

        [Fact]
        public void AReboundKeyIsShownSavedUsedAndResetToTheDefault()
        {
            string data = ToMenu();
            Play.Run(Buttons + "Button_Settings", "click " + M + "Button_KeyBindings", "click " + K + "CamMove_Up", "key I", "wait 1");
            Assert.Contains("CamMove_Up/keyText : \"I\"", Play.Run("show " + K + "CamMove_Up"));
            Assert.Contains("CamMove_Up=I", File.ReadAllText(Path.Combine(data, "KeyBindings.ini")));

            Play.Start(data);
            Play.Run("wait 6");
            Vector3 before = CameraController.instance.transform.position;
            // Holding the new key for a second must move the camera rig, which needs the saved
            // binding loaded at boot.
            Play.Run("hold I", "wait 1", "release I");
            Assert.NotEqual(before, CameraController.instance.transform.position);

            ToMenu(data);
            // Reset is expected to bring back W both on screen and in KeyBindings.ini.
            Play.Run(Buttons + "Button_Settings", "click " + M + "Button_KeyBindings", "click " + K + "Button_Reset", "wait 1");
            Assert.Contains("CamMove_Up/keyText : \"W\"", Play.Run("show " + K + "CamMove_Up"));
            Assert.Contains("CamMove_Up=W", File.ReadAllText(Path.Combine(data, "KeyBindings.ini")));
        }

        [Fact]
        public void TheSecondLanguageShowsAtOnceAndStaysForTheNextStart()
        {
            string data = ToMenu();
            // Looked up by name, so the dropdown index follows the list's order.
            int de = LocalizationManager.instance.Localizations.FindIndex(l => l.name == "Lang_DE");
            // The settings file is written half a second after a change.
            Play.Run(Buttons + "Button_Settings", "choose " + M + "languagesDropdown " + de, "wait 1");
            string shown = Play.Run("show " + M.TrimEnd('/'));
            Assert.Contains("Title : \"Einstellungen\"", shown);
            Assert.Contains("qualityDropdown/Label : \"Hoch\"", shown);

            ToMenu(data);
            Assert.Contains("Button_Settings/Label : \"Einstellungen\"", Play.Run("show Canvas/MainMenu"));
            Assert.Contains("title : \"Holzfäller\"", Play.Run(Buttons + "Button_Library", "show Canvas/Library/panel/Cards", "click Canvas/Library/panel/Button_Back"));
            // Play.Log holds the console output since the last Start, so any missing translation
            // reported during this boot fails the check.
            Assert.DoesNotContain("Translation not found", Play.Log);
            Assert.Contains("languagesDropdown : choice=" + de, Play.Run(Buttons + "Button_Settings", "show " + M.TrimEnd('/')));
        }
    }
}
