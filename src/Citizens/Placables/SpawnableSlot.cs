/*
 * On Start, rolls a percentage and instantiates at most one prefab from AllowedSpawnables as a
 * child of this slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens.Placables {
    public class SpawnableSlot : MonoBehaviour, I_SpawnableSlot {
        public List<SpawnableObject> AllowedSpawnables = new();

        public void Start() {
            Spawn();
        }

        public void Spawn() {
            // Integer Random.Range excludes the maximum, so the roll is 0 to 99, and the ranges
            // are inclusive at both ends. When ranges overlap, the last matching entry wins.
            // Example: with [0,49] and [40,99], a roll of 45 spawns the second object. A roll
            // outside every range spawns nothing.
            int spawnPercentage = Random.Range(0, 100);
            GameObject objectToSPawn = null;
            foreach (var item in AllowedSpawnables.Where(item =>
                         spawnPercentage >= item.MinimumSpawnPercentage &&
                         spawnPercentage <= item.MaximumSpawnPercentage).Where(item => item != null)) {
                objectToSPawn = item.Object;
            }

            if (objectToSPawn == null) return;
            GameObject newObject = Instantiate(objectToSPawn, transform.position, Quaternion.identity);
            newObject.transform.parent = gameObject.transform;
        }
    }

    [System.Serializable]
    public class SpawnableObject {
        public GameObject Object;
        public int MinimumSpawnPercentage;
        public int MaximumSpawnPercentage;
    }
}
