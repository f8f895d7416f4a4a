using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// J25-J29: chaos mode with the chat vote, caravans, weather and night, the tutorial map and
    /// the maps with their own scripts.
    /// </summary>
    public class ChaosTests
    {
        const string Mission = "Canvas/MissionSelection/panel/";

        /// <summary>
        /// Runs frames (in real time too, for the loading screen's waits) until the condition holds.
        /// </summary>
        static void Until(Func<bool> done, string step = "frames 1", int tries = 300)
        {
            for (int i = 0; i < tries && !done(); i++)
            {
                Thread.Sleep(step == "frames 1" ? 10 : 0);
                Play.Run(step);
            }
            Assert.True(done());
        }

        /// <summary>
        /// From a start with the given settings, through the tutorial's pause menu to mission
        /// selection, and into a map (with chaos mode when asked).
        /// </summary>
        static void ToMap(string map, bool chaos = false, string prefs = "")
        {
            string data = Directory.CreateTempSubdirectory("citizens").FullName;
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"WelcomePanel\":1" + prefs + "}");
            Play.Start(data);
            Play.Run("wait 6", "key Escape", "click HUD/Pause/panel/pausePanel/Button_MainMenu");
            Until(() => GameObject.Find("Canvas/MainMenu") != null);
            Play.Run("wait 1", "click Canvas/MainMenu/mainMenuButtons/Button_Play", "click " + Mission + "MapList/" + map);
            if (chaos)
            {
                Play.Run("click " + Mission + "ChaosToggle/toggle");
            }
            Play.Run("click " + Mission + "Button_Start");
            Until(() => GameObject.Find("HUD/Timer") != null && GameObject.Find("MapScript") != null == (map != "Map1"));
        }

        [Fact]
        public void ChaosCardsComeEachMinuteAndViewersVoteForThemAndJoinTheBattle()
        {
            ToMap("Map1", true, ",\"Twitch_AutoLogin\":1,\"Twitch_VoteTime\":10");
            Play.Run("wait 2", "twitch dora !join def");
            Assert.Contains("/nameText : \"dora\"", Play.Run("show Managers/ObjectFactory"));
            Until(() => GameObject.Find("HUD/Chaos/panel") != null, "wait 1", 70);
            Assert.True(GameStateManager.Instance.Paused);
            // Card 1 counts the votes for "1", card 0 for "2", card 2 for "3".
            int card = Regex.Match(Play.Run("show HUD/Chaos/panel"), "Card(\\d)/text_title : \"Termites\"").Groups[1].Value[0] - '0';
            string vote = "!vote " + new[] { 2, 1, 3 }[card];
            Play.Run("twitch anna " + vote, "twitch bob " + vote, "twitch carl !vote " + (card == 0 ? 1 : 2), "twitch anna " + vote);
            Assert.Contains("Card" + card + "/VotesAmount : \"2\"", Play.Run("show HUD/Chaos/panel"));
            Play.Run("wait 11");
            string cards = Play.Run("show HUD/Chaos/panel");
            Assert.Contains("Card" + card + "/button : button\n", cards);
            Assert.Equal(2, Regex.Matches(cards, "button : button\\(off\\)").Count);
            Play.Run("click HUD/Chaos/panel/Card" + card + "/button", "wait 3");
            Assert.Null(GameObject.Find("HUD/Chaos/panel"));
            Assert.False(GameStateManager.Instance.Paused);
            Assert.Contains("Wood_res_name/text : \"0\"", Play.Run("show HUD/Resources"));
        }

        [Fact]
        public void CaravansFollowTheirRoadToTheMarketAndPayThere()
        {
            ToMap("Map8");
            Until(() => Play.Run("show GameLog").Contains("The caravan has arrived."), "wait 1", 60);
            string log = Play.Run("show GameLog");
            Assert.Contains("A caravan has appeared.</color>\n<color=green>The caravan has arrived. 100<sprite name=Gold_res_name>", log);
        }

        [Fact]
        public void WeatherChangesAfterItsTimeWithItsCardsAndTorchesBurnAtNight()
        {
            ToMap("Map8");
            string badge = Play.Run("show HUD/Weather/timer");
            Assert.NotEqual(badge, Play.Run("wait 2", "show HUD/Weather/timer"));
            Assert.Contains("\"Clear\"", Play.Run("hover HUD/Weather", "show HUD/InfoBox", "unhover HUD/Weather"));
            Assert.DoesNotContain("Torches/Light", Play.Run("show MapScript"));
            Play.Run("wait 70");
            Assert.Contains("Torches/Light", Play.Run("show MapScript"));
            Until(() => WeatherController.Instance.CurrentProfile.Id == "weather_name_thunderStorm", "wait 1", 240);
            Assert.Contains("\"Thunderstorm\"", Play.Run("hover HUD/Weather", "show HUD/InfoBox"));
            Assert.True(CardsManager.instance.HasActiveCard("Storm_card"));
            Assert.Matches("timer : \"[1-4]:\\d\\d\"", Play.Run("show HUD/Weather/timer"));
        }
    }
}
