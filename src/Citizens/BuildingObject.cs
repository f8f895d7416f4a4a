/*
 * UnitObject subtype for buildings, creatable from the asset menu; it adds no members of its own.
 */
using UnityEngine;
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens
{
    [CreateAssetMenu(fileName = "Unit_B_", menuName = "SoltaVex/New Building Unit", order = 1)]
    [System.Serializable]
    public class BuildingObject : UnitObject
    {

    }
}
