/*
 * Plays the game end to end through Play's text commands (starts, clicks, keys, waits, chat
 * messages and "show" dumps of the object tree) and checks the dumped text together with live game
 * singletons. ToMap starts the game on a new temporary data folder with chosen prefs, then hands
 * over to ToMission, which leaves the running battle through its pause menu and picks a map in
 * mission selection. Until polls a condition between steps until it holds or its tries run out.
 * The tutorial test instead starts with no folder, and the Map6 test calls ToMission a second time
 * to go on to Map8.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Chaos mode with the chat vote, caravans, weather and night, the tutorial map and
    /// the maps with their own scripts.
    /// </summary>
    public class ChaosTests
    {
        /// <summary>
        /// Path prefix of the mission selection panel; ToMission joins it with MapList, ChaosToggle
        /// and Button_Start.
        /// </summary>
        const string Mission = "Canvas/MissionSelection/panel/";

        /// <summary>
        /// Runs frames (in real time too, for the loading screen's waits) until the condition holds.
        /// </summary>
        static void Until(Func<bool> done, string step = "frames 1", int tries = 300)
        {
            // The condition is checked before each step, so a condition that already holds runs no
            // step at all; with the defaults there are up to 300 single frames.
            for (int i = 0; i < tries && !done(); i++)
            {
                // Only the default "frames 1" step sleeps, 10 ms a try or about 3 seconds over 300
                // tries, so real-time waits can finish; other steps run with no sleep.
                Thread.Sleep(step == "frames 1" ? 10 : 0);
                Play.Run(step);
            }
            // The last check makes running out of tries fail the test instead of letting it go on.
            Assert.True(done());
        }

        /// <summary>
        /// From a start with the given settings, through the tutorial's pause menu to mission
        /// selection, and into a map (with chaos mode when asked).
        /// </summary>
        static void ToMap(string map, bool chaos = false, string prefs = "")
        {
            // Every call makes its own new folder, so no save from an earlier test is in it.
            string data = Directory.CreateTempSubdirectory("citizens").FullName;
            // The prefs text is spliced inside the braces, so it must begin with a comma:
            // ",\"Twitch_VoteTime\":10" gives {"WelcomePanel":1,"Twitch_VoteTime":10}, and an
            // empty string leaves WelcomePanel alone.
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"WelcomePanel\":1" + prefs + "}");
            Play.Start(data);
            Play.Run("wait 6");
            ToMission(map, chaos);
        }

        /// <summary>
        /// From a battle through its pause menu and mission selection into a map.
        /// </summary>
        static void ToMission(string map, bool chaos = false)
        {
            // Needs a battle with a pause menu, which is why the Map6 test can use it again to
            // move from one map to the next.
            Play.Run("key Escape", "click HUD/Pause/panel/pausePanel/Button_MainMenu");
            // The main menu comes only after the loading screen, so it is polled frame by frame
            // rather than waited for with a fixed time.
            Until(() => GameObject.Find("Canvas/MainMenu") != null);
            // The map is picked first; the chaos toggle and Start follow in that order.
            Play.Run("wait 1", "click Canvas/MainMenu/mainMenuButtons/Button_Play", "click " + Mission + "MapList/" + map);
            if (chaos)
            {
                Play.Run("click " + Mission + "ChaosToggle/toggle");
            }
            Play.Run("click " + Mission + "Button_Start");
            // != and == bind equally and from left to right, so this reads (MapScript exists) ==
            // (map is not Map1): Map1 must load without a MapScript object and every other map
            // with one, and the HUD timer must be there too.
            Until(() => GameObject.Find("HUD/Timer") != null && GameObject.Find("MapScript") != null == (map != "Map1"));
        }

        [Fact]
        public void ChaosCardsComeEachMinuteAndViewersVoteForThemAndJoinTheBattle()
        {
            // Chaos mode on Map1, with Twitch auto login and a 10-second vote time set in the
            // prefs.
            ToMap("Map1", true, ",\"Twitch_AutoLogin\":1,\"Twitch_VoteTime\":10");
            // A viewer's !join should put a unit carrying that viewer's name among the factory's
            // objects.
            Play.Run("wait 2", "twitch dora !join def");
            Assert.Contains("/nameText : \"dora\"", Play.Run("show Managers/ObjectFactory"));
            // Up to 70 one-second waits cover the first minute, when the chaos panel opens and
            // pauses the game.
            Until(() => GameObject.Find("HUD/Chaos/panel") != null, "wait 1", 70);
            Assert.True(GameStateManager.Instance.Paused);
            // Card 1 counts the votes for "1", card 0 for "2", card 2 for "3".
            int card = Regex.Match(Play.Run("show HUD/Chaos/panel"), "Card(\\d)/panel/text_title : \"Termites\"").Groups[1].Value[0] - '0';
            // The mapping from the comment above as a table: if Termites is Card0, the vote is
            // "!vote 2".
            string vote = "!vote " + new[] { 2, 1, 3 }[card];
            // anna votes twice and carl votes for another card (card 1 when the target is card 0,
            // otherwise card 0), so a count of 2 shows that a repeated vote from one viewer is not
            // added.
            Play.Run("twitch anna " + vote, "twitch bob " + vote, "twitch carl !vote " + (card == 0 ? 1 : 2), "twitch anna " + vote);
            Assert.Contains("Card" + card + "/panel/VotePanel/VotesAmount : \"2\"", Play.Run("show HUD/Chaos/panel"));
            // Fourteen seconds pass the 10-second vote; after that only the winning card's button
            // is live and the other two read button(off).
            Play.Run("wait 14");
            string cards = Play.Run("show HUD/Chaos/panel");
            Assert.Contains("Card" + card + "/panel/button : button\n", cards);
            Assert.Equal(2, Regex.Matches(cards, "button : button\\(off\\)").Count);
            // Picking the winner ends the pause, closes the panel and, with termites, leaves the
            // wood at 0.
            Play.Run("click HUD/Chaos/panel/Card" + card + "/panel/button", "wait 3");
            Assert.Null(GameObject.Find("HUD/Chaos/panel"));
            Assert.False(GameStateManager.Instance.Paused);
            Assert.Contains("Wood_res_name/text : \"0\"", Play.Run("show HUD/Resources"));
            // The next minute's plague slows the player's units for 30 seconds, shown with a countdown.
            Until(() => GameObject.Find("HUD/Chaos/panel") != null, "wait 1", 70);
            card = Regex.Match(Play.Run("show HUD/Chaos/panel"), "Card(\\d)/panel/text_title : \"Plague\"").Groups[1].Value[0] - '0';
            // Only anna votes this time, so the plague card wins on its own.
            Play.Run("twitch anna !vote " + new[] { 2, 1, 3 }[card], "wait 14", "click HUD/Chaos/panel/Card" + card + "/panel/button", "wait 3");
            // Three seconds after the pick the countdown reads 0:2x of its 30 seconds; 32 seconds
            // later it reads 0:00.
            Assert.Matches("ChaosEffect\\(Clone\\)/timer : \"0:2\\d\"", Play.Run("show HUD/ChaosEffects"));
            Assert.Matches("ChaosEffect\\(Clone\\)/timer : \"0:00\"", Play.Run("wait 32", "show HUD/ChaosEffects"));
        }

        [Fact]
        public void CaravansFollowTheirRoadToTheMarketAndPayThere()
        {
            ToMap("Map8");
            // Up to 60 one-second waits for the arrival line while the caravan travels.
            Until(() => Play.Run("show GameLog").Contains("The caravan has arrived."), "wait 1", 60);
            string log = Play.Run("show GameLog");
            // The appearance and arrival lines must be next to each other in the log, and the
            // arrival pays 100 gold.
            Assert.Contains("A caravan has appeared.</color>\n<color=green>The caravan has arrived. 100<sprite name=Gold_res_name>", log);
        }

        [Fact]
        public void WeatherChangesAfterItsTimeWithItsCardsAndTorchesBurnAtNight()
        {
            ToMap("Map8");
            // Comparing the badge before and after a 2-second wait shows that the weather timer
            // counts.
            string badge = Play.Run("show HUD/Weather/timer");
            Assert.NotEqual(badge, Play.Run("wait 2", "show HUD/Weather/timer"));
            // The info box exists only while the badge is hovered; the starting weather is Clear.
            Assert.Contains("\"Clear\"", Play.Run("hover HUD/Weather", "show HUD/InfoBox", "unhover HUD/Weather"));
            // No torch lights at the start; after 70 seconds night has come and they are there.
            Assert.DoesNotContain("Torches/Light", Play.Run("show MapScript"));
            Play.Run("wait 70");
            Assert.Contains("Torches/Light", Play.Run("show MapScript"));
            // Up to 240 one-second waits for the thunderstorm; it must bring the Storm card, its
            // own icon in the HUD and a new timer between 1 and 4 minutes.
            Until(() => WeatherController.Instance.CurrentProfile.Id == "weather_name_thunderStorm", "wait 1", 240);
            Assert.Contains("\"Thunderstorm\"", Play.Run("hover HUD/Weather", "show HUD/InfoBox"));
            Assert.True(CardsManager.instance.HasActiveCard("Storm_card"));
            Assert.Equal(WeatherController.Instance.CurrentProfile.Icon, GameObject.Find("HUD/Weather/icon").GetComponent<UnityEngine.UI.Image>().sprite);
            Assert.Matches("timer : \"[1-4]:\\d\\d\"", Play.Run("show HUD/Weather/timer"));
        }

        [Fact]
        public void TutorialSetsItsDeckTalksAndSendsItsRaidsAsScripted()
        {
            // With no data folder the start opens the tutorial and its dialog.
            Play.Start();
            // "frames 5" is not the default step, so every try runs five frames without sleeping,
            // up to 200 tries.
            Until(() => Play.Run("show").Contains("Dialog/panel/text_Name_Left : \"Galahad\""), "frames 5", 200);
            Assert.Equal("Tank_Hero", CardsManager.instance.ActiveDeck.Hero.ID);
            // The tutorial sets its own hero and two cards as the active deck.
            Assert.Equal(new[] { "LumberjackT1_card", "StonecutterT1_card" }, CardsManager.instance.ActiveDeck.Cards.Select(c => c.ID));
            // The text between the dump's quotes is what has been typed so far.
            string typed = Regex.Match(Play.Run("show Dialog/panel/text_Dialog"), "\"(.*)\"").Groups[1].Value;
            // xUnit takes the expected start first, so this asserts that the full sentence starts
            // with the typed text; the NotEqual then shows that typing is still going on.
            Assert.StartsWith(typed, "So this is the town we must hold.");
            Assert.NotEqual("So this is the town we must hold.", typed);
            Assert.Equal("Speakers\nSpeakers/Camera\nSpeakers/Tank_Hero\n", Play.Run("show Speakers"));
            // Space moves to the next line, spoken by the Captain, and the speaker shown with the
            // camera changes from the hero to the swordsmen.
            Assert.Contains("Captain", Play.Run("key Space", "wait 0.3", "show Dialog/panel/text_Name_Left"));
            Assert.Equal("Speakers\nSpeakers/Camera\nSpeakers/Swordsmen\n", Play.Run("show Speakers"));
            // Read once and used below through its raid flags, its wood placement and its
            // woodcutter flag.
            var tutorial = UnityEngine.Object.FindObjectOfType<TutorialScript>();
            BattlePlayer ai = NewBattlefield.Instance.GetAiBattlePlayer();
            // After the welcome panel closes, the hero is selected and a right click is made at 0,
            // 17.
            Play.Run("wait 30", "click HUD/Welcome/panel/Button_Close", "click HUD/Hero", "wait 0.5", "clickat 0 17 right");
            Until(() => tutorial.FirstGoblinRaid, "wait 1", 30);
            // The first raid brings five goblin scouts to the AI player.
            Assert.Equal(5, ai.OwnedFlags.Count(f => f.Id == "Goblin_Scout_enemy"));
            // The end of the raid and the end of its pause are waited for together.
            Until(() => tutorial.GoblinRaidFinished && !GameStateManager.Instance.Paused, "wait 1", 120);
            Play.Run("click HUD/FateDraw/fateButton", "wait 3");
            // Card positions in the draw vary, so the Lumberjack's index is parsed from the dump
            // by subtracting '0' from its digit.
            int card = Regex.Match(Play.Run("show HUD/FateDraw/panel"), "Card(\\d)/title : \"Lumberjack\"").Groups[1].Value[0] - '0';
            Play.Run("click HUD/FateDraw/panel/Card" + card, "wait 3");
            // Choosing it brings the camera to within 0.1 units of the wood placement.
            Assert.True(Vector3.Distance(tutorial.WoodPlacement.transform.position, CameraController.instance.transform.position) < 0.1f);
            Play.Run("click HUD/FateDraw/fateButton", "wait 3", "click HUD/FateDraw/panel/Card0", "wait 3");
            // Action0 is chosen on the Wood slot and Action1 on the Stone slot.
            Play.Run("click Slots/Wood", "click ActionCanvas/panel/Action0", "wait 3", "click Slots/Stone", "click ActionCanvas/panel/Action1");
            Until(() => tutorial.SecondGoblinRaid, "wait 1", 40);
            // By the second raid the AI owns 7 flags and the deck has gained the arrow tower.
            Assert.Equal(7, ai.OwnedFlags.Count);
            Assert.Contains("ArrowTowerT1_card", CardsManager.instance.ActiveDeck.Cards.Select(c => c.ID));
            // The goblins burn the lumberjack; building it again does not call a second raid.
            Flag lumberjack = BuildingsManager.instance.CurrentBuildingsScripts.First(b => b.ID == "LumberjackT1").BuildingFlag;
            // One hit of 1,000,000 StandardEnemy damage stands for the goblins burning the
            // lumberjack.
            lumberjack.TakeDamage(1000000, null, DataManager.Instance.GetDamageType("StandardEnemy"));
            // After 16 seconds the same action on the Wood slot builds it again.
            Play.Run("wait 16", "click Slots/Wood", "click ActionCanvas/panel/Action0", "wait 1");
            // Exactly one lumberjack stands and no dialog is open, so building it again started no
            // second raid.
            Assert.True(tutorial.HasWoodcutter && BuildingsManager.instance.CurrentBuildingsScripts.Count(b => b.ID == "LumberjackT1") == 1);
            Assert.DoesNotContain("Dialog/panel", Play.Run("show Dialog"));
        }

        [Fact]
        public void Map6RaidsEachMinuteAndItsTowerGivesFateAndMap8RollsFateEveryThirdMinute()
        {
            ToMap("Map6");
            BattlePlayer ai = NewBattlefield.Instance.GetAiBattlePlayer();
            int Spearmen() => ai.OwnedFlags.Count(f => f.Id == "Barb_Spearman_enemy");
            // Within five seconds the map holds one spearman and the barbarian arrow tower.
            Until(() => Spearmen() == 1 && ai.OwnedFlags.Any(f => f.Id == "Unit_BarbArrowTowerT1"), "wait 1", 5);
            // At 1:02 the raid of the second minute has added one spearman.
            Until(() => Clock.Instance.CurrentMinute == 1 && Clock.Instance.CurrentSecond == 2, "wait 1", 70);
            Assert.Equal(2, Spearmen());
            FateManager fate = FateManager.instance;
            // fateLevels is private, so reflection reads it; the cast expects a List<int>.
            var levels = (System.Collections.Generic.List<int>)typeof(FateManager).GetField("fateLevels", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fate);
            // Fate already spent on levels is added back, so gains count across level-ups: levels
            // [100, 150], currentLevel 1 and 30 points give 130.
            int Earned() => fate.FatePoints + levels.Take(fate.currentLevel).Sum();
            int before = Earned();
            // Snapshot taken so that the new raiders below can be told apart from the earlier
            // ones.
            var raiders = ai.OwnedFlags.ToList();
            Play.Run("click HUD/Hero", "wait 0.5", "click MapScript/TowerSlot/Placement/BarbArrowTowerT1 right");
            // Up to 60 waits until no AI flag is the tower.
            Until(() => ai.OwnedFlags.All(f => f.Id != "Unit_BarbArrowTowerT1"), "wait 1", 60);
            Play.Run("wait 2");
            // Destroying the tower sends five new spearmen to within 15 units of (30, 0, 25).
            Assert.Equal(5, ai.OwnedFlags.Count(f => f.Id == "Barb_Spearman_enemy" && !raiders.Contains(f) && Vector3.Distance(f.transform.position, new Vector3(30, 0, 25)) < 15));
            // Destroying the tower also earns between 200 and 260 fate.
            Assert.InRange(Earned() - before, 200, 260);

            // Goes from the Map6 battle straight into Map8 without a restart; the fate manager is
            // read again after the change.
            ToMission("Map8");
            fate = FateManager.instance;
            // Rolls still owed: the cards to unlock minus the levels already drawn.
            int Rolls() => fate.CardsToUnlock - fate.currentLevel;
            Play.Run("wait 2");
            Assert.Equal(1, Rolls());
            // No roll is added before 2:59, and one more comes within the next 3 seconds.
            Until(() => Clock.Instance.CurrentMinute == 2 && Clock.Instance.CurrentSecond == 59, "wait 1", 190);
            Assert.Equal(1, Rolls());
            Play.Run("wait 3");
            Assert.Equal(2, Rolls());
        }
    }
}
