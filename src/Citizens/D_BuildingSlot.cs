/*
 * Inspector context-menu helper that asks the referenced BuildingSlot to build the referenced
 * Building.
 */
using SoltaVex.Citizens.Buildings;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class D_BuildingSlot : MonoBehaviour
    {
        public BuildingSlot BuildingSlot;
        public Building Building;

        [ContextMenu("Build")]
        public void Build()
        {
            BuildingSlot.Build(Building);
        }
    }
}
