using UnityEngine;

namespace SoltaVex.Citizens
{
    public class LookAtCameraY : MonoBehaviour
    {
        private Transform cam;
        private Transform trans;
        private float x, z;

        // Start is called before the first frame update
        void Start()
        {
            cam = CameraController.instance.cameraTransform;
            trans = transform;
        }

        // Update is called once per frame
        void Update()
        {
            Vector3 direction = trans.position - cam.position;
            // Flattening the direction keeps rotation around the vertical axis only; if the object
            // is directly above or below the camera the direction is zero.
            direction.y = 0;
            Quaternion desiredRotation = Quaternion.LookRotation(direction);

            // Eases toward the target rotation each frame instead of snapping to it.
            trans.rotation = Quaternion.Slerp(trans.rotation, desiredRotation, Time.deltaTime * 5);
        }
    }
}
