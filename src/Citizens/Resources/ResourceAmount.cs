/*
 * Pairs a Resource asset with an amount, a stat record string and a chance that defaults to 100.
 */
using UnityEngine;
using SoltaVex.Citizens.Managers;

namespace SoltaVex.Citizens.Resources
{
    [System.Serializable]
    public class ResourceAmount
    {
        public Resource Resource;
        public int Amount;

        public string StatRecord;
        public int Chance = 100;
    }
}
