/*
 * Builds a battle scene from code: named root objects are made inactive, filled with the camera
 * rig, ground collider, pathfinding graphs, both sides, the building slots and the managers, then
 * activated together. BuildMap and BuildTutorial both go through Build, and the tutorial flag adds
 * the Tutorial and LoadUI roots, hides most slots, drops the waves and starting resources, and
 * wires TutorialScript. Side returns the BattlePlayers and Slots returns the slot list, which
 * Managers, Tutorial and BattleExtras.Map then use, so both must run first. Every component is
 * attached through Add, which resolves an object by path with Kit.Obj and passes values to
 * Prefabs.Part.
 */
using System.Collections.Generic;
using System.Linq;
using BelroTor.Cozy;
using Host.Content;
using Pathfinding;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Cultures;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// The battle map template with one map's content, and the tutorial map "Game": the same
    /// template with TutorialScript and LoadUI.
    /// </summary>
    public static class Battle
    {
        /// <summary>
        /// Held inactive for the whole of Build. "Speakers" is not listed, so DialogSpeakers
        /// switches its own camera and models off instead.
        /// </summary>
        static readonly string[] RootNames = { "CAMERA", "Ground", "AstarPath", "SpatialGrid", "Managers", "Player", "Enemy", "Slots" };
        static readonly string[] TutorialRoots = { "Tutorial", "LoadUI" };

        /// <summary>
        /// "Map1": waves each minute, the Townhall built at start and the hero recruited.
        /// </summary>
        public static void BuildMap()
        {
            Build(false);
        }

        /// <summary>
        /// "Game": the tutorial map, whose script spawns the troops and raids itself.
        /// </summary>
        public static void BuildTutorial()
        {
            Build(true);
        }

        /// <summary>
        /// Roots are made inactive and woken together at the end, so every Awake sees a wired
        /// scene, as when a scene file loads.
        /// </summary>
        static void Build(bool tutorial)
        {
            // In the tutorial this gives ten roots: the eight above plus Tutorial and LoadUI.
            string[] roots = tutorial ? RootNames.Concat(TutorialRoots).ToArray() : RootNames;
            foreach (string name in roots)
            {
                // Done before any component is added, so no Awake runs until the activation loop
                // at the end of Build.
                Kit.Obj(name).SetActive(false);
            }
            CameraRig();
            Ground();
            AstarPath astar = Add<AstarPath>("AstarPath");
            // The graphs are appended in this order, so "Main Ground" is the first graph.
            astar.data.AddGraph<RecastGraph>("Main Ground");
            astar.data.AddGraph<RecastGraph>("Burrow Graph");
            astar.data.AddGraph<RecastGraph>("Flying");
            Add<SpatialGrid>("SpatialGrid");
            // The player spawns behind the Townhall slot at the origin; the enemy spawns at z 45,
            // beyond the tower slots at z 20.
            BattlePlayer player = Side("Player", true, new Vector3(0, 0, -12));
            BattlePlayer enemy = Side("Enemy", false, new Vector3(0, 0, 45));
            // Every slot is owned by the player's Civilisation, which Side has just created.
            List<BuildingSlot> slots = Slots(player.OwnerCivilisation, tutorial);
            Managers(player, enemy, slots, tutorial);
            if (tutorial)
            {
                Tutorial(player, enemy);
                Add<LoadUI>("LoadUI");
            }
            else
            {
                // The recruiter uses player.SpawnArea, which Side has to set before this line.
                Add<Recruitment>("Player/HeroRecruiter", new { RecruitOnStart = true, RecruitHero = true, SpawnPoint = player.SpawnArea });
            }
            // Runs while the roots are still inactive.
            BattleExtras.Map(tutorial, player, slots);
            DialogSpeakers();
            // Roots wake in list order, so CAMERA's components get Awake before those under
            // Managers.
            foreach (string name in roots)
            {
                Kit.Obj(name).SetActive(true);
            }
        }

        /// <summary>
        /// The dialogue speakers: the hero and the captain, shown to their own camera while
        /// they talk.
        /// </summary>
        static void DialogSpeakers()
        {
            GameObject cam = Kit.Obj("Speakers/Camera");
            // The speaker camera and the models start hidden.
            cam.SetActive(false);
            var speakers = new List<Speaker>();
            foreach (string id in new[] { "Tank_Hero", "Swordsmen" })
            {
                GameObject model = Kit.Obj("Speakers/" + id);
                model.AddComponent<Animator>().enabled = false;
                model.SetActive(false);
                // These IDs are the unit IDs of the hero and the swordsmen in Assets.
                speakers.Add(new Speaker { ID = id, speaker = model });
            }
            Add<Speakers>("Speakers", new { speakers, cam = cam.AddComponent<Camera>() });
        }

        /// <summary>
        /// A component as a scene file holds it (no child views made for empty references).
        /// </summary>
        static T Add<T>(string path, object values = null) where T : Component
        {
            // One path can take several components, one per call: "Player" gets BattlePlayer, a
            // strategy and AiPlayer, and "Managers/Weather" gets CozyWeather and
            // WeatherController.
            return Prefabs.Part<T>(Kit.Obj(path), values);
        }

        static GameObject At(string path, Vector3 position)
        {
            GameObject go = Kit.Obj(path);
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// CAMERA: the rig with CameraController, its child "Main Camera" tagged MainCamera
        /// looking down at 45 degrees at open ground in front of the town, every slot on screen.
        /// </summary>
        static void CameraRig()
        {
            Kit.Obj("CAMERA").transform.position = new Vector3(0, 0, 6);
            GameObject camGo = Kit.Obj("CAMERA/Main Camera");
            camGo.tag = "MainCamera";
            // The rig is at (0,0,6), so the camera sits at world (0,30,-24). Pitched 45 degrees,
            // it drops 30 while moving 30 forward, so its centre ray meets the ground at z 6.
            camGo.transform.localPosition = new Vector3(0, 30, -30);
            camGo.transform.localRotation = Quaternion.Euler(45, 0, 0);
            Camera cam = camGo.AddComponent<Camera>();
            // The rig's movement is bounded to ±60 on X and Z.
            Add<CameraController>("CAMERA", new { Cam = cam, cameraTransform = camGo.transform, MinX = -60f, MaxX = 60f, MinZ = -60f, MaxZ = 60f });
        }

        static void Ground()
        {
            GameObject ground = Kit.Obj("Ground");
            ground.layer = Layers.Ground;
            var box = ground.AddComponent<BoxCollider>();
            // A 300 by 300 box one unit tall, centred at y -0.5, so its top face is y 0, where
            // slots and spawn points stand.
            box.size = new Vector3(300, 1, 300);
            box.center = new Vector3(0, -0.5f, 0);
        }

        /// <summary>
        /// A side: BattlePlayer with AiPlayer and its strategy, the Civilisation and the spawn
        /// area with three points.
        /// </summary>
        static BattlePlayer Side(string name, bool isPlayer, Vector3 spawn)
        {
            // The player side is "Humans" and the enemy side is "Greenskins". Both use the same
            // flag and banner carrier prefabs.
            var civ = Add<Civilisation>(name + "/Civilisation", new
            {
                Id = isPlayer ? "Humans" : "Greenskins",
                IsPlayer = isPlayer,
                FlagPrefab = Prefabs.Flag,
                ArmyBanner = new Civilisation.Banner { BannerCarrier = Prefabs.Banner, BannerMaterial = new Material((Shader)null) },
            });
            GameObject areaGo = At(name + "/SpawnArea", spawn);
            // Points sit 6 apart on X around the spawn: for the player's (0,0,-12) they are at x
            // -6, 0 and 6.
            var points = Enumerable.Range(0, 3).Select(i => At(name + "/SpawnArea/Point" + i, spawn + new Vector3((i - 1) * 6, 0, 0))).ToList();
            var player = Add<BattlePlayer>(name, new { OwnerCivilisation = civ });
            // BattlePlayer and SpawnArea refer to each other, so the player is made first to be
            // passed as _battlePlayer, and the area is assigned back to it afterwards.
            player.SpawnArea = Add<SpawnArea>(name + "/SpawnArea", new { SpawnPoints = points, _battlePlayer = player });
            Strategy strategy = isPlayer ? Add<PlayerStrategy>(name) : Add<EnemyStrategy>(name);
            var ai = Add<AiPlayer>(name, new { AiBp = player, Strategies = new List<Strategy> { strategy } });
            strategy.AiPlayer = ai;
            return player;
        }

        /// <summary>
        /// Building slots: the Townhall slot and the slots the tutorial reveals one by one.
        /// </summary>
        static List<BuildingSlot> Slots(Civilisation owner, bool tutorial)
        {
            // The hidden flag only matters in the tutorial; on Map1 every slot is active.
            var places = new (string id, Vector3 at, bool hidden)[]
            {
                ("Townhall", new Vector3(0, 0, 0), false),
                ("Wood", new Vector3(-18, 0, 8), true),
                ("Stone", new Vector3(18, 0, 8), true),
                ("Barracks", new Vector3(-14, 0, -14), false),
                ("Farm", new Vector3(14, 0, -14), true),
                ("FarmTwo", new Vector3(22, 0, -4), true),
                ("Tower", new Vector3(-8, 0, 20), true),
                ("TowerTwo", new Vector3(8, 0, 20), true),
            };
            var slots = new List<BuildingSlot>();
            foreach (var p in places)
            {
                GameObject go = At("Slots/" + p.id, p.at);
                var box = go.AddComponent<BoxCollider>();
                box.size = new Vector3(8, 1, 8);
                // An 8 by 8 box spanning y 0 to 1, sitting on the ground's top face.
                box.center = new Vector3(0, 0.5f, 0);
                var visual = Kit.Obj("Slots/" + p.id + "/Visual");
                var icon = Kit.Obj("Slots/" + p.id + "/Visual/Icon");
                var lockVisual = Kit.Obj("Slots/" + p.id + "/Lock");
                // The lock visual starts hidden.
                lockVisual.SetActive(false);
                BuildingSlot slot = Add<BuildingSlot>("Slots/" + p.id, new
                {
                    ID = p.id,
                    Owner = owner,
                    _visual = visual,
                    _placementPoint = Kit.Obj("Slots/" + p.id + "/Placement"),
                    visualIconGO = icon,
                    visualIcon = icon.AddComponent<SpriteRenderer>(),
                    LockVisual = lockVisual,
                    normalColor = Color.white,
                });
                // The Townhall slot gets no build actions; BuildingsManager builds the Townhall
                // there as a starting building.
                if (p.id != "Townhall")
                {
                    BuildActions(slot);
                }
                slots.Add(slot);
                // Slots are switched off only after their components are set, so hidden tutorial
                // slots stay fully wired for when the script reveals them.
                go.SetActive(!(tutorial && p.hidden));
            }
            return slots;
        }

        /// <summary>
        /// One build action per building the slot offers, shown while its building card is active,
        /// with the building's costs.
        /// </summary>
        static void BuildActions(BuildingSlot slot)
        {
            int index = 0;
            // slot.name is what SlotBuildings checks against its troop slots. For "Barracks",
            // "Tower" and "TowerTwo" it offers the knight hall and the guardhouse in place of the
            // lumberjack and the stonecutter.
            foreach (Building building in Assets.SlotBuildings(slot.name))
            {
                string path = "Slots/" + slot.name + "/Build_" + building.ID;
                var action = Add<ClickActions>(path, new
                {
                    Name = building.Name,
                    Description = building.Description,
                    Icon = Blank.Sprite,
                    ButtonIndex = index++,
                    CloseUIOnClick = true,
                    GetCosts = new ClickActions.Costcondition { target = building, methodName = "GetCosts" },
                });
                // The action checks itself with HasBuilding, passing the building's ID and 0.
                action.ShowConditions.Add(new ClickActions.Condition { target = action, methodName = "HasBuilding", args = new object[] { building.ID, 0 } });
                // The foreach variable is new on each pass, so each action's listener builds its
                // own building on this slot.
                action.Event.AddListener(() => slot.Build(building));
                slot.ClickActions.Add(action);
            }
        }

        static void Managers(BattlePlayer player, BattlePlayer enemy, List<BuildingSlot> slots, bool tutorial)
        {
            Add<GameStateManager>("Managers/GameState");
            Add<Clock>("Managers/Clock");
            // Each pool starts with the given number of copies; the arrow pool takes the prefab's
            // own name as its ID.
            Add<ObjectFactory>("Managers/ObjectFactory", new
            {
                Factories = new List<FactoryType>
                {
                    Pool("UnitUi", Prefabs.UnitUi, 10),
                    Pool("FloatingBar", Prefabs.FloatingBar, 5),
                    Pool("SelectionCube", Prefabs.SelectionCube, 12),
                    Pool("LoudSound", Prefabs.LoudSound, 2),
                    Pool("Impact", Prefabs.Impact, 2),
                    Pool("Fire", Prefabs.Fire, 2),
                    Pool(Prefabs.Arrow.name, Prefabs.Arrow, 20),
                },
            });
            var orderFlag = Prefabs.OrderFlag.GetComponent<OrderFlag>();
            Add<NewBattlefield>("Managers/Battlefield", new
            {
                Players = new List<BattlePlayer> { player, enemy },
                FlagPrefab = Prefabs.Flag,
                ActiveOrderFlagPrefab = orderFlag,
            });
            Add<EnemyWaveManager>("Managers/Waves", new
            {
                Waves = tutorial ? new List<WaveHolder>() : Assets.Waves.Select(w => new WaveHolder { Wave = w, Id = w.name, FlagsToSpawn = new List<FlagHolder>() }).ToList(),
                SpawnArea = enemy.SpawnArea,
                AutoSpawn = !tutorial,
                AutoStart = false,
                OverrideFateLevels = tutorial,
                FateLevelsOverride = new List<int> { 40, 100, 200 },
            });
            // Applied to the same component after Add, so the endless wave data is set last.
            Kit.Set(Kit.Obj("Managers/Waves").GetComponent<EnemyWaveManager>(), Assets.EndlessWaveData());
            Add<FateManager>("Managers/Fate", new { basicFateRerollCost = 50 });
            Add<StatsManager>("Managers/Stats");
            GameObject range = Kit.Obj("Managers/Targeting/CastEffectRange");
            range.layer = Layers.NoClick;
            GameObject sphere = Kit.Obj("Managers/Targeting/MovingSphere");
            sphere.layer = Layers.NoClick;
            // A kinematic body with a trigger collider lets the sphere get trigger events without
            // being pushed by physics.
            sphere.AddComponent<SphereCollider>().isTrigger = true;
            sphere.AddComponent<Rigidbody>().isKinematic = true;
            Add<TargetingManager>("Managers/Targeting", new { CastEffectRange = range, MovingSphere = Add<TargetingFlagCatcher>("Managers/Targeting/MovingSphere") });
            // One AbilityManager gets the whole list, then CreateAbility runs for each entry, so
            // Assets.Abilities must already be filled.
            Assets.Abilities.ForEach(Add<AbilityManager>("Managers/Abilities", new { ScriptableAbilities = Assets.Abilities }).CreateAbility);
            Add<TickAbilityManager>("Managers/TickAbilities");
            Add<DpsManager>("Managers/Dps");
            Add<ModifierManager>("Managers/Modifiers");
            Add<CozyWeather>("Managers/Weather");
            Add<WeatherController>("Managers/Weather", new
            {
                Profiles = Assets.Weathers,
                CurrentProfile = Assets.Weathers[tutorial ? 1 : 0],
                StartWithWeather = true,
                _forceWeather = tutorial,
            });
            // Only Map1 loads mods and starts with 400 wood and 300 stone.
            if (!tutorial)
            {
                Add<ModLoader>("Managers/ModLoader");
                Add<StartingResources>("Managers/StartingResources", new
                {
                    startingResources = new List<PlayerResource> { new PlayerResource(Assets.Wood, 400), new PlayerResource(Assets.Stone, 300) },
                });
            }
            Add<BuildingsManager>("Managers/Buildings", new
            {
                StartingBuildings = new List<BuildingsManager.StartingBuilding>
                {
                    new BuildingsManager.StartingBuilding { BuildingSlotID = "Townhall", BuildingID = "Townhall", BuildingLevel = 0 },
                },
                BuildingSlots = slots.Where(s => s.gameObject.activeSelf).ToList(),
            });
        }

        static FactoryType Pool(string id, GameObject prefab, int amount)
        {
            return Kit.Fill(new FactoryType { Id = id, AmountOnStart = amount, Prefabs = new List<GameObject> { prefab } });
        }

        /// <summary>
        /// TutorialScript with its start points, five goblin spawns, the placements (slots the
        /// raids reveal) and the "Gates" trigger whose entering starts the first raid.
        /// </summary>
        static void Tutorial(BattlePlayer player, BattlePlayer enemy)
        {
            GameObject Slot(string id) => Kit.Obj("Slots/" + id);
            // Five spawns along z 40 at x -20, -10, 0, 10 and 20.
            var spawns = Enumerable.Range(0, 5).Select(i => At("Tutorial/GoblinSpawn" + i, new Vector3((i - 2) * 10, 0, 40)).transform).ToList();
            Add<TutorialScript>("Tutorial", new
            {
                Player = player,
                Ai = enemy,
                GalahadStart = At("Tutorial/GalahadStart", new Vector3(0, 0, -8)).transform,
                TroopOneStart = At("Tutorial/TroopOneStart", new Vector3(-6, 0, -8)).transform,
                TroopTwoStart = At("Tutorial/TroopTwoStart", new Vector3(6, 0, -8)).transform,
                GoblinSpawns = spawns,
                WoodPlacement = Slot("Wood"),
                StonePlacement = Slot("Stone"),
                BarracksPlacement = Slot("Barracks"),
                FarmPlacement = Slot("Farm"),
                FarmTwoPlacement = Slot("FarmTwo"),
                TowerPlacement = Slot("Tower"),
                TowerTwoPlacement = Slot("TowerTwo"),
            });
            // At z 15 the gates lie between the town and the tower slots at z 20.
            GameObject gates = At("Tutorial/Gates", new Vector3(0, 0, 15));
            gates.layer = Layers.NoClick;
            var box = gates.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(20, 4, 4);
            // The trigger box gets a kinematic body and sits on the NoClick layer.
            gates.AddComponent<Rigidbody>().isKinematic = true;
            // The trigger reports under the Id "Gates".
            Add<SoltaVex.Citizens.EventTrigger>("Tutorial/Gates", new { Id = "Gates" });
        }
    }
}
