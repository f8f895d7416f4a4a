/*
 * Drives the game through Play's scripted commands (clicks, hovers, typing, key presses, waits and
 * "show" dumps of the UI tree) and checks both the dumped text and the managers' state. Each test
 * calls ToMenu, which starts the game and goes through the tutorial's pause menu to the main menu,
 * and then enters a map through mission selection. Until pumps single frames with real sleeps
 * between them, for steps such as scene loading that finish in wall-clock time. The path constants
 * build the command strings: Act plus an index names one button of the action panel for the
 * selected object.
 */
using System;
using System.Linq;
using System.Threading;
using Host.Content;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Mission selection to the battle map and its HUD; the map start; buildings and their
    /// actions; recruiting at the barracks.
    /// </summary>
    public class BattleBuildTests
    {
        /// <summary>
        /// Menu and Pause already carry the "click " verb, while M is a bare path prefix so that it
        /// can follow click, hover or show.
        /// </summary>
        const string Menu = "click Canvas/MainMenu/mainMenuButtons/", M = "Canvas/MissionSelection/panel/";
        /// <summary>
        /// Act plus a number gives one action button, so Act + "5" is "ActionCanvas/panel/Action5".
        /// Hall is the town hall instance that the map places at its start.
        /// </summary>
        const string Pause = "click HUD/Pause/panel/pausePanel/", Act = "ActionCanvas/panel/Action", Hall = "Slots/Townhall/Placement/Townhall(Clone)";

        /// <summary>
        /// Runs frames at wall-clock pace until the condition holds (the loading screen awaits in
        /// real time).
        /// </summary>
        static void Until(Func<bool> done)
        {
            // There are at most 400 rounds of 20 ms sleep plus one frame, so a condition gets
            // roughly 8 s of wall-clock time or more. Checking the condition once more after the
            // loop turns a timeout into an assertion failure rather than a silent pass.
            for (int i = 0; i < 400 && !done(); i++)
            {
                Thread.Sleep(20);
                Play.Run("frames 1");
            }
            Assert.True(done());
        }

        /// <summary>
        /// A first start plays the tutorial; its pause menu leads to the main menu.
        /// </summary>
        static void ToMenu()
        {
            Play.Start();
            // The 6 s wait lets the first start's tutorial scene come up before Escape opens its
            // pause menu.
            Play.Run("wait 6", "key Escape", Pause + "Button_MainMenu");
            Until(() => GameObject.Find("Canvas/MainMenu") != null);
            // The extra second lets the menu settle before the next click.
            Play.Run("wait 1");
        }

        /// <summary>
        /// Mission selection with the given clicks, then the start; returns once the map's HUD is up.
        /// </summary>
        static void ToBattle(params string[] clicks)
        {
            Play.Run(Menu + "Button_Play");
            Play.Run(clicks);
            Play.Run("click " + M + "Button_Start");
            // The welcome panel is taken as the sign that the loaded map and its HUD are ready.
            Until(() => GameObject.Find("HUD/Welcome") != null);
            Play.Run("wait 1");
        }

        static int Amount(Resource resource) => ResourcesManager.instance.GetPlayerResourceAmount(resource);

        /// <summary>
        /// Gives null when the slot holds no building, which the Assert.Null checks rely on.
        /// </summary>
        static Building Built(string slot) => BuildingsManager.instance.GetBuildingSlot(slot).Building;

        [Fact]
        public void MissionSelectionStartsTheChosenMapThatThePauseMenuRestartsOrLeaves()
        {
            ToMenu();
            // Map2 is locked. Clicking it leaves the selection on the first map, which is why the
            // active scene below is Map1.
            string screen = Play.Run(Menu + "Button_Play", "hover " + M + "MapList/Map2", "click " + M + "MapList/Map2", "show " + M);
            Assert.Contains("MapList/Map2 : button(off)", screen);
            Assert.Contains("MapList/Map2/descriptionText : \"Complete Green Valley to unlock.\"", screen);
            Assert.Contains("Info/map_Title : \"Green Valley\"", screen);
            // These clicks turn on the first modifier and chaos mode and pick a deck before the
            // Info panel is dumped.
            string info = Play.Run("click " + M + "Modificators/Mod0/panel/toggle", "click " + M + "ChaosToggle/toggle", "click " + M + "Decks/MissionDeck(Clone)", "show " + M + "Info");
            Assert.Contains("mod_DifficultyLevelText : \"Difficulty  <b>Horde  +  <color=#B33F1E>Chaos mode\"", info);
            Assert.Contains("Gold per minute: 150", info);

            Play.Run("click " + M + "Button_Start");
            Until(() => GameObject.Find("Canvas/Loading") != null);
            // The loading tip is one of two texts, so the pattern accepts either.
            Assert.Matches("tipText : \"(Build a lumberjack near the forest.|Heroes level up by fighting.)\"", Play.Run("show Canvas/Loading"));
            Until(() => GameObject.Find("HUD/Welcome") != null);
            Assert.Equal("Map1", SceneManager.GetActiveScene().name);
            // The UI scene is loaded next to the map scene, and the check at the end shows that it
            // is unloaded again on the main menu.
            Assert.True(SceneManager.GetSceneByName("UI SCENE").isLoaded);
            Assert.Equal("Horde", NightmareModeManager.instance.Mode.ID);
            Assert.True(ChaosModeManager.instance.IsOn);

            // Restart: the same map again, without what was built; main menu: back to the menu.
            Play.Run("click HUD/Welcome/panel/Button_Close", "wait 1", "click Slots/Wood", "click " + Act + "0", "wait 1");
            Assert.NotNull(Built("Wood"));
            Play.Run("key Escape", Pause + "Button_Restart");
            Until(() => GameObject.Find("Canvas/Loading") != null);
            // After a restart the slot visuals and the town hall take frames to appear, so the
            // test waits for both before reading the slot.
            Until(() => GameObject.Find("Slots/Wood/Visual") != null && GameObject.Find(Hall) != null);
            Assert.Null(Built("Wood"));
            Play.Run("wait 1", "key Escape", Pause + "Button_MainMenu");
            Until(() => GameObject.Find("Canvas/MainMenu") != null);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.False(SceneManager.GetSceneByName("UI SCENE").isLoaded);
        }

        [Fact]
        public void MapStartKeepsGoldAndAppliesStartingResourcesBuildingsCardsAndHero()
        {
            ToMenu();
            // The promo code and the level-1 tech upgrade are what bring the starting gold to the
            // 800 checked below.
            Play.Run("type Canvas/PromoCodes/inputField WELCOME1000", "click Canvas/PromoCodes/Button_Confirm");
            Play.Run(Menu + "Button_TechTree", "click Canvas/TechTree/panel/Upgrades/TechTree_Lv1/upgradeButton", "click Canvas/TechTree/panel/Button_Back");
            ToBattle();
            string hud = Play.Run("show HUD");
            Assert.Contains("Gold_res_name/text : \"800\"", hud);
            Assert.Contains("Wood_res_name/text : \"400\"", hud);
            Assert.Contains("Stone_res_name/text : \"300\"", hud);
            Assert.Contains("HUD/Welcome/panel/text_title : \"Welcome\"", hud);
            // The map stays paused while the welcome panel is open.
            Assert.True(GameStateManager.Instance.Paused);
            Assert.NotNull(GameObject.Find(Hall));
            // The active cards are compared in order, not as a set.
            Assert.Equal(new[] { "LumberjackT1_card", "StonecutterT1_card", "SwordsmenBarracksT1_card", "WoodBoost_card" }, CardsManager.instance.GetActiveCards.Select(c => c.ID));
            Assert.Contains("LumberjackT1_0", BuildingsManager.instance.AvailableBuildings);
            Assert.Equal(("Tank_Hero", 4000f), (UnitsManager.instance.HeroFlag.UnitStats.ID, UnitsManager.instance.HeroFlag.Health));
            Assert.DoesNotContain("badly hurt", Play.Run("show GameLog"));

            // A restart resets the spent wood and keeps the gold; the welcome panel stays closed.
            Play.Run("click HUD/Welcome/panel/Button_Close", "wait 1", "click Slots/Wood", "click " + Act + "0", "wait 1");
            // Building the lumberjack took wood from 400 to 250, a cost of 150.
            Assert.Equal(250, Amount(Assets.Wood));
            Play.Run("key Escape", Pause + "Button_Restart");
            Until(() => GameObject.Find("Canvas/Loading") != null);
            Until(() => GameObject.Find("HUD/Welcome") != null);
            Play.Run("wait 2");
            // After the restart the wood is back to 400, but the gold stays at 800, so the spent
            // gold is not part of what a restart resets.
            Assert.Equal(400, Amount(Assets.Wood));
            Assert.Equal(800, Amount(Assets.Gold));
            // The dump of HUD/Welcome has no panel child, so the welcome is not shown again and,
            // as the next check confirms, the game is not paused.
            Assert.DoesNotContain("HUD/Welcome/panel", Play.Run("show HUD/Welcome"));
            Assert.False(GameStateManager.Instance.Paused);
        }

        [Fact]
        public void BuildingsAreBuiltUpgradedRepairedAndDemolishedAndTheirActionsRun()
        {
            ToMenu();
            Play.NewDeck("Lumberjack", "Warehouse", "Arrow Tower", "Archery Range", "Gate", "Supply Wagon");
            // The index [1] picks the second mission deck, the one just made by NewDeck.
            ToBattle("click " + M + "Decks/MissionDeck(Clone)[1]");
            Play.Run("click HUD/Welcome/panel/Button_Close", "wait 1");
            Assert.Equal((1200, 900), (Amount(Assets.Wood), Amount(Assets.Stone)));

            // Build on empty slots (a build action tells what it builds): a tower, an archery range
            // and a gate; the town hall's market trade and add-on.
            string info = Play.Run("click Slots/Barracks", "hover " + Act + "5", "show HUD/InfoBox", "unhover " + Act + "5");
            Assert.Contains("Shoots arrows at enemies in reach; archers can man it.", info);
            // Act5 on the Barracks slot builds the arrow tower, Act4 on FarmTwo the archery range,
            // and Act7 on TowerTwo the gate. The 1.5 s wait covers their construction.
            Play.Run("click " + Act + "5", "click Slots/FarmTwo", "click " + Act + "4", "click Slots/TowerTwo", "click " + Act + "7", "wait 1.5");
            // On the town hall, Act6 is the market trade and Act5 the Watchtower add-on. Once the
            // add-on is built, Act5 no longer appears among the hall's actions.
            Play.Run("click " + Hall, "click " + Act + "6", "click " + Act + "5");
            Assert.Equal((550, 500, 50), (Amount(Assets.Wood), Amount(Assets.Stone), Amount(Assets.Gold)));
            Assert.Contains("Gold_res_name/text : \"50\"", Play.Run("show HUD/Resources"));
            Assert.Contains(Hall + "/Watchtower/Visual", Play.Run("show " + Hall));
            Assert.DoesNotContain(Act + "5", Play.Run("click " + Hall, "show ActionCanvas"));

            // Archers from the range go into the tower and come out; then no gold is left for more:
            // the button says so and takes nothing.
            const string Range = "Slots/FarmTwo/Placement/ArcheryRangeT1(Clone)", Tower = "Slots/Barracks/Placement/ArrowTowerT1(Clone)";
            // A right click at (16, -6) sets the range's rally point, Act3 recruits archers, and
            // the 6 s wait lets the squad come out.
            Play.Run("click " + Range, "clickat 16 -6 right", "click " + Act + "3", "wait 6");
            Flag archers = NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags.Single(f => f.UnitStats.ID == "Archers");
            // The archers are selected by clicking their current ground position, and a right
            // click on the tower orders them in.
            Play.Run("clickat " + archers.transform.position.x + " " + archers.transform.position.z, "wait 0.5", "click " + Tower + " right");
            Until(() => archers.Garrison != null);
            // A manned tower offers Act4 to let the garrison out, and using it clears
            // archers.Garrison at once.
            Assert.Contains(Act + "4", Play.Run("click " + Tower, "show ActionCanvas"));
            Play.Run("click " + Act + "4");
            Assert.Null(archers.Garrison);
            // The archers used up the last gold, so the next recruit at the range is refused with
            // an empty queue and no cost.
            Assert.Equal(0, Amount(Assets.Gold));
            info = Play.Run("click " + Range, "wait 0.5", "hover " + Act + "3", "show HUD/InfoBox", "unhover " + Act + "3");
            Assert.Contains("Not enough resources", info);
            Play.Run("click " + Act + "3");
            Assert.Empty(Built("FarmTwo").RecruitmentQueue.Recruitments);

            // A gate opens and closes its barrier.
            const string Gate = "Slots/TowerTwo/Placement/GateT1(Clone)";
            // Act3 toggles the gate. The first press removes the Barrier child from the dump and
            // the second brings it back.
            Assert.DoesNotContain("/Barrier", Play.Run("click " + Gate, "click " + Act + "3", "show " + Gate));
            Assert.Contains("/Barrier", Play.Run("click " + Act + "3", "show " + Gate));

            // A lumberjack: its building UI shows production; upgraded to level 2.
            Play.Run("click Slots/Farm", "click " + Act + "0", "wait 1.5");
            Building lumberjack = Built("Farm");
            Assert.Contains("/BuildingUI/productionBar", Play.Run("show Player"));
            Play.Run("click Slots/Farm/Placement/LumberjackT1(Clone)", "click " + Act + "0", "wait 1");
            // Level counts from 0, so 1 here is the second level the comment calls level 2. The
            // upgrade leaves wood at 300 and stone at 400.
            Assert.Equal((1, 300, 400), (lumberjack.Level, Amount(Assets.Wood), Amount(Assets.Stone)));

            // A warehouse raises the flag capacity; the unlimited main storage stays so, and the
            // lumberjack's next production (level 2: 40 wood) is added and shown.
            Play.Run("click Slots/Stone", "click " + Act + "6", "wait 9");
            // The unlimited main storage reports int.MaxValue as its capacity.
            Assert.Equal((107, int.MaxValue), (ResourcesManager.instance.GetCapacity(ResourceStorage.Flags), ResourcesManager.instance.GetCapacity(ResourceStorage.Main)));
            // Wood was 300 before this step. The 190 after it combines the warehouse's cost with
            // the lumberjack's level-2 production within the 9 s wait.
            Assert.Equal((190, 250), (Amount(Assets.Wood), Amount(Assets.Stone)));
            Assert.Contains("Wood_res_name/text : \"190\"", Play.Run("show HUD/Resources"));

            // Demolish: half of the last level's cost comes back.
            Play.Run("click Slots/Farm/Placement/LumberjackT1(Clone)", "click " + Act + "2");
            // The refund arrives over frames, so the test waits for stone to go from 250 to 300;
            // wood goes from 190 to 240, a return of 50 each.
            Until(() => Amount(Assets.Stone) == 300);
            Assert.Equal(240, Amount(Assets.Wood));
            Assert.Null(Built("Farm"));

            // Damage: repair waits until no enemy hit it for 5 s, then costs the missing share (10%).
            const string Store = "Slots/Stone/Placement/WarehouseT1(Clone)";
            Flag store = Built("Stone").BuildingFlag;
            // Damage with null attacker arguments still counts as a recent enemy hit, which blocks
            // the repair button until 5 s have passed.
            store.TakeDamage(500, null, null);
            info = Play.Run("click " + Store, "hover " + Act + "1", "show HUD/InfoBox", "unhover " + Act + "1");
            Assert.Contains("Enemies nearby", info);
            Play.Run("wait 5", "click " + Store, "click " + Act + "1", "wait 5");
            // The repair took 15 wood and 15 stone (240 to 225, 300 to 285) and restored full
            // health.
            Assert.Equal((225, 285), (Amount(Assets.Wood), Amount(Assets.Stone)));
            Assert.Equal(store.AllMaxHealth, store.Health);
        }

        [Fact]
        public void BarracksRecruitsIntoTheQueueCancelsAndRefusesWithoutFlagCapacity()
        {
            ToMenu();
            Play.Run("type Canvas/PromoCodes/inputField WELCOME1000", "click Canvas/PromoCodes/Button_Confirm");
            ToBattle();
            // Act3 on the empty Barracks slot builds the swordsmen barracks. Without a warehouse
            // the flag capacity is 7.
            Play.Run("click HUD/Welcome/panel/Button_Close", "click Slots/Barracks", "click " + Act + "3", "wait 1.5");
            const string Barracks = "Slots/Barracks/Placement/SwordsmenBarracksT1(Clone)";
            RecruitmentQueue queue = Built("Barracks").RecruitmentQueue;
            Assert.Equal(7, ResourcesManager.instance.GetCapacity(ResourceStorage.Flags));

            // Two recruits queued, the last one cancelled: its gold comes back.
            Play.Run("click " + Barracks, "clickat 4 -2 right", "click " + Act + "3", "wait 0.3", "click " + Act + "3");
            Assert.Equal((2, 920), (queue.Recruitments.Count, Amount(Assets.Gold)));
            Assert.Contains(Act + "3/timer_Tex : \"2\"", Play.Run("show ActionCanvas"));
            // Right-clicking the recruit button cancels the last queued recruit, which returns 40
            // gold (920 to 960).
            Play.Run("click " + Act + "3 right");
            Assert.Equal((1, 960), (queue.Recruitments.Count, Amount(Assets.Gold)));

            // The squad waits its recruitment time, takes a flag and walks to the waypoint.
            Play.Run("wait 4");
            Assert.Single(queue.Recruitments);
            Play.Run("wait 1.5");
            Assert.Empty(queue.Recruitments);
            Assert.Equal(1, Amount(Assets.Flag));
            Play.Run("wait 8");
            Flag squad = NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags.Single(f => f.UnitStats.ID == "Swordsmen");
            // The squad reaches within 3 units of the waypoint set by the earlier right click.
            Assert.True(Vector3.Distance(squad.transform.position, new Vector3(4, 0, -2)) < 3);

            // Six more fill the seven flags; then the button refuses.
            for (int i = 0; i < 6; i++)
            {
                Play.Run("click " + Barracks, "click " + Act + "3", "wait 0.3");
            }
            // The 32 s wait lets all six queued squads finish, so every one of the seven flags is
            // taken.
            Play.Run("wait 32");
            Assert.Equal(7, Amount(Assets.Flag));
            int gold = Amount(Assets.Gold);
            // With every flag taken, hovering shows the refusal, and the click after it adds
            // nothing to the queue and leaves the gold unchanged.
            string info = Play.Run("click " + Barracks, "wait 0.5", "hover " + Act + "3", "show HUD/InfoBox", "unhover " + Act + "3", "click " + Act + "3");
            Assert.Contains("No free flag", info);
            Assert.Equal((0, gold), (queue.Recruitments.Count, Amount(Assets.Gold)));
        }
    }
}
