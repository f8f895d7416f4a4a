/*
 * Exposes the GameObject's Animator, fetched in Start and replacing any value set in the
 * inspector.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Mount : MonoBehaviour
    {
        public Animator Animator;
        // Use this for initialization
        void Start()
        {
            Animator = GetComponent<Animator>();
        }
    }

}
