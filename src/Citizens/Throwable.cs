/*
 * Moves its object along a parabolic arc from a start transform to a target point, then reports
 * the hit. Activate detaches it from its parent and sets the speed and arc height from the
 * distance. Update advances it each frame while it is active, and End clears the active flag and
 * invokes EventOnTargetHit with this object.
 */
using UnityEngine;
using UnityEngine.Events;


namespace SoltaVex.Citizens
{

    public class Throwable : MonoBehaviour
    {
        public bool ThrowableActive;
        private float _progress;
        private float _stepScale;

        private float speed = 5f;
        private float arcHeight = 0.1f;


        public Transform CachedTransform;
        public Vector3 Target;
        private Vector3 _startPosition;

        public UnityEvent<GameObject> EventOnTargetHit;

        public void Activate(Vector3 target, Transform startPos)
        {
            _progress = 0;
            if (CachedTransform == null)
            {
                CachedTransform = this.transform;
            }
            CachedTransform.parent = null;
            Target = target;
            _startPosition = startPos.position;
            float distance = Vector3.Distance(_startPosition, Target);

            // Progress per second is speed over distance: a target 10 units away gives 0.5, so the
            // flight lasts two seconds with a peak 1 unit high.
            _stepScale = speed / distance;
            arcHeight *= distance;
            ThrowableActive = true;
        }
        void Update()
        {
            if (!ThrowableActive)
            {
                return;
            }
            _progress = Mathf.Min(_progress + Time.deltaTime * _stepScale, 1);

            float parabola = 1.0f - 4.0f * (_progress - 0.5f) * (_progress - 0.5f);
            Vector3 nextPos = Vector3.Lerp(_startPosition, Target, _progress);
            nextPos.y += parabola * arcHeight;
            CachedTransform.LookAt(nextPos, CachedTransform.forward);
            CachedTransform.position = nextPos;

            if (_progress >= 1f)
            {
                End();
            }
        }

        void End()
        {
            ThrowableActive = false;
            if (EventOnTargetHit != null)
            {
                EventOnTargetHit.Invoke(gameObject);
            }
        }
    }
}
