/*
 * A component that holds a Placable reference and a list of GatheringResource entries. Each entry
 * pairs a Resource with an Amount, an Interval and an Enabled flag that starts true.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Placables;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Income : MonoBehaviour
    {
        public Placable Placable;
        public List<GatheringResource> Resources;

        private void Start()
        {
        }
        
        private void OnDestroy()
        {
        }
        
        public void Activate()
        {
            foreach (var resource in Resources)
            {
            }
        }

        public class GatheringResource
        {
            public int Amount;
            public Resource Resource;
            public int Interval;
            public bool Enabled = true;
        }
    }
}
