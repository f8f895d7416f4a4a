/*
 * Half a second after Start, passes the serialized startingResources list once to
 * ResourcesManager.AddStartingResources; AddRes is public, so other code can also call it
 * directly.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class StartingResources : MonoBehaviour
    {
        [SerializeField] private List<PlayerResource> startingResources = new();

        private void Start()
        {
            Invoke("AddRes", 0.5f);
        }

        public void AddRes()
        {
            ResourcesManager.instance.AddStartingResources(startingResources);
        }
    }
}
