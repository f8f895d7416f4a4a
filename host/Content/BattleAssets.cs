/*
 * Defines the battle-data steps of the Make sequence. MakeUnits registers the hero, the player
 * troops and the enemies, then builds three enemy waves from them. MakeBuildings makes building
 * prefabs, each with its own building unit, and adds production or recruitment to some of them.
 * MakeCards makes building cards, boost and instant cards, and the weather profiles. The Unit,
 * Building and MakeCard helpers each append to the shared Units, Buildings or Cards list, so every
 * later lookup by id with First depends on that entry having been registered earlier.
 */
using System.Collections.Generic;
using System.Linq;
using BelroTor.Cozy.Data;
using Host.Scenes;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace Host.Content
{
    /// <summary>
    /// The battle's data: units (hero, player troops, the tutorial's enemies), buildings with
    /// their building units, cards of each type, the map's waves and the weather profiles.
    /// </summary>
    public static partial class Assets
    {
        /// <summary>
        /// Set by MakeUnits, because each wave references enemy units registered just before it.
        /// </summary>
        public static List<EnemyWave> Waves;
        /// <summary>
        /// Set at the end of MakeCards.
        /// </summary>
        public static List<GameWeatherProfile> Weathers;

        static partial void MakeUnits()
        {
            // Each unit calls ToList on these arrays, so every unit gets its own KeyWords list
            // rather than a shared one.
            var human = new[] { "KWord_Human" };
            var green = new[] { "KWord_GreenSkin" };
            // A hero is one soldier with all of its health and damage (the hero panel reads the
            // health off the first soldier spawned) and the reach of a ten-soldier squad (its agent
            // radius, with which it reaches a building's walls from the building's flag).
            Unit("Tank_Hero", UnitFormationName.Hero, 1, 4000, 300, 2, 20, new { IsHero = true, KeyWords = human.ToList() }).PathfindingSettings.Radius = 12;
            // The positional values are soldiers, then health, damage, range and aggro per
            // soldier. Swordsmen are 8 soldiers with 60 health, 10 damage, range 2 and aggro 16,
            // costing 40 Gold.
            Unit("Swordsmen", UnitFormationName.HumanDefault, 8, 60, 10, 2, 16, new { KeyWords = human.ToList(), Costs = Cost(Gold, 40), RecruitmentTime = 5f });
            Unit("Archers", UnitFormationName.HumanDefault, 8, 40, 8, 16, 22, new { KeyWords = human.ToList(), Costs = Cost(Gold, 50), RecruitmentTime = 5f, CombatType = CombatType.Missile, Missile = Prefabs.Arrow });
            // Enemies carry PointsPerUnit and squad-size bounds instead of costs; Goblin scouts
            // are worth 2 points each and come in squads of 4 to 8.
            Unit("Goblin_Scout_enemy", UnitFormationName.OrcDefault, 10, 30, 6, 2, 12, new { KeyWords = green.ToList(), PointsPerUnit = 2, MinSquadSize = 4, MaxSquadSize = 8 });
            Unit("Goblin_Archer_enemy", UnitFormationName.OrcDefault, 8, 25, 6, 14, 18, new { KeyWords = green.ToList(), PointsPerUnit = 3, MinSquadSize = 3, MaxSquadSize = 6, CombatType = CombatType.Missile, Missile = Prefabs.Arrow });
            Unit("Goblin_Warrior_enemy", UnitFormationName.OrcDefault, 8, 45, 9, 2, 12, new { KeyWords = green.ToList(), PointsPerUnit = 4, MinSquadSize = 3, MaxSquadSize = 6 });
            Unit("Orc_Warrior_enemy", UnitFormationName.OrcDefault, 6, 90, 14, 2, 12, new { KeyWords = green.ToList(), PointsPerUnit = 6, MinSquadSize = 2, MaxSquadSize = 4 });
            Unit("Rock_Troll_enemy", UnitFormationName.OrcDefault, 3, 9000, 60, 3, 12, new { KeyWords = new List<string> { "KWord_Large" }, PointsPerUnit = 40, MinSquadSize = 1, MaxSquadSize = 2 });
            Unit("Barb_Spearman_enemy", UnitFormationName.HumanDefault, 8, 50, 9, 3, 12, new { KeyWords = new List<string> { "KWord_Barbarian", "KWord_Brace" }, PointsPerUnit = 4, MinSquadSize = 3, MaxSquadSize = 6 });
            // First throws if an id is missing, so every wave below must name a unit registered
            // above.
            UnitObject U(string id) => Units.First(u => u.ID == id);
            // Each wave pairs a point budget with its enemy entries; only Wave_3 marks an enemy,
            // Rock_Troll_enemy, as a boss.
            Waves = new List<EnemyWave>
            {
                Wave("Wave_1", 40, (U("Goblin_Scout_enemy"), false)),
                Wave("Wave_2", 80, (U("Goblin_Scout_enemy"), false), (U("Goblin_Archer_enemy"), false)),
                Wave("Wave_3", 120, (U("Orc_Warrior_enemy"), false), (U("Barb_Spearman_enemy"), false), (U("Rock_Troll_enemy"), true)),
            };
        }

        /// <summary>
        /// A unit with one level: health, damage, range and aggro range per soldier.
        /// </summary>
        static UnitObject Unit(string id, UnitFormationName formation, int soldiers, float health, float damage, float range, float aggro, object values)
        {
            // Every unit made here shares movement speed 4 and attack cooldown 1.5; only health,
            // damage and the two ranges vary.
            var level = Kit.Fill(new UnitLevel
            {
                UnitName = "unit_" + id,
                Health = health,
                Damage = damage,
                MovementSpeed = 4,
                AttackRange = range,
                AggroRange = aggro,
                AttackCooldown = 1.5f,
            });
            // The per-unit values go in when the asset is created, and the fields common to every
            // unit are set afterward.
            UnitObject unit = Kit.Asset<UnitObject>(id, values);
            Kit.Set(unit, new
            {
                ID = id,
                Name = "unit_" + id,
                FormationName = formation,
                SoldierNumber = soldiers,
                Levels = new List<UnitLevel> { level },
                SubUnitPrefab = Prefabs.Soldier,
                SubUnitBannerPrefab = Prefabs.Banner,
                FrameColor = Color.white,
            });
            // Registering here is what lets the U lookups, Barracks and CardsManagerData find the
            // unit.
            Units.Add(unit);
            return unit;
        }

        /// <summary>
        /// A second entry is added only when resource2 is non-null, so amount2 is ignored
        /// otherwise. Cost(Wood, 100, Stone, 100) gives two entries, and Cost(Gold, 40) gives one.
        /// </summary>
        static List<ResourceAmount> Cost(Resource resource, int amount, Resource resource2 = null, int amount2 = 0)
        {
            var list = new List<ResourceAmount> { new ResourceAmount { Resource = resource, Amount = amount } };
            if (resource2 != null)
            {
                list.Add(new ResourceAmount { Resource = resource2, Amount = amount2 });
            }
            return list;
        }

        /// <summary>
        /// Each tuple becomes one definition. A boss sets IsBoss and OverrideFlagNumbers and fixes
        /// the flag count at exactly 1; a non-boss leaves the override off, with both bounds at 0.
        /// </summary>
        static EnemyWave Wave(string name, int points, params (UnitObject unit, bool boss)[] enemies)
        {
            var definitions = enemies.Select(e => new EnemyWave.Definition
            {
                Enemy = e.unit,
                IsBoss = e.boss,
                OverrideFlagNumbers = e.boss,
                MinNumberOfFlags = e.boss ? 1 : 0,
                MaxNumberOfFlags = e.boss ? 1 : 0,
            }).ToList();
            return Kit.Asset<EnemyWave>(name, new { Points = points, Definitions = definitions });
        }

        static partial void MakeBuildings()
        {
            // The Townhall passes null costs, which become an empty list, and a flag capacity of
            // 4.
            Building("Townhall", 20000, null, 4);
            // At level 0 the lumberjack's production entry has base time 10 and amount 25; the
            // stonecutter's has 12 and 20.
            Production(Building("LumberjackT1", 4000, Cost(Wood, 150), 0), Wood, 10, 25);
            Production(Building("StonecutterT1", 4000, Cost(Wood, 200), 0), Stone, 12, 20);
            Building("FarmT1", 4000, Cost(Wood, 100, Stone, 100), 2);
            // The unit ids must already be in Units, which holds because MakeUnits runs before
            // MakeBuildings.
            Barracks(Building("SwordsmenBarracksT1", 6000, Cost(Wood, 200, Stone, 100), 2), "Swordsmen");
            Barracks(Building("ArcheryRangeT1", 6000, Cost(Wood, 250, Stone, 50), 2), "Archers");
            Building("ArrowTowerT1", 8000, Cost(Wood, 100, Stone, 200), 0);
            Building("WarehouseT1", 5000, Cost(Wood, 150, Stone, 150), 0, typeof(Warehouse));
        }

        /// <summary>
        /// A building prefab: collider, spawn area with points, one level with a visual, and its
        /// building unit (listed with the units so flags can be made for it).
        /// </summary>
        static Building Building(string id, float health, List<ResourceAmount> costs, int flagCapacity, System.Type kind = null)
        {
            // The building's unit uses the id prefixed with "Unit_" and has one soldier in Hero
            // formation. Its single level carries the building's health and an attack cooldown of
            // 2.
            var unit = Kit.Asset<BuildingObject>("Unit_" + id, new
            {
                ID = "Unit_" + id,
                Name = "building_" + id,
                FormationName = UnitFormationName.Hero,
                SoldierNumber = 1,
                SubUnitPrefab = Prefabs.BuildingCore,
                SubUnitBannerPrefab = Prefabs.Banner,
                FrameColor = Color.white,
                Levels = new List<UnitLevel> { Kit.Fill(new UnitLevel { UnitName = "building_" + id, Health = health, AttackCooldown = 2 }) },
            });
            Units.Add(unit);
            GameObject go = Prefabs.Blank(id);
            var box = go.AddComponent<BoxCollider>();
            // Centering a box of height 4 at y = 2 puts its bottom at y = 0 (2 − 4/2), level with
            // the building's origin.
            box.size = new Vector3(6, 4, 6);
            box.center = new Vector3(0, 2, 0);
            GameObject area = Prefabs.New("SpawnArea", go.transform);
            area.transform.localPosition = new Vector3(0, 0, -5);
            // For i = 0, 1 and 2, the expression (i − 1) * 3 places the points at x = −3, 0 and 3
            // across the spawn area.
            var points = Enumerable.Range(0, 3).Select(i =>
            {
                GameObject p = Prefabs.New("Point" + i, area.transform);
                p.transform.localPosition = new Vector3((i - 1) * 3, 0, 0);
                return p;
            }).ToList();
            var spawnArea = Prefabs.Part<SpawnArea>(area, new { SpawnPoints = points });
            var level = Kit.Fill(new BuildingLevel
            {
                Visuals = new List<Visual> { Kit.Fill(new Visual { GameObject = Prefabs.New("Visual", go.transform), BuildingTime = 1, DisableOnEnd = false }) },
                Costs = costs ?? new List<ResourceAmount>(),
            });
            // Only a positive capacity adds a Flags capacity on build. Among the buildings above,
            // the Townhall gets 4, the farm and both barracks get 2, and the rest get none.
            if (flagCapacity > 0)
            {
                level.AddCapacitiesOnBuild.Add(new Capacity { AcceptedResources = ResourceStorage.Flags, Amount = flagCapacity });
            }
            if (kind != null)
            {
                // Adds the given extra component type to the prefab; WarehouseT1 uses this to get
                // a Warehouse.
                go.AddComponent(kind);
            }
            Building building = Prefabs.Part<Building>(go, new
            {
                ID = id,
                Name = "building_" + id,
                Description = "building_" + id + "_desc",
                CivilisationId = "Humans",
                Sprite = Blank.Sprite,
                UnitObject = unit,
                SpawnArea = spawnArea,
                Levels = new List<BuildingLevel> { level },
            });
            Buildings.Add(building);
            return building;
        }

        static void Production(Building building, Resource resource, float seconds, int amount)
        {
            // This is the level-0 entry; SecondLevel later appends a level-1 entry to the same
            // _productionTimes list.
            var time = Kit.Fill(new ProducedResource.ProductionTime());
            Kit.Set(time, new { _level = 0, _baseTime = seconds, _producedAmount = amount });
            Prefabs.Part<ProducedResource>(building.gameObject, new
            {
                Building = building,
                _producedResource = resource,
                _productionTimes = new List<ProducedResource.ProductionTime> { time },
            });
        }

        /// <summary>
        /// A recruiting building: Recruitment of one unit at its spawn area, a queue with a
        /// waypoint and the area (a trigger reaching past the waypoint) where squads refill.
        /// </summary>
        static void Barracks(Building building, string unitId)
        {
            GameObject waypoint = Prefabs.New("Waypoint", building.transform);
            // The waypoint sits 10 behind the building's origin, so the refill sphere's radius of
            // 12 reaches 2 past it.
            waypoint.transform.localPosition = new Vector3(0, 0, -10);
            GameObject refill = Prefabs.New("ReplenishmentArea", building.transform);
            refill.layer = Layers.NoClick;
            var sphere = refill.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 12f;
            // Unity reports trigger contacts only when one of the colliders has a Rigidbody;
            // making it kinematic keeps physics from moving the area.
            refill.AddComponent<Rigidbody>().isKinematic = true;
            Prefabs.Part<ReplenishmentArea>(refill, new { Building = building });
            building.RecruitmentQueue = Prefabs.Part<RecruitmentQueue>(building.gameObject, new { Waypoint = waypoint.transform });
            // First throws if unitId is not registered, so the barracks unit must be made in
            // MakeUnits.
            Prefabs.Part<Recruitment>(building.gameObject, new
            {
                OwnerBuilding = building,
                Unit = Units.First(u => u.ID == unitId),
                SpawnPoint = building.SpawnArea,
            });
        }

        static partial void MakeCards()
        {
            // Every building made in MakeBuildings except the Townhall gets a card here; GateT1's
            // card is made later, in MakeBuildingActions.
            foreach (string id in new[] { "LumberjackT1", "StonecutterT1", "FarmT1", "SwordsmenBarracksT1", "ArcheryRangeT1", "ArrowTowerT1", "WarehouseT1" })
            {
                BuildingCard(id);
            }
            UnitObject U(string id) => Units.First(u => u.ID == id);
            // SwordsmenHp_card boosts the listed Swordsmen unit by a 0.2 multiplier, whereas
            // HumanDamage_card selects units by the KWord_Human keyword instead of a unit list.
            MakeCard<Card_UnitBoost>("SwordsmenHp_card", Card.CardType.PASSIVES, new { BoostType = Card.BoostTypes.HP, MultiplierBoost = 0.2f, Units = new List<UnitObject> { U("Swordsmen") } });
            MakeCard<Card_UnitBoost>("HumanDamage_card", Card.CardType.PASSIVES, new { BoostType = Card.BoostTypes.DMG, MultiplierBoost = 0.1f, Keywords = new List<string> { "KWord_Human" } });
            MakeCard<Card_ResourceBoost>("WoodBoost_card", Card.CardType.PASSIVES, new { Resource = Wood, IsMultiplierBoost = true, MultiplierBoost = 0.25f });
            MakeCard<Card_FlagAmount>("ExtraFlag_card", Card.CardType.NEUTRAL, new { flagAmount = 1 });
            MakeCard<Card_Instant>("GoldChest_card", Card.CardType.INSTANT, new { AddResources = true, Resources = Cost(Gold, 150) });
            // This is the only card here given a non-default tier; the others default to Bronze.
            MakeCard<Card_Instant>("FreeSwordsmen_card", Card.CardType.INSTANT, new { AddUnits = true, Units = new List<UnitObject> { U("Swordsmen") } }, Card.CardTier.Silver);
            Weathers = new List<GameWeatherProfile>
            {
                Weather("weather_name_clear"),
                Weather("weather_name_thunderStorm"),
            };
        }

        static Card BuildingCard(string id)
        {
            // The card id appends "_card" to the building id, giving ids such as
            // "LumberjackT1_card" that CardsManagerData looks up by name.
            return MakeCard<Card_Building>(id + "_card", Card.CardType.BUILDINGS, new { BuildingID = id, BuildingLevel = 0 });
        }

        static T MakeCard<T>(string id, Card.CardType type, object values, Card.CardTier tier = Card.CardTier.Bronze) where T : Card
        {
            // The type-specific values go in when the card is created; the shared fields are then
            // derived from the id, so "GoldChest_card" gets the name "GoldChest_card_name" and the
            // description "GoldChest_card_desc".
            T card = Kit.Asset<T>(id, values);
            Kit.Set(card, new { ID = id, Name = id + "_name", Description = id + "_desc", Type = type, Tier = tier, Icon = Blank.Sprite });
            Cards.Add(card);
            return card;
        }

        static GameWeatherProfile Weather(string id)
        {
            // Each profile wraps a WeatherProfile asset made under the same id. Duration ranges
            // from 120 to 240 and transition time from 5 to 10.
            return Kit.Asset<GameWeatherProfile>(id, new
            {
                Id = id,
                Description = id + "_desc",
                Icon = Blank.Sprite,
                Profile = Kit.Asset<WeatherProfile>(id),
                Duration = new Vector2(120, 240),
                TransitionTime = new Vector2(5, 10),
            });
        }
    }
}
