/*
 * Two seconds after Start, sets the Steam rich presence key steam_display to a randomly chosen
 * entry of PossibleStatuses. An empty list leaves the presence unchanged.
 */
using System.Collections.Generic;
using HeathenEngineering.SteamworksIntegration.API;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class SteamRichPresence : MonoBehaviour
    {
        public List<string> PossibleStatuses = new List<string>();

        // Start is called before the first frame update
        void Start()
        {
            Invoke(nameof(Begin), 2);
        }

        public void Begin()
        {
            if (PossibleStatuses.Count > 0)
            {
                string newStatus = PossibleStatuses.GetRandomElement();
                Friends.Client.SetRichPresence("steam_display", newStatus);
            }
        }

    }
}
