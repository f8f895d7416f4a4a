/*
 * Builds a custom map from a folder on disk. CustomStart loads the "level" asset bundle,
 * instantiates its "Hierarchy" object and compiles an optional MapScript.cs through ScriptLoader.
 * It then collects enemy spawn points, turns the marker objects named in World.json into locations
 * and building slots, applies Weather.json, and rescans three pathfinding graphs. Load stores the
 * level root in the shared Hierarchy field, and LoadWaves and CreateSlots search that object by
 * child name, so they depend on Load running first. The nested serializable classes are the JSON
 * shapes read here and by ModLoader through JsonUtility.
 */
using Databox;

using Pathfinding;


using RoslynCSharp;

using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using SoltaVex.Citizens.Troops;
using System;

namespace SoltaVex.Citizens
{
    public class BundleLoader : MonoBehaviour
    {
        /// <summary>
        /// Must contain graphs named "Main Ground", "Burrow Graph" and "Flying", which ScanGraph
        /// looks up by name and casts to Recast or Grid graphs.
        /// </summary>
        public AstarPath PathFinder;
        /// <summary>
        /// Set by Load to the instantiated level root, or to null when the bundle has no
        /// "Hierarchy" asset; LoadWaves and CreateSlots search its children by exact name.
        /// </summary>
        public GameObject Hierarchy;
        /// <summary>
        /// LoadWaves replaces its SpawnPoints with the level's "EnemySpawnPoint" objects.
        /// </summary>
        public SpawnArea EnemySpawnArea;
        /// <summary>
        /// Not instantiated: CreateSlots moves this existing object onto the "SpawnArea" marker.
        /// </summary>
        public GameObject PlayerSpawnArea;

        /// <summary>
        /// Catalogue matched by Id against each slot's SlotType. The Townhall entry's Prefab object
        /// is moved in place; every other matched Prefab is instantiated per slot.
        /// </summary>
        public List<SlotDefinition> SlotDefinitions = new();

        /// <summary>
        /// Filled from World.json. CreateSlots treats null here as the file not being found.
        /// </summary>
        public IWorldDefinitions WorldDefinitions;
        /// <summary>
        /// Filled from Weather.json. SetupWeather changes nothing in WeatherController while this
        /// is null.
        /// </summary>
        public IWeatherDefinition WeatherDefinition;

        public ScriptLoader ScriptLoader;

        private void Awake()
        {
        }

        /// <summary>
        /// Order matters: Load sets Hierarchy, which LoadWaves and CreateSlots read, and the graphs
        /// are scanned last, after slot prefabs have been placed in the scene.
        /// </summary>
        public void CustomStart(DirectoryInfo mapFolder)
        {
            Debug.Log("*********** MOD LOG START ***********");
            Debug.Log($"Attempting to start a custom map from {mapFolder}");

            this.Load(mapFolder);
            this.LoadWaves();
            this.CreateSlots(mapFolder);
            this.SetupWeather(mapFolder);
            this.ScanGraph();
        }


        /// <summary>
        /// Looks for a file named exactly "Weather.json", since == on the name is an ordinal,
        /// case-sensitive match, so "weather.json" is skipped. When one is found, the controller
        /// keeps only the listed profiles and switches to CurrentProfile with TimeLeft.
        /// </summary>
        public void SetupWeather(DirectoryInfo mapFolder)
        {
            Debug.Log($"Attempting to setup weather...");
            Debug.Log($"Searching for 'Weather.json' file...");

            foreach (FileInfo file in mapFolder.GetFiles())
            {
                if (file.Name == "Weather.json")
                {
                    Debug.Log($"Weather file found, reading contents...");
                    string json = file.OpenText().ReadToEnd();
                    Debug.Log($"Attempting to load weather definition data...");
                    this.WeatherDefinition = JsonUtility.FromJson<IWeatherDefinition>(json);
                    break;
                }
            }

            if (this.WeatherDefinition != null)
            {
                Debug.Log($"Attempting to set weather...");
                // Example: with Profiles ["Rain", "Clear"] and controller profiles Clear, Snow and
                // Rain, only Snow is removed.
                WeatherController.Instance.Profiles.RemoveAll(n => !this.WeatherDefinition.Profiles.Contains(n.Id));
                GameWeatherProfile initialWeatherProfile = WeatherController.Instance.GetProfile(this.WeatherDefinition.CurrentProfile);
                WeatherController.Instance.SetWeather(initialWeatherProfile, false, this.WeatherDefinition.TimeLeft);
            }
        }

