using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HeathenEngineering.SteamworksIntegration;
using Host.Scenes;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Enums;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace Host.Content
{
    /// <summary>
    /// Battle-flow content: the heal skill's cast object, the Townhall's mana and the actions that
    /// learn and raise each global skill, a hero ability card that expires, the endless mode with
    /// its waves, and the Steam achievements and stats the code names.
    /// </summary>
    public static partial class Assets
    {
        public static NightmareMode EndlessMode;
        static List<List<EnemyWave>> endlessChoices;
        static List<EnemyWave> endlessWaves;

        static void MakeFlow()
        {
            HealCast();
            Building townhall = Buildings.First(b => b.ID == "Townhall");
            townhall.Levels[0].AddCapacitiesOnBuild.Add(new Capacity { AcceptedResources = ResourceStorage.Mana, Amount = 100 });
            Production(townhall, Mana, 5, 10);
            int index = 2;
            foreach (GlobalSkill skill in GlobalSkills)
            {
                // One action per level, shown while the skill has the level below it.
                for (int level = 0; level < skill.Levels.Count; level++)
                {
                    ClickActions action = Action(townhall, skill.Name + "_" + (level + 1), index, false, null, null);
                    Kit.Set(action, new { Name = skill.Name, Description = skill.Levels[level].Description });
                    action.ShowConditions.Add(Condition(action, "HasExactGlobalSkillLevel", skill, level));
                    action.Event.AddListener(() => GlobalSkillsManager.instance.UnlockSkill(skill));
                }
                index++;
            }
            UnitObject tank = Units.First(u => u.ID == "Tank_Hero");
            var shout = Kit.Asset<ScriptableAbility>("ability_Tank_Shout", new
            {
                Id = "ability_Tank_Shout",
                Description = "ability_Tank_Shout_desc",
                ShowInUi = true,
                Icon = Blank.Sprite,
                Properties = Kit.Fill(new AbilityProperties
                {
                    IsTargetable = true, PrimaryTargetCast = CastTarget.AllyFlag, CastRange = 30, CooldownSeconds = 20,
                    AreaHealDatas = { new AreaHealthData { _affectCaster = true, _affectFriends = true, _range = 12, _healType = DataType.FlatValue, _healValue = 80 } },
                }),
            });
            Abilities.Add(shout);
            MakeCard<Card_HeroAbility>("TankShout_card", Card.CardType.HERO, new
            {
                HeroID = tank.ID,
                Units = new List<UnitObject> { tank },
                Ability = new List<ScriptableAbility> { shout },
                IsPasive = true,
                BoostType = Card.BoostTypes.HP,
                MultiplierBoost = 0.2f,
                HasExpireTime = true,
                ExpireTime = 30,
            });
            Endless();
            Steam();
        }

        /// <summary>
        /// The heal skill's blood pact: a sphere that drains enemies entering it and shares the
        /// health among the player's flags inside when its time is up.
        /// </summary>
        static void HealCast()
        {
            GlobalSkill heal = GlobalSkills.First(s => s.Name == "GlobalSkill_Heal");
            GameObject pact = Prefabs.Blank("BloodPact");
            var levels = new[] { "LevelOne", "LevelTwo", "LevelThree" }.Select(n => Prefabs.New(n, pact.transform)).ToList();
            levels.ForEach(l => l.SetActive(false));
            Prefabs.Part<BloodPact>(pact, new { LevelOne = levels[0], LevelTwo = levels[1], LevelThree = levels[2] });
            GameObject sphere = Prefabs.New("Sphere", pact.transform);
            Area(sphere, 10);
            Prefabs.Part<BloodPactSphere>(sphere, new { DamagePercentage = 20f, HealingIcon = Blank.Sprite, DamageIcon = Blank.Sprite });
            heal.OnCastGameObject ??= pact;
            heal.OnClickGameObject ??= Prefabs.Blank("BloodPactPreview");
        }

        /// <summary>
        /// The endless mode of Map1 (its last mode slot): two base waves picked from choices, then
        /// one more wave each minute, each making the enemies stronger.
        /// </summary>
        static void Endless()
        {
            UnitObject U(string id) => Units.First(u => u.ID == id);
            var fury = Kit.Asset<Card_UnitBoost>("EndlessFury_card", new { ID = "EndlessFury_card", Name = "EndlessFury_card_name", Description = "EndlessFury_card_desc", Type = Card.CardType.PASSIVES, BoostType = Card.BoostTypes.DMG, MultiplierBoost = 0.1f, Keywords = new List<string> { "KWord_GreenSkin" } });
            EndlessMode = Kit.Asset<NightmareMode>("Mode_Endless", new
            {
                ID = "Endless",
                Name = "mode_endless_name",
                ModName = "mode_endless_name",
                Desc = "mode_endless_desc",
                Icon = Blank.Sprite,
                IsEndless = true,
                GoldPerMinuteMultiplier = 1f,
                EndlessBoostCards = new List<Card> { fury },
                Cards = new List<Card>(),
            });
            MapObject map1 = Maps.First(m => m.Scene == "Map1");
            map1.Modes.Add(EndlessMode);
            endlessChoices = new List<List<EnemyWave>> { new List<EnemyWave> { Waves[0], Waves[1] }, new List<EnemyWave> { Waves[1] } };
            endlessWaves = new List<EnemyWave>
            {
                Wave("Wave_Endless_1", 60, (U("Goblin_Warrior_enemy"), false), (U("Goblin_Archer_enemy"), false)),
                Wave("Wave_Endless_2", 90, (U("Orc_Warrior_enemy"), false), (U("Goblin_Scout_enemy"), false)),
            };
        }

        /// <summary>
        /// A map's endless wave lists, with new holders for each load (holders keep a run's state).
        /// </summary>
        public static object EndlessWaveData()
        {
            WaveHolder Holder(EnemyWave w) => new WaveHolder { Wave = w, Id = w.name };
            return new
            {
                BaseEndlessWaves = endlessChoices.Select(c => new EnemyWaveManager.WaveHolderChoice { Holders = c.Select(Holder).ToList() }).ToList(),
                EndlessWaves = endlessWaves.Select(Holder).ToList(),
            };
        }

        /// <summary>
        /// The store's achievements and stats (the ids of Strings.Steam), new for each start, and
        /// the achievements of completing the maps and the horde mode.
        /// </summary>
        static void Steam()
        {
            SteamSettings.Achievements.Clear();
            SteamSettings.Stats.Clear();
            foreach (FieldInfo f in typeof(Strings.Steam.Achievements).GetFields())
            {
                SteamSettings.Achievements.Add(Kit.Asset<AchievementObject>(f.Name, new { Id = (string)f.GetValue(null) }));
            }
            foreach (FieldInfo f in typeof(Strings.Steam.Stats).GetFields())
            {
                SteamSettings.Stats.Add(Kit.Asset<StatObject>(f.Name, new { statName = (string)f.GetValue(null) }));
            }
            string[] redeemers = { "Valley_Redeemer_I_name", "Valley_Redeemer_II_name", "Valley_Redeemer_III_name", "Valley_Redeemer_IV_name", "Valley_Redeemer_V_name" };
            for (int i = 0; i < Maps.Count && i < redeemers.Length; i++)
            {
                Maps[i].AchievForComplete = redeemers[i];
                foreach (NightmareMode mode in Maps[i].Modes.Where(m => !m.IsEndless))
                {
                    mode.AchievForComplete = "Passage_Purification_" + redeemers[i].Split('_')[2] + "_name";
                }
            }
        }
    }
}
