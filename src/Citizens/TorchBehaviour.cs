/*
 * A component whose only method, ReturnTorch, has an empty body.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class TorchBehaviour : MonoBehaviour
    {
        public void ReturnTorch()
        {

        }
    }
}
