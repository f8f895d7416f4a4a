/*
 * Declares TorchModel, a component with no members of its own.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class TorchModel : MonoBehaviour
    {
    }
}
