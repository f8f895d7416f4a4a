using System.Collections.Generic;
using System.Linq;
using Host.Scenes;
using SoltaVex.BattleGame;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace Host.Content
{
    /// <summary>
    /// The chaos cards (as many as a chat vote offers): an orc ambush; termites that eat the wood
    /// and a woodcutter or stonecutter; a plague that kills a squad and slows the others. Also the
    /// storm's card, and the maps with their own script: Map6 (raids, the barbarian tower) and
    /// Map8 (caravans).
    /// </summary>
    public static partial class Assets
    {
        public static List<EnemyWave> Map6Raids;
        public static Building BarbTower;
        public static CaravanPrototype CaravanType;

        static void MakeChaos()
        {
            Chaos("chaos_ambush", new { SpawnUnitEvents = new List<ChaosSpawnUnitEvent> { new ChaosSpawnUnitEvent { UnitObject = Units.First(u => u.ID == "Orc_Warrior_enemy"), MinNumUnits = 2, MaxNumUnits = 2 } } });
            Chaos("chaos_termites", new
            {
                EmptyWarehouseEvents = new List<EmptyResource> { new EmptyResource { Resource = Wood } },
                DestroyBuildings = new List<DestroyBuilding> { new DestroyBuilding { BuildingId = new List<string> { "LumberjackT1", "StonecutterT1" }, MinBuildings = 1, MaxBuildings = 1 } },
            });
            Chaos("chaos_plague", new
            {
                KillUnits = new List<KillUnit> { new KillUnit { UnitId = new List<string> { "Swordsmen", "Archers" } } },
                AddUnitMods = new List<AddUnitMod> { new AddUnitMod { ForPlayer = true, ModId = "chaos_plague", Duration = 30, ModType = ModifierType.Movement, Percentage = -40 } },
            });
            MakeWeatherCards();
            MakeScriptedMaps();
        }

        /// <summary>
        /// The thunderstorm (with its own icon) slows every human unit while it lasts.
        /// </summary>
        static void MakeWeatherCards()
        {
            Weathers[1].Icon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            Weathers[1].Cards.Add(Kit.Asset<Card_UnitBoost>("Storm_card", new
            {
                ID = "Storm_card",
                Name = "Storm_card_name",
                Description = "Storm_card_desc",
                Type = Card.CardType.PASSIVES,
                BoostType = Card.BoostTypes.MovementSpeed,
                MultiplierBoost = -0.2f,
                Keywords = new List<string> { "KWord_Human" },
            }));
        }

        /// <summary>
        /// Map6's raids (wave ids by size: small, medium, large) and its barbarian arrow tower;
        /// Map8's caravan (a wagon paying 100 gold). The tower is placed by the map, not built by
        /// the player, so it is not among the buildings.
        /// </summary>
        static void MakeScriptedMaps()
        {
            UnitObject barb = Units.First(u => u.ID == "Barb_Spearman_enemy");
            Map6Raids = new List<EnemyWave>
            {
                Wave("small_1", 12, (barb, false)),
                Wave("medium_1", 30, (barb, false)),
                Wave("large_1", 60, (barb, false), (Units.First(u => u.ID == "Orc_Warrior_enemy"), false)),
            };
            BarbTower = Building("BarbArrowTowerT1", 600, null, 0);
            Buildings.Remove(BarbTower);
            UnitObject wagon = Unit("Caravan", UnitFormationName.Hero, 1, 200, 0, 1, 1, new { IsCaravan = true });
            CaravanType = new CaravanPrototype
            {
                UnitObject = wagon,
                Probability = 1,
                PossibleRewards = new List<CaravanReward> { new CaravanReward { Reward = Cost(Gold, 100), Probability = 1 } },
            };
            Maps.Add(Kit.Asset<MapObject>("Map6", new { Scene = "Map6", Name = "map_name_6", Description = "map_descr_6", Image = Blank.Sprite, goldPerMinute = 100 }));
            Maps.Add(Kit.Asset<MapObject>("Map8", new { Scene = "Map8", Name = "map_name_8", Description = "map_descr_8", Image = Blank.Sprite, goldPerMinute = 100 }));
        }

        static void Chaos(string id, object events)
        {
            ChaosOption option = Kit.Asset<ChaosOption>(id, events);
            Kit.Set(option, new { Name = id + "_name", Description = id + "_desc", Icon = Blank.Sprite });
            ChaosOptions.Add(option);
        }
    }
}
