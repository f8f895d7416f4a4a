/*
 * Component that tags its GameObject with a string Id.
 */
using UnityEngine;

namespace SoltaVex.Citizens.Placables {
    public class Obstruction : MonoBehaviour {
        public string Id;
    }
}
