using UnityEngine;

namespace SoltaVex.Citizens.Managers
{
    /// <summary>
    /// Allows us to listen to input within key scenes.
    /// </summary>
    public class InputManager : MonoBehaviour
    {
        void OnGUI()
        {        
            Event e = Event.current;
            // OnGUI can run several times per frame. Checking Input.GetKeyUp as well forwards a
            // release only in the frame it happened.
            if (e.type == EventType.KeyUp && Input.GetKeyUp(e.keyCode))
            {
                ActionsManager.instance.Ui.CallOnInputKeyDown(e.keyCode);
            }
        }

        void OnDestroy() {
            // Clears every subscriber, not only ones added by this object.
            ActionsManager.instance.Ui.OnInputKeyDownCallback = null;
        }
    }

}
