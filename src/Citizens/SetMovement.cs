/*
 * On entering its animator state, copies Moving into the SubUnit's _isMoving. The SubUnit is
 * fetched from the animator's GameObject once, then cached.
 */
using SoltaVex.Citizens.Battlefield.Units;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class SetMovement : StateMachineBehaviour
    {
        public bool Moving;

        public SubUnit SubUnit;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (SubUnit == null)
                SubUnit = animator.gameObject.GetComponent<SubUnit>();

            SubUnit._isMoving = Moving;
        }
    }
}
