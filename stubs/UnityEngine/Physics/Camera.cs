// Stand-in for UnityEngine (Unity engine core): Camera with a plain perspective/orthographic projection and the OnMouse* messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A camera: projects between world, screen (pixels, Screen size) and viewport (0..1) space.</summary>
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> All = new List<Camera>();

        private static GameObject hover;
        private static GameObject pressed;

        internal Camera()
        {
            All.Add(this);
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The part of the screen the camera draws to, in pixels (the whole screen).</summary>
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                All.RemoveAll(c => c.destroyed);
                return All.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
            }
        }

        /// <summary>Half extents of the view at distance 1 (perspective) or of the view box (orthographic).</summary>
        private Vector2 Half
        {
            get
            {
                float h = orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f);
                return new Vector2(h * aspect, h);
            }
        }

        private Ray ViewportPointToRay(Vector3 position)
        {
            Vector2 half = Half;
            float x = (position.x * 2f - 1f) * half.x, y = (position.y * 2f - 1f) * half.y;
            Quaternion r = transform.rotation;
            Vector3 p = transform.position;
            if (orthographic)
            {
                return new Ray(p + r * new Vector3(x, y, nearClipPlane), r * Vector3.forward);
            }
            Vector3 dir = r * new Vector3(x, y, 1f);
            return new Ray(p + dir * nearClipPlane, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));

        /// <summary>Viewport x, y (0..1 on screen) and z = distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = Half;
            float depth = orthographic ? 1f : local.z;
            return new Vector3((local.x / (depth * half.x) + 1f) * 0.5f, (local.y / (depth * half.y) + 1f) * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        internal static void ResetMouse()
        {
            hover = null;
            pressed = null;
        }

        /// <summary>Each frame: OnMouseEnter/Over/Exit/Down/Drag/Up/UpAsButton to the scripts on the collider under Input.mousePosition seen through Camera.main,
        /// while the pointer is inside the camera's pixelRect (as Unity does).</summary>
        internal static void SendMouseEvents()
        {
            GameObject current = null;
            Camera cam = main;
            if (cam != null && cam.pixelRect.Contains(Input.mousePosition))
            {
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                float range = cam.farClipPlane - cam.nearClipPlane;
                if (Physics.Raycast(ray, out RaycastHit hit, range, cam.cullingMask & Physics.DefaultRaycastLayers))
                {
                    current = hit.collider.gameObject;
                }
            }
            if (hover != current)
            {
                if (hover != null)
                {
                    MonoBehaviour.Message(hover, "OnMouseExit", null);
                }
                hover = current;
                if (current != null)
                {
                    MonoBehaviour.Message(current, "OnMouseEnter", null);
                }
            }
            if (current != null)
            {
                MonoBehaviour.Message(current, "OnMouseOver", null);
            }
            if (Input.GetMouseButtonDown(0) && current != null)
            {
                pressed = current;
                MonoBehaviour.Message(current, "OnMouseDown", null);
            }
            else if (Input.GetMouseButton(0) && pressed != null)
            {
                MonoBehaviour.Message(pressed, "OnMouseDrag", null);
            }
            if (Input.GetMouseButtonUp(0) && pressed != null)
            {
                GameObject was = pressed;
                pressed = null;
                MonoBehaviour.Message(was, "OnMouseUp", null);
                if (was == current)
                {
                    MonoBehaviour.Message(was, "OnMouseUpAsButton", null);
                }
            }
        }
    }
}
