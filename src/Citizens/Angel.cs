/*
 * Spawn effect: the object rises 30 units over 5 s, spins a full turn and shrinks to zero over 4
 * s, then destroys itself when the rise completes.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Angel : MonoBehaviour
    {
        void Start()
        {
            LeanTween.moveLocalY(gameObject, transform.position.y + 30, 5f).setOnComplete(DestroyMe);
            LeanTween.rotateAroundLocal(gameObject, new Vector3(0, 1, 0), 360f, 4f);
            LeanTween.scale(gameObject, new Vector3(0f, 0f, 0f), 4f);
        }
        void DestroyMe()
        {
            Destroy(this.gameObject);
        }
    }
}
