using UnityEngine;
using SoltaVex.Citizens.Battlefield.Units;

namespace SoltaVex.Citizens.Battlefield.Units {
    public class AnimEvent_AttackEnd : StateMachineBehaviour {

        //we could have a custom attack script for this...
        public SubUnit SubUnit;


        // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            // Resolves the unit lazily on first entry, checking the animator's object first and
            // then its parents.
            if(SubUnit == null) {
            SubUnit = animator.gameObject.GetComponent<SubUnit>();
                if(SubUnit == null) {
                    SubUnit = animator.gameObject.GetComponentInParent<SubUnit>();
                }
            }
            animator.SetBool("Attacking", false);
        }

        // OnStateExit is called before OnStateExit is called on any state inside this state machine
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            // Assumes a SubUnit was found on entry; it also resets any animator speed change made
            // for the attack.
            SubUnit.IsAttacking = false;
            animator.speed = 1f;
        }
    }
}