        private IEnumerator BuildGraphs()
        {
            // WaitForSeconds counts scaled game time, so the scan happens two game seconds after
            // the coroutine starts.
            yield return new WaitForSeconds(2f);

            this.ScanGraph();
        }

        /// <summary>
        /// The bundle is read from a file named "level" with no extension, directly inside the mod
        /// folder.
        /// </summary>
        [ContextMenu("Load")]
        public void Load(DirectoryInfo modFolder)
        {
            // Load bundle and store level as a game object:
            AssetBundle bundle = AssetBundle.LoadFromStream(new FileStream($"{modFolder.FullName}/level", FileMode.Open, FileAccess.Read));
            // LoadFromStream yields null for data that is not a valid bundle; a missing file
            // throws from the FileStream constructor before this check.
            if (bundle == null)
            {
                Debug.Log("ERROR Failed to load AssetBundle!. Expected 'level' file in " + modFolder.FullName);
                return;
            }

            GameObject level = bundle.LoadAsset<GameObject>("Hierarchy");
            Debug.Log("Attempting to find 'Hierarchy' GameObject");

            // A copy is instantiated. The bundle asset itself is not placed in the scene.
            this.Hierarchy = level != null ? Instantiate(level) : null;

            if (this.Hierarchy == null)
            {
                Debug.Log("ERROR No hierarchy object found.");
                // Unload(false) releases the bundle's own data but keeps assets already loaded,
                // and the instantiated copy, alive. It is called on both the failure path and the
                // success path.
                bundle.Unload(false);
                return;
            }

            // The level is placed at the world origin regardless of where it was saved.
            this.Hierarchy.transform.position = new Vector3(0, 0, 0);

            bundle.Unload(false);

            Debug.Log("Attempting to load MapScript.cs file...");
            // The map script is optional. When present, its whole text is compiled and
            // instantiated on ScriptLoader's GameObject.
            if (File.Exists($"{modFolder.FullName}/MapScript.cs"))
            {
                Debug.Log($"Script found, reading contents...");

                string scriptContent = "";
                using (StreamReader reader = new StreamReader(new FileStream($"{modFolder.FullName}/MapScript.cs", FileMode.Open, FileAccess.Read)))
                {
                    scriptContent = reader.ReadToEnd();
                }
                ScriptLoader.StartScript(scriptContent);
            }
            // Runs after the level exists, whether or not a map script was found.
            FindObjectOfType<SpatialGrid>().InitializeGrid();
        }

        [ContextMenu("Scan Graph")]
        public void ScanGraph()
        {
            // FindGraph returns the first graph whose name matches exactly.
            NavGraph groundGraph = this.PathFinder.data.FindGraph(n => n.name == "Main Ground");

            Debug.Log("Scan ground..." + groundGraph.name);
            (groundGraph as RecastGraph).Scan();

            Debug.Log("Scan burrow ground...");
            // The "BurrowGround" object is moved to layer 17 before the burrow graph is scanned,
            // so that scan already sees the new layer.
            GameObject.Find("BurrowGround").layer = 17;
            (this.PathFinder.data.FindGraph(n => n.name == "Burrow Graph")
                as RecastGraph).Scan();

            Debug.Log("Scan fly...");
            (this.PathFinder.data.FindGraph(n => n.name == "Flying")
                as GridGraph).Scan();
        }

