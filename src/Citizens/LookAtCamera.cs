using UnityEngine;

namespace SoltaVex.Citizens
{
    public class LookAtCamera : MonoBehaviour
    {
        private Transform cam;
        private Transform trans;

        // Start is called before the first frame update
        void Start()
        {
            cam = Camera.main.transform;
            trans = transform;
        }

        // Update is called once per frame
        void Update()
        {
            // Copies the camera's rotation so the object faces the same way as the camera, not
            // toward it.
            trans.rotation = cam.rotation;
        }
    }
}
