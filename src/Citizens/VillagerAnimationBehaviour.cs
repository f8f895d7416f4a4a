/*
 * On entering its state, resets the whole Animator's playback speed to 1; Id is not read here.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class VillagerAnimationBehaviour : StateMachineBehaviour
    {
        public int Id;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.speed = 1;
        }
    }
}