        [ContextMenu("Create Wave")]
        public void LoadWaves()
        {
            Debug.Log("Attempting to load waves...");

            List<GameObject> spawnPoints = new List<GameObject>();

            // GetComponentsInChildren includes the root and, by default, only active objects, so
            // an inactive spawn point is not collected.
            Transform[] transforms = Hierarchy.GetComponentsInChildren<Transform>();

            Debug.Log($"looking for 'EnemySpawnPoint' objects...");

            foreach (Transform transform in transforms)
            {
                if (transform.gameObject.name == "EnemySpawnPoint")
                {
                    spawnPoints.Add(transform.gameObject);
                }
            }

            // A map without spawn points is only logged; the spawn list is still replaced, with an
            // empty one.
            if (spawnPoints.Count == 0)
            {
                Debug.Log("ERROR Spawn points not found!");
            }

            // Clear empties the old list object itself, so any other holder of that same reference
            // also sees it empty before the field gets the fresh copy.
            this.EnemySpawnArea.SpawnPoints.Clear();

            this.EnemySpawnArea.SpawnPoints = new List<GameObject>(spawnPoints);
        }

        /// <summary>
        /// Reads World.json and makes two passes over it. The first pass adds a Location component
        /// to each object named after an ILocation. The second pass handles each ISlot by SlotType
        /// and then destroys its marker object.
        /// </summary>
        public void CreateSlots(DirectoryInfo mapFolder)
        {
            Debug.Log("Attempting to create the world");
            Debug.Log("Searching for 'World.json' file...");

            foreach (FileInfo file in mapFolder.GetFiles())
            {
                if (file.Name == "World.json")
                {
                    string json = file.OpenText().ReadToEnd();
                    Debug.Log("Attempting to load world definition data...");
                    this.WorldDefinitions = JsonUtility.FromJson<IWorldDefinitions>(json);
                    break;
                }
            }

            if (this.WorldDefinitions == null)
            {
                Debug.Log("ERROR 'World.json' file not found in " + mapFolder.FullName);
                return;
            }

            // The transform list is captured once, before any marker is destroyed. When names
            // repeat, FirstOrDefault picks the first match in hierarchy order.
            List<Transform> transforms = Hierarchy.GetComponentsInChildren<Transform>().ToList();

            List<Location> localLocations = new List<Location>();

            foreach (ILocation definitionsLocation in this.WorldDefinitions.ILocations)
            {
                // Example: an ILocation with Name "Harbour" gets a Location component on the first
                // child named "Harbour"; if no child has that name, it is skipped and slots naming
                // it stay unattached.
                Transform transform = transforms.FirstOrDefault(n => n.name == definitionsLocation.Name);
                if (transform == null)
                {
                    Debug.Log($"ERROR Location object '{definitionsLocation.Name}' not found!");
                    continue;
                }
                var location = transform.gameObject.AddComponent<Location>();
                location.Id = definitionsLocation.Id;
                location.CustomName = definitionsLocation.Name;
                // Starts empty so that the slot pass below can append this location's building
                // slots.
                location.BuildingsOfInterest = new List<BuildingSlot>();

                localLocations.Add(location);
            }

            Debug.Log("Attempting to read slots...");

            bool foundSpawnArea = false;

            bool foundTownhall = false;

            foreach (ISlot slot in this.WorldDefinitions.ISlots)
            {
                Transform transform = transforms.FirstOrDefault(n => n.name == slot.Name);
                SlotDefinition slotDefinition = SlotDefinitions.FirstOrDefault(n => n.Id == slot.SlotType);

                BuildingSlot buildingSlot = null;

                // Townhall positions the Prefab object from the definition and its Building onto
                // the marker, instead of creating a new copy.
                if (slot.SlotType == "Townhall") // Townhall CenterSlot
                {
                    foundTownhall = true;

                    slotDefinition.Prefab.transform.position = transform.transform.position;
                    slotDefinition.Prefab.transform.rotation = transform.transform.rotation;

                    buildingSlot = slotDefinition.Prefab.GetComponent<BuildingSlot>();
                    buildingSlot.Building.transform.position = slotDefinition.Prefab.transform.position;
                    buildingSlot.Building.transform.rotation = slotDefinition.Prefab.transform.rotation;
                }
                else if (slot.SlotType == "SpawnArea")
                {
                    foundSpawnArea = true;

                    this.PlayerSpawnArea.transform.position = transform.transform.position;
                    this.PlayerSpawnArea.transform.rotation = transform.transform.rotation;
                }
                else
                {
                    Debug.Log($"Attempting to create slot {slot.SlotType}");

                    // Any other slot type is instantiated from the definition whose Id equals the
                    // SlotType.
                    GameObject slotToCreate = Instantiate(slotDefinition.Prefab);
                    slotToCreate.transform.position = transform.transform.position;
                    slotToCreate.transform.rotation = transform.transform.rotation;

                    buildingSlot = slotToCreate.GetComponentInChildren<BuildingSlot>();
                    // The flags are copied before SetupUnreachable, so that call sees the values
                    // from World.json. Owner is the player's civilisation.
                    buildingSlot.Unreachable = slot.Unreachable;
                    buildingSlot.OnceOnly = slot.OnceOnly;
                    buildingSlot.Owner = NewBattlefield.Instance.GetPlayerBattlePlayer().OwnerCivilisation;
                    buildingSlot.SetupUnreachable();
                }

                // Only the SpawnArea branch leaves buildingSlot null. The location is matched by
                // CustomName, which is the ILocation Name, not its Id.
                if(slot.SlotType != "SpawnArea") // Spawn Area isnt generated always
                {
                    Location location = localLocations.FirstOrDefault(n => n.CustomName == slot.Location);

                    if (location != null)
                    {
                        location.BuildingsOfInterest.Add(buildingSlot);
                    }
                }

                // Every marker is destroyed, Townhall and SpawnArea included. Unity defers the
                // actual removal until the end of the frame.
                Destroy(transform.gameObject);
            }

            // A missing Townhall or SpawnArea is only logged; the slots already built stay as they
            // are.
            if (!foundTownhall)
            {
                Debug.Log("ERROR 'Townhall' object not found!");
            }

            if (!foundSpawnArea)
            {
                Debug.Log("ERROR 'SpawnArea' object not found!");
            }
        }

