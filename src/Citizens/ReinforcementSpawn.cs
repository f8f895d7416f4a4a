/*
 * Serializable pair of a unit type and how many of it to spawn.
 */
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class ReinforcementSpawn
    {
        public UnitObject Unit;
        public int Amount;
    }
}
