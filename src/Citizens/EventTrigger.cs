/*
 * Forwards any collider entering this trigger that carries a Flag to the game's event-trigger
 * callback, tagged with Id.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class EventTrigger : MonoBehaviour
    {
        public string Id;

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.TryGetComponent(out Flag f))
            {
                ActionsManager.instance.Game.CallOnEventTriggerEntered(f, Id);
            }
        }
    }
}
