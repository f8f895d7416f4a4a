/*
 * Holds citizen spawning data that other code shares: the citizen prefab, the spawned citizens,
 * the resources that count as food, and a traffic modifier that defaults to 0.5.
 */
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Citizens.Resources;

namespace SoltaVex.Citizens.Managers
{
    /// <summary>
    /// Responsible for citizens spawning, and food.
    /// </summary>
    public class PopulationManager : MonoBehaviour
    {
        public static PopulationManager instance;

        public List<Resource> EdibleResources = new List<Resource>();

        public GameObject CitizenPrefab;

        public List<GameObject> SpawnedCitizens = new List<GameObject>();

        public float TrafficModifier = 0.5f;

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else {
                // A duplicate loses only this component.
                Destroy(this);
            }
        }
    }
}
