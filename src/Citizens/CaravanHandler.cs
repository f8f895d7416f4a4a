/*
 * Holds a static reference to the most recently awakened instance, a list of caravan managers and
 * a multiplier.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class CaravanHandler : MonoBehaviour
    {
        public static CaravanHandler Instance;

        private void Awake()
        {
            Instance = this;
        }

        public List<CaravanManager> CaravanManagers = new List<CaravanManager>();

        public double CaravanMultiplier = 1;
    }
}
