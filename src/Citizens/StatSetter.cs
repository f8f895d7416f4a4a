/*
 * Passes an int to StatsManager as the new value of the stat named in Stat.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class StatSetter : MonoBehaviour
    {
        public string Stat;

        public void SetStat(int value)
        {
            StatsManager.instance.SetStat(Stat, value);
        }
    }
}
