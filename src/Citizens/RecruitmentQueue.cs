/*
 * Runs a building's recruitment queue and its rally-point marker. Each unpaused frame only the
 * first Recruit counts down, so entries finish one at a time in queue order; at zero its flag
 * spawns at the stored position, heads for the Waypoint, raises the recruited callback and leaves
 * the list. The marker starts hidden, appears when this building is clicked and hides on a click
 * on another building, on unclick or upgrade of this one, or on any slot click; Start subscribes
 * to those events and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using SoltaVex.Citizens.Buildings;

namespace SoltaVex.Citizens
{
    public class RecruitmentQueue : MonoBehaviour
    {
        public List<Recruit> Recruitments = new List<Recruit>();

        Building Building;

        public Transform Waypoint;

        void Start()
        {
            Waypoint.gameObject.SetActive(false);

            Building = GetComponent<Building>();

            ActionsManager.instance.Buildings.OnBuildingClickedCallback += ShowWaypoint;
            ActionsManager.instance.Buildings.OnUpgradedBuildingCallback += HideWaypoint;

            // Both click handlers stay subscribed; each compares the clicked building with its
            // own, so a click either shows this waypoint or hides it.
            ActionsManager.instance.Buildings.OnBuildingClickedCallback += HideWaypointWhenDifferentBuildingClicked;

            ActionsManager.instance.Buildings.OnBuildingUnclickedCallback += HideWaypoint;
            ActionsManager.instance.Buildings.OnBuildingSlotClickedCallback += HideWaypoint;
        }

        void ShowWaypoint(SoltaVex.Citizens.Buildings.Building building)
        {
            if(building == Building)
            {
                EnableWaypoint(true);
            }
        }

        void HideWaypointWhenDifferentBuildingClicked(Building building)
        {
            if (building != Building)
            {
                EnableWaypoint(false);
            }
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Buildings.OnBuildingClickedCallback -= ShowWaypoint;
            ActionsManager.instance.Buildings.OnUpgradedBuildingCallback -= HideWaypoint;

            ActionsManager.instance.Buildings.OnBuildingClickedCallback -= HideWaypointWhenDifferentBuildingClicked;

            ActionsManager.instance.Buildings.OnBuildingUnclickedCallback -= HideWaypoint;
            ActionsManager.instance.Buildings.OnBuildingSlotClickedCallback -= HideWaypoint;
        }

        void HideWaypoint(Building building)
        {
            if (building == Building)
            {
                EnableWaypoint(false);
            }
        }

        /// <summary>
        /// Clicking any building slot hides the waypoint, whichever slot it is.
        /// </summary>
        void HideWaypoint(BuildingSlot building)
        {
            EnableWaypoint(false);
        }

        public void SetWaypoint(Vector3 pos)
        {
            Waypoint.position = pos;
        }

        public void EnableWaypoint(bool enable)
        {
            Waypoint.gameObject.SetActive(enable);
        }

        // Update is called once per frame
        void Update()
        {
            // A missing GameStateManager halts the queue just as pausing does.
            if (GameStateManager.Instance == null || GameStateManager.Instance.Paused)
            {
                return;
            }

            if (Recruitments.Count == 0)
            {
                return;
            }

            Recruit currentPool = Recruitments.First();

            // While the head entry's unit reports no capacity, the whole queue waits without
            // counting down.
            if (!currentPool.Owner.Unit.HasCapacity().Result)
            {
                return;
            }

            currentPool.Time -= Time.deltaTime;

            // Leftover negative time is dropped; the next entry starts counting down its own Time
            // on the following frame.
            if (currentPool.Time <= 0)
            {
                var flag = currentPool.Owner.SpawnPoint.SpawnFlag(currentPool.Owner.Unit, currentPool.SpawnPosition, false, true);
                flag.SpawnUnit(50);
                // Sends the new flag to the rally point whether or not the marker is shown.
                flag.Target = Waypoint.position;
                ActionsManager.instance.Units.CallOnUnitRecruitedCallback(flag);

                Recruitments.Remove(currentPool);
            }
        }
    }

    [System.Serializable]
    public class Recruit
    {
        public ClickActions ClickAction;
        public Recruitment Owner;

        public float Time;
        public float OriginalTime;

        public Vector3 SpawnPosition;

        /// <summary>
        /// Fraction of the wait elapsed: OriginalTime 10 and Time 4 give 0.6; an OriginalTime of 0
        /// makes the float division yield NaN or infinity rather than throw.
        /// </summary>
        public float GetPercentageDone {
            get
            {
                return 1.0f - (Time / OriginalTime);
            }
        }
    }
}
