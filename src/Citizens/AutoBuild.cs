/*
 * Builds the configured building into a slot, in Start when BuildOnStart is set or whenever Build
 * is called, passing the cost and sound flags through.
 */
using SoltaVex.Citizens.Buildings;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class AutoBuild : MonoBehaviour
    {
        public Building Building;
        public BuildingSlot slot;
        public bool BuildOnStart;
        public bool TakeCosts;
        public bool SuppressSound = true;

        void Start()
        {
            // Falls back to a BuildingSlot on the same object when none is assigned.
            if (slot == null)
            {
                slot = GetComponent<BuildingSlot>();
            }

            if (BuildOnStart)
            {
                Build();
            }
        }

        public void Build()
        {
            slot.Build(Building, TakeCosts, SuppressSound);
        }
    }
}
