/*
 * Holds the player's resource amounts, per-resource production boosts and storage capacities for
 * the whole session, and raises change events through ActionsManager when amounts move. Amounts
 * live in PlayerResource entries created on first add or set. Adding passes through the entry's
 * modifiers and its storage capacity, while the plain take subtracts directly. Gold survives
 * ResetResourcesAtMapStart, and gold changes also fire a global gold event. Start publishes the
 * instance to ModdingApi.Resources, so modding code calls these same methods through IResources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WusModApi;

namespace SoltaVex.Citizens.Resources {
    public class ResourcesManager : MonoBehaviour, IResources {
        public static ResourcesManager instance;
        public List<Resource> GameResource = new();
        public List<PlayerResource> PlayerResources = new();

        /// <summary>
        /// Per-resource boost totals: the Add and Remove methods adjust them additively, the
        /// getters return 0 for unknown resources, and map start sets them to zero.
        /// </summary>
        public Dictionary<Resource, float> productionMultiplierBoost = new();
        public Dictionary<Resource, float> productionSpeedBoost = new();

        // resource storages
        [Header("Storages")]
        private int StartingStorageCapacity = int.MaxValue;
        /// <summary>
        /// Flags capacity, set in Awake and restored by ResetResourcesAtMapStart.
        /// </summary>
        public int StartingFlagAmounts = 1;
        /// <summary>
        /// Capacity per storage. Awake adds Main, Flags and Catapults, and ResetResourcesAtMapStart
        /// adds Mana. Reading a storage not yet present throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ResourceStorage, int> _storageCapacities = new();

        // special resources
        [SerializeField, Header("Special Resources")] public Resource goldResource;
        public Resource flagResource;

        private void Awake() {
            if (instance == null) {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else {
                // A duplicate destroys its whole GameObject and returns before the capacity keys
                // are added, so only the surviving instance fills _storageCapacities.
                Destroy(gameObject);
                return;
            }

            _storageCapacities.Add(ResourceStorage.Main, StartingStorageCapacity);
            _storageCapacities.Add(ResourceStorage.Flags, StartingFlagAmounts);
            _storageCapacities.Add(ResourceStorage.Catapults, 0);
        }

        private void Start() {
            ModdingApi.Resources = this;
            // Seeds a zero boost for each game resource, keeping entries already present.
            foreach (var resource in GameResource) {
                if (!productionMultiplierBoost.ContainsKey(resource)) productionMultiplierBoost.Add(resource, 0);
                if (!productionSpeedBoost.ContainsKey(resource)) productionSpeedBoost.Add(resource, 0);
            }
        }

        /// <summary>
        /// Passes true for considerCapacity, so starting amounts respect storage limits and still
        /// pass through the modifiers of resources already held.
        /// </summary>
        public void AddStartingResources(List<PlayerResource> resources) {
            foreach (var item in resources) {
                AddResource(item.Resource, item.Amount, "", true);
            }
        }

        /// <summary>
        /// Zeroes all boosts and every non-gold amount, gives those resources empty modifier lists,
        /// and restores the Flags, Catapults and Mana capacities. Main capacity is left unchanged,
        /// and none of these resets raises a change event.
        /// </summary>
        public void ResetResourcesAtMapStart() {
            foreach (var resource in GameResource) {
                productionMultiplierBoost[resource] = 0;
                productionSpeedBoost[resource] = 0;

                if (resource != goldResource) {
                    SetResource(resource, 0, new List<Modifier>());
                }
            }

            _storageCapacities[ResourceStorage.Flags] = StartingFlagAmounts;
            _storageCapacities[ResourceStorage.Catapults] = 0;
            _storageCapacities[ResourceStorage.Mana] = 0;
        }


        /// <summary>
        /// An unknown name gives null, which the Resource overload ignores without logging.
        /// </summary>
        public void AddResource(string resource, int amount, string description = "",
            bool considerCapacity = true) {
            var resourceData = GameResource.FirstOrDefault(n => n.Name == resource);

            AddResource(resourceData, amount, description, considerCapacity);
        }

        /// <summary>
        /// Unlike the Resource overload of SetResource, this raises a change event with the new
        /// total as the amount, and it logs an error for an unknown name.
        /// </summary>
        public void SetResource(string resource, int amount) {
            var resourceData = GameResource.FirstOrDefault(n => n.Name == resource);
            if (resourceData != null) {
                PlayerResource playerResource = GetPlayerResource(resourceData);
                if (playerResource == null) {
                    playerResource = new PlayerResource(resourceData, amount);
                    PlayerResources.Add(playerResource);
                }
                playerResource.Amount = amount;
                ActionsManager.instance.Resources.CallResourceChange(playerResource, amount);
            }
            else {
                Debug.LogError("MOD ERROR - wrong resource ID: " + resource);
            }
        }

        /// <summary>
        /// For a resource already held, the modifier bonus from GetAddedAmounts is added to the
        /// amount. If amount plus bonus would push the total above capacity and considerCapacity is
        /// true, the amount becomes exactly the room left and the bonus is dropped. Example:
        /// capacity 100, held 90, adding 20 with a +5 bonus gives 115, so 10 is added for a total
        /// of 100. A first-time resource is created with the raw amount, skipping modifiers and
        /// capacity. The change event receives the amount actually applied.
        /// </summary>
        public void AddResource(Resource resource, int amount, string description = "",
            bool considerCapacity = true) {
            if (resource == null) return;

            PlayerResource playerResource = GetPlayerResource(resource);
            if (playerResource != null) {
                double amountAfterProduction = amount + playerResource.Amount;
                //added amounts via modifiers
                int modAmounts = GetAddedAmounts(playerResource, description, amount);

                double totalAmount = amountAfterProduction + modAmounts;
                int resourceCap = GetCapacity(resource);
                if (totalAmount > resourceCap && considerCapacity) {
                    amount = resourceCap - playerResource.Amount;
                }
                else {
                    amount = amount + modAmounts;
                }
            }

            if (playerResource != null) {
                playerResource.Amount += amount;
            }
            else {
                playerResource = new PlayerResource(resource, amount);
                PlayerResources.Add(playerResource);
            }

            ActionsManager.instance.Resources.CallResourceChange(playerResource, amount);

            if (resource == goldResource) {
                ActionsManager.instance.Resources.CallGlobalGoldChange();
            }
        }

        /// <summary>
        /// Sums the change each matching modifier makes, where a modifier matches if its
        /// Description is "ANY" or equals the given description. Each change is (int)(amount *
        /// mod.Amount) - amount, truncated toward zero. Example: amount 10 with a 1.25 modifier
        /// gives 12 - 10 = 2. A negative change counts only with IsNegative set, and a positive one
        /// only with IsPositive set. A non-stackable modifier is skipped when an earlier counted
        /// modifier had the same UniqueId.
        /// </summary>
        private int GetAddedAmounts(PlayerResource playerResource, string description,
            int amount) {
            int modAmounts = 0;

            var uniqueIds = new List<string>();
            foreach (var mod in playerResource.Modifiers) {
                if (mod.Description != "ANY" && mod.Description != description) continue;
                if (!mod.Stackable && uniqueIds.Contains(mod.UniqueId)) continue;

                var modifiedAmount = (int) (amount * mod.Amount) - amount;

                Debug.Log((amount * mod.Amount) + " -" + amount + " = " + modifiedAmount);
                if (modifiedAmount < 0 && !mod.IsNegative) modifiedAmount = 0;
                if (modifiedAmount > 0 && !mod.IsPositive) modifiedAmount = 0;
                modAmounts += modifiedAmount;
                uniqueIds.Add(mod.UniqueId);
            }

            return modAmounts;
        }


        /// <summary>
        /// Overwrites the amount and the modifier list without raising any change event.
        /// </summary>
        public void SetResource(Resource resource, int amount, List<Modifier> modifier) {
            PlayerResource playerResource = GetPlayerResource(resource);
            if (playerResource == null) {
                PlayerResources.Add(new PlayerResource(resource, amount, modifier));
            }
            else {
                playerResource.Amount = amount;
                playerResource.Modifiers = modifier;
            }
        }

        //Used for production taking
        public void TakeResource(Resource resource, int amount) {
            if (resource == null) return;

            PlayerResource playerResource = GetPlayerResource(resource);
            if (playerResource != null) {
                playerResource.Amount -= amount;
            }

            ActionsManager.instance.Resources.CallResourceChange(GetPlayerResource(resource), amount);

            if (resource == goldResource) {
                ActionsManager.instance.Resources.CallGlobalGoldChange();
            }
        }

        /// <summary>
        /// Modifiers matching the description adjust the amount taken. Example: taking 10 with a
        /// 0.8 modifier marked IsNegative gives -2, so 8 is taken. This overload raises no gold
        /// event.
        /// </summary>
        public void TakeResource(Resource resource, int amount, string description) {
            if (resource == null) return;

            PlayerResource playerResource = GetPlayerResource(resource);
            int modAmounts = GetAddedAmounts(playerResource, description, amount);
            amount = amount + modAmounts;

            playerResource.Amount -= amount;

            ActionsManager.instance.Resources.CallResourceChange(playerResource, amount);
        }

        /// <summary>
        /// False when the resource has no entry; an amount exactly equal to the one held passes.
        /// </summary>
        public bool HasResources(Resource resource, int amount, bool checkLocked = true) {
            PlayerResource playerResource = GetPlayerResource(resource);
            return playerResource != null && playerResource.Amount >= amount;
        }

        public bool HasResources(IEnumerable<PlayerResource> resources, bool checkLocked = true) {
            return resources.All(item => HasResources(item.Resource, item.Amount, checkLocked));
        }

        /// <summary>
        /// Scales every cost by multiple. Example: a cost of 5 wood with multiple 3 needs 15 wood.
        /// An empty list returns true.
        /// </summary>
        public bool HasResources(IEnumerable<PlayerResource> resources, int multiple, bool checkLocked = true) {
            return resources.All(item => HasResources(item.Resource, item.Amount * multiple, checkLocked));
        }

        /// <summary>
        /// Matches by reference, while the string overloads below match by Resource.Name.
        /// </summary>
        private PlayerResource GetPlayerResource(Resource resource) {
            return PlayerResources.FirstOrDefault(item => item.Resource == resource);
        }

        public PlayerResource GetPlayerResource(string resource) {
            return PlayerResources.FirstOrDefault(item => item.Resource.Name == resource);
        }

        public Resource GetGameResource(string resource) {
            return GameResource.FirstOrDefault(item => item.Name == resource);
        }

        /// <summary>
        /// Returns 0 when the resource is not held.
        /// </summary>
        public int GetPlayerResourceAmount(string resource) {
            return PlayerResources.FirstOrDefault(item => item.Resource.Name == resource)?.Amount ?? 0;
        }

        public int GetPlayerResourceAmount(Resource resource) {
            return PlayerResources.FirstOrDefault(item => item.Resource == resource)?.Amount ?? 0;
        }

        public float GetMultiplierBoost(Resource resource) {
            if (!productionMultiplierBoost.ContainsKey(resource)) return 0;

            return productionMultiplierBoost[resource];
        }

        /// <summary>
        /// Creates the entry if it is missing and adds to it otherwise; RemoveMultiplierBoost
        /// subtracts and ignores unknown resources.
        /// </summary>
        public void AddMultiplierBoost(Resource resource, float multi) {
            if (!productionMultiplierBoost.ContainsKey(resource)) productionMultiplierBoost.Add(resource, multi);
            else productionMultiplierBoost[resource] += multi;
        }

        public void RemoveMultiplierBoost(Resource resource, float multi) {
            if (!productionMultiplierBoost.ContainsKey(resource)) return;

            productionMultiplierBoost[resource] -= multi;
        }

        public float GetSpeedBoost(Resource resource) {
            if (!productionSpeedBoost.ContainsKey(resource)) return 0;

            return productionSpeedBoost[resource];
        }

        /// <summary>
        /// Same additive rule as the multiplier boost, applied to production speed.
        /// </summary>
        public void AddSpeedBoost(Resource resource, float speed) {
            if (!productionSpeedBoost.ContainsKey(resource)) productionSpeedBoost.Add(resource, speed);
            else productionSpeedBoost[resource] += speed;
        }

        public void RemoveSpeedBoost(Resource resource, float speed) {
            if (!productionSpeedBoost.ContainsKey(resource)) return;

            productionSpeedBoost[resource] -= speed;
        }


        public PlayerResource GetPlayerGold() {
            return PlayerResources.FirstOrDefault(item => item.Resource == goldResource);
        }

        public int GetGoldAmount() {
            return PlayerResources.FirstOrDefault(item => item.Resource == goldResource)?.Amount ?? 0;
        }

        public void SetGold(int amount) {
            SetResource(goldResource, amount, new List<Modifier>());
        }

        public bool HasGold(int amount) {
            return HasResources(goldResource, amount);
        }

        public void AddGold(int amount) {
            AddResource(goldResource, amount);
        }

        public void TakeGold(int amount) {
            TakeResource(goldResource, amount);
        }


        /// <summary>
        /// Returns the capacity of the storage that the resource belongs to.
        /// </summary>
        public int GetCapacity(Resource resource) {
            return _storageCapacities[resource.Storage];
        }

        public int GetCapacity(ResourceStorage resourceStorage) {
            return _storageCapacities[resourceStorage];
        }

        /// <summary>
        /// Compares one resource's amount with the whole storage capacity; other resources in that
        /// storage are not counted.
        /// </summary>
        public bool IsStorageFull(ResourceStorage storage, string resource) {
            return GetPlayerResourceAmount(resource) >= GetCapacity(storage);
        }

        public bool IsStorageFull(ResourceStorage storage, Resource resource) {
            return GetPlayerResourceAmount(resource) >= GetCapacity(storage);
        }

        /// <summary>
        /// Adds amount to the storage, and amount may be negative. It then raises a change event
        /// for every held resource, whatever its storage, with the capacity change as the amount.
        /// </summary>
        public void ChangeStorageCapacity(ResourceStorage resourceStorage, int amount) {
            _storageCapacities[resourceStorage] += amount;

            foreach (PlayerResource playerResource in PlayerResources) {
                ActionsManager.instance.Resources.CallResourceChange(GetPlayerResource(playerResource.Resource),
                    amount);
            }
        }

        /// <summary>
        /// Only Main and Flags change here. Main stops at int.MaxValue, its unlimited start.
        /// </summary>
        public void ChangeAllStorageCapacity(int amount) {
            _storageCapacities[ResourceStorage.Main] = (int)Math.Min((long)_storageCapacities[ResourceStorage.Main] + amount, int.MaxValue);
            _storageCapacities[ResourceStorage.Flags] += amount;
        }
    }
}
