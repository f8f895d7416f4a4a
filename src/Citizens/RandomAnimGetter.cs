/*
 * On entering its animator state, writes a random whole number from 1 to MaxAnim into the integer
 * parameter AnimVariable, e.g. 1, 2 or 3 for MaxAnim 3.
 */
using UnityEngine;
using SoltaVex.Citizens.Buildings;

namespace SoltaVex.Citizens
{
    public class RandomAnimGetter : StateMachineBehaviour
    {
        public int MaxAnim;
        public string AnimVariable;
        public string State;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The integer overload of Random.Range excludes its upper bound, hence MaxAnim + 1.
            int rnd = Random.Range(1, MaxAnim + 1);
            animator.SetInteger(AnimVariable, rnd);
        }
    }
}
