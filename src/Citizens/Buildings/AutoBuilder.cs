/*
 * Registers itself with the level manager on wake and keeps a list of placables whose game objects
 * it can destroy. BuildBuildings removes the builder's own game object.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Placables;
using SoltaVex.Citizens.UI;
using UnityEngine;

namespace SoltaVex.Citizens.Buildings
{
    public class AutoBuilder : MonoBehaviour
    {
        public List<Placable> Buildings = new List<Placable>();

        void Awake()
        {
            LevelManager.instance.AutoBuilder = this;
        }

        async
            public void
            BuildBuildings()
        {
            Destroy(gameObject);
        }

        public void DestroyBuildings()
        {
            foreach (var building in Buildings)
            {
                // Null entries, such as placables already destroyed, are skipped.
                if (building != null) Destroy(building.gameObject);
            }
        }
    }
}
