/*
 * Tracks which flags are inside this object's trigger. A flag is added when its own collider or
 * one of its sub-units' colliders enters, and removed when one leaves. HasEnemy and HasAlly then
 * ask whether any tracked flag is hostile or friendly toward a given flag.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Citizens.Battlefield;
using SoltaVex.Citizens.Battlefield.Units;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class TargetingFlagCatcher : MonoBehaviour
    {
        public List<Flag> FlagsInRange = new List<Flag>();

        private void OnTriggerEnter(Collider other)
        {
            Flag enemyFlag = other.GetComponent<Flag>();
            // A collider carrying a Flag is handled as a flag, and its SubUnit is not checked. The
            // Contains checks keep each flag listed once.
            if (enemyFlag != null && !FlagsInRange.Contains(enemyFlag))
            {
                FlagsInRange.Add(enemyFlag);
                return;
            }
            SubUnit subUnit = other.GetComponent<SubUnit>();
            if (subUnit != null && !FlagsInRange.Contains(subUnit.ParentFlag))
            {
                FlagsInRange.Add(subUnit.ParentFlag);
                return;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            Flag enemyFlag = other.GetComponent<Flag>();
            if (enemyFlag != null)
            {
                // List.Remove does nothing when the flag is absent, so an exit without a matching
                // entry changes nothing.
                FlagsInRange.Remove(enemyFlag);
                return;
            }
            SubUnit subUnit = other.GetComponent<SubUnit>();
            if (subUnit != null && subUnit.ParentFlag != null)
            {
                FlagsInRange.Remove(subUnit.ParentFlag);
                return;
            }
        }

        /// <summary>
        /// Both checks return false on an empty list and stop at the first match.
        /// </summary>
        public bool HasEnemy(Flag comparison)
        {
            foreach (Flag enemyFlag in FlagsInRange)
            {
                if (enemyFlag.IsEnemy(comparison))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasAlly(Flag comparison)
        {
            foreach (Flag flag in FlagsInRange)
            {
                // Any tracked flag that IsEnemy does not report as hostile counts as an ally.
                if (!flag.IsEnemy(comparison))
                {
                    return true;
                }
            }
            return false;
        }
    }

}
