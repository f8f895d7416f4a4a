using UnityEngine;

namespace SoltaVex.Citizens.Juice
{
    /// <summary>
    /// Marker on a dot that travels along a BezierRoute; the route tweens it.
    /// </summary>
    public class BezierFollow : MonoBehaviour
    {
    }
}
