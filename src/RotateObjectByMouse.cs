/*
 * Spins the object about its up axis while either mouse button is held and the mouse moves
 * sideways. The rotating flag keeps a drag going once it has started, even over UI.
 */
using UnityEngine;

namespace SoltaVex
{
    public class RotateObjectByMouse : MonoBehaviour
    {
        [SerializeField] float rotationSpeed = 450f;
        
        bool rotating = false;
        
        void Update()
        {
            // A new drag may not start while the pointer is over UI, but a drag already under way
            // continues across it.
            if(!rotating && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) { return; }
            
            if(UnityEngine.Input.GetMouseButton(0) || UnityEngine.Input.GetMouseButton(1))
            {
                float mouseX = UnityEngine.Input.GetAxis("Mouse X");
                // Worked example: mouseX 0.1 × 450 × deltaTime 0.016 gives a turn of -0.72 degrees
                // this frame.
                transform.Rotate(Vector3.up, -mouseX * rotationSpeed * Time.deltaTime);
                rotating = true;
            }

            if(UnityEngine.Input.GetMouseButtonUp(0) || UnityEngine.Input.GetMouseButtonUp(1))
                rotating = false;
        }
    }
}
