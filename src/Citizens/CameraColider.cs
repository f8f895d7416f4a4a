/*
 * Relays camera collisions through Inspector events: on each physics step that its trigger
 * overlaps a collider not tagged NotCollide, it sends setZoom the vector (0, speed, -speed) and
 * setColliderHit true.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace SoltaVex.Citizens
{
	[Serializable]
    public class Vector3Event : UnityEvent<Vector3> { }
    
    [Serializable]
    public class BoolEvent : UnityEvent<bool> { }

    public class CameraColider : MonoBehaviour
    {
        [SerializeField]
        private Vector3Event setZoom;
        [SerializeField]
        private BoolEvent setColliderHit;
        [SerializeField]
        private float speed = .2f;

        private void OnTriggerStay(Collider other)
        {
			if (other.tag != "NotCollide")
			{
				setZoom.Invoke(new Vector3(0f, speed, -speed));
				setColliderHit.Invoke(true);
			}
        }

		private void OnTriggerExit(Collider other)
		{
			// Sends false when any collider leaves, whatever its tag.
			setColliderHit.Invoke(false);
		}
    }
}
