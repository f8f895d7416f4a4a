/*
 * Overrides the save hook with an empty body, so buildings add nothing to the snapshot.
 */
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using UnityEngine;

namespace SoltaVex.Citizens.SaveSystem {
    public class SaveObject_Building : SaveObject {
        public override void SaveObjectInfo() {
        }
    }
}
