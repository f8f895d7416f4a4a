/*
 * Writes AnimIndex into the Animator's WorkTypeInd integer once on Start; later changes are not
 * passed on.
 */
using UnityEngine;


namespace SoltaVex.Citizens
{
    public class AnimationIndexSet : MonoBehaviour
    {
        public Animator WorkingAnims;
        public int AnimIndex;
        void Start()
        {
            WorkingAnims.SetInteger("WorkTypeInd", AnimIndex);
        }
    }
}
