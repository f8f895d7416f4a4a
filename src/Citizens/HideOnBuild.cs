/*
 * Destroys its GameObject when the mouse is pressed over the object's collider.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class HideOnBuild : MonoBehaviour
    {
        private void OnMouseDown()
        {
            Destroy(gameObject);
        }
    }
}
