/*
 * Produces a building's resource on a repeating timer once that building is built. The per-level
 * entries give the interval, shortened by the resource's speed boost, and the amount, scaled by
 * its multiplier boost. Build, destroy, victory and pause events start the timer, stop it, or
 * freeze and resume the remaining time. Update pays out the resource when the time comes and
 * reports progress toward the next payout.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Managers;

namespace SoltaVex.Citizens.Buildings {
    public class ProducedResource : MonoBehaviour {

        public Building Building;
        [SerializeField]
        private bool IsActive = false;
        private bool paused = false;

        /// <summary>
        /// Cached so GetProductionPercent can return a frozen value while paused.
        /// </summary>
        private float productionPercent = 0f;

        //next production time
        [SerializeField]
        private float _nextProductionTime = 0;
        //private timer for pausing
        private float _pausedProductionTime = 0;
        [SerializeField]
        public Resource _producedResource;
        [SerializeField]
        private List<ProductionTime> _productionTimes;
        

        [System.Serializable]
        public class ProductionTime {
            public ProducedResource Owner;

            [SerializeField]
            private int _level;

            [SerializeField]
            private float _baseTime = 0;
            //this include the resource speed multiplier!
            [SerializeField]
            private float _totalTime = 0;

            //Gets how many resources and how long  upon level up
            [SerializeField]
            private int _producedAmount = 0;

            public int Amount {
                get {
                    return GetAmount();
                }
            }
            public float Time {
                get {
                    return GetTime();
                }
            }

            /// <summary>
            /// The speed boost is capped at 0.9, so the time never drops below a tenth of the base.
            /// Base 10 with boost 0.5 gives 5; a boost of 1.2 is capped and gives 1.
            /// </summary>
            private float GetTime() {
                float resourceMultiplier = ResourcesManager.instance.GetSpeedBoost(Owner._producedResource);
                if (resourceMultiplier > 0.9) {
                    resourceMultiplier = 0.9f;
                }
                _totalTime = _baseTime - (_baseTime * resourceMultiplier);
                return _totalTime;
            }

            /// <summary>
            /// The multiplied amount is truncated: 5 with a boost of 0.5 gives 7.5, which becomes
            /// 7.
            /// </summary>
            private int GetAmount() {
                return (int)(_producedAmount * (1 + ResourcesManager.instance.GetMultiplierBoost(Owner._producedResource)));
            }

            public bool IsValid(int currentLevel) {
                // Matches only the exact level; if several entries share a level, FirstOrDefault
                // picks the first.
                if(currentLevel == _level) {
                    return true;
                }
                return false;
            }
        }


        private void Update() {
            if (IsActive && !paused && Time.time > _nextProductionTime) {

                ProductionTime productionTime = _productionTimes.FirstOrDefault(n => n.IsValid(Building.Level));

                

                if (productionTime != null) {
                    //Set next production time
                    _nextProductionTime = productionTime.Time + Time.time;
                    
                    //Add resource
                    ResourcesManager.instance.AddResource(_producedResource, productionTime.Amount);
                    ActionsManager.instance.Resources.CallBuildingProducedResource(Building, _producedResource, productionTime.Amount);
                }
                else {
                    Debug.Log("Valid production in building " + this.name + " not found!");
                }

            }
        }
        /// <summary>
        /// Sets the Owner back-references that ProductionTime needs to read the produced resource.
        /// </summary>
        private void Awake() {
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback += SetProduction;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback += StopProduction;
            ActionsManager.instance.Time.OnGamePausedCallback += PausedProduction;
            ActionsManager.instance.Game.OnLevelVictoryCallback += StopProductionGameEnd;
            
            foreach (var item in _productionTimes) {
                item.Owner = this;
            }
        }

        private void OnDestroy() {
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback -= SetProduction;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback -= StopProduction;
            ActionsManager.instance.Time.OnGamePausedCallback -= PausedProduction;
            ActionsManager.instance.Game.OnLevelVictoryCallback -= StopProductionGameEnd;
        }


        /// <summary>
        /// Expects an entry for the building's current level; without one, productionTime is null
        /// and reading Time throws.
        /// </summary>
        private void SetProduction(Building building) {
            if (building == Building) {
                
                ProductionTime productionTime = _productionTimes.FirstOrDefault(n => n.IsValid(Building.Level));
                _nextProductionTime = productionTime.Time + Time.time;
                IsActive = true;
                BuildingsManager.instance.CurrentProductionBuildings.Add(this);
            }
                
        }

        //second method to overcome GameObject filler
        private void StopProductionGameEnd() {
            StopProduction(Building);
        }

        private void StopProduction(Building building) {
            if (building == Building) {
                IsActive = false;
                if(BuildingsManager.instance != null)
                    BuildingsManager.instance.CurrentProductionBuildings.Remove(this);
            }
        }

        /// <summary>
        /// Freezes the remaining time and restores it on resume. Next at 20 and paused at 17 leaves
        /// 3; resuming at 40 sets the next time to 43.
        /// </summary>
        private void PausedProduction(bool isPaused) {
            if (isPaused) {
                _pausedProductionTime = _nextProductionTime - Time.time;
            }
            else {
                _nextProductionTime = Time.time + _pausedProductionTime;
            }

            paused = isPaused;
        }

        public float GetProductionPercent() {

            if (paused) {
                return productionPercent;
            }

            ProductionTime productionTime = _productionTimes.FirstOrDefault(n => n.IsValid(Building.Level));

            if(productionTime == null) {
                return 0;
            }

            // Example: interval 10, next payout at 16, now 10 gives 1 - 6/10 = 0.4. The interval
            // is recomputed with the current boost, so a boost change shifts the percentage.
            productionPercent = (1f - ((_nextProductionTime - Time.time) / productionTime.Time));


            return productionPercent;
        }
    }
}
