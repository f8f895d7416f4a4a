/*
 * Lets a component raise any Steam stat by one through IncreaseStat, given the stat's id.
 */
using SoltaVex.Citizens.Steam;
using Steamworks;
using UnityEngine;

namespace SoltaVex.Citizens._BattleGame.Scripts
{
    public class SetGlobalStat : MonoBehaviour
    {
        void Start()
        {
            

        }

        public void IncreaseStat(string id)
        {
            SteamStatsAndAchievements.IncreaseStatValue(id,1);
        }
    }
}
