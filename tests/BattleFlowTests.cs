using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Host.Content;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Steam;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Global skills, waves and their end, fate cards, game speed and pause, and the end
    /// of a battle with its statistics.
    /// </summary>
    public class BattleFlowTests
    {
        const string Skill = "HUD/GlobalSkills/Skill1/panel/", Fate = "HUD/FateDraw/", Pause = "HUD/Pause/panel/", Over = "HUD/GameOver/panel/";

        /// <summary>
        /// Runs frames until the condition holds; loading screens wait in real time.
        /// </summary>
        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 400 && !done(); i++)
            {
                Thread.Sleep(20);
                Play.Run("frames 1");
            }
            Assert.True(done());
        }

        static bool Shown(string path) => GameObject.Find(path) != null;

        static void ToMenu()
        {
            Play.Run("key Escape", "click " + Pause + "pausePanel/Button_MainMenu");
            Until(() => Shown("Canvas/MainMenu"));
            Play.Run("wait 1");
        }

        /// <summary>
        /// A start runs the tutorial; from its pause menu to the main menu, then mission selection
        /// with Map1 (and a mode slot) to the battle, whose welcome panel is closed.
        /// </summary>
        static string ToMap(string data = null, int mode = -1)
        {
            data = Play.Start(data);
            Play.Run("wait 6");
            ToMenu();
            const string M = "click Canvas/MissionSelection/panel/";
            Play.Run("click Canvas/MainMenu/mainMenuButtons/Button_Play", M + "MapList/Map1", mode < 0 ? "" : M + "Modificators/Mod" + mode + "/panel/toggle", M + "Button_Start");
            Until(() => Shown("HUD/Timer"));
            Play.Run("wait 1", Shown("HUD/Welcome/panel") ? "click HUD/Welcome/panel/Button_Close" : "");
            return data;
        }

        /// <summary>
        /// Map1 (and a mode slot) with the settings' cheats on (Delete held with End: resources,
        /// Home: fate points, PageUp: every enemy dies).
        /// </summary>
        static string CheatMap(int mode = -1)
        {
            string data = Directory.CreateTempSubdirectory("citizens").FullName;
            File.WriteAllText(Path.Combine(data, "Settings.ini"), "[MISC]\nCheats=True\n");
            return ToMap(data, mode);
        }

        static void Cheat(string key) => Play.Run("hold Delete", "key " + key, "release Delete");

        static string Text(string path) => Regex.Match(Play.Run("show " + path), "^[^\\n]* : \"([^\"]*)\"").Groups[1].Value;

        static string Button(string path) => Play.Run("show " + path).Split(" : ")[1].Trim();

        static int Mana => ResourcesManager.instance.GetPlayerResourceAmount("Mana_res_name");

        static List<Flag> Enemies => NewBattlefield.Instance.GetAiBattlePlayer().OwnedFlags.ToList();

        /// <summary>
        /// The Townhall teaches fire rain; without mana the skill cannot be chosen; with mana a ground
        /// click casts it there, takes the mana and starts the cooldown.
        /// </summary>
        [Fact]
        public void GlobalSkillCastsOnTheGroundForManaThenCoolsDown()
        {
            ToMap();
            Play.Run("click Slots/Townhall", "click ActionCanvas/panel/Action2");
            Assert.Equal(1, GlobalSkillsManager.instance.GetGlobalSkillLevel("GlobalSkill_FireRain"));
            Play.Run("click " + Skill + "button");
            Assert.Equal("button(off)", Button(Skill + "button"));
            Assert.Equal(RaycastManager.States.Normal, RaycastManager.Instance.State);

            Play.Run("wait 12");
            Assert.Equal(20, Mana);
            Play.Run("click " + Skill + "button", "clickat 0 25");
            Assert.True(Vector3.Distance(new Vector3(0, 0, 25), GameObject.Find("FireRain(Clone)").transform.position) < 0.01f);
            Assert.Equal(0, Mana);
            Assert.Equal("30.0s", Text(Skill + "cooldownText"));
            Play.Run("wait 12", "click " + Skill + "button");
            Assert.Equal(RaycastManager.States.Normal, RaycastManager.Instance.State);
            Play.Run("wait 35");
            Assert.Equal("", Text(Skill + "cooldownText"));
            Assert.Equal("button", Button(Skill + "button"));
        }

        /// <summary>
        /// A wave a minute from the enemy spawn points, the boss wave last and logged; the enemies
        /// go for the town until the Townhall falls, which is a defeat.
        /// </summary>
        [Fact]
        public void WavesSpawnEachMinuteWithTheBossLastUntilTheTownhallFalls()
        {
            ToMap();
            Flag hero = UnitsManager.instance.HeroFlag;
            var spawns = GameObject.Find("Enemy/SpawnArea").transform.Cast<Transform>().Select(t => t.position).ToList();
            var seen = new Dictionary<Flag, (int minute, Vector3 at)>();
            string log = "";
            bool targeted = false;
            while (!GameStateManager.Instance.IsGameEnded && Clock.Instance.CurrentMinute < 15)
            {
                Play.Run("wait 1");
                Enemies.Where(f => !seen.ContainsKey(f)).ToList().ForEach(f => seen[f] = (Clock.Instance.CurrentMinute, f.transform.position));
                // The hero alone can hold the waves off: it falls once the boss is on the field.
                if (hero != null && seen.Keys.Any(f => f.UnitStats.ID == "Rock_Troll_enemy"))
                {
                    hero.Die();
                }
                targeted |= Enemies.Any(f => f.ObjectTarget != null && (f.ObjectTarget.GetComponentInParent<Flag>()?.OwnerPlayer.OwnerCivilisation.IsPlayer == true
                    || f.ObjectTarget.GetComponentInParent<Building>()?.Owner.IsPlayer == true));
                log = Clock.Instance.GetTime() == "02:03" ? Text("GameLog/logText") : log;
            }
            Assert.All(seen.Values, s => Assert.Contains(spawns, p => Vector3.Distance(p, s.at) < 3));
            Assert.Equal(new[] { 0, 1, 2 }, seen.Values.Select(s => s.minute).Distinct().OrderBy(m => m));
            Assert.Equal(new[] { 2 }, seen.Where(s => s.Key.UnitStats.ID == "Rock_Troll_enemy").Select(s => s.Value.minute).Distinct());
            Assert.Contains("A mighty foe approaches!", log);
            Assert.True(targeted);
            Assert.DoesNotContain(NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags, f => f.UnitStats.ID == "Unit_Townhall");
            Assert.Equal("Defeat", Text("HUD/Victory/panel/victoryText"));
        }

        /// <summary>
        /// The endless mode slot: two base waves, then one more each minute; each endless wave uses
        /// the mode's boost cards and the battle never ends in victory. A fate draw with no deck cards
        /// left offers the endless cards, and the one picked applies.
        /// </summary>
        [Fact]
        public void EndlessModeAddsAWaveEachMinuteThatBoostsTheEnemies()
        {
            CheatMap(1);
            Assert.Equal(Assets.EndlessMode, NightmareModeManager.instance.Mode);
            Assert.Equal(2, EnemyWaveManager.Instance.Waves.Count);
            CardsManager.instance.ActiveDeck.Cards = new List<Card>();
            int active = CardsManager.instance.GetActiveCards.Count;
            Cheat("Home");
            Play.Run("click " + Fate + "fateButton", "wait 3", "click " + Fate + "panel/Card0", "wait 3");
            Assert.Equal(active + 1, CardsManager.instance.GetActiveCards.Count);
            Assert.Contains(CardsManager.instance.GetActiveCards.Last().ID, new[] { "GoldChest_card", "Supplies_card", "ExtraFlag_card", "HumanDamage_card", "WoodBoost_card" });
            Play.Run("wait 185");
            Assert.Equal(5, EnemyWaveManager.Instance.Waves.Count);
            Assert.True(EnemyWaveManager.Instance.Waves[2].Finished);
            Assert.Contains(CardsManager.instance.GetActiveCards, c => c.ID == "EndlessFury_card");
            Assert.False(GameStateManager.Instance.IsGameEnded);
        }

        /// <summary>
        /// Kills fill the first fate level; the draw pauses the game, a reroll needs gold, the picked
        /// hero card gives health and an ability, is listed as active and ends after its time.
        /// </summary>
        [Fact]
        public void KillsOpenTheFateDrawWhosePickedCardAppliesUntilItExpires()
        {
            ToMap();
            Flag hero = NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags.First(f => f.UnitStats.IsHero);
            float health = hero.UnitStats.Levels[0].Health;
            CardsManager.instance.ActiveDeck.Cards = new[] { "TankShout_card", "GoldChest_card", "FreeSwordsmen_card" }.Select(id => Assets.Cards.First(c => c.ID == id)).ToList();
            while (!Shown(Fate + "fateButton") && Clock.Instance.CurrentMinute < 3)
            {
                Play.Run("wait 1");
            }
            Assert.Equal(1, FateManager.instance.currentLevel);
            Assert.DoesNotContain("reRoll", Play.Run("show HUD/FateDraw"));
            Play.Run("click " + Fate + "fateButton", "wait 3");
            string time = Clock.Instance.GetTime();
            Play.Run("wait 3");
            Assert.Equal(time, Clock.Instance.GetTime());
            Assert.Equal("button(off)", Button(Fate + "panel/rerollPanel/reRollButton"));
            string shout = Regex.Match(Play.Run("show " + Fate + "panel"), "panel/(Card\\d)/title : \"Battle Shout\"").Groups[1].Value;
            Assert.True(shout.Length > 0, "no Battle Shout: a hero card is offered only while the hero has fewer than 4 UI abilities");
            Play.Run("click " + Fate + "panel/" + shout, "wait 3");
            Assert.False(Shown(Fate + "panel"));
            Assert.False(GameStateManager.Instance.Paused);
            Assert.Equal(health * 1.2f, hero.UnitStats.Levels[0].Health, 1);
            Assert.Contains(hero.Abilities, a => a.Ability.AbilityObject.Id == "ability_Tank_Shout");
            Play.Run("click HUD/Cards/Button_Cards");
            Assert.Contains("Battle Shout", Play.Run("show HUD/Cards/container"));
            Play.Run("key Escape", "wait 31");
            Assert.DoesNotContain(CardsManager.instance.GetActiveCards, c => c.ID == "TankShout_card");
            Assert.Equal(health, hero.UnitStats.Levels[0].Health, 1);
            Assert.DoesNotContain(hero.Abilities, a => a.Ability.AbilityObject.Id == "ability_Tank_Shout");
        }

        /// <summary>
        /// One fate level per card kind, with the deck holding only that card: a building becomes
        /// buildable, a resource gains a production boost, the flag capacity grows.
        /// </summary>
        [Fact]
        public void EachKindOfFateCardApplies()
        {
            CheatMap();
            void Pick(string id)
            {
                CardsManager.instance.ActiveDeck.Cards = new List<Card> { Assets.Cards.First(c => c.ID == id) };
                Cheat("Home");
                Play.Run("click " + Fate + "fateButton", "wait 2", "click " + Fate + "panel/Card0", "wait 2");
                Assert.Contains(CardsManager.instance.GetActiveCards, c => c.ID == id);
            }
            Pick("FarmT1_card");
            Assert.Contains("FarmT1_0", BuildingsManager.instance.AvailableBuildings);
            Pick("WoodBoost_card");
            Assert.Equal(0.25f, ResourcesManager.instance.GetMultiplierBoost(Assets.Wood));
            Pick("ExtraFlag_card");
            Assert.EndsWith("/6", Text("HUD/Resources/Flag_res_name/text"));
        }

        /// <summary>
        /// Speed by buttons and =/-, soft pause with Space, the pause menu's settings, continue,
        /// restart and give up.
        /// </summary>
        [Fact]
        public void SpeedKeysSoftPauseAndThePauseMenu()
        {
            ToMap();
            Play.Run("click HUD/Timer/Button_Faster", "key Equals");
            Assert.Equal((4, 3f), (Clock.Instance.GameSpeedIndex, Time.timeScale));
            Play.Run("key Minus", "click HUD/Timer/Button_Slower", "click HUD/Timer/Button_Slower");
            Assert.Equal((1, 0.5f), (Clock.Instance.GameSpeedIndex, Time.timeScale));
            Assert.Contains("HUD/Timer/Speed1 : on=True", Play.Run("show HUD/Timer"));

            Play.Run("key Space");
            string time = Clock.Instance.GetTime();
            Play.Run("wait 5");
            Assert.True(Shown("HUD/Pause/softPause"));
            Assert.Equal(time, Clock.Instance.GetTime());
            Play.Run("key Space", "wait 5");
            Assert.False(Shown("HUD/Pause/softPause"));
            Assert.NotEqual(time, Clock.Instance.GetTime());

            Play.Run("key Escape", "click " + Pause + "pausePanel/Button_Settings");
            Assert.True(GameStateManager.Instance.Paused);
            Assert.True(Shown(Pause + "Settings/mainPanel/masterSlider"));
            Assert.False(Shown(Pause + "pausePanel"));
            Play.Run("click " + Pause + "Settings/mainPanel/Button_Close", "click " + Pause + "pausePanel/Button_Continue");
            Assert.False(GameStateManager.Instance.Paused);

            Clock clock = Clock.Instance;
            Play.Run("key Escape", "click " + Pause + "pausePanel/Button_Restart");
            Until(() => Clock.Instance != clock && Shown("HUD/Timer"));
            Assert.True(Clock.Instance.TotalSeconds < 3);
            Play.Run("key Escape", "click " + Pause + "pausePanel/Button_GiveUp", "wait 3");
            Assert.Equal("Defeat", Text("HUD/Victory/panel/victoryText"));
            Assert.True(Shown(Over.TrimEnd('/')));
        }

        /// <summary>
        /// Two rerolls and a victory; the banner, the statistics (gold spent and loot add up), the
        /// gold for the minutes kept in the save, the map completed (Map2 opens) and its achievement.
        /// </summary>
        [Fact]
        public void VictoryShowsTheStatisticsAndKeepsTheGoldAndTheMapProgress()
        {
            string data = CheatMap();
            Cheat("End");
            Cheat("Home");
            Play.Run("click " + Fate + "fateButton", "wait 3");
            const string Reroll = "click " + Fate + "panel/rerollPanel/reRollButton";
            Play.Run(Reroll, "wait 3", Reroll, "wait 3", "click " + Fate + "panel/Card0", "wait 3");
            Assert.Equal(-105, StatsManager.instance.GetStat("GoldSpent"));

            Play.Run("wait " + (181 - Clock.Instance.TotalSeconds));
            // The brigands of the second wave leave gold where they fall (loot, also counted below).
            int gold = ResourcesManager.instance.GetGoldAmount() - (int)StatsManager.instance.GetStat("LootGold");
            Cheat("PageUp");
            Play.Run("wait 2");
            Assert.Equal("Victory", Text("HUD/Victory/panel/victoryText"));
            Play.Run("wait 3");
            int loot = int.Parse(Text(Over + "txt_GoldLoot"));
            Assert.Equal(new[] { "Green Valley", "Victory", "Galahad", "300", "-105", (195 + loot).ToString() },
                new[] { "txt_MapName", "txt_Defeat", "txt_HeroName", "txt_GoldTimeSurvived", "txt_GoldSpent", "txt_GoldTotal" }.Select(t => Text(Over + t)));
            Assert.Equal(gold + 300 + loot, ResourcesManager.instance.GetGoldAmount());
            Assert.True(SteamStatsAndAchievements.IsAchievementUnlocked("Valley_Redeemer_I_name"));

            Play.Run("click " + Over + "Button_MainMenu");
            Until(() => Shown("Canvas/MainMenu"));
            string save = File.ReadAllText(Path.Combine(data, "Saves_Main.json"));
            Assert.Matches("\"Gold\": " + (gold + 300 + loot) + ",", save);
            Assert.Matches("\"MapID\": \"map_name_1\",\\s*\"Completed\": true", save);
            Play.Run("wait 1", "click Canvas/MainMenu/mainMenuButtons/Button_Play");
            Assert.Equal("button", Button("Canvas/MissionSelection/panel/MapList/Map2").Split('\n')[0]);
        }
    }
}
