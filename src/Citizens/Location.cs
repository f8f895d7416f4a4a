/*
 * Reports Flag objects that enter or leave this location's trigger collider, both to the flag and
 * to the units' action handler.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Location : MonoBehaviour
    {
        [HideInInspector] public string CustomName;

        public List<BuildingSlot> BuildingsOfInterest;
        public string Id;

        private void OnTriggerEnter(Collider other)
        {
            // Colliders with no Flag component are ignored.
            Flag otherFlag = other.GetComponent<Flag>();

            if (otherFlag)
            {
                // The flag is updated first, and the units' handler is notified afterwards.
                otherFlag.FlagEnterLocation(this);

                ActionsManager.instance.Units.CallOnFlagEnterLocation(this, otherFlag);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            Flag otherFlag = other.GetComponent<Flag>();

            if (otherFlag)
            {
                otherFlag.FlagLeaveLocation(this);

                ActionsManager.instance.Units.CallOnFlagLeaveLocation(this, otherFlag);
            }
        }
    }
}
