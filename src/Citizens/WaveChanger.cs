/*
 * Batch tool: ChangeWaves renames each EnemyWave by replacing BaseName with NameChange. It then
 * swaps each definition's Enemy using the OriginalUnit-to-CopyUnit pairs.
 */
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class WaveChangerType
    {
        public UnitObject OriginalUnit;
        public UnitObject CopyUnit;
    }

    public class WaveChanger : MonoBehaviour
    {
        public string BaseName;
        public string NameChange;

        public List<EnemyWave> EnemyWaves = new List<EnemyWave>();
        public List<WaveChangerType> WaveChangerTypes = new List<WaveChangerType>();

        public void ChangeWaves()
        {
            foreach(var w in EnemyWaves)
            {
                w.name = w.name.Replace(BaseName, NameChange);
            }

            foreach(var w in EnemyWaves)
            {
                foreach(var d in w.Definitions)
                {
                    // Pairs are tried in list order on the updated value, so chained pairs A to B
                    // and B to C turn an A definition into C.
                    foreach(var c in WaveChangerTypes)
                    {
                        if (d.Enemy == c.OriginalUnit)
                        {
                            d.Enemy = c.CopyUnit;
                        }
                    }
                }
            }
        }
    }
}
