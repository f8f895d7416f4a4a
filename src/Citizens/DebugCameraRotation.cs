/*
 * Declares a component with no members, so it does nothing when attached.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class DebugCameraRotation : MonoBehaviour
    {
    }
}
