using UnityEngine;
using UnityEngine.EventSystems;

namespace SoltaVex.Citizens
{
    public class MainMenuCameraController : MonoBehaviour
    {
        public Transform cameraTransform;

        /// <summary>
        /// Degrees of rotation per unit of mouse axis input.
        /// </summary>
        [SerializeField] private float sensitivity = 5f; // Szybkość obracania się kamery
        [SerializeField] private float minYAngle = 50; // Minimalny kąt obracania się po osi Y
        [SerializeField] private float maxYAngle = 100; // Maksymalny kąt obracania się po osi Y

        private bool rotating = false; // Flaga informująca o tym czy kamera jest w trakcie obracania
        private Quaternion originalRotation; // Oryginalna rotacja kamery
        private float mouseX = 0f;
        private float mouseY = 0f;


        /// <summary>
        /// Zoom limits are on the local Y height: _maxCamZoom is the closest allowed (10),
        /// _minCamZoom the farthest (100).
        /// </summary>
        [SerializeField] private float _maxCamZoom = 10f; // maksymalny zoom
        [SerializeField] private float _minCamZoom = 100f; // minimalny zoom
        [SerializeField] private float zoomSmoothness = 10f;// szybkość zoomu
        /// <summary>
        /// Added to newZoom per scroll notch, so it should point along the same diagonal (0, +h,
        /// -h) as the clamped positions.
        /// </summary>
        [SerializeField] private Vector3 zoomAmount;
        [SerializeField] private Vector3 newZoom;
        public bool colliderHit;

        // Start is called before the first frame update
        private void Start()
        {
            // Przechowujemy oryginalną rotację kamery
            originalRotation = Quaternion.identity;
            
        }
        // Update is called once per frame
        private void Update()
        {
            //Czy Myszka jest na UI i nie obrócono kamerą
            if (!rotating && EventSystem.current.IsPointerOverGameObject())
            {
                // Once a drag has started, the pointer passing over UI does not interrupt it.
                return;
            }

            Zoom();

            Rotate();
            
        }
        /// <summary>
        /// Kamera zoom
        /// </summary>
        void Zoom()
        {
            // Scrolling by exactly one notch forward is ignored while the camera touches a
            // collider; faster scroll values are not blocked.
            if(Input.mouseScrollDelta.y == 1 && colliderHit)
            {
                return;
            }
            // Zoom in
            newZoom += Input.mouseScrollDelta.y * zoomAmount;
            // Make sure we don't zoom too close
            if (newZoom.y <= _maxCamZoom)
            {
                // Clamping snaps to a 45-degree diagonal, so any X offset and any Z not equal to
                // -Y is discarded at either limit.
                newZoom = new Vector3(0, _maxCamZoom, -_maxCamZoom);
            }
            // Point where we want to set the limit on the zoom, can be anything
            else if (newZoom.y >= _minCamZoom)
            {
                newZoom = new Vector3(0, _minCamZoom, -_minCamZoom);
            }
            // Eases toward the target each frame: with zoomSmoothness 10 at 60 fps, about 17% of
            // the remaining distance is covered per frame.
            cameraTransform.localPosition = Vector3.Lerp(cameraTransform.localPosition, newZoom, Time.deltaTime * zoomSmoothness);

        }
        /// <summary>
        /// Obracanie kamery wokol
        /// </summary>
        private void Rotate()
        {
            if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
            {
                // Jeśli lewy lub prawy klawisz myszy jest wciśnięty, obracaj kamerę
                // Calculate the mouse position change
                mouseX += Input.GetAxis("Mouse X") * sensitivity;
                // Subtracted so that moving the mouse up tilts the camera down.
                mouseY -= Input.GetAxis("Mouse Y") * sensitivity;

                // Clamp the vertical angle to prevent flipping
                mouseY = Mathf.Clamp(mouseY, minYAngle, maxYAngle);

                // mouseY is pitch around X and mouseX is yaw around Y; only pitch is clamped, yaw
                // accumulates without limit.
                Quaternion rotation = Quaternion.Euler(mouseY, mouseX, 0);
                // Rotates this pivot object, not cameraTransform, so the zoom offset orbits around
                // the pivot.
                transform.localRotation = originalRotation * rotation;

                // Ustawiamy flagę, że kamera się obraca
                rotating = true;
            }

            // rotating is cleared when either button is released, even if the other is still held.
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            {
                // Jeśli lewy lub prawy klawisz myszy został zwolniony, zatrzymaj obracanie kamerą
                rotating = false;
            }
        }
        /// <summary>
        /// Resetowanie pozycji Kamery
        /// </summary>
        public void ResetCameraPosition()
        {
            // Przywracamy oryginalną rotację kamery
            transform.localRotation = originalRotation;

        }
        public void SetCameraHitCollider(bool value)
        {
            colliderHit = value;
        }

        public void SetNewCameraZoom(Vector3 vector3)
        {
            // The offset is added without clamping here; the next Zoom call clamps it.
            newZoom += vector3;
        }


    }
}
