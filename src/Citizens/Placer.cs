/*
 * Singleton that drives building placement. SetPlacable spawns a ghost copy of a prefab, and
 * Update reads input each frame. An unbuilt ghost follows the mouse until Escape or right-click
 * clears it. The selection and unselection callbacks tell listeners when a ghost appears or is
 * removed. LoadPlacable is separate: it recreates an already built building at a saved position
 * and rotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens;
using SoltaVex.Citizens.SaveSystem;
using SoltaVex.Citizens.Buildings;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Placer : MonoBehaviour
    {
        enum PlacerStatus { Placing, NotPlacing }

        public List<GameObject> Lands = new List<GameObject>();

        public float RotateSpeed = 0.2f;
        public float RotateScrollSpeed = 100f;

        /// <summary>
        /// Fallback Y used when the mouse ray hits nothing.
        /// </summary>
        const float WaterLevelHeight = 7.46892f;
        /// <summary>
        /// Height of the ghost. It is sampled once in SetPlacable, so the ghost keeps that Y while
        /// it moves.
        /// </summary>
        float HitHeight = WaterLevelHeight;

        public static Placer instance;

        public GameObject Debug_Placable;
        public GameObject Debug_PlacableBuilding;
        public GameObject Debug_PlacableLumberjack;

        public Quaternion LastRotation;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                // A second Placer removes only this component, leaving its GameObject alive.
                Destroy(this);
            }
        }

        void Update()
        {
            ProcessInput();
        }

        GameObject LastPlacable;

        /// <summary>
        /// Passing null just clears the current ghost, which is how CancelPlace works. Any existing
        /// ghost is destroyed and unselection is raised before the new one is made.
        /// </summary>
        public void SetPlacable(GameObject newPlacable)
        {
            LastPlacable = newPlacable;

            if (Placable)
            {
                OnBuildingUnselectionCallback();
                Destroy(Placable);
                Placable = null;
            }

            if (newPlacable != null)
            {
                if(OnBuildingSelectionCallback != null)
                    OnBuildingSelectionCallback();

                HitHeight = GetRaycastHeight();
                // The ghost starts at world X and Z zero and takes LastRotation, so it keeps the
                // orientation stored there.
                Placable = Instantiate(newPlacable, new Vector3(0, HitHeight, 0), Quaternion.identity);
                Placable.transform.rotation = LastRotation;
            }
        }

        public GameObject LoadPlacable(GameObject newPlacable, Vector3 position, Quaternion rotation)
        {
            GameObject building = Instantiate(newPlacable, position, Quaternion.identity);
            building.GetComponent<Building>().IsBuilt = true;

            // Children tagged DestroyOnLoad or carrying a DestroyObject component are gathered
            // into a list first, then each is destroyed.
            foreach (var g in building.GetComponentsInChildren<Transform>().Where(item => item.CompareTag("DestroyOnLoad") || item.gameObject.GetComponent<DestroyObject>()).Select(item => item.gameObject).ToList())
            {
                Destroy(g);
            }

            building.transform.rotation = rotation;

            return building;
        }

        void ProcessInput()
        {
            // Cancel is checked before movement, so a cancelled ghost is not moved in the same
            // frame.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
            {
                CancelPlace();
            }

            if (Placable != null && !Placable.GetComponent<Building>().IsBuilt)
            {
                MoveObjectWithMouse();
            }
        }

        public delegate void OnBuildingSelection();
        public OnBuildingSelection OnBuildingSelectionCallback;

        public delegate void OnBuildingUnselection();
        public OnBuildingUnselection OnBuildingUnselectionCallback;

        float GetRaycastHeight()
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit))
            {
                if (hit.transform != null)
                {

                    return hit.point.y;
                }
            }

            return WaterLevelHeight;
        }

        void Build()
        {
        }

        void ChangeHeight(float change)
        {
            HitHeight += change;
        }

        void SetHeight(float height)
        {
            HitHeight = height;
        }



        public GameObject Placable { get; private set; }

        void MoveObjectWithMouse()
        {
            RaycastHit hit;

            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                Transform objectHit = hit.transform;

                // A ray landing on a DestroyableFeature leaves the ghost where it was.
                if (objectHit == null || objectHit.CompareTag("DestroyableFeature"))
                    return;

                Placable.transform.position = new Vector3(hit.point.x, HitHeight, hit.point.z);
            }
        }

        void RotateObject(float direction)
        {
            if (Placable == null)
                return;

            // direction is a number of degrees added to the current yaw; pitch and roll are kept.
            float newYaw = Placable.transform.eulerAngles.y + direction;
            Placable.transform.eulerAngles = new Vector3(
                Placable.transform.eulerAngles.x, newYaw, Placable.transform.eulerAngles.z);
        }

        public void CancelPlace()
        {
            SetPlacable(null);
        }

        public void PlaceLand()
        {
            // Integer Random.Range excludes the upper bound, so any index from 0 to Count - 1 can
            // be picked.
            int i = UnityEngine.Random.Range(0, Lands.Count);
            SetPlacable(Lands[i]);
        }

        public void PlaceBuilding(GameObject building)
        {
            SetPlacable(building);
        }

        public bool IsBusy()
        {
            return Placable != null;
        }
    }
}
