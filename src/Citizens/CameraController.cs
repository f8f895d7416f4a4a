using SoltaVex.Citizens.Managers;
using UnityEngine;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// RTS camera rig: this object moves on the ground plane and turns around Y, the child camera
    /// sits at the zoom offset. Input changes the targets newPosition, newRotation and newZoom,
    /// and the rig eases toward them every frame. Runs on unscaled time, so it works while the
    /// game is paused or sped up.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        public static CameraController instance;

        public Camera Cam;
        public Transform cameraTransform;

        [Header("MOVEMENT")]
        [SerializeField] float movementSpeed = 25f;
        [SerializeField] float rotationSpeed = 90f;
        [SerializeField] float movementTime = 5f;
        /// <summary>
        /// Width in pixels of the screen border that scrolls the camera.
        /// </summary>
        [SerializeField] float borderThickness = 10f;

        /// <summary>
        /// Added to newZoom per scroll notch; scrolling up moves the camera closer along the
        /// diagonal (0, h, -h).
        /// </summary>
        [Header("ZOOM")]
        [SerializeField] Vector3 zoomAmount = new Vector3(0, -2f, 2f);

        public float MinX = -40f;
        public float MaxX = 40f;
        public float MinZ = -40f;
        public float MaxZ = 40f;

        /// <summary>
        /// Height of the zoom offset: MinZoom is the farthest, MaxZoom the closest.
        /// </summary>
        public float MinZoom = 35f;
        public float MaxZoom = 5f;

        public Vector3 newPosition;
        public Quaternion newRotation;
        public Vector3 newZoom;

        /// <summary>
        /// Set by panels that scroll with the mouse wheel, so the wheel does not zoom under them.
        /// </summary>
        public bool blockZoom;

        float camSpeed = 1f;
        bool borderMovement = true;
        bool cameraBlocked;

        void Awake()
        {
            instance = this;
            if (Cam == null)
            {
                Cam = GetComponentInChildren<Camera>();
            }
            if (cameraTransform == null)
            {
                cameraTransform = Cam.transform;
            }
            newZoom = cameraTransform.localPosition;
        }

        /// <summary>
        /// Takes the rig's current place as its target, so a rig moved while disabled stays there.
        /// </summary>
        void OnEnable()
        {
            newPosition = transform.position;
            newRotation = transform.rotation;
        }

        void Start()
        {
            if (SettingsManager.Instance != null)
            {
                camSpeed = SettingsManager.Instance.CamSpeedValue;
                borderMovement = SettingsManager.Instance.CamBorderMovement;
            }
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        void Update()
        {
            float deltaTime = Time.unscaledDeltaTime;
            if (!cameraBlocked)
            {
                MoveInput(deltaTime);
                if (!blockZoom)
                {
                    ZoomInput();
                }
            }

            newPosition.x = Mathf.Clamp(newPosition.x, MinX, MaxX);
            newPosition.z = Mathf.Clamp(newPosition.z, MinZ, MaxZ);

            float t = Mathf.Min(1f, deltaTime * movementTime);
            transform.position = Vector3.Lerp(transform.position, newPosition, t);
            transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, t);
            cameraTransform.localPosition = Vector3.Lerp(cameraTransform.localPosition, newZoom, t);
        }

        /// <summary>
        /// Keys and screen borders move along the rig's flattened forward and right; the rotate
        /// keys turn it around the world Y axis.
        /// </summary>
        void MoveInput(float deltaTime)
        {
            Vector3 forward = transform.forward;
            forward.y = 0;
            forward = forward.normalized;
            Vector3 right = transform.right;
            right.y = 0;
            right = right.normalized;

            Vector3 mouse = Input.mousePosition;
            bool edge = borderMovement && mouse.x >= 0 && mouse.x <= Screen.width && mouse.y >= 0 && mouse.y <= Screen.height;

            Vector3 direction = Vector3.zero;
            if (Input.GetKey(KeyBindings.CamMove_Up) || (edge && mouse.y >= Screen.height - borderThickness))
            {
                direction += forward;
            }
            if (Input.GetKey(KeyBindings.CamMove_Down) || (edge && mouse.y <= borderThickness))
            {
                direction -= forward;
            }
            if (Input.GetKey(KeyBindings.CamMove_Right) || (edge && mouse.x >= Screen.width - borderThickness))
            {
                direction += right;
            }
            if (Input.GetKey(KeyBindings.CamMove_Left) || (edge && mouse.x <= borderThickness))
            {
                direction -= right;
            }
            newPosition += direction * (movementSpeed * camSpeed * deltaTime);

            float turn = 0;
            if (Input.GetKey(KeyBindings.CamRotate_Left))
            {
                turn -= rotationSpeed * deltaTime;
            }
            if (Input.GetKey(KeyBindings.CamRotate_Right))
            {
                turn += rotationSpeed * deltaTime;
            }
            if (turn != 0)
            {
                newRotation = Quaternion.Euler(0, turn, 0) * newRotation;
            }
        }

        /// <summary>
        /// Past a limit the offset snaps to that limit's diagonal (0, h, -h).
        /// </summary>
        void ZoomInput()
        {
            float scroll = Input.mouseScrollDelta.y;
            if (scroll == 0)
            {
                return;
            }
            newZoom += scroll * zoomAmount;
            float closest = Mathf.Min(MinZoom, MaxZoom);
            float farthest = Mathf.Max(MinZoom, MaxZoom);
            if (newZoom.y < closest)
            {
                newZoom = new Vector3(0, closest, -closest);
            }
            else if (newZoom.y > farthest)
            {
                newZoom = new Vector3(0, farthest, -farthest);
            }
        }

        /// <summary>
        /// Moves the rig's target over a world point; the rig keeps its height.
        /// </summary>
        public void Goto(Vector3 worldPos)
        {
            newPosition = new Vector3(worldPos.x, newPosition.y, worldPos.z);
        }

        /// <summary>
        /// Stops all camera input (the rig still finishes easing to its targets).
        /// </summary>
        public void SetCameraBlock(bool block)
        {
            cameraBlocked = block;
        }

        public void SetCamSpeed(float speed)
        {
            camSpeed = speed;
        }

        public void SetCamBorderMovement(bool value)
        {
            borderMovement = value;
        }

        /// <summary>
        /// Places the camera at the zoom height h, offset (0, h, -h), without easing.
        /// </summary>
        public void SetStartZoom(float zoom)
        {
            newZoom = new Vector3(0, zoom, -zoom);
            cameraTransform.localPosition = newZoom;
        }
    }
}
