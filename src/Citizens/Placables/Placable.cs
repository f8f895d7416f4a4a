/*
 * MonoBehaviour with empty Start and OnDestroy, referenced by PlacableFeature.
 */
using UnityEngine;

namespace SoltaVex.Citizens.Placables {
    public class Placable : MonoBehaviour {
        private void Start() {
        }

        private void OnDestroy() {
        }
    }
}
