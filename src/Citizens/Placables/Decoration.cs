/*
 * Shows decorative objects for a placed object. On Start it can first hide every listed
 * decoration. It then enables them at once, or only when the linked Building is already built.
 * Enabling shows one random entry of PotentialDecorations and every DefiniteDecoration, and, when
 * SetToParent is set, moves the active ChildrenToParent up to this object's parent.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using Databox;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Random = UnityEngine.Random;

namespace SoltaVex.Citizens.Placables {
    public class Decoration : MonoBehaviour {
        public int Id = 1;

        public bool EnableOnStart;
        public bool SetToParent;
        public bool DisableDecorationsOnSpawn = true;

        public List<GameObject> PotentialDecorations = new();
        public List<GameObject> DefiniteDecorations = new();
        public List<GameObject> ChildrenToParent = new();
        public Building Building;

        public void Start() {
            if (DisableDecorationsOnSpawn) {
                foreach (GameObject potentialDecoration in PotentialDecorations) {
                    if (potentialDecoration == null) continue;
                    potentialDecoration.gameObject.SetActive(false);
                }

                foreach (GameObject definiteDecoration in DefiniteDecorations) {
                    if (definiteDecoration == null) continue;
                    definiteDecoration.gameObject.SetActive(false);
                }
            }

            if (EnableOnStart) {
                EnableDecoration();
                return;
            }

            // With neither EnableOnStart nor a built Building, the decorations stay as they are.
            if (Building == null || !Building.IsBuilt) return;
            EnableDecoration();
        }

        private void OnDestroy() {
            if (EnableOnStart) return;
            if (Building == null) return;
        }

        public void EnableDecoration() {
            //decors
            if (PotentialDecorations.Count > 0) {
                // Integer Random.Range excludes the upper bound, so the index runs 0 to Count-1.
                // Example: with 3 entries and a roll of 1, entry 1 is shown and 0 and 2 are
                // hidden; if the chosen entry is null, no potential decoration is shown.
                int randomDecoration = Random.Range(0, PotentialDecorations.Count);

                for (int i = 0; i < PotentialDecorations.Count; i++) {
                    if (i == randomDecoration) {
                        if (PotentialDecorations[i] == null) continue;
                        PotentialDecorations[i].SetActive(true);
                        continue;
                    }

                    if (PotentialDecorations[i] == null) continue;
                    PotentialDecorations[i].SetActive(false);
                }
            }

            foreach (GameObject decoration in DefiniteDecorations) {
                if (decoration == null) continue;
                decoration.SetActive(true);
            }

            SetDecorationToParent();
        }

        public void SetDecorationToParent() {
            if (!SetToParent) return;

            // Only children active in the hierarchy move, so hidden alternatives stay under this
            // object; the result therefore depends on which decorations EnableDecoration just
            // activated.
            foreach (GameObject child in ChildrenToParent) {
                if (child != null && child.activeInHierarchy)
                    child.transform.parent = transform.parent;
            }
        }


        /// <summary>
        /// Hides every potential decoration and shows every definite one, with no random pick.
        /// </summary>
        private void LoadBuildingDecorations() {
            foreach (GameObject potentialDecoration in PotentialDecorations) {
                potentialDecoration.SetActive(false);
            }

            foreach (GameObject definiteDecoration in DefiniteDecorations) {
                definiteDecoration.gameObject.SetActive(true);
            }
        }

        public void LoadRawMaterialDecorations() {
            foreach (GameObject potentialDecoration in PotentialDecorations) {
                potentialDecoration.SetActive(false);
            }

            foreach (GameObject definiteDecoration in DefiniteDecorations) {
                definiteDecoration.gameObject.SetActive(true);
            }
        }
    }
}
