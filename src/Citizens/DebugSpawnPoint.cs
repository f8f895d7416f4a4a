/*
 * On mouse release, recruits the selected debug troop at this area, setting the recruitment
 * script's spawn point just for that call and clearing it afterwards.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class DebugSpawnPoint : MonoBehaviour
    {
        public SpawnArea Area;

        public void OnMouseUp()
        {
            if (BattleDebugSelectionManager.Instance.TroopSelection != null)
            {
                var recruit = BattleDebugSelectionManager.Instance.TroopSelection.RecruitmentScript;
                recruit.SpawnPoint = Area;
                recruit.Recruit(null);
                recruit.SpawnPoint = null;
            }
        }
    }
}
