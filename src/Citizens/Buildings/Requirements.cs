/*
 * Checks whether a building's prerequisites hold by querying the gameplay, buildings and resources
 * managers. RequirementsMet runs the additional checks first: building instance counts, the sun
 * click, and required or forbidden strings. It then checks resource amounts and minimum building
 * counts, and returns false at the first failure.
 */
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using System.Collections.Generic;
using UnityEngine;


namespace SoltaVex.Citizens.Buildings {
    
    [System.Serializable]
    public class Requirements {

        [System.Serializable]
        public class AdditionalRequirements {

            //if 1, we count it
            public int IsTurn = 0;
            public bool PressedSunIcon;
            [System.Serializable]
            public class BuildingInstances {
                public Building Building;
                public int Value;
            }
            public List<BuildingInstances> HasMinInstances = new List<BuildingInstances>();
            public List<BuildingInstances> HasMaxInstances = new List<BuildingInstances>();
            public List<string> MustHaveStringSet = new List<string>();
            public List<string> CanNotHaveStringSet = new List<string>();

            public bool CheckAdditionals() {
                if (!CheckInstances()) {
                    return false;
                }
                if (PressedSunIcon && !GameplayManager_Old.instance.LevelStats.ClickedSun) {
                    return false;
                }
                foreach (var str in MustHaveStringSet) {
                    // Empty entries are ignored in both string lists.
                    if (str != string.Empty) {
                        if (!GameplayManager_Old.instance.LevelStats.StringSet.Contains(str)) {
                            return false;
                        }
                    }
                }
                foreach (var str in CanNotHaveStringSet) {
                    if (str != string.Empty) {
                        if (GameplayManager_Old.instance.LevelStats.StringSet.Contains(str)) {
                            return false;
                        }
                    }
                }
                return true;
            }
            /// <summary>
            /// The minimum is inclusive and the maximum exclusive. With Value 3, the minimum needs
            /// at least 3 instances, while the maximum fails at 3 and so allows at most 2.
            /// </summary>
            private bool CheckInstances() {
                foreach (var instance in HasMinInstances) {
                    if (BuildingsManager.instance.GetSpecificBuildingAmount(instance.Building.ID) < instance.Value) {
                        return false;
                    }
                }
                foreach (var instance in HasMaxInstances) {
                    if (BuildingsManager.instance.GetSpecificBuildingAmount(instance.Building.ID) >= instance.Value) {
                        return false;
                    }
                }
                return true;
            }
        }

        public AdditionalRequirements Additionals;

        public List<HasResource> ResourceRequirements = new List<HasResource>();

        public List<HasBuilding> BuildingRequirements = new List<HasBuilding>();

        

        public bool RequirementsMet() {
            if (!Additionals.CheckAdditionals()) {
                return false;
            }

            foreach (HasResource resource in ResourceRequirements) {

                PlayerResource localResource = ResourcesManager.instance.GetPlayerResource(resource.Resource.Name);

                // A nonnegative amount needs the player to hold at least that much. A negative
                // amount passes only when the player's amount is below it, so -5 needs -6 or
                // lower.
                if (resource.Amount >= 0) {
                    if (!ResourcesManager.instance.HasResources(resource.Resource, resource.Amount)) {
                        return false;
                    }
                }
                //this is to allow negative requirements
                else {
                    if(localResource.Amount >= resource.Amount) {
                        return false;
                    }
                }

            }
            foreach (HasBuilding building in BuildingRequirements) {

                int currentAmount = 0;

                // Counts by scanning every current building and comparing IDs; objects without a
                // Building component are skipped.
                foreach (GameObject placeableInList in BuildingsManager.instance.CurrentBuildings) {
                    Building localBuilding = placeableInList.GetComponent<Building>();
                    if (localBuilding) {
                        if (localBuilding.ID == building.ID) {
                            currentAmount += 1;
                        }
                    }
                }

                if (currentAmount < building.Amount) {
                    return false;
                }
            }

            return true;
        }
    }
    /// <summary>
    /// Empty base shared by HasBuilding and HasResource.
    /// </summary>
    [System.Serializable]
    public class Requirement {}

    [System.Serializable]
    public class HasBuilding : Requirement {
        public string ID;
        public int Amount;
    }
    
    [System.Serializable]
    public class HasResource : Requirement {
        public Resource Resource;
        public int Amount;
    }
}
