/*
 * Keeps a scene-wide registry of the standing buildings, the building slots and the production
 * entries, and answers count, presence, proximity and lookup queries over them. Awake sets the
 * single instance. Start subscribes AddBuilding and RemoveBuildingFromLists to the built and
 * destroyed building callbacks, which keeps CurrentBuildings and CurrentBuildingsScripts in step.
 * It then places the configured starting buildings into slots found by ID. Slots enter
 * BuildingSlots only through AddBuildingSlot, so a slot that is not registered when the starting
 * buildings are placed is skipped.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens.Managers {
    /// <summary>
    /// Manager for buildings 
    /// </summary>
    public class BuildingsManager : MonoBehaviour {
        public static BuildingsManager instance;
        public delegate void OnNewBuilding();
        public List<string> AvailableBuildings = new();
        public List<StartingBuilding> StartingBuildings = new();

        /// <summary>
        /// Inspector-editable entry naming which building goes into which slot when the map starts.
        /// </summary>
        [System.Serializable]
        public class StartingBuilding {
            public string BuildingSlotID;
            public string BuildingID;
            public int BuildingLevel;

            /// <summary>
            /// Resolves the building through GameplayManager and the slot through this manager's
            /// registry, and silently does nothing if either ID finds no match.
            /// </summary>
            public void BuildBuilding() {
                Building building = GameplayManager.instance.GetBuidling(BuildingID);
                if (building == null) return;

                BuildingSlot buildingSlot = BuildingsManager.instance.GetBuildingSlot(BuildingSlotID);
                if (buildingSlot == null) return;
                
                buildingSlot.Build(building, false, false);
            }
        }

        public List<GameObject> CurrentBuildings = new();
        public List<Building> CurrentBuildingsScripts = new();
        public List<Building> CurrentEnemyBuildingsScripts = new();

        public List<ProducedResource> CurrentProductionBuildings = new();

        public List<BuildingSlot> BuildingSlots = new();

        private void Awake() {
            if (instance == null) {
                instance = this;
                return;
            }

            // Only the duplicate component is destroyed, not its GameObject, so other components
            // on that object keep running.
            Destroy(this);
        }

        private void Start() {
            // The handlers are attached before the starting buildings are placed, so any
            // built-building callback raised during placement reaches the lists.
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback += AddBuilding;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback += RemoveBuildingFromLists;

            if (GameplayManager.instance != null)
                GameplayManager.instance.CallOnMapStartCallback();

            BuildStartingBuildings();
        }

        private void OnDestroy() {
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback -= AddBuilding;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback -= RemoveBuildingFromLists;
        }

        /// <summary>
        /// List.Remove drops only the first match and does nothing if the building was never added.
        /// </summary>
        public void RemoveBuildingFromLists(Building building) {
            CurrentBuildings.Remove(building.gameObject);
            CurrentBuildingsScripts.Remove(building);
        }

        /// <summary>
        /// Duplicates are not filtered, so a building reported twice is counted twice.
        /// </summary>
        public void AddBuilding(Building scriptObject) {
            CurrentBuildings.Add(scriptObject.gameObject);
            CurrentBuildingsScripts.Add(scriptObject);
        }

        public int GetSpecificBuildingAmount(string id) {
            return CurrentBuildingsScripts.Count(item => item != null && item.ID == id);
        }

        public UiCondition HasBuilding(string id) {
            // All is true on an empty list, so with no buildings the result is false with the
            // message.
            if (CurrentBuildingsScripts.All(item => item == null || item.ID != id)) {
                return new UiCondition() { Result = false, Message = "Does not have the right building" };
            }

            return new UiCondition() { Result = true };
        }

        public UiCondition HasBuildingAmount(string id, int amount) {
            // The comparison is >=, so an amount of zero passes even with no such building.
            if (CurrentBuildingsScripts.Where(item => item.ID == id).Count() >= amount) {
                return new UiCondition() { Result = true };
            }

            return new UiCondition() { Result = false, Message = "Not enough buildings of needed type" };
        }

        public int NumberOfBuildingsOfId(string id) {
            return CurrentBuildingsScripts.Count(item => item != null && item.ID == id);
        }


        /// <summary>
        /// Returns the other registered buildings whose position lies strictly closer than
        /// allowedDistance; the building itself and destroyed entries are skipped, and a null
        /// building gives an empty list. Example: with allowedDistance 5, a building at 5 is left
        /// out and one at 4.9 is included.
        /// </summary>
        public List<Building> GetBuildingsNearby(Building building, float allowedDistance) {
            List<Building> nearbyBuildings = new List<Building>();
            foreach (var buildingObject in CurrentBuildings) {
                if (buildingObject == null || building == null || buildingObject == building.gameObject) continue;
                if (Vector3.Distance(building.transform.position, buildingObject.gameObject.transform.position) <
                    allowedDistance) {
                    nearbyBuildings.Add(buildingObject.GetComponent<Building>());
                }
            }

            return nearbyBuildings;
        }

        //Needed for resource production
        public List<ProducedResource> GetProductionBuildings(Resource resource) {
            return CurrentProductionBuildings.Where(item => item._producedResource == resource).ToList();
        }

        /// <summary>
        /// Picks the entry with the highest GetProductionPercent. The lazy Where re-reads
        /// currentProduction for each candidate, so each one is compared with the best found so
        /// far, and ties keep the earlier entry. Example: percents 0.2, 0.5, 0.5 return the second
        /// entry.
        /// </summary>
        public ProducedResource GetNextProduction(Resource resource) {
            List<ProducedResource> productionBuildings = GetProductionBuildings(resource);

            if (productionBuildings.Count == 0) return null;

            if (productionBuildings.Count == 1) return productionBuildings[0];

            ProducedResource currentProduction = productionBuildings[0];
            foreach (var production in productionBuildings.Where(production =>
                         production.GetProductionPercent() > currentProduction.GetProductionPercent())) {
                currentProduction = production;
            }

            return currentProduction;
        }

        /// <summary>
        /// Null entries and buildings of type Land are not counted.
        /// </summary>
        public int GetBuildingsAmount() {
            return CurrentBuildingsScripts.Count(item =>
                item != null && item.BuildingType != BuildingType.Land);
        }

        public void BuildStartingBuildings() {
            foreach (var building in StartingBuildings) {
                building.BuildBuilding();
            }
        }

        public void AddBuildingSlot(BuildingSlot slot) {
            BuildingSlots.Add(slot);
        }

        public void RemoveBuildingSlot(BuildingSlot slot) {
            BuildingSlots.Remove(slot);
        }

        /// <summary>
        /// Returns the first slot whose ID matches, or null when none does.
        /// </summary>
        public BuildingSlot GetBuildingSlot(string slotID) {
            foreach (var item in BuildingSlots.Where(item => item.ID == slotID)) {
                return item;
            }

            return null;
        }
    }
}
