/*
 * Holds inspector data for a feature: its Placable, an update flag, colliders and a required tag
 * defaulting to empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens.Placables {
    public class PlacableFeature : MonoBehaviour {
        public Placable Placable;
        public bool RunUpdate;

        [SerializeField] private List<GameObject> Colliders = new();
        public string RequiredTagOnBuild = string.Empty;

        private void Start() {
        }

        private void OnDestroy() {
        }
    }
}