        /// <summary>
        /// Shape of Waves.json and EndlessWaves.json, as deserialized by ModLoader.
        /// </summary>
        [Serializable]
        public class CustomEnemyArmy
        {
            public List<CustomEnemyWave> Waves = new();
            public int PointMultiplier = 1;

            /// <summary>
            /// FateLevelsOverride is copied to EnemyWaveManager only when this flag is true.
            /// </summary>
            public bool OverrideFateLevels = false;
            public List<int> FateLevelsOverride = new();
        }

        [Serializable]
        public class CustomEnemyWave
        {
            /// <summary>
            /// Each enemy Id is matched against the ID values of UnitsManager's GameUnitObjects.
            /// </summary>
            public List<CustomEnemy> Enemies;

            public int Points;
            public List<string> AudioClips;
            public int PointMultiplier = 1;
        }

        [Serializable]
        public class CustomEnemy
        {
            public string Id;

            /// <summary>
            /// Each Override flag and its min/max pair are copied unchanged into an
            /// EnemyWave.Definition.
            /// </summary>
            public bool OverrideSquadSize = false;
            public int MinSquadSizeOverride = 0;
            public int MaxSquadSizeOverride = 0;

            public bool IsBoss = false;
            public bool OverrideFlagNumbers = false;
            public int MinNumberOfFlags = 0;
            public int MaxNumberOfFlags = 0;
        }

        /// <summary>
        /// JsonUtility matches fields by name, so World.json keys must be exactly "ISlots" and
        /// "ILocations".
        /// </summary>
        [Serializable]
        public class IWorldDefinitions
        {
            public List<ISlot> ISlots = new();
            public List<ILocation> ILocations = new();
        }

        [Serializable]
        public class IWeatherDefinition
        {
            /// <summary>
            /// Ids of the weather profiles to keep. CurrentProfile selects the starting profile,
            /// and TimeLeft is passed to SetWeather.
            /// </summary>
            public List<string> Profiles = new();
            public string CurrentProfile;
            public int TimeLeft;
        }

        [Serializable]
        public class ISlot
        {
            /// <summary>
            /// Name of the marker object in the level. SlotType is "Townhall", "SpawnArea" or a
            /// SlotDefinition Id. Location is an ILocation Name.
            /// </summary>
            public string Name;
            public string SlotType;
            public string Location;

            public bool Unreachable;
            public bool OnceOnly;

        }

        [Serializable]
        public class ILocation
        {
            public string Id;
            /// <summary>
            /// Used both as the object name to find and as the CustomName that slots refer to.
            /// </summary>
            public string Name;
        }
    }
}
