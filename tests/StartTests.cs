using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A first start goes to the tutorial map with its HUD and writes the chosen language to
    /// the settings file; the pause menu leads to the menu.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartPlaysTheTutorialAndThePauseMenuLeadsToTheMainMenu()
        {
            string data = Play.Start();
            string tutorial = Play.Run("wait 6", "show");
            Assert.Contains("GameLanguage=Lang_EN", File.ReadAllText(Path.Combine(data, "Settings.ini")));
            Assert.Contains("Tutorial/Gates", tutorial);
            Assert.Contains("HUD/Pause", tutorial);
            Assert.Contains("Dialog/panel/text_Name_Left : \"Galahad\"", Play.Run("wait 4", "show Dialog"));
            int logged = Play.Log.Length;
            Play.Run("wait 30", "key Escape", "click HUD/Pause/panel/pausePanel/Button_MainMenu", "wait 3");
            string menu = Play.Run("show Canvas");
            Assert.DoesNotContain("Exception", Play.Log.Substring(logged));
            Assert.Contains("Canvas/MainMenu/goldText : \"0\"", menu);
            Assert.Contains("Canvas/MainMenu/gameVersion : \"Ver 1.0\"", menu);
            Assert.Contains("Canvas/Profiles/currentProfile : \"Profile: Main\"", menu);
        }
    }
}
