/*
 * Starts and ends named global events, and offers inspector context-menu entries that trigger the
 * "Winter" event for testing. Only the first instance registers; later ones destroy their
 * component.
 */
using SoltaVex.Citizens.Cultures;
using UnityEngine;

namespace SoltaVex.Citizens.Managers
{
    public class GlobalEventManager : MonoBehaviour
    {

        public static GlobalEventManager instance;
        void Awake()
        {
            if (instance == null)
                instance = this;
            else
                Destroy(this);
        }

        [ContextMenu("Start Winter")]
        public void DebugStartWinter()
        {
            StartEvent("Winter");
        }

        [ContextMenu("End Winter")]
        public void DebugEndWinter()
        {
            EndEvent("Winter");
        }

        public void StartEvent(string id, bool eventBehaviour = true)
        {
            // A null or empty id only logs a warning and returns.
            if(string.IsNullOrEmpty(id))
            {
                Debug.LogWarning("Start Event called, but no event id!");
                return;
            }
        }

        public void EndEvent(string id)
        {
        }
    }
}
