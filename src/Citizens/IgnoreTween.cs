/*
 * An empty marker component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class IgnoreTween : MonoBehaviour
    {
    }
}
