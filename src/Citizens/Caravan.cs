/*
 * Steers a caravan flag along its route: every 0.5 seconds, once the flag is within 3 units of its
 * current waypoint, the next waypoint becomes its target.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Caravan : MonoBehaviour
    {
        public Flag Flag;
        public CaravanRoute Route;
        public GameObject CurrentWaypoint;
        public List<ResourceAmount> Reward;

        void Start()
        {
            InvokeRepeating("CheckDistance", 0.0f, 0.5f);
        }

        void CheckDistance()
        {
            if (Vector3.Distance(Flag.CachedTransform.position, CurrentWaypoint.transform.position) < 3)
            {
                int currentIndex = Route.Waypoints.FindIndex(n => n.gameObject == CurrentWaypoint);
                // At the last waypoint nothing changes, so the flag keeps heading to it.
                if (currentIndex + 1 < Route.Waypoints.Count)
                {
                    CurrentWaypoint = Route.Waypoints[currentIndex + 1];
                    Flag.Target = CurrentWaypoint.transform.position;
                }
            }
        }
    }
}
