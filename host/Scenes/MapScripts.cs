using System.Collections.Generic;
using System.Linq;
using BelroTor.Cozy;
using Host.Content;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Cultures;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// What the maps with their own script add to the battle map template: "Map6" (raids each
    /// minute, a barbarian tower) and "Map8" (a fate roll every third minute, a caravan route to
    /// the market, torches lit at night).
    /// </summary>
    public static class MapScripts
    {
        public static void Add(string scene)
        {
            if (scene == "Map6")
            {
                Map6();
            }
            else if (scene == "Map8")
            {
                Map8();
            }
        }

        static GameObject At(string path, Vector3 position)
        {
            GameObject go = Kit.Obj(path);
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// Map6: the script's raids replace the waves; a spearman squad guards a point, raids come
        /// from two places and the enemy's arrow tower stands on its own slot.
        /// </summary>
        static void Map6()
        {
            Kit.Obj("Managers/Waves").GetComponent<EnemyWaveManager>().AutoSpawn = false;
            Prefabs.Part<Map6>(Kit.Obj("MapScript"), new
            {
                Waves = Assets.Map6Raids.Select(w => new WaveHolder { Wave = w, Id = w.name, FlagsToSpawn = new List<FlagHolder>() }).ToList(),
                PositionsOfInterest = new List<Transform> { At("MapScript/Guard", new Vector3(-35, 0, 35)).transform },
                RaidPositions = new List<Transform> { At("MapScript/Raid0", new Vector3(-20, 0, 45)).transform, At("MapScript/Raid1", new Vector3(20, 0, 45)).transform },
            });
            Civilisation enemy = Kit.Obj("Enemy/Civilisation").GetComponent<Civilisation>();
            GameObject slotGo = At("MapScript/TowerSlot", new Vector3(30, 0, 25));
            var box = slotGo.AddComponent<BoxCollider>();
            box.size = new Vector3(8, 1, 8);
            GameObject icon = Kit.Obj("MapScript/TowerSlot/Visual/Icon");
            var slot = Prefabs.Part<BuildingSlot>(slotGo, new
            {
                ID = "BarbTower",
                Owner = enemy,
                _visual = Kit.Obj("MapScript/TowerSlot/Visual"),
                _placementPoint = Kit.Obj("MapScript/TowerSlot/Placement"),
                visualIconGO = icon,
                visualIcon = icon.AddComponent<SpriteRenderer>(),
                LockVisual = Kit.Obj("MapScript/TowerSlot/Lock"),
            });
            Kit.Obj("MapScript/TowerSlot/Lock").SetActive(false);
            GameObject tower = Object.Instantiate(Assets.BarbTower.gameObject, Kit.Obj("MapScript/TowerSlot/Placement").transform);
            tower.name = "BarbArrowTowerT1";
            Kit.Set(tower.GetComponent<Building>(), new { BuildOnStart = true, BuildingSlot = slot });
        }

        /// <summary>
        /// Map8: MapEightScript; a caravan route from the west road past the town to the market
        /// in the east; torches whose light the night effect turns on; the day starts in the
        /// afternoon.
        /// </summary>
        static void Map8()
        {
            Prefabs.Part<MapEightScript>(Kit.Obj("MapScript"));
            Kit.Obj("Managers/Weather").GetComponent<CozyWeather>().currentTicks = 250;
            BattlePlayer player = Kit.Obj("Player").GetComponent<BattlePlayer>();
            GameObject start = At("MapScript/CaravanStart", new Vector3(-30, 0, -25));
            var area = Prefabs.Part<SpawnArea>(start, new { SpawnPoints = new List<GameObject> { start }, _battlePlayer = player });
            var route = new CaravanRoute
            {
                SpawnPoint = area,
                Waypoints = new List<GameObject> { At("MapScript/Road0", new Vector3(0, 0, -25)), At("MapScript/Road1", new Vector3(30, 0, -25)) },
            };
            Prefabs.Part<CaravanHandler>(Kit.Obj("MapScript/Caravans"));
            Prefabs.Part<CaravanManager>(Kit.Obj("MapScript/Caravans"), new
            {
                _routes = new List<CaravanRoute> { route },
                _secondsInterval = new Vector2(20, 30),
                _caravanTypes = new List<CaravanPrototype> { Assets.CaravanType },
            });
            GameObject market = At("MapScript/Market", new Vector3(30, 0, -25));
            market.layer = Layers.NoClick;
            var trigger = market.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(6, 4, 6);
            market.AddComponent<Rigidbody>().isKinematic = true;
            Prefabs.Part<CaravanDestination>(market);
            GameObject light = Kit.Obj("MapScript/Torches/Light");
            light.SetActive(false);
            Prefabs.Part<NightEffect>(Kit.Obj("MapScript/Torches"), new { Effect = light });
        }
    }
}
