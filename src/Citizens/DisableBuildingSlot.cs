/*
 * Locks the owning building's slot for TimeToDisable seconds, 10 by default; does nothing when the
 * building has no slot.
 */
using SoltaVex.Citizens.Buildings;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class DisableBuildingSlot : MonoBehaviour
    {
        public Building Building;
        public int TimeToDisable = 10;

        public void DisableSlot()
        {
            if (Building.BuildingSlot !=  null)
            {
                Building.BuildingSlot.Lock(TimeToDisable, true);
            }
        }
    }
}
