/*
 * Test, run from the component's context menu, requests the current user's stats from Steam
 * through the Heathen Steamworks integration.
 */
using HeathenEngineering.SteamworksIntegration.API;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class StatTest : MonoBehaviour
    {
        private void Start()
        {

        }

        [ContextMenu("Test")]
        public void Test()
        {
            StatsAndAchievements.Client.RequestCurrentStats();
        }
    }
}
