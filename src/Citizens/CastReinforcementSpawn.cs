/*
 * Adds the cast level that a reinforcement entry belongs to, so casts can pick entries by level.
 */
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class CastReinforcementSpawn : ReinforcementSpawn
    {
        public int CastLevel;
    }
}
