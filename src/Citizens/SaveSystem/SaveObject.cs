/*
 * Registers its object with the save manager on Start and unregisters it on destroy.
 * SaveObjectInfo is the hook SaveCurrentLevel calls, and the base version does nothing.
 */
using UnityEngine;

namespace SoltaVex.Citizens.SaveSystem {
    public class SaveObject : MonoBehaviour {
        private void Start() {
            // Objects that start before the manager exists are never registered.
            if (SaveGameManager.instance)
                SaveGameManager.instance.objectToSave.Add(this);
        }

        private void OnDestroy() {
            if (SaveGameManager.instance)
                SaveGameManager.instance.objectToSave.Remove(this);
        }

        public virtual void SaveObjectInfo() {
        }
    }
}
