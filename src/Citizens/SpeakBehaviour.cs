/*
 * On entering its state, writes a random index from 0 to AnimsAmount - 1 into the SpeakAnim
 * parameter; an AnimsAmount of 0 or 1 always gives 0.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class SpeakBehaviour : StateMachineBehaviour
    {
        public int AnimsAmount;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            int i = Random.Range(0, AnimsAmount);
            animator.SetInteger("SpeakAnim", i);
        }
    }
}
