/*
 * Holds the debug troop selection and spawn point behind a static Instance, assigned in Awake, for
 * other debug components to read.
 */
using SoltaVex.BattleGame.BattleDebug;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class BattleDebugSelectionManager : MonoBehaviour
    {
        public static BattleDebugSelectionManager Instance;
        
        public TroopSelect TroopSelection;
        public DebugSpawnPoint SpawnPoint;

        void Awake()
        {
            Instance = this;
        }
    }
}
